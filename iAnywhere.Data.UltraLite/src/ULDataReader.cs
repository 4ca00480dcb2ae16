using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Text;
using System.ComponentModel;
using System.Globalization;

namespace iAnywhere.Data.UltraLite
{
    /// <summary>
    /// Reads a forward-only stream of rows from a UltraLite database.
    /// </summary>
    /// <exclude/>
    public class ULDataReader : DbDataReader, IListSource
    {
        #region Fields

        internal ULConnection _conn;
        internal IntPtr _natRS;
        internal CommandBehavior _cmdBehavior;
        internal ULCursorSchema _schema;
        internal IntPtr _natPrepStmt;
        internal ULCommand _parent;
        private bool _closeConnection;
        private ListSourceBase _lsbase;

        internal const string SC_ColumnName = "ColumnName";
        internal const string SC_ColumnOrdinal = "ColumnOrdinal";
        internal const string SC_ColumnSize = "ColumnSize";
        internal const string SC_NumericPrecision = "NumericPrecision";
        internal const string SC_NumericScale = "NumericScale";
        internal const string SC_IsUnique = "IsUnique";
        internal const string SC_IsKey = "IsKey";
        internal const string SC_BaseCatalogName = "BaseCatalogName";
        internal const string SC_BaseColumnName = "BaseColumnName";
        internal const string SC_BaseSchemaName = "BaseSchemaName";
        internal const string SC_BaseTableName = "BaseTableName";
        internal const string SC_DataType = "DataType";
        internal const string SC_AllowDBNull = "AllowDBNull";
        internal const string SC_ProviderType = "ProviderType";
        internal const string SC_IsAliased = "IsAliased";
        internal const string SC_IsExpression = "IsExpression";
        internal const string SC_IsIdentity = "IsIdentity";
        internal const string SC_IsAutoIncrement = "IsAutoIncrement";
        internal const string SC_IsRowVersion = "IsRowVersion";
        internal const string SC_IsLong = "IsLong";
        internal const string SC_IsReadOnly = "IsReadOnly";
        internal const string SC_InternalUseOnly = "InternalUseOnly";

        #endregion

        #region Internal methods

        internal ULDataReader( ULConnection conn, CommandBehavior cmdBehavior, 
            ULCommand parent, IntPtr natRS, ULCursorSchema schema )
        {
            _conn = conn;
            _natRS = natRS;
            _schema = schema;
            _cmdBehavior = cmdBehavior;
            _natPrepStmt = IntPtr.Zero;
            _parent = parent;
            // Registers the reader with the connection so that closing the connection can close
            // this reader's native result set first.
            _conn.AddChild( this );
            _closeConnection = ( cmdBehavior & CommandBehavior.CloseConnection ) != 0;
            // Under SchemaOnly no list source is built, so IListSource.GetList returns null.
            if( ( cmdBehavior & CommandBehavior.SchemaOnly ) != 0 )
            {
                _lsbase = null;
            }
            else
            {
                _lsbase = new ListSourceBase( this );
            }
        }

        private void CloseNativeResultSet()
        {
            // Each handle is set to zero after closing, so repeated calls do nothing more.
            // IsClosed and Validate treat a zero result-set handle as closed.
            if( _natRS != IntPtr.Zero )
            {
                _conn.Native.ResultSetClose( _natRS );
                _natRS = IntPtr.Zero;
            }
            if (_natPrepStmt != IntPtr.Zero)
            {
                _conn.Native.PrepStmtClose(_natPrepStmt);
                _natPrepStmt = IntPtr.Zero;
            }
            // The schema is closed too, and _parent is cleared, so a later Dispose skips notifying
            // the command.
            _schema.Close();
            _parent = null;
        }

        internal void NotifyConnIsClosing()
        {
            CloseNativeResultSet();
        }
        /// <summary>
        /// This only drops the link to the command. The native result set stays open until the
        /// reader or its connection closes.
        /// </summary>
        internal void NotifyPrepStmtIsClosing()
        {
            _parent = null;
        }
        /// <summary>
        /// The reader takes over the prepared statement and closes it together with the result set.
        /// The parent link is dropped, so the command is no longer notified.
        /// </summary>
        internal void PassPrepStmt(IntPtr natPrepStmt)
        {
            _natPrepStmt = natPrepStmt;
            _parent = null;
        }

