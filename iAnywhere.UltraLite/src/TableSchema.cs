using System;
using System.Runtime.InteropServices;

namespace iAnywhere.UltraLite {
    /**
     * Provides access to the properties of a table and the Indexes on it.
     *
     * <p>A TableSchema can be retrieved by the
     * <code>Connection.getTableSchema()</code>
     * family of methods.</p>
     *
     * <p>The TableSchema also indirectly implements the CursorSchema
     * interface by making calls to get the sole IndexSchema for itself.
     * Note that the column IDs used by the IndexSchema will not map to the same
     * names as the column IDs for the TableSchema used to retrieve it.</p>
     *
     */
    public sealed class TableSchema : iAnywhere.UltraLite.CursorSchema {
        #region DllImports

        /// <summary>
        /// ULNET native function imports; used when DatabaseManager._nonClient is true
        /// </summary>
        [DllImport("ulnet9.dll")]
        unsafe static extern char* ULNET_TS_Name(int key);

        /// <summary>
        /// ULNETC native function imports; used when DatabaseManager._nonClient is false
        /// </summary>
        [DllImport("ulnetclient9.dll")]
        unsafe static extern char* ULNETC_TS_Name(int key);

        /// <summary>
        /// ULNET native function imports; used when DatabaseManager._nonClient is true
        /// </summary>
        [DllImport("ulnet9.dll")]
        unsafe static extern int ULNET_TS_IndexCount(int key);

        /// <summary>
        /// ULNETC native function imports; used when DatabaseManager._nonClient is false
        /// </summary>
        [DllImport("ulnetclient9.dll")]
        unsafe static extern int ULNETC_TS_IndexCount(int key);

        /// <summary>
        /// ULNET native function imports; used when DatabaseManager._nonClient is true
        /// </summary>
        [DllImport("ulnet9.dll")]
        unsafe static extern int ULNET_TS_GetPrimaryKey(int key, int connKey);

        /// <summary>
        /// ULNETC native function imports; used when DatabaseManager._nonClient is false
        /// </summary>
        [DllImport("ulnetclient9.dll")]
        unsafe static extern int ULNETC_TS_GetPrimaryKey(int key, int connKey);

        /// <summary>
        /// ULNET native function imports; used when DatabaseManager._nonClient is true
        /// </summary>
        [DllImport("ulnet9.dll")]
        unsafe static extern bool ULNET_TS_GetUploadUnchangedRows(int key, SQLCode* code);

        /// <summary>
        /// ULNETC native function imports; used when DatabaseManager._nonClient is false
        /// </summary>
        [DllImport("ulnetclient9.dll")]
        unsafe static extern bool ULNETC_TS_GetUploadUnchangedRows(int key, SQLCode* code);

        /// <summary>
        /// ULNET native function imports; used when DatabaseManager._nonClient is true
        /// </summary>
        [DllImport("ulnet9.dll")]
        unsafe static extern char* ULNET_TS_GetColumnDefaultValue(int key, int columnID, SQLCode* code);

        /// <summary>
        /// ULNETC native function imports; used when DatabaseManager._nonClient is false
        /// </summary>
        [DllImport("ulnetclient9.dll")]
        unsafe static extern char* ULNETC_TS_GetColumnDefaultValue(int key, int columnID, SQLCode* code);

        /// <summary>
        /// ULNET native function imports; used when DatabaseManager._nonClient is true
        /// </summary>
        [DllImport("ulnet9.dll")]
        unsafe static extern bool ULNET_TS_IsColumnNullable(int key, int columnID, SQLCode* code);

        /// <summary>
        /// ULNETC native function imports; used when DatabaseManager._nonClient is false
        /// </summary>
        [DllImport("ulnetclient9.dll")]
        unsafe static extern bool ULNETC_TS_IsColumnNullable(int key, int columnID, SQLCode* code);

