/*
 * Maps column domain codes (RP_TYPE) to .NET Type objects and to ADO.NET DbType values, and
 * declares the P/Invoke entry points into mldnet16.dll for column values, column and table
 * metadata, pending rows and row sets. The static constructor resolves every Type once into public
 * static fields, and TypeForRPTYPE only hands those shared objects back. Most native calls take a
 * table index and an IntPtr to native table data. Value getters also take a native row pointer and
 * a new_col_ver flag and return through ref parameters, while setters take no row pointer and
 * return a bool. Variable-size values are read in two calls: a length call, then a value call that
 * fills a caller-supplied buffer.
 */
using System;
using System.Text;
using System.Data;

namespace iAnywhere.MobiLink {
	/// <summary>
	/// Holds only static members, so it is used without creating an instance.
	/// </summary>
	public class MLTypeUtils {

		/// <summary>
		/// The values run from 0 to 38 in steps of one, with PAST_LAST_DOMAIN one past the last.
		/// native_GetColRPType writes this enum straight from native code through a ref parameter,
		/// so these numbers must stay equal to the ones the native library writes. Renumbering or
		/// inserting a member would silently map columns to the wrong type.
		/// </summary>
		public enum RP_TYPE {
			DOMAIN_ANY = 0,
			DOMAIN_S_SHORT = 1,
			DOMAIN_S_LONG = 2,
			DOMAIN_NUMERIC = 3,
			DOMAIN_REAL = 4,
			DOMAIN_DOUBLE = 5,
			DOMAIN_DATE = 6,
			DOMAIN_STRING = 7,
			DOMAIN_FIXCHAR = 8,
			DOMAIN_VARCHAR = 9,
			DOMAIN_LONGVARCHAR = 10,
			DOMAIN_BINARY = 11,
			DOMAIN_LONGBINARY = 12,
			DOMAIN_TIMESTAMP = 13,
			DOMAIN_TIME = 14,
			DOMAIN_BASE100 = 15,
			DOMAIN_ST_GEOMETRY = 16,
			DOMAIN_TIMESTAMP_STRUCT = 17,
			DOMAIN_VARIABLE = 18,
			DOMAIN_TINY = 19,
			DOMAIN_S_BIG = 20,
			DOMAIN_LONG = 21,
			DOMAIN_SHORT = 22,
			DOMAIN_BIG = 23,
			DOMAIN_BIT = 24,
			DOMAIN_JAVA = 25,
			DOMAIN_TIMESTAMP_ZONE = 26,
			DOMAIN_DECIMAL = 27,
			DOMAIN_VARBINARY = 28,
			DOMAIN_UUID = 29,
			DOMAIN_VARBITSTRING = 30,
			DOMAIN_LONGBITSTRING = 31,
			DOMAIN_XML = 32,
			DOMAIN_NSTRING = 33,
			DOMAIN_NFIXCHAR = 34,
			DOMAIN_NVARCHAR = 35,
			DOMAIN_LONGNVARCHAR = 36,
			DOMAIN_RECORD_ID = 37,
			DOMAIN_BOOKMARK = 38,
			/// <summary>
			/// Neither switch below lists this member, so it falls to their default branches:
			/// TypeForRPTYPE returns null and DbTypeForRPTYPE throws.
			/// </summary>
			PAST_LAST_DOMAIN = 39,
		};

		/// <summary>
		/// These fields are public and not readonly, so any code can reassign them, and that
		/// changes what TypeForRPTYPE returns for every caller. The static constructor is the only
		/// code shown that sets them.
		/// </summary>
		public static Type _uint16_type;
		public static Type _uint32_type;
		public static Type _uint64_type;
		public static Type _int16_type;
		public static Type _int32_type;
		public static Type _int64_type;
		public static Type _decimal_type;
		public static Type _float_type;
		public static Type _double_type;
		public static Type _datetime_type;
		public static Type _string_type;
		public static Type _byte_array_type;
		public static Type _s_byte_type;
		public static Type _bool_type;
		public static Type _guid_type;
		/// <summary>
		/// Stays null if the static constructor finds no loaded assembly with the matching name.
		/// </summary>
		public static Type _datetime_zone_type;
		
