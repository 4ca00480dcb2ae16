/*
 * Wraps a native database connection handle behind the ADO.NET DbConnection contract. The
 * connection string becomes an options object, and Open hands that object to the native layer to
 * get a handle. Most members then check the open state and make one native call with that handle.
 * When the call returns false, RuntimeErrorCheck raises the stored error, or reports a positive
 * code through InfoMessage. The object also tracks the single active transaction, registered child
 * objects that must be told before close, and state for the blocking, listener-driven and
 * background-thread synchronizations. Close runs Dispose, which releases these in order and closes
 * the native handle.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Collections;

namespace iAnywhere.Data.UltraLite
{
    #region Class ULConnection

    /// <include file='doc/ULConnection.cs.xml' path='//class[@name="ULConnection"]/*'/>
    [Designer("iAnywhere.VSPackage.UltraLite.ConnectionDesigner, iAnywhere.VSPackage.Ultralite, Culture=neutral, PublicKeyToken=ff11483eb5a8c1a5, Version=16.0.0.2320", typeof(IDesigner))]
    [DefaultEvent("InfoMessage")]
    public sealed class ULConnection : DbConnection
    {
        // **************************************************
        // *** Public interfaces
        // *** They all begin with uppercase

        #region Constructor
        /// <include file='doc/ULConnection.cs.xml' path='//constructor[@name="ULConnection()"]/*'/>
        public ULConnection()
        {
            // A closed connection holds no native handle, so finalization is suppressed until
            // DoOpen re-registers it after a successful open.
            Init();
            GC.SuppressFinalize(this);
        }

        /// <include file='doc/ULConnection.cs.xml' path='//constructor[@name="ULConnection(String)"]/*'/>
        public ULConnection(String connectionString)
        {
            // Init runs first so _connOpts starts null; SetConnectionStr then leaves it null for a
            // blank string or builds the options object.
            Init();
            SetConnectionStr(connectionString);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Public Properties

        #region [R/W] ConnectionString

        /// <include file='doc/ULConnection.cs.xml' path='//property[@name="ConnectionString"]/getter/*'/>
        /// <include file='doc/ULConnection.cs.xml' path='//property[@name="ConnectionString"]/setter/*'/>
        [Category("Data"),
        Description("Information used to connect to a data source."),
        DefaultValue("")]
        public override String ConnectionString
        {
            get
            {
                // With no options object (never set, or set to a null or blank string) the
                // property reports an empty string rather than null, matching its DefaultValue.
                if (_connOpts == null)
                {
                    return "";
                }
                else
                {
                    return _connOpts.GetConnectionString();
                }
            }
            set
            {
                // The string can only be replaced while the connection is not open; ChangeDatabase
                // closes and reopens around the same setter.
                if (_state == ConnectionState.Open)
                {
                    throw new InvalidOperationException(
                        ULRes.GetString(ULResID.IDS_AMP_NOT_ALLOWED_TO_CHANGE_CONN_PROP, "ConnectionString"));
                }
                else
                {
                    SetConnectionStr(value);
                }
            }
        }

        /// <summary>
        /// Normalizes the string into _connOpts. A null or whitespace-only string clears it, so a
        /// later Open fails with the not-initialized error. The first real string builds a new
        /// options object bound to the native interface, and later strings reuse that object.
        /// Example: "   " trims to length 0 and sets _connOpts to null.
        /// </summary>
        private void SetConnectionStr(String connectionStr)
        {
            if (connectionStr == null || connectionStr.Trim().Length < 1)
            {
                _connOpts = null;
            }
            else if (_connOpts == null)
            {
                _connOpts = new ULConnectionOptions(connectionStr, Native);
            }
            else
            {
                _connOpts.SetConnectionString(connectionStr);
            }
        }
        #endregion

        #region [R/-] ConnectionTimeout - Deprecated

        /// <include file='doc/ULConnection.cs.xml' path='//property[@name="ConnectionTimeout"]/getter/*'/>
        [Browsable(false)]
        public override int ConnectionTimeout
        {
            get { return 0; }
        }
        #endregion

        #region [R/-] Database
        /// <include file='doc/ULConnection.cs.xml' path='//property[@name="Database"]/getter/*'/>
        [Browsable(false)]
        public override string Database
        {
            get
            {
                // Returns null, not an empty string, when no connection string has been set,
                // unlike ConnectionString.
                if (_connOpts == null)
                {
                    return null;
                }
                return _connOpts.GetDatabase();
            }
        }
        #endregion

        #region [R/W] DatabaseID
        /// <include file='doc/ULConnection.cs.xml' path='//property[@name="DatabaseID"]/getter/*'/>
        /// <include file='doc/ULConnection.cs.xml' path='//property[@name="DatabaseID"]/setter/*'/>
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public long DatabaseID
        {
            get
            {
                // The read goes through GetDatabaseProperty, so it also requires an open
                // connection; the returned text is parsed as a 64-bit integer.
                return long.Parse(GetDatabaseProperty("global_database_id"));
            }
            set
            {
                // Only values that fit an unsigned 32-bit number are accepted: 0 through
                // 4294967295 (uint.MaxValue). For example, -1 or 4294967296 raises an
                // invalid-parameter error before any native call. An accepted value is sent as
                // decimal text.
                VerifyOpen();
                if (value < 0 || value > 4294967295L)
                {
                    throw new ULException(ULSQLCode.SQLE_INVALID_PARAMETER);
                }
                SetDatabaseOption("global_database_id", Convert.ToString(value));
            }
        }

        #endregion

        #region [R/-] DataSource - Deprecated

        /// <include file='doc/ULConnection.cs.xml' path='//property[@name="DataSource"]/getter/*'/>
        [Browsable(false)]
        public override string DataSource
        {
            get
            {
                return "";
            }
        }
        #endregion

        #region [R/-] GlobalAutoIncrementUsage
        /// <include file='doc/ULConnection.cs.xml' path='//property[@name="GlobalAutoIncrementUsage"]/getter/*'/>
        [Browsable(false)]
        public unsafe short GlobalAutoIncrementUsage
        {
            get
            {
                VerifyOpen();
                // The native layer writes the usage through this pointer. If the call fails and
                // RuntimeErrorCheck only raises a warning event, the initial 0 is returned.
                short percent = 0;
                if (!Native.ConnGlobalAutoIncrementUsage(_natConn, &percent))
                {
                    RuntimeErrorCheck();
                }
                return percent;
            }
        }
        #endregion

        #region [R/-] LastIdentity
        /// <include file='doc/ULConnection.cs.xml' path='//property[@name="LastIdentity"]/getter/*'/>
        [CLSCompliant(false)]
        [Browsable(false)]
        public unsafe ulong LastIdentity
        {
            get
            {
                VerifyOpen();
                // Starts at 0, so a failed call that RuntimeErrorCheck treats as a warning still
                // yields a defined value.
                ulong id = 0;
                if (!Native.ConnGetLastIdentity(_natConn, &id))
                {
                    RuntimeErrorCheck();
                }
                return id;
            }
        }
        #endregion

        #region [R/-] Schema
        /// <include file='doc/ULConnection.cs.xml' path='//property[@name="Schema"]/getter/*'/>
        [Browsable(false)]
        public ULDatabaseSchema Schema
        {
            get
            {
                // Created once in Init and reused across opens; DoOpen attaches it to the native
                // schema handle and Dispose closes it.
                return _schema;
            }
        }
        #endregion

        #region [R/-] ServerVersion - Deprecated

        /// <include file='doc/ULConnection.cs.xml' path='//property[@name="ServerVersion"]/getter/*'/>
        [Browsable(false)]
        public override string ServerVersion
        {
            get
            {
                return "";
            }
        }
        #endregion

        #region [R/-] State

        /// <include file='doc/ULConnection.cs.xml' path='//property[@name="State"]/getter/*'/>
        [Browsable(false)]
        public override ConnectionState State
        {
            get
            {
                return _state;
            }
        }
        #endregion

        #region [R/-] SyncParms

        /// <include file='doc/ULConnection.cs.xml' path='//property[@name="SyncParms"]/getter/*'/>
        [Browsable(false)]
        public ULSyncParms SyncParms
        {
            get
            {
                // Created once in Init; each Synchronize call serializes it with ToString, so
                // changes made here apply to the next synchronization.
                return _syncParms;
            }
        }
        #endregion

        #region [R/-] SyncResult

        /// <include file='doc/ULConnection.cs.xml' path='//property[@name="SyncResult"]/getter/*'/>
        [Browsable(false)]
        public ULSyncResult SyncResult
        {
            get
            {
                // Created in Init with a reference to this connection. Synchronize only marks it
                // stale through _updateSyncResult; RefreshSyncResult is the member here that
                // copies native values into it.
                return _syncResult;
			}
        }
        #endregion

        #endregion

        #region Public Methods

        #region BeginTransaction

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="BeginDbTransaction(IsolationLevel)"]/*'/>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            // ADO.NET callers that pass Unspecified get ReadCommitted, the same default as the
            // parameterless overload.
            if (isolationLevel == IsolationLevel.Unspecified)
                isolationLevel = IsolationLevel.ReadCommitted;
            return BeginTransaction(isolationLevel);
        }

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="BeginTransaction()"]/*'/>
        public new ULTransaction BeginTransaction()
        {
            return BeginTransaction(IsolationLevel.ReadCommitted);
        }

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="BeginTransaction(IsolationLevel)"]/*'/>
        public new ULTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            // Only one transaction can exist at a time. _transaction is cleared by Commit,
            // Rollback and Dispose, so a second BeginTransaction before one of those fails.
            VerifyOpen();
            if (_transaction != null)
            {
                throw new InvalidOperationException(ULRes.GetString(ULResID.IDS_AMP_PARALLEL_TRAN_NOT_SUPPORTED));
            }
            // Only ReadUncommitted and ReadCommitted produce a transaction. Every other level,
            // including Unspecified when passed directly to this overload, raises not-supported.
            switch (isolationLevel)
            {
                case IsolationLevel.ReadUncommitted:
                case IsolationLevel.ReadCommitted:
                    {
                        // Stored before returning so that CreateCommand and ExecuteTable pass it
                        // to new commands, and AutoCommit skips committing while it is active.
                        _transaction = new ULTransaction(this, isolationLevel);
                        return _transaction;
                    }
                default:
                    {
                        throw new ULException(ULSQLCode.SQLE_NOT_SUPPORTED_IN_ULTRALITE);
                    }
            }
        }
        #endregion

        #region ChangeDatabase - Deprecated

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="ChangeDatabase(String)"]/*'/>
        public override void ChangeDatabase(String connectionString)
        {
            // Requires an open connection, while the ConnectionString setter requires it not open;
            // the method bridges the two by closing, replacing the string, then reopening.
            if (_state != ConnectionState.Open)
            {
                throw new InvalidOperationException(ULRes.GetString(ULResID.IDS_AMP_INVALID_OPER_CHANGEDATABASE));
            }

            // If Open fails after this, the connection stays closed with the new string already in
            // place.
            Close();
            this.ConnectionString = connectionString;
            Open();
        }
        #endregion

        #region ChangeEncryptionKey

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="ChangeEncryptionKey(String)"]/*'/>
        public void ChangeEncryptionKey(String newKey)
        {
            VerifyOpen();
            // A null key is rejected here, before the native call.
            if (newKey == null)
            {
                throw new ULException(ULSQLCode.SQLE_INVALID_PARAMETER);
            }

            if (!Native.ConnChangeEncryptionKey(_natConn, newKey))
            {
                RuntimeErrorCheck();
            }
        }
        #endregion

        #region ChangePassword
        
        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="ChangePassword(String, String)"]/*'/>
        static public void ChangePassword(String connectionString, String newPassword)
        {
            // Both arguments are checked before any connection is created.
            if (connectionString == null)
            {
                throw new System.ArgumentNullException("connectionString");
            }
            if (newPassword == null)
            {
                throw new System.ArgumentNullException("newPassword");
            }
            // A temporary connection opened from the string supplies both the native handle and
            // the parsed user id. The password change is made by calling GrantConnectTo for that
            // same user with newPassword.
            ULConnection conn = new ULConnection(connectionString);
            conn.Open();

            try
            {
                String uid;
                ULConnectionOptions opt = conn._connOpts;
                uid = opt.GetUser();

                conn.GrantConnectTo(uid, newPassword);
            }
            finally
            {
                // The temporary connection is closed even when the grant throws.
                conn.Close();
            }
        }
        #endregion

        #region CountUploadRows

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="CountUploadRows(String, Int64)"]/*'/>
        public unsafe long CountUploadRows(String pubs, long threshold)
        {
            VerifyOpen();
            if (pubs == null)
            {
                throw new ULException(ULSQLCode.SQLE_INVALID_PARAMETER);
            }
            // threshold is cast to uint for the native call, so it must fit an unsigned 32-bit
            // value. For example, 4294967295 passes as uint.MaxValue, while -1 is rejected.
            if (threshold < 0 || threshold > 4294967295L)
            {
                throw new ULException(ULSQLCode.SQLE_INVALID_PARAMETER);
            }
            // The native count is unsigned 32-bit and is widened to long on return, so the result
            // is never negative.
            uint rowCount = 0;
            if (!Native.ConnCountUploadRows(_natConn, pubs, (uint)threshold, &rowCount))
            {
                RuntimeErrorCheck();
            }
            return rowCount;
        }
        #endregion

        #region CreateCommand

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="CreateDbCommand()"]/*'/>
        protected override DbCommand CreateDbCommand()
        {
            // Routes the ADO.NET factory method to the typed overload, so both paths produce the
            // same kind of command.
            return CreateCommand();
        }

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="CreateCommand()"]/*'/>
        public new ULCommand CreateCommand()
        {
            // The new command starts with empty text and is given the transaction current at this
            // moment, which may be null.
            ULCommand cmd = new ULCommand("", this, _transaction);
            return cmd;
        }
        #endregion

        #region ExecuteTable

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="ExecuteTable(String)"]/*'/>
        public ULTable ExecuteTable(String tableName)
        {
            return ExecuteTable(tableName, null, CommandBehavior.Default);
        }

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="ExecuteTable(String,String)"]/*'/>
        public ULTable ExecuteTable(String tableName, String indexName)
        {
            return ExecuteTable(tableName, indexName, CommandBehavior.Default);
        }

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="ExecuteTable(String,String,CommandBehavior)"]/*'/>
        public ULTable ExecuteTable(String tableName, String indexName, CommandBehavior cmdBehavior)
        {
            // A TableDirect command opens the table by name, with indexName set on the command.
            // The temporary command is disposed when the using block exits, after ExecuteTable has
            // produced the table.
            using (ULCommand cmd = new ULCommand(tableName, this, _transaction))
            {
                cmd.IndexName = indexName;
                cmd.CommandType = CommandType.TableDirect;
                return cmd.ExecuteTable(cmdBehavior);
            }
        }
        #endregion

        #region GetLastDownloadTime
        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="GetLastDownloadTime(String)"]/*'/>
        public unsafe DateTime GetLastDownloadTime( String publication )
        {
            VerifyOpen();
            if (publication == null)
            {
                throw new ULException(ULSQLCode.SQLE_INVALID_PARAMETER);
            }
            
            // Zero-initialized so that a failure reported only as a warning still converts a
            // defined value.
            ULDateTime time = default(ULDateTime);
            if (!Native.ConnGetLastDownloadTime(_natConn, publication, &time))
            {
                RuntimeErrorCheck();
            }
            return time.ToDateTime();
        }
        #endregion

        #region GetNewUUID
        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="GetNewUUID()"]/*'/>
        public unsafe Guid GetNewUUID()
        {
            VerifyOpen();
            bool returnValue;
            // The sixteen-byte array is pinned with fixed for the native call, so the garbage
            // collector cannot move it while the native layer writes the bytes the Guid
            // constructor then reads.
            byte[] uuid = new byte[16];
            fixed ( byte* p = uuid )
            {
                returnValue = Native.ConnGetNewUUID(_natConn, p);
            }
            if (!returnValue)
            {
                RuntimeErrorCheck();
            }
            return new Guid(uuid);
        }
        #endregion

        #region GetSchema

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="GetSchema()"]/*'/>
        public override DataTable GetSchema()
        {
            // With no arguments, the list of available metadata collections is returned.
            return GetSchema(ULMetaDataCollectionNames.MetaDataCollections, null);
        }

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="GetSchema(String)"]/*'/>
        public override DataTable GetSchema(String collection)
        {
            return GetSchema(collection, null);
        }

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="GetSchema(String, String[])"]/*'/>
        public override DataTable GetSchema(String collection, String[] restrictions)
        {
            // Lazy instantiate
            if (_metaDataInfo == null)
            {
                _metaDataInfo = new ULMetaDataCollectionNames(this);
            }

            // All three overloads end here; restrictions may be null, as the shorter overloads
            // pass.
            return _metaDataInfo.GetSchema(collection, restrictions);
        }
        #endregion

        #region GrantConnectTo
        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="GrantConnectTo(String,String)"]/*'/>
        public void GrantConnectTo(String uid, String pwd)
        {
            // Both the user id and the password must be non-null; ChangePassword reuses this
            // method for the current user.
            VerifyOpen();
            if (uid == null || pwd == null)
            {
                throw new ULException(ULSQLCode.SQLE_INVALID_PARAMETER);
            }
            if (!Native.ConnGrantConnectTo(_natConn, uid, pwd))
            {
                RuntimeErrorCheck();
            }
        }
        #endregion

        #region ResetLastDownloadTime
        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="ResetLastDownloadTime()"]/*'/>
        public void ResetLastDownloadTime(String pubs)
        {
            VerifyOpen();
            // Same pattern as the other wrappers: the native function returns false on failure,
            // and RuntimeErrorCheck reads the handle's stored code, throwing for negative codes
            // and raising InfoMessage for positive ones.
            if (!Native.ConnResetLastDownloadTime(_natConn, pubs))
            {
                RuntimeErrorCheck();
            }
        }
        #endregion

        #region RevokeConnectFrom
        
        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="RevokeConnectFrom(String)"]/*'/>
        public void RevokeConnectFrom(String uid)
        {
            VerifyOpen();
            if (uid == null)
            {
                throw new ULException(ULSQLCode.SQLE_INVALID_PARAMETER);
            }
            if (!Native.ConnRevokeConnectFrom(_natConn, uid))
            {
                RuntimeErrorCheck();
            }
        }
        #endregion

        #region RollbackPartialDownload

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="RollbackPartialDownload()"]/*'/>
        public void RollbackPartialDownload()
        {
            VerifyOpen();
            if (!Native.ConnRollbackPartialDownload(_natConn))
            {
                RuntimeErrorCheck();
            }
        }
        #endregion

        #region StartSynchronizationDelete

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="StartSynchronizationDelete()"]/*'/>
        public void StartSynchronizationDelete()
        {
            VerifyOpen();
            // Start and Stop are separate native calls, so callers pair them; nothing in this
            // class tracks whether a start is outstanding.
            if (!Native.ConnStartSynchronizationDelete(_natConn))
            {
                RuntimeErrorCheck();
            }
        }
        #endregion

        #region StopSynchronizationDelete

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="StopSynchronizationDelete()"]/*'/>
        public void StopSynchronizationDelete()
        {
            VerifyOpen();
            if (!Native.ConnStopSynchronizationDelete(_natConn))
            {
                RuntimeErrorCheck();
            }
        }
        #endregion

        #region ValidateDatabase

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="ValidateDatabase(ULDBValid)"]/*'/>
        public void ValidateDatabase(ULDBValid how)
        {
            // Passes null as the table name to the two-argument overload.
            ValidateDatabase(how, null);
        }

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="ValidateDatabase(ULDBValid,String)"]/*'/>
        public void ValidateDatabase(ULDBValid how, String tableName)
        {
            VerifyOpen();
            // The ULDBValid value is narrowed to short for the native call; tableName may be null.
            if (!Native.ConnValidateDatabase(_natConn, (short)how, tableName))
            {
                RuntimeErrorCheck();
            }
        }

        #endregion

        #region Synchronize

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="Synchronize()"]/*'/>
        public void Synchronize()
        {
            VerifyOpen();
            // The parameters are serialized on every call, and no progress callback is supplied
            // (IntPtr.Zero), so this thread waits until the native synchronization returns.
            bool returnValue = Native.ConnSynchronize(_natConn, SyncParms.ToString(), IntPtr.Zero);

            if (returnValue)
            {
                // On success the cached result is marked stale, so the next RefreshSyncResult
                // queries the native layer. On failure the flag is left as it was.
                _updateSyncResult = true;
            }
            else
            {
                RuntimeErrorCheck();
            }
        }

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="Synchronize(ULSyncProgressListener)"]/*'/>
        public void Synchronize(ULSyncProgressListener listener)
        {
            VerifyOpen();
            // Progress is routed through a native callback object created per call; a Zero handle
            // is treated as an out-of-memory failure.
            IntPtr callback = Native.CallbackCreate();
            if (callback == IntPtr.Zero)
            {
                throw new ULException(ULSQLCode.SQLE_DYNAMIC_MEMORY_EXHAUSTED);
            }

            // The server's Run method executes on a background thread bound to the same callback
            // handle that ConnSynchronize receives. Being a background thread, it does not keep
            // the process alive.
            ULSyncProgressListenerServer s = new ULSyncProgressListenerServer(callback, listener, Native);
            Thread server = new Thread(new ThreadStart(s.Run));
            server.IsBackground = true;
            server.Start();

            bool returnValue = Native.ConnSynchronize(_natConn, SyncParms.ToString(), callback);

            // This waits for Run to return before the callback is destroyed, so the server thread
            // is done with the handle first.
            server.Join();

            // Destroyed before the result is examined, so the callback is released even when
            // RuntimeErrorCheck throws.
            Native.CallbackDestroy(callback);

            if (returnValue)
            {
                _updateSyncResult = true;
            }
            else
            {
                RuntimeErrorCheck();
            }
        }

        // Thread method for asynchronous synchronization.
        //
        private void doSync()
        {
            // Runs on _syncThread. Local copies are taken because _isSyncing is cleared before
            // completion, and a new BeginSynchronize could then replace the fields; this run still
            // finishes the listener and result object it started with.
            ULInternalSyncProgressListener listener = _internalListener;
            ULAsyncSyncResult asyncResult = _asyncSyncResult;
            asyncResult.Start();

            // Failures surface as ULException, which is stored for EndSynchronize instead of
            // escaping the thread.
            try
            {
                if (_internalListener != null)
                {
                    Synchronize(_internalListener);
                }
                else
                {
                    Synchronize();
                }
            }
            catch (ULException x)
            {
                _syncException = x;
            }

            // Cleared before LastProgress and Complete, so a caller woken by completion can
            // immediately start another synchronization.
            _isSyncing = false;

            listener.LastProgress();

            // Completion is signalled last, after any exception has been stored, so a waiter sees
            // the final _syncException.
            asyncResult.Complete();
        }

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="BeginSynchronize()"]/*'/>
        public IAsyncResult BeginSynchronize()
		{
			// Equivalent to passing no control, no dialog and no state object.
			return this.BeginSynchronize(null, null, null);
        }

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="BeginSynchronize(Control, ULSyncProgressedDlg, object)"]/*'/>
        public IAsyncResult BeginSynchronize(Control control, ULSyncProgressedDlg dlg, object state)
        {
            // Only one background synchronization at a time; _isSyncing is set below and cleared
            // by doSync when the run ends.
            if (_isSyncing)
            {
                throw new ULException(ULSQLCode.SQLE_SYNC_NOT_REENTRANT);
            }

            // A fresh result object and a cleared exception for each run, so an earlier
            // synchronization's outcome is not reported again.
            _asyncSyncResult = new ULAsyncSyncResult(state);
            _syncException = null;

            // control and dlg go to the internal listener together with the result object, which
            // is also what the caller receives.
            _internalListener = new ULInternalSyncProgressListener(control, dlg, _asyncSyncResult);
 
            _isSyncing = true;
            // A foreground thread, unlike the listener servers, so the process does not exit while
            // the synchronization runs.
            _syncThread = new Thread(new ThreadStart(doSync));
            _syncThread.Start();

            return _asyncSyncResult;
        }

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="CancelSynchronize(IAsyncResult)"]/*'/>
        public void CancelSynchronize(IAsyncResult asyncResult)
        {
            // Cancellation only sets a flag on the internal listener, and nothing happens when no
            // synchronization is running. The asyncResult argument is not consulted.
            if (_isSyncing)
            {
                _internalListener._cancel = true;
            }
        }

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="EndSynchronize(IAsyncResult)"]/*'/>
        public void EndSynchronize(IAsyncResult asyncResult)
	    {
            // Blocks until doSync finishes, then rethrows any captured ULException once. Calling
            // again does nothing because _syncThread is null by then, and the asyncResult argument
            // is not used to pick a run.
            if (_syncThread != null)
            {
                _syncThread.Join();
            
                _syncThread = null;

                if (_syncException != null)
            {
                    ULException x = _syncException;
                    _syncException = null;
                    throw x;
                }
            }
        }

        #endregion

        #region SetSyncListener
        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="SetSyncListener(ULSyncProgressListener)"]/*'/>
        public void SetSyncListener(ULSyncProgressListener listener)
        {
            // Any installed listener is torn down first: the native layer is told to stop it, its
            // server thread is joined, and only then is the callback destroyed. Passing null
            // therefore just removes the current listener.
            if (_syncServerThread != null)
			{
                VerifyOpen();
				Native.ConnTerminateSyncListener(_natConn, _syncCallback);
                
                _syncServerThread.Join();
                
                Native.CallbackDestroy(_syncCallback);
                _syncServerThread = null;
                _syncCallback = IntPtr.Zero;
            }

            try
            {
                if (listener != null)
                {
                    VerifyOpen();
                    // A new callback is created for each installation. VerifyOpen is repeated here
                    // because the teardown branch above may not have run.
                    _syncCallback = Native.CallbackCreate();
                    if (_syncCallback == IntPtr.Zero)
			        {
				        throw new ULException(ULSQLCode.SQLE_DYNAMIC_MEMORY_EXHAUSTED);
			        }

                    ULSyncProgressListenerServer s =
                        new ULSyncProgressListenerServer(_syncCallback, listener, Native);

                    _syncServerThread = new Thread(new ThreadStart(s.Run));
                    // Background, so an installed listener thread does not keep the process alive.
                    _syncServerThread.IsBackground = true;
                    _syncServerThread.Start();
                }

                // Used for both install and removal: with a null listener, _syncCallback is Zero
                // after the teardown above and the last argument is true.
                if (!Native.ConnSetSyncListener(_natConn, _syncCallback, listener == null))
                {
                    RuntimeErrorCheck();
                }
            }
            catch (Exception x)
            {
                // On any failure the new server thread is aborted, and the native layer is given a
                // Zero callback with the removal flag, so it holds no listener; the exception is
                // then rethrown.
                if (_syncServerThread != null)
                {
                    _syncServerThread.Abort();
                    _syncServerThread = null;
                }
                Native.ConnSetSyncListener(_natConn, IntPtr.Zero, true);
                throw x;
			}
        }
        #endregion

        #region CancelGetNotification
        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="CancelGetNotification(String)"]/*'/>
        public unsafe int CancelGetNotification(String queueName)
        {
            VerifyOpen();
            // Number of waiting receivers the native call cancelled, written through the pointer.
            int receversCancelled = 0;
            if (!Native.ConnCancelGetNotification(_natConn, queueName, &receversCancelled))
            {
                RuntimeErrorCheck();
            }

            return receversCancelled;
        }
        #endregion

        #region CreateNotificationQueue
        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="CreateNotificationQueue(String,String)"]/*'/>
        public void CreateNotificationQueue(String queueName, String parameters)
        {
            VerifyOpen();
            if (!Native.ConnCreateNotificationQueue(_natConn, queueName, parameters))
            {
                RuntimeErrorCheck();
            }
        }
        #endregion

        #region DeclareEvent
        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="DeclareEvent(String)"]/*'/>
        public void DeclareEvent(String eventName)
        {
            VerifyOpen();
            if (!Native.ConnDeclareEvent(_natConn, eventName))
            {
                RuntimeErrorCheck();
            }
        }
        #endregion

        #region DestroyNotificationQueue
        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="DestroyNotificationQueue(String)"]/*'/>
        public void DestroyNotificationQueue(String queueName)
        {
            VerifyOpen();
            if (!Native.ConnDestroyNotificationQueue(_natConn, queueName))
            {
                RuntimeErrorCheck();
            }
        }
        #endregion

        #region GetNotification
        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="GetNotification(String,Int32)"]/*'/>
        public String GetNotification(String queueName, int wait_ms)
        {
            VerifyOpen();
            // Fixed 256-character buffer; its Capacity is passed as the size the native call may
            // use, and the text is read back with ToString.
            StringBuilder eventBuffer = new StringBuilder(256);
            if (!Native.ConnGetNotification(_natConn, queueName, wait_ms, eventBuffer, eventBuffer.Capacity))
            {
                RuntimeErrorCheck();
            }

            return eventBuffer.ToString();
        }
        #endregion

        #region GetNotificationParameter
        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="GetNotificationParameter(String,String)"]/*'/>
        public String GetNotificationParameter(String queueName, String parameterName)
        {
            VerifyOpen();
            // Same fixed 256-character buffer approach as GetNotification.
            StringBuilder valueBuffer = new StringBuilder(256);
            if (!Native.ConnGetNotificationParameter(_natConn, queueName, parameterName,
                valueBuffer, valueBuffer.Capacity))
            {
                RuntimeErrorCheck();
            }

            return valueBuffer.ToString();
        }
        #endregion

        #region RegisterForEvent
        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="RegisterForEvent(String,String,String,Boolean)"]/*'/>
        public void RegisterForEvent(String eventName, String objectName, String queueName,
            bool registerNotUnReg)
        {
            VerifyOpen();
            if (!Native.ConnRegisterForEvent(_natConn, eventName, objectName,
                queueName, registerNotUnReg))
            {
                RuntimeErrorCheck();
            }
        }
        #endregion

        #region SendNotification
        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="SendNotification(String,String,String)"]/*'/>
        public unsafe int SendNotification(String queueName, String eventName, String parameters)
        {
            VerifyOpen();
            // Count of receivers the notification reached, filled in by the native call.
            int receversNotified = 0;
            if (!Native.ConnSendNotification(_natConn, queueName,
                eventName, parameters, &receversNotified))
            {
                RuntimeErrorCheck();
            }
            return receversNotified;
        }
        #endregion

        #region TriggerEvent
        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="TriggerEvent(String,String)"]/*'/>
        public unsafe int TriggerEvent(String eventName, String parameters)
        {
            VerifyOpen();
            int receversNotified = 0;
            if (!Native.ConnTriggerEvent(_natConn, eventName, parameters, &receversNotified))
            {
                RuntimeErrorCheck();
            }
            return receversNotified;
        }
        #endregion

        #endregion

        // **************************************************
        // *** Internal methods
        // *** which begin with uppercase

        #region Internal Methods

        #region Properties

        #region [R/-] Transaction

        internal ULTransaction Transaction
        {
            // Null means no explicit transaction is active.
            get
            {
                return _transaction;
            }
        }
        
	    #endregion
	
	    #endregion

        #region AutoCommit

        /// <summary>
        /// Commits only when no explicit transaction is active; with one active, the work is left
        /// for that transaction's Commit or Rollback.
        /// </summary>
        internal void AutoCommit()
        {
            if (_transaction == null)
            {
                Commit();
            }
        }
        #endregion

        #region Commit

        /// <summary>
        /// _transaction is cleared before the error check, so even a failed native commit ends the
        /// transaction on this side and allows a new BeginTransaction.
        /// </summary>
        internal void Commit()
        {
            bool returnValue = Native.ConnCommit(_natConn);
            this._transaction = null;
            if (!returnValue)
            {
                RuntimeErrorCheck();
            }
        }

        #endregion

        #region Rollback

        /// <summary>
        /// Mirrors Commit: the transaction reference is dropped whether or not the native rollback
        /// succeeds.
        /// </summary>
        internal void Rollback()
        {
            bool returnValue = Native.ConnRollback(_natConn);
            this._transaction = null;
            if (!returnValue)
            {
                RuntimeErrorCheck();
            }
        }
        #endregion

        #region OpenTable

        /// <summary>
        /// Returns the native table handle written by ConnOpenTable; it stays Zero unless the
        /// native call writes one.
        /// </summary>
        internal unsafe IntPtr OpenTable(String tableName, String indexName)
        {
            IntPtr cmdHandle = IntPtr.Zero;
            if (!Native.ConnOpenTable(_natConn, tableName, indexName, &cmdHandle))
            {
                RuntimeErrorCheck();
            }
            return cmdHandle;
        }
        
        #endregion

        #region GetDatabaseProperty

        /// <summary>
        /// Reads a named property into a 129-character buffer. The native layer signals a null
        /// value through isNull. Only the value 1 maps to a null return; any other value returns
        /// the buffer text. DatabaseID parses what this returns.
        /// </summary>
        internal unsafe String GetDatabaseProperty(String name)
        {
            VerifyOpen();
            if (name == null)
            {
                throw new ULException(ULSQLCode.SQLE_INVALID_SQL_IDENTIFIER);
            }
            StringBuilder valueBuffer = new StringBuilder(128 + 1);
            byte isNull = 0;
            if (!Native.ConnGetDatabaseProperty(
                _natConn,
                name,
                valueBuffer,
                valueBuffer.Capacity,
                &isNull))
            {
                RuntimeErrorCheck();
            }

            if (isNull == 1)
            {
                return null;
            }
            else
            {
            return valueBuffer.ToString();
        }
        }


        #endregion

        #region SetDatabaseOption

        /// <summary>
        /// Requires an open connection and a non-null name; the value is sent as given, and
        /// DatabaseID uses this with decimal text.
        /// </summary>
        internal void SetDatabaseOption(string name, string value)
        {
            VerifyOpen();
            if (name == null)
            {
                throw new ULException(ULSQLCode.SQLE_INVALID_SQL_IDENTIFIER);
            }
            if (!Native.ConnSetDatabaseOption(_natConn, name, value))
            {
                RuntimeErrorCheck();
            }
        }
        #endregion

        /// <summary>
        /// Copies the last synchronization outcome into _syncResult only when _updateSyncResult is
        /// set, which Init, DoOpen and successful Synchronize calls do. The flag is cleared after a
        /// successful copy, so repeated calls skip the native query until the next sync. Byte flags
        /// become booleans by comparing with 1.
        /// </summary>
        internal unsafe void RefreshSyncResult()
        {
            if (_updateSyncResult)
            {
                ULAuthStatusCode authStatus;
                long bytesSent;
                byte receivedTableSchema;
                byte receivedPublicationSchema;
                ULStreamErrorCode streamErrorCode;
                StringBuilder streamErrorContext = new StringBuilder(128);
                int errorCode;
                ULDateTime lastUploadTime = default(ULDateTime);
                byte isDownloadOnly;
                bool returnValue;

                VerifyOpen();
                returnValue = Native.ConnGetSyncResult(_natConn, &authStatus, &bytesSent,
                    &receivedTableSchema,
                    &receivedPublicationSchema,
                    &streamErrorCode, streamErrorContext, &errorCode, &lastUploadTime, &isDownloadOnly);
                if (returnValue)
                {
                    _syncResult.SetValues(authStatus, bytesSent, 
                        (receivedTableSchema == 1) ? true : false,
                        (receivedPublicationSchema == 1) ? true : false,
                        streamErrorCode, streamErrorContext.ToString(), errorCode,
                        lastUploadTime, (isDownloadOnly == 1) ? true : false);
                    _updateSyncResult = false;
                }
                else
                {
                    RuntimeErrorCheck();
                }
            }
        }

        #endregion

        #region protected methods

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="Close()"]/*'/>
        public override void Close()
        {
            // Component.Dispose calls Dispose(true) and suppresses finalization, so closing and
            // disposing share one path. DoOpen re-registers for finalization when the connection
            // is reopened.
            base.Dispose();
        }

        // This method is called by the Close
        // method on the connection. 
        protected override unsafe void Dispose(bool disposing)
        {
			try
			{
                // Everything inside runs only for an open connection, so a second Close or Dispose
                // does nothing beyond the base call.
                if (_state == ConnectionState.Open)
                {
                    // On the finalizer path (disposing false) the transaction is only dropped,
                    // because other managed objects may already be finalized.
                    if (disposing && _transaction != null)
                    {
                        // We're POSITIVE that the user doesn't have a
                        // reference to this transaction anywhere anymore
                        _transaction.Fini();
                    }
                    _transaction = null;

                    // Removing the listener before ConnClose lets SetSyncListener still pass
                    // VerifyOpen and use the native handle while it joins the server thread and
                    // destroys the callback.
                    if ( _syncServerThread != null )
                    {
                        SetSyncListener(null);
                    }

                    // Releases any callback still recorded after the listener removal above.
                    if ( _syncCallback != IntPtr.Zero )
                    {
                        Native.CallbackDestroy(_syncCallback);
                        _syncCallback = IntPtr.Zero;
                    }

                    // Children and the schema are notified while the native handle is still open.
                    NotifyChildrenOfClose();
                    _schema.Close();
                    ULSQLCode errorCode;
                    StringBuilder warning = new StringBuilder(128);
                    // The close outcome comes back through errorCode and warning rather than a
                    // return value. _natConn is not reset, so IsOpen and VerifyOpen rely on
                    // _state.
                    Native.ConnClose(_natConn, &errorCode, warning);

                    // StateChange fires only when disposing, never from the finalizer. It fires
                    // before _state is updated, so handlers reading State still see Open.
                    if (disposing)
                    {
                        FireStateChange(ConnectionState.Open, ConnectionState.Closed);
                    }
                    _state = ConnectionState.Closed;

                    // Positive codes are warnings delivered through InfoMessage and dropped if no
                    // handler is attached. Negative codes throw, but only after _state is already
                    // Closed.
                    if (errorCode != ULSQLCode.SQLE_NOERROR)
                    {
                        ULException x = new ULException(errorCode, warning.ToString());
                        if (errorCode > 0 && _infoMessageHandler != null)
                        {
                            ULInfoMessageEventArgs eventArgs = ULInfoMessageEventArgs.CreateInstance(x);
                            _infoMessageHandler.Invoke(this, eventArgs);
                        }
                        else if (errorCode < 0)
                        {
                            throw x;
                        }
                    }
                }
            }
			finally
			{
				// Runs even when a negative close code throws above.
				base.Dispose(disposing);
			}
        }
        
        #endregion
        
        #region private methods

        /// <summary>
        /// Dispatches on exact runtime type. Only ULCommand, ULDataReader, ULResultSet, ULTable,
        /// ULTableSchema and ULIndexSchema instances are notified; other objects in the list are
        /// skipped. The ArrayList enumerator throws if _children is modified during the loop.
        /// </summary>
        private void NotifyChildrenOfClose()
        {
            Type   childType;

            foreach (object childObj in _children)
            {
                childType = childObj.GetType();
                if (childType == typeof(ULCommand))
                {
                    ULCommand child1 = (ULCommand)childObj;
                    child1.NotifyConnIsClosing();
                }
                else if (childType == typeof(ULDataReader))
                {
                    ULDataReader child1 = (ULDataReader)childObj;
                    child1.NotifyConnIsClosing();
                }
                else if (childType == typeof(ULResultSet))
                {
                    ULResultSet child1 = (ULResultSet)childObj;
                    child1.NotifyConnIsClosing();
                }
                else if (childType == typeof(ULTable))
                {
                    ULTable child1 = (ULTable)childObj;
                    child1.NotifyConnIsClosing();
                }
                else if (childType == typeof(ULTableSchema))
                {
                    ULTableSchema child1 = (ULTableSchema)childObj;
                    child1.NotifyConnIsClosing();
                }
                else if (childType == typeof(ULIndexSchema))
                {
                    ULIndexSchema child1 = (ULIndexSchema)childObj;
                    child1.NotifyConnIsClosing();
                }
            }
        }

        #endregion
        
        // **************************************************
        // *** Private Section
        // *** which begins with lowercase

        #region private fields
        private ULConnectionOptions _connOpts;
        /// <summary>
        /// Only Closed and Open are ever assigned in this class; DoOpen sets Open after success and
        /// Dispose sets Closed.
        /// </summary>
        private ConnectionState _state;
        /// <summary>
        /// Native connection handle; live only while _state is Open, and left unchanged by close.
        /// </summary>
        private IntPtr _natConn;
        /// <summary>
        /// Null whenever no explicit transaction is open.
        /// </summary>
        internal ULTransaction _transaction;
        /// <summary>
        /// Filled through AddChild and RemoveChild; it can also hold result sets and schema
        /// objects, as NotifyChildrenOfClose shows.
        /// </summary>
        private ArrayList _children;                // List of ULCommand, ULDataReader, and ULTable
        private ULSyncParms _syncParms;             // Object holding the Sync parameters
        private ULSyncResult _syncResult;           // Object holding the result of sync
        private ULDatabaseSchema _schema;           // Object holding the schema of database
        /// <summary>
        /// Set true by Init, DoOpen and successful syncs, and cleared by RefreshSyncResult.
        /// </summary>
        internal bool _updateSyncResult;            // Should we query for SyncResult again?
        private ULMetaDataCollectionNames _metaDataInfo; // MetaDataCollection objects
        /// <summary>
        /// Zero when no listener is installed; otherwise released by SetSyncListener or Dispose.
        /// </summary>
        private IntPtr _syncCallback = IntPtr.Zero; // callback for sync listener
        private Thread _syncServerThread;           // thread	for	sync listener
        private Thread _syncThread;                 // thread for synchronization
        /// <summary>
        /// Guards BeginSynchronize against reentry; set there and cleared in doSync.
        /// </summary>
        private bool   _isSyncing;                  // indicate a sync is running
        private ULInternalSyncProgressListener _internalListener;   // For asynchronous synchronization
        /// <summary>
        /// Written by the sync thread and read in EndSynchronize after Join, which orders the two
        /// accesses.
        /// </summary>
        private ULException _syncException;         // Exception during asynchronous syncrhonization
        private ULAsyncSyncResult _asyncSyncResult; // The result of asynchronous synchronization
        #endregion
        
        #region Init()
        
		/// <summary>
		/// Resets every field to the closed state and builds the per-connection helper objects that
		/// live across repeated opens. ULDatabaseManager._locked is set on every construction.
		/// </summary>
		private void Init()
		{
            ULDatabaseManager._locked = true;

			_connOpts = null;
			_state = ConnectionState.Closed;
			_transaction = null;
            _children = new ArrayList();
            _syncParms = new ULSyncParms();
            _syncResult = new ULSyncResult(this);
            _schema = new ULDatabaseSchema(this);
            _updateSyncResult = true;
        }

		#endregion
        
        #region Destructor
		/// <summary>
		/// Runs only for connections opened through DoOpen, since the constructors suppress
		/// finalization and DoOpen re-registers it. Dispose(false) skips transaction finalization
		/// and the StateChange event.
		/// </summary>
		~ULConnection()
		{
			Dispose(false);
		}
		#endregion

        #region Native
        /// <summary>
        /// All native calls go through the interface held by ULDatabaseManager, so every connection
        /// shares the same instance.
        /// </summary>
        internal ULNativeIface Native
        {
            get
            {
                return ULDatabaseManager._native;
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Reads the error state left on the handle by the last native call. Up to countPara
        /// parameters are fetched into a three-slot array, reusing one 128-character buffer.
        /// Example: two parameters fill [0] and [1], and [2] stays null. A code above zero is a
        /// warning, sent to InfoMessage if anyone listens. A code below zero throws. SQLE_NOERROR
        /// does nothing, so callers continue normally.
        /// </summary>
        internal void RuntimeErrorCheck()
        {
            ULSQLCode errorCode = Native.ConnGetErrorCode(_natConn);
            if (errorCode != ULSQLCode.SQLE_NOERROR)
            {
                String[] errParaArray = new String[3];
                int countPara = Native.ConnGetErrorParameterCount(_natConn);
                StringBuilder temp = new StringBuilder(128);
                int i;
                for (i = 0; i < countPara; i++)
                {
                    Native.ConnGetErrorParameter(_natConn, i, temp, temp.Capacity);
                    errParaArray[i] = temp.ToString();
                }
                ULException x = new ULException(errorCode, errParaArray[0], errParaArray[1], errParaArray[2]);
                if (errorCode > 0)
                {
                    // It's a warning; fire an info message event
                    if (_infoMessageHandler != null)
                    {
                        ULInfoMessageEventArgs eventArgs = ULInfoMessageEventArgs.CreateInstance(x);
                        _infoMessageHandler.Invoke(this, eventArgs);
                    }
                }
                else
                {
                throw x;
            }
        }
        }

        /// <summary>
        /// Only Closed fails; any other ConnectionState value passes.
        /// </summary>
        internal void VerifyOpen()
        {
            if (_state == ConnectionState.Closed)
            {
                throw new ULException(ULSQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "ULConnection");
            }
        }

        /// <summary>
        /// Stricter than VerifyOpen: true only for Open.
        /// </summary>
        internal bool IsOpen()
        {
            return ( _state == ConnectionState.Open );
        }

        /// <summary>
        /// ArrayList.Remove does nothing for an object not in the list, so removing twice is
        /// harmless.
        /// </summary>
        internal void RemoveChild(Object child)
        {
            _children.Remove(child);
        }

        /// <summary>
        /// Children register here so that NotifyChildrenOfClose can reach them before the native
        /// close.
        /// </summary>
        internal void AddChild(Object child)
        {
            _children.Add(child);
        }

        /// <summary>
        /// Returns the raw handle, which keeps its last value after Close; IsOpen tells whether it
        /// is live.
        /// </summary>
        internal IntPtr GetNativeConn()
        {
            return _natConn;
        }

        #endregion

        #region Open()

        /// <include file='doc/ULConnection.cs.xml' path='//method[@name="Open()"]/*'/>
        public override void Open()
		{
			DoOpen();
		}
		
		private unsafe void DoOpen()
		{
            // Reopening an open connection is rejected, as is a missing or blank connection string
            // (_connOpts null).
            if (_state == ConnectionState.Open)
            {
                throw new InvalidOperationException(
                    ULRes.GetString(ULResID.IDS_AMP_CONN_IS_ALREADY_OPEN));
            }

            if (_connOpts == null)
            {
                throw new InvalidOperationException(
                    ULRes.GetString(ULResID.IDS_AMP_PROP_NOT_INITIALIZED1, "ConnectionString"));
            }

            ULSQLCode error;
            StringBuilder warn_buff = new StringBuilder(128);
            // Failure shows as a Zero handle. The code and warning text come back through error
            // and warn_buff, because there is no handle yet to hold error state.
            _natConn = Native.ConnOpen( _connOpts.GetNativeObject(), &error, warn_buff );

            if (_natConn == IntPtr.Zero )
            {
                throw new ULException(error, warn_buff.ToString());
            }

            // For .NET compact framework, its own GC has already
            // suppressed finalization for this object. We need to
            // call this to force finalization.
            GC.ReRegisterForFinalize(this);

            // Get schema
            IntPtr metaDataHandle = IntPtr.Zero;
            // The schema handle is fetched and attached before the state changes, so StateChange
            // handlers and later callers see a usable Schema.
            if ( !Native.ConnGetSchema( _natConn, &metaDataHandle ) )
            {
                RuntimeErrorCheck();
            }
            _schema.Open(metaDataHandle);

            // Marked stale so the first RefreshSyncResult after opening queries the native layer.
            _updateSyncResult = true;
            // Fired before _state becomes Open, so handlers reading State still see Closed while
            // the event arguments say Open.
            FireStateChange(ConnectionState.Closed, ConnectionState.Open);
            _state = ConnectionState.Open;
		}
		
		#endregion

        #region Events

        #region InfoMessage

        /// <include file='doc/ULConnection.cs.xml' path='//event[@name="InfoMessage"]/*'/>
        [Category("InfoMessage"),
        Description("Event triggered when messages arrive from the data source.")]
        public event ULInfoMessageEventHandler InfoMessage
        {
            // Synchronized accessors lock the instance, so concurrent subscribe and unsubscribe
            // calls do not lose delegates.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _infoMessageHandler += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _infoMessageHandler -= value;
            }
        }
        /// <summary>
        /// Invoked by RuntimeErrorCheck and Dispose for positive codes; when null, warnings are
        /// discarded.
        /// </summary>
        private ULInfoMessageEventHandler _infoMessageHandler = null;

        #endregion

        #region StateChange

        /// <include file='doc/ULConnection.cs.xml' path='//event[@name="StateChange"]/*'/>
        [Category("StateChange"),
        Description("Event triggered when the connection changes state.")]
        public override event StateChangeEventHandler StateChange
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _stateChangeHandler += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _stateChangeHandler -= value;
            }
        }
        private StateChangeEventHandler _stateChangeHandler = null;
        
        /// <summary>
        /// Raised synchronously on the calling thread; nothing happens when no handler is attached.
        /// </summary>
        private void FireStateChange(ConnectionState original, ConnectionState current)
		{
			if (_stateChangeHandler != null)
			{
				StateChangeEventArgs sec = new StateChangeEventArgs(original, current);
				_stateChangeHandler(this, sec);
			}
		}

		#endregion
        #endregion

        public const long INVALID_DATABASE_ID = 2147483647L;
        public const String SYNC_ALL_DB = "";
        public const String SYNC_ALL_PUBS = "*";
    }
    #endregion
}
