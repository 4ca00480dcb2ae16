/*
 * Exposes read-only facts about the schema of the database behind one connection (table and
 * publication counts and names, signature, collation, case sensitivity, string properties) and
 * applies schema changes from a file. Every member reads the connection's _jniKey at call time,
 * and zero means closed: the counts then return 0, IsOpen returns false, and the other members
 * throw an object-closed SQLException. Each native function is imported twice with the same
 * signature, once per native library, and DatabaseManager._nonClient picks which one runs. The
 * listener form of ApplyFile starts the upgrade on a worker thread with a second connection, while
 * the calling thread relays progress reports to the listener until the final state arrives.
 */
namespace iAnywhere.UltraLite
{
    using System;
    using System.Runtime.InteropServices;
    using System.Data.Common;
    using System.Data.SqlTypes;

    // database schema class
    // contains objects to access database schema information
    public sealed class DatabaseSchema
    {
        // internal constructor, so user can't instantiate this class
        internal DatabaseSchema( Connection conn )
        {
            // Only the connection is kept, not its key, so each member sees whether the connection
            // is open or closed at the moment it is called.
            _conn = conn;
        }

        // getter for number of tables in database
        public int TableCount
        {
            get
            {
                // Counts report 0 on a closed connection instead of throwing, unlike Signature and
                // most other members below.
                if( _conn._jniKey == 0 )
                    return 0;
                // Both imports take the same connection key; the flag decides only which library
                // receives the call.
                if( DatabaseManager._nonClient )
                    return ULNET_DS_GetTableCount( _conn._jniKey );
                else
                    return ULNETC_DS_GetTableCount( _conn._jniKey );
            }
        }

        // getter for number of publications in database
        public int PublicationCount
        {
            get
            {
                if( _conn._jniKey == 0 )
                    return 0;
                if( DatabaseManager._nonClient )
                    return ULNET_DS_GetPublicationCount( _conn._jniKey );
                else
                    return ULNETC_DS_GetPublicationCount( _conn._jniKey );
            }
        }

        // getter for database signature
        public unsafe string Signature
        {
            get
            {
                // A closed connection throws here rather than returning an empty or null
                // signature.
                if( _conn._jniKey == 0 )
                    throw new SQLException( SQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "DatabaseSchema", null, null );
                char* res;
                if( DatabaseManager._nonClient )
                    res = ULNET_DS_GetSignature( _conn._jniKey );
                else
                    res = ULNETC_DS_GetSignature( _conn._jniKey );
                // The native call returns a character pointer, which is turned into a managed
                // string before returning.
                return ValueSupport.CharPtrToString( res );
            }
        }

        // determine whether database schema is open or closed
        public bool IsOpen
        {
            get
            {
                // Tests only the key and makes no native call, so this property never throws.
                return ( _conn._jniKey != 0 );
            }
        }

        // function to get string valued database properties
        public unsafe string GetDatabaseProperty( string name )
        {
            if( _conn._jniKey == 0 )
                throw new SQLException( SQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "DatabaseSchema", null, null );
            // The null check must come before ToNullArray, which builds the null-terminated buffer
            // the native side reads.
            if( name == null )
                throw new SQLException( SQLCode.SQLE_INVALID_SQL_IDENTIFIER, null, null, null );
            SQLCode code;
            char* res;
            // fixed pins the null-terminated array for the duration of the call; the native
            // function also writes its status through the address of code.
            fixed( char* natName = ValueSupport.ToNullArray( name ) )
            {
                if( DatabaseManager._nonClient )
                    res = ULNET_DS_GetStringProperty( _conn._jniKey, natName, &code );
                else
                    res = ULNETC_DS_GetStringProperty( _conn._jniKey, natName, &code );
            }
            // Only a negative code is an error; zero or a positive code falls through, and the
            // returned string is converted and handed back.
            if( code < 0 )
                throw new SQLException( code, null, null, null );
            return ValueSupport.CharPtrToString( res );
        }