		/// <summary>
		/// Runs once, before the first use of the class. Type.GetType with throwOnError true throws
		/// instead of returning null, and an exception here surfaces as a
		/// TypeInitializationException on every later use of the class.
		/// </summary>
		static MLTypeUtils()
		{
			_uint16_type = Type.GetType("System.UInt16", true);
			_uint32_type = Type.GetType("System.UInt32", true);
			_uint64_type = Type.GetType("System.UInt64", true);
			_int16_type = Type.GetType("System.Int16", true);
			_int32_type = Type.GetType("System.Int32", true);
			_int64_type = Type.GetType("System.Int64", true);
			_decimal_type = Type.GetType("System.Decimal", true);
			_float_type = Type.GetType("System.Single", true);
			_double_type = Type.GetType("System.Double", true);
			_datetime_type = Type.GetType("System.DateTime", true);
			_string_type = Type.GetType("System.String", true);
			_byte_array_type = Type.GetType("System.Byte[]", true);
			_s_byte_type = Type.GetType("System.SByte", true);
			_bool_type = Type.GetType("System.Boolean", true);
			_guid_type = Type.GetType("System.Guid", true);
			// FindType only sees assemblies already loaded when this constructor runs. Because the
			// constructor never runs again, loading that assembly later still leaves the field
			// null, and DOMAIN_TIMESTAMP_ZONE then maps to null.
			_datetime_zone_type = FindType("iAnywhere.MobiLink.Script", "iAnywhere.MobiLink.Script.DateTimeWithTimeZone");
		}

		/// <summary>
		/// Walks the assemblies loaded in the current AppDomain in the order they are returned and
		/// resolves className in the first one whose full name begins with str followed by a comma.
		/// Returns null when no assembly matches.
		/// </summary>
		private static System.Type FindType(string str, string className)
        {
			foreach (System.Reflection.Assembly a in System.AppDomain.CurrentDomain.GetAssemblies())
			{
				// The appended comma makes this match the whole simple name in a full name such as
				// "iAnywhere.MobiLink.Script, Version=…, Culture=…". A longer name that only
				// shares the prefix, such as one ending in "ScriptX", is not matched.
				if (a.FullName.StartsWith(str + ","))
				{
					// throwOnError is true, so if the first matching assembly lacks the class this
					// throws instead of trying the remaining assemblies.
					return a.GetType(className, true);
				}
			}
			return null;
		}

