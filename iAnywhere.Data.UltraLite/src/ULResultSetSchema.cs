/*
 * Works out key, unique and read-only column metadata for a query's result set from the indexes of
 * the tables its columns come from. SetKeyUniqueColumns groups the schema-table rows by base table
 * name and, for each table, calls GetColumnKeyInfo, which walks that table's primary-key and
 * unique indexes and records flags per result column. A final pass copies those flags back into
 * the schema table. Key marking is shared through the doIsKey flag: once one index fully covers
 * the result columns, no later table or index is marked as a key.
 */
namespace iAnywhere.Data.UltraLite
{
	using System;
    using System.Collections;
    using System.Data;

	public sealed class ULResultSetSchema : ULCursorSchema
    {
        /// <summary>
        /// Bit flags combined in each info[] entry; MAYBE_KEY_FLAG only tracks a candidate while an
        /// index is scanned and never reaches the schema table.
        /// </summary>
        const int IS_KEY_FLAG       = 0x01;
        const int IS_UNIQUE_FLAG    = 0x02;
        const int IS_READ_ONLY_FLAG = 0x04;
        const int MAYBE_KEY_FLAG    = 0x08;

        private string _sql;

        internal ULResultSetSchema()
        {
            _sql = null;
        }

		/// <summary>
		/// Opens the base with the connection before taking the native handle and counting columns;
		/// the SQL text is kept as the schema's Name.
		/// </summary>
		internal void Open( ULConnection conn, IntPtr natSchema, string sql )
        {
            Open( conn );
			_natSchema = natSchema;
            GetColumnCount();
            _sql = sql;
        }

        protected override void VerifyOpen()
		{
			if( !_isOpen )
				throw new ULException( ULSQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "ULResultSetSchema" );
		}
		
		//
        //! Gets query associated with the result set.
        public override string Name
        {
            get
            {
                VerifyOpen();
                return _sql;
            }
        }
	
		/// <summary>
		/// From a DataTable, get the unique base tables and pass them to
        /// GetColumnKeyInfo to do the schema prefetching.
		/// </summary>
		/// <param name="schemaTable">result set schema as a DataTable</param>
		internal override void SetKeyUniqueColumns( DataTable schemaTable, int rowCount, 
											  int cBaseTableName,
											  int cInternalUseOnly,
											  int cIsKey,
											  int cIsUnique,
											  int cIsReadOnly )
		{
			object baseTableName;
			string bTable;

			// Used only as a set of distinct, non-empty base table names; the values stay null.
			Hashtable htTable = new Hashtable();

			// Pass 1: get the unique base tables
			foreach( DataRow row in schemaTable.Rows )
			{
				baseTableName = row[cBaseTableName];
				if( DBNull.Value.Equals( baseTableName ) || ( 0 == ((string)baseTableName).Length ) )
					continue;
				bTable = (string)baseTableName;
				htTable[ bTable ] = null;
			}

			// With no base table there is nothing to look up, so the key, unique and read-only
			// cells are left unchanged.
			if( htTable.Count < 1 )
				return;

			int[] columns = new int[ rowCount ];
			int[] info = new int[ rowCount ];

			bool doIsKey = true;
			foreach( DictionaryEntry entry in htTable )
			{
				bTable = (string)entry.Key;
				for( int i = 0; i < rowCount; i++ )
				{
					DataRow row = schemaTable.Rows[i];

					// columns[i] holds the row's positive cInternalUseOnly value (compared later
					// with a 1-based table column ordinal), or -1 when the row belongs to another
					// table or has none.
					if( bTable.Equals( row[cBaseTableName] )
						&& (int)row[cInternalUseOnly] > 0 )
					{
						columns[i] = (int)row[cInternalUseOnly];
						info[i] = 0;
					}
					else
						columns[i] = -1;
				}
				// Once any table yields a complete key, later tables are searched only for unique
				// and read-only flags.
				if( GetColumnKeyInfo( bTable, doIsKey, rowCount, columns, info ) )
					doIsKey = false;
			}

			// Final pass
			{
				for( int i = 0; i < rowCount; i++ )
				{
					DataRow row = schemaTable.Rows[i];
					if( (int)row[cInternalUseOnly] > 0 )
					{
						// IsKey is overwritten only when some index fully covered the result set;
						// otherwise the existing value stays.
						if( !doIsKey )   // at least one of the columns was part of a key
							row[cIsKey]	= ((info[i] & IS_KEY_FLAG) != 0);
						row[cIsUnique]    = ((info[i] & IS_UNIQUE_FLAG) != 0);
						row[cIsReadOnly]  = ((info[i] & IS_READ_ONLY_FLAG) != 0);
					}
				}
			}
		}