        // function to apply a schema change from a file
        public unsafe void ApplyFile(
            SchemaParms parms,
            SchemaUpgradeListener listener )
        {
            if( _conn._jniKey == 0 )
                throw new SQLException( SQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "DatabaseSchema", null, null );

            // prevent mixed mode deadlock
            System.GC.Collect();
            // Waiting for finalizers lets pending ones finish before the upgrade begins, such as
            // IndexSchema's finalizer, which locks the connection and frees a native slot.
            System.GC.WaitForPendingFinalizers();

            // The argument checks come after the forced collection, so even a call with a null
            // argument pays for a full collection.
            if( parms == null || listener == null )
                throw new SQLException( SQLCode.SQLE_INVALID_PARAMETER, null, null, null );

            int natData;

            // Init allocates the native report channel that the worker thread and this thread
            // share through the natData handle.
            if( DatabaseManager._nonClient )
                natData = ULNET_SU_Init();
            else
                natData = ULNETC_SU_Init();

            // A zero handle means the channel could not be created, and this is reported as memory
            // exhausted before any thread is started.
            if( natData == 0 )
                throw new SQLException( SQLCode.SQLE_DYNAMIC_MEMORY_EXHAUSTED, null, null, null );

            // The worker receives this connection only to open a second connection with the same
            // open parameters; the upgrade itself runs on that second connection.
            UpgradeClass uc = new UpgradeClass( _conn, parms, natData );
            System.Threading.Thread thread = new System.Threading.Thread( new System.Threading.ThreadStart( uc.DoUpgrade ) );

            // The worker starts before the loop, and the loop then reads reports until one carries
            // STATE_LAST; the worker's final native call is SU_Last on the same handle.
            thread.Start();
            // STATE_STARTING is only a seed that lets the loop run once; the first report
            // overwrites it.
            SchemaUpgradeState state = SchemaUpgradeState.STATE_STARTING;

            while( state != SchemaUpgradeState.STATE_LAST )
            {
                uint progressCounter;
                uint finalProgCount;
                uint upgOps;
                // Each pass fetches exactly one report into the four locals through their
                // addresses.
                if( DatabaseManager._nonClient )
                    ULNET_SU_GetNextReport( natData, &state, &progressCounter, &finalProgCount, &upgOps );
                else
                    ULNETC_SU_GetNextReport( natData, &state, &progressCounter, &finalProgCount, &upgOps );

                // Note, when state is STATE_LAST, 
                // the dll doesn't set the progressCounter, finalProgCount, and upgOps
                if( state != SchemaUpgradeState.STATE_LAST
                    && listener.SchemaUpgrading( new SchemaUpgradeData( state, progressCounter, finalProgCount, upgOps ) ) )
                {
                    // stop, as requested
                    if( DatabaseManager._nonClient )
                        ULNET_SU_Stop( natData );
                    else
                        ULNETC_SU_Stop( natData );
                }
                // Continue is sent after every report, including the STATE_LAST one and after a
                // Stop request, so when the listener asks to stop, the loop keeps reading reports
                // until STATE_LAST instead of leaving at once.
                if( DatabaseManager._nonClient )
                    ULNET_SU_Continue( natData );
                else
                    ULNETC_SU_Continue( natData );
            }
            // Complete is called once, after STATE_LAST has been seen and before any worker error
            // is rethrown.
            if( DatabaseManager._nonClient )
                ULNET_SU_Complete( natData );
            else
                ULNETC_SU_Complete( natData );
            // The worker stores only SQLExceptions, and this rethrows one on the calling thread
            // after the listener has received every report.
            if( uc.error_ != null )
                throw uc.error_;
        }