		// Returns null if the rp_type has no matching .NET type
		public static System.Type TypeForRPTYPE(RP_TYPE rp_type)
		{
			// Several domains share one returned Type object. For example, DOMAIN_NVARCHAR (35)
			// and DOMAIN_XML (32) both return _string_type. DbTypeForRPTYPE maps
			// DOMAIN_ST_GEOMETRY and DOMAIN_TIMESTAMP_ZONE to DbType.Object, whereas this method
			// returns byte[] and the zone type for them.
			switch (rp_type)
			{
				// These domains get no .NET type, so callers must handle a null return.
				case RP_TYPE.DOMAIN_ANY:
				case RP_TYPE.DOMAIN_BASE100:
				case RP_TYPE.DOMAIN_VARIABLE:
					return null;
				case RP_TYPE.DOMAIN_S_SHORT: // 5 <- 2 bytes
					return _int16_type;
				case RP_TYPE.DOMAIN_S_LONG: // 10 <- 4 bytes
					return _int32_type;
				// Both domains become decimal whatever their precision or scale.
				case RP_TYPE.DOMAIN_NUMERIC: // 8 -> depends on precision/scale
				case RP_TYPE.DOMAIN_DECIMAL: // 8 -> depends on precision/scale
					return _decimal_type;
				case RP_TYPE.DOMAIN_REAL: // 7 <- 4 bytes
					return _float_type;
				case RP_TYPE.DOMAIN_DOUBLE: // 8 <- 8 bytes
					return _double_type;
				// All four date and time domains collapse to DateTime here, while DbTypeForRPTYPE
				// keeps Date, Time and DateTime apart.
				case RP_TYPE.DOMAIN_DATE:
				case RP_TYPE.DOMAIN_TIMESTAMP:
				case RP_TYPE.DOMAIN_TIME:
				case RP_TYPE.DOMAIN_TIMESTAMP_STRUCT: // 7 bytes or string <- a structure of 7 values
					return _datetime_type;
				// Bit-string and XML domains are also carried as string.
				case RP_TYPE.DOMAIN_STRING:
				case RP_TYPE.DOMAIN_FIXCHAR:
				case RP_TYPE.DOMAIN_VARCHAR:
				case RP_TYPE.DOMAIN_LONGVARCHAR:
				case RP_TYPE.DOMAIN_VARBITSTRING:
				case RP_TYPE.DOMAIN_LONGBITSTRING:
				case RP_TYPE.DOMAIN_XML:
				case RP_TYPE.DOMAIN_NSTRING:
				case RP_TYPE.DOMAIN_NFIXCHAR:
				case RP_TYPE.DOMAIN_NVARCHAR:
				case RP_TYPE.DOMAIN_LONGNVARCHAR:
					return _string_type;
				// DOMAIN_ST_GEOMETRY and DOMAIN_JAVA are carried as raw byte arrays alongside the
				// binary domains.
				case RP_TYPE.DOMAIN_BINARY: // 2 -> max data store limit bytes
				case RP_TYPE.DOMAIN_LONGBINARY: // 2 -> max data store limit bytes
				case RP_TYPE.DOMAIN_ST_GEOMETRY: // 1 <- 2 bytes: length, char array (binary format specified by OpenGIS Simple Features Specification for SQL, Revision 1.1, Section 2.5)
				case RP_TYPE.DOMAIN_JAVA: // 1 <- 2 bytes: length, char array (UTF-8 encoded Java serialized object)
				case RP_TYPE.DOMAIN_VARBINARY:
					return _byte_array_type;
				// Returns the signed SByte type, whereas DbTypeForRPTYPE returns DbType.Byte for
				// the same domain.
				case RP_TYPE.DOMAIN_TINY: // 18 <- 1 bytes
					return _s_byte_type;
				case RP_TYPE.DOMAIN_S_BIG: // 11 <- 8 bytes
					return _int64_type;
				// DOMAIN_LONG, DOMAIN_SHORT and DOMAIN_BIG map to unsigned types, while their S_
				// counterparts above map to the signed Int32, Int16 and Int64.
				case RP_TYPE.DOMAIN_LONG: // 14 <- 4 bytes
					return _uint32_type;
				case RP_TYPE.DOMAIN_SHORT: // 17 <- 2 bytes
					return _uint16_type;
				case RP_TYPE.DOMAIN_BIG: // 20 <- 8 bytes
					return _uint64_type;
				case RP_TYPE.DOMAIN_BIT: // 1 byte
					return _bool_type;
				case RP_TYPE.DOMAIN_UUID: // 9 -> 16 bytes
					return _guid_type;
				// Returns null when the zone type was not found at class initialisation.
				case RP_TYPE.DOMAIN_TIMESTAMP_ZONE:
					return _datetime_zone_type;
				// Reached by DOMAIN_RECORD_ID, DOMAIN_BOOKMARK, PAST_LAST_DOMAIN and any integer
				// cast to RP_TYPE that has no named member.
				default:
					return null;
			}
		}

