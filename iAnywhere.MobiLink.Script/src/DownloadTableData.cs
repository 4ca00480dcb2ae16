using System;
using System.Data;

namespace iAnywhere.MobiLink.Script
{
    /// <summary>
    /// Information about a table being downloaded.
    /// </summary>
    public interface DownloadTableData
    {
        /// <summary>
        /// Gets the name of the table.
        /// </summary>
        /// <returns>The table name.</returns>
        String GetName();

        /// <summary>
        /// Gets the last download time for the device.
        /// </summary>
        /// <returns>The last download time.</returns>
        /// <returns>DateTime.MinValue if the last download time is unknown.</returns>
        DateTime GetLastDownloadTime();
        /// <summary>
        /// Gets the schema of the table.
        /// </summary>
        /// <returns>A DataTable describing the possible columns, primary key, etc.</returns>
        DataTable GetSchemaTable();

        /// <summary>
        /// Gets the upload command set up to do this download.
        /// </summary>
        /// <returns>The set-up IDbCommand object.</returns>
        /// <returns>null if there is no set-up upsert command.</returns>
        /// <remarks>Since this is an IDbCommand object, the caller should check whether is is
        /// a DBCommand object using is. C# code might look something like:
        /// idb = download_table_data.GetUpsertCommand();
        /// if( idb != null ) {
        ///   if( idb is DBCommand ) {
        ///     dbc = (DBCommand) idb;
        ///     Console.WriteLine( dbc.Parameters.Count );
        ///   } else {
        ///     Console.WriteLine( "The set-up upsert is not a MobiLink download command." );
        ///   }
        /// }
        /// </remarks>
        IDbCommand GetUpsertCommand();

        /// <summary>
        /// Gets the download deletion command set up to do this download.
        /// </summary>
        /// <returns>The set-up IDbCommand object.</returns>
        /// <returns>null if there is no set-up download deletion command.</returns>
        /// <remarks>Since this is an IDbCommand object, the caller should check whether is is
        /// a DBCommand object using is. C# code might look something like:
        /// idb = download_table_data.GetDeleteCommand();
        /// if( idb != null ) {
        ///   if( idb is DBCommand ) {
        ///     dbc = (DBCommand) idb;
        ///     Console.WriteLine( dbc.Parameters.Count );
        ///   } else {
        ///     Console.WriteLine( "The set-up download deletion is not a MobiLink download command." );
        ///   }
        /// }
        /// </remarks>
        IDbCommand GetDeleteCommand();
    }
}
