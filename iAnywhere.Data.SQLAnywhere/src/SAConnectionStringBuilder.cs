/*
 * Gives the connection string builder its table of known options and hands that table to the base
 * class every time a builder is constructed. The static constructor fills the table once, keyed by
 * property name, and every instance shares it. Each constructor registers the options before it
 * assigns any connection string.
 */
using System.Collections.Generic;

namespace iAnywhere.Data.SQLAnywhere
{
    /// <summary>
    /// Builds and reads connection strings of the provider. Each entry maps a property key to its
    /// short keyword and, where it has one, an alternative name.
    /// </summary>
    public sealed class SAConnectionStringBuilder : SAConnectionStringBuilderBase
    {
        /// <summary>
        /// Shared by every instance; a key is a property name such as UserID.
        /// </summary>
        private static Dictionary<string, ConnectionOptions> s_ConnectionOptions;

        static SAConnectionStringBuilder()
        {
            s_ConnectionOptions = new Dictionary<string, ConnectionOptions>();
            // Each array holds the property name, the short keyword, and an alternative name or
            // null; every option is a String whose default is empty.
            foreach (string[] option in new string[][] {
                new string[] { "DataSourceName", "DSN", "Data Source" },
                new string[] { "DatabaseFile", "DBF", null },
                new string[] { "DatabaseName", "DBN", null },
                new string[] { "FileDataSourceName", "FileDSN", null },
                new string[] { "Host", "Host", null },
                new string[] { "Integrated", "INT", null },
                new string[] { "Password", "PWD", null },
                new string[] { "ServerName", "ENG", "Server" },
                new string[] { "UserID", "UID", "User ID" } })
            {
                // The indexer is used, so a repeated property name replaces the earlier entry
                // instead of throwing.
                s_ConnectionOptions[option[0]] = new ConnectionOptions(option[0], option[1], option[2], ConnectionOptionType.String, "");
            }
        }

        public SAConnectionStringBuilder() : this(null) { }

        public SAConnectionStringBuilder(string connectionString)
        {
            // The options are registered before ConnectionString is assigned; a null or empty
            // string leaves the builder with no values.
            SetConnectionOptions(s_ConnectionOptions);
            if (connectionString != null && connectionString.Length > 0)
            {
                ConnectionString = connectionString;
            }
        }
    }
}