		// This function will throw a SystemException if the rp_type is unknown or DbType does not exists
		public static DbType DbTypeForRPTYPE(RP_TYPE rp_type)
		{
			// Only the default branch throws. Every domain from 0 to 36 has a case, so only
			// DOMAIN_RECORD_ID (37), DOMAIN_BOOKMARK (38), PAST_LAST_DOMAIN and unnamed values
			// throw.
			switch (rp_type)
			{
				// These domains yield DbType.Object instead of an exception. For three of them
				// TypeForRPTYPE returns null, so Object is the only type information a caller
				// gets.
				case RP_TYPE.DOMAIN_ANY:
				case RP_TYPE.DOMAIN_BASE100:
				case RP_TYPE.DOMAIN_ST_GEOMETRY:
				case RP_TYPE.DOMAIN_VARIABLE:
				case RP_TYPE.DOMAIN_TIMESTAMP_ZONE:
					return DbType.Object;
				case RP_TYPE.DOMAIN_S_SHORT: // 5 <- 2 bytes
					return DbType.Int16;
				case RP_TYPE.DOMAIN_S_LONG: // 10 <- 4 bytes
					return DbType.Int32;
				case RP_TYPE.DOMAIN_NUMERIC: // 8 -> depends on precision/scale
				case RP_TYPE.DOMAIN_DECIMAL: // 8 -> depends on precision/scale
					return DbType.Decimal;	
				case RP_TYPE.DOMAIN_REAL: // 7 <- 4 bytes
					return DbType.Single;
				case RP_TYPE.DOMAIN_DOUBLE: // 8 <- 8 bytes
					return DbType.Double;
				// Date and time domains get distinct DbType values, unlike the single DateTime
				// type in TypeForRPTYPE.
				case RP_TYPE.DOMAIN_DATE:
					return DbType.Date;
				case RP_TYPE.DOMAIN_TIME:
					return DbType.Time;
				case RP_TYPE.DOMAIN_TIMESTAMP:
				case RP_TYPE.DOMAIN_TIMESTAMP_STRUCT: // 7 bytes or string <- a structure of 7 values
					return DbType.DateTime;
				case RP_TYPE.DOMAIN_STRING:
				case RP_TYPE.DOMAIN_FIXCHAR:
				case RP_TYPE.DOMAIN_VARCHAR:
				case RP_TYPE.DOMAIN_LONGVARCHAR:
				case RP_TYPE.DOMAIN_VARBITSTRING:
				case RP_TYPE.DOMAIN_LONGBITSTRING:
				case RP_TYPE.DOMAIN_XML:
				case RP_TYPE.DOMAIN_NSTRING:
				case RP_TYPE.DOMAIN_NFIXCHAR:
				case RP_TYPE.DOMAIN_NVARCHAR:
				case RP_TYPE.DOMAIN_LONGNVARCHAR:
					return DbType.String;
				case RP_TYPE.DOMAIN_BINARY: // 2 -> max data store limit bytes
				case RP_TYPE.DOMAIN_LONGBINARY: // 2 -> max data store limit bytes
				case RP_TYPE.DOMAIN_JAVA: // 1 <- 2 bytes: length, char array (UTF-8 encoded Java serialized object)
				case RP_TYPE.DOMAIN_VARBINARY:
					return DbType.Binary;
				case RP_TYPE.DOMAIN_TINY: // 18 <- 1 bytes
					return DbType.Byte;
				case RP_TYPE.DOMAIN_S_BIG: // 11 <- 8 bytes
					return DbType.Int64;
				case RP_TYPE.DOMAIN_LONG: // 14 <- 4 bytes
					return DbType.UInt32;
				case RP_TYPE.DOMAIN_SHORT: // 17 <- 2 bytes
					return DbType.UInt16;
				case RP_TYPE.DOMAIN_BIG: // 20 <- 8 bytes
					return DbType.UInt64;
				case RP_TYPE.DOMAIN_BIT: // 1 byte
					return DbType.Boolean;
				case RP_TYPE.DOMAIN_UUID: // 9 -> 16 bytes
					return DbType.Guid;
				// Concatenating the enum uses its ToString. DOMAIN_BOOKMARK gives "unknown rp type
				// DOMAIN_BOOKMARK", while an unnamed value such as (RP_TYPE)99 gives "unknown rp
				// type 99".
				default:
					throw new System.SystemException("unknown rp type "+rp_type);
			}
		}
		
		// native API
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_SetColNull(int table_index, System.IntPtr native_table_data, int column_index);
		/// <summary>
		/// The null flag comes back through is_null rather than a return value. No CharSet or
		/// CallingConvention is set on any import here, so the P/Invoke defaults apply, and bool is
		/// marshaled as a 4-byte Win32 BOOL.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetColIsNull(int table_index, System.IntPtr native_table_data, int column_index, System.IntPtr native_row, bool new_col_ver, ref bool is_null);
									