        #endregion

        #region DbDataReader overridden methods

        public override void Close()
        {
            Dispose( ); // calling Dispose is appropriate for objects implementing the IDisposable interface like DbDataReader
        }

        /// <summary>
        /// Disposes the data reader and optionally the connection based on 
        /// the connection and command behaviors.
        /// </summary>
        /// <param name="disposing">
        /// True if the user has called <see cref="DbDataReader.Dispose()"/>.
        /// </param>
        /// <remarks>
        /// This should not include freeing managed memory because
        /// Dispose can be called by the garbage collector.  Only unmanaged
        /// memory should be freed explicitly.
        /// </remarks>
        protected override void Dispose(bool disposing)
        {
            // The parent command is told the result set is closing on every path, including
            // finalization, and the link is cleared so it is notified only once.
            if(_parent != null)
            {
                _parent.NotifyResultSetIsClosing();
                _parent = null;
            }
            // Native handles are released only on an explicit Dispose. A finalizer call leaves
            // them alone.
            if( disposing )
            {
                _conn.RemoveChild( this );
                CloseNativeResultSet( ); // Only free the native memory is the user explicitly calls Dispose() on us
            }

            // With CommandBehavior.CloseConnection, closing the reader also closes the connection,
            // whether or not disposing is set.
            if( _closeConnection && _conn != null )
            {
                _conn.Close( );
            }
        }

        /// <summary>
        /// The checks run in order: the connection is set, the connection is open (VerifyOpen may
        /// throw), and the reader is not closed. Every native call depends on all three.
        /// </summary>
        protected void Validate()
        {
            if(_conn == null)
            {
                throw new InvalidOperationException(ULRes.GetString(ULResID.IDS_AMP_PROP_NOT_INITIALIZED1, "Connection"));
            }
            _conn.VerifyOpen(); // may throw
            if(_natRS == IntPtr.Zero)
            {
                throw new ULException(ULSQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "ULDataReader");
            }
        }
        protected void Validate(int colID)
        {
            Validate();
            // The column is checked against the schema before the id is cast to short for the
            // native calls.
            _schema.VerifyColumnID(colID);
        }

        /// <summary>
        /// Always returns 0.
        /// </summary>
        public override Int32 Depth
        {
            get { return 0; }
        }
        /// <summary>
        /// Returns the number of columns in the rows resulting from a SELECT
        /// statement.
        /// </summary>
        /// <returns>Returns the number of columns in the current row.</returns>
        public override int FieldCount
        {
            get
            {
                // This reads from the schema without calling Validate, so it does not check that
                // the reader is open.
                return _schema.ColumnCount;
            }
        }
        /// <summary>
        /// Finds whether the <see cref="ULDataReader"/> contains one or more rows.
        /// </summary>
        /// <returns>True if the <see cref="ULDataReader"/> contains one or
        /// more rows, false otherwise.</returns>
        public override unsafe bool HasRows
        {
            get 
            { 
                // The native calls report true as a byte equal to 1. Any other value is read as
                // false.
                byte result = 0;

                Validate();
                // A false return means the native call failed, and RuntimeErrorCheck is expected
                // to raise the error. Otherwise the default result is returned.
                if(!_conn.Native.ResultSetHasRows(_natRS, &result))
                {
                    _conn.RuntimeErrorCheck();
                }
                return result == 1;
            }
        }
        /// <summary>
        /// Return the closed state of the data reader.
        /// </summary>
        public override bool IsClosed
        {
            get { return _natRS == IntPtr.Zero; }
        }
        /// <summary>
        /// This attribute is not used by UltraLite and will return -1
        /// </summary>
        public override int RecordsAffected
        {
            get { return -1; }
        }
        /// <summary>
        /// Provides an indexed accessor into the row being read.
        /// </summary>
        public override object this[ int colID ]
        {
            get { return GetValue( colID ); }
        }
        /// <summary>
        /// Provides an indexed accessor into the row being read.
        /// </summary>
        public override object this[string name]
        {
            // The name is resolved through the schema first. A failed lookup happens before any
            // row data is read.
            get { return GetValue( GetOrdinal( name ) ); }
        }

