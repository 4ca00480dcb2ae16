using System;

namespace iAnywhere.MobiLink.Script
{
    /// <summary>
    /// Information about the tables being downloaded.
    /// </summary>
    public interface DownloadData
    {
        /// <summary>
        /// Gets the download tables involved in this download.
        /// </summary>
        /// <returns>An array of DownloadTableData objects.</returns>
        DownloadTableData[] GetDownloadTables();
        /// <summary>
        /// Gets the DownloadTableData object for the given table.
        /// </summary>
        /// <param name="table_name">The table name.</param>
        /// <returns>The DownloadTableData object.</returns>
        DownloadTableData GetDownloadTableByName(String table_name);
    }
}
