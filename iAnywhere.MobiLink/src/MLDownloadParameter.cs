/*
 * Adapts one column of a native download row to the ADO.NET IDataParameter interface, so script
 * code can fill download rows in the shape of command parameters. Setting Value runs the first of
 * two stages: ConvValueToCSValue asks the native layer for the column's storage type code and
 * turns the caller's object into a matching .NET form kept in _cs_value. MoveCSValueToNative later
 * reads the same code again and hands that form to the matching typed native setter. Null, DBNull
 * and never-set values all become a native NULL, which is accepted only for nullable columns or
 * for a parameter built for a delete. Conversion errors surface when Value is assigned, and range
 * errors from the native setter surface at move time.
 */
using System;
using System.Data;
using System.Text;
using iAnywhere.MobiLink.Script;

namespace iAnywhere.MobiLink
{
    /// <summary>
    /// Each instance stays tied to one table index and one column index for its whole life. Only
    /// Value can change; every other IDataParameter setter throws NotSupportedException.
    /// </summary>
    class MLDownloadParameter : IDataParameter
    {
        /// <summary>
        /// Length of a Guid's default string form, used as the starting capacity of the buffer that
        /// receives the native text form of a UUID.
        /// </summary>
        static private int GUID_CHARS;
        /// <summary>
        /// Format for DateTime and DateTimeWithTimeZone values written to character columns. The
        /// FFF part drops trailing zero digits of the milliseconds, so 500 ms is written as .5.
        /// </summary>
        static private string DATETIME_FORMAT;

        /// <summary>
        /// Native storage type codes as returned by native_GetColCSType; both switches below must
        /// cover the same set of codes. MLUploadedDataReader reads the same codes.
        /// </summary>
        internal const int DA_DOUBLE = 1;
        internal const int DA_SBIGINT = 2;
        internal const int DA_BINARY = 3;
        internal const int DA_CHAR = 4;
        internal const int DA_DATE_STRUCT = 5;
        internal const int DA_INT = 6;
        internal const int DA_REAL = 7;
        internal const int DA_SHORT = 8;
        internal const int DA_TIMESTAMP_STRUCT = 9;
        internal const int DA_TIME_STRUCT = 10;
        internal const int DA_UINT = 11;
        internal const int DA_USHORT = 12;
        internal const int DA_WCHAR = 13;
        internal const int DA_UUID_BINARY = 14;
        internal const int DA_UUID = 15;
        internal const int DA_TIMESTAMP_STRUCT_WITH_ZONE = 16;
        internal const int DA_TIMESTAMP_WITH_ZONE_CHAR = 17;
        internal const int DA_UBIGINT = 18;
        internal const int DA_BIT = 19;

        /// <summary>
        /// Supplies _native_table_data, the native handle passed to every native_* call here
        /// together with _table_index and _col_index.
        /// </summary>
        private MLDownloadData _download_data;
        private int _table_index;
        /// <summary>
        /// Target table schema, read only for the column's AllowDBNull flag and ColumnName.
        /// </summary>
        private DataTable _schema;
        private DbType _db_type;
        private int _col_index;
        /// <summary>
        /// Holds the object exactly as the caller assigned it, while _cs_value holds the converted
        /// form sent to the native layer. A null _cs_value means unset, and DBNull.Value means an
        /// explicit NULL.
        /// </summary>
        private Object _value;
        private Object _cs_value;
        /// <summary>
        /// When true, NULL is accepted even for columns whose schema disallows it, both at
        /// assignment and at move time.
        /// </summary>
        private bool _for_delete;

        static MLDownloadParameter()
        {
            Guid guid = Guid.Empty;
            GUID_CHARS = guid.ToString().Length;							// For 36

            DATETIME_FORMAT = "yyyy-MM-dd HH:mm:ss.FFF";
        }