        protected override DbDataReader GetDbDataReader(int i)
        {
            throw new ULException(ULSQLCode.SQLE_NOT_SUPPORTED_IN_ULTRALITE);
        }

        /// <summary>
        /// Returns the native database type name for the column.
        /// </summary>
        public override String GetDataTypeName(int colID)
        {
            // There is no Validate call here. The schema lookup alone handles an invalid column
            // id.
            return ULDbTypeConverter.ToString(_schema.GetColumnULDbType(colID));
        }
        /// <summary>
        /// Gets the CLR Type system type of the column specified by index.
        /// </summary>
        public override Type GetFieldType( int colID )
        {
            return ULDbTypeConverter.ToType( _schema.GetColumnULDbType( colID ) );
        }

        /// <summary>
        /// Return the name of the column.
        /// </summary>
        public override string GetName( int colID )
        {
			return _schema.GetColumnSQLName( colID );
		}

		/// <summary>
		/// Return the ordinal of a column.
		/// </summary>
		public override int GetOrdinal( String columnName )
        {
            return _schema.GetColumnID( columnName );
        }

        /// <summary>
        /// Returns a DataTable that describes the column metadata.
        /// </summary>
        /// <returns>A <see cref="DataTable"/> that describes the column metadata.</returns>
        public override DataTable GetSchemaTable()
        {
            // Only the schema is checked, so this works after the native result set has gone,
            // until the schema itself is cleared.
            if(_schema == null)
            {
                throw new ULException(ULSQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "ULDataReader");
            }
            return _schema.GetSchemaTable();
        }

        /// <summary>
        /// Returns the value of the column as a Boolean.
        /// </summary>
        public override unsafe bool GetBoolean( int colID )
        {
            byte result = 0;

            Validate(colID);
            if(!_conn.Native.ResultSetGetBool(_natRS, (short)colID, &result))
            {
                _conn.RuntimeErrorCheck();
            }
            return result == 1;
        }

        /// <summary>
        /// Returns the value of the column as a byte.
        /// </summary>
        public override unsafe byte GetByte( int colID )
        {
            byte result = 0;

            Validate(colID);
            if(!_conn.Native.ResultSetGetByte(_natRS, (short)colID, &result))
            {
                _conn.RuntimeErrorCheck();
            }
            return result;
        }

        /// <summary>
        /// Returns the whole value of the column as an array of bytes,
        /// or null if the column is null.
        /// </summary>
        public unsafe byte[] GetBytes( int colID )
        {
            long length = 0;

            Validate(colID);
            // A null column returns null, not DBNull. A zero-length value returns an empty array
            // without a copy.
            if(IsDBNull(colID))
            {
                return null;
            }
            if(!_conn.Native.ResultSetGetBinaryLength(_natRS, (short)colID, &length))
            {
                _conn.RuntimeErrorCheck();
            }
            byte[] result = new byte[length];
            if(length > 0)
            {
                // The length is cast to int, so this path handles values up to Int32.MaxValue
                // bytes.
                GetBytes(colID, 0, result, 0, (int)length);
            }
            return result;
        }

        /// <summary>
        /// Copies part of the column value into a byte buffer.
        /// </summary>
        /// <returns>The number of bytes copied.</returns>
        public override unsafe long GetBytes( int colID, long srcOffset, byte[] dst, int dstOffset, int count )
        {
            long result = 0;
            bool ok;

            Validate(colID);
            if(dst != null)
            {
                // Offsets and count are checked only when a destination buffer is given. A null
                // destination is passed to the native call as is, with no checks.
                if(srcOffset > Int32.MaxValue || srcOffset < 0)
                {
                    throw new ULException(ULSQLCode.SQLE_INVALID_PARAMETER);
                }
                // The destination range must fit. For example, dstOffset 4 with count 8 needs a
                // buffer of at least 12 bytes.
                if(dstOffset < 0 || dstOffset + count > dst.Length)
                {
                    throw new ULException(ULSQLCode.SQLE_INVALID_PARAMETER);
                }
                if(count < 0)
                {
                    throw new ULException(ULSQLCode.SQLE_INVALID_PARAMETER);
                }
                fixed(byte* pDst = dst)
                {
                    ok = _conn.Native.ResultSetGetBytes(_natRS, (short)colID, srcOffset, pDst, dstOffset, count, &result);
                }
            }
            else
            {
                ok = _conn.Native.ResultSetGetBytes(_natRS, (short)colID, srcOffset, null, dstOffset, count, &result);
            }
            if(!ok)
            {
                _conn.RuntimeErrorCheck();
            }
            return result;
        }

