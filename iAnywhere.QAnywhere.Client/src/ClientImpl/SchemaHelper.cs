namespace iAnywhere.QAnywhere.ClientImpl
{
    /// <summary>
    /// Every property except JoinType and JoinCondition must return the same value on every call,
    /// so callers may cache the results.
    /// </summary>
    interface SchemaHelper
    {
        /// <summary>
        /// Returns stuff like "item". 
        /// The result of a call to this interface must be constant.
        /// </summary>
        string TableName { get; }

        /// <summary>
        /// Returns stuff like "it".  Come up with something unique such as
        /// concatenating the first two letters of each word in the class name.
        /// If you do not know the class name, then come up with some random
        /// alpha numeric string.
        /// The result of a call to this interface must be constant.
        /// </summary>
        string CorrelationName { get; }

        /// <summary>
        /// Gets a list of keys for this class. "primaryKeys".  The size of 
        /// such an array is the number of keys.
        /// The result of a call to this interface must be constant.
        /// </summary>
        string[] Keys { get; }

        /// <summary>
        /// Returns attributes that can only be read, but never updated.
        /// This usually implies that these values are updated internally.
        /// Any properties in this list are excluded from any INSERT 
        /// or UPDATE statement, 
        /// but will be included in the set of properties returned from
        /// SELECT statements.  All such attributes must appear in the sourceRow
        /// within a call to convertSourceToBean().
        /// A value of null implies that there are no such properties
        /// The result of a call to this interface must be constant.
        /// </summary>
        string[] IncludeReadableProps { get; }

        /// <summary>
        /// Returns attributes that should not be read at all in SQL SELECT
        /// statements. (Other than key properties, which this framework
        /// must read in many cases).
        /// This list could include properties identical to members of
        /// the list included in the prior method. This exception indicates
        /// that this field is not needed for SELECT statements.
        /// A value of null implies that there are no such properties.
        /// The result of a call to this interface must be constant.
        /// </summary>
        string[] ExcludeReadableProps { get; }

        /// <summary>
        /// Returns attributes that can only be written, but never selected.
        /// The result of a call to this interface must be constant.
        /// </summary>
        string[] IncludeWritableProps { get; }

        /// <summary>
        /// Attributes that cannot be updated using UPDATE SQL statements.
        /// A value of null implies that there are no such properties.
        /// The result of a call to this interface must be constant.
		/// </summary>
        string[] ExcludeWritableProps { get; }

        /// <summary>
        /// Returns a join type. 
        /// </summary>
        JoinTypeType JoinType { get; }

        /// <summary>
        /// Returns a join condition which is either a null, or a legal SQL
        /// expression.  In the latter, the correlation name to a FROM table
        /// is prepended to the column name automatically.
        /// A value of null implies no join condition.
        /// </summary>
        string JoinCondition { get; }
    }
}
