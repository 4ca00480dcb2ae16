namespace iAnywhere.Data.UltraLite
{
    using System;
    using System.Data;
    using System.Globalization;

	public class ULResultSet : ULDataReader
	{
		internal ULResultSet( ULConnection conn, CommandBehavior cmdBehavior, ULCommand parent, IntPtr natRS, ULCursorSchema schema )
        : base( conn, cmdBehavior, parent, natRS, schema )
        {
        }

        //! Appends the specified bytes to value in the column.
        public unsafe void AppendBytes( int colID, byte[] val, int srcOffset, int count )
        {
            Validate( colID );

            // The range is checked here so the native call never reads past the end of the pinned
            // array.
            if( val == null || srcOffset < 0 || count < 0 || ( srcOffset + count ) > val.Length )
                throw new ULException( ULSQLCode.SQLE_INVALID_PARAMETER );
            
            bool success;

            // The array is pinned only for the native call, so the GC cannot move it while native
            // code reads from it.
            fixed( byte* val_ = val )
            {
                success = _conn.Native.ResultSetAppendBytes( _natRS, (short) colID, val_, srcOffset, count );
            }
            
            if( !success )
                _conn.RuntimeErrorCheck();
        }

        //! Appends the specified characters to the value in the column.
        public unsafe void AppendChars( int colID, char[] val, int srcOffset, int count )
        {
            Validate( colID );

            if( val == null || srcOffset < 0 || count < 0 || ( srcOffset + count ) > val.Length )
                throw new ULException( ULSQLCode.SQLE_INVALID_PARAMETER );
            
            bool success;

            fixed( char* val_ = val )
            {
                success = _conn.Native.ResultSetAppendChars( _natRS, (short) colID, val_, srcOffset, count );
            }
            
            if( !success )
                _conn.RuntimeErrorCheck();
        }
        
        //! Deletes the current row
        public void Delete()
        {
            Validate();
            
            if( !_conn.Native.ResultSetDelete( _natRS ) )
                _conn.RuntimeErrorCheck();
            
            // Delete and Update commit when the connection is in autocommit mode; the setter
            // methods never commit.
            _conn.AutoCommit();
        }
        
        //! Sets the specified value in the column
        public void SetBoolean( int colID, bool val )
        {
            Validate( colID );

            if( !_conn.Native.ResultSetSetBool( _natRS, (short) colID, val ) )
                _conn.RuntimeErrorCheck();
        }

        //! Sets the specified value in the column
        public void SetByte( int colID, byte val )
        {
            Validate( colID );
            
            if( !_conn.Native.ResultSetSetByte( _natRS, (short) colID, val ) )
                _conn.RuntimeErrorCheck();
        }
        
        //! Sets the specified value in the column
        public unsafe void SetBytes( int colID, byte[] val )
        {
            Validate( colID );
			
			bool ok;
			
			fixed( byte* val_ = val )
			{
				// Values longer than 32767 bytes are written in two steps: the column is set to
				// empty with length 0, then the bytes are appended. A failed first step skips the
				// append.
				if( val.Length > 32767 )
				{
					ok = _conn.Native.ResultSetSetBytes( _natRS, (short) colID, val_, 0 );

                    if( ok )
                        ok = _conn.Native.ResultSetAppendBytes( _natRS, (short) colID, val_, 0, val.Length );
				}
				else
				{
					ok = _conn.Native.ResultSetSetBytes( _natRS, (short) colID, val_, val.Length );
				}
            }
			
            if( ! ok )
                _conn.RuntimeErrorCheck();
        }

        //! Sets the value in the column to be DBNull.
        public void SetDBNull( int colID )
        {
            Validate( colID );

            if( !_conn.Native.ResultSetSetNull( _natRS, (short) colID ) )
                _conn.RuntimeErrorCheck();
        }

        //! Sets the specified value in the column
        public unsafe void SetDateTime( int colID, DateTime val )
        {
            Validate( colID );
            ULDateTime _ulval = new ULDateTime();
            _ulval.FromDateTime( val );
            
            if( !_conn.Native.ResultSetSetDateTime( _natRS, (short) colID, &_ulval ) )
                _conn.RuntimeErrorCheck();
        }

        //! Sets the specified value in the column
        public void SetDecimal( int colID, decimal val )
        {
            // The invariant culture keeps "." as the decimal separator whatever the thread culture
            // is, for example 1.5 is written as "1.5".
            string str = val.ToString( CultureInfo.InvariantCulture );
            SetString( colID, str );
        }

        //! Sets the specified value in the column
        public void SetDouble( int colID, double val )
        {
            Validate( colID );

            if( !_conn.Native.ResultSetSetDouble( _natRS, (short) colID, val ) )
                _conn.RuntimeErrorCheck();
        }

        //! Sets the specified value in the column
        public void SetFloat( int colID, float val )
        {
            Validate( colID );
            
            if( !_conn.Native.ResultSetSetFloat( _natRS, (short) colID, val ) )
                _conn.RuntimeErrorCheck();
        }
        
        //! Sets the specified value in the column
        public unsafe void SetGuid( int colID, Guid val )
        {
            Validate( colID );

            // This uses Guid.ToByteArray order, in which the first three fields are little-endian.
            byte[] _ulval = val.ToByteArray();
            bool success;

            fixed( byte* _ulval_ = _ulval )
            {
                success = _conn.Native.ResultSetSetGuid( _natRS, (short) colID, _ulval_ );
            }
            
            if( !success )
                _conn.RuntimeErrorCheck();
        }

        //! Sets the specified value in the column
        public void SetInt16( int colID, short val )
        {
            Validate( colID );

            if( !_conn.Native.ResultSetSetInt16( _natRS, (short) colID, val ) )
                _conn.RuntimeErrorCheck();
        }

        //! Sets the specified value in the column
        public void SetInt32( int colID, int val )
        {
            Validate( colID );

            if( !_conn.Native.ResultSetSetInt32( _natRS, (short) colID, val ) )
                _conn.RuntimeErrorCheck();
        }

        //! Sets the specified value in the column
        public void SetInt64( int colID, long val )
        {
            Validate( colID );

            if( !_conn.Native.ResultSetSetInt64( _natRS, (short) colID, val ) )
                _conn.RuntimeErrorCheck();
        }
        
        //! Sets the specified value in the column
        public unsafe void SetString( int colID, string val )
        {
            Validate( colID );

            bool ok;

			// This mirrors SetBytes: strings longer than 32767 characters are cleared, then
			// appended from a char array.
			if( val.Length > 32767 )
			{
                ok = _conn.Native.ResultSetSetString( _natRS, (short) colID, "" );

                if( ok )
                {
					fixed( char* val_ = val.ToCharArray() )
					{
                        ok = _conn.Native.ResultSetAppendChars( _natRS, (short) colID, val_, 0, val.Length );
                    }
				}
			}
			else
			{
                ok = _conn.Native.ResultSetSetString( _natRS, (short) colID, val );
			}

            if( !ok )
                _conn.RuntimeErrorCheck();
        }
        
        //! Sets the specified value in the column
        public unsafe void SetTimeSpan( int colID, TimeSpan val )
        {
            Validate( colID );

            ULDateTime _ulval = new ULDateTime();

            _ulval.FromTimeSpan( val );
            
            if( !_conn.Native.ResultSetSetDateTime( _natRS, (short) colID, &_ulval ) )
                _conn.RuntimeErrorCheck();
        }

        //! Sets the value in the column to its default value.
        public void SetToDefault( int colID )
        {
            Validate( colID );

            if( !_conn.Native.ResultSetSetDefault( _natRS, (short) colID ) )
                _conn.RuntimeErrorCheck();
        }
        
        //! Sets the specified value in the column
        [CLSCompliant( false )]
        public void SetUInt16( int colID, ushort val )
        {
            Validate( colID );

            if( !_conn.Native.ResultSetSetUInt16( _natRS, (short) colID, val ) )
                _conn.RuntimeErrorCheck();
        }

        //! Sets the specified value in the column
        [CLSCompliant( false )]
        public void SetUInt32( int colID, uint val )
        {
            Validate( colID );

            if( !_conn.Native.ResultSetSetUInt32( _natRS, (short) colID, val ) )
                _conn.RuntimeErrorCheck();
        }
        
        //! Sets the specified value in the column
        [CLSCompliant( false )]
        public void SetUInt64( int colID, ulong val )
        {
            Validate( colID );

            if( ! _conn.Native.ResultSetSetUInt64( _natRS, (short) colID, val ) )
                _conn.RuntimeErrorCheck();
        }
        

        //! Begins the update process for the current row.
        public void UpdateBegin()
        {
            Validate( );
            
            bool success = _conn.Native.ResultSetUpdateBegin( _natRS );
            
            if( ! success )
                _conn.RuntimeErrorCheck();
        }
        
        //! Completes the update process for the current row.
        public void Update()
        {
            Validate( );
            
            bool success = _conn.Native.ResultSetUpdate( _natRS );
            
            if( ! success )
                _conn.RuntimeErrorCheck();
            
            _conn.AutoCommit();
        }
	}
}