		// API type conversions		
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern bool native_SetColCSDouble(int table_index, System.IntPtr native_table_data, int column_index, ref double value);
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetColCSDouble(int table_index, System.IntPtr native_table_data, int column_index, System.IntPtr native_row, bool new_col_ver, ref double value);
		
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern bool native_SetColCSBigint(int table_index, System.IntPtr native_table_data, int column_index, long value);
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetColCSBigint(int table_index, System.IntPtr native_table_data, int column_index, System.IntPtr native_row, bool new_col_ver, ref long value);

		/// <summary>
		/// The array is marshaled as a pointer to its first element, with size passed separately.
		/// The native side therefore reads size bytes regardless of the array's real length, and
		/// size must not exceed value.Length.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern bool native_SetColCSBinary(int table_index, System.IntPtr native_table_data, int column_index, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] value, int size);
		/// <summary>
		/// Gives the byte count the following value call needs.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetColCSBinaryLen(int table_index, System.IntPtr native_table_data, int column_index, System.IntPtr native_row, bool new_col_ver, ref int bin_len);
		/// <summary>
		/// No length is passed with bin_value, so the array must already be at least as long as the
		/// length reported by native_GetColCSBinaryLen for the same column and row.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetColCSBinaryValue(int table_index, System.IntPtr native_table_data, int column_index, System.IntPtr native_row, bool new_col_ver, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] bin_value);
		
		/// <summary>
		/// LPStr marshals the string as a narrow string in the system ANSI code page, so characters
		/// outside that code page do not survive. Use native_SetColCSWChar for wide text.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern bool native_SetColCSChar(int table_index, System.IntPtr native_table_data, int column_index, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]string value, int size);
		/// <summary>
		/// The reported length sizes the StringBuilder passed to native_GetColCSCharValue.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetColCSCharLen(int table_index, System.IntPtr native_table_data, int column_index, System.IntPtr native_row, bool new_col_ver, ref int str_len);
		/// <summary>
		/// For a StringBuilder the marshaler sizes its native buffer from the builder's capacity.
		/// Set that capacity from native_GetColCSCharLen before calling.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetColCSCharValue(int table_index, System.IntPtr native_table_data, int column_index, System.IntPtr native_row, bool new_col_ver, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]StringBuilder char_buff);
		
		/// <summary>
		/// The date is passed as three separate integers rather than as a DateTime, so callers
		/// split and rebuild DateTime values themselves.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern bool native_SetColCSDateStruct(int table_index, System.IntPtr native_table_data, int column_index, int year, int month, int day);
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetColCSDateStruct(int table_index, System.IntPtr native_table_data, int column_index, System.IntPtr native_row, bool new_col_ver, ref int year, ref int month, ref int day);
		
		/// <summary>
		/// Signed 32-bit counterpart of native_SetColCSUinteger below.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern bool native_SetColCSInteger(int table_index, System.IntPtr native_table_data, int column_index, int value);
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetColCSInteger(int table_index, System.IntPtr native_table_data, int column_index, System.IntPtr native_row, bool new_col_ver, ref int value);
		
		/// <summary>
		/// Like the double setter, this passes the float by reference.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern bool native_SetColCSReal(int table_index, System.IntPtr native_table_data, int column_index, ref float value);
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetColCSReal(int table_index, System.IntPtr native_table_data, int column_index, System.IntPtr native_row, bool new_col_ver, ref float value);
		
		/// <summary>
		/// Signed 16-bit counterpart of native_SetColCSUsmallint.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern bool native_SetColCSSmallint(int table_index, System.IntPtr native_table_data, int column_index, short value);
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetColCSSmallint(int table_index, System.IntPtr native_table_data, int column_index, System.IntPtr native_row, bool new_col_ver, ref short value);

