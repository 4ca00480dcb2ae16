/*
 * Wraps one native UltraLite connection, identified by an integer key. Every object the connection
 * opens is held in a numbered slot, which callers later turn back into a native key through
 * SlotKey. Each native entry point exists twice, in ulnet9.dll and ulnetclient9.dll, and every
 * call picks one by DatabaseManager._nonClient. Native calls report failure as SQLCode values,
 * which RuntimeError turns into exceptions carrying the engine's error parameters. A key of zero
 * marks the connection closed; Close and FreeSlot lock this object, and
 * PreparedStatement.ExecuteQuery takes the same lock, so none of these overlap.
 */
namespace iAnywhere.UltraLite
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// A connection to an UltraLite database, opened by
	/// <see cref="DatabaseManager.OpenConnection"/>. It opens tables and prepares statements,
	/// commits or rolls back (table changes commit at once while <see cref="AutoCommit"/> is on),
	/// and synchronizes the database.
	/// </summary>
	[CLSCompliant(false)]
	public class Connection
	{
		/// <summary>
		/// The native connection key, zero after Close. OpenTable, PrepareStatement, Synchronize,
		/// Close, FreeSlot and RuntimeError test it before using it.
		/// </summary>
		internal int _jniKey;
		internal DatabaseManager _dbMgr;
		internal ConnectionParms ConnectionOpenParms;
		/// <summary>
		/// Starts true; PreparedStatement.ExecuteStatement commits after each statement while it is
		/// set.
		/// </summary>
		private bool _autoCommit = true;
		private DatabaseSchema _schema;
		/// <summary>
		/// One SyncParms object lasts for the connection's life. Synchronize reads its user name
		/// and publication mask at each call, so changes made between calls take effect on the next
		/// synchronization.
		/// </summary>
		private SyncParms _syncParms = new SyncParms();
		private SyncResult _syncResult;

		internal Connection(DatabaseManager dbMgr, int key, ConnectionParms parms)
		{
			_dbMgr = dbMgr;
			_jniKey = key;
			ConnectionOpenParms = parms;
			// The schema object is created once and shared by every caller of Schema.
			_schema = new DatabaseSchema(this);
		}

		public bool AutoCommit
		{
			get { return _autoCommit; }
			set { _autoCommit = value; }
		}

		public DatabaseSchema Schema { get { return _schema; } }

		public SyncParms SyncParms { get { return _syncParms; } }

		/// <summary>The result of the last synchronization, or null before one.</summary>
		public SyncResult SyncResult { get { return _syncResult; } }

		/// <summary>The code of the last native call on this connection.</summary>
		public SQLCode LastSQLCode
		{
			get
			{
				if (DatabaseManager._nonClient)
					return ULNET_Con_GetSQLCode(_jniKey);
				else
					return ULNETC_Con_GetSQLCode(_jniKey);
			}
		}

		/// <summary>Opens a cursor on the named table, in its primary key's order.</summary>
		public unsafe Table OpenTable(string name)
		{
			// This is checked before the name, so a closed connection raises connection-not-found
			// even when the name is null.
			if (_jniKey == 0)
				throw new SQLException(SQLCode.SQLE_CONNECTION_NOT_FOUND, null, null, null);
			if (name == null)
				throw new SQLException(SQLCode.SQLE_INVALID_SQL_IDENTIFIER, null, null, null);
			SQLCode code;
			int slot;
			// The name's characters are pinned by fixed only for the native call; the pointer must
			// not be kept after the block.
			fixed (char* n = ValueSupport.ToNullArray(name))
			{
				if (DatabaseManager._nonClient)
					slot = DatabaseSchema.ULNET_DS_GetTable(_jniKey, n, &code);
				else
					slot = DatabaseSchema.ULNETC_DS_GetTable(_jniKey, n, &code);
			}
			// A slot of zero or less means the lookup failed; code holds the reason, which is
			// reported with the table name.
			if (slot <= 0)
				throw new SQLException(code, name, null, null);
			Table table = new Table(this, slot);
			// Open runs before the table is returned, so callers receive an opened table or an
			// exception.
			table.Open();
			return table;
		}

		public unsafe PreparedStatement PrepareStatement(string sql)
		{
			if (_jniKey == 0)
				throw new SQLException(SQLCode.SQLE_CONNECTION_NOT_FOUND, null, null, null);
			if (sql == null)
				throw new SQLException(SQLCode.SQLE_INVALID_PARAMETER, null, null, null);
			int slot;
			fixed (char* s = ValueSupport.ToNullArray(sql))
			{
				if (DatabaseManager._nonClient)
					slot = ULNET_Con_PrepareStatement(_jniKey, s);
				else
					slot = ULNETC_Con_PrepareStatement(_jniKey, s);
			}
			// A non-positive slot is the native error code itself, cast back to SQLCode and raised
			// through RuntimeError.
			if (slot <= 0)
				RuntimeError((SQLCode)slot);
			return new PreparedStatement(this, slot);
		}

		public void Commit()
		{
			SQLCode code;
			if (DatabaseManager._nonClient)
				code = ULNET_Con_Commit(_jniKey);
			else
				code = ULNETC_Con_Commit(_jniKey);
			// Commit and Rollback do not test _jniKey themselves; any error code the native call
			// returns is raised through RuntimeError.
			RuntimeError(code);
		}

		public void Rollback()
		{
			SQLCode code;
			if (DatabaseManager._nonClient)
				code = ULNET_Con_Rollback(_jniKey);
			else
				code = ULNETC_Con_Rollback(_jniKey);
			RuntimeError(code);
		}

		public void Synchronize()
		{
			Synchronize(null);
		}

		/// <summary>
		/// Synchronizes with the <see cref="SyncParms"/>. The listener hears each state on this
		/// thread and stops the synchronization by returning true.
		/// </summary>
		public unsafe void Synchronize(SyncProgressListener listener)
		{
			if (_jniKey == 0)
				throw new SQLException(SQLCode.SQLE_CONNECTION_NOT_FOUND, null, null, null);
			// The result is created before the call so the native side can fill it through its
			// key. It becomes SyncResult even when the synchronization fails.
			SyncResult result = new SyncResult(this);
			Exception failure = null;
			// The callback captures listener, result and failure. With no listener it returns
			// false, so the synchronization runs to the end.
			ProgressCallback progress = delegate(short state, int tableIndex, int tableCount, int tableTotal,
				int sentBytes, int sentInserts, int sentUpdates, int sentDeletes,
				int recvBytes, int recvInserts, int recvUpdates, int recvDeletes)
			{
				// An exception can't cross the native frames: it stops the synchronization and is
				// raised once the native call has returned.
				try
				{
					// The table numbers are passed on in the order total, count, index, which is
					// the reverse of the callback's own parameter order.
					return listener != null && listener.SyncProgressed(new SyncProgressData((SyncProgressState)state,
						tableTotal, tableCount, tableIndex, sentBytes, sentInserts, sentUpdates, sentDeletes,
						recvBytes, recvInserts, recvUpdates, recvDeletes, _syncParms, result, SQLCode.SQLE_NOERROR, null));
				}
				catch (Exception e)
				{
					failure = e;
					return true;
				}
			};
			SQLCode code;
			// A null user name is sent as an empty string.
			fixed (char* user = ValueSupport.ToNullArray(_syncParms.UserName ?? ""))
			{
				if (DatabaseManager._nonClient)
					code = ULNET_Con_Synchronize(_jniKey, user, _syncParms.PublicationMask, result._jniKey, progress);
				else
					code = ULNETC_Con_Synchronize(_jniKey, user, _syncParms.PublicationMask, result._jniKey, progress);
			}
			// Keeps the delegate reachable until the native call has returned. Without this, the
			// garbage collector could reclaim it while native code still calls through its
			// function pointer.
			GC.KeepAlive(progress);
			_syncResult = result;
			// A listener's exception takes precedence; the native code is checked only when the
			// listener did not fail.
			if (failure != null)
				throw failure;
			RuntimeError(code);
		}

		/// <summary>Closes the connection and every table, schema and statement it opened.</summary>
		public void Close()
		{
			// The lock keeps Close from running during FreeSlot or a PreparedStatement query. It
			// also makes a second Close return without a native call.
			lock (this)
			{
				if (_jniKey == 0)
					return;
				if (DatabaseManager._nonClient)
					ULNET_Con_Close(_jniKey);
				else
					ULNETC_Con_Close(_jniKey);
				_jniKey = 0;
			}
		}

		// The native key that a slot of this connection holds; closedCode when the slot is empty.
		internal int SlotKey(int slot, SQLCode closedCode, string owner)
		{
			// The owner names the type reported in the exception, such as a cursor class name;
			// check is always passed as true here.
			int key;
			if (DatabaseManager._nonClient)
				key = ULNET_Con_GetKey(_jniKey, slot, true);
			else
				key = ULNETC_Con_GetKey(_jniKey, slot, true);
			if (key == 0)
				throw new SQLException(closedCode, owner, null, null);
			return key;
		}

		internal void FreeSlot(int slot)
		{
			// Returns quietly once the connection is closed, so closing a table or statement after
			// its connection makes no native call.
			lock (this)
			{
				if (_jniKey == 0)
					return;
				if (DatabaseManager._nonClient)
					ULNET_Con_CloseAndFreeSlot(_jniKey, slot, true);
				else
					ULNETC_Con_CloseAndFreeSlot(_jniKey, slot, true);
			}
		}

		/// <summary>
		/// Raises an error code of a native call as an <see cref="SQLException"/> naming what the
		/// engine reported; success and warnings return.
		/// </summary>
		internal unsafe void RuntimeError(SQLCode code)
		{
			// Codes from SQLE_NOERROR upward return here. Cursor.Move relies on this and compares
			// the code itself to tell a warning from success.
			if (code >= SQLCode.SQLE_NOERROR)
				return;
			string[] parms = new string[2];
			// Up to two error parameters are read from the engine; on a closed connection none are
			// read and both stay null.
			for (int i = 0; i < parms.Length && _jniKey != 0; i++)
			{
				if (DatabaseManager._nonClient)
					parms[i] = ValueSupport.CharPtrToString(ULNET_Con_GetErrorParameter(_jniKey, i));
				else
					parms[i] = ValueSupport.CharPtrToString(ULNETC_Con_GetErrorParameter(_jniKey, i));
			}
			throw new SQLException(code, parms[0], parms[1], null);
		}

		/// <summary>
		/// Cdecl matches the native caller's convention, and a return of true asks the engine to
		/// stop.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate bool ProgressCallback(short state, int tableIndex, int tableCount, int tableTotal,
			int sentBytes, int sentInserts, int sentUpdates, int sentDeletes,
			int recvBytes, int recvInserts, int recvUpdates, int recvDeletes);

		[DllImport("ulnet9.dll")]
		internal static extern int ULNET_Con_GetKey(int connKey, int slot, bool check);
		[DllImport("ulnetclient9.dll")]
		internal static extern int ULNETC_Con_GetKey(int connKey, int slot, bool check);
		[DllImport("ulnet9.dll")]
		internal static extern unsafe int ULNET_Con_OpenTable(int connKey, int schemaSlot, char* index);
		[DllImport("ulnetclient9.dll")]
		internal static extern unsafe int ULNETC_Con_OpenTable(int connKey, int schemaSlot, char* index);
		[DllImport("ulnet9.dll")]
		internal static extern void ULNET_Con_CloseAndFreeSlot(int connKey, int slot, bool children);
		[DllImport("ulnetclient9.dll")]
		internal static extern void ULNETC_Con_CloseAndFreeSlot(int connKey, int slot, bool children);
		[DllImport("ulnet9.dll")]
		internal static extern SQLCode ULNET_Con_UpgradeSchemaFromFile(int connKey, int parmsKey);
		[DllImport("ulnetclient9.dll")]
		internal static extern SQLCode ULNETC_Con_UpgradeSchemaFromFile(int connKey, int parmsKey);
		[DllImport("ulnet9.dll")]
		private static extern SQLCode ULNET_Con_Close(int connKey);
		[DllImport("ulnetclient9.dll")]
		private static extern SQLCode ULNETC_Con_Close(int connKey);
		[DllImport("ulnet9.dll")]
		private static extern SQLCode ULNET_Con_Commit(int connKey);
		[DllImport("ulnetclient9.dll")]
		private static extern SQLCode ULNETC_Con_Commit(int connKey);
		[DllImport("ulnet9.dll")]
		private static extern SQLCode ULNET_Con_Rollback(int connKey);
		[DllImport("ulnetclient9.dll")]
		private static extern SQLCode ULNETC_Con_Rollback(int connKey);
		[DllImport("ulnet9.dll")]
		private static extern SQLCode ULNET_Con_GetSQLCode(int connKey);
		[DllImport("ulnetclient9.dll")]
		private static extern SQLCode ULNETC_Con_GetSQLCode(int connKey);
		[DllImport("ulnet9.dll")]
		private static extern unsafe char* ULNET_Con_GetErrorParameter(int connKey, int index);
		[DllImport("ulnetclient9.dll")]
		private static extern unsafe char* ULNETC_Con_GetErrorParameter(int connKey, int index);
		[DllImport("ulnet9.dll")]
		private static extern unsafe int ULNET_Con_PrepareStatement(int connKey, char* sql);
		[DllImport("ulnetclient9.dll")]
		private static extern unsafe int ULNETC_Con_PrepareStatement(int connKey, char* sql);
		[DllImport("ulnet9.dll")]
		private static extern unsafe SQLCode ULNET_Con_Synchronize(int connKey, char* userName, int publicationMask, int resultKey, ProgressCallback progress);
		[DllImport("ulnetclient9.dll")]
		private static extern unsafe SQLCode ULNETC_Con_Synchronize(int connKey, char* userName, int publicationMask, int resultKey, ProgressCallback progress);
	}
}
