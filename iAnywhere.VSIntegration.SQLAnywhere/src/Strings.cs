/*
 * Holds the identifiers of localized strings as constants and fetches their text. Each constant's
 * value is the same as its own name and serves as a key into the "<assembly name>.Strings"
 * resources that Resource.GetString reads, after it has set the thread's UI culture from the
 * registry.
 */
using System.Reflection;

namespace iAnywhere.VSIntegration.SQLAnywhere
{
	class Strings
	{
		/// <summary>
		/// Changing a constant's value changes the resource key looked up, so each value must match
		/// an entry in the Strings resources; renaming only the identifier does not. Being const,
		/// the values are compiled into the code that uses them.
		/// </summary>
		public const string FailedToGetSchemaForStmt                    = "FailedToGetSchemaForStmt";
        public const string FailedToGetSchemaForSP                      = "FailedToGetSchemaForSP";
        public const string SetProcParms                                = "SetProcParms";
		public const string DataColumn           				        = "DataColumn"; 
    	public const string SourceColumn         				        = "SourceColumn"; 
    	public const string DataSetColumns    				            = "DataSetColumns"; 
        public const string SourceColumns                               = "SourceColumns";
        public const string Parameter                                   = "Parameter";
        public const string Value                                       = "Value";
        public const string AddColumn                                   = "AddColumn";
        public const string LabelText                                   = "LabelText";
        public const string ControlType                                 = "ControlType";
        public const string MissingParmBinding                          = "MissingParmBinding";
		public const string AdapterConfigSucceeded 						= "AdapterConfigSucceeded";
		public const string AdapterConfigFailed 						= "AdapterConfigFailed";
		public const string GeneratedStmt 						        = "GeneratedStmt";
		public const string GeneratedTabMappings 				        = "GeneratedTabMappings";
		public const string Existing 	     					        = "Existing"; 
		public const string New 		     					        = "New"; 
    	public const string None 		     					        = "None"; 
		public const string EnterSQL 	     					        = "EnterSQL"; 
		public const string EnterConnProps 					            = "EnterConnProps"; 
		public const string NewConn 	    					        = "NewConn"; 
		public const string DataSrcFiles 				    	        = "DataSrcFiles"; 
		public const string DatabaseFiles 				    	        = "DatabaseFiles"; 
		public const string TestingConnStr 				                = "TestingConnStr"; 
		public const string ConnSucceeded 				            	= "ConnSucceeded"; 
		public const string ConfigAdapter						        = "ConfigAdapter"; 
		public const string GenerateDataSet	    						    = "GenerateDataSet";
		public const string PreviewData							        = "PreviewData"; 
		public const string DesignDataForm  					        = "DesignDataForm"; 
		public const string Server 										= "Server"; 
		public const string Address				 						= "Address"; 
		public const string Port				 						= "Port"; 
		public const string EnterNameForDataSet	 		                = "EnterNameForDataSet"; 
		public const string SchemaFileAlreadyExists                     = "SchemaFileAlreadyExists"; 
		public const string SelectExistingDataSet		                = "SelectExistingDataSet"; 
		/// <summary>
		/// "Null" here is only a resource key, not a null value; like every constant in this class,
		/// it yields localized text only through GetString.
		/// </summary>
		public const string Null						                = "Null"; 
		public const string Adapter						                = "Adapter"; 
		public const string Name						                = "Name"; 
		public const string DataType					                = "DataType"; 
		public const string UntypedDataSet				                = "UntypedDataSet"; 
		public const string Rows						                = "Rows"; 
		public const string DataSetSize					                = "DataSetSize"; 
		public const string Bytes						                = "Bytes"; 
		public const string NoActiveConn				                = "NoActiveConn"; 
		public const string InvalidTypeObj  			                = "InvalidTypeObj";
		public const string InvalidParmObj  			                = "InvalidParmObj";

		/// <summary>
		/// Passes the assembly containing this class, so the lookup always uses this assembly's
		/// Strings resources whichever assembly the caller is in. A name absent from the resources
		/// makes ResourceManager.GetString return null rather than throw.
		/// </summary>
		static public string GetString( string name )
		{
			return Resource.GetString(name, Assembly.GetExecutingAssembly());
		}
	}
}