		/// <summary>
		/// The timestamp travels as seven integers, matching the seven values in the
		/// DOMAIN_TIMESTAMP_STRUCT note above.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern bool native_SetColCSTimestampStruct(int table_index, System.IntPtr native_table_data, int column_index, int year, int month, int day, int hours, int minutes, int seconds, int fraction);
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetColCSTimestampStruct(int table_index, System.IntPtr native_table_data, int column_index, System.IntPtr native_row, bool new_col_ver, ref int year, ref int month, ref int day, ref int hours, ref int minutes, ref int seconds, ref int fraction);
		/// <summary>
		/// Adds tz_hour and tz_minute to the seven timestamp integers. This is the only shown
		/// setter whose arguments carry a time-zone offset.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern bool native_SetColCSTimestampStructWithZone(int table_index, System.IntPtr native_table_data, int column_index, int year, int month, int day, int hours, int minutes, int seconds, int fraction, int tz_hour, int tz_minute);
        [System.Runtime.InteropServices.DllImport("mldnet16.dll")]
        public static extern void native_GetColCSTimestampStructWithZone(int table_index, System.IntPtr native_table_data, int column_index, System.IntPtr native_row, bool new_col_ver, ref int year, ref int month, ref int day, ref int hours, ref int minutes, ref int seconds, ref int fraction, ref int tz_hour, ref int tz_minute);

		/// <summary>
		/// Carries hours, minutes and seconds only, with no fraction argument.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern bool native_SetColCSTimeStruct(int table_index, System.IntPtr native_table_data, int column_index, int hours, int minutes, int seconds);
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetColCSTimeStruct(int table_index, System.IntPtr native_table_data, int column_index, System.IntPtr native_row, bool new_col_ver, ref int hours, ref int minutes, ref int seconds);

		/// <summary>
		/// Unsigned counterparts follow; their value types uint, ushort and ulong match the
		/// unsigned Types that TypeForRPTYPE returns.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern bool native_SetColCSUinteger(int table_index, System.IntPtr native_table_data, int column_index, uint value);
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetColCSUinteger(int table_index, System.IntPtr native_table_data, int column_index, System.IntPtr native_row, bool new_col_ver, ref uint value);

		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern bool native_SetColCSUsmallint(int table_index, System.IntPtr native_table_data, int column_index, ushort value);
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetColCSUsmallint(int table_index, System.IntPtr native_table_data, int column_index, System.IntPtr native_row, bool new_col_ver, ref ushort value);
		
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern bool native_SetColCSUbigint(int table_index, System.IntPtr native_table_data, int column_index, ulong value);
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetColCSUbigint(int table_index, System.IntPtr native_table_data, int column_index, System.IntPtr native_row, bool new_col_ver, ref ulong value);

		/// <summary>
		/// Uses LPWStr, so the string crosses as UTF-16 instead of the ANSI conversion of
		/// native_SetColCSChar.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern bool native_SetColCSWChar(int table_index, System.IntPtr native_table_data, int column_index, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]string value, int size);
		/// <summary>
		/// Sizes the StringBuilder for native_GetColCSWCharValue, in the same way as the narrow
		/// pair.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetColCSWCharLen(int table_index, System.IntPtr native_table_data, int column_index, System.IntPtr native_row, bool new_col_ver, ref int str_len);
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetColCSWCharValue(int table_index, System.IntPtr native_table_data, int column_index, System.IntPtr native_row, bool new_col_ver, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]StringBuilder char_buff);

		/// <summary>
		/// Metadata getters like this one take a column index but no row pointer or new_col_ver
		/// flag, so the answer does not depend on a row.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetColIsNullable(int table_index, System.IntPtr native_table_data, int cur_col_index, ref bool is_nullable);
		
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetColIsPK(int table_index, System.IntPtr native_table_data, int cur_col_index, ref bool is_pk);
		