        // function to apply a schema change from a file synchronously
        public unsafe void ApplyFile( SchemaParms parms )
        {
            // This form reports no progress and runs the upgrade directly on the current
            // connection, through an import declared on Connection.
            if( _conn._jniKey == 0 )
                throw new SQLException( SQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "DatabaseSchema", null, null );
            // prevent mixed mode deadlock
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            // As in the listener form, the argument check follows the garbage collection.
            if( parms == null )
                throw new SQLException( SQLCode.SQLE_INVALID_PARAMETER, null, null, null );
            SQLCode code;
            if( DatabaseManager._nonClient )
                code = Connection.ULNET_Con_UpgradeSchemaFromFile( _conn._jniKey, parms._natKey );
            else
                code = Connection.ULNETC_Con_UpgradeSchemaFromFile( _conn._jniKey, parms._natKey );
            // Any nonzero code, positive or negative, goes to the connection's RuntimeError,
            // unlike GetDatabaseProperty, which rejects only negative codes.
            if( code != 0 )
                _conn.RuntimeError( code );
        }

        // function to get table name
        public unsafe string GetTableName( int tableID )
        {
            if( _conn._jniKey == 0 )
                throw new SQLException( SQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "DatabaseSchema", null, null );
            // IDs from 1 to 65535 fit the native ushort, so the cast cannot wrap; for example, 0
            // or 70000 skips the native call and throws table-not-found with "0" or "70000" as
            // text.
            if( tableID > 0 && tableID <= 65535 )
            {
                SQLCode code;
                char* res;
                if( DatabaseManager._nonClient )
                    res = ULNET_DS_GetTableName( _conn._jniKey, (ushort)tableID, &code );
                else
                    res = ULNETC_DS_GetTableName( _conn._jniKey, (ushort)tableID, &code );

                // A negative status throws with the table ID as text; other codes return the
                // converted name.
                if( code < 0 )
                    throw new SQLException( code, tableID.ToString(), null, null );
                return ValueSupport.CharPtrToString( res );
            }
            throw new SQLException( SQLCode.SQLE_TABLE_NOT_FOUND, tableID.ToString(), null, null );
        }

        /// <summary>
        /// Upper bound on publication IDs that GetPublicationName accepts, so valid IDs run from 1
        /// to 32.
        /// </summary>
        private const int MaxNumberPublications = 32;

        // function to get publication name
        public unsafe string GetPublicationName( int pubID )
        {
            if( _conn._jniKey == 0 )
                throw new SQLException( SQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "DatabaseSchema", null, null );
            // For example, pubID 33 or 0 throws publication-not-found with the ID as text, without
            // calling native code.
            if( pubID <= MaxNumberPublications && pubID > 0 )
            {
                SQLCode code;
                char* res;
                if( DatabaseManager._nonClient )
                    res = ULNET_DS_GetPublicationName( _conn._jniKey, pubID, &code );
                else
                    res = ULNETC_DS_GetPublicationName( _conn._jniKey, pubID, &code );
                if( code < 0 )
                    throw new SQLException( code, pubID.ToString(), null, null );
                return ValueSupport.CharPtrToString( res );
            }
            throw new SQLException( SQLCode.SQLE_PUBLICATION_NOT_FOUND, pubID.ToString(), null, null );
        }

        // function to get publication schema
        public unsafe PublicationSchema GetPublicationSchema( string name )
        {
            if( _conn._jniKey == 0 )
                throw new SQLException( SQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "DatabaseSchema", null, null );
            // A null name throws an invalid-identifier error (the else branch) instead of reaching
            // ToNullArray.
            if( name != null )
            {
                int value;
                fixed( char* natName = ValueSupport.ToNullArray( name ) )
                {
                    if( DatabaseManager._nonClient )
                        value = ULNET_DS_GetPublicationMask( _conn._jniKey, natName );
                    else
                        value = ULNETC_DS_GetPublicationMask( _conn._jniKey, natName );
                }
                // The native mask is used only as an existence test, where nonzero means the name
                // was found; the returned PublicationSchema keeps the connection and the name, not
                // the mask.
                if( value != 0 )
                    return new PublicationSchema( _conn, name );
                else
                    throw new SQLException( SQLCode.SQLE_PUBLICATION_NOT_FOUND, name, null, null );
            }
            else
                throw new SQLException( SQLCode.SQLE_INVALID_SQL_IDENTIFIER, null, null, null );
        }