        /// <summary>
        /// Stores addressing data only. Nothing is read from the native layer until Value is set or
        /// MoveCSValueToNative runs.
        /// </summary>
        public MLDownloadParameter(
            MLDownloadData download_data,
            int table_index,
            DataTable schema,
            DbType db_type,
            int col_index,
            bool for_delete)
        {
            _download_data = download_data;
            _table_index = table_index;
            _schema = schema;
            _db_type = db_type;
            _col_index = col_index;
            _for_delete = for_delete;
        }

        public DbType DbType
        {
            get { return _db_type; }
            set { throw new NotSupportedException(); }
        }

        public ParameterDirection Direction
        {
            get { return ParameterDirection.Input; }
            set { throw new NotSupportedException(); }
        }

        public bool IsNullable
        {
            get
            {
                // Read from the schema on each call; together with _for_delete it decides whether
                // null input is accepted.
                return _schema.Columns[_col_index].AllowDBNull;
            }
        }

        public bool IsUnset
        {
            get
            {
                // True before any assignment, after CancelValues, and after a failed assignment,
                // because the Value setter clears _cs_value before it converts.
                return (_cs_value == null);
            }
        }

        public bool IsNull
        {
            get
            {
                return (_cs_value == DBNull.Value);
            }
        }

        public string ParameterName
        {
            get { return _schema.Columns[_col_index].ColumnName; }
            set { throw new NotSupportedException(); }
        }

        public string SourceColumn
        {
            get { return _schema.Columns[_col_index].ColumnName; }
            set { throw new NotSupportedException(); }
        }

        public DataRowVersion SourceVersion
        {
            get { return DataRowVersion.Current; }
            set { throw new NotSupportedException(); }
        }

        public Object Value
        {
            get { return _value; }
            // Converts eagerly, so input the column type cannot take throws here rather than at
            // move time. The exception can be FormatException, InvalidCastException or
            // OverflowException, or SystemException for an illegal null.
            set
            {
                // Both fields are cleared first, so that if conversion throws, the parameter is
                // left unset instead of keeping the previous value.
                _value = null;
                _cs_value = null;
                ConvValueToCSValue(value);
                // Stored only once conversion has succeeded, so the getter returns the caller's
                // raw object and not the converted one.
                _value = value;
            }
        }

