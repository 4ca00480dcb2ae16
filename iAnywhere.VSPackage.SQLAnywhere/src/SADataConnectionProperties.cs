/*
 * Describes connection properties for the iAnywhere.Data.SQLAnywhere provider in the Visual Studio
 * data tools. Each key property turns a property name into its connection-string keyword through
 * SAConnectionStringBuilder. IsComplete reads those keys from the inherited property bag to decide
 * whether enough settings are present.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;

using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using iAnywhere.Data.SQLAnywhere;

namespace iAnywhere.VSPackage.SQLAnywhere
{
    class SADataConnectionProperties : AdoDotNetConnectionProperties
	{
        #region Public Properties

        /// <summary>
        /// Returns true as soon as one of three tests passes. First, any location key (database
        /// file, database name, data source, file data source, host or server) holds a non-blank
        /// string. Second, user ID and password both hold non-blank strings. Third, the integrated
        /// setting is the string "Yes", ignoring case and surrounding spaces. A value that is not a
        /// string counts as absent, so a boolean true under the integrated key does not pass.
        /// </summary>
        public override bool IsComplete
        {
            get
            {
                string[] nameToCheck = new string[] { DatabaseFileKey, DatabaseNameKey, DataSourceNameKey, FileDataSourceNameKey, HostNameKey, ServerNameKey };
                foreach (string key in nameToCheck)
                {
                    if ((this[key] != null) && (this[key] is string) && ((this[key] as string).Trim().Length > 0))
                        return true;
                }

                object userid = this[UserIDKey];
                object password = this[PasswordKey];
                if ((userid != null) && (userid is string) &&
                    ((userid as string).Trim().Length > 0) &&
                    (password != null) && (password is string) &&
                    ((password as string).Trim().Length > 0))
                    return true;

                object intObj = this[IntegratedKey];
                if ((intObj != null) && (intObj is string) && "Yes".Equals((intObj as string).Trim(), StringComparison.InvariantCultureIgnoreCase))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Creates a new SAConnectionStringBuilder on every call, so every key property below
        /// repeats this work each time it is read.
        /// </summary>
        public static string GetKeyword(string propName)
        {
            SAConnectionStringBuilder builder = new SAConnectionStringBuilder();
            return builder.GetKeyword(propName);
        }

        public static string DatabaseFileKey
        {
            get { return GetKeyword("DatabaseFile"); }
        }

        public static string DatabaseNameKey
        {
            get { return GetKeyword("DatabaseName"); }
        }

        public static string DataSourceNameKey
        {
            get { return GetKeyword("DataSourceName"); }
        }

        public static string HostNameKey
        {
            get { return GetKeyword("Host"); }
        }

        public static string FileDataSourceNameKey
        {
            get { return GetKeyword("FileDataSourceName"); }
        }

        public static string ServerNameKey
        {
            get { return GetKeyword("ServerName"); }
        }

        public static string IntegratedKey
        {
            get { return GetKeyword("Integrated"); }
        }

        public static string UserIDKey
        {
            get { return GetKeyword("UserID"); }
        }

        public static string PasswordKey
        {
            get { return GetKeyword("Password"); }
        }
        #endregion

        #region Public Methods
        //
        // A constructor that is common in all DataConnectionProperties-derived
        // classes. Note that the invariant provider name of the SA .NET
        // data provider is passed to the base class constructor.
        //
        public SADataConnectionProperties()
            : base("iAnywhere.Data.SQLAnywhere")
        {
        }

        /// <summary>
        /// Passes the connection string to the base class together with the same invariant provider
        /// name the parameterless constructor uses.
        /// </summary>
        public SADataConnectionProperties(string connectionString)
            : base("iAnywhere.Data.SQLAnywhere", connectionString)
		{
        }
        #endregion
    }
}
