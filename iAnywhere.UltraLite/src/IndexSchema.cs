/*
 * Describes one index through a slot held in a Connection: the constructor leaves the object
 * unbound, and open attaches a connection and slot number. Most members first resolve the slot to
 * a native key with the connection's GetKey import and throw an object-closed SQLException when
 * that key is 0, then call the native function chosen by DatabaseManager._nonClient. Name and flag
 * getters get a status through an SQLCode out value and throw when it signals failure. The
 * finalizer frees the slot under a lock on the connection, but only while the connection is still
 * open.
 */
namespace iAnywhere.UltraLite
{
    using System;
    using System.Runtime.InteropServices;
    using System.Data.Common;
    using System.Data.SqlTypes;

    // Index Schema class
    public sealed class IndexSchema
    {
        // internal constructor, users can't instantiate IndexSchema
        internal IndexSchema()
        {
            // Zero slot and null connection until open is called; every member except the
            // finalizer dereferences _conn, so open must come first.
            _jniSlot = 0;
            _conn = null;
        }

        internal void open( Connection conn, int indexSlot )
        {
            // Stores the slot number only; the native key behind it is looked up again on every
            // access, so a closed slot is detected at the next call.
            _jniSlot = indexSlot;
            _conn = conn;
        }

        // getter for index name
        public unsafe string Name
        {
            get
            {
                // GetNativeKey throws when the slot no longer has a key, so this getter never
                // returns a name for a closed index.
                int key = GetNativeKey();
                char* name;
                if( DatabaseManager._nonClient )
                    name = ULNET_IS_GetName( key );
                else
                    name = ULNETC_IS_GetName( key );
                return ValueSupport.CharPtrToString( name );
            }
        }

        // getter for number of columns in index
        public short ColumnCount
        {
            get
            {
                int key;

                // ColumnCount does its own lookup and returns 0 on a missing key instead of
                // throwing, unlike the other getters.
                if( DatabaseManager._nonClient )
                    key = Connection.ULNET_Con_GetKey( _conn._jniKey, _jniSlot, true );
                else
                    key = Connection.ULNETC_Con_GetKey( _conn._jniKey, _jniSlot, true );

                if( key == 0 )
                    return 0;

                // The native count is a short, so it is returned directly without a status code.
                if( DatabaseManager._nonClient )
                    return ULNET_IS_ColumnCount( key );
                else
                    return ULNETC_IS_ColumnCount( key );
            }
        }

        // getter for referenced index name used by a foreign key
        public unsafe string ReferencedIndexName
        {
            get
            {
                int key = GetNativeKey();
                SQLCode code;
                char* name;
                if( DatabaseManager._nonClient )
                    name = ULNET_IS_GetReferencedIndexName( key, &code );
                else
                    name = ULNETC_IS_GetReferencedIndexName( key, &code );
                // Any nonzero status throws, with the index name as text; reading Name resolves
                // the key again.
                if( code != 0 )
                    throw new SQLException( code, Name, null, null );
                return ValueSupport.CharPtrToString( name );
            }
        }

        // getter for referenced table name used by a foreign key
        public unsafe string ReferencedTableName
        {
            get
            {
                int key = GetNativeKey();
                SQLCode code;
                char* name;
                if( DatabaseManager._nonClient )
                    name = ULNET_IS_GetReferencedTableName( key, &code );
                else
                    name = ULNETC_IS_GetReferencedTableName( key, &code );
                // Same rule as ReferencedIndexName: any nonzero status throws, with the index name
                // in the exception.
                if( code != 0 )
                    throw new SQLException( code, Name, null, null );
                return ValueSupport.CharPtrToString( name );
            }
        }

        // Get the name of the column with the specified colIDInIndex
        public unsafe string GetColumnName( short colIDInIndex )
        {
            int key = GetNativeKey();
            SQLCode code;
            char* name;
            if( DatabaseManager._nonClient )
                name = ULNET_IS_GetColumnName( key, colIDInIndex, &code );
            else
                name = ULNETC_IS_GetColumnName( key, colIDInIndex, &code );
            // The failing column ID is passed to the exception as text, for example "3".
            if( code != 0 )
                throw new SQLException( code, colIDInIndex.ToString(), null, null );
            return ValueSupport.CharPtrToString( name );
        }

