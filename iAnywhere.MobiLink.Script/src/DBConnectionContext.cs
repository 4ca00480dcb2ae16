using System.Collections.Specialized;

namespace iAnywhere.MobiLink.Script
{
    /// <summary>
    /// Represents the context of the execution of a connection script.
    /// </summary>
    public interface DBConnectionContext
    {
        /// <summary>
        /// Gets the database connection.
        /// </summary>
        DBConnection GetConnection();
        /// <summary>
        /// Gets the server context.
        /// </summary>
        ServerContext GetServerContext();
        /// <summary>
        /// Gets the properties collection.
        /// </summary>
        /// <returns>Collection of name/value pairs representing the properties.</returns>
        NameValueCollection GetProperties();
        /// <summary>
        /// Gets the latest script_version value known to the server.
        /// </summary>
        string GetVersion();
        /// <summary>
        /// Gets the remote ID.
        /// </summary>
        string GetRemoteID();
        /// <summary>
        /// Gets a DownloadData object.
        /// </summary>
        DownloadData GetDownloadData();
        /// <summary>
        /// Gets a NetworkData object.
        /// </summary>
        NetworkData NetworkData { get; }
    }
}