		/// <summary>
		/// Methods on ULDatabaseSchema objects
		/// </summary>
		internal bool GetColumnKeyInfo( string baseTable, bool doIsKey, int colCount, int[] columns, int[] info )
		{
			// Returns true only when an index with MAYBE_KEY_FLAG still set matched every one of
			// its columns in the result set.
			bool gotIsKey = false;
            ULDatabaseSchema dbSchema = _conn.Schema;
			ULTableSchema tSchema = dbSchema.GetTableSchema( baseTable );

			int cIndexes = tSchema.IndexCount;

            for( int indexID = 1; indexID <= cIndexes; indexID++ )
			{
				string indexName = tSchema.GetIndexName( indexID );
				ULIndexSchema iSchema = tSchema.GetIndex( indexName );

				int indexColCount = iSchema.ColumnCount;
				int qualified = 0;
				int flags = 0; // just for this index
				if( iSchema.IsPrimaryKey )
				{
					flags = IS_READ_ONLY_FLAG;
					if( 1 == indexColCount )
						flags |= IS_UNIQUE_FLAG;
					if( doIsKey )
						flags |= MAYBE_KEY_FLAG;
				}
				else if( iSchema.IsUniqueIndex || iSchema.IsUniqueKey )
				{
					// A multi-column unique index cannot make a single column unique, so it can
					// only be a key candidate.
					if( 1 == indexColCount )
						flags = IS_UNIQUE_FLAG;
					else if( doIsKey )
						flags = MAYBE_KEY_FLAG;
				}
				
				// Indexes that are neither primary nor unique have flags 0 and are skipped; the
				// loop also stops once a multi-column unique candidate loses MAYBE_KEY_FLAG.
				for( short iCol = 1; ( ( iCol <= indexColCount ) && ( flags != 0 ) ); iCol++ )
				{
                    string name = iSchema.GetColumnName( iCol );
					int ordinal = tSchema.GetColumnID( name ) + 1;
					bool foundIt = false;
					for( int keyIx = 0; keyIx < colCount; keyIx++ )
					{
						if( columns[ keyIx ] == ordinal )
						{
							foundIt = true;
							info[ keyIx ] = flags;
						}
					}
					if( foundIt )
						qualified++;
					else if( ( flags & MAYBE_KEY_FLAG ) != 0 )
						flags -= MAYBE_KEY_FLAG;
				}

				// For example, primary key (a,b) with only a selected: b is not found,
				// MAYBE_KEY_FLAG is dropped, a is marked read-only only, and no key is reported.
				if( ( indexColCount == qualified ) && ( ( flags & MAYBE_KEY_FLAG ) != 0 ) )
				{
					for( short iCol = 1; iCol <= indexColCount; iCol++ )
					{
						string name = iSchema.GetColumnName( iCol );
						int ordinal = tSchema.GetColumnID( name ) + 1;
						for( int keyIx = 0; keyIx < colCount; keyIx++ )
						{
							if( columns[ keyIx ] == ordinal )
								info[ keyIx ] |= IS_KEY_FLAG;
						}
					}
					gotIsKey = true;
					doIsKey = false;
				}
                iSchema.Close();
            }
			tSchema.Close();
			return gotIsKey;
        }
	}
}