		/// <summary>
		/// Paired with native_GetColName: the length is read first and used as the StringBuilder's
		/// capacity.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetColNameLen(int table_index, System.IntPtr native_table_data, int col_index, ref int col_name_len);
		
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetColName(int table_index, System.IntPtr native_table_data, int col_index, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]StringBuilder col_name);
		
		/// <summary>
		/// Reports the column count through num_cols; it is the only shown source of the
		/// column-index bound.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetNumColumns(int table_index, System.IntPtr native_table_data, ref int num_cols);
		
		/// <summary>
		/// Reports the primary-key column count, which can be checked per column with
		/// native_GetColIsPK.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetNumPKColumns(int table_index, System.IntPtr native_table_data, ref int num_pk_cols);
		
		/// <summary>
		/// Paired with native_GetTableName in the same length-then-buffer way as the column name.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetTableNameLen(int table_index, System.IntPtr native_table_data, ref int table_name_len);
		
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetTableName(int table_index, System.IntPtr native_table_data, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]StringBuilder table_name);
		
		/// <summary>
		/// RP_TYPE has int as its underlying type, so the ref parameter marshals as a pointer to a
		/// 32-bit integer. The result can be passed to TypeForRPTYPE or DbTypeForRPTYPE.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetColRPType(int table_index, System.IntPtr native_table_data, int column_index, ref RP_TYPE rp_type);
		
		/// <summary>
		/// Returned as a plain int, with no enum shown for its values.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetColCSType(int table_index, System.IntPtr native_table_data, int column_index, ref int cs_type);

		/// <summary>
		/// Takes the table data pointer and a byte array but no table or column index.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_SwapBinUUIDBytes(System.IntPtr native_table_data, byte[] uuid);
		
		/// <summary>
		/// ret_val is a narrow (LPStr) StringBuilder, so its capacity must already hold the string
		/// form of the UUID.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_BinUUIDToStrUUID(System.IntPtr native_table_data, byte[] uuid, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]StringBuilder ret_val);
		
		/// <summary>
		/// Uses out instead of ref, so C# lets callers pass uninitialised variables.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_GetLastDownloadTime(int table_index, System.IntPtr native_table_data, out int year, out int month, out int day, out int hours, out int minutes, out int seconds, out int fraction);

		// row table manipulation
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_StartPendingRow(int table_index, System.IntPtr native_table_data, bool is_delete);
		
		/// <summary>
		/// Takes the same is_delete flag as native_StartPendingRow and reports through was_filtered
		/// whether the row was filtered.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_CheckFilterAndEndPendingRow(int table_index, System.IntPtr native_table_data, bool is_delete, ref bool was_filtered);
		
		/// <summary>
		/// Takes no is_delete flag, unlike the start and end calls.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_CancelPendingRow(int table_index, System.IntPtr native_table_data);
		
		/// <summary>
		/// Needs only the table index and table data.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_DoneAddingRows(int table_index, System.IntPtr native_table_data);

		/// <summary>
		/// Writes the new table data pointer and the table count through ref parameters and reports
		/// its outcome through the bool return.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern bool native_MakeTableInfo(System.IntPtr native_download_tables, System.IntPtr native_uploaded_transaction, ref System.IntPtr new_table_data, ref int num_tables);

		/// <summary>
		/// Takes the native_download_tables pointer that was the first argument of
		/// native_MakeTableInfo, not the new_table_data it produced.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_FreeTableInfo(System.IntPtr native_download_tables);

		/// <summary>
		/// Row-set calls take native_table_data before table_index, the reverse of the column
		/// calls. The two parameters have different types, so a swapped order fails to compile.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_AllocDeleteRowSet(System.IntPtr native_table_data, int table_index, ref System.IntPtr row_set);

		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_AllocInsertRowSet(System.IntPtr native_table_data, int table_index, ref System.IntPtr row_set);

		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_AllocUpdateRowSet(System.IntPtr native_table_data, int table_index, ref System.IntPtr row_set);

		/// <summary>
		/// Frees a single row, and needs both the row set and the row pointer.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_FreeRow(System.IntPtr native_table_data, int table_index, System.IntPtr row_set, System.IntPtr cur_row);

		/// <summary>
		/// Frees a whole row set obtained from one of the three allocation calls above.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_FreeRowSet(System.IntPtr native_table_data, int table_index, System.IntPtr row_set);

		/// <summary>
		/// Advances by overwriting cur_row in place through the ref parameter.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("mldnet16.dll")]
		public static extern void native_NextRow(System.IntPtr native_table_data, int table_index, System.IntPtr row_set, ref System.IntPtr cur_row);
	}
}
