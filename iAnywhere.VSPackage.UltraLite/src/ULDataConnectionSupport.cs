/*
 * Adapts the UltraLite ADO.NET provider to Visual Studio data connections. Execute and
 * ExecuteWithoutResults load the shared BaseCommand through ExecuteCommon and then run it. An
 * INSERT, UPDATE or DELETE sent to Execute runs as a non-query and is answered with a SELECT of a
 * table. BeginTransaction stores _transaction, which ExecuteWithoutResults attaches to its command
 * until CommitTransaction or RollbackTransaction clears it.
 */
using System;
using System.Data;

using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;

using iAnywhere.Data.UltraLite;

namespace iAnywhere.VSPackage.UltraLite
{
	internal class ULDataConnectionSupport : AdoDotNetConnectionSupport
	{
		/// <summary>
		/// Leading keywords, matched case-insensitively after trimming, that make Execute treat a
		/// statement as a non-query.
		/// </summary>
		private static readonly string[] NON_QUERY_SQL_KEYWORDS = {
																			"INSERT",
																			"UPDATE",
																		   "DELETE"
																	   };
		
		/// <summary>
		/// Null unless BeginTransaction has run without a later commit or rollback.
		/// </summary>
		private IDbTransaction _transaction;

		public ULDataConnectionSupport() : base ( "iAnywhere.Data.UltraLite" ) 
		{
			// Sets the provider's static runtime type before any connection is opened.
			ULDatabaseManager.RuntimeType = ULRuntimeType.STANDALONE_UL;
		}

		protected override DataSourceInformation CreateDataSourceInformation()
		{
			return new ULDataSourceInformation();
		}

		public override bool Open( bool doPromptCheck )
		{
			return base.Open( doPromptCheck );
		}

		/// <summary>
		/// Replaces BaseCommand's text and parameters, turning each DataParameter into a
		/// ULParameter. A Type string that doesn't exactly name a DbType member keeps the
		/// provider's default type; e.g. "Int32" parses, but "int" does not.
		/// </summary>
		private void ExecuteCommon( string command, DataParameter[] parameters )
		{
			BaseCommand.CommandText = command;
			BaseCommand.CommandType = CommandType.Text;

			BaseCommand.Parameters.Clear();

			if ( parameters != null ) {
				for ( int i = 0; i < parameters.Length; i++ ) {
					ULParameter p = new ULParameter();
					p.ParameterName = parameters[ i ].Name;
					p.Value = parameters[ i ].Value;

					try {
						DbType dbType = ( DbType ) Enum.Parse( typeof( DbType ), parameters[ i ].Type );
						p.DbType = dbType;
					} catch ( Exception ) {
						// There were problems converting type, so skip it.
					}

					p.Size = parameters[ i ].Size;
					BaseCommand.Parameters.Add( p );
				}
			}
		}

		public override  Microsoft.VisualStudio.Data.DataReader Execute( string command, 
			int commandType, 
			DataParameter[] parameters, 
			int commandTimeout )
		{
			String commandtrimmed = command.Trim();
			foreach ( string keyword in NON_QUERY_SQL_KEYWORDS ) {
				if ( commandtrimmed.StartsWith( keyword, StringComparison.InvariantCultureIgnoreCase ) ) {
					// Run the non-query statement, then return the rows of the affected table.
					ExecuteWithoutResults( command, commandType, parameters, commandTimeout );

					// Find data table name and return a data reader.
					ULConnection conn = BaseCommand.Connection as ULConnection;
					ULCommand comm = BaseCommand as ULCommand;
					if ( conn != null && comm != null ) {
						ULDatabaseSchema schema = conn.Schema;
						// Schema table indices run from 1 to TableCount. The first table whose
						// name appears in the statement is chosen, using a case-sensitive
						// substring test on the whole statement. If no name matches, the loop
						// reaches i == TableCount and selects the last table.
						for ( int i = 1; i <= schema.TableCount; i++ ) {
							string tableName = schema.GetTableName( i );
							if ( command.Contains( tableName ) || i == schema.TableCount ) {
								comm.CommandText = "SELECT * FROM \"" + tableName + "\"";
								System.Data.IDataReader reader = comm.ExecuteResultSet();
								return new AdoDotNetDataReader( reader );
							}
						}	
					}

					// For some reason we've been unable to determine a data table for the
					// non-query statement.  Return an empty table.
					return new AdoDotNetDataTableReader( new System.Data.DataTable() );
				}
			}

			ExecuteCommon( command, parameters );	
			BaseCommand.Transaction = null;
			return new AdoDotNetDataReader( BaseCommand.ExecuteReader() );
		}

		public override int ExecuteWithoutResults( string command, 
			int commandType, 
			DataParameter[] parameters, 
			int commandTimeout )
		{
			ExecuteCommon( command, parameters );
			BaseCommand.Transaction = _transaction;
			return BaseCommand.ExecuteNonQuery();
		}
		/// <summary>
		/// Override parent class's BeginTransaction method.
		/// Use ReadUnCommitted to avoid any locking issues.
		/// </summary>
		public override int BeginTransaction()
		{
			_transaction = Connection.BeginTransaction( IsolationLevel.ReadUncommitted );

			return 0;
		}

		public override int CommitTransaction()
		{
			// Throws NullReferenceException if no BeginTransaction came before this call.
			_transaction.Commit();
			_transaction = null;

			return 0;
		}

		public override int RollbackTransaction()
		{
			_transaction.Rollback();
			_transaction = null;

			return 0;
		}

		protected override object GetServiceImpl( Type serviceType )
		{
			// Services not handled here fall to the base class. The resolver and converter receive
			// the site as a DataConnection, which is null if the site is of another type.
			if ( serviceType == typeof ( DataViewSupport ) ) {
				return new ULDataViewSupport();
			} else if ( serviceType == typeof ( DataObjectSupport ) ) {
				return new ULDataObjectSupport();
			} else if ( serviceType == typeof ( DataObjectIdentifierResolver ) ) { 
				return new ULDataObjectIdentifierResolver( Site as DataConnection );
			} else if ( serviceType == typeof ( DataObjectIdentifierConverter ) ) {
				return new ULDataObjectIdentifierConverter( Site as DataConnection );
			} else {
				return base.GetServiceImpl( serviceType );
			}
		}
	}
}