        /// <summary>
        /// Writes the converted value into the native row column. It throws SystemException when an
        /// unset or null value meets a non-nullable column outside a delete, when the type code is
        /// unknown, or when the native setter reports the value out of range.
        /// </summary>
        public void MoveCSValueToNative()
        {
            // Three states reach the NULL branch: never set (both fields null), set to null, or
            // set to DBNull (both leave _cs_value as DBNull.Value). A successful non-null
            // assignment leaves both fields non-null.
            if ((_value == null && _cs_value != DBNull.Value) ||
                (_cs_value == DBNull.Value))
            {
                /* Assume the user wants to set this value to NULL. */
                if (IsNullable || _for_delete)
                {
                    MLTypeUtils.native_SetColNull(_table_index, _download_data._native_table_data,
                        _col_index);
                }
                else
                {
                    throw new SystemException(string.Format(
                        "Parameter {0} was not set.", _col_index));
                }
            }
            else /* Set value */
            {
                // The type code is fetched again rather than cached. Each cast below must match
                // what ConvValueToCSValue produced for the same code, and a mismatch would throw
                // InvalidCastException.
                int cstype = 0;
                MLTypeUtils.native_GetColCSType(_table_index, _download_data._native_table_data,
                    _col_index, ref cstype);
                bool ok = true;
                switch (cstype)
                {
                    case DA_DOUBLE:
                    {
                        double d_val = (Double)_cs_value;
                        ok = MLTypeUtils.native_SetColCSDouble(_table_index,
                            _download_data._native_table_data,
                            _col_index, ref d_val);
                        break;
                    }
                    case DA_SBIGINT:
                    {
                        Int64 val = (Int64)_cs_value;
                        ok = MLTypeUtils.native_SetColCSBigint(_table_index,
                            _download_data._native_table_data,
                            _col_index, val);
                        break;
                    }
                    case DA_UBIGINT:
                    {
                        UInt64 val = (UInt64)_cs_value;
                        ok = MLTypeUtils.native_SetColCSUbigint(_table_index,
                            _download_data._native_table_data,
                            _col_index, val);
                        break;
                    }
                    case DA_BINARY:
                    case DA_UUID_BINARY:
                    {
                        // Serves both plain binary and binary UUID columns. For UUID columns the
                        // array is the 16 bytes from Guid.ToByteArray or a length-checked input
                        // array.
                        byte[] val = (byte[])_cs_value;
                        ok = MLTypeUtils.native_SetColCSBinary(_table_index,
                            _download_data._native_table_data,
                            _col_index, val, val.Length);
                        break;
                    }
                    case DA_CHAR:
                    case DA_UUID:
                    case DA_TIMESTAMP_WITH_ZONE_CHAR:
                    {
                        object val = _cs_value;
                        // For a UUID stored as text, the 16 bytes go through the native byte swap
                        // and are then formatted by the native layer into a buffer sized for
                        // GUID_CHARS characters. That string is what gets written.
                        if (cstype == DA_UUID)
                        {
                            /* The value holds the bytes of a Guid */
                            MLTypeUtils.native_SwapBinUUIDBytes(
                                _download_data._native_table_data,
                                (byte[])val);
                            StringBuilder str_uuid = new StringBuilder(GUID_CHARS);
                            MLTypeUtils.native_BinUUIDToStrUUID(
                                _download_data._native_table_data,
                                (byte[])val, str_uuid);
                            val = str_uuid.ToString();
                        }
                        // For DA_CHAR and DA_TIMESTAMP_WITH_ZONE_CHAR, _cs_value is already a
                        // string from ConvToCSChar and passes through unchanged. The length passed
                        // is the string's character count.
                        ok = MLTypeUtils.native_SetColCSChar(_table_index,
                            _download_data._native_table_data, _col_index,
                            (string)val, ((string)val).Length);
                        break;
                    }
                    case DA_DATE_STRUCT:
                    {
                        // Only year, month and day are sent; any time of day in the DateTime is
                        // dropped.
                        DateTime val = (DateTime)_cs_value;
                        ok = MLTypeUtils.native_SetColCSDateStruct(_table_index,
                            _download_data._native_table_data, _col_index,
                            val.Year, val.Month, val.Day);
                        break;
                    }
                    case DA_INT:
                    {
                        Int32 val = (Int32)_cs_value;
                        ok = MLTypeUtils.native_SetColCSInteger(_table_index,
                            _download_data._native_table_data,
                            _col_index, val);
                        break;
                    }
                    case DA_REAL:
                    {
                        Single val = (Single)_cs_value;
                        ok = MLTypeUtils.native_SetColCSReal(_table_index,
                            _download_data._native_table_data,
                            _col_index, ref val);
                        break;
                    }
                    case DA_SHORT:
                    {
                        Int16 val = (Int16)_cs_value;
                        ok = MLTypeUtils.native_SetColCSSmallint(_table_index,
                            _download_data._native_table_data,
                            _col_index, val);
                        break;
                    }
                    case DA_TIMESTAMP_STRUCT:
                    {
                        DateTime val = (DateTime)_cs_value;
                        // Only whole milliseconds are passed, so any finer ticks are lost.
                        ok = MLTypeUtils.native_SetColCSTimestampStruct(_table_index,
                            _download_data._native_table_data, _col_index,
                            val.Year, val.Month, val.Day, val.Hour, val.Minute,
                            val.Second, val.Millisecond);
                        break;
                    }
                    case DA_TIMESTAMP_STRUCT_WITH_ZONE:
                    {
                        DateTimeWithTimeZone val = (DateTimeWithTimeZone)_cs_value;
                        ok = MLTypeUtils.native_SetColCSTimestampStructWithZone(_table_index,
                            _download_data._native_table_data, _col_index,
                            val.Year, val.Month, val.Day, val.Hour, val.Minute,
                            val.Second, val.Millisecond, val.TimeZoneHour, val.TimeZoneMinute);
                        break;
                    }
                    case DA_TIME_STRUCT:
                    {
                        DateTime val = (DateTime)_cs_value;
                        // Only hour, minute and second are sent, so a value at 10:15:30.250 is
                        // written as 10:15:30 and its date part is ignored.
                        ok = MLTypeUtils.native_SetColCSTimeStruct(_table_index,
                            _download_data._native_table_data, _col_index,
                            val.Hour, val.Minute, val.Second);
                        break;
                    }
                    case DA_UINT:
                    {
                        UInt32 val = (UInt32)_cs_value;
                        ok = MLTypeUtils.native_SetColCSUinteger(_table_index,
                            _download_data._native_table_data,
                            _col_index, val);
                        break;
                    }
                    case DA_USHORT:
                    {
                        UInt16 val = (UInt16)_cs_value;
                        ok = MLTypeUtils.native_SetColCSUsmallint(_table_index,
                            _download_data._native_table_data,
                            _col_index, val);
                        break;
                    }
                    case DA_WCHAR:
                    // Bit columns travel as a string of '0' and '1' characters built by
                    // ConvertToBitString and written through the wide-character setter.
                    case DA_BIT:
                    {
                        string val = (string)_cs_value;
                        ok = MLTypeUtils.native_SetColCSWChar(_table_index,
                            _download_data._native_table_data,
                            _col_index, val, val.Length);
                        break;
                    }
                    default:
                        throw new SystemException("Invalid cs data type");
                }
                // A false result from a typed setter means the native layer could not fit the
                // value into the column. The message carries the column index and the type code.
                if (!ok)
                {
                    throw new SystemException(string.Format("Parameter {0} {1} is out "
                        + "of range for conversion", _col_index, cstype));
                }
            }
        }

