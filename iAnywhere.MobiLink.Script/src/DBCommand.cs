using System;

namespace iAnywhere.MobiLink.Script
{
    /// <summary>
    /// Represents a command that executes at a datasource.
    /// </summary>
    /// <seealso cref="DBConnection"/>
    /// <seealso cref="iAnywhere.MobiLink.Script.DBRowReader"/>
    public interface DBCommand
    {
        /// <summary>
        /// Prepares the command for execution.
        /// </summary>
        void Prepare();
        /// <summary>
        /// Executes a SQL statement.
        /// </summary>
        /// <returns>The number of rows affected.</returns>
        int ExecuteNonQuery();
        /// <summary>
        /// Executes a SQL query.
        /// </summary>
        /// <returns>The rows resulting from the execution of the query.</returns>
        DBRowReader ExecuteReader();
        /// <summary>
        /// Closes the command.
        /// </summary>
        void Close();
        /// <summary>
        /// The SQL command to execute.
        /// </summary>
        String CommandText
        {
            get;
            set;
        }
        /// <summary>
        /// The parameters in the command.
        /// </summary>
        DBParameterCollection Parameters { get; }

    }

}