        /// <summary>
        /// ULNET native function imports; used when DatabaseManager._nonClient is true
        /// </summary>
        [DllImport("ulnet9.dll")]
        unsafe static extern bool ULNET_TS_IsColumnAutoIncrement(int key, int columnID, SQLCode* code);

        /// <summary>
        /// ULNETC native function imports; used when DatabaseManager._nonClient is false
        /// </summary>
        [DllImport("ulnetclient9.dll")]
        unsafe static extern bool ULNETC_TS_IsColumnAutoIncrement(int key, int columnID, SQLCode* code);

        /// <summary>
        /// ULNET native function imports; used when DatabaseManager._nonClient is true
        /// </summary>
        [DllImport("ulnet9.dll")]
        unsafe static extern bool ULNET_TS_IsColumnGlobalAutoIncrement(int key, int columnID, SQLCode* code);

        /// <summary>
        /// ULNETC native function imports; used when DatabaseManager._nonClient is false
        /// </summary>
        [DllImport("ulnetclient9.dll")]
        unsafe static extern bool ULNETC_TS_IsColumnGlobalAutoIncrement(int key, int columnID, SQLCode* code);

        /// <summary>
        /// ULNET native function imports; used when DatabaseManager._nonClient is true
        /// </summary>
        [DllImport("ulnet9.dll")]
        unsafe static extern SQLCode ULNET_TS_GetColumnPartitionSize(int key, int columnID, ulong* value);

        /// <summary>
        /// ULNETC native function imports; used when DatabaseManager._nonClient is false
        /// </summary>
        [DllImport("ulnetclient9.dll")]
        unsafe static extern SQLCode ULNETC_TS_GetColumnPartitionSize(int key, int columnID, ulong* value);

        /// <summary>
        /// ULNET native function imports; used when DatabaseManager._nonClient is true
        /// </summary>
        [DllImport("ulnet9.dll")]
        unsafe static extern bool ULNET_TS_IsColumnCurrentTimestamp(int key, int columnID, SQLCode* code);

        /// <summary>
        /// ULNETC native function imports; used when DatabaseManager._nonClient is false
        /// </summary>
        [DllImport("ulnetclient9.dll")]
        unsafe static extern bool ULNETC_TS_IsColumnCurrentTimestamp(int key, int columnID, SQLCode* code);

        /// <summary>
        /// ULNET native function imports; used when DatabaseManager._nonClient is true
        /// </summary>
        [DllImport("ulnet9.dll")]
        unsafe static extern bool ULNET_TS_IsColumnCurrentTime(int key, int columnID, SQLCode* code);

        /// <summary>
        /// ULNETC native function imports; used when DatabaseManager._nonClient is false
        /// </summary>
        [DllImport("ulnetclient9.dll")]
        unsafe static extern bool ULNETC_TS_IsColumnCurrentTime(int key, int columnID, SQLCode* code);

        /// <summary>
        /// ULNET native function imports; used when DatabaseManager._nonClient is true
        /// </summary>
        [DllImport("ulnet9.dll")]
        unsafe static extern bool ULNET_TS_IsColumnCurrentDate(int key, int columnID, SQLCode* code);

        /// <summary>
        /// ULNETC native function imports; used when DatabaseManager._nonClient is false
        /// </summary>
        [DllImport("ulnetclient9.dll")]
        unsafe static extern bool ULNETC_TS_IsColumnCurrentDate(int key, int columnID, SQLCode* code);

        /// <summary>
        /// ULNET native function imports; used when DatabaseManager._nonClient is true
        /// </summary>
        [DllImport("ulnet9.dll")]
        unsafe static extern bool ULNET_TS_IsColumnNewUUID(int key, int columnID, SQLCode* code);

        /// <summary>
        /// ULNETC native function imports; used when DatabaseManager._nonClient is false
        /// </summary>
        [DllImport("ulnetclient9.dll")]
        unsafe static extern bool ULNETC_TS_IsColumnNewUUID(int key, int columnID, SQLCode* code);