        // get table number in a list of publications
        public int GetTableCountInPublications( int mask )
        {
            if( _conn._jniKey == 0 )
                throw new SQLException( SQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "DatabaseSchema", null, null );
            // The mask is passed through unchecked, so its meaning is left entirely to the native
            // function.
            if( DatabaseManager._nonClient )
                return ULNET_DS_GetTableCountInPublications( _conn._jniKey, mask );
            else
                return ULNETC_DS_GetTableCountInPublications( _conn._jniKey, mask );
        }

        // determines whether database is case sensitive
        public bool IsCaseSensitive
        {
            get
            {
                if( _conn._jniKey == 0 )
                    throw new SQLException( SQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "DatabaseSchema", null, null );
                // Unlike IsOpen, this property throws on a closed connection.
                bool result;
                if( DatabaseManager._nonClient )
                    result = ULNET_DS_IsCaseSensitive( _conn._jniKey );
                else
                    result = ULNETC_DS_IsCaseSensitive( _conn._jniKey );
                return result;
            }
        }

        // gets the collation name that the database uses
        public unsafe string CollationName
        {
            get
            {
                if( _conn._jniKey == 0 )
                    throw new SQLException( SQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "DatabaseSchema", null, null );

                char* res;
                if( DatabaseManager._nonClient )
                    res = ULNET_DS_GetCollationName( _conn._jniKey );
                else
                    res = ULNETC_DS_GetCollationName( _conn._jniKey );
                // The collation name comes back as a native character pointer and is converted
                // like the other strings.
                return ValueSupport.CharPtrToString( res );
            }
        }

        // worker that actually performs the schema change on its own thread
        private class UpgradeClass
        {
            // constructor
            public UpgradeClass( Connection c, SchemaParms parms, int data )
            {
                // error_ starts null, and ApplyFile treats null after the loop as success.
                conn_ = c;
                data_ = data;
                parms_ = parms;
                error_ = null;
            }

            // function to do schema upgrade
            public void DoUpgrade()
            {
                // Starts as null so that the cleanup below closes a connection only if
                // OpenConnection succeeded.
                Connection realConn = null;
                try
                {
                    // A separate connection is opened through the same DatabaseManager using the
                    // original connection's open parameters, so the upgrade does not run on the
                    // connection the caller holds.
                    realConn = conn_._dbMgr.OpenConnection( conn_.ConnectionOpenParms );

                    SQLCode code;
                    if( DatabaseManager._nonClient )
                        code = ULNET_SU_ApplyFile( realConn._jniKey, parms_._natKey, data_ );
                    else
                        code = ULNETC_SU_ApplyFile( realConn._jniKey, parms_._natKey, data_ );

                    // A nonzero code is passed to RuntimeError on the worker's connection; an
                    // SQLException from it or from OpenConnection is caught and stored for the
                    // calling thread.
                    if( code != 0 )
                        realConn.RuntimeError( code );
                }
                catch( SQLException e )
                {
                    error_ = e;
                }

                // This runs after both success and a caught SQLException, so the worker's
                // connection is closed either way.
                if( realConn != null )
                    realConn.Close();
                // SU_Last is reached on both paths, and it is the worker's last use of the shared
                // handle.
                if( DatabaseManager._nonClient )
                    ULNET_SU_Last( data_ );
                else
                    ULNETC_SU_Last( data_ );
            }

            /// <summary>
            /// Written by the worker thread and read by ApplyFile once the report loop has ended.
            /// </summary>
            internal SQLException error_;
            private Connection conn_;
            private int data_;
            private SchemaParms parms_;

