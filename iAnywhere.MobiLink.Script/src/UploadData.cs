using System;

namespace iAnywhere.MobiLink.Script
{
    /// <summary>
    /// Information about the tables being uploaded.
    /// </summary>
    public interface UploadData
    {
        /// <summary>
        /// Gets the tables involved in this upload.
        /// </summary>
        /// <returns>An array of UploadedTableData objects.</returns>
        UploadedTableData[] GetUploadedTables();
        /// <summary>
        /// Gets the UploadedTableData object for the given table.
        /// </summary>
        /// <param name="table_name">The table name.</param>
        /// <returns>The UploadedTableData object.</returns>
        UploadedTableData GetUploadedTableByName(String table_name);
    }
}