        /// <summary>
        /// ULNET native function imports; used when DatabaseManager._nonClient is true
        /// </summary>
        [DllImport("ulnet9.dll")]
        unsafe static extern int ULNET_TS_GetOptimalIndex(int key, int connKey, int columnID);

        /// <summary>
        /// ULNETC native function imports; used when DatabaseManager._nonClient is false
        /// </summary>
        [DllImport("ulnetclient9.dll")]
        unsafe static extern int ULNETC_TS_GetOptimalIndex(int key, int connKey, int columnID);

        /// <summary>
        /// ULNET native function imports; used when DatabaseManager._nonClient is true
        /// </summary>
        [DllImport("ulnet9.dll")]
        unsafe static extern int ULNET_TS_GetIndex(int key, int connKey, char* name);
        /// <summary>
        /// ULNETC native function imports; used when DatabaseManager._nonClient is false
        /// </summary>
        [DllImport("ulnetclient9.dll")]
        unsafe static extern int ULNETC_TS_GetIndex(int key, int connKey, char* name);

        /// <summary>
        /// ULNET native function imports; used when DatabaseManager._nonClient is true
        /// </summary>
        [DllImport("ulnet9.dll")]
        unsafe static extern char* ULNET_TS_GetIndexName(int key, ushort indexID, SQLCode* code);

        /// <summary>
        /// ULNETC native function imports; used when DatabaseManager._nonClient is false
        /// </summary>
        [DllImport("ulnetclient9.dll")]
        unsafe static extern char* ULNETC_TS_GetIndexName(int key, ushort indexID, SQLCode* code);

        /// <summary>
        /// ULNET native function imports; used when DatabaseManager._nonClient is true
        /// </summary>
        [DllImport("ulnet9.dll")]
        unsafe static extern bool ULNET_TS_IsInPublication(int key, char* name, SQLCode* code);

        /// <summary>
        /// ULNETC native function imports; used when DatabaseManager._nonClient is false
        /// </summary>
        [DllImport("ulnetclient9.dll")]
        unsafe static extern bool ULNETC_TS_IsInPublication(int key, char* name, SQLCode* code);

        /// <summary>
        /// ULNET native function imports; used when DatabaseManager._nonClient is true
        /// </summary>
        [DllImport("ulnet9.dll")]
        unsafe static extern bool ULNET_TS_IsNeverSynchronized(int key, SQLCode* code);

        /// <summary>
        /// ULNETC native function imports; used when DatabaseManager._nonClient is false
        /// </summary>
        [DllImport("ulnetclient9.dll")]
        unsafe static extern bool ULNETC_TS_IsNeverSynchronized(int key, SQLCode* code);

        #endregion

        /**
         * Called by Syncimpl de-serializer; don't call this method
         */
        internal TableSchema() {
        }

        /**
         * Returns the name of this table
         *
         * @return The name of this table
         */
        public override unsafe string Name {
            // The key is looked up first so a closed schema throws before any native call is made.
            get
            {
                int key = GetNativeKey();
                char* nameValue;

                // Every native call has a twin in each DLL, and _nonClient picks which one is
                // bound; both branches must stay in step.
                if (DatabaseManager._nonClient)
                {
                    nameValue = ULNET_TS_Name(key);
                }
                else
                {
                    nameValue = ULNETC_TS_Name(key);
                }

                // The native string is copied and then freed by CharPtrToString, so nameValue must
                // not be used after this line.
                return ValueSupport.CharPtrToString(nameValue);
            }
        }

        /**
         * Gets the number of indexes on this table.
         *
         * <p>This does not include the primary key.</p>
         *
         * @return the index count of this table
         */
        public int IndexCount {
            get
            {
                int connKey;

                if (DatabaseManager._nonClient)
                {
                    // This repeats the lookup in GetNativeKey but returns 0 for a closed schema
                    // instead of throwing.
                    connKey = Connection.ULNET_Con_GetKey(_conn._jniKey, _jniSlot, true);
                }
                else
                {
                    connKey = Connection.ULNETC_Con_GetKey(_conn._jniKey, _jniSlot, true);
                }

                // A zero key means the schema is no longer open; the count is reported as zero
                // rather than raising SQLE_ULTRALITE_OBJ_CLOSED.
                if (connKey == 0)
                {
                    return 0;
                }

                if (DatabaseManager._nonClient)
                {
                    return ULNET_TS_IndexCount(connKey);
                }
                else
                {
                    return ULNETC_TS_IndexCount(connKey);
                }
            }
        }