            /// <summary>
            /// These imports are used only by the worker thread; the polling and control imports
            /// belong to the outer class.
            /// </summary>
            [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
            private static extern SQLCode ULNET_SU_ApplyFile( int key, int parmsKey, int data );
            [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
            private static extern SQLCode ULNETC_SU_ApplyFile( int key, int parmsKey, int data );
            [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
            private static extern void ULNET_SU_Last( int data );
            [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
            private static extern void ULNETC_SU_Last( int data );
        };

        /// <summary>
        /// The connection this schema describes; its _jniKey is the key passed to every native
        /// call.
        /// </summary>
        private Connection _conn;

        /// <summary>
        /// Each native function below has two imports with identical signatures, one per library,
        /// and members choose between them with DatabaseManager._nonClient.
        /// </summary>
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private static extern int ULNET_DS_GetTableCount( int key );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private static extern int ULNETC_DS_GetTableCount( int key );
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private static extern int ULNET_DS_GetPublicationCount( int key );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private static extern int ULNETC_DS_GetPublicationCount( int key );
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern char* ULNET_DS_GetSignature( int key );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern char* ULNETC_DS_GetSignature( int key );
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern char* ULNET_DS_GetStringProperty( int key, char* prop, SQLCode* code );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern char* ULNETC_DS_GetStringProperty( int key, char* prop, SQLCode* code );

        /// <summary>
        /// Fills all four outputs through pointers; ApplyFile passes addresses of stack locals for
        /// them.
        /// </summary>
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern void ULNET_SU_GetNextReport( int data,
            SchemaUpgradeState* upgrade_state,
            uint* progress_counter,
            uint* final_progress_count,
            uint* upgrade_operations );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern void ULNETC_SU_GetNextReport( int data,
            SchemaUpgradeState* upgrade_state,
            uint* progress_counter,
            uint* final_progress_count,
            uint* upgrade_operations );
        /// <summary>
        /// Returns the handle shared by the report, stop, continue and complete calls, or 0 if
        /// creation fails.
        /// </summary>
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private static extern int ULNET_SU_Init();
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private static extern int ULNETC_SU_Init();
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private static extern void ULNET_SU_Stop( int data );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private static extern void ULNETC_SU_Stop( int data );
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private static extern void ULNET_SU_Continue( int data );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private static extern void ULNETC_SU_Continue( int data );
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private static extern void ULNET_SU_Complete( int data );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private static extern void ULNETC_SU_Complete( int data );

        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern char* ULNET_DS_GetTableName( int key, ushort tableID, SQLCode* code );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern char* ULNETC_DS_GetTableName( int key, ushort tableID, SQLCode* code );
        /// <summary>
        /// Internal rather than private, so other classes in the assembly can call these lookups
        /// directly.
        /// </summary>
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        internal unsafe static extern int ULNET_DS_GetTable( int key, char* name, SQLCode* code );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        internal unsafe static extern int ULNETC_DS_GetTable( int key, char* name, SQLCode* code );
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern char* ULNET_DS_GetPublicationName( int key, int pubID, SQLCode* code );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern char* ULNETC_DS_GetPublicationName( int key, int pubID, SQLCode* code );
        /// <summary>
        /// Also called by GetPublicationSchema, which treats a zero result as "not found".
        /// </summary>
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        internal unsafe static extern int ULNET_DS_GetPublicationMask( int key, char* name );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        internal unsafe static extern int ULNETC_DS_GetPublicationMask( int key, char* name );

        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private static extern int ULNET_DS_GetTableCountInPublications( int key, int mask );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private static extern int ULNETC_DS_GetTableCountInPublications( int key, int mask );
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private static extern bool ULNET_DS_IsCaseSensitive( int key );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private static extern bool ULNETC_DS_IsCaseSensitive( int key );
        [DllImport( "ulnet9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern char* ULNET_DS_GetCollationName( int key );
        [DllImport( "ulnetclient9.dll", CharSet = CharSet.Ansi )]
        private unsafe static extern char* ULNETC_DS_GetCollationName( int key );
    }
}
