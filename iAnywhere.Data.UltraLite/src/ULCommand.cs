/*
 * Runs SQL text, or opens a table directly, against a ULConnection through a native
 * prepared-statement handle. Prepare creates the handle lazily and later executions reuse it.
 * Unprepare closes it whenever the text, command type or connection changes, and ProtectResultSet
 * hands it to an open reader so that reader keeps its rows when the command is prepared again.
 * Each execution path runs Validate, Prepare and SendParameters, then sets _isExecuting, which
 * makes a second execution on the same command fail. The Begin/End pairs share _currentAsyncResult
 * and an AutoResetEvent: the non-query form runs the native execute on a new thread, and its End
 * call waits for the event and rethrows any exception captured there.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;

namespace iAnywhere.Data.UltraLite
{
	public sealed class ULCommand: DbCommand, ICloneable
	{
		private ULConnection	_conn;
		private string			_cmdText;
		private ULTransaction	_transaction;
		private CommandType		_cmdType;
		private bool			_designTimeVisible;
		private UpdateRowSource	_updatedRowSource;
		/// <summary>
		/// Native prepared statement; IntPtr.Zero means not prepared. Prepare sets it, and
		/// Unprepare or ProtectResultSet clears it.
		/// </summary>
		private IntPtr			_natPrepStmt;
		private ULParameterCollection  _parms;
		private string			_index;
		private int				_recordsAffected;
		/// <summary>
		/// Reader returned by the last query execution, kept so Dispose or a later execution can
		/// pass it the native handle; cleared by NotifyResultSetIsClosing.
		/// </summary>
		private ULDataReader	_resultSet;
	    /// <summary>
	    /// Name of the running entry point, shown in Validate's error when the connection is not
	    /// open.
	    /// </summary>
	    private string			_exeMethodName;
		private bool			_disposed;
		/// <summary>
		/// Number of parameters bound on the last execution; SendParameters compares against it to
		/// decide whether stale bindings must be dropped.
		/// </summary>
		private int				_prevParmCount;
		/// <summary>
		/// Guard read by AssertNotAlreadyExecuting; for an asynchronous non-query it stays true
		/// until EndExecuteNonQuery.
		/// </summary>
		private bool			_isExecuting;
		/// <summary>
		/// Non-null only between a Begin call and its End call; while set, ExecuteNonQuery runs the
		/// statement on a background thread.
		/// </summary>
		private AsyncCommandResult _currentAsyncResult;
		/// <summary>
		/// Created on the first Begin call, set by SignalAsyncComplete and waited on by the End
		/// methods; being auto-reset, each Set releases one wait.
		/// </summary>
		private System.Threading.AutoResetEvent _asyncController;
		private ULDataReader _readerReturned;
		/// <summary>
		/// Exception thrown on the background thread, rethrown once by EndExecuteNonQuery and then
		/// cleared.
		/// </summary>
		private Exception _asyncException;

		public ULCommand()
		{
			Init();
		}

		public ULCommand(string cmdText)
		{
			Init();
			CommandText = cmdText;
		}

		public ULCommand(string cmdText, ULConnection connection)
		{
			Init();
			CommandText = cmdText;
			Connection = connection;
		}

		public ULCommand(string cmdText, ULConnection connection, ULTransaction transaction)
		{
			Init();
			CommandText = cmdText;
			Connection = connection;
			Transaction = transaction;
		}

		/// <summary>
		/// Shared by all constructors: an empty Text command with no connection, no native handle
		/// and an empty parameter collection.
		/// </summary>
		private void Init()
		{
			_conn					= null;
			_cmdText				= "";
			_transaction			= null;
			_cmdType				= CommandType.Text;
			_designTimeVisible		= false;
			_updatedRowSource		= UpdateRowSource.Both;
			_natPrepStmt			= IntPtr.Zero;
			_parms					= new ULParameterCollection();
			_resultSet				= null;
			_isExecuting			= false;
			_prevParmCount			= 0;
		}

		/// <summary>
		/// A pending asynchronous execution is first finished through the matching End call, which
		/// waits for the background thread before the handle is closed. The finally block still
		/// cleans up if End throws, for example when it rethrows the captured exception. When
		/// disposing, an open reader takes over the native handle through ProtectResultSet, so
		/// Unprepare then has nothing left to close.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( !_disposed )
			{
				try
				{
					if (_isExecuting && _currentAsyncResult != null)
                    { 
						if (_currentAsyncResult.AsyncCommandType == AsyncCommandType.ExecuteReader)
						{
							EndExecuteReader(_currentAsyncResult);
						}
						else
						{
							EndExecuteNonQuery(_currentAsyncResult);
						}
                    }
				}
				finally
				{
					if(disposing)
					{
						if (_resultSet != null)
						{
							ProtectResultSet();
						}

						Unprepare();
					}
					// expedite removal of this child from the connection's child list
					if( null != _conn )
					{
						_conn.RemoveChild( this );
					}
					_conn = null;           // drop reference to connection - may already be done but not guaranteed

					_disposed = true;
					// If we have a result set then clear our reference to it
					// so that the GC can clean it up.
					if (_resultSet != null)
					{
						// Reached only when ProtectResultSet did not clear the reader, such as
						// when disposing is false or no native handle existed.
						_resultSet.NotifyPrepStmtIsClosing();
						_resultSet = null;
					}

					base.Dispose(disposing);
				}
			}
		}

		/// <summary>
		/// Copies the settings and a clone of each parameter; the native handle is not shared, so
		/// the clone prepares its own, and setting Connection also registers the clone as a child
		/// of that connection.
		/// </summary>
		object ICloneable.Clone()
		{
			ULCommand clonedCommand = new ULCommand();

			clonedCommand.CommandType		= CommandType;
			clonedCommand.CommandText		= CommandText;
			clonedCommand.Connection		= Connection;
			clonedCommand.IndexName = IndexName;
			clonedCommand.Transaction		= Transaction;
			clonedCommand.UpdatedRowSource	= UpdatedRowSource;
			clonedCommand.DesignTimeVisible	= DesignTimeVisible;

			foreach( Object obj in Parameters )
				clonedCommand.Parameters.Add( (obj as ICloneable).Clone() );

			return clonedCommand;
		}

		// called by our ultralite connection when the connection is closing, do not close command here - but need to reset connection incase
		// we never are closed
		internal void NotifyConnIsClosing()
		{
			// Closes only the native handle; the command stays usable and prepares again on its
			// next execution.
			if (!_disposed && _conn != null)
			{
				Unprepare();
			}
		}

		// Called when the result set associated with this command ( if any ) is closed
		internal void NotifyResultSetIsClosing()
		{
			_resultSet = null;
        }

		/// <summary>
		/// Checks run in this order: not disposed, connection set, connection open, transaction
		/// consistency, non-blank text. With no transaction, or one whose Connection is null, the
		/// connection must have no open transaction; otherwise the transaction must belong to this
		/// connection. Example: the connection holds transaction T and Transaction is null, so this
		/// throws.
		/// </summary>
		private void Validate()
		{

			// Make sure command objects are cool
			if (_disposed)
			{
				throw new ULException(ULSQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "ULCommand");
			}

			if (_conn == null)
			{
				throw new System.InvalidOperationException(
						ULRes.GetString(ULResID.IDS_AMP_PROP_NOT_INITIALIZED1, "Connection"));
			}

			if ( _conn.State != ConnectionState.Open)
			{
				throw new System.InvalidOperationException(
						ULRes.GetString(ULResID.IDS_AMP_INVALID_OPER_ON_EXECUTE_CMD, _exeMethodName));
			}

			if (_transaction == null || _transaction.Connection == null)
			{
				if (_conn.Transaction != null)
				{
					throw new System.InvalidOperationException(
						ULRes.GetString(ULResID.IDS_AMP_CMD_TRAN_NOT_INIT));
				}
			}
			else if (_conn != _transaction.Connection)
			{
				throw new System.InvalidOperationException(
						ULRes.GetString(ULResID.IDS_AMP_TRAN_NOT_MATCH_CONN));
			}

			// Make sure validation of the command objects
			if (_cmdText == null || _cmdText.Trim().Length < 1)
			{
				throw new System.InvalidOperationException(
						ULRes.GetString(ULResID.IDS_AMP_PROP_NOT_INITIALIZED1, "CommandText"));
			}									 
		}

		/// <summary>
		/// Resetting _prevParmCount is needed because a fresh handle has no bindings, so the next
		/// SendParameters must not prepare again; this requires _conn to be set whenever the handle
		/// is non-zero.
		/// </summary>
		private void Unprepare()
		{
			if (_natPrepStmt != IntPtr.Zero)
			{
				_conn.Native.PrepStmtClose(_natPrepStmt);
				_natPrepStmt = IntPtr.Zero;
			}
			_prevParmCount = 0;
		}

		internal int RecordsAffected
		{
			get
			{
				return _recordsAffected;
			}
		}

		/// <summary>
		/// Prepares first if needed; the native call writes 1 into result when the statement yields
		/// rows.
		/// </summary>
		private bool HasResultSet()
		{
			unsafe
			{
				byte result = 0;
				
				Prepare();
				if(false == _conn.Native.PrepStmtHasResultSet(_natPrepStmt, &result))
				{
					_conn.RuntimeErrorCheck();
				}
				return 1 == result;
			}
		}

		private void AssertNotAlreadyExecuting() 
		{
			if (_isExecuting)
			{
				throw new System.InvalidOperationException(
					ULRes.GetString(ULResID.IDS_AMP_CMD_IS_ALREADY_EXECUTING));
			}
		}

		/// <summary>
		/// Ownership of the handle passes to the open reader and both references are dropped, so
		/// the next Prepare makes a fresh statement instead of disturbing the reader's rows.
		/// </summary>
		private void ProtectResultSet()
		{
			if (this._natPrepStmt != IntPtr.Zero && this._resultSet != null)
			{
				this._resultSet.PassPrepStmt(this._natPrepStmt);
				this._natPrepStmt = IntPtr.Zero;
				this._resultSet = null;
			}
		}

		[Description("A string the text of the SQL statement or the name of the table")]
		[Category("Data")]
		public override string    CommandText
		{
			get
			{
				return _cmdText;
			}
			set
			{
				// Only real changes of text drop the prepared statement; assigning the same text
				// keeps it.
				if (!_cmdText.Equals(value))
				{
					Unprepare();
				}
				// Null is stored as an empty string, which Validate then rejects at execution.
				_cmdText = (null == value) ? "" : value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override int     CommandTimeout
		{
			get
			{
				// Always reports no timeout; setting a value throws because timeouts are not
				// supported.
				return 0;
			}
			set
			{
				throw new ULException(ULSQLCode.SQLE_NOT_SUPPORTED_IN_ULTRALITE, null);
			}
		}

		[Description("How to interpret the CommandText.")]
		[Category("Data")]
		public override CommandType    CommandType
		{
			get
			{
				return _cmdType;
			}
			set
			{
				// Stored procedures are refused; switching between Text and TableDirect drops the
				// prepared statement.
				if (value == CommandType.StoredProcedure)
				{
					throw new System.ArgumentException(ULRes.GetString(ULResID.IDS_AMP_CMD_STOREDPROC_NOT_SUPPORTED), "value");
				}
				if (_cmdType != value)
					Unprepare();
				_cmdType = value;
			}
		}

		protected override DbConnection DbConnection
		{
			get
			{
				return Connection;
			}
			set
			{
				Connection = (ULConnection) value;
			}
		}

		[Description("The ULConnection class object on which to execute the command.")]
		[Category("Behavior")]
		public ULConnection Connection
		{
			get
			{
				return _conn;
			}
			set
			{
				// The connection cannot be switched in the middle of an execution, including a
				// pending asynchronous one.
				AssertNotAlreadyExecuting();

				// The old handle belongs to the old connection, so it is closed and this command
				// leaves that connection's child list before the swap.
				if (_conn != null)
				{
					_conn.RemoveChild( this );
					Unprepare();
				}
				_conn = value;
				if (value != null)
				{
					_conn.AddChild( this );
				}
			}
		}

		[Browsable(false)]
		[DesignOnly(true)]
		[DefaultValue(false)]
		public override bool DesignTimeVisible
		{
			get
			{
				return _designTimeVisible;
			}
			set
			{
				_designTimeVisible = value;
			}
		}

		[Browsable(false)]
		public string IndexName
		{
			get
			{
				return _index;
			}
			set
			{
				// An empty name is stored as null, which Plan reports as the primary index.
				if(String.Empty.Equals(value))
					value = null;
				_index = value;
			}
		}

		protected override DbParameterCollection DbParameterCollection
		{
			get
			{
				return Parameters;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A ULParameterCollection class holding the parameters of the SQL statement.")]
		[Category("Data")]
		public ULParameterCollection Parameters
		{
			get
			{
				return _parms;
			}
		}

		/// <summary>
		/// Prepare runs first, so Validate errors surface even for TableDirect, which never gets a
		/// handle. TableDirect builds its text without a native call. Otherwise the native plan is
		/// fetched in two steps: first its size, then the text into a buffer one longer for the
		/// terminator; for example, length 40 gives a buffer of 41.
		/// </summary>
		[Browsable(false)]
		public string Plan
		{
			get
			{
				this.Prepare();
				unsafe
				{
					int length;

					if (this._cmdType == CommandType.TableDirect)
					{
						if (this._index == null)
						{
							return "TableDirect(" + this._cmdText + ",primary)";
						}
						return "TableDirect(" + this._cmdText + "," + this._index + ")";
					}
					length = 0;
					if (false == this._conn.Native.PrepStmtGetPlanSize(this._natPrepStmt, &length))
					{
						this._conn.RuntimeErrorCheck();
					}
					{
						StringBuilder	buffer = new StringBuilder(length + 1);
						if (false == this._conn.Native.PrepStmtGetPlan(this._natPrepStmt, buffer, length + 1))
						{
							this._conn.RuntimeErrorCheck();
						}
						return buffer.ToString();
					}
				}
			}
		}

		protected override DbTransaction DbTransaction {
            get { return this.Transaction; }
            set { this.Transaction = (ULTransaction) value; }
        }

		[Browsable(false)]
		public ULTransaction  Transaction
		{
			get
			{
				return _transaction;
			}
			// No check here; a transaction from another connection is rejected by Validate at
			// execution.
			set
			{
				_transaction = value;
			}
		}

		[Description("How command results are applied to the DataRow when used by the Update method of a ULDataAdapter.")]
		[Category("Behavior")]
		public override UpdateRowSource    UpdatedRowSource
		{
			get
			{
				return _updatedRowSource;
			}
			set
			{
				_updatedRowSource = value;
			}
		}

		public IAsyncResult BeginExecuteNonQuery()
		{
			return BeginExecuteNonQuery(null, null);
		}

		/// <summary>
		/// Setting _currentAsyncResult before ExecuteNonQuery is what sends execution to a
		/// background thread. Validation, preparing and parameter binding still run on the caller's
		/// thread, so their errors throw from Begin, and the pending result is cleared so no End
		/// call can match it. _isExecuting then stays set until EndExecuteNonQuery.
		/// </summary>
		public IAsyncResult BeginExecuteNonQuery(AsyncCallback callback, object stateObject)
		{
			AssertNotAlreadyExecuting();
			_exeMethodName = "BeginExecuteNonQuery";

			if (_asyncController == null)
			{
				_asyncController = new AutoResetEvent(false);
			}
			_currentAsyncResult = new AsyncCommandResult(callback, stateObject, AsyncCommandType.ExecuteNonQuery);

			// Execute synchronously ... no worries, the execute command will be executing on its
			// own thread - we want to have recordsaffected updated when Begin returns.
			try
			{
				this.ExecuteNonQuery();
			}
			catch
			{
				_currentAsyncResult = null;
				throw;
			}

			return _currentAsyncResult;
		}

		public IAsyncResult BeginExecuteReader()
		{
			return BeginExecuteReader(CommandBehavior.Default);
		}

		public IAsyncResult BeginExecuteReader(CommandBehavior cmdBehavior)
		{
			return BeginExecuteReader(null, null, cmdBehavior);
		}

		public IAsyncResult BeginExecuteReader(AsyncCallback callback, object stateObject)
		{
			return BeginExecuteReader(callback, stateObject, CommandBehavior.Default);
		}

		/// <summary>
		/// The reader is built synchronously and the result is marked complete at once, so
		/// EndExecuteReader does not block. The result exists only after ExecuteReader succeeds,
		/// and the reader is null when the statement has no result set.
		/// </summary>
		public IAsyncResult BeginExecuteReader(AsyncCallback callback, object stateObject, CommandBehavior cmdBehavior)
		{
			AssertNotAlreadyExecuting();
			_exeMethodName = "BeginExecuteReader";

			if (_asyncController == null)
			{
				_asyncController = new AutoResetEvent(false);
			}
			
			_readerReturned = ExecuteReader(cmdBehavior);
			_currentAsyncResult = new AsyncCommandResult(callback, stateObject, AsyncCommandType.ExecuteReader);
			SignalAsyncComplete();

			return _currentAsyncResult;
		}

		public override void Cancel()
		{
		}

		protected override DbParameter CreateDbParameter()
		{
			return CreateParameter();
		}

		public ULParameter CreateParameter()
		{
			return new ULParameter();
		}

		/// <summary>
		/// Checks that this is the pending non-query result, then blocks until the background
		/// thread signals. It then clears the pending state and _isExecuting so the command can run
		/// again, rethrows a captured exception once, and otherwise returns the count stored by
		/// DoExecuteStatement.
		/// </summary>
		public int EndExecuteNonQuery(IAsyncResult asyncResult)
		{
			AsyncCommandResult result = (AsyncCommandResult) asyncResult;

			CheckAsyncResult(result, AsyncCommandType.ExecuteNonQuery);
			_asyncController.WaitOne();
			_exeMethodName = "EndExecuteNonQuery";

			Validate();
			_currentAsyncResult = null;

			// Allow other commands now that this one has completed.
			_isExecuting = false;
			if (_asyncException != null)
			{
				Exception e = _asyncException;
				_asyncException = null;
				throw e;
			}
			return _recordsAffected;
		}

		public ULDataReader EndExecuteReader(IAsyncResult asyncResult)
		{
			AsyncCommandResult result = (AsyncCommandResult) asyncResult;

			CheckAsyncResult(result, AsyncCommandType.ExecuteReader);
			// Returns at once in the usual case, because BeginExecuteReader already set the event.
			_asyncController.WaitOne();
			_exeMethodName = "EndExecuteReader";

			Validate();
			_currentAsyncResult = null;

			// Allow other commands now that this one has completed.
			_isExecuting = false;
			return _readerReturned;
		}
	
		/// <summary>
		/// TableDirect commands and statements that return rows are refused. While an asynchronous
		/// result is pending, a new thread does the work and 0 is returned right away, with
		/// _isExecuting left set for the End call. The synchronous path clears the flag in finally,
		/// even on failure.
		/// </summary>
		public override int ExecuteNonQuery()
		{
			int affected = 0;

			_exeMethodName = "ExecuteNonQuery";
			Validate();
			AssertNotAlreadyExecuting();
			
			Prepare();
			if (_cmdType == CommandType.TableDirect || HasResultSet()) 
				throw new ULException(ULSQLCode.SQLE_CANNOT_EXECUTE_STMT);
			SendParameters();

			this._isExecuting = true;

			if (_currentAsyncResult != null)
			{
				System.Threading.Thread t = new System.Threading.Thread(new ThreadStart(AsyncDoExecuteStatement));
				t.Start();

				return 0;
			}

			try
			{
				affected = DoExecuteStatement();
			}
			catch (System.Exception e)
			{
				throw e;
			}
			finally
			{
				this._isExecuting = false;
			}

			return affected;
		}

		/// <summary>
		/// Executes the statement, then reads the affected-row count. When the command has no
		/// transaction and the connection's native SQL count is above zero, the work is committed
		/// at once. The count is stored for RecordsAffected and EndExecuteNonQuery.
		/// </summary>
		private int DoExecuteStatement()
		{
			unsafe
			{
				int affected = 0;
				int saveSqlCount;

				if ( false == _conn.Native.PrepStmtExecuteStatement( _natPrepStmt ) )
				{
					_conn.RuntimeErrorCheck();
				}
				if ( false == _conn.Native.PrepStmtGetRowsAffectedCount( _natPrepStmt, &affected ) )
				{
					_conn.RuntimeErrorCheck();
				}
				saveSqlCount = _conn.Native.ConnGetSQLCount(_conn.GetNativeConn());
				if ( _transaction == null && saveSqlCount > 0)
				{
					_conn.Commit();
				}
				_conn._updateSyncResult = true;
				_recordsAffected = affected;

				return affected;
            }
		}

		/// <summary>
		/// Body of the background thread: an exception is captured instead of escaping the thread,
		/// and finally always signals, so EndExecuteNonQuery is released even on failure.
		/// </summary>
		private void AsyncDoExecuteStatement()
		{
			try
			{
				DoExecuteStatement();
			}
			catch (Exception e)
			{
				_asyncException = e;
			}
			finally
			{
				SignalAsyncComplete();
			}
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior cmdBehavior)
		{
			return ExecuteReader(cmdBehavior);
		}

		public ULDataReader ExecuteReader()
		{
			return ExecuteReader(CommandBehavior.Default);
		}

		public ULDataReader ExecuteReader(CommandBehavior cmdBehavior)
		{
			return executeReaderInternal(cmdBehavior, true);
		}

		public ULResultSet ExecuteResultSet()
		{
			return ExecuteResultSet(CommandBehavior.Default);
		}

		public ULResultSet ExecuteResultSet(CommandBehavior cmdBehavior)
		{
			return (ULResultSet) executeReaderInternal(cmdBehavior, false);
		}

		/// <summary>
		/// readOnly chooses between a ULDataReader and an updatable ULResultSet, and TableDirect
		/// goes to ExecuteTable. A statement with no rows runs as a non-query and gives null.
		/// HasResultSet has already prepared a handle, so ProtectResultSet passes it to any earlier
		/// reader still open, and the Prepare after it makes a fresh handle for this query.
		/// </summary>
		private ULDataReader executeReaderInternal(CommandBehavior cmdBehavior, bool readOnly)
		{
			unsafe
			{
				ULDataReader		result = null;

				if( _cmdType == CommandType.TableDirect ) 
				{
					return ExecuteTable(cmdBehavior);
				}

				if (readOnly)
				{
					_exeMethodName = "ExecuteReader";
				}
				else
				{
					_exeMethodName = "ExecuteResultSet";
				}
				Validate();
				if (!HasResultSet())
				{
					ExecuteNonQuery();
					return null;
				}

				AssertNotAlreadyExecuting();
				ULResultSetSchema	schema = new ULResultSetSchema();
				ProtectResultSet();

				Prepare();
				SendParameters();			// this might make us unprepare then prepare
				this._isExecuting = true;

				try 
				{
					IntPtr		native_result_set = IntPtr.Zero;
					IntPtr 		native_schema = IntPtr.Zero;
					// SchemaOnly fetches only column information: no query runs and
					// native_result_set stays IntPtr.Zero.
					if ((cmdBehavior & CommandBehavior.SchemaOnly) != 0)
					{
						if (false == _conn.Native.PrepStmtGetSchema(_natPrepStmt, &native_schema))
						{
							_conn.RuntimeErrorCheck();
						}
					}
					else
					{
						if (false == _conn.Native.PrepStmtExecuteQuery(_natPrepStmt, &native_result_set))
						{
							_conn.RuntimeErrorCheck();
						}
						if (false == _conn.Native.ResultSetGetSchema(native_result_set, &native_schema))
						{
							_conn.RuntimeErrorCheck();
						}
					}

					schema.Open(_conn, native_schema, _cmdText);

					if (readOnly)
					{
						result = new ULDataReader(_conn, cmdBehavior, this, native_result_set, schema);
					}
					else
					{
						result = new ULResultSet(_conn, cmdBehavior, this, native_result_set, schema);
					}
				}
				catch (System.Exception e)
				{
					throw e;
				}
				finally
				{
					this._isExecuting = false;
				}

				// Remembered so a later execution or Dispose can pass this reader the native
				// handle.
				_resultSet = result;
				return result;
			}
		}
	
		/// <summary>
		/// Returns column 0 of the first row, or null when there is no row or no result set; the
		/// reader is closed before returning.
		/// </summary>
		public override Object ExecuteScalar()
		{
			Object result = null;

			AssertNotAlreadyExecuting();

			ULDataReader	reader = executeReaderInternal(CommandBehavior.Default, true);
			this._exeMethodName = "ExecuteScalar";
			if (reader != null)
			{
				if (reader.Read())
				{
					result = reader.GetValue(0);
				}
				reader.Close();
			}
			return result;

		}

		public ULTable ExecuteTable()
		{
			return ExecuteTable(CommandBehavior.Default);
		}

		/// <summary>
		/// CommandText names a table and IndexName picks its index; no prepared statement is used.
		/// Parameters are refused: for example, one parameter throws SQLE_BAD_PARAM_INDEX with "1".
		/// </summary>
		public ULTable ExecuteTable(CommandBehavior cmdBehavior)
		{
			unsafe
			{
				ULTable result = null;
				_exeMethodName = "ExecuteTable";

				Validate();
				if (_cmdType != CommandType.TableDirect) 
					throw new ULException(ULSQLCode.SQLE_CANNOT_EXECUTE_STMT);
				if (_parms.Count > 0) 
					throw new ULException(ULSQLCode.SQLE_BAD_PARAM_INDEX, _parms.Count.ToString());
				AssertNotAlreadyExecuting();

				ULTableSchema	schema = new ULTableSchema();

				this._isExecuting = true;	
				try
				{
					IntPtr	native_table = _conn.OpenTable(_cmdText, _index);
					schema.Open(_conn, native_table, _cmdText);
					result = new ULTable(_conn, cmdBehavior, this, native_table, schema);
				}
				catch (System.Exception e)
				{
					throw e;
				}
				finally
				{
					this._isExecuting = false;
				}
			
				return result;
			}
		}

		/// <summary>
		/// Always validates, even when the handle already exists; it creates a native statement
		/// only for non-TableDirect commands that have none yet.
		/// </summary>
		public override unsafe void Prepare()
		{
			_exeMethodName = "Prepare";
			Validate();
			AssertNotAlreadyExecuting();

			if (_cmdType != CommandType.TableDirect && this._natPrepStmt == IntPtr.Zero)
			{
				IntPtr		prep_stmt;

				if (false == _conn.Native.PrepStmtPrepare(_conn.GetNativeConn(), _cmdText, &prep_stmt))
				{
					_conn.RuntimeErrorCheck();
				}
				this._natPrepStmt = prep_stmt;
			}
		}

		/// <summary>
		/// Marks the result complete before setting the event, so an End call that wakes up sees
		/// IsCompleted already true.
		/// </summary>
		private void SignalAsyncComplete()
		{
			_currentAsyncResult.Complete();
			_asyncController.Set();
		}

		/// <summary>
		/// Null throws ArgumentNullException, no pending execution throws
		/// InvalidOperationException, and a different result object throws ArgumentException; the
		/// result itself checks the execution kind.
		/// </summary>
		private void CheckAsyncResult(IAsyncResult asyncResult, AsyncCommandType type)
		{
			if (asyncResult == null)
	        { 
				throw new ArgumentNullException("asyncResult");
	        }
			if (_currentAsyncResult == null)
			{
				throw new InvalidOperationException(
						ULRes.GetString(ULResID.IDS_AMP_ASYNC_COMMAND_NOT_EXECUTING));
			}
			if (_currentAsyncResult != asyncResult)
			{
				throw new System.ArgumentException(
						ULRes.GetString(ULResID.IDS_AMP_ASYNCRESULT_NOT_MATCH), "asyncResult");
			}
			_currentAsyncResult.CheckCommandType(type);
		}

		/// <summary>
		/// Parameters are bound by their position in the collection. Example: 3 parameters last
		/// time and 2 now, so the statement is prepared again, slots 0 and 1 are bound, and 2 is
		/// recorded.
		/// </summary>
		private void SendParameters()
		{
			int prmCount = _parms.Count;

			// if the number of params was less last time we executed wrt this command
			// we must unprepare in order to clear those params.
			if (prmCount < _prevParmCount)
			{
				Unprepare();
				Prepare();
			}

			for(ushort i=0; i<prmCount; i++)
				SendParameter(i, _parms[i]);

			_prevParmCount = prmCount;
		}

		/// <summary>
		/// Only the parameter's Value is sent; its other properties are not used here.
		/// </summary>
		private void SendParameter(ushort pid, ULParameter parm)
		{
			ULCommand.SendParameter(_natPrepStmt, _conn, pid, parm.Value);
		}

		// Make sure you do not pass a string value that is null into this.
		private static bool SendStringParameter(IntPtr natPrepStmt, ULConnection conn, ushort pid, string value)
		{
			bool 		ok;
			if (value.Length > Int16.MaxValue)
			{
			    ok = conn.Native.PrepStmtSetParameterString(natPrepStmt, pid, "");
				if (ok)
				{
					ok = conn.Native.PrepStmtAppendParameterStringChunk(natPrepStmt, pid, value);
				}
			}
			else
			{
				ok = conn.Native.PrepStmtSetParameterString(natPrepStmt, pid, value);
			}
			return ok;
		}

		/// <summary>
		/// Picks the native setter by the value's exact runtime type, so a subtype or an enum
		/// matches no branch and ends in the conversion error. Null and DBNull bind SQL NULL, and
		/// any native call that fails is handed to the connection's RuntimeErrorCheck.
		/// </summary>
		unsafe static internal void SendParameter(IntPtr natPrepStmt, ULConnection conn, ushort pid, object value)
		{
			bool 		ok = false;
			
			if(value == null || value == System.DBNull.Value)
			{
				ok = conn.Native.PrepStmtSetParameterNull(natPrepStmt, pid);
			}
			else 
			{
				System.Type valueType = value.GetType();
				if (valueType.Equals(typeof(System.String)))
				{
					ok = SendStringParameter(natPrepStmt, conn, pid, (string) value);
				}
				else if (valueType.Equals(typeof(System.Int32)))
				{
					ok = conn.Native.PrepStmtSetParameterInt32(natPrepStmt, pid, (int) value);
				}
				else if (valueType.Equals(typeof(System.Int16)))
				{
					ok = conn.Native.PrepStmtSetParameterInt16(natPrepStmt, pid, (short) value);
				}
				else if (valueType.Equals(typeof(System.Int64)))
				{
					ok = conn.Native.PrepStmtSetParameterInt64(natPrepStmt, pid, (long) value);
				}
				else if (valueType.Equals(typeof(System.Boolean)))
				{
					ok = conn.Native.PrepStmtSetParameterBool(natPrepStmt, pid, (bool) value);
				}
				else if (valueType.Equals(typeof(System.Double)))
				{
					ok = conn.Native.PrepStmtSetParameterDouble(natPrepStmt, pid, (double) value);
				}
				else if (valueType.Equals(typeof(System.DateTime)))
				{
					// DateTime and TimeSpan both pass through ULDateTime, whose address the native
					// call reads.
					ULDateTime	tmp = new ULDateTime();
					tmp.FromDateTime((DateTime) value);
					ok = conn.Native.PrepStmtSetParameterDateTime(natPrepStmt, pid, &tmp);
				}
				else if (valueType.Equals(typeof(System.Guid)))
				{
					// The 16 bytes from ToByteArray stay pinned only for the length of the native
					// call.
					fixed(byte * p = ((Guid) value).ToByteArray())
					{
						ok = conn.Native.PrepStmtSetParameterGuid(natPrepStmt, pid, p);
					}
				}
				else if (valueType.Equals(typeof(System.Single)))
				{
					ok = conn.Native.PrepStmtSetParameterFloat(natPrepStmt, pid, (float) value);
				}
				else if (valueType.Equals(typeof(TimeSpan)))
				{
					ULDateTime tmp = new ULDateTime();
					tmp.FromTimeSpan((TimeSpan)value);
					ok = conn.Native.PrepStmtSetParameterDateTime(natPrepStmt, pid, &tmp);
				}
				else if (valueType.Equals(typeof(System.UInt16)))
				{
					ok = conn.Native.PrepStmtSetParameterUInt16(natPrepStmt, pid, (ushort) value);
				}
				else if (valueType.Equals(typeof(System.UInt32)))
				{
					ok = conn.Native.PrepStmtSetParameterUInt32(natPrepStmt, pid, (uint) value);
				}
				else if (valueType.Equals(typeof(System.UInt64)))
				{
					ok = conn.Native.PrepStmtSetParameterUInt64(natPrepStmt, pid, (ulong) value);
				}
				else if (valueType.Equals(typeof(System.Byte)))
				{
					// A byte is widened to UInt16; there is no separate byte setter.
					ok = conn.Native.PrepStmtSetParameterUInt16(natPrepStmt, pid, (ushort) ((byte) value));
				}
				else if (valueType.Equals(typeof(System.Byte[])))
				{
					byte[]		temp = (byte[]) value;

					fixed (byte * tempbuf = temp)
					{
						// Same rule as for strings: arrays over 32767 bytes are set empty, then
						// all bytes are appended as one chunk.
						if (temp.Length > Int16.MaxValue)
						{
							ok = conn.Native.PrepStmtSetParameterBytes(natPrepStmt, pid, tempbuf, 0);
							if (ok) 
							{
								ok = conn.Native.PrepStmtAppendParameterByteChunk(natPrepStmt, pid, tempbuf, temp.Length);
							}
						}
						else
						{
							ok = conn.Native.PrepStmtSetParameterBytes(natPrepStmt, pid, tempbuf, temp.Length);
						}
					}
				}
				else if (valueType.Equals(typeof(System.Char[])))
				{
					// Char arrays, decimals and single chars are all sent as strings through
					// SendStringParameter.
					string		temp = new string((Char[]) value);
					ok = SendStringParameter(natPrepStmt, conn, pid, temp);
				}
				else if (valueType.Equals(typeof(System.Decimal)))
				{
					System.Decimal	d = (System.Decimal) value;

					// need something that can always communicate these back and forth
					string		temp = d.ToString(System.Globalization.CultureInfo.InvariantCulture);
					ok = SendStringParameter(natPrepStmt, conn, pid, temp);
				}
				else if (valueType.Equals(typeof(System.Char)))
				{
					string		temp = value.ToString();
					ok = SendStringParameter(natPrepStmt, conn, pid, temp);
				}
				else
				{
					throw new ULException(ULSQLCode.SQLE_CONVERSION_ERROR, valueType.ToString(), "string");
				}
			}

			if(false == ok)
			{
				conn.RuntimeErrorCheck();
			}
		}
	}
}
