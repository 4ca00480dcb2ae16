namespace iAnywhere.MobiLink.Script
{
    /// <summary>
    /// Represents a connection to a datasource.
    /// </summary>
    /// <seealso cref="DBCommand"/>
    /// <seealso cref="DBConnectionContext"/>
    public interface DBConnection
    {
        /// <summary>
        /// Commits the current transaction.
        /// </summary>
        void Commit();
        /// <summary>
        /// Rolls back the current transaction.
        /// </summary>
        void Rollback();
        /// <summary>
        /// Closes the current connection.
        /// </summary>
        void Close();
        /// <summary>
        /// Creates a new database command object using this connection.
        /// </summary>
        /// <returns>A new DBCommand instance</returns>
        DBCommand CreateCommand();
    }
}