        /// <summary>
        /// Turns the caller's object into the .NET form expected for the column's native type code
        /// and stores it in _cs_value. Null and DBNull are handled before the type code is fetched,
        /// so NULL handling does not depend on the column type.
        /// </summary>
        private void ConvValueToCSValue(object src_value)
        {
            if (src_value == null || src_value == DBNull.Value)
            {
                if (IsNullable || _for_delete)
                {
                    _cs_value = DBNull.Value;
                }
                else
                {
                    throw new SystemException(string.Format("Parameter {0} can not be null.",
                        _col_index));
                }
            }
            else
            {
                // Each case must leave _cs_value set or throw, because MoveCSValueToNative casts
                // it by the same code.
                int cstype = 0;
                MLTypeUtils.native_GetColCSType(_table_index, _download_data._native_table_data,
                    _col_index, ref cstype);
                switch (cstype)
                {
                    case DA_DOUBLE:
                        ConvToCSDouble(src_value);
                        break;
                    case DA_SBIGINT:
                        ConvToCSBigint(src_value);
                        break;
                    case DA_UBIGINT:
                        ConvToCSUBigint(src_value);
                        break;
                    case DA_BINARY:
                        ConvToCSBinary(src_value);
                        break;
                    case DA_CHAR:
                        ConvToCSChar(src_value);
                        break;
                    case DA_TIMESTAMP_WITH_ZONE_CHAR:
                        // Input for timestamp-with-zone text columns is first normalized to a
                        // DateTimeWithTimeZone, then formatted by ConvToCSChar with
                        // DATETIME_FORMAT.
                        src_value = ConvToCSTimestampStructWithZone(src_value);
                        ConvToCSChar(src_value);
                        break;
                    case DA_DATE_STRUCT:
                        ConvToCSDateStruct(src_value);
                        break;
                    case DA_INT:
                        ConvToCSInteger(src_value);
                        break;
                    case DA_REAL:
                        ConvToCSReal(src_value);
                        break;
                    case DA_SHORT:
                        ConvToCSSmallint(src_value);
                        break;
                    case DA_TIMESTAMP_STRUCT:
                        ConvToCSTimestampStruct(src_value);
                        break;
                    case DA_TIMESTAMP_STRUCT_WITH_ZONE:
                        // This helper returns its result instead of storing it, so it is assigned
                        // here; the text case above shares it.
                        _cs_value = ConvToCSTimestampStructWithZone(src_value);
                        break;
                    case DA_TIME_STRUCT:
                        ConvToCSTimeStruct(src_value);
                        break;
                    case DA_UINT:
                        ConvToCSUInteger(src_value);
                        break;
                    case DA_USHORT:
                        ConvToCSUSmallint(src_value);
                        break;
                    case DA_WCHAR:
                        ConvToCSWChar(src_value);
                        break;
                    case DA_BIT:
                        // Bit input is first rendered as a '0'/'1' string, then stored as text by
                        // ConvToCSWChar.
                        src_value = ConvertToBitString(src_value);
                        ConvToCSWChar(src_value);
                        break;
                    case DA_UUID_BINARY:
                    case DA_UUID:
                        // Both UUID storage forms keep 16 bytes in _cs_value. The text form is
                        // produced only at move time.
                        ConvToCSUUID(src_value);
                        break;
                    default:
                        throw new SystemException("Invalid cs data type");
                }
            }
        }

