/*
 * Serves one table's uploaded deletes, inserts or updates as a forward-only data reader over a
 * native row set. The constructor allocates the row set for the chosen kind, Read frees the
 * current row and fetches the next one, and Close frees the whole set. Every native call takes the
 * MLUploadData's shared lock object. A value is read by its native client-side type code and then
 * converted to the .NET type of the matching column in the schema table, and the typed getters all
 * go through GetValue.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text;
using iAnywhere.MobiLink.Script;
using static iAnywhere.MobiLink.MLDownloadParameter;

namespace iAnywhere.MobiLink
{
	/// <summary>
	/// Reads one kind of a table's uploaded rows (deletes, inserts, or updates with their old and
	/// new values) from the server's row set, row by row. A value is read in the column's
	/// client-side type and handed out as the .NET type of its schema column.
	/// </summary>
	public class MLUploadedDataReader : UpdateDataReader
	{
		/// <summary>
		/// Any value other than deletes or inserts takes the update branch in the constructor.
		/// </summary>
		public enum DATA_READER_TYPE { READER_DELETES, READER_INSERTS, READER_UPDATES }

		/// <summary>
		/// Owns the native table data that every call passes in, and the lock object that every
		/// native call takes.
		/// </summary>
		private MLUploadData _upload_data;
		private int _table_index;
		/// <summary>
		/// Column i of this table describes native column i and supplies the field count, the names
		/// and the target .NET types.
		/// </summary>
		private DataTable _schema;
		private DATA_READER_TYPE _type;
		/// <summary>
		/// IntPtr.Zero means closed: the reader then returns false from Read and reports IsClosed.
		/// </summary>
		private IntPtr _row_set;
		/// <summary>
		/// Zero before the first Read, after the last row and after Close; CheckRow refuses value
		/// reads while it is zero.
		/// </summary>
		private IntPtr _cur_row;
		/// <summary>
		/// Chooses which side of an update row is read; deletes and inserts only ever read with
		/// this set to true.
		/// </summary>
		private bool _new_values = true;

		public MLUploadedDataReader(MLUploadData upload_data, int table_index, DataTable schema, DATA_READER_TYPE type)
		{
			_upload_data = upload_data;
			_table_index = table_index;
			_schema = schema;
			_type = type;
			IntPtr data = upload_data._native_table_data;
			// If the allocation leaves _row_set at zero, the reader behaves as closed from the
			// start.
			switch (type)
			{
				case DATA_READER_TYPE.READER_DELETES:
					MLTypeUtils.native_AllocDeleteRowSet(data, table_index, ref _row_set);
					break;
				case DATA_READER_TYPE.READER_INSERTS:
					MLTypeUtils.native_AllocInsertRowSet(data, table_index, ref _row_set);
					break;
				default:
					MLTypeUtils.native_AllocUpdateRowSet(data, table_index, ref _row_set);
					break;
			}
		}

		/// <summary>
		/// Makes the values read those of the row after the update (the default).
		/// </summary>
		public void SetNewRowValues()
		{
			_new_values = true;
		}

		/// <summary>
		/// Makes the values read those of the row before the update; only update rows have them.
		/// </summary>
		public void SetOldRowValues()
		{
			// Throws without changing the flag for any kind except updates.
			if (_type != DATA_READER_TYPE.READER_UPDATES)
				throw new InvalidOperationException("only update rows have old values");
			_new_values = false;
		}

		public bool Read()
		{
			lock (_upload_data._call_lock_obj)
			{
				if (_row_set == IntPtr.Zero)
					return false;
				// The previous row is freed before moving on, so the reader holds at most one
				// native row at a time.
				if (_cur_row != IntPtr.Zero)
					MLTypeUtils.native_FreeRow(_upload_data._native_table_data, _table_index, _row_set, _cur_row);
				MLTypeUtils.native_NextRow(_upload_data._native_table_data, _table_index, _row_set, ref _cur_row);
				// Returns false at the end of the rows, and after that any value read fails in
				// CheckRow.
				return _cur_row != IntPtr.Zero;
			}
		}

		public void Close()
		{
			lock (_upload_data._call_lock_obj)
			{
				// Makes repeated Close calls, and Dispose after Close, do nothing.
				if (_row_set == IntPtr.Zero)
					return;
				MLTypeUtils.native_FreeRowSet(_upload_data._native_table_data, _table_index, _row_set);
				_row_set = IntPtr.Zero;
				_cur_row = IntPtr.Zero;
			}
		}

		public void Dispose()
		{
			Close();
		}

		public bool IsClosed
		{
			get { return _row_set == IntPtr.Zero; }
		}

		public bool NextResult()
		{
			// There is exactly one result set, at depth 0, and RecordsAffected reports -1 because
			// the reader runs no command.
			return false;
		}

		public int Depth
		{
			get { return 0; }
		}

		public int RecordsAffected
		{
			get { return -1; }
		}

		public int FieldCount
		{
			get { return _schema.Columns.Count; }
		}

		public DataTable GetSchemaTable()
		{
			DataTable table = new DataTable("SchemaTable");
			table.Columns.Add("ColumnName", typeof(string));
			table.Columns.Add("ColumnOrdinal", typeof(int));
			table.Columns.Add("DataType", typeof(Type));
			table.Columns.Add("AllowDBNull", typeof(bool));
			table.Columns.Add("IsKey", typeof(bool));
			foreach (DataColumn col in _schema.Columns)
				table.Rows.Add(col.ColumnName, col.Ordinal, col.DataType, col.AllowDBNull, Array.IndexOf(_schema.PrimaryKey, col) >= 0);
			return table;
		}

		public string GetName(int i)
		{
			return _schema.Columns[i].ColumnName;
		}

		public int GetOrdinal(string name)
		{
			int i = _schema.Columns.IndexOf(name);
			// A name that is not found throws IndexOutOfRangeException instead of returning -1.
			if (i < 0)
				throw new IndexOutOfRangeException(name);
			return i;
		}

		public Type GetFieldType(int i)
		{
			return _schema.Columns[i].DataType;
		}

		public string GetDataTypeName(int i)
		{
			return GetFieldType(i).Name;
		}

		public bool IsDBNull(int i)
		{
			lock (_upload_data._call_lock_obj)
			{
				// Throws before any native call when there is no current row.
				CheckRow();
				bool is_null = false;
				MLTypeUtils.native_GetColIsNull(_table_index, _upload_data._native_table_data, i, _cur_row, _new_values, ref is_null);
				return is_null;
			}
		}

		public object this[int i]
		{
			get { return GetValue(i); }
		}

		public object this[string name]
		{
			get { return GetValue(GetOrdinal(name)); }
		}

		public int GetValues(object[] values)
		{
			// Fills only as many entries as both the array and the row allow; a 2-element array
			// with 5 fields receives values 0 and 1 and the method returns 2.
			int n = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < n; i++)
				values[i] = GetValue(i);
			return n;
		}

		/// <summary>
		/// The column's value, DBNull.Value when it is null.
		/// </summary>
		public object GetValue(int i)
		{
			// The null test and the native read each take the lock separately, and a null value
			// never reaches ReadNative.
			if (IsDBNull(i))
				return DBNull.Value;
			object val;
			lock (_upload_data._call_lock_obj)
			{
				val = ReadNative(i);
			}
			Type type = _schema.Columns[i].DataType;
			// Converts only when the raw value is not already of the column's type and both sides
			// are IConvertible; a short read for an int column becomes an int, while a Guid or
			// byte[] is returned as it is.
			if (type != null && !type.IsInstanceOfType(val) && val is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
				val = Convert.ChangeType(val, type, CultureInfo.InvariantCulture);
			return val;
		}

		private object ReadNative(int i)
		{
			IntPtr data = _upload_data._native_table_data;
			int cs_type = 0;
			// The client-side type code, compared with the constants that the static using brings
			// in, decides which native getter reads the value.
			MLTypeUtils.native_GetColCSType(_table_index, data, i, ref cs_type);
			int year = 0, month = 0, day = 0, hours = 0, minutes = 0, seconds = 0, fraction = 0;
			switch (cs_type)
			{
				case DA_DOUBLE:
					double d = 0;
					MLTypeUtils.native_GetColCSDouble(_table_index, data, i, _cur_row, _new_values, ref d);
					return d;
				case DA_REAL:
					float f = 0;
					MLTypeUtils.native_GetColCSReal(_table_index, data, i, _cur_row, _new_values, ref f);
					return f;
				case DA_SBIGINT:
					long l = 0;
					MLTypeUtils.native_GetColCSBigint(_table_index, data, i, _cur_row, _new_values, ref l);
					return l;
				case DA_UBIGINT:
					ulong ul = 0;
					MLTypeUtils.native_GetColCSUbigint(_table_index, data, i, _cur_row, _new_values, ref ul);
					return ul;
				case DA_INT:
					int n = 0;
					MLTypeUtils.native_GetColCSInteger(_table_index, data, i, _cur_row, _new_values, ref n);
					return n;
				case DA_UINT:
					uint un = 0;
					MLTypeUtils.native_GetColCSUinteger(_table_index, data, i, _cur_row, _new_values, ref un);
					return un;
				case DA_SHORT:
					short s = 0;
					MLTypeUtils.native_GetColCSSmallint(_table_index, data, i, _cur_row, _new_values, ref s);
					return s;
				case DA_USHORT:
					ushort us = 0;
					MLTypeUtils.native_GetColCSUsmallint(_table_index, data, i, _cur_row, _new_values, ref us);
					return us;
				case DA_BINARY:
				case DA_UUID_BINARY:
					int len = 0;
					// The length is read first, and a byte array of exactly that size is then
					// filled.
					MLTypeUtils.native_GetColCSBinaryLen(_table_index, data, i, _cur_row, _new_values, ref len);
					byte[] bytes = new byte[len];
					MLTypeUtils.native_GetColCSBinaryValue(_table_index, data, i, _cur_row, _new_values, bytes);
					// A binary UUID comes in a Guid's byte order, as the download parameters send it.
					return cs_type == DA_BINARY ? (object)bytes : new Guid(bytes);
				case DA_CHAR:
				case DA_UUID:
				case DA_TIMESTAMP_WITH_ZONE_CHAR:
					int char_len = 0;
					MLTypeUtils.native_GetColCSCharLen(_table_index, data, i, _cur_row, _new_values, ref char_len);
					// The capacity is one more than the reported length, which leaves room for a
					// terminator.
					StringBuilder chars = new StringBuilder(char_len + 1);
					MLTypeUtils.native_GetColCSCharValue(_table_index, data, i, _cur_row, _new_values, chars);
					if (cs_type == DA_UUID)
						return new Guid(chars.ToString());
					if (cs_type == DA_TIMESTAMP_WITH_ZONE_CHAR)
						return DateTimeWithTimeZone.Parse(chars.ToString());
					return chars.ToString();
				case DA_WCHAR:
				case DA_BIT:
					int wchar_len = 0;
					MLTypeUtils.native_GetColCSWCharLen(_table_index, data, i, _cur_row, _new_values, ref wchar_len);
					StringBuilder wchars = new StringBuilder(wchar_len + 1);
					MLTypeUtils.native_GetColCSWCharValue(_table_index, data, i, _cur_row, _new_values, wchars);
					// A bit arrives as wide text and becomes a bool only for bool columns, where
					// "1" is true and any other text is false; for any other column the text is
					// returned.
					if (cs_type == DA_BIT && _schema.Columns[i].DataType == typeof(bool))
						return wchars.ToString() == "1";
					return wchars.ToString();
				case DA_DATE_STRUCT:
					MLTypeUtils.native_GetColCSDateStruct(_table_index, data, i, _cur_row, _new_values, ref year, ref month, ref day);
					return new DateTime(year, month, day);
				case DA_TIME_STRUCT:
					MLTypeUtils.native_GetColCSTimeStruct(_table_index, data, i, _cur_row, _new_values, ref hours, ref minutes, ref seconds);
					// A time has no date, so it is placed on DateTime.MinValue, the first day of
					// year 1.
					return DateTime.MinValue.Add(new TimeSpan(hours, minutes, seconds));
				case DA_TIMESTAMP_STRUCT:
					MLTypeUtils.native_GetColCSTimestampStruct(_table_index, data, i, _cur_row, _new_values, ref year, ref month, ref day, ref hours, ref minutes, ref seconds, ref fraction);
					// DateTime takes fraction as its milliseconds argument, which must lie between
					// 0 and 999 or the constructor throws.
					return new DateTime(year, month, day, hours, minutes, seconds, fraction);
				case DA_TIMESTAMP_STRUCT_WITH_ZONE:
					int tz_hour = 0, tz_minute = 0;
					MLTypeUtils.native_GetColCSTimestampStructWithZone(_table_index, data, i, _cur_row, _new_values, ref year, ref month, ref day, ref hours, ref minutes, ref seconds, ref fraction, ref tz_hour, ref tz_minute);
					return new DateTimeWithTimeZone(year, month, day, hours, minutes, seconds, fraction, tz_hour, tz_minute);
				default:
					// A type code that no case handles throws instead of returning a value.
					throw new SystemException("Invalid cs data type");
			}
		}

		private void CheckRow()
		{
			if (_cur_row == IntPtr.Zero)
				throw new InvalidOperationException("no current row");
		}

		public bool GetBoolean(int i) { return Convert.ToBoolean(GetValue(i)); }
		public byte GetByte(int i) { return Convert.ToByte(GetValue(i)); }
		public char GetChar(int i) { return Convert.ToChar(GetValue(i)); }
		public DateTime GetDateTime(int i) { return Convert.ToDateTime(GetValue(i)); }
		public decimal GetDecimal(int i) { return Convert.ToDecimal(GetValue(i)); }
		public double GetDouble(int i) { return Convert.ToDouble(GetValue(i)); }
		public float GetFloat(int i) { return Convert.ToSingle(GetValue(i)); }
		/// <summary>
		/// A direct cast, so it works only when GetValue returns a Guid; a null value, which comes
		/// back as DBNull, throws InvalidCastException.
		/// </summary>
		public Guid GetGuid(int i) { return (Guid)GetValue(i); }
		public short GetInt16(int i) { return Convert.ToInt16(GetValue(i)); }
		public int GetInt32(int i) { return Convert.ToInt32(GetValue(i)); }
		public long GetInt64(int i) { return Convert.ToInt64(GetValue(i)); }
		public string GetString(int i) { return Convert.ToString(GetValue(i), CultureInfo.InvariantCulture); }
		public IDataReader GetData(int i) { throw new NotSupportedException(); }

		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
		{
			byte[] bytes = (byte[])GetValue(i);
			if (buffer == null)
				return bytes.Length;
			// With 10 bytes, fieldOffset 8 and length 5, the count is min(5, 2) = 2; an offset
			// past the end gives 0 through Math.Max.
			long count = Math.Max(0, Math.Min(length, bytes.Length - fieldOffset));
			Array.Copy(bytes, fieldOffset, buffer, bufferoffset, count);
			return count;
		}

		public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
		{
			string chars = GetString(i);
			// A null buffer returns the whole length; otherwise characters are copied with the
			// same clamping as GetBytes, from the invariant-culture text.
			if (buffer == null)
				return chars.Length;
			long count = Math.Max(0, Math.Min(length, chars.Length - fieldoffset));
			chars.CopyTo((int)fieldoffset, buffer, bufferoffset, (int)count);
			return count;
		}
	}
}