        /**
         * Gets the primary key of this table.
         *
         * @return the primary key of the table
         */
        public IndexSchema PrimaryKey {
            get
            {
                // Table calls pass the table key, while the connection's own key is passed
                // separately so the native side can build an index object for that connection.
                int key = GetNativeKey();

                int indexKey;

                if (DatabaseManager._nonClient)
                {
                    indexKey = ULNET_TS_GetPrimaryKey(key, _conn._jniKey);
                }
                else
                {
                    indexKey = ULNETC_TS_GetPrimaryKey(key, _conn._jniKey);
                }

                // A non-negative result is an index key; a negative result is an error code.
                if (indexKey >= 0)
                {
                    IndexSchema ret = new IndexSchema();
                    // The new IndexSchema is bound to the same connection as this table.
                    ret.open(_conn, indexKey);
                    return ret;
                }

                // The connection's last code is preferred because it may be more specific than the
                // return value.
                SQLCode lastCode = _conn.LastSQLCode;

                if (lastCode == SQLCode.SQLE_NOERROR)
                {
                    // When the connection reports no error, the negative return value itself is
                    // taken as the SQL code, for example -1 becomes (SQLCode)(-1).
                    lastCode = (SQLCode)indexKey;
                }

                throw new SQLException(lastCode);
            }
        }


        /**
         * Get whether unchanged rows are uploaded in upload of changes or not.
         */
        public unsafe bool UploadsUnchangedRows {
            get
            {
                int key = GetNativeKey();
                SQLCode code;
                bool returnValue;

                if (DatabaseManager._nonClient)
                {
                    returnValue = ULNET_TS_GetUploadUnchangedRows(key, &code);
                }
                else
                {
                    returnValue = ULNETC_TS_GetUploadUnchangedRows(key, &code);
                }

                // Only negative codes are errors; zero and positive codes (warnings) let the value
                // through.
                if (code < 0)
                {
                    throw new SQLException(code);
                }

                return returnValue;
            }
        }

        /**
         * Gets the SQL expression for the default value of the specified column, or <code>null</code> if
         * the column has no default value specified in the Schema.
         *
         * @param name the name of the column
         * @return the string expression of the default value of the column
         */
        public unsafe string GetColumnDefaultValue(string name) {
            int key = GetNativeKey();
            // The column is resolved by name first, so an unknown name fails here before the
            // native call.
            short columnID = GetColumnID(name);
            SQLCode code;
            char* value;

            if (DatabaseManager._nonClient)
            {
                // A null pointer means the column has no default, and CharPtrToString turns it
                // into a null string.
                value = ULNET_TS_GetColumnDefaultValue(key, columnID, &code);
            }
            else
            {
                value = ULNETC_TS_GetColumnDefaultValue(key, columnID, &code);
            }

            if (code < 0)
            {
                // The column name is passed with the code so the exception names the column that
                // failed.
                throw new SQLException(code, name);
            }

            return ValueSupport.CharPtrToString(value);
        }

        /**
         * Gets whether the specified column allows <code>null</code>s.
         *
         * @param name the name of the column
         * @return <code>true</code> is the column can contain <code>null</code>s.
         */
        public unsafe bool IsColumnNullable(string name) {
            int key = GetNativeKey();
            short columnID = GetColumnID(name);
            bool returnValue;
            SQLCode code;

            if (DatabaseManager._nonClient)
            {
                returnValue = ULNET_TS_IsColumnNullable(key, columnID, &code);
            }
            else
            {
                returnValue = ULNETC_TS_IsColumnNullable(key, columnID, &code);
            }

            if (code < 0)
            {
                throw new SQLException(code, name);
            }

            return returnValue;
        }