        // Determine whether the named column is descending
        public unsafe bool IsColumnDescending( string name )
        {
            int key = GetNativeKey();
            // The key is resolved before the null test, so a closed index reports object-closed
            // even when name is also null.
            if( name != null )
            {
                SQLCode code;
                bool value;
                // The name is pinned as a null-terminated array for the native call, which writes
                // its status through code.
                fixed( char* natName = ValueSupport.ToNullArray( name ) )
                {
                    if( DatabaseManager._nonClient )
                        value = ULNET_IS_IsColumnDescending( key, natName, &code );
                    else
                        value = ULNETC_IS_IsColumnDescending( key, natName, &code );
                }
                // Any nonzero status throws, with no text attached.
                if( code != 0 )
                    throw new SQLException( code, null, null, null );
                return value;
            }
            else
                throw new SQLException( SQLCode.SQLE_ARGUMENT_CANNOT_BE_NULL, "name", "IndexSchema.IsColumnDescending", null );
        }

        // Determine whether an index is unique
        public unsafe bool IsUniqueIndex
        {
            get
            {
                int key = GetNativeKey();
                SQLCode code;
                bool value;
                if( DatabaseManager._nonClient )
                    value = ULNET_IS_IsUniqueIndex( key, &code );
                else
                    value = ULNETC_IS_IsUniqueIndex( key, &code );
                // IsUniqueIndex, IsUniqueKey, IsPrimaryKey and IsForeignKey all throw on any
                // nonzero status.
                if( code != 0 )
                    throw new SQLException( code, null, null, null );
                return value;
            }
        }

        // Determine whether an index is a unique key
        public unsafe bool IsUniqueKey
        {
            get
            {
                int key = GetNativeKey();
                SQLCode code;
                bool value;
                if( DatabaseManager._nonClient )
                    value = ULNET_IS_IsUniqueKey( key, &code );
                else
                    value = ULNETC_IS_IsUniqueKey( key, &code );
                // Same nonzero-status rule as IsUniqueIndex.
                if( code != 0 )
                    throw new SQLException( code, null, null, null );
                return value;
            }
        }

        // Determine whether an index is primary key
        public unsafe bool IsPrimaryKey
        {
            get
            {
                int key = GetNativeKey();
                SQLCode code;
                bool value;
                if( DatabaseManager._nonClient )
                    value = ULNET_IS_IsPrimaryKey( key, &code );
                else
                    value = ULNETC_IS_IsPrimaryKey( key, &code );
                // Same nonzero-status rule as IsUniqueIndex.
                if( code != 0 )
                    throw new SQLException( code, null, null, null );
                return value;
            }
        }

        // Determine whether an index is foreign key
        public unsafe bool IsForeignKey
        {
            get
            {
                int key = GetNativeKey();
                SQLCode code;
                bool value;
                if( DatabaseManager._nonClient )
                    value = ULNET_IS_IsForeignKey( key, &code );
                else
                    value = ULNETC_IS_IsForeignKey( key, &code );
                // Same nonzero-status rule as IsUniqueIndex.
                if( code != 0 )
                    throw new SQLException( code, null, null, null );
                return value;
            }
        }

        // Determine whether a foreign key is nullable
        public unsafe bool IsForeignKeyNullable
        {
            get
            {
                int key = GetNativeKey();
                SQLCode code;
                bool value;
                if( DatabaseManager._nonClient )
                    value = ULNET_IS_IsForeignKeyNullable( key, &code );
                else
                    value = ULNETC_IS_IsForeignKeyNullable( key, &code );
                // Only a negative status throws here; a positive status still returns the native
                // value.
                if( code < 0 )
                    throw new SQLException( code, Name, null, null );
                return value;
            }
        }

        // Determine whether a foreign key is check on commit, false if it is check on insert
        public unsafe bool IsForeignKeyCheckOnCommit
        {
            get
            {
                int key = GetNativeKey();
                SQLCode code;
                bool value;
                if( DatabaseManager._nonClient )
                    value = ULNET_IS_IsForeignKeyCheckOnCommit( key, &code );
                else
                    value = ULNETC_IS_IsForeignKeyCheckOnCommit( key, &code );
                // As in IsForeignKeyNullable, only negative codes throw, and the index name goes
                // into the exception.
                if( code < 0 )
                    throw new SQLException( code, Name, null, null );
                return value;
            }
        }

