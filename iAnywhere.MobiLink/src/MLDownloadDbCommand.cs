/*
 * Wraps one download table's native row buffer as an ADO.NET command, so script code can queue
 * rows for the client. The constructor builds an MLDownloadParameterCollection from the schema
 * table: one parameter per column for upserts, or one per primary-key column for deletes. Callers
 * set the parameter values and call ExecuteNonQuery once per row, which moves the values to native
 * code. Most IDbCommand members throw, while settings that match the fixed behaviour are accepted
 * without effect. Disposing tells the native side that rows are no longer being added for this
 * table.
 */
using System;
using System.Data;

namespace iAnywhere.MobiLink
{
	/// <summary>
	/// This is the command that is used to apply INSERTs and UPDATEs as well as DELETEs.
	/// The CommandText is of the form: Upsert&lt;TABLE_NAME&gt; or Delete&lt;TABLE_NAME&gt;
	/// the parameterCollection is made up of parameters that correspond to the
	/// PK columns for a DELETE and all the parameters for an UPSERT. THe Command
	/// configures its parameter collection after being been given a SchemaTable to
	/// work from.
	/// </summary>
    public class MLDownloadDbCommand : IDbCommand, IDisposable
	{
        /// <summary>
        /// Holds the per-row values; it is built once in the constructor and reused by every
        /// ExecuteNonQuery call.
        /// </summary>
        MLDownloadParameterCollection _parameters;
        MLDownloadData _download_data;
        int _table_index = 0;
        DataTable _schema;
        /// <summary>
        /// When true, this is a delete command, which decides both the command text prefix and
        /// which columns get parameters.
        /// </summary>
        bool _for_delete = false;

        public MLDownloadDbCommand( MLDownloadData download_data,
                                    int table_index,
                                    DataTable schema,
                                    bool for_delete ) {
            _download_data = download_data;
            _table_index = table_index;
            _schema = schema;
            _for_delete = for_delete;
            _parameters = new MLDownloadParameterCollection( _download_data,
                                                             _table_index,
                                                             _schema,
                                                             _for_delete );
        }

        // Implementation of IDbCommand

        #region IDbCommand Members
        public string CommandText
        {
            get
            {
                // The text is derived, not stored: for a table named T this yields DeleteT or
                // UpsertT.
                if( _for_delete ) return "Delete" + _schema.TableName;
                else return "Upsert" + _schema.TableName;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public int CommandTimeout {
            get {
                return 0;
            }
            set
            {
                // Zero is accepted because it matches the getter; any other timeout is refused.
                if( value != 0 )
                {
                    throw new NotSupportedException();
                }
            }
        }

        public CommandType CommandType {
            get {
                return CommandType.Text;
            }
            set
            {
                if( value != CommandType.Text )
                {
                    throw new NotSupportedException();
                }
            }
        }

        public IDbConnection Connection {
            get {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public MLDownloadParameterCollection Parameters {
            get {
                return _parameters;
            }
        }

        /// <summary>
        /// The explicit interface version returns the same collection, so callers going through
        /// IDbCommand see the parameters built in the constructor.
        /// </summary>
        IDataParameterCollection IDbCommand.Parameters {
            get {
                return (IDataParameterCollection) _parameters;
            }
        }

        public IDbTransaction Transaction {
            get {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public UpdateRowSource UpdatedRowSource {
            get {
                return UpdateRowSource.None;
            }
            set
            {
                if( value != UpdateRowSource.None )
                {
                    throw new NotSupportedException();
                }
            }
        }

        public void Cancel() {
            // Cancel stops no running work; it asks each parameter to discard its pending value.
            _parameters.CancelValues();
        }
        public IDbDataParameter CreateParameter() {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Pushes the current parameter values as one pending row. It returns 0 when the native
        /// filter rejected the row and 1 when the row was kept, so the result reads as rows
        /// affected.
        /// </summary>
        public int ExecuteNonQuery() {
            bool retval = false;
            this._parameters.MoveRowToNative( ref retval );
            if( retval == true ) return 0;
            return 1;
        }

        public IDataReader ExecuteReader() {
            throw new NotSupportedException();
        }

        public IDataReader ExecuteReader(CommandBehavior behavior) {
            throw new NotSupportedException();
        }

        public object ExecuteScalar() {
            throw new NotSupportedException();
        }

        /// <summary>
        /// There is nothing to do here, because the parameters were configured in the constructor.
        /// </summary>
        public void Prepare() {
        }

        #endregion

        #region IDisposable Members
        void IDisposable.Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Tells the native layer that rows are no longer being added at this table index. The
        /// disposing flag is not consulted, so the call runs the same either way.
        /// </summary>
        private void Dispose( bool disposing )
        {
            MLTypeUtils.native_DoneAddingRows( _table_index,
                                               _download_data._native_table_data );

        }
        #endregion

    }
}