        /**
         * Gets whether the the specified column is auto-incremented.
         *
         * @param name the name of the column
         * @return <code>true</code> is the column is auto-incremented
         */
        public unsafe bool IsColumnAutoIncrement(string name) {
            int key = GetNativeKey();
            short columnID = GetColumnID(name);
            bool returnValue;
            SQLCode code;

            if (DatabaseManager._nonClient)
            {
                returnValue = ULNET_TS_IsColumnAutoIncrement(key, columnID, &code);
            }
            else
            {
                returnValue = ULNETC_TS_IsColumnAutoIncrement(key, columnID, &code);
            }

            if (code < 0)
            {
                throw new SQLException(code, name);
            }

            return returnValue;
        }

        /**
         * Gets whether the the specified column is global auto-incremented
         *
         * @param name the name of the column
         * @return <code>true</code> is the column is global auto-incremented
         */
        public unsafe bool IsColumnGlobalAutoIncrement(string name) {
            int key = GetNativeKey();
            short columnID = GetColumnID(name);
            bool returnValue;
            SQLCode code;

            if (DatabaseManager._nonClient)
            {
                returnValue = ULNET_TS_IsColumnGlobalAutoIncrement(key, columnID, &code);
            }
            else
            {
                returnValue = ULNETC_TS_IsColumnGlobalAutoIncrement(key, columnID, &code);
            }

            if (code < 0)
            {
                throw new SQLException(code, name);
            }

            return returnValue;
        }

        /**
         * Gets the partition size for the column.
         * <p>The partition size is a positive number, used to partition a global autoincrement column
         * into disjoint sets of numbers that can be generated independently. The starting value is
         * chosen by adding the partition size to the current maximum value for the autoincrement column.</p>
         *
         * @param name the name of the column
         * @return the partition size of the auto-increment column
         */
        [CLSCompliant(false)]
        public unsafe ulong GetColumnPartitionSize(string name) {
            // The partition size comes back through an out pointer; the return value is the status
            // code.
            int key = GetNativeKey();
            short columnID = GetColumnID(name);
            ulong value;

            SQLCode code;
            if (DatabaseManager._nonClient)
            {
                code = ULNET_TS_GetColumnPartitionSize(key, columnID, &value);
            }
            else
            {
                code = ULNETC_TS_GetColumnPartitionSize(key, columnID, &value);
            }

            if (code < 0)
            {
                throw new SQLException(code, name);
            }

            // value is only read after a non-negative code, since on failure the native side may
            // not have written it.
            return value;
        }

        /**
         * Gets whether the specified TIMESTAMP column has the CURRENT TIMESTAMP default.
         *
         * @param name the name of the column
         * @return <code>true</code> is the column has the default
         */
        public unsafe bool IsColumnCurrentTimestamp(string name) {
            int key = GetNativeKey();
            short columnID = GetColumnID(name);
            bool returnValue;
            SQLCode code;

            if (DatabaseManager._nonClient)
            {
                returnValue = ULNET_TS_IsColumnCurrentTimestamp(key, columnID, &code);
            }
            else
            {
                returnValue = ULNETC_TS_IsColumnCurrentTimestamp(key, columnID, &code);
            }

            if (code < 0)
            {
                throw new SQLException(code, name);
            }

            return returnValue;
        }

        /**
         * Gets whether the specified TIMESTAMP column has the CURRENT TIME default.
         *
         * @param name the name of the column
         * @return <code>true</code> is the column has the default
         */
        public unsafe bool IsColumnCurrentTime(string name) {
            int key = GetNativeKey();
            short columnID = GetColumnID(name);
            bool returnValue;
            SQLCode code;


            if (DatabaseManager._nonClient)
            {
                returnValue = ULNET_TS_IsColumnCurrentTime(key, columnID, &code);
            }
            else
            {
                returnValue = ULNETC_TS_IsColumnCurrentTime(key, columnID, &code);
            }

            if (code < 0)
            {
                throw new SQLException(code, name);
            }

            return returnValue;
        }

