namespace iAnywhere.QAnywhere.ClientImpl
{
    /// <summary>
    /// A SchemaHelper whose optional lists are null (no such properties) and whose tables join
    /// without a condition of their own; subclasses name the table, its correlation and its keys.
    /// </summary>
    internal abstract class SchemaHelperAdapter : SchemaHelper
    {
        public abstract string TableName { get; }

        public abstract string CorrelationName { get; }

        public abstract string[] Keys { get; }

        public virtual string[] IncludeReadableProps
        {
            get { return null; }
        }

        public virtual string[] ExcludeReadableProps
        {
            get { return null; }
        }

        public virtual string[] IncludeWritableProps
        {
            get { return null; }
        }

        public virtual string[] ExcludeWritableProps
        {
            get { return null; }
        }

        public virtual JoinTypeType JoinType
        {
            get { return JoinTypeType.CROSS; }
        }

        public virtual string JoinCondition
        {
            get { return null; }
        }
    }
}