        /// <summary>
        /// Not supported by UltraLite.
        /// </summary>
        public override char GetChar( int colID )
        {
            throw new ULException(ULSQLCode.SQLE_NOT_SUPPORTED_IN_ULTRALITE);
        }

        /// <summary>
        /// Copies part of the column value into a character buffer.
        /// </summary>
        /// <returns>The number of characters copied.</returns>
        public override unsafe long GetChars( int colID, long srcOffset, char[] dst, int dstOffset, int count )
        {
            long result = 0;
            bool ok;

            Validate(colID);
            if(dst != null)
            {
                if(srcOffset > Int32.MaxValue || srcOffset < 0)
                {
                    throw new ULException(ULSQLCode.SQLE_INVALID_PARAMETER);
                }
                if(dstOffset < 0 || dstOffset + count > dst.Length)
                {
                    throw new ULException(ULSQLCode.SQLE_INVALID_PARAMETER);
                }
                if(count < 0)
                {
                    throw new ULException(ULSQLCode.SQLE_INVALID_PARAMETER);
                }
                fixed(char* pDst = dst)
                {
                    ok = _conn.Native.ResultSetGetChars(_natRS, (short)colID, srcOffset, pDst, dstOffset, count, &result);
                    // A result one short of the requested count means the native copy used the
                    // last slot for its terminator. The missing character is read into a 2-slot
                    // scratch buffer, so there is room for one character plus its terminator. For
                    // example, with count 10, a first call returning 9 and an extra call returning
                    // 1, the total is 10.
                    if(ok && result == count - 1)
                    {
                        // the terminator took the last slot; fetch the final character separately
                        char[] extra = new char[2];
                        fixed(char* pExtra = extra)
                        {
                            long extraCount = 0;
                            // This read starts right after the characters already copied. It only
                            // counts when exactly one character comes back, so a column that
                            // really ended early is not extended.
                            ok = _conn.Native.ResultSetGetChars(_natRS, (short)colID, srcOffset + result, pExtra, 0, 2, &extraCount);
                            if(ok && extraCount == 1)
                            {
                                dst[dstOffset + result] = *pExtra;
                                result++;
                            }
                        }
                    }
                }
            }
            else
            {
                ok = _conn.Native.ResultSetGetChars(_natRS, (short)colID, srcOffset, null, dstOffset, count, &result);
            }
            if(!ok)
            {
                _conn.RuntimeErrorCheck();
            }
            return result;
        }

        /// <summary>
        /// Returns the value of the column as a DateTime.
        /// </summary>
        public override unsafe DateTime GetDateTime( int colID )
        {
            ULDateTime result = new ULDateTime();

            Validate(colID);
            if(!_conn.Native.ResultSetGetDateTime(_natRS, (short)colID, &result))
            {
                _conn.RuntimeErrorCheck();
            }
            return result.ToDateTime();
        }

        /// <summary>
        /// Returns the value of the column as a Decimal.
        /// </summary>
        public override decimal GetDecimal( int colID )
        {
            // Decimals are read as text and parsed with the invariant culture, so "12.50" parses
            // no matter what the current locale is. A null or unparsable value throws a conversion
            // error.
            string text = GetString(colID);
            if(text == null)
            {
                throw new ULException(ULSQLCode.SQLE_CONVERSION_ERROR);
            }
            try
            {
                return Decimal.Parse(text, CultureInfo.InvariantCulture);
            }
            catch(Exception)
            {
                throw new ULException(ULSQLCode.SQLE_CONVERSION_ERROR);
            }
        }

