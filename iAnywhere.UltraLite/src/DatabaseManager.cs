namespace iAnywhere.UltraLite
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Creates UltraLite databases and opens connections to them. The runtime chosen by
	/// <see cref="RuntimeType"/> decides, for every call of this library, whether the standalone
	/// runtime (ulnet9.dll) or the engine client (ulnetclient9.dll) serves it.
	/// </summary>
	public class DatabaseManager
	{
		internal static bool _nonClient = true;

		/// <summary>The runtime every call goes to; set it before any other object is made.</summary>
		public static RuntimeType RuntimeType
		{
			get { return _nonClient ? RuntimeType.STANDALONE_UL : RuntimeType.UL_ENGINE_CLIENT; }
			set { _nonClient = value == RuntimeType.STANDALONE_UL; }
		}

		/// <summary>
		/// Creates the database that the parameters name and applies the schema file that their
		/// <see cref="CreateParms.Schema"/> names.
		/// </summary>
		public void CreateDatabase(CreateParms parms)
		{
			if (parms == null)
				throw new SQLException(SQLCode.SQLE_INVALID_PARAMETER, null, null, null);
			SQLCode code;
			if (_nonClient)
				code = ULNET_DBM_CreateDatabase(parms._natKey);
			else
				code = ULNETC_DBM_CreateDatabase(parms._natKey);
			if (code < 0)
				throw new SQLException(code, parms.DatabaseOnDesktop, null, null);
		}

		/// <summary>Opens a connection to the database the parameters name.</summary>
		public unsafe Connection OpenConnection(ConnectionParms parms)
		{
			if (parms == null)
				throw new SQLException(SQLCode.SQLE_INVALID_PARAMETER, null, null, null);
			SQLCode code;
			int key;
			if (_nonClient)
				key = ULNET_DBM_OpenConnection(parms._natKey, &code);
			else
				key = ULNETC_DBM_OpenConnection(parms._natKey, &code);
			if (key == 0)
				throw new SQLException(code, parms.DatabaseOnDesktop, null, null);
			return new Connection(this, key, parms);
		}

		/// <summary>
		/// Calls the listener when the named message reaches the application's window class
		/// (a synchronization server asking for a synchronization); a null listener stops that.
		/// </summary>
		public void SetServerSyncListener(string messageName, string applicationClassName, ServerSyncListener listener)
		{
			Listen(messageName, applicationClassName, listener);
		}

		/// <summary>Calls the listener when a provider launches the application; null stops that.</summary>
		public void SetActiveSyncListener(string applicationClassName, ActiveSyncListener listener)
		{
			Listen(ServerSyncWorker._activeSyncMsgName, applicationClassName, listener);
		}

		// One worker (one window and its thread) serves every message of the process.
		private static ServerSyncWorker _serverSync;

		private static void Listen(string messageName, string className, object listener)
		{
			lock (typeof(DatabaseManager))
			{
				if (listener == null)
				{
					if (_serverSync != null)
						_serverSync = _serverSync.Remove(messageName);
				}
				else if (_serverSync == null)
					_serverSync = ServerSyncWorker.Create(messageName, className, listener);
				else if (!_serverSync.Add(messageName, listener))
					throw new SQLException(SQLCode.SQLE_INVALID_PARAMETER, messageName, null, null);
			}
		}

		[DllImport("ulnet9.dll")]
		private static extern SQLCode ULNET_DBM_CreateDatabase(int createKey);
		[DllImport("ulnetclient9.dll")]
		private static extern SQLCode ULNETC_DBM_CreateDatabase(int createKey);
		[DllImport("ulnet9.dll")]
		private static extern unsafe int ULNET_DBM_OpenConnection(int parmsKey, SQLCode* code);
		[DllImport("ulnetclient9.dll")]
		private static extern unsafe int ULNETC_DBM_OpenConnection(int parmsKey, SQLCode* code);
	}
}

// Named by the parameter components' using directives; it holds no types.
namespace iAnywhere.UltraLite.Rowset { }
