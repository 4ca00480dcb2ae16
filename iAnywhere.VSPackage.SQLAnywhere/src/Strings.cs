/*
 * The constants hold resource names, not display text. Each value equals its own identifier.
 * GetString turns a name into localized text by passing it, together with this assembly, to
 * Resource.GetString. For example, GetString(Strings.Tables) looks up the resource named "Tables".
 */
using System.Text;

namespace iAnywhere.VSPackage.SQLAnywhere {
	/// <summary>
	/// Brings in all the strings from the .resx file.
	/// </summary>
	internal class Strings
	{
		// Formatted strings
		public const string FailedToGetService	= "FailedToGetService";
		public const string QueryResults			= "QueryResults";
		public const string Column				= "Column";

		// Component Heading Categories
		public const string Connection			= "Connection";
		public const string Parameter				= "Parameter";
		public const string Procedure				= "Procedure";
		public const string Procedures			= "Procedures";
		public const string Table					= "Table";
		public const string Tables				= "Tables";
		public const string View					= "View";
		public const string Views					= "Views";

        public const string Opened = "Opened";
        public const string Closed = "Closed";

		// Connection context list
		public const string AddConnection			= "AddConnection";
		public const string CloseConnection		= "CloseConnection";
		public const string Delete				= "Delete";
		public const string FilterObjectByOwner	= "FilterObjectByOwner";
		public const string Properties			= "Properties";
		public const string Refresh				= "Refresh";
		public const string Rename				= "Rename";

		// Other strings
		public const string RetrieveData			= "RetrieveData";
		public const string DataConnections		= "DataConnections";
		public const string ConnectionFolder		= "ConnectionFolder";
		public const string DbObjectFolder		= "DbObjectFolder";
		public const string FailedToCreateToolWin = "FailedToCreateToolWin";
        public const string DatabaseFiles = "DatabaseFiles";
		public const string UltraLite = "UltraLite";

		/// <summary>
		/// Gets a localized string from the resources.
		/// </summary>
		/// <param name="name">The resource name.</param>
		/// <returns></returns>
		static public string GetString(string name)
		{
			// GetExecutingAssembly returns the assembly containing this method, so the lookup uses
			// this package's resources whichever assembly calls it.
			return iAnywhere.VSIntegration.SQLAnywhere.Resource.GetString(name, System.Reflection.Assembly.GetExecutingAssembly());
		}
	}
} // end namespace
