using System;

namespace iAnywhere.UltraLite
{
	/// <summary>
	/// <para>
	/// The <c>Table</c> class is responsible for the definition of a result set
	/// of an UltraLite table and the rows that comprise it.
	/// </para>
	/// <para>
	/// A <c>Table</c> instance represents an UltraLite table cursor, and all movement
	/// operations on result rows are defined in class <see cref="Cursor"/>. The <c>Table</c> class
	/// represents an UltraLite persistent storage table.
	/// </para>
	/// <para>
	/// For example, the following C# program opens a table, moves the cursor forward
	/// along the index, and inserts a new row.
	/// </para>
	/// <code>
	///	using System;
	///	using iAnywhere.UltraLite;
	///
	///	class Sample {
	///		public static void Main( string[] args ) {
	///			UltraLiteConnection conn;
	///			conn = new UltraLiteConnection( "uid=DBA;pwd=sql;dbf=u.udb" );
	///			conn.Open();
	///		
	///			Table cust = conn.OpenTable("customer");
	///			cust.GetIndexSchema().SetActiveIndex("pk_customer");
	///			cust.LookupBegin();
	///			while (cust.LookupForward()) {
	///				System.Console.Write("ID = " + cust.GetInt(0));
	///				System.Console.Write(" MyID = " + cust.GetInt(1));
	///				System.Console.Write(" Name = " + cust.GetString(2));
	///				System.Console.Write(" Address = " + cust.GetString(3));
	///				System.Console.Write(" Last Purchase = " + cust.GetTimestamp(4));
	///				System.Console.WriteLine("");
	///			}
	///	
	///			cust.InsertBegin();
	///			cust.SetInt( 0, 300213);
	///			cust.SetString(1, "New Customer");
	///			cust.SetString(2, "550 Town Ave.");
	///			cust.SetTimestamp(3, DateTime.Now);
	///			cust.Insert();
	///			cust.Close();
	///		}
	///	}	
	/// </code>
	/// <para>
	/// <c>Table</c> objects are obtained by calling 
	/// <see cref="Connection.OpenTable(string)"> Connection.OpenTable</see>.
	/// </para>
	/// </summary>
	/// <seealso cref="TableSchema"/>
	
	[CLSCompliant(false)]
	public class Table : Cursor  {

