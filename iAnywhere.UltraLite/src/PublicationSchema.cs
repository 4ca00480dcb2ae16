/*
 * Wraps one publication name on a connection and asks native code for that publication's mask each
 * time a property is read, so nothing is cached. Name and Mask run the same lookup: they throw
 * when the connection key is zero, pin the name as a char array, and call one of two native entry
 * points chosen by DatabaseManager._nonClient. A zero mask is treated as not found.
 */
namespace iAnywhere.UltraLite {
	public sealed class PublicationSchema
	{
		public const int  SYNC_ALL_DB = 0;
		public const int  SYNC_ALL_PUBS = -1;

		/////////////////////////////////////////////////////////////////
		//
		// Property: Name
		//
		// Returns the Name of the Publication object that this PublicationSchema
		// represents
		//
		/////////////////////////////////////////////////////////////////
		public string Name {
			get 
			{
				if (_conn._jniKey == 0)
					throw new SQLException(SQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "PublicationSchema", null, null);

				int rc;
				unsafe
				{
					// The converted name is pinned so native code gets a fixed pointer; the
					// pointer is valid only inside this block.
					fixed ( char* fname = ValueSupport.ToNullArray( _name ) )
					{
						if (DatabaseManager._nonClient)
							rc = DatabaseSchema.ULNET_DS_GetPublicationMask(_conn._jniKey, fname);
						else
							rc = DatabaseSchema.ULNETC_DS_GetPublicationMask(_conn._jniKey, fname);
					}
				}
				// Name re-checks that the publication exists and returns the stored name only when
				// the mask is nonzero.
				if (rc != 0)
					return _name;

				throw new SQLException(SQLCode.SQLE_PUBLICATION_NOT_FOUND, _name, null, null);
			}
		}

		/////////////////////////////////////////////////////////////////
		//
		// Property: Mask
		//
		// Returns the Mask of the Publication object that this PublicationSchema
		// represents
		//
		/////////////////////////////////////////////////////////////////
		public int Mask {
			get {
				if (_conn._jniKey == 0)
					throw new SQLException(SQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "PublicationSchema", null, null);

				int rc;
				unsafe
				{
					fixed ( char* fname = ValueSupport.ToNullArray( _name ) )
					{
						if (DatabaseManager._nonClient)
							rc = DatabaseSchema.ULNET_DS_GetPublicationMask(_conn._jniKey, fname);
						else
							rc = DatabaseSchema.ULNETC_DS_GetPublicationMask(_conn._jniKey, fname);
					}
				}
				// Because zero means not found, any mask this property returns is nonzero.
				if (rc != 0)
					return rc;

				throw new SQLException(SQLCode.SQLE_PUBLICATION_NOT_FOUND, _name, null, null);
			}
		}

		public bool IsOpen {
			get { 
				// This reflects only the connection's state, not whether the publication still
				// exists.
				return (_conn._jniKey == 0) ? false : true;
			}
		}

		internal PublicationSchema(Connection conn, string name)
		{
			_name = name;
			_conn = conn;
		}
		
		string _name;
		Connection _conn;
	}
}