        /// <summary>
        /// Returns the value of the column as a Double.
        /// </summary>
        public override unsafe double GetDouble( int colID )
        {
            double result = 0;

            Validate(colID);
            if(!_conn.Native.ResultSetGetDouble(_natRS, (short)colID, &result))
            {
                _conn.RuntimeErrorCheck();
            }
            return result;
        }

        /// <summary>
        /// Returns the value of the column as a Single.
        /// </summary>
        public override unsafe float GetFloat( int colID )
        {
            float result = 0;

            Validate(colID);
            if(!_conn.Native.ResultSetGetFloat(_natRS, (short)colID, &result))
            {
                _conn.RuntimeErrorCheck();
            }
            return result;
        }

        /// <summary>
        /// Returns the value of the column as a Guid.
        /// </summary>
        public override unsafe Guid GetGuid( int colID )
        {
            // The native call fills exactly 16 bytes, and these are used in the byte order the
            // Guid(byte[]) constructor expects.
            byte[] bytes = new byte[16];

            Validate(colID);
            fixed(byte* pBytes = bytes)
            {
                if(!_conn.Native.ResultSetGetGuid(_natRS, (short)colID, pBytes))
                {
                    _conn.RuntimeErrorCheck();
                }
            }
            return new Guid(bytes);
        }

        /// <summary>
        /// Returns the value of the column as an Int16.
        /// </summary>
        public override unsafe short GetInt16( int colID )
        {
            short result = 0;

            Validate(colID);
            if(!_conn.Native.ResultSetGetInt16(_natRS, (short)colID, &result))
            {
                _conn.RuntimeErrorCheck();
            }
            return result;
        }

        /// <summary>
        /// Returns the value of the column as an Int32.
        /// </summary>
        public override unsafe int GetInt32( int colID )
        {
            int result = 0;

            Validate(colID);
            if(!_conn.Native.ResultSetGetInt32(_natRS, (short)colID, &result))
            {
                _conn.RuntimeErrorCheck();
            }
            return result;
        }

        /// <summary>
        /// Returns the value of the column as an Int64.
        /// </summary>
        public override unsafe long GetInt64( int colID )
        {
            long result = 0;

            Validate(colID);
            if(!_conn.Native.ResultSetGetInt64(_natRS, (short)colID, &result))
            {
                _conn.RuntimeErrorCheck();
            }
            return result;
        }

