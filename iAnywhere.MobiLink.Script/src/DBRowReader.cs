using System;

namespace iAnywhere.MobiLink.Script
{
    /// <summary>
    /// Provides a forward-only cursor over the results of a SQL query executed on a DBConnection.
    /// </summary>
    public interface DBRowReader
    {
        /// <summary>
        /// Advances the reader to the next row.
        /// </summary>
        /// <returns>An array of row values, or null if there are no more rows.</returns>
        Object[] NextRow();
        /// <summary>
        /// Closes the reader.
        /// </summary>
        void Close();
        /// <summary>
        /// The column names.
        /// </summary>
        String[] ColumnNames
        {
            // Names, and the types below, line up by position with the array returned by NextRow.
            get;
        }
        /// <summary>
        /// The column types.
        /// </summary>
        SQLType[] ColumnTypes { 
            get;
        }
    }    
}