        /**
         * Gets whether the specified TIMESTAMP column has the CURRENT DATE default.
         *
         * @param name the name of the column
         * @return <code>true</code> is the column has the default
         */
        public unsafe bool IsColumnCurrentDate(string name) {
            int key = GetNativeKey();
            short columnID = GetColumnID(name);
            bool returnValue;
            SQLCode code;


            if (DatabaseManager._nonClient)
            {
                returnValue = ULNET_TS_IsColumnCurrentDate(key, columnID, &code);
            }
            else
            {
                returnValue = ULNETC_TS_IsColumnCurrentDate(key, columnID, &code);
            }
            if (code < 0)
            {
                throw new SQLException(code, name);
            }

            return returnValue;
        }

        /**
         * Gets whether the specified UNIQUEIDENTIFIER column has the <b>new UUID</b> default.
         *
         * @param name the name of the column
         * @return <code>true</code> is the column has the default
         */
        public unsafe bool IsColumnNewUUID(string name) {
            int key = GetNativeKey();
            short columnID = GetColumnID(name);
            bool returnValue;
            SQLCode code;

            if (DatabaseManager._nonClient)
            {
                returnValue = ULNET_TS_IsColumnNewUUID(key, columnID, &code);
            }
            else
            {
                returnValue = ULNETC_TS_IsColumnNewUUID(key, columnID, &code);
            }

            if (code < 0)
            {
                throw new SQLException(code, name);
            }

            return returnValue;
        }

        /**
         * Gets the index that would be the optimal choice for a
         * compare on one column.
         *
         * @param name the name of the column
         * @return the optimal index for this column
         */
        public IndexSchema GetOptimalIndex(string name) {
            int key = GetNativeKey();
            short columnID = GetColumnID(name);
            int indexKey;

            if (DatabaseManager._nonClient)
            {
                indexKey = ULNET_TS_GetOptimalIndex(key, _conn._jniKey, columnID);
            }
            else
            {
                indexKey = ULNETC_TS_GetOptimalIndex(key, _conn._jniKey, columnID);
            }

            if (indexKey >= 0)
            {
                IndexSchema ret = new IndexSchema();
                ret.open(_conn, indexKey);
                return ret;
            }

            // A negative index key is handled the same way as in PrimaryKey.
            SQLCode lastCode = _conn.LastSQLCode;
            if (lastCode == SQLCode.SQLE_NOERROR)
            {
                lastCode = (SQLCode)indexKey;
            }

            // When no suitable index exists the column name is left out, because the column itself
            // is valid.
            string bad = (lastCode == SQLCode.SQLE_INDEX_NOT_FOUND) ? null : name;
            throw new SQLException(lastCode, bad);
        }

        /**
         * Gets the Index Schema used to describe the named index on this table.
         *
         * @param name the name of the index
         * @return the index with the given name.
         */
        public unsafe IndexSchema GetIndex(string name) {
            // The key is fetched before the null check, so a closed schema throws
            // SQLE_ULTRALITE_OBJ_CLOSED even for a null name.
            int key = GetNativeKey();

            if (name != null)
            {
                // Native code expects a NUL-terminated string, so the name is copied with a
                // trailing '\0' and pinned for the call.
                fixed (char* str = ValueSupport.ToNullArray(name))
                {
                    int indexKey;

                    if (DatabaseManager._nonClient)
                    {
                        indexKey = ULNET_TS_GetIndex(key, _conn._jniKey, str);
                    }
                    else
                    {
                        indexKey = ULNETC_TS_GetIndex(key, _conn._jniKey, str);
                    }

                    if (indexKey >= 0)
                    {
                        IndexSchema ret = new IndexSchema();
                        ret.open(_conn, indexKey);
                        return ret;
                    }

                    SQLCode lastCode = _conn.LastSQLCode;
                    if (lastCode == SQLCode.SQLE_NOERROR)
                    {
                        lastCode = (SQLCode)indexKey;
                    }
                    // This throw is inside the fixed block, so the buffer stays pinned until the
                    // native call has returned.
                    throw new SQLException(lastCode, name);
                }
            }
            else
            {
                throw new SQLException(SQLCode.SQLE_INVALID_SQL_IDENTIFIER);
            }
        }