        private void ConvToCSDouble(object src_value)
        {
            _cs_value = Convert.ToDouble(src_value);
        }

        private void ConvToCSBigint(object src_value)
        {
            // Convert.ToInt64 rounds fractional input to the nearest even integer, so 2.5 becomes
            // 2 and 3.5 becomes 4. Values outside the Int64 range throw OverflowException.
            _cs_value = Convert.ToInt64(src_value);
        }

        private void ConvToCSUBigint(object src_value)
        {
            // Negative or too-large input throws OverflowException from Convert.ToUInt64.
            _cs_value = Convert.ToUInt64(src_value);
        }

        /// <summary>
        /// Byte arrays pass through as they are, and Guids become their 16-byte ToByteArray form.
        /// Numeric and Boolean values become a single byte; dates, strings and other types throw
        /// FormatException.
        /// </summary>
        private void ConvToCSBinary(object src_value)
        {
            Type src_type = src_value.GetType();

            if (src_type == MLTypeUtils._byte_array_type)
            {
                _cs_value = src_value;
            }
            else if (src_type == MLTypeUtils._guid_type)
            {
                byte[] val = ((Guid)src_value).ToByteArray();
                _cs_value = val;
            }
            else
            {
                switch (Type.GetTypeCode(src_type))
                {
                    case TypeCode.Boolean:
                    case TypeCode.Byte:
                    case TypeCode.SByte:
                    case TypeCode.Char:
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                        // Convert.ToByte throws OverflowException outside 0 to 255 and rounds
                        // fractions, so 300 fails, 2.5 gives a one-byte array holding 2, and true
                        // gives 1.
                        byte[] val = new byte[1];
                        val[0] = Convert.ToByte(src_value);
                        _cs_value = val;
                        break;
                    case TypeCode.DateTime:
                        throw new FormatException();
                    case TypeCode.String:
                        throw new FormatException();
                    default:
                        throw new FormatException();
                }
            }
        }