        // destructor to perform slot housekeeping
        ~IndexSchema()
        {
            // An index that was never opened, or was already finalized, has a null connection and
            // needs no cleanup.
            if( _conn != null )
            {
                // Locking the connection object serializes this cleanup with any other code that
                // locks the same connection.
                lock( _conn )
                {
                    // The slot is freed only while the connection still has a key; after the
                    // connection closes, nothing is sent to native code.
                    if( _conn._jniKey != 0 )
                    {
                        if( DatabaseManager._nonClient )
                            Connection.ULNET_Con_CloseAndFreeSlot( _conn._jniKey, _jniSlot, false );
                        else
                            Connection.ULNETC_Con_CloseAndFreeSlot( _conn._jniKey, _jniSlot, false );
                        // -1 marks the slot as released, so later lookups with it do not reach a
                        // live slot number.
                        _jniSlot = -1;
                    }
                }
                // Clearing the connection makes a second run of this block skip the cleanup.
                _conn = null;
            }

        }

        // determine whether index schema is open or closed
        public bool IsOpen
        {
            get
            {
                int key;

                // Unlike the other getters, IsOpen returns false for a missing key instead of
                // throwing.
                if( DatabaseManager._nonClient )
                    key = Connection.ULNET_Con_GetKey( _conn._jniKey, _jniSlot, true );
                else
                    key = Connection.ULNETC_Con_GetKey( _conn._jniKey, _jniSlot, true );

                return ( key != 0 );
            }
        }

        // retrieve slot's underlying native key and verify that it is still valid
        private int GetNativeKey()
        {
            // Resolves the current native key for the slot; the same lookup is written inline in
            // ColumnCount and IsOpen.
            int key;

            if( DatabaseManager._nonClient )
                key = Connection.ULNET_Con_GetKey( _conn._jniKey, _jniSlot, true );
            else
                key = Connection.ULNETC_Con_GetKey( _conn._jniKey, _jniSlot, true );

            if( key != 0 )
                return key;

            // A zero key means the slot or its connection is gone, and this is reported with
            // "IndexSchema" as the object name.
            throw new SQLException( SQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "IndexSchema", null, null );
        }

        internal int _jniSlot;    // the ID of this slot in the connection object
        internal Connection _conn;    // the connection object that this slot belongs to

        /// <summary>
        /// Each native function below has two imports with identical signatures, one per library,
        /// and members choose between them with DatabaseManager._nonClient.
        /// </summary>
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern char* ULNET_IS_GetName( int key );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern char* ULNETC_IS_GetName( int key );
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private static extern short ULNET_IS_ColumnCount( int key );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private static extern short ULNETC_IS_ColumnCount( int key );
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern char* ULNET_IS_GetReferencedIndexName( int key, SQLCode* code );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern char* ULNETC_IS_GetReferencedIndexName( int key, SQLCode* code );
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern char* ULNET_IS_GetReferencedTableName( int key, SQLCode* code );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern char* ULNETC_IS_GetReferencedTableName( int key, SQLCode* code );

        /// <summary>
        /// The column's position in the index is passed as a short, matching the parameter of
        /// GetColumnName.
        /// </summary>
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern char* ULNET_IS_GetColumnName( int key, short colIDInIndex, SQLCode* code );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern char* ULNETC_IS_GetColumnName( int key, short colIDInIndex, SQLCode* code );
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern bool ULNET_IS_IsColumnDescending( int key, char* name, SQLCode* code );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern bool ULNETC_IS_IsColumnDescending( int key, char* name, SQLCode* code );
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern bool ULNET_IS_IsUniqueIndex( int key, SQLCode* code );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern bool ULNETC_IS_IsUniqueIndex( int key, SQLCode* code );
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern bool ULNET_IS_IsUniqueKey( int key, SQLCode* code );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern bool ULNETC_IS_IsUniqueKey( int key, SQLCode* code );
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern bool ULNET_IS_IsPrimaryKey( int key, SQLCode* code );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern bool ULNETC_IS_IsPrimaryKey( int key, SQLCode* code );
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern bool ULNET_IS_IsForeignKey( int key, SQLCode* code );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern bool ULNETC_IS_IsForeignKey( int key, SQLCode* code );
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern bool ULNET_IS_IsForeignKeyNullable( int key, SQLCode* code );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern bool ULNETC_IS_IsForeignKeyNullable( int key, SQLCode* code );
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern bool ULNET_IS_IsForeignKeyCheckOnCommit( int key, SQLCode* code );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern bool ULNETC_IS_IsForeignKeyCheckOnCommit( int key, SQLCode* code );
    }
}