        /**
         * Get the name of the table index with the given index ID.
         *
         * <p>An index can be used in a compare in the find actions, or when
         * performing an insert, delete, or update if the
         * <code>Cursor.setIndex()</code> is called first.</p>
         *
         * @param indexID the index ID as retrieved from one of the methods on this class
         * @return name of the index on the table.  This string will not be null.
         */
        public unsafe string GetIndexName(int indexID) {
            int key = GetNativeKey();
            // Index IDs must be in 1..65535 to fit the ushort the native call takes; 0, negatives
            // and 65536 or higher are rejected here.
            if ((indexID <= 0) || (indexID > 0xFFFF))
            {
                throw new SQLException(SQLCode.SQLE_INDEX_NOT_FOUND, indexID.ToString());
            }
            char* value;
            SQLCode code;

            if (DatabaseManager._nonClient)
            {
                value = ULNET_TS_GetIndexName(key, (ushort)indexID, &code);
            }
            else
            {
                value = ULNETC_TS_GetIndexName(key, (ushort)indexID, &code);
            }
            if (code < 0)
            {
                throw new SQLException(code, indexID.ToString());
            }

            return ValueSupport.CharPtrToString(value);
        }

        /**
         * Returns whether the table is in the named publication.
         *
         * @param pubName the publication name to check
         * @return <code>true</code> if the table is in the named publication
         */
        public unsafe bool IsInPublication(String pubName) {
            int key = GetNativeKey();
            if (pubName != null)
            {
                SQLCode code;
                bool returnValue;

                // The pin is released after the call; code and returnValue are plain locals, so
                // they stay valid after the block.
                fixed (char* clientSQLChars = ValueSupport.ToNullArray(pubName))
                {
                    if (DatabaseManager._nonClient)
                    {
                        returnValue = ULNET_TS_IsInPublication(key, clientSQLChars, &code);
                    }
                    else
                    {
                        returnValue = ULNETC_TS_IsInPublication(key, clientSQLChars, &code);
                    }
                }

                if (code < 0)
                {
                    throw new SQLException(code, pubName);
                }

                return returnValue;

            }
            else
            {
                // A null publication name is reported as an invalid identifier, not as a null
                // argument.
                throw new SQLException(SQLCode.SQLE_INVALID_SQL_IDENTIFIER);
            }
        }

        /**
         * Returns whether the table has been synchronized.
         *
         * @return <code>true</code> if the table has never been synchronized
         */
        public unsafe bool IsNeverSynchronized {
            get {
                SQLCode code;
                int key = GetNativeKey();
                bool returnValue;

                if (DatabaseManager._nonClient)
                {
                    returnValue = ULNET_TS_IsNeverSynchronized(key, &code);
                }
                else
                {
                    returnValue = ULNETC_TS_IsNeverSynchronized(key, &code);
                }

                if (code < 0)
                {
                    throw new SQLException(code);
                }

                return returnValue;
            }
        }

        ~TableSchema() {
        }

        /// <summary>
        /// Maps this schema's slot on its connection to a native key and throws if the schema has
        /// been closed.
        /// </summary>
        private int GetNativeKey() {
            int connKey;

            if (DatabaseManager._nonClient)
            {
                connKey = Connection.ULNET_Con_GetKey(_conn._jniKey, _jniSlot, true);
            }
            else
            {
                connKey = Connection.ULNETC_Con_GetKey(_conn._jniKey, _jniSlot, true);
            }

            if (connKey == 0)
            {
                throw new SQLException(SQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "TableSchema");
            }

            return connKey;
        }
    }
}