		private TableSchema _schema;

		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_LookupBegin")]
		static private extern void ULNET_Table_LookupBegin( int key );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_LookupBegin")]
		static private extern void ULNETC_Table_LookupBegin( int key );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_LookupForward")]
		static private extern SQLCode ULNET_Table_LookupForward( 
			int key,
			short numColumns );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_LookupForward")]
		static private extern SQLCode ULNETC_Table_LookupForward( 
			int key,
			short numColumns );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_LookupBackward")]
		static private extern SQLCode ULNET_Table_LookupBackward( 
			int key,
			short numColumns );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_LookupBackward")]
		static private extern SQLCode ULNETC_Table_LookupBackward( 
			int key,
			short numColumns );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_FindBegin")]
		static private extern void ULNET_Table_FindBegin( 
			int key );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_FindBegin")]
		static private extern void ULNETC_Table_FindBegin( 
			int key );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_FindFirst")]
		static private extern SQLCode ULNET_Table_FindFirst( 
			int key,
			short numColumns );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_FindFirst")]
		static private extern SQLCode ULNETC_Table_FindFirst( 
			int key,
			short numColumns );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_FindLast")]
		static private extern SQLCode ULNET_Table_FindLast( 
			int key,
			short numColumns );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_FindLast")]
		static private extern SQLCode ULNETC_Table_FindLast( 
			int key,
			short numColumns );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_FindNext")]
		static private extern SQLCode ULNET_Table_FindNext( 
			int key,
			short numColumns );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_FindNext")]
		static private extern SQLCode ULNETC_Table_FindNext( 
			int key,
			short numColumns );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_FindPrevious")]
		static private extern SQLCode ULNET_Table_FindPrevious( 
			int key,
			short numColumns );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_FindPrevious")]
		static private extern SQLCode ULNETC_Table_FindPrevious( 
			int key,
			short numColumns );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_Truncate")]
		static private extern SQLCode ULNET_Table_Truncate( 
			int key,
			int autoKey );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_Truncate")]
		static private extern SQLCode ULNETC_Table_Truncate( 
			int key,
			int autoKey );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_DeleteAllRows")]
		static private extern SQLCode ULNET_Table_DeleteAllRows( 
			int key,
			int autoKey );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_DeleteAllRows")]
		static private extern SQLCode ULNETC_Table_DeleteAllRows( 
			int key,
			int autoKey );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_Delete")]
		static private extern SQLCode ULNET_Table_Delete( 
			int key,
			int autoKey );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_Delete")]
		static private extern SQLCode ULNETC_Table_Delete( 
			int key,
			int autoKey );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_InsertBegin")]
		static private extern SQLCode ULNET_Table_InsertBegin( int key );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_InsertBegin")]
		static private extern SQLCode ULNETC_Table_InsertBegin( int key );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_Insert")]
		static private extern SQLCode ULNET_Table_Insert( 
			int key,
			int autoKey );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_Insert")]
		static private extern SQLCode ULNETC_Table_Insert( 
			int key,
			int autoKey );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_UpdateBegin")]
		static private extern SQLCode ULNET_Table_UpdateBegin( int key );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_UpdateBegin")]
		static private extern SQLCode ULNETC_Table_UpdateBegin( int key );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_Update")]
		static private extern SQLCode ULNET_Table_Update( 
			int key,
			int autoKey );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_Update")]
		static private extern SQLCode ULNETC_Table_Update( 
			int key,
			int autoKey );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_SetToDefault")]
		static private extern SQLCode ULNET_Table_SetToDefault( 
			int key,
			short columnID );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_SetToDefault")]
		static private extern SQLCode ULNETC_Table_SetToDefault( 
			int key,
			short columnID );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_SetString")]
		static private extern unsafe SQLCode ULNET_Table_SetString( 
			int key,
			short columnID,
			char * val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_SetString")]
		static private extern unsafe SQLCode ULNETC_Table_SetString( 
			int key,
			short columnID,
			char * val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_SetUUID")]
		static private extern SQLCode ULNET_Table_SetUUID( 
			int key,
			short columnID,
			byte[] val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_SetUUID")]
		static private extern SQLCode ULNETC_Table_SetUUID( 
			int key,
			short columnID,
			byte[] val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_SetShort")]
		static private extern SQLCode ULNET_Table_SetShort( 
			int key,
			short columnID,
			short val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_SetShort")]
		static private extern SQLCode ULNETC_Table_SetShort( 
			int key,
			short columnID,
			short val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_SetInt")]
		static private extern SQLCode ULNET_Table_SetInt( 
			int key,
			short columnID,
			int val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_SetInt")]
		static private extern SQLCode ULNETC_Table_SetInt( 
			int key,
			short columnID,
			int val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_SetLong")]
		static private extern unsafe SQLCode ULNET_Table_SetLong( 
			int key,
			short columnID,
			long *val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_SetLong")]
		static private extern unsafe SQLCode ULNETC_Table_SetLong( 
			int key,
			short columnID,
			long *val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_SetUShort")]
		static private extern SQLCode ULNET_Table_SetUShort( 
			int key,
			short columnID,
			ushort val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_SetUShort")]
		static private extern SQLCode ULNETC_Table_SetUShort( 
			int key,
			short columnID,
			ushort val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_SetUInt")]
		static private extern SQLCode ULNET_Table_SetUInt( 
			int key,
			short columnID,
			uint val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_SetUInt")]
		static private extern SQLCode ULNETC_Table_SetUInt( 
			int key,
			short columnID,
			uint val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_SetULong")]
		static private extern unsafe SQLCode ULNET_Table_SetULong( 
			int key,
			short columnID,
			ulong *val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_SetULong")]
		static private extern unsafe SQLCode ULNETC_Table_SetULong( 
			int key,
			short columnID,
			ulong *val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_SetFloat")]
		static private extern unsafe SQLCode ULNET_Table_SetFloat( 
			int key,
			short columnID,
			float *val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_SetFloat")]
		static private extern unsafe SQLCode ULNETC_Table_SetFloat( 
			int key,
			short columnID,
			float *val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_SetDouble")]
		static private extern unsafe SQLCode ULNET_Table_SetDouble( 
			int key,
			short columnID,
			double *val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_SetDouble")]
		static private extern unsafe SQLCode ULNETC_Table_SetDouble( 
			int key,
			short columnID,
			double *val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_SetBoolean")]
		static private extern SQLCode ULNET_Table_SetBoolean( 
			int key,
			short columnID,
			bool val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_SetBoolean")]
		static private extern SQLCode ULNETC_Table_SetBoolean( 
			int key,
			short columnID,
			bool val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_SetTimestamp")]
		static private extern unsafe SQLCode ULNET_Table_SetTimestamp( 
			int key,
			int connKey,
			short columnID,
			long *val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_SetTimestamp")]
		static private extern unsafe SQLCode ULNETC_Table_SetTimestamp( 
			int key,
			int connKey,
			short columnID,
			long *val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_SetTime")]
		static private extern unsafe SQLCode ULNET_Table_SetTime( 
			int key,
			int connKey,
			short columnID,
			long *val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_SetTime")]
		static private extern unsafe SQLCode ULNETC_Table_SetTime( 
			int key,
			int connKey,
			short columnID,
			long *val );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_SetBytes")]
		static private extern SQLCode ULNET_Table_SetBytes( 
			int key,
			short colID,
			byte[] val,
			int len );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_SetBytes")]
		static private extern SQLCode ULNETC_Table_SetBytes( 
			int key,
			short colID,
			byte[] val,
			int len );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_AppendBytes")]
		static private extern SQLCode ULNET_Table_AppendBytes( 
			int key,
			short columnID,
			byte[] val,
			int srcOffset,
			int count );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_AppendBytes")]
		static private extern SQLCode ULNETC_Table_AppendBytes( 
			int key,
			short columnID,
			byte[] val,
			int srcOffset,
			int count );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_AppendChars")]
		static private extern unsafe SQLCode ULNET_Table_AppendChars( 
			int key,
			short columnID,
			char *val,
			int srcOffset,
			int count );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_AppendChars")]
		static private extern unsafe SQLCode ULNETC_Table_AppendChars( 
			int key,
			short columnID,
			char *val,
			int srcOffset,
			int count );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", 
			 EntryPoint="ULNET_Table_SetNull")]
		static private extern SQLCode ULNET_Table_SetNull( 
			int key,
			short columnID );
		//--------------------------------------------------------------------
		[System.Runtime.InteropServices.DllImport("ulnetclient9.dll", 
			 EntryPoint="ULNETC_Table_SetNull")]
		static private extern SQLCode ULNETC_Table_SetNull( 
			int key,
			short columnID );
		//--------------------------------------------------------------------
		
		/// <summary>
		/// Protected constructor allows subclassing of cursor. This constructor can 
		/// also be used to create a <c>Table</c> object based on a <c>TableSchema</c> object.
		/// </summary>
		/// <param name="conn">the connection object to use when creating the cursor.</param>
		/// <param name="tableSchemaSlot">the slot the result occupies on the connection in which it was created.</param>
		/// <seealso cref="Cursor"/>
		internal Table(Connection conn, int tableSchemaSlot) : base(conn) {
			// The schema is opened before any cursor work because Open passes _schema._jniSlot to
			// the native open call and TableThrowException reads column names and types from it.
			_schema = new TableSchema();
			_schema.Open(conn, tableSchemaSlot);
		}

		/// <summary>
		/// The <c>Open</c> method opens a native table by having the UltraLite engine
		/// open all the result set tables required to hold the results of the
		/// statement execution. 
		/// </summary>
		/// <remarks>
		/// <para>
		/// Once the <c>Open</c> method has executed you can begin to move forward and
		/// backward in the result sets by using the cursor navigation methods.
		/// </para>
		/// <para>
		/// When done using the result set, you should close it by calling the <c>Close</c>
		/// method. Before executing another SQL statement, you must close all 
		/// result sets obtained on the connection object.
		/// </para>
		/// </remarks>
		/// <exception cref="SQLException">Exception thrown if the result set unable to be opened.</exception>
		public unsafe void Open() {
			// A nonzero key for the current slot means this cursor already holds a native table.
			// Opening again would orphan that table, so the call is refused.
			int key;
			if( DatabaseManager._nonClient )
			  key = Connection.ULNET_Con_GetKey( _conn._jniKey, _jniSlot, true );
			else
			  key = Connection.ULNETC_Con_GetKey( _conn._jniKey, _jniSlot, true );
			if( key != 0 )
				throw new SQLException( SQLCode.SQLE_CURSOR_ALREADY_OPEN, null, null, null );

			// This check comes after the key lookup above, so a closed connection is only reported
			// here once the "already open" test has passed.
			if( _conn._jniKey == 0 )
				throw new SQLException( SQLCode.SQLE_CONNECTION_NOT_FOUND, null, null, null );
			
			int rc;
			// Native open calls are serialized on the connection object, so two cursors sharing a
			// connection do not open tables on it at the same time.
			lock(_conn)
			{
				if( DatabaseManager._nonClient )
				  rc = Connection.ULNET_Con_OpenTable( _conn._jniKey, _schema._jniSlot, null);
				else
				  rc = Connection.ULNETC_Con_OpenTable( _conn._jniKey, _schema._jniSlot, null);
			}
			
			// A non-negative result is the new slot on the connection. A negative result is an
			// SQLCode error value, so the slot is only recorded on success.
			if( rc >= 0 ) {
				_jniSlot = rc;
				// doOpen runs only after _jniSlot has been set, because getNativeKey resolves the
				// native table through that slot.
				doOpen();
			} else {
				SQLCode code = (SQLCode)rc;
				throw new SQLException(code, null, null, null );
			}
		}

		/// <summary>
		/// The <c>Open</c> method opens a native table by having the UltraLite engine
		/// open all the result set tables required to hold the results of the
		/// statement execution. It allows the selection of a specific index to
		/// determine the sort order for the result set.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Once the <c>Open</c> method has executed you can begin to move forward and
		/// backward in the result sets by using the cursor navigation methods.
		/// </para>
		/// <para>
		/// When done using the result set, you should close it by calling the <c>Close</c>
		/// method. Before executing another SQL statement, you must close all 
		/// result sets obtained on the connection object.
		/// </para>
		/// </remarks>
		/// <param name="index">the name of the index to use for the selected table.</param>
		/// <exception cref="SQLException">Exception thrown if the result set unable to be opened.</exception>
		/// <exception cref="SQLException">Exception thrown if the index specified does not exist.</exception>
		public void Open( String index ) {
			// A null index name means the table's default order, handled by the parameterless
			// overload.
			if(index == null) {
				Open();
				return;
			}

			int key;
			if( DatabaseManager._nonClient )
			  key = Connection.ULNET_Con_GetKey( _conn._jniKey, _jniSlot, true );
			else
			  key = Connection.ULNETC_Con_GetKey( _conn._jniKey, _jniSlot, true );
			if( key != 0 )
				throw new SQLException( SQLCode.SQLE_CURSOR_ALREADY_OPEN, null, null, null );

			if( _conn._jniKey == 0 )
				throw new SQLException( SQLCode.SQLE_CONNECTION_NOT_FOUND, null, null, null );
			
			int rc;
			unsafe {
				// The string is passed as a null-terminated char buffer that is pinned for the
				// whole native call, so the collector cannot move it while native code reads it.
				fixed( char *idx = ValueSupport.ToNullArray(index) ) {
					lock(_conn)
					{
						if( DatabaseManager._nonClient )
							rc = Connection.ULNET_Con_OpenTable( _conn._jniKey, _schema._jniSlot, idx );
						else
							rc = Connection.ULNETC_Con_OpenTable( _conn._jniKey, _schema._jniSlot, idx );
					}
				}
			}
			if( rc >= 0 ) {
				_jniSlot = rc;
				doOpen();
			} else {
				SQLCode code = (SQLCode)rc;
				// Only a missing index reports the index name back to the caller, so the message
				// can say which name failed.
				if( code == SQLCode.SQLE_INDEX_NOT_FOUND)
				{
					throw new SQLException( code, index, null, null );
				}
				throw new SQLException(code, null, null, null );
			}
		}

		/// <summary>
		/// The <c>LookupBegin</c> method prepares the result set to search for rows that
		/// match a set of column values.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Call this function before calling the <c>LookupForward</c> method on a selected
		/// result set cursor. A new sequential search is started when this method
		/// is called.
		/// </para>
		/// <para>
		/// The search is conducted using the active index of the result set's base
		/// table and the value of all column values currently set for the 
		/// associated result set table.
		/// </para>
		/// <para>This method resets the result set cursor to the first row of the
		/// associated result set table.</para>
		/// </remarks>
		/// <seealso cref="TableSchema.GetActiveIndex"/>
		/// <seealso cref="LookupForward()"/>
		public void LookupBegin()
		{
			// getNativeKey throws if the table is not open, so every operation below fails with
			// the closed code instead of passing a zero key to native code.
			int key = getNativeKey();
			if(DatabaseManager._nonClient)
			  ULNET_Table_LookupBegin(key);
			else
			  ULNETC_Table_LookupBegin(key);
		}

		/// <summary>
		/// The <c>LookupForward</c> method forward searches a sequential search that was
		/// initialized by the <c>LookupBegin</c> method.
		/// </summary>
		/// <remarks>
		/// <para>
		/// The current index and column values set in the result set table are 
		/// used in the search. If no indexes exist on the result table then a 
		/// sequential table scan will be undertaken. Column values can be updated
		/// between calls to LookupForward() to control the search. When searching
		/// on an index, the maintained column values must match the left-most
		/// index columns, or an error will result. For example if the index
		/// columns are (A,B,C,D) then columns A, B and C must have
		/// values set in the base table.
		/// </para>
		/// <para>
		/// The exact semantics of this method are complex and are highlighted
		/// by the following examples. Assume an index on a simple table has 
		/// the columns (A,B,C,D). The index will be walked in this order.
		/// </para>
		/// <para>
		/// Call LookupBegin(). At this point the cursor is before the first
		/// row. Call LookupForward(). This will cause the cursor to be 
		/// positioned on the first row in the index.
		/// </para>
		/// <para>
		/// If the cursor is not before the first row, then LookupForward()
		/// will start the scan from the point of the cursor and walk forward through
		/// the index one row at a time.
		/// </para>
		/// <para>
		/// If there are no rows in the index, the cursor will be before the
		/// first row and LookupForward( ) will return false.
		/// </para>
		/// <para>
		/// If there are rows in the index, LookupForward( ) will walk
		/// forward through it until the index row is greater than or equal
		/// to the values in the active columns of the index. At this point, it
		/// returns true.
		/// </para>
		/// <para>
		/// If there are no rows in the index that are greater than or equal
		/// to the active column values, the cursor will be positioned after the
		/// last row and LookupForward() will return false.
		/// </para>
		/// <para>
		/// LookupForward() will make column B to be current on the index.
		/// Call LookupBegin(). LookupForward() will make A,B active if
		/// they have set values in the row. If you then LookupForward, it will
		/// make C active if it has a set value in the row. You must always set
		/// the columns that are to be used in the search before calling
		/// LookupBegin().
		/// </para>
		/// </remarks>
		/// <returns><c>true</c> if there is a next row.</returns>
		public bool LookupForward()
		{
			int key = getNativeKey();
			SQLCode code;
			// -1 as numColumns means no column limit is given. The numColumns overload passes the
			// caller's count in its place.
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_LookupForward( key, -1 );
			else
			  code = ULNETC_Table_LookupForward( key, -1 );
			// Result mapping shared by all Lookup and Find methods: zero means positioned on a
			// row, a positive code is a normal "no row" outcome reported as false, and a negative
			// code is an error passed to RuntimeError.
			if( code == SQLCode.SQLE_NOERROR )
				return true;
			else if( (int)code > 0 ) /* failed - return false */
				return false;
			else
				_conn.RuntimeError(code);

			// Reached only if RuntimeError returns without throwing, in which case the move is
			// treated as failed.
			return false;
		}

		/// <summary>
		/// The <c>LookupForward</c> method forward searches a sequential search that was
		/// initialized by the <c>LookupBegin</c> method.
		/// </summary>
		/// <remarks>
		/// <para>
		/// The current index and column values set in the result set table are 
		/// used in the search. If no indexes exist on the result table then a 
		/// sequential table scan will be undertaken. Column values can be updated
		/// between calls to LookupForward() to control the search. When searching
		/// on an index, the maintained column values must match the left-most
		/// index columns, or an error will result. For example if the index
		/// columns are (A,B,C,D) then columns A, B and C must have
		/// values set in the base table.
		/// </para>
		/// <para>
		/// Search rows in this index that has the left-most numColumns.
		/// numColumns is used to make partial index searches more efficient.
		/// This parameter is ignored if a sequential scan is used.
		/// </para>
		/// <para>
		/// The exact semantics of this method are complex and are highlighted
		/// by the following examples. Assume an index on a simple table has 
		/// the columns (A,B,C,D). The index will be walked in this order.
		/// </para>
		/// <para>
		/// Call LookupBegin(). At this point the cursor is before the first
		/// row. Call LookupForward(). This will cause the cursor to be 
		/// positioned on the first row in the index.
		/// </para>
		/// <para>
		/// If the cursor is not before the first row, then LookupForward()
		/// will start the scan from the point of the cursor and walk forward through
		/// the index one row at a time.
		/// </para>
		/// <para>
		/// If there are no rows in the index, the cursor will be before the
		/// first row and LookupForward( ) will return false.
		/// </para>
		/// <para>
		/// If there are rows in the index, LookupForward( ) will walk
		/// forward through it until the index row is greater than or equal
		/// to the values in the active columns of the index. At this point, it
		/// returns true.
		/// </para>
		/// <para>
		/// If there are no rows in the index that are greater than or equal
		/// to the active column values, the cursor will be positioned after the
		/// last row and LookupForward() will return false.
		/// </para>
		/// <para>
		/// LookupForward() will make column B to be current on the index.
		/// Call LookupBegin(). LookupForward() will make A,B active if
		/// they have set values in the row. If you then LookupForward, it will
		/// make C active if it has a set value in the row. You must always set
		/// the columns that are to be used in the search before calling
		/// LookupBegin().
		/// </para>
		/// </remarks>
		/// <param name="numColumns">the number of columns in the left-most index order to use in the lookup (ignored for full table scans)</param>
		/// <returns><c>true</c> if there is a next row.</returns>
		public bool LookupForward(short numColumns)
		{
			int key = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_LookupForward( key, numColumns );
			else
			  code = ULNETC_Table_LookupForward( key, numColumns );

			if( code == SQLCode.SQLE_NOERROR )
				return true;
			else if( (int)code > 0 ) /* failed - return false */
				return false;
			else
				_conn.RuntimeError(code);

			return false;
		}

		/// <summary>
		/// The <c>LookupBackward</c> method backwards searches a sequential search that was
		/// initialized by the <c>LookupBegin</c> method.
		/// </summary>
		/// <remarks>
		/// <para>
		/// The current index and column values set in the result set table are 
		/// used in the search. If no indexes exist on the result table then a 
		/// sequential table scan will be undertaken. Column values can be updated
		/// between calls to LookupForward() to control the search. When searching
		/// on an index, the maintained column values must match the left-most
		/// index columns, or an error will result. For example if the index
		/// columns are (A,B,C,D) then columns A, B and C must have
		/// values set in the base table.
		/// </para>
		/// </remarks>
		/// <returns><c>true</c> if there is a next row.</returns>
		public bool LookupBackward()
		{
			int key = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_LookupBackward( key, -1 );
			else
			  code = ULNETC_Table_LookupBackward( key, -1 );
			if( code == SQLCode.SQLE_NOERROR )
				return true;
			else if( (int)code > 0 ) /* failed - return false */
				return false;
			else
				_conn.RuntimeError(code);

			return false;
		}

		/// <summary>
		/// The <c>LookupBackward</c> method backwards searches a sequential search that was
		/// initialized by the <c>LookupBegin</c> method.
		/// </summary>
		/// <remarks>
		/// <para>
		/// The current index and column values set in the result set table are 
		/// used in the search. If no indexes exist on the result table then a 
		/// sequential table scan will be undertaken. Column values can be updated
		/// between calls to LookupForward() to control the search. When searching
		/// on an index, the maintained column values must match the left-most
		/// index columns, or an error will result. For example if the index
		/// columns are (A,B,C,D) then columns A, B and C must have
		/// values set in the base table.
		/// </para>
		/// <para>
		/// Search rows in this index that has the left-most numColumns.
		/// numColumns is used to make partial index searches more efficient.
		/// This parameter is ignored if a sequential scan is used.
		/// </para>
		/// </remarks>
		/// <param name="numColumns">the number of columns in the left-most index order to use in the lookup (ignored for full table scans)</param>
		/// <returns><c>true</c> if there is a next row.</returns>
		public bool LookupBackward(short numColumns)
		{
			int key = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_LookupBackward( key, numColumns );
			else
			  code = ULNETC_Table_LookupBackward( key, numColumns );
			if( code == SQLCode.SQLE_NOERROR )
				return true;
			else if( (int)code > 0 ) /* failed - return false */
				return false;
			else
				_conn.RuntimeError(code);

			return false;
		}

		/// <summary>
		/// The <c>FindBegin</c> method starts a new find operation. Use it to search a
		/// result set table for rows that match the order established by the
		/// active index.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Call <c>FindBegin</c> before calling any of the find methods on a selected
		/// result set cursor. Following this call you can use any combination of
		/// the find methods to move through the result set.
		/// </para>
		/// <para>
		/// Use this method when you want to move through the entire result set; 
		/// use the lookup methods for qualifying searches through the result set.
		/// </para>
		/// </remarks>
		public void FindBegin()
		{
			int key = getNativeKey();
			if(DatabaseManager._nonClient) 
			  ULNET_Table_FindBegin(key);
			else
			  ULNETC_Table_FindBegin(key);
		}

		/// <summary>
		/// The <c>FindFirst</c> method is a search method that attempts to find the 
		/// first row in a result set table. The method positions the result set
		/// cursor on the first row of the result set table when it returns 
		/// <c>true</c>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This method requires a prior call to <c>FindBegin</c> to prepare for its call.
		/// The sort order of the result set is controlled by the currently 
		/// active index.
		/// </para>
		/// <para>
		/// This method can also change the active index when used in effect
		/// as follows. If the current index designation is unknown, then the
		/// first row according to the currently active index is returned and the
		/// index designation is set accordingly.  If a specific known active index
		/// is desired for the search, then the call should be surrounded by calls
		/// to <c>GetIndexSchema().GetActiveIndex</c> and <c>GetIndexSchema().SetActiveIndex</c>.
		/// </para>
		/// </remarks>
		/// <returns><c>true</c> if the operation is successful.</returns>
		/// <seealso cref="TableSchema.GetActiveIndex"/>
		/// <seealso cref="FindBegin"/>
		public bool FindFirst()
		{
			int key = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_FindFirst( key, -1 );
			else
			  code = ULNETC_Table_FindFirst( key, -1 );
			if( code == SQLCode.SQLE_NOERROR )
				return true;
			else if( (int)code > 0 ) /* failed - return false */
				return false;
			else
				_conn.RuntimeError(code);

			return false;
		}

		/// <summary>
		/// The <c>FindFirst</c> method is a search method that attempts to find the 
		/// first row in a result set table. The method positions the result set
		/// cursor on the first row of the result set table when it returns 
		/// <c>true</c>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This method requires a prior call to <c>FindBegin</c> to prepare for its call.
		/// The sort order of the result set is controlled by the currently 
		/// active index.
		/// </para>
		/// <para>
		/// This method can also change the active index when used in effect
		/// as follows. If the current index designation is unknown, then the
		/// first row according to the currently active index is returned and the
		/// index designation is set accordingly.  If a specific known active index
		/// is desired for the search, then the call should be surrounded by calls
		/// to <c>GetIndexSchema().GetActiveIndex</c> and <c>GetIndexSchema().SetActiveIndex</c>.
		/// </para>
		/// <para>
		/// Search rows in this index that has the left-most numColumns.
		/// numColumns is used to make partial index searches more efficient.
		/// This parameter is ignored if a sequential scan is used.
		/// </para>
		/// </remarks>
		/// <param name="numColumns">the number of columns in the left-most index order to use in the lookup (ignored for full table scans)</param>
		/// <returns><c>true</c> if the operation is successful.</returns>
		/// <seealso cref="TableSchema.GetActiveIndex"/>
		/// <seealso cref="FindBegin"/>
		public bool FindFirst(short numColumns)
		{
			int key = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_FindFirst( key, numColumns );
			else
			  code = ULNETC_Table_FindFirst( key, numColumns );
			if( code == SQLCode.SQLE_NOERROR )
				return true;
			else if( (int)code > 0 ) /* failed - return false */
				return false;
			else
				_conn.RuntimeError(code);

			return false;
		}

		/// <summary>
		/// The <c>FindLast</c> method is a search method that attempts to find the 
		/// last row in a result set table. The method positions the result set
		/// cursor on the last row of the result set table when it returns 
		/// <c>true</c>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This method requires a prior call to <c>FindBegin</c> to prepare for its call.
		/// The sort order of the result set is controlled by the currently 
		/// active index.
		/// </para>
		/// <para>
		/// This method can also change the active index when used in effect
		/// as follows. If the current index designation is unknown, then the
		/// last row according to the currently active index is returned and the
		/// index designation is set accordingly.  If a specific known active index
		/// is desired for the search, then the call should be surrounded by calls
		/// to <c>GetIndexSchema().GetActiveIndex</c> and <c>GetIndexSchema().SetActiveIndex</c>.</para>
		/// </remarks>
		/// <returns><c>true</c> if the operation is successful.</returns>
		/// <seealso cref="TableSchema.GetActiveIndex"/>
		/// <seealso cref="FindBegin"/>
		public bool FindLast()
		{
			int key = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_FindLast( key, -1 );
			else
			  code = ULNETC_Table_FindLast( key, -1 );
			if( code == SQLCode.SQLE_NOERROR )
				return true;
			else if( (int)code > 0 ) /* failed - return false */
				return false;
			else
				_conn.RuntimeError(code);

			return false;
		}

		/// <summary>
		/// The <c>FindLast</c> method is a search method that attempts to find the 
		/// last row in a result set table. The method positions the result set
		/// cursor on the last row of the result set table when it returns 
		/// <c>true</c>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This method requires a prior call to <c>FindBegin</c> to prepare for its call.
		/// The sort order of the result set is controlled by the currently 
		/// active index.
		/// </para>
		/// <para>
		/// This method can also change the active index when used in effect
		/// as follows. If the current index designation is unknown, then the
		/// last row according to the currently active index is returned and the
		/// index designation is set accordingly.  If a specific known active index
		/// is desired for the search, then the call should be surrounded by calls
		/// to <c>GetIndexSchema().GetActiveIndex</c> and <c>GetIndexSchema().SetActiveIndex</c>.</para>
		/// <para>
		/// Search rows in this index that has the left-most numColumns.
		/// numColumns is used to make partial index searches more efficient.
		/// This parameter is ignored if a sequential scan is used.
		/// </para>
		/// </remarks>
		/// <param name="numColumns">the number of columns in the left-most index order to use in the lookup (ignored for full table scans)</param>
		/// <returns><c>true</c> if the operation is successful.</returns>
		/// <seealso cref="TableSchema.GetActiveIndex"/>
		/// <seealso cref="FindBegin"/>
		public bool FindLast(short numColumns)
		{
			int key = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_FindLast( key, numColumns );
			else
			  code = ULNETC_Table_FindLast( key, numColumns );
			if( code == SQLCode.SQLE_NOERROR )
				return true;
			else if( (int)code > 0 ) /* failed - return false */
				return false;
			else
				_conn.RuntimeError(code);

			return false;
		}

		/// <summary>
		/// The <c>FindNext</c> method is a search method that attempts to find the 
		/// next row in a result set table. The method positions the result set
		/// cursor at the next row of the result set table when it returns 
		/// <c>true</c>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This method requires a prior call to <c>FindFirst</c> or <c>FindLast</c>
		/// to prepare for its call. The sort order of the result set is controlled by
		/// the currently active index.
		/// </para>
		/// <para>
		/// If the find operation is currently on a valid row (by virtue of being
		/// positioned by a call to <c>FindFirst</c>, <c>FindLast</c>, <c>FindNext</c>, or 
		/// <c>FindPrev</c>, then the result set cursor will be moved forward
		/// one result set row in the order determined by the active index. 
		/// </para>
		/// <para>
		/// If the current result set cursor is not on a valid row (for example
		/// even after a call to <c>FindFirst</c> the end of a table might have been
		/// reached), then the cursor is moved forward to the beginning of the
		/// result set and the first row is returned. In this way this call can be
		/// used after any call to <c>FindFirst</c>, <c>FindLast</c>, <c>FindNext</c> or 
		/// <c>FindPrev</c> to move forward one result row. If the find operation
		/// return of <c>false</c> indicates that a request for a new row from the
		/// result set failed, this can be ascribed to one of the following
		/// reasons:
		/// </para>
		/// <p>
		/// 1. The current row is on a boundary (first or last) of the result set 
		/// in effect (i.e., the Find...() operation has not successfully positioned
		/// the result set cursor since the last FindBegin()), or
		/// </p>
		/// <p>2. The currently active result set is not yet positioned on a valid
		/// row. By returning <c>false</c> the method indicates the result set
		/// is on an invalid row and it has attempted to move the active result set
		/// on but failed. You can determine which is the case according to whether
		/// the current result set row is a valid one or not.</p>
		/// </remarks>
		/// <returns><c>true</c> if the operation is successful.</returns>
		/// <seealso cref="TableSchema.GetActiveIndex"/>
		/// <seealso cref="FindBegin"/>
		/// <seealso cref="FindFirst() "/>
		/// <seealso cref="FindLast() "/>
		/// <seealso cref="FindPrevious() "/>
		public bool FindNext()
		{
			int key = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_FindNext( key, -1 );
			else
			  code = ULNETC_Table_FindNext( key, -1 );
			if( code == SQLCode.SQLE_NOERROR )
				return true;
			else if( (int)code > 0 ) /* failed - return false */
				return false;
			else
				_conn.RuntimeError(code);

			return false;
		}

		/// <summary>
		/// The <c>FindNext</c> method is a search method that attempts to find the 
		/// next row in a result set table. The method positions the result set
		/// cursor at the next row of the result set table when it returns 
		/// <c>true</c>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This method requires a prior call to <c>FindFirst</c> or <c>FindLast</c>
		/// to prepare for its call. The sort order of the result set is controlled by
		/// the currently active index.
		/// </para>
		/// <para>
		/// If the find operation is currently on a valid row (by virtue of being
		/// positioned by a call to <c>FindFirst</c>, <c>FindLast</c>, <c>FindNext</c>, or 
		/// <c>FindPrev</c>, then the result set cursor will be moved forward
		/// one result set row in the order determined by the active index. 
		/// </para>
		/// <para>
		/// If the current result set cursor is not on a valid row (for example
		/// even after a call to <c>FindFirst</c> the end of a table might have been
		/// reached), then the cursor is moved forward to the beginning of the
		/// result set and the first row is returned. In this way this call can be
		/// used after any call to <c>FindFirst</c>, <c>FindLast</c>, <c>FindNext</c> or 
		/// <c>FindPrev</c> to move forward one result row. If the find operation
		/// return of <c>false</c> indicates that a request for a new row from the
		/// result set failed, this can be ascribed to one of the following
		/// reasons:
		/// </para>
		/// <p>
		/// 1. The current row is on a boundary (first or last) of the result set 
		/// in effect (i.e., the Find...() operation has not successfully positioned
		/// the result set cursor since the last FindBegin()), or
		/// </p>
		/// <p>2. The currently active result set is not yet positioned on a valid
		/// row. By returning <c>false</c> the method indicates the result set
		/// is on an invalid row and it has attempted to move the active result set
		/// on but failed. You can determine which is the case according to whether
		/// the current result set row is a valid one or not.</p>
		/// <para>
		/// Search rows in this index that has the left-most numColumns.
		/// numColumns is used to make partial index searches more efficient.
		/// This parameter is ignored if a sequential scan is used.
		/// </para>
		/// </remarks>
		/// <param name="numColumns">the number of columns in the left-most index order to use in the lookup (ignored for full table scans)</param>
		/// <returns><c>true</c> if the operation is successful.</returns>
		/// <seealso cref="TableSchema.GetActiveIndex"/>
		/// <seealso cref="FindBegin"/>
		/// <seealso cref="FindFirst() "/>
		/// <seealso cref="FindLast() "/>
		/// <seealso cref="FindPrevious() "/>
		public bool FindNext(short numColumns)
		{
			int key = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_FindNext( key, numColumns );
			else
			  code = ULNETC_Table_FindNext( key, numColumns );
			if( code == SQLCode.SQLE_NOERROR )
				return true;
			else if( (int)code > 0 ) /* failed - return false */
				return false;
			else
				_conn.RuntimeError(code);

			return false;
		}

		/// <summary>
		/// The <c>FindPrevious</c> method is a search method that attempts to find the 
		/// previous row in a result set table. The method positions the result
		/// set cursor at the previous row of the result set table when it returns 
		/// <c>true</c>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This method requires a prior call to <c>FindFirst</c> or <c>FindLast</c>
		/// to prepare for its call. The sort order of the result set is controlled by
		/// the currently active index.
		/// </para>
		/// <para>
		/// If the find operation is currently on a valid row (by virtue of being
		/// positioned by a call to <c>FindFirst</c>, <c>FindLast</c>, <c>FindNext</c>, or 
		/// <c>FindPrev</c>, then the result set cursor will be moved backwards
		/// one result set row in the order determined by the active index. 
		/// </para>
		/// <para>
		/// If the current result set cursor is not on a valid row (for example
		/// even after a call to <c>FindFirst</c> the end of a table might have been
		/// reached), then the cursor is moved backwards to the end of the
		/// result set and the first row is returned. In this way this call can be
		/// used after any call to <c>FindFirst</c>, <c>FindLast</c>, <c>FindNext</c> or 
		/// <c>FindPrev</c> to move backwards one result row. If the find operation
		/// return of <c>false</c> indicates that a request for a new row from the
		/// result set failed, this can be ascribed to one of the following
		/// reasons:
		/// </para>
		/// <p>
		/// 1. The current row is on a boundary (first or last) of the result set 
		/// in effect (i.e., the Find...() operation has not successfully positioned
		/// the result set cursor since the last FindBegin()), or
		/// </p>
		/// <p>2. The currently active result set is not yet positioned on a valid
		/// row. By returning <c>false</c> the method indicates the result set
		/// is on an invalid row and it has attempted to move the active result set
		/// on but failed. You can determine which is the case according to whether
		/// the current result set row is a valid one or not.</p>
		/// </remarks>
		/// <returns><c>true</c> if the operation is successful.</returns>
		/// <seealso cref="TableSchema.GetActiveIndex"/>
		/// <seealso cref="FindBegin"/>
		/// <seealso cref="FindFirst() "/>
		/// <seealso cref="FindLast() "/>
		/// <seealso cref="FindNext() "/>
		public bool FindPrevious()
		{
			int key = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_FindPrevious( key, -1 );
			else
			  code = ULNETC_Table_FindPrevious( key, -1 );
			if( code == SQLCode.SQLE_NOERROR )
				return true;
			else if( (int)code > 0 ) /* failed - return false */
				return false;
			else
				_conn.RuntimeError(code);

			return false;
		}

		/// <summary>
		/// The <c>FindPrevious</c> method is a search method that attempts to find the 
		/// previous row in a result set table. The method positions the result
		/// set cursor at the previous row of the result set table when it returns 
		/// <c>true</c>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This method requires a prior call to <c>FindFirst</c> or <c>FindLast</c>
		/// to prepare for its call. The sort order of the result set is controlled by
		/// the currently active index.
		/// </para>
		/// <para>
		/// If the find operation is currently on a valid row (by virtue of being
		/// positioned by a call to <c>FindFirst</c>, <c>FindLast</c>, <c>FindNext</c>, or 
		/// <c>FindPrev</c>, then the result set cursor will be moved backwards
		/// one result set row in the order determined by the active index. 
		/// </para>
		/// <para>
		/// If the current result set cursor is not on a valid row (for example
		/// even after a call to <c>FindFirst</c> the end of a table might have been
		/// reached), then the cursor is moved backwards to the end of the
		/// result set and the first row is returned. In this way this call can be
		/// used after any call to <c>FindFirst</c>, <c>FindLast</c>, <c>FindNext</c> or 
		/// <c>FindPrev</c> to move backwards one result row. If the find operation
		/// return of <c>false</c> indicates that a request for a new row from the
		/// result set failed, this can be ascribed to one of the following
		/// reasons:
		/// </para>
		/// <p>
		/// 1. The current row is on a boundary (first or last) of the result set 
		/// in effect (i.e., the Find...() operation has not successfully positioned
		/// the result set cursor since the last FindBegin()), or
		/// </p>
		/// <p>2. The currently active result set is not yet positioned on a valid
		/// row. By returning <c>false</c> the method indicates the result set
		/// is on an invalid row and it has attempted to move the active result set
		/// on but failed. You can determine which is the case according to whether
		/// the current result set row is a valid one or not.</p>
		/// <para>
		/// Search rows in this index that has the left-most numColumns.
		/// numColumns is used to make partial index searches more efficient.
		/// This parameter is ignored if a sequential scan is used.
		/// </para>
		/// </remarks>
		/// <param name="numColumns">the number of columns in the left-most index order to use in the lookup (ignored for full table scans)</param>
		/// <returns><c>true</c> if the operation is successful.</returns>
		/// <seealso cref="TableSchema.GetActiveIndex"/>
		/// <seealso cref="FindBegin"/>
		/// <seealso cref="FindFirst() "/>
		/// <seealso cref="FindLast() "/>
		/// <seealso cref="FindNext() "/>
		public bool FindPrevious(short numColumns)
		{
			int key = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_FindPrevious( key, numColumns );
			else
			  code = ULNETC_Table_FindPrevious( key, numColumns );
			if( code == SQLCode.SQLE_NOERROR )
				return true;
			else if( (int)code > 0 ) /* failed - return false */
				return false;
			else
				_conn.RuntimeError(code);

			return false;
		}

		/// <summary>
		/// The <c>Truncate</c> method removes all rows from a table.
		/// </summary>
		/// <remarks>The <c>Truncate</c> is optimized to delete the data, so it is
		/// very fast even when many rows are involved.</remarks>
		/// <exception cref="SQLException">If the operation fails in any way.</exception>
		public void Truncate()
		{
			int nativeKey = getNativeKey();
			SQLCode code;
			// When AutoCommit is on, the connection key is passed so the native side can commit
			// after the operation; 0 means no commit. The same pattern is used by DeleteAllRows,
			// Delete, Insert and Update.
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_Truncate( nativeKey, _conn.AutoCommit ? _conn._jniKey : 0 );
			else
			  code = ULNETC_Table_Truncate( nativeKey, _conn.AutoCommit ? _conn._jniKey : 0 );
			// Success returns early. Every other code goes to RuntimeError, which decides how the
			// failure is raised.
			if( code == SQLCode.SQLE_NOERROR )
				return;

			_conn.RuntimeError(code);
		}

		/// <summary>
		/// Method will remove all rows from the table that match 
		/// the current active index setting. <c>DeleteAllRows</c> requires 
		/// a prior call to <c>LookupBegin</c> to prepare for its call.
		/// </summary>
		/// <remarks>If the active index isn't set to NULL, the 
		///	table cursor is then set to the row before the first result. 
		/// </remarks>
		/// <exception cref="SQLException">If the operation fails in any way.</exception>
		public void DeleteAllRows()
		{
			int nativeKey = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_DeleteAllRows( nativeKey, _conn.AutoCommit ? _conn._jniKey : 0 );
			else
			  code = ULNETC_Table_DeleteAllRows( nativeKey, _conn.AutoCommit ? _conn._jniKey : 0 );
			if( code == SQLCode.SQLE_NOERROR )
				return;

			_conn.RuntimeError(code);
		}

		/// <summary>
		/// The <c>Delete</c> method marks the current row as deleted.
		/// </summary>
		/// <remarks>
		/// <para>
		/// A deletion has no effect if the database is marked as read-only or
		/// if the table has not been synchronized.
		/// </para>
		/// </remarks>
		/// <exception cref="SQLException">If the operation fails in any way.</exception>
		public void Delete()
		{
			int nativeKey = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_Delete( nativeKey, _conn.AutoCommit ? _conn._jniKey : 0 );
			else
			  code = ULNETC_Table_Delete( nativeKey, _conn.AutoCommit ? _conn._jniKey : 0 );
			if( code == SQLCode.SQLE_NOERROR )
				return;

			_conn.RuntimeError(code);
		}

		/// <summary>
		/// The <c>InsertBegin</c> method starts an insert operation.
		/// </summary>
		/// <remarks>
		/// <c>InsertBegin</c> must be called before setting the values of any 
		/// column in the result set table.
		/// </remarks>
		/// <exception cref="SQLException">If the operation fails in any way.</exception>
		/// <seealso cref="InsertBegin"/>
		/// <seealso cref="SetString"/>
		/// <seealso cref="SetUUID"/>
		/// <seealso cref="SetShort"/>
		/// <seealso cref="SetInt"/>
		/// <seealso cref="SetLong"/>
		/// <seealso cref="SetUShort"/>
		/// <seealso cref="SetUInt"/>
		/// <seealso cref="SetULong"/>
		/// <seealso cref="SetFloat"/>
		/// <seealso cref="SetDouble"/>
		/// <seealso cref="SetBoolean"/>
		/// <seealso cref="SetTimestamp"/>
		/// <seealso cref="SetTime"/>
		/// <seealso cref="SetBytes"/>
		/// <seealso cref="Insert"/>
		public void InsertBegin()
		{
			int nativeKey = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_InsertBegin( nativeKey );
			else
			  code = ULNETC_Table_InsertBegin( nativeKey );
			if( code == SQLCode.SQLE_NOERROR )
				return;

			_conn.RuntimeError(code);
		}

		/// <summary>
		/// The <c>Insert</c> method inserts a new row into the result set.
		/// </summary>
		/// <remarks>
		/// <c>Insert</c> goes through all columns of the result set and performs the 
		/// following on each column:
		/// <list type="number">
		/// <item>If a value has been assigned to it with a <c>GetXXXX</c> type call,
		/// then the value is inserted. </item>
		/// <item>If the column is NULL, 
		/// the column does not allow nulls, but the column has a default value,
		/// the value is inserted.</item>
		/// <item>If the column is NULL,
		/// the column does not allow nulls, and the column does not have a
		/// default value, an error is generated and the operation fails.</item>
		/// <item>If the column is NULL and the column allows nulls, the NULL 
		/// is inserted.</item>
		/// </list>
		/// </remarks>
		/// <exception cref="SQLException">If the operation fails in any way.</exception>
		/// <seealso cref="InsertBegin"/>
		public void Insert()
		{
			int nativeKey = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_Insert( nativeKey, _conn.AutoCommit ? _conn._jniKey : 0 );
			else
			  code = ULNETC_Table_Insert( nativeKey, _conn.AutoCommit ? _conn._jniKey : 0 );
			if( code == SQLCode.SQLE_NOERROR )
				return;

			_conn.RuntimeError(code);
		}

		/// <summary>Starts an update operation.</summary>
		/// <remarks>
		/// <c>UpdateBegin</c> must be called before setting the new values of any 
		/// column in the result set table. 
		/// </remarks>
		/// <exception cref="SQLException">If the operation fails in any way.</exception>
		/// <seealso cref="InsertBegin"/>
		/// <seealso cref="SetString"/>
		/// <seealso cref="SetUUID"/>
		/// <seealso cref="SetShort"/>
		/// <seealso cref="SetInt"/>
		/// <seealso cref="SetLong"/>
		/// <seealso cref="SetUShort"/>
		/// <seealso cref="SetUInt"/>
		/// <seealso cref="SetULong"/>
		/// <seealso cref="SetFloat"/>
		/// <seealso cref="SetDouble"/>
		/// <seealso cref="SetBoolean"/>
		/// <seealso cref="SetTimestamp"/>
		/// <seealso cref="SetTime"/>
		/// <seealso cref="SetBytes"/>
		/// <seealso cref="Insert"/>
		public void UpdateBegin()
		{
			int nativeKey = getNativeKey();
 			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_UpdateBegin( nativeKey );
			else
			  code = ULNETC_Table_UpdateBegin( nativeKey );
			if( code == SQLCode.SQLE_NOERROR )
				return;

			_conn.RuntimeError(code);
		}

		/// <summary>
		/// <para>
		/// The <c>Update</c> method marks the current row to be updated.
		/// </para>
		/// </summary>
		/// <remarks>
		/// <para>
		/// This method performs the same steps as the <c>Insert</c> operation.
		/// See the remarks for the <c>Insert</c> method.
		/// </para>
		/// </remarks>
		/// <exception cref="SQLException">If the operation fails in any way.</exception>
		/// <seealso cref="UpdateBegin"/>
		/// <seealso cref="Insert"/>
		public void Update()
		{
			int nativeKey = getNativeKey();
 			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_Update( nativeKey, _conn.AutoCommit ? _conn._jniKey : 0 );
			else
			  code = ULNETC_Table_Update( nativeKey, _conn.AutoCommit ? _conn._jniKey : 0 );
			if( code == SQLCode.SQLE_NOERROR )
				return;

			_conn.RuntimeError(code);
		}

		/// <summary>
		/// The <c>SetToDefault</c> method sets the value of a column to its default.
		/// </summary>
		/// <param name="columnID">the ID of the column to set to its default.</param>
		/// <exception cref="SQLException">If the operation fails in any way.</exception>
		public void SetToDefault( short columnID ) {
			int nativeKey = getNativeKey();
 			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_SetToDefault( nativeKey, columnID );
			else
			  code = ULNETC_Table_SetToDefault( nativeKey, columnID );
			// Column setters report failures through TableThrowException, so the message can
			// include the column id, the table name or the type conversion involved.
			if( code != SQLCode.SQLE_NOERROR )
				TableThrowException(code, columnID, null);
		}

		/// <summary>
		/// The <c>SetString</c> method sets the value of the specified column to the
		/// given string.
		/// </summary>
		/// <remarks>If the string is longer than the column width for 
		/// the particular column number, the string is truncated before being inserted. No
		/// error is generated in truncating the value.
		/// </remarks>
		/// <param name="columnID">the ID of the string column to set.</param>
		/// <param name="val">the char array to set.</param>
		/// <exception cref="SQLException">If the operation fails in any way.</exception>
		public unsafe void SetString( short columnID, string val) {
			int nativeKey = getNativeKey();

			// A null string is stored as SQL NULL through SetNull instead of passing a null
			// pointer to native code.
			if( val != null ) {
	 			SQLCode code;
				// The null-terminated copy is pinned only for the duration of the native call. The
				// status code is checked after the pinning ends.
				fixed( char *p = ValueSupport.ToNullArray(val) ) {
					if(DatabaseManager._nonClient)
					  code = ULNET_Table_SetString( nativeKey, columnID, p );
				  else
				    code = ULNETC_Table_SetString( nativeKey, columnID, p );
				}
				if( code != SQLCode.SQLE_NOERROR )
					TableThrowException(code, columnID, val);
			} else {
				SetNull(columnID);
			}
		}


		/// <summary>
		///<para>sets the value of the specified column to the given <see cref="System.Guid"/> value.</para>
		///<para>If the GUID is longer than 16 bytes, it is truncated. If less, an error is generated</para>
		/// </summary>
		/// <param name="columnID">the ID of the GUID column to set.</param>
		/// <param name="val">the GUID to set.</param>
		/// <exception cref="SQLException">If the operation fails in any way.</exception>
		public void SetUUID(short columnID,Guid val){

			int nativeKey = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code=ULNET_Table_SetUUID(nativeKey,columnID,val.ToByteArray());
			else
			  code=ULNETC_Table_SetUUID(nativeKey,columnID,val.ToByteArray());
		    if(code!=SQLCode.SQLE_NOERROR) {
				TableThrowException(code, columnID, val);	
			}
			
		}

		/// <summary>
		/// The <c>SetShort</c> method sets the value of the 
		/// specified column to the given short.
		/// </summary>
		/// <param name="columnID">the ID of the short column to set.</param>
		/// <param name="val">the short value to set.</param>
		/// <exception cref="SQLException">If the operation fails in any way.</exception>
		public void SetShort(short columnID, short val) {
			int nativeKey = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_SetShort( nativeKey, columnID, val );
			else
			  code = ULNETC_Table_SetShort( nativeKey, columnID, val );
			if( code != SQLCode.SQLE_NOERROR )
				TableThrowException(code, columnID, val);
		}

		/// <summary>
		/// The <c>SetInt</c> method sets the value of the 
		/// specified column to the given integer.
		/// </summary>
		/// <param name="columnID">the ID of the integer column to set.</param>
		/// <param name="val">the integer value to set.</param>
		/// <exception cref="SQLException">If the operation fails in any way.</exception>
		public void SetInt(short columnID, int val) {
			int nativeKey = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_SetInt( nativeKey, columnID, val );
			else
			  code = ULNETC_Table_SetInt( nativeKey, columnID, val );
			if( code != SQLCode.SQLE_NOERROR )
				TableThrowException(code, columnID, val);
		}

		/// <summary>
		/// The <c>SetLong</c> method sets the value of the 
		/// specified column to the given long value.
		/// </summary>
		/// <param name="columnID">the ID of the long value column to set.</param>
		/// <param name="val">the long value to set.</param>
		/// <exception cref="SQLException">If the operation fails in any way.</exception>
		public unsafe void SetLong(short columnID, long val) {
			int nativeKey = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_SetLong( nativeKey, columnID, &val );
			else
			  code = ULNETC_Table_SetLong( nativeKey, columnID, &val );
			if( code != SQLCode.SQLE_NOERROR )
				TableThrowException(code, columnID, val);
		}

		/// <summary>
		/// The <c>SetUShort</c> method sets the value of the specified column 
		/// to the given unsigned short.
		/// </summary>
		/// <param name="columnID">the ID of the unsigned short column to set.</param>
		/// <param name="val">the short to set.</param>
		/// <exception cref="SQLException">If the operation fails in any way.</exception>
		public void SetUShort(short columnID, ushort val) {
			int nativeKey = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_SetUShort( nativeKey, columnID, val );
			else
			  code = ULNETC_Table_SetUShort( nativeKey, columnID, val );
			if( code != SQLCode.SQLE_NOERROR )
				TableThrowException(code, columnID, val);
		}

		/// <summary>
		/// The <c>SetUInt</c> method sets the value of the specified column
		/// to the given unsigned integer.
		/// </summary>
		/// <param name="columnID">the ID of the unsigned integer column to set.</param>
		/// <param name="val">the integer to set.</param>
		/// <exception cref="SQLException">If the operation fails in any way.</exception>
		public void SetUInt(short columnID, uint val) {
			int nativeKey = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_SetUInt( nativeKey, columnID, val );
			else
			  code = ULNETC_Table_SetUInt( nativeKey, columnID, val );
			if( code != SQLCode.SQLE_NOERROR )
				TableThrowException(code, columnID, val);
		}

		/// <summary>
		/// The <c>SetULong</c> method sets the value of the specified column
		/// to the given unsigned long value.
		/// </summary>
		/// <param name="columnID">the ID of the unsigned long value column to set.</param>
		/// <param name="val">the long value to set.</param>
		/// <exception cref="SQLException">If the operation fails in any way.</exception>
		public unsafe void SetULong(short columnID, ulong val) {
			int nativeKey = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_SetULong( nativeKey, columnID, &val );
			else
			  code = ULNETC_Table_SetULong( nativeKey, columnID, &val );
			if( code != SQLCode.SQLE_NOERROR )
				TableThrowException(code, columnID, val);
		}

		/// <summary>
		/// The <c>SetFloat</c> method sets the value of the specified column
		/// to the given float.
		/// </summary>
		/// <param name="columnID">the ID of the float column to set.</param>
		/// <param name="val">the float value to set.</param>
		/// <exception cref="SQLException">If the operation fails in any way.</exception>
		public unsafe void SetFloat(short columnID, float val) {
			int nativeKey = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_SetFloat( nativeKey, columnID, &val );
			else
			  code = ULNETC_Table_SetFloat( nativeKey, columnID, &val );
			if( code != SQLCode.SQLE_NOERROR )
				TableThrowException(code, columnID, val);
		}

		/// <summary>
		/// The <c>SetDouble</c> method sets the value of the specified column to the
		/// given double.
		/// </summary>
		/// <param name="columnID">the ID of the double column to set.</param>
		/// <param name="val">the double value to set.</param>
		/// <exception cref="SQLException">If the operation fails in any way.</exception>
		public unsafe void SetDouble(short columnID, double val) {
			int nativeKey = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_SetDouble( nativeKey, columnID, &val );
			else
			  code = ULNETC_Table_SetDouble( nativeKey, columnID, &val );
			if( code != SQLCode.SQLE_NOERROR )
				TableThrowException(code, columnID, val);
		}

		/// <summary>
		/// The <c>SetBoolean</c> method sets the value of the specified column to the
		/// given boolean.
		/// </summary>
		/// <param name="columnID">the ID of the boolean column to set.</param>
		/// <param name="val">the boolean value to set.</param>
		/// <exception cref="SQLException">If the operation fails in any way.</exception>
		public void SetBoolean(short columnID, bool val) {
			int nativeKey = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_SetBoolean( nativeKey, columnID, val );
			else
			  code = ULNETC_Table_SetBoolean( nativeKey, columnID, val );
			if( code != SQLCode.SQLE_NOERROR )
				TableThrowException(code, columnID, val);
		}

		/// <summary>
		/// The <c>SetTimestamp</c> method sets the value of the specified column to the
		/// given timestamp.
		/// </summary>
		/// <remarks>
		/// Timestamps are stored internally as a date and time with millisecond 
		/// precision.
		/// </remarks>
		/// <param name="columnID">the ID of the timestamp column to set.</param>
		/// <param name="val">the timestamp value to set.</param>
		/// <exception cref="SQLException">If the operation fails in any way.</exception>
		public unsafe void SetTimestamp(short columnID, DateTime val) {
			int nativeKey = getNativeKey();
			// Converts .NET ticks (100 ns units counted from 0001-01-01) to milliseconds since
			// 1970-01-01, the form the native setter receives. Dividing by 10000 turns ticks into
			// milliseconds, and 62135596800000 is the count of milliseconds between those two
			// origins. For example, a DateTime of 1970-01-01 00:00:00.000 has 621355968000000000
			// ticks, which gives 62135596800000 - 62135596800000 = 0. Any sub-millisecond part is
			// discarded by the integer division.
			long javaDateTime = val.Ticks / 10000 - 62135596800000L;
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_SetTimestamp( nativeKey, _conn._jniKey, columnID, &javaDateTime );
			else
			  code = ULNETC_Table_SetTimestamp( nativeKey, _conn._jniKey, columnID, &javaDateTime );
			if( code != SQLCode.SQLE_NOERROR )
				TableThrowException(code, columnID, val);
		}

		/// <summary>
		/// The <c>SetTime</c> method sets the value of the specified column to the given
		/// time value.
		/// </summary>
		/// <remarks>
		/// <c>Times</c> are stored internally as an 8 byte integer, which represents
		/// the milliseconds after midnight when the value was set.
		/// </remarks>
		/// <param name="columnID">the ID of the <c>time</c> column to set.</param>
		/// <param name="val">the <c>time</c> value to set.</param>
		/// <exception cref="SQLException">If the operation fails in any way.</exception>
		public unsafe void SetTime(short columnID, TimeSpan val) {
			int nativeKey = getNativeKey();
			// Keeps only the time of day. 864000000000 is the number of ticks in 24 hours (24 *
			// 3600 * 10^7), so a TimeSpan of 1 day 2 hours becomes 2 hours. The C# % operator
			// keeps the sign of the dividend, so a negative span gives a negative remainder here.
			long javaDateTime = val.Ticks % 864000000000 /*tick per day*/;
			// Moves a negative remainder into the range 0 up to one day. For example, -1 hour
			// (-36000000000 ticks) becomes 828000000000 ticks, which is 23:00.
			if (javaDateTime < 0)
				javaDateTime += 864000000000 /*tick per day*/; //normalize to positive
			// Ticks to milliseconds after midnight, with sub-millisecond precision truncated. For
			// example, 23:00 becomes 82800000.
			javaDateTime /=  10000;
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_SetTime( nativeKey, _conn._jniKey, columnID, &javaDateTime );
			else
			  code = ULNETC_Table_SetTime( nativeKey, _conn._jniKey, columnID, &javaDateTime );
			if( code != SQLCode.SQLE_NOERROR )
				TableThrowException(code, columnID, val);
		}

		/// <summary>
		/// The <c>SetBytes</c> method sets the value of the specified column to the given
		/// byte array.
		/// </summary>
		/// <remarks>
		/// If no value has been set for the column, it is set to 
		/// NULL.
		/// </remarks>
		/// <param name="columnID">the ID of the byte array column to set.</param>
		/// <param name="val">the byte array value to set.</param>
		/// <exception cref="SQLException">If the operation fails in any way.</exception>
		public void SetBytes(short columnID, byte[] val) {
			int nativeKey = getNativeKey();

			// A null array becomes SQL NULL. Otherwise the whole array is sent, with its length
			// given explicitly.
			if( val != null ) {
				SQLCode code;
				if(DatabaseManager._nonClient)
				  code = ULNET_Table_SetBytes( nativeKey, columnID, val, val.Length );
			  else
			    code = ULNETC_Table_SetBytes( nativeKey, columnID, val, val.Length );
				if( code != SQLCode.SQLE_NOERROR )
					TableThrowException(code, columnID, val);
			} else {
				SetNull(columnID);
			}
		}

		/// <summary>
		/// The <c>AppendBytes</c> method appends the given byte lob.
		/// </summary>
		/// <remarks>
		/// If no value has been set for the column, it is set to 
		/// NULL.
		/// </remarks>
		/// <param name="columnID">the ID of the byte array column to set.</param>
		/// <param name="val">the byte array value to append.</param>
		/// <param name="srcOffset">the offset the in val to start appendling from.</param>
		/// <param name="count">the number of bytes to append.</param>
		/// <exception cref="SQLException">If the operation fails in any way.</exception>
		public void AppendBytes(short columnID, byte[] val, int srcOffset, int count) {
			int nativeKey = getNativeKey();

			// Rejects a null array, negative values, or a range past the end of the array before
			// native code reads it. For example, a length of 10 with offset 8 and count 3 fails
			// because 11 > 10. A very large offset plus count can overflow int and wrap to a
			// negative sum, which this comparison would not catch.
			if(val==null || srcOffset<0 || count<0 || srcOffset+count> val.Length) {
				throw new SQLException( SQLCode.SQLE_INVALID_PARAMETER, null, null, null);
            }

			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_AppendBytes( nativeKey, columnID, val, srcOffset, count);
			else
			  code = ULNETC_Table_AppendBytes( nativeKey, columnID, val, srcOffset, count);

			if( code != SQLCode.SQLE_NOERROR )
				TableThrowException(code, columnID, val);
		}

		/// <summary>
		/// The <c>AppendChars</c> method appends the given character lob.
		/// </summary>
		/// <remarks>
		/// If no value has been set for the column, it is set to 
		/// NULL.
		/// </remarks>
		/// <param name="columnID">the ID of the char array column to set.</param>
		/// <param name="val">the char array value to append.</param>
		/// <param name="srcOffset">the offset the in val to start appendling from.</param>
		/// <param name="count">the number of chars to append.</param>
		/// <exception cref="SQLException">If the operation fails in any way.</exception>
		public unsafe void AppendChars(short columnID, char[] val, int srcOffset, int count) {
			int nativeKey = getNativeKey();

			// Same bounds rule as AppendBytes, applied to a char array.
			if(val==null || srcOffset<0 || count<0 ||srcOffset+count> val.Length) {
				throw new SQLException( SQLCode.SQLE_INVALID_PARAMETER, null, null, null);
            }

			// An empty append returns without any native call, so a zero count never reaches the
			// native side. An empty array with offset 0 and count 0 also ends here, before the pin
			// below.
			if(count==0)
				return;

			SQLCode code;
			// The whole array is pinned and its base pointer is passed. The native side applies
			// srcOffset itself.
			fixed(char *p = val) {
				if(DatabaseManager._nonClient)
				  code = ULNET_Table_AppendChars( nativeKey, columnID, p, srcOffset, count);
				else
				  code = ULNETC_Table_AppendChars( nativeKey, columnID, p, srcOffset, count);
			}
			if( code != SQLCode.SQLE_NOERROR )
				TableThrowException(code, columnID, val);
		}

		/// <summary>
		/// The <c>SetNull</c> method sets the value of the specified column to 
		/// NULL.
		/// </summary>
		/// <param name="columnID">the ID of the column to set to NULL.</param>
		/// <exception cref="SQLException">If the operation fails in any way.</exception>
		public void SetNull( short columnID ) {
			int nativeKey = getNativeKey();
			SQLCode code;
			if(DatabaseManager._nonClient)
			  code = ULNET_Table_SetNull( nativeKey, columnID );
			else
			  code = ULNETC_Table_SetNull( nativeKey, columnID );
			if( code != SQLCode.SQLE_NOERROR )
				TableThrowException(code, columnID, null);
		}

		~Table(){
		}

		/// <summary>
		/// The <c>TableSchema</c> associated with this <c>Table</c>.
		/// </summary>
		public TableSchema Schema {
			get {
				return _schema;
			}
		}

		/// <summary>
		/// The Cursor base class reaches column metadata through this override, and it shares the
		/// same TableSchema instance returned by Schema.
		/// </summary>
		internal override CursorSchema BaseSchema {
			get {
				return _schema;
			}
		}

		// Gets the native key - throws an exception if not open
		private int getNativeKey() {
			int key;
			if(DatabaseManager._nonClient)
			  key = Connection.ULNET_Con_GetKey( _conn._jniKey, _jniSlot, true );
			else
			  key = Connection.ULNETC_Con_GetKey( _conn._jniKey, _jniSlot, true );
			if(key == 0)
				throw new SQLException( _closedCode, "Table", null, null );
			return key;
		}

		/// <summary>
		/// Always throws. The arguments attached depend on the code: column id and table name for
		/// null or modify violations, source CLR type and column SQL type for conversion errors,
		/// column id for an unknown column.
		/// </summary>
		private void TableThrowException(SQLCode sqlCode, short cid, object typeFrom) {
			switch(sqlCode) {
				case SQLCode.SQLE_COLUMN_CANNOT_BE_NULL:
				case SQLCode.SQLE_CANNOT_MODIFY:
					throw new SQLException(sqlCode, cid.ToString(), _schema.Name, null);
				case SQLCode.SQLE_CONVERSION_ERROR:
					SQLType type = _schema.GetColumnSQLType(_schema.GetColumnName(cid));
					// typeFrom is dereferenced here. The SetNull and SetToDefault callers pass
					// null, so this branch relies on those calls never returning a conversion
					// error.
					throw new SQLException(sqlCode, typeFrom.GetType().ToString(), type.ToString(), null);
				case SQLCode.SQLE_COLUMN_NOT_FOUND:
					throw new SQLException(sqlCode, cid.ToString(), null, null);
				default:
					throw new SQLException(sqlCode, null, null, null);
			}
		}

	}
}
