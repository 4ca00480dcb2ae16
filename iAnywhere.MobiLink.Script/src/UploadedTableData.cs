using System;
using System.Data;

namespace iAnywhere.MobiLink.Script
{
    /// <summary>
    /// Information about a table being uploaded.
    /// </summary>
    public interface UploadedTableData
    {
        /// <summary>
        /// Gets the name of the uploaded table.
        /// </summary>
        /// <returns>The table name.</returns>
        String GetName();
        /// <summary>
        /// Gets the schema of the uploaded table.
        /// </summary>
        /// <returns>A DataTable describing the uploaded columns, primary keys, etc.</returns>
        DataTable GetSchemaTable();
        /// <summary>
        /// Gets rows for deleted rows uploaded.  Will only contain primary key columns.
        /// </summary>
        /// <returns>A data reader of the resulting rows.</returns>
        IDataReader GetDeletes();
        /// <summary>
        /// Gets rows for insert change rows uploaded.
        /// </summary>
        /// <returns>A data reader of the resulting rows.</returns>
        IDataReader GetInserts();
        /// <summary>
        /// Gets old and new rows for update change rows uploaded.  Some columns may only have one value,
        /// such as primary key columns and other columns that were not part of the update change rows.
        /// </summary>
        /// <returns>A data reader of the resulting rows.</returns>
        UpdateDataReader GetUpdates();

        
    }
}