        /// <summary>
        /// Returns the value of the column as a String.
        /// </summary>
        public override unsafe string GetString( int colID )
        {
            long length = 0;

            Validate(colID);
            if(!_conn.Native.ResultSetGetStringLength(_natRS, (short)colID, &length))
            {
                _conn.RuntimeErrorCheck();
                // This return is reached only if RuntimeErrorCheck does not throw. The caller then
                // gets an empty string.
                return "";
            }
            // Values longer than 32767 characters are read through a raw char buffer instead of
            // the StringBuilder call. The extra slot holds the terminator. For example, a length
            // of 40000 gives a buffer of 40001.
            if(length > 32767)
            {
                char[] buffer = new char[length + 1];
                long copied = 0;
                string value;
                fixed(char* pBuffer = buffer)
                {
                    if(!_conn.Native.ResultSetGetChars(_natRS, (short)colID, 0, pBuffer, 0, (int)(length + 1), &copied))
                    {
                        _conn.RuntimeErrorCheck();
                    }
                    // This builds the string up to the first null character in the buffer, so the
                    // terminator written by the native copy ends it.
                    value = new string(pBuffer);
                }
                return value;
            }
            // The extra capacity leaves room for the native terminator. The capacity is passed as
            // the buffer size, so a length of 5 gives 6.
            StringBuilder sb = new StringBuilder((int)length + 1);
            if(!_conn.Native.ResultSetGetString(_natRS, (short)colID, sb, sb.Capacity))
            {
                _conn.RuntimeErrorCheck();
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns the value of the column as a TimeSpan.
        /// </summary>
        public unsafe TimeSpan GetTimeSpan( int colID )
        {
            ULDateTime result = new ULDateTime();

            Validate(colID);
            if(!_conn.Native.ResultSetGetDateTime(_natRS, (short)colID, &result))
            {
                _conn.RuntimeErrorCheck();
            }
            return result.ToTimeSpan();
        }

        /// <summary>
        /// Returns the value of the column as a UInt16.
        /// </summary>
        [CLSCompliant(false)]
        public unsafe ushort GetUInt16( int colID )
        {
            ushort result = 0;

            Validate(colID);
            if(!_conn.Native.ResultSetGetUInt16(_natRS, (short)colID, &result))
            {
                _conn.RuntimeErrorCheck();
            }
            return result;
        }

        /// <summary>
        /// Returns the value of the column as a UInt32.
        /// </summary>
        [CLSCompliant(false)]
        public unsafe uint GetUInt32( int colID )
        {
            uint result = 0;

            Validate(colID);
            if(!_conn.Native.ResultSetGetUInt32(_natRS, (short)colID, &result))
            {
                _conn.RuntimeErrorCheck();
            }
            return result;
        }

        /// <summary>
        /// Returns the value of the column as a UInt64.
        /// </summary>
        [CLSCompliant(false)]
        public unsafe ulong GetUInt64( int colID )
        {
            ulong result = 0;

            Validate(colID);
            if(!_conn.Native.ResultSetGetUInt64(_natRS, (short)colID, &result))
            {
                _conn.RuntimeErrorCheck();
            }
            return result;
        }

        /// <summary>
        /// Returns the value of the column in its native format.
        /// </summary>
        public override object GetValue( int colID )
        {
            Validate(colID);
            if(IsDBNull(colID))
            {
                return DBNull.Value;
            }
            // The CLR type returned follows the column's ULDbType. Types not listed, such as
            // character columns, are returned as strings.
            switch(_schema.GetColumnULDbType(colID))
            {
                case ULDbType.Integer:
                    return GetInt32(colID);
                case ULDbType.UnsignedInt:
                    return GetUInt32(colID);
                case ULDbType.SmallInt:
                    return GetInt16(colID);
                case ULDbType.UnsignedSmallInt:
                    return GetUInt16(colID);
                case ULDbType.BigInt:
                    return GetInt64(colID);
                case ULDbType.UnsignedBigInt:
                    return GetUInt64(colID);
                case ULDbType.TinyInt:
                    return GetByte(colID);
                case ULDbType.Bit:
                    return GetBoolean(colID);
                case ULDbType.DateTime:
                // Date columns come back as a DateTime. Time columns come back as a TimeSpan
                // holding only the time of day.
                case ULDbType.Date:
                    return GetDateTime(colID);
                case ULDbType.Time:
                    return GetTimeSpan(colID);
                case ULDbType.Double:
                    return GetDouble(colID);
                case ULDbType.Float:
                    return GetFloat(colID);
                case ULDbType.Decimal:
                    return GetDecimal(colID);
                case ULDbType.Binary:
                case ULDbType.LongBinary:
                    return GetBytes(colID);
                case ULDbType.UniqueIdentifier:
                    return GetGuid(colID);
                default:
                    return GetString(colID);
            }
        }

        /// <summary>
        /// Fills the array with the values of the current row.
        /// </summary>
        /// <returns>The number of values copied.</returns>
        public override int GetValues( object[] values )
        {
            // A null or empty array both throw ArgumentNullException.
            if(values == null || values.Length < 1)
            {
                throw new ArgumentNullException("values");
            }
            // Fills at most FieldCount entries. Any extra array slots are left untouched.
            int count = values.Length;
            if(count > FieldCount)
            {
                count = FieldCount;
            }
            if(count < 1)
            {
                return 0;
            }
            for(int i = 0; i < count; i++)
            {
                values[i] = GetValue(i);
            }
            return count;
        }

        /// <summary>
        /// Gets a value indicating whether the column contains non-existent or
        /// missing values.
        /// </summary>
        /// <param name="colID">The zero-based column ordinal.</param>
        /// <returns>True if the specified column is equivalent to
        /// <see cref="T:System.DBNull"/>; otherwise false.</returns>
        public override unsafe bool IsDBNull( int colID )
        {
            byte result = 0;

            Validate(colID);
            if(!_conn.Native.ResultSetIsNull(_natRS, (short)colID, &result))
            {
                _conn.RuntimeErrorCheck();
            }
            return result == 1;
        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        public override bool NextResult()
        {
            return false;
        }

        /// <summary>
        /// Advances the data reader to the next record.
        /// </summary>
        public override bool Read()
        {
            return MoveNext();
        }

        public override System.Collections.IEnumerator GetEnumerator()
        {
            return new DREnumerator(this);
        }

        /// <summary>Enumerator (of sorts) for the ULDataReader</summary>
		internal sealed class DREnumerator : System.Collections.IEnumerator
		{	
			/// <summary>
			/// Current is the reader itself, not a copy of the row. Each MoveNext advances the
			/// reader, so enumerating uses up its rows and the enumeration cannot be restarted.
			/// </summary>
			private ULDataReader _dataReader;

			/// <summary>Constructor</summary>
			public DREnumerator( ULDataReader dataReader )
			{
				_dataReader = dataReader;
			}

			/// <summary>Reset is not supported</summary>
			public void Reset()
			{
				throw new System.NotSupportedException();
			}

			/// <summary>The value to which the enumerator is currently pointing</summary>
			public object Current
			{
				get{ return _dataReader; }
			}

			/// <summary>Move the enumerator to the next value in the collection</summary>
			public bool MoveNext()
			{
				return _dataReader.Read();
			}
		}

        #endregion

        #region ULDataReader methods
        /// <summary>
        /// Returns the number of rows in the result set
        /// </summary>
        public int RowCount
        {
            get
            {
                // A threshold of 0 forces a full count.
                return GetRowCount( 0 );
            }
        }

        public ULCursorSchema Schema { 
            get                               
            { 
                return _schema; 
            } 
        }
        /// <summary>
        /// True if the data reader is currently before the first record.
        /// </summary>
        public unsafe bool IsBOF
        {
            get
            {
                byte result = 0;

                Validate();
                if(!_conn.Native.ResultSetIsBeforeFirst(_natRS, &result))
                {
                    _conn.RuntimeErrorCheck();
                }
                return result == 1;
            }
        }

        /// <summary>
        /// True if the data reader is currently after the last record.
        /// </summary>
        public unsafe bool IsEOF
        {
            get
            {
                byte result = 0;

                Validate();
                if(!_conn.Native.ResultSetIsAfterLast(_natRS, &result))
                {
                    _conn.RuntimeErrorCheck();
                }
                return result == 1;
            }
        }
						
		/// <summary>
		/// Returns the current row count, passing the given threshold to the
		/// database; specifying 0 will force a count.
		/// </summary>
		/// <param name="threshold">The threshold to force a count on.</param>
		/// <returns>The number of rows in the data reader.</returns>
		public unsafe int GetRowCount( int threshold )
        {
            int result = 0;

            Validate();
            // The threshold is passed to the native call unchanged. See the summary above for how
            // 0 is handled.
            if(!_conn.Native.ResultSetGetRowCount(_natRS, threshold, &result))
            {
                _conn.RuntimeErrorCheck();
            }
			return result;
		}
		/// <summary>
		/// Move the row pointer to the position immediately prior to the first row.
		/// </summary>
		public void MoveBeforeFirst()
        {
            Validate();
            if(!_conn.Native.ResultSetBeforeFirst(_natRS))
            {
                _conn.RuntimeErrorCheck();
            }
		}
		/// <summary>
		/// Move the row pointer to the position immediately after the last row.
		/// </summary>
		public void MoveAfterLast()
        {
            Validate();
            if(!_conn.Native.ResultSetAfterLast(_natRS))
            {
                _conn.RuntimeErrorCheck();
            }
		}
		/// <summary>
		/// Move the row pointer to the position of the first row.
		/// </summary>
		/// <returns>True if the move succeeded; false if there is no first row.</returns>
		public unsafe bool MoveFirst()
        {
            byte result = 0;

            Validate();
            if(!_conn.Native.ResultSetFirst(_natRS, &result))
            {
                _conn.RuntimeErrorCheck();
            }
			return result == 1;
		}
		/// <summary>
		/// Move the row pointer to the position of the last row.
		/// </summary>
		/// <returns>True if the move succeeded; false if there is no last row.</returns>
		public unsafe bool MoveLast()
        {
            byte result = 0;

            Validate();
            if(!_conn.Native.ResultSetLast(_natRS, &result))
            {
                _conn.RuntimeErrorCheck();
            }
			return result == 1;
		}
		/// <summary>
		/// Move the row pointer to the position of the next row.
		/// </summary>
		/// <returns>True if the move succeeded; false if there is no next row.</returns>
		public unsafe bool MoveNext()
        {
            byte result = 0;

            Validate();
            // Read and the enumerator both move through here, so any change applies to all three.
            if(!_conn.Native.ResultSetNext(_natRS, &result))
            {
                _conn.RuntimeErrorCheck();
            }
			return result == 1;
		}
		/// <summary>
		/// Move the row pointer to the position of the previous row.
		/// </summary>
		/// <returns>True if the move succeeded; false if there is no previous row.</returns>
		public unsafe bool MovePrevious()
        {
            byte result = 0;

            Validate();
            if(!_conn.Native.ResultSetPrevious(_natRS, &result))
            {
                _conn.RuntimeErrorCheck();
            }
			return result == 1;
		}
		/// <summary>
		/// Move the row pointer n positions.
		/// </summary>
		/// <param name="offset">Moves the current row by the specified offset. +2 moves twice to the next row, -1 moves to the previous row.</param>
		/// <returns>True if the move succeeded; false if there is no relative row.</returns>
		public unsafe bool MoveRelative( int offset )
        {
            byte result = 0;

            Validate();
            // The offset is relative to the current row. +2 skips one row and -1 goes back one. A
            // false result means the target row does not exist.
            if(!_conn.Native.ResultSetRelative(_natRS, offset, &result))
            {
                _conn.RuntimeErrorCheck();
            }
			return result == 1;
		}
        #endregion

        #region IListSource overridden methods

        bool IListSource.ContainsListCollection
        {
            get
            {
                return false;
            }
        }

        IList IListSource.GetList( )
        {
            // This is null when the reader was created with SchemaOnly.
            return (IList)_lsbase;
        }
        #endregion  
     }

    #region ULDateTime

    // WARNING
    // changes to this type will require changes to the et4l/native/ulnetndp/ULDataReader.cpp

    // data type for marshalling a date/time value between managed and unmanaged code
    struct ULDateTime
    {
        public UInt16 year;
        public UInt16 month;
        public UInt16 day;
        public UInt16 hour;
        public UInt16 minute;
        public UInt16 second;
        public UInt16 millisecond;

        public DateTime ToDateTime()
        {
            // Throws ArgumentOutOfRangeException when the native fields do not form a valid date,
            // for example a month of 0.
            return new DateTime( this.year, this.month, this.day, this.hour, this.minute, this.second, this.millisecond );
        }
        /// <summary>
        /// Each DateTime part fits in UInt16. The year is at most 9999.
        /// </summary>
        public void FromDateTime(DateTime src)
        {
            this.year = (UInt16)src.Year;
            this.month = (UInt16)src.Month;
            this.day = (UInt16)src.Day;
            this.hour = (UInt16)src.Hour;
            this.minute = (UInt16)src.Minute;
            this.second = (UInt16)src.Second;
            this.millisecond = (UInt16)src.Millisecond;
        }
        public TimeSpan ToTimeSpan()
        {
            // Keeps only the time of day. For example, 14:30:05.250 on any date gives a TimeSpan
            // of 14:30:05.250. The date part is dropped by taking ticks modulo one day.
            return new TimeSpan(this.ToDateTime().Ticks % TimeSpan.TicksPerDay);
        }
        public void FromTimeSpan(TimeSpan src)
        {
            // copy the ticks from the time portion of the datetime into a new datetime only the time part can be filled in
            System.DateTime dtSrc = new System.DateTime(src.Ticks);
            
            // move the date part forward one year to avoid problems at the beginning of time        
            dtSrc = dtSrc.AddYears(1969);
            
            // finish filling in the fields
            FromDateTime(dtSrc);
        }
    }

    #endregion
}
