/*
 * Holds a slot of its connection for one prepared statement and resolves it to a native key before
 * each execution. A query yields a result set whose own slot and schema slot are both fetched
 * under the connection's lock. Any other statement returns the engine's row count and commits
 * through the connection when AutoCommit is on.
 */
namespace iAnywhere.UltraLite
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// An SQL statement prepared on a connection (<see cref="Connection.PrepareStatement"/>):
	/// a query gives a <see cref="ResultSet"/>, any other statement the count of rows it
	/// changed, committed at once while the connection's AutoCommit is on.
	/// </summary>
	[CLSCompliant(false)]
	public class PreparedStatement
	{
		private Connection _conn;
		private int _jniSlot;

		internal PreparedStatement(Connection conn, int slot)
		{
			_conn = conn;
			_jniSlot = slot;
		}

		public ResultSet ExecuteQuery()
		{
			int key = NativeKey();
			int rsSlot, schemaSlot;
			// Locks the connection so Close or FreeSlot cannot run between executing the query and
			// fetching its schema.
			lock (_conn)
			{
				if (DatabaseManager._nonClient)
					rsSlot = ULNET_PS_ExecuteQuery(key, _conn._jniKey);
				else
					rsSlot = ULNETC_PS_ExecuteQuery(key, _conn._jniKey);
				// A non-positive slot is an error code, raised before any schema is fetched.
				if (rsSlot <= 0)
					_conn.RuntimeError((SQLCode)rsSlot);
				if (DatabaseManager._nonClient)
					schemaSlot = ULNET_PS_GetSchema(key, _conn._jniKey);
				else
					schemaSlot = ULNETC_PS_GetSchema(key, _conn._jniKey);
			}
			ResultSetSchema schema = new ResultSetSchema();
			schema.Open(_conn, schemaSlot);
			// The result set keeps a reference to this statement along with its own slot and
			// schema.
			return new ResultSet(_conn, rsSlot, schema, this);
		}

		public unsafe int ExecuteStatement()
		{
			int key = NativeKey();
			int rows;
			SQLCode code;
			if (DatabaseManager._nonClient)
				code = ULNET_PS_ExecuteStatement(key, &rows);
			else
				code = ULNETC_PS_ExecuteStatement(key, &rows);
			// Raises before the commit, so a failing statement is never committed here.
			_conn.RuntimeError(code);
			if (_conn.AutoCommit)
				_conn.Commit();
			return rows;
		}

		public void Close()
		{
			_conn.FreeSlot(_jniSlot);
			_jniSlot = 0;
		}

		private int NativeKey()
		{
			return _conn.SlotKey(_jniSlot, SQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "PreparedStatement");
		}

		[DllImport("ulnet9.dll")]
		private static extern int ULNET_PS_ExecuteQuery(int key, int connKey);
		[DllImport("ulnetclient9.dll")]
		private static extern int ULNETC_PS_ExecuteQuery(int key, int connKey);
		[DllImport("ulnet9.dll")]
		private static extern int ULNET_PS_GetSchema(int key, int connKey);
		[DllImport("ulnetclient9.dll")]
		private static extern int ULNETC_PS_GetSchema(int key, int connKey);
		[DllImport("ulnet9.dll")]
		private static extern unsafe SQLCode ULNET_PS_ExecuteStatement(int key, int* rows);
		[DllImport("ulnetclient9.dll")]
		private static extern unsafe SQLCode ULNETC_PS_ExecuteStatement(int key, int* rows);
	}
}