        /// <summary>
        /// Builds the string written to character columns. Strings pass through, numbers and
        /// Booleans use ToString under the current culture, Guids use their 36-character default
        /// form, DateTimes use DATETIME_FORMAT, and byte arrays throw FormatException.
        /// </summary>
        private void ConvToCSChar(object src_value)
        {
            Type src_type = src_value.GetType();

            if (src_type == MLTypeUtils._byte_array_type)
            {
                throw new FormatException();
            }
            else if (src_type == MLTypeUtils._guid_type)
            {
                _cs_value = ((Guid)src_value).ToString();
            }
            else
            {
                switch (Type.GetTypeCode(src_type))
                {
                    case TypeCode.String:
                        _cs_value = src_value;
                        break;
                    case TypeCode.Boolean:
                    case TypeCode.Byte:
                    case TypeCode.SByte:
                    case TypeCode.Char:
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                        _cs_value = src_value.ToString();
                        break;
                    case TypeCode.DateTime:
                        _cs_value = ((DateTime)src_value).ToString(DATETIME_FORMAT);
                        break;
                    default:
                        // DateTimeWithTimeZone falls to the default case because it is not a
                        // built-in type. Any other object falls back to its own ToString.
                        if (src_value is DateTimeWithTimeZone)
                        {
                            _cs_value = ((DateTimeWithTimeZone)src_value).ToString(DATETIME_FORMAT);
                        }
                        else
                        {
                            _cs_value = src_value.ToString();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Accepts only DateTime, or the DateTime part of a DateTimeWithTimeZone. Strings are
        /// rejected here even though the timestamp path parses them.
        /// </summary>
        private void ConvToCSDateStruct(object src_value)
        {
            Type src_type = src_value.GetType();

            if (src_type == MLTypeUtils._byte_array_type)
            {
                throw new FormatException();
            }
            else if (src_type == MLTypeUtils._guid_type)
            {
                throw new FormatException();
            }
            else
            {
                switch (Type.GetTypeCode(src_type))
                {
                    case TypeCode.Boolean:
                    case TypeCode.Byte:
                    case TypeCode.SByte:
                    case TypeCode.Char:
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                        throw new FormatException();
                    case TypeCode.DateTime:
                        _cs_value = src_value;
                        break;
                    case TypeCode.String:
                        throw new FormatException();
                    default:
                        if (src_value is DateTimeWithTimeZone)
                        {
                            _cs_value = ((DateTimeWithTimeZone)src_value).DateTime;
                        }
                        else
                        {
                            throw new FormatException();
                        }
                        break;
                }
            }
        }

        private void ConvToCSInteger(object src_value)
        {
            // Convert.ToInt32 throws OverflowException outside the Int32 range and rounds halves
            // to even, so 7.5 gives 8.
            _cs_value = Convert.ToInt32(src_value);
        }

        private void ConvToCSReal(object src_value)
        {
            // Double or Decimal input is narrowed to the nearest float, so precision beyond about
            // seven digits is lost.
            _cs_value = Convert.ToSingle(src_value);
        }

        private void ConvToCSSmallint(object src_value)
        {
            // Values outside -32768 to 32767 throw OverflowException.
            _cs_value = Convert.ToInt16(src_value);
        }

        /// <summary>
        /// Accepts DateTime, the DateTime part of a DateTimeWithTimeZone, and strings parsed by
        /// DateTime.Parse under the current culture. Unparseable strings throw FormatException.
        /// </summary>
        private void ConvToCSTimestampStruct(object src_value)
        {
            Type src_type = src_value.GetType();

            if (src_type == MLTypeUtils._byte_array_type)
            {
                throw new FormatException();
            }
            else if (src_type == MLTypeUtils._guid_type)
            {
                throw new FormatException();
            }
            else
            {
                switch (Type.GetTypeCode(src_type))
                {
                    case TypeCode.Boolean:
                    case TypeCode.Byte:
                    case TypeCode.SByte:
                    case TypeCode.Char:
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                        throw new FormatException();
                    case TypeCode.DateTime:
                        _cs_value = src_value;
                        break;
                    case TypeCode.String:
                        _cs_value = DateTime.Parse((string)src_value);
                        break;
                    default:
                        if (src_value is DateTimeWithTimeZone)
                        {
                            _cs_value = ((DateTimeWithTimeZone)src_value).DateTime;
                        }
                        else
                        {
                            throw new FormatException();
                        }
                        break;
                }
            }
        }

        private void ConvToCSTimeStruct(object src_value)
        {
            // Time columns reuse the timestamp conversion; the date part is dropped later in
            // MoveCSValueToNative.
            ConvToCSTimestampStruct(src_value);
        }

        private void ConvToCSUInteger(object src_value)
        {
            // Negative or too-large input throws OverflowException.
            _cs_value = Convert.ToUInt32(src_value);
        }

        private void ConvToCSUSmallint(object src_value)
        {
            _cs_value = Convert.ToUInt16(src_value);
        }

        private void ConvToCSWChar(object src_value)
        {
            // Wide and narrow character columns share one conversion; only the native setter
            // chosen at move time differs.
            ConvToCSChar(src_value);
        }

        /// <summary>
        /// Normalizes a UUID to 16 bytes in Guid.ToByteArray order. Byte arrays must already have
        /// length 16, Guids and GUID strings are converted, and every other type throws
        /// FormatException.
        /// </summary>
        private void ConvToCSUUID(object srcValue)
        {
            Type srcType = srcValue.GetType();

            if (srcType == MLTypeUtils._byte_array_type)
            {
                if (((byte[])srcValue).Length != 16)
                {
                    throw new FormatException();
                }
                _cs_value = srcValue;
            }
            else if (srcType == MLTypeUtils._guid_type)
            {
                byte[] val = ((Guid)srcValue).ToByteArray();
                _cs_value = val;
            }
            else
            {
                switch (Type.GetTypeCode(srcType))
                {
                    case TypeCode.Boolean:
                    case TypeCode.Byte:
                    case TypeCode.SByte:
                    case TypeCode.Char:
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                    case TypeCode.DateTime:
                        throw new FormatException();
                    case TypeCode.String:
                        // new Guid(string) accepts the usual GUID text forms and throws
                        // FormatException for anything else.
                        byte[] val = new Guid((string)srcValue).ToByteArray();
                        _cs_value = val;
                        break;
                    default:
                        throw new FormatException();
                }
            }
        }

        /// <summary>
        /// Returns rather than stores its result, so both timestamp-with-zone paths can use it. A
        /// plain DateTime is wrapped by the DateTimeWithTimeZone constructor, and strings go
        /// through DateTimeWithTimeZone.Parse.
        /// </summary>
        private object ConvToCSTimestampStructWithZone(object src_value)
        {
            Type src_type = src_value.GetType();

            if (src_type == MLTypeUtils._byte_array_type)
            {
                throw new FormatException();
            }
            else if (src_type == MLTypeUtils._guid_type)
            {
                throw new FormatException();
            }
            else
            {
                switch (Type.GetTypeCode(src_type))
                {
                    case TypeCode.Boolean:
                    case TypeCode.Byte:
                    case TypeCode.SByte:
                    case TypeCode.Char:
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                        throw new FormatException();
                    case TypeCode.DateTime:
                        return new DateTimeWithTimeZone((DateTime)src_value);
                    case TypeCode.String:
                        return DateTimeWithTimeZone.Parse((string)src_value);
                    default:
                        if (src_value is DateTimeWithTimeZone)
                        {
                            return src_value;
                        }
                        else
                        {
                            throw new FormatException();
                        }
                }
            }
        }

        /// <summary>
        /// Puts the parameter back in the unset state. A later MoveCSValueToNative then writes NULL
        /// where allowed, or throws the not-set error.
        /// </summary>
        public void CancelValues()
        {
            _value = null;
            _cs_value = null;
        }

        /// <summary>
        /// Reverses the array in place and returns that same array.
        /// </summary>
        private byte[] ReverseArrayFunction(byte[] b)
        {
            System.Array.Reverse(b);
            return b;
        }
        /// <summary>
        /// Renders a value as a string of '0' and '1' characters, most significant bit first. Byte
        /// arrays expand to eight characters per byte; integer types, Boolean and Char go through
        /// their BitConverter bytes, reversed; strings are accepted only if made of '0' and '1'.
        /// </summary>
        private String ConvertToBitString(object src_value)
        {
            Type src_type = src_value.GetType();
            if (src_type == MLTypeUtils._byte_array_type)
            {
                byte[] src_array = (byte[])src_value;
                StringBuilder str_builder = new StringBuilder(src_array.Length * 8);

                for (int i = 0; i < src_array.Length * 8; i++)
                {
                    // Character i takes bit 7 - i%8 of byte i/8, so byte 0xA0 gives 10100000 and
                    // an empty array gives an empty string.
                    int byte_pos = (int)(i / 8);
                    int bit_pos = 7 - (i % 8);
                    bool bit_is_set = (0 != ((src_array[byte_pos] >> bit_pos) & 1));
                    str_builder.Append(bit_is_set ? '1' : '0');
                }
                return str_builder.ToString();
            }
            else if (src_type == MLTypeUtils._guid_type)
            {
                throw new FormatException();
            }
            else
            {
                switch (Type.GetTypeCode(src_type))
                {
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                    case TypeCode.DateTime:
                        throw new FormatException();
                    case TypeCode.Int32:
                        // BitConverter bytes follow machine byte order. On a little-endian machine
                        // the reverse puts the high byte first, so Int16 5 becomes {0x00,0x05} and
                        // then 0000000000000101. Width follows the type: Boolean gives 8
                        // characters and Int64 gives 64.
                        return ConvertToBitString(ReverseArrayFunction(BitConverter.GetBytes((Int32)src_value)));
                    case TypeCode.Int16:
                        return ConvertToBitString(ReverseArrayFunction(BitConverter.GetBytes((Int16)src_value)));
                    case TypeCode.Int64:
                        return ConvertToBitString(ReverseArrayFunction(BitConverter.GetBytes((Int64)src_value)));
                    case TypeCode.UInt16:
                        return ConvertToBitString(ReverseArrayFunction(BitConverter.GetBytes((ushort)src_value)));
                    case TypeCode.UInt32:
                        return ConvertToBitString(ReverseArrayFunction(BitConverter.GetBytes((uint)src_value)));
                    case TypeCode.UInt64:
                        return ConvertToBitString(ReverseArrayFunction(BitConverter.GetBytes((ulong)src_value)));
                    case TypeCode.Boolean:
                        return ConvertToBitString(ReverseArrayFunction(BitConverter.GetBytes((Boolean)src_value)));
                    case TypeCode.Char:
                        return ConvertToBitString(ReverseArrayFunction(BitConverter.GetBytes((char)src_value)));
                    case TypeCode.SByte:
                        // SByte and Byte are widened to short first, so they give 16 characters. A
                        // negative SByte is sign-extended, so -1 gives sixteen 1s.
                        return ConvertToBitString(ReverseArrayFunction(BitConverter.GetBytes((short)(sbyte)src_value)));
                    case TypeCode.Byte:
                        return ConvertToBitString(ReverseArrayFunction(BitConverter.GetBytes((short)(byte)src_value)));
                    case TypeCode.String:
                        string input = (string)src_value;
                        char c;
                        for (int i = 0; i < input.Length; i++)
                        {
                            c = input[i];
                            // Any other character throws ArgumentOutOfRangeException; an empty
                            // string passes and comes back unchanged.
                            if (c != '0' && c != '1')
                            {
                                throw new System.ArgumentOutOfRangeException();
                            }

                        }
                        return (string)src_value;
                    default:
                        throw new FormatException();
                }
            }
        }
    }
}
