/*
 * Holds dictionary key names, the provider invariant name and a column size as compile-time
 * constants shared across the package.
 */
using System;

namespace iAnywhere.VSPackage.SQLAnywhere {
        // Constants shared throughout the package.
	internal class Constants
	{
		public const string ConnStrKey	= "ConnectionString";
		public const string DataSourceKey	= "DataSource";
		public const string ConnectionsKey		= "Connections";
		public const string DataSourcesKey		= "DataSources";
		public const string OwnersKey				= "Owners";           
        public const string DisplayNameKey        = "DisplayName";
		public const string ProviderName			= "iAnywhere.Data.SQLAnywhere";         
        /// <summary>
        /// Int32.MaxValue is 2,147,483,647, the largest value an int can hold.
        /// </summary>
        public const int    BlobColumnSize				= Int32.MaxValue; // size of database column.
	}
} // end namespace
