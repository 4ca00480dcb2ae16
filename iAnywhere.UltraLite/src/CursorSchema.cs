/*
 * Base for table and result-set schemas. Open binds a connection and slot after construction, and
 * each member resolves that slot to a native key on every call, so a closed schema raises
 * object-closed. Column names, IDs and SQL types are read from the engine, and failures are raised
 * as SQLException carrying the column and, where known, the schema name.
 */
namespace iAnywhere.UltraLite
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The columns of a cursor: a table's (<see cref="TableSchema"/>) or a query's
	/// (<see cref="ResultSetSchema"/>). Column IDs count from 1.
	/// </summary>
	public abstract class CursorSchema
	{
		internal Connection _conn;
		internal int _jniSlot;

		internal CursorSchema()
		{
		}

		public abstract string Name { get; }

		/// <summary>
		/// Must run before any other member; until it does, _conn is null and SchemaKey throws
		/// NullReferenceException.
		/// </summary>
		internal void Open(Connection conn, int slot)
		{
			_conn = conn;
			_jniSlot = slot;
		}

		public short ColumnCount
		{
			get
			{
				int key = SchemaKey();
				if (DatabaseManager._nonClient)
					return ULNET_CS_ColumnCount(key);
				else
					return ULNETC_CS_ColumnCount(key);
			}
		}

		public unsafe string GetColumnName(short columnID)
		{
			int key = SchemaKey();
			SQLCode code;
			char* name;
			if (DatabaseManager._nonClient)
				name = ULNET_CS_GetColumnName(key, columnID, &code);
			else
				name = ULNETC_CS_GetColumnName(key, columnID, &code);
			// A negative code is an error, reported with the column ID as text.
			if (code < 0)
				throw new SQLException(code, columnID.ToString(), null, null);
			return ValueSupport.CharPtrToString(name);
		}

		public unsafe short GetColumnID(string name)
		{
			// The key is resolved before the null check, so a closed schema is reported ahead of a
			// null name.
			int key = SchemaKey();
			if (name == null)
				throw new SQLException(SQLCode.SQLE_INVALID_SQL_IDENTIFIER, null, null, null);
			int id;
			fixed (char* n = ValueSupport.ToNullArray(name))
			{
				if (DatabaseManager._nonClient)
					id = ULNET_CS_GetColumnID(key, n);
				else
					id = ULNETC_CS_GetColumnID(key, n);
			}
			// An ID of zero or less is the native error code, raised with the column name and this
			// schema's Name.
			if (id <= 0)
				throw new SQLException((SQLCode)id, name, Name, null);
			return (short)id;
		}

		public unsafe SQLType GetColumnSQLType(string name)
		{
			// The name is looked up first, so an unknown column fails in GetColumnID before any
			// type is read.
			short columnID = GetColumnID(name);
			SQLCode code;
			SQLType type;
			if (DatabaseManager._nonClient)
				type = ULNET_CS_GetColumnType(SchemaKey(), columnID, &code);
			else
				type = ULNETC_CS_GetColumnType(SchemaKey(), columnID, &code);
			if (code < 0)
				throw new SQLException(code, name, null, null);
			return type;
		}

		private int SchemaKey()
		{
			return _conn.SlotKey(_jniSlot, SQLCode.SQLE_ULTRALITE_OBJ_CLOSED, GetType().Name);
		}

		[DllImport("ulnet9.dll")]
		private static extern short ULNET_CS_ColumnCount(int key);
		[DllImport("ulnetclient9.dll")]
		private static extern short ULNETC_CS_ColumnCount(int key);
		[DllImport("ulnet9.dll")]
		private static extern unsafe char* ULNET_CS_GetColumnName(int key, short columnID, SQLCode* code);
		[DllImport("ulnetclient9.dll")]
		private static extern unsafe char* ULNETC_CS_GetColumnName(int key, short columnID, SQLCode* code);
		[DllImport("ulnet9.dll")]
		private static extern unsafe int ULNET_CS_GetColumnID(int key, char* name);
		[DllImport("ulnetclient9.dll")]
		private static extern unsafe int ULNETC_CS_GetColumnID(int key, char* name);
		[DllImport("ulnet9.dll")]
		private static extern unsafe SQLType ULNET_CS_GetColumnType(int key, short columnID, SQLCode* code);
		[DllImport("ulnetclient9.dll")]
		private static extern unsafe SQLType ULNETC_CS_GetColumnType(int key, short columnID, SQLCode* code);
	}
}
