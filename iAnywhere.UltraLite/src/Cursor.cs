/*
 * Base for table and result-set cursors: a subclass supplies the slot and the schema. Every call
 * turns the slot into a native key through the connection before calling the engine, so a closed
 * cursor or connection is caught on each call. Movement goes through Move, which tells landing on
 * a row apart from a warning. Value getters read one column of the current row, and every integer
 * and floating type is narrowed from a single 64-bit reader or a double reader. Errors pass
 * through Check, which adds the column and table name to lookup and conversion failures.
 */
namespace iAnywhere.UltraLite
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The rows of a <see cref="Table"/> or a <see cref="ResultSet"/>: moving between them and
	/// reading the current row's values. Column IDs count from 1.
	/// </summary>
	[CLSCompliant(false)]
	public abstract class Cursor
	{
		internal Connection _conn;
		internal int _jniSlot;
		// What a call raises when the cursor has no native object: not yet opened, or closed.
		internal SQLCode _closedCode = SQLCode.SQLE_CURSOR_NOT_OPEN;

		internal Cursor(Connection conn)
		{
			_conn = conn;
		}

		internal abstract CursorSchema BaseSchema { get; }

		// Called once the slot holds the native cursor.
		internal void doOpen()
		{
			// After opening, an empty slot means the cursor was closed, so the reported error
			// changes from not-open to object-closed.
			_closedCode = SQLCode.SQLE_ULTRALITE_OBJ_CLOSED;
		}

		public virtual void Close()
		{
			// The slot is freed in the connection first and then cleared, so later calls pass slot
			// zero to SlotKey.
			_conn.FreeSlot(_jniSlot);
			_jniSlot = 0;
		}

		/// <summary>
		/// Next, Previous, First and Last report whether a row is current; BeforeFirst and
		/// AfterLast ignore that result.
		/// </summary>
		public bool Next() { return Move(MOVE_NEXT); }
		public bool Previous() { return Move(MOVE_PREVIOUS); }
		public bool First() { return Move(MOVE_FIRST); }
		public bool Last() { return Move(MOVE_LAST); }
		public void BeforeFirst() { Move(MOVE_BEFORE_FIRST); }
		public void AfterLast() { Move(MOVE_AFTER_LAST); }

		public bool IsNull(short columnID)
		{
			int value;
			unsafe
			{
				if (DatabaseManager._nonClient)
					Check(ULNET_Cursor_IsNull(getNativeKey(), columnID, &value), columnID);
				else
					Check(ULNETC_Cursor_IsNull(getNativeKey(), columnID, &value), columnID);
			}
			return value != 0;
		}

		public long GetLong(short columnID)
		{
			long value;
			unsafe
			{
				if (DatabaseManager._nonClient)
					Check(ULNET_Cursor_GetLong(getNativeKey(), columnID, &value), columnID);
				else
					Check(ULNETC_Cursor_GetLong(getNativeKey(), columnID, &value), columnID);
			}
			return value;
		}

		/// <summary>
		/// Each narrower getter reads the column through GetLong and casts the value. GetBoolean
		/// treats any nonzero value as true.
		/// </summary>
		public ulong GetULong(short columnID) { return (ulong)GetLong(columnID); }
		public int GetInt(short columnID) { return (int)GetLong(columnID); }
		public uint GetUInt(short columnID) { return (uint)GetLong(columnID); }
		public short GetShort(short columnID) { return (short)GetLong(columnID); }
		public ushort GetUShort(short columnID) { return (ushort)GetLong(columnID); }
		public bool GetBoolean(short columnID) { return GetLong(columnID) != 0; }

		public double GetDouble(short columnID)
		{
			double value;
			unsafe
			{
				if (DatabaseManager._nonClient)
					Check(ULNET_Cursor_GetDouble(getNativeKey(), columnID, &value), columnID);
				else
					Check(ULNETC_Cursor_GetDouble(getNativeKey(), columnID, &value), columnID);
			}
			return value;
		}

		public float GetFloat(short columnID) { return (float)GetDouble(columnID); }

		public unsafe string GetString(short columnID)
		{
			SQLCode code;
			char* value;
			if (DatabaseManager._nonClient)
				value = ULNET_Cursor_GetString(getNativeKey(), columnID, &code);
			else
				value = ULNETC_Cursor_GetString(getNativeKey(), columnID, &code);
			// The native string is copied into a managed string before Check, because Check may
			// make further native calls to collect error parameters.
			string result = ValueSupport.CharPtrToString(value);
			Check(code, columnID);
			return result;
		}

		public unsafe byte[] GetBytes(short columnID)
		{
			// The key is resolved once and used for both native calls.
			int key = getNativeKey();
			int length;
			// The first call passes a null buffer to learn the length; the second fills an array
			// of exactly that size.
			if (DatabaseManager._nonClient)
				Check(ULNET_Cursor_GetBytes(key, columnID, null, &length), columnID);
			else
				Check(ULNETC_Cursor_GetBytes(key, columnID, null, &length), columnID);
			byte[] value = new byte[length];
			fixed (byte* p = value)
			{
				if (DatabaseManager._nonClient)
					Check(ULNET_Cursor_GetBytes(key, columnID, p, &length), columnID);
				else
					Check(ULNETC_Cursor_GetBytes(key, columnID, p, &length), columnID);
			}
			return value;
		}

		// The native side gives milliseconds since 1970-01-01, the form Table.SetTimestamp sends.
		public DateTime GetTimestamp(short columnID)
		{
			// Adds the milliseconds from DateTime's year-one origin to the epoch named above, then
			// multiplies by 10000 ticks per millisecond. A native value of 0 therefore gives
			// midnight at that epoch.
			return new DateTime((TimestampMillis(columnID) + 62135596800000L) * 10000);
		}

		public TimeSpan GetTime(short columnID)
		{
			long millisPerDay = 86400000;
			// Keeps only the time of day and makes it non-negative. For -1000 ms, -1000 % 86400000
			// is -1000; adding 86400000 gives 86399000, and the final modulo leaves 86399000 ms,
			// one second before midnight.
			return TimeSpan.FromTicks((TimestampMillis(columnID) % millisPerDay + millisPerDay) % millisPerDay * 10000);
		}

		private long TimestampMillis(short columnID)
		{
			long value;
			unsafe
			{
				if (DatabaseManager._nonClient)
					Check(ULNET_Cursor_GetTimestamp(getNativeKey(), columnID, &value), columnID);
				else
					Check(ULNETC_Cursor_GetTimestamp(getNativeKey(), columnID, &value), columnID);
			}
			return value;
		}

		private const int MOVE_NEXT = 0, MOVE_PREVIOUS = 1, MOVE_FIRST = 2, MOVE_LAST = 3, MOVE_BEFORE_FIRST = 4, MOVE_AFTER_LAST = 5;

		// True when the cursor stands on a row.
		private bool Move(int how)
		{
			SQLCode code;
			if (DatabaseManager._nonClient)
				code = ULNET_Cursor_Move(getNativeKey(), how);
			else
				code = ULNETC_Cursor_Move(getNativeKey(), how);
			_conn.RuntimeError(code);
			// Only SQLE_NOERROR counts as standing on a row. A warning code passes RuntimeError
			// and returns false, while an error throws.
			return code == SQLCode.SQLE_NOERROR;
		}

		private void Check(SQLCode code, short columnID)
		{
			// A bad column ID or a failed conversion is reported with the column ID and the
			// schema's name. Every other code goes to the connection's RuntimeError.
			if (code == SQLCode.SQLE_COLUMN_NOT_FOUND || code == SQLCode.SQLE_CONVERSION_ERROR)
				throw new SQLException(code, columnID.ToString(), BaseSchema.Name, null);
			_conn.RuntimeError(code);
		}

		internal int getNativeKey()
		{
			// Uses the runtime type name, so the exception names the subclass rather than Cursor.
			return _conn.SlotKey(_jniSlot, _closedCode, GetType().Name);
		}

		[DllImport("ulnet9.dll")]
		private static extern SQLCode ULNET_Cursor_Move(int key, int how);
		[DllImport("ulnetclient9.dll")]
		private static extern SQLCode ULNETC_Cursor_Move(int key, int how);
		[DllImport("ulnet9.dll")]
		private static extern unsafe SQLCode ULNET_Cursor_IsNull(int key, short columnID, int* value);
		[DllImport("ulnetclient9.dll")]
		private static extern unsafe SQLCode ULNETC_Cursor_IsNull(int key, short columnID, int* value);
		[DllImport("ulnet9.dll")]
		private static extern unsafe SQLCode ULNET_Cursor_GetLong(int key, short columnID, long* value);
		[DllImport("ulnetclient9.dll")]
		private static extern unsafe SQLCode ULNETC_Cursor_GetLong(int key, short columnID, long* value);
		[DllImport("ulnet9.dll")]
		private static extern unsafe SQLCode ULNET_Cursor_GetDouble(int key, short columnID, double* value);
		[DllImport("ulnetclient9.dll")]
		private static extern unsafe SQLCode ULNETC_Cursor_GetDouble(int key, short columnID, double* value);
		[DllImport("ulnet9.dll")]
		private static extern unsafe SQLCode ULNET_Cursor_GetTimestamp(int key, short columnID, long* value);
		[DllImport("ulnetclient9.dll")]
		private static extern unsafe SQLCode ULNETC_Cursor_GetTimestamp(int key, short columnID, long* value);
		[DllImport("ulnet9.dll")]
		private static extern unsafe char* ULNET_Cursor_GetString(int key, short columnID, SQLCode* code);
		[DllImport("ulnetclient9.dll")]
		private static extern unsafe char* ULNETC_Cursor_GetString(int key, short columnID, SQLCode* code);
		[DllImport("ulnet9.dll")]
		private static extern unsafe SQLCode ULNET_Cursor_GetBytes(int key, short columnID, byte* buffer, int* length);
		[DllImport("ulnetclient9.dll")]
		private static extern unsafe SQLCode ULNETC_Cursor_GetBytes(int key, short columnID, byte* buffer, int* length);
	}
}
