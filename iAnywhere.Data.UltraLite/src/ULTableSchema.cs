/*
 * Exposes the schema of one table in the connected database by querying a native schema handle
 * through the connection's Native calls. An instance gets that handle either directly in the
 * constructor or through Open, which asks the native layer for the schema belonging to a table
 * handle. Both paths register the object as a child of the connection. Every public member first
 * checks that the object is open, then calls one native function; a false return passes control to
 * the connection's RuntimeErrorCheck. SetKeyUniqueColumns uses the primary key and single-column
 * unique indexes to flag columns in a schema DataTable.
 */
namespace iAnywhere.Data.UltraLite
{
    using System;
    using System.Text;
    using System.Data;

    /// <summary>
    /// _natSchema, _conn and _isOpen are inherited from ULCursorSchema; this class adds only the
    /// table name.
    /// </summary>
    public sealed class ULTableSchema : ULCursorSchema
    {
        string _name;

        /// <summary>
        /// Leaves the object with no native handle or name; the three-argument Open supplies both.
        /// </summary>
        internal ULTableSchema() : base()
        {
        }

        /// <summary>
        /// Later lines use _conn rather than conn, so Open(conn) has to run first; _natSchema is
        /// also assigned before GetColumnCount runs.
        /// </summary>
        internal ULTableSchema(ULConnection conn, IntPtr natSchema, string name) : base()
        {
            this.Open(conn);
            _natSchema = natSchema;
            GetColumnCount();
            _name = name;
            _conn.AddChild(this);
        }

        /// <summary>
        /// Obtains the schema from the table handle natRS. _natSchema, the name and the child
        /// registration are set only after the native call succeeds.
        /// </summary>
        internal unsafe void Open(ULConnection conn, IntPtr natRS, string name)
        {
            this.Open(conn);
            IntPtr natSchema = IntPtr.Zero;
            // The native function writes the schema handle into the local variable through its
            // address.
            if (!_conn.Native.TableGetTableSchema(natRS, &natSchema))
            {
                conn.RuntimeErrorCheck(); // throw
            }
            _natSchema = natSchema;
            GetColumnCount();
            _name = name;
            _conn.AddChild(this);
        }

        protected override void VerifyOpen()
        {
            if (!_isOpen)
            {
                throw new ULException(ULSQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "ULTableSchema"); // throw
            }
        }

        /// <summary>
        /// Does nothing unless the object is open. It unregisters from the connection, closes the
        /// native handle and zeroes it so it is never closed twice, then lets the base class
        /// finish.
        /// </summary>
        internal override void Close()
        {
            if (_isOpen)
            {
                _conn.RemoveChild(this);
                if (_natSchema != IntPtr.Zero)
                {
                    _conn.Native.TableSchemaClose(_natSchema);
                    _natSchema = IntPtr.Zero;
                }
                base.Close();
            }
        }

        /// <summary>
        /// Unlike Close, this does not check _isOpen and does not call RemoveChild; it only
        /// releases the native handle and runs the base close.
        /// </summary>
        internal void NotifyConnIsClosing()
        {
            if (_natSchema != IntPtr.Zero)
            {
                _conn.Native.TableSchemaClose(_natSchema);
            }
            _natSchema = IntPtr.Zero;
            base.Close();
        }

        public override string Name
        {
            get
            {
                VerifyOpen(); // throw

                return _name;
            }
        }

        public unsafe int IndexCount
        {
            get
            {
                VerifyOpen(); // throw
                // The native count is a short and is widened to int on return.
                short n = 0;
                if (!_conn.Native.TableSchemaGetIndexCount(_natSchema, &n))
                {
                    _conn.RuntimeErrorCheck(); // throw
                }
                return n;
            }
        }

        public unsafe bool IsNeverSynchronized
        {
            get
            {
                VerifyOpen(); // throw
                byte b = 0;
                if (!_conn.Native.TableSchemaIsNeverSynchronized(_natSchema, &b))
                {
                    _conn.RuntimeErrorCheck(); // throw
                }
                // Only a native value of exactly 1 counts as true; any other byte gives false.
                return b == 1;
            }
        }

        /// <summary>
        /// Each call builds a new ULIndexSchema opened on the native primary-key handle.
        /// SetKeyUniqueColumns closes the one it gets.
        /// </summary>
        public unsafe ULIndexSchema PrimaryKey
        {
            get
            {
                VerifyOpen(); // throw

                ULIndexSchema ixSchema = new ULIndexSchema();
                IntPtr natSchema = IntPtr.Zero;
                if (!_conn.Native.TableSchemaGetPrimaryKey(_natSchema, &natSchema))
                {
                    _conn.RuntimeErrorCheck(); // throw
                }
                ixSchema.Open(_conn, natSchema);
                return ixSchema;
            }
        }

        public unsafe bool UploadUnchangedRows
        {
            get
            {
                VerifyOpen(); // throw
                byte b = 0;
                if (!_conn.Native.TableSchemaUploadUnchangedRows(_natSchema, &b))
                {
                    _conn.RuntimeErrorCheck(); // throw
                }
                return b == 1;
            }
        }

        /// <summary>
        /// An empty string from the native call is returned as null.
        /// </summary>
        public string GetColumnDefaultValue(int columnID)
        {
            VerifyOpen(); // throw
            VerifyColumnID(columnID);
            // The StringBuilder's capacity of 129 is passed to the native call as the buffer size.
            StringBuilder str = new StringBuilder(129);
            if (!_conn.Native.TableSchemaGetColumnDefault(_natSchema, (short)columnID, str, str.Capacity))
            {
                _conn.RuntimeErrorCheck(); // throw
            }
            if (str.Length == 0)
            {
                return null;
            }
            return str.ToString();
        }

        /// <summary>
        /// Marked CLSCompliant(false) because it returns ulong, which is not a CLS-compliant type.
        /// </summary>
        [CLSCompliant(false)]
        unsafe public ulong GetColumnPartitionSize(int columnID)
        {
            VerifyOpen(); // throw
            VerifyColumnID(columnID);
            ulong n = 0;
            if (!_conn.Native.TableSchemaGetColumnPartitionSize(_natSchema, (short)columnID, &n))
            {
                _conn.RuntimeErrorCheck(); // throw
            }
            return n;
        }

        /// <summary>
        /// Looks the index up by name and returns a newly opened ULIndexSchema each time, in the
        /// same way as PrimaryKey.
        /// </summary>
        public unsafe ULIndexSchema GetIndex(string name)
        {
            VerifyOpen(); // throw

            ULIndexSchema ixSchema = new ULIndexSchema();
            IntPtr natSchema = IntPtr.Zero;
            if (!_conn.Native.TableSchemaGetIndexSchema(_natSchema, name, &natSchema))
            {
                _conn.RuntimeErrorCheck(); // throw
            }
            ixSchema.Open(_conn, natSchema);
            return ixSchema;
        }

        public string GetIndexName(int indexID)
        {
            VerifyOpen(); // throw

            // The id is later cast to short, so only 1 through Int16.MaxValue pass. For example, 0
            // or 40000 is rejected with SQLE_INDEX_NOT_FOUND before any native call.
            if (indexID <= 0 || indexID > Int16.MaxValue)
            {
                throw new ULException(ULSQLCode.SQLE_INDEX_NOT_FOUND, indexID.ToString()); // throw
            }

            StringBuilder str = new StringBuilder(129);
            if (!_conn.Native.TableSchemaGetIndexName(_natSchema, (short)indexID, str, str.Capacity))
            {
                _conn.RuntimeErrorCheck(); // throw
            }
            string indexName = str.ToString();
            // An empty name from the native layer is also reported as SQLE_INDEX_NOT_FOUND,
            // carrying the requested id.
            if (indexName.Equals(""))
            {
                throw new ULException(ULSQLCode.SQLE_INDEX_NOT_FOUND, indexID.ToString()); // throw
            }
            return indexName;
        }

        public string GetOptimalIndex(int columnID)
        {
            VerifyOpen(); // throw
            VerifyColumnID(columnID);

            StringBuilder str = new StringBuilder(129);
            if (!_conn.Native.TableSchemaGetOptimalIndex(_natSchema, (short)columnID, str, str.Capacity))
            {
                _conn.RuntimeErrorCheck(); // throw
            }
            // Unlike GetColumnDefaultValue and GetPublicationPredicate, an empty result is
            // returned as an empty string, not null.
            return str.ToString();
        }

        public string GetPublicationPredicate(string pubName)
        {
            VerifyOpen(); // throw
            StringBuilder str = new StringBuilder(129);
            if (!_conn.Native.TableSchemaGetPublicationPredicate(_natSchema, pubName, str, str.Capacity))
            {
                _conn.RuntimeErrorCheck(); // throw
            }
            // An empty predicate is returned as null.
            if (str.Length == 0)
            {
                return null;
            }
            return str.ToString();
        }

        /// <summary>
        /// This and the following IsColumn checks share one pattern: verify the object is open and
        /// the column id is valid, read a one-byte native flag, and treat only 1 as true.
        /// </summary>
        public unsafe bool IsColumnAutoIncrement(int columnID)
        {
            VerifyOpen(); // throw
            VerifyColumnID(columnID);
            byte b = 0;
            if (!_conn.Native.TableSchemaIsColumnAutoIncrement(_natSchema, (short)columnID, &b))
            {
                _conn.RuntimeErrorCheck(); // throw
            }
            return b == 1;
        }

        public unsafe bool IsColumnCurrentDate(int columnID)
        {
            VerifyOpen(); // throw
            VerifyColumnID(columnID);
            byte b = 0;
            if (!_conn.Native.TableSchemaIsColumnCurrentDate(_natSchema, (short)columnID, &b))
            {
                _conn.RuntimeErrorCheck(); // throw
            }
            return b == 1;
        }

        public unsafe bool IsColumnCurrentTime(int columnID)
        {
            VerifyOpen(); // throw
            VerifyColumnID(columnID);
            byte b = 0;
            if (!_conn.Native.TableSchemaIsColumnCurrentTime(_natSchema, (short)columnID, &b))
            {
                _conn.RuntimeErrorCheck(); // throw
            }
            return b == 1;
        }

        public unsafe bool IsColumnCurrentTimestamp(int columnID)
        {
            VerifyOpen(); // throw
            VerifyColumnID(columnID);
            byte b = 0;
            if (!_conn.Native.TableSchemaIsColumnCurrentTimestamp(_natSchema, (short)columnID, &b))
            {
                _conn.RuntimeErrorCheck(); // throw
            }
            return b == 1;
        }

        public unsafe bool IsColumnCurrentUTCTimestamp(int columnID)
        {
            VerifyOpen(); // throw
            VerifyColumnID(columnID);
            byte b = 0;
            if (!_conn.Native.TableSchemaIsColumnCurrentUTCTimestamp(_natSchema, (short)columnID, &b))
            {
                _conn.RuntimeErrorCheck(); // throw
            }
            return b == 1;
        }

        public unsafe bool IsColumnGlobalAutoIncrement(int columnID)
        {
            VerifyOpen(); // throw
            VerifyColumnID(columnID);
            byte b = 0;
            if (!_conn.Native.TableSchemaIsColumnGlobalAutoIncrement(_natSchema, (short)columnID, &b))
            {
                _conn.RuntimeErrorCheck(); // throw
            }
            return b == 1;
        }

        public unsafe bool IsColumnNewUUID(int columnID)
        {
            VerifyOpen(); // throw
            VerifyColumnID(columnID);
            byte b = 0;
            if (!_conn.Native.TableSchemaIsColumnNewUUID(_natSchema, (short)columnID, &b))
            {
                _conn.RuntimeErrorCheck(); // throw
            }
            return b == 1;
        }

        public unsafe bool IsColumnNullable(int columnID)
        {
            VerifyOpen(); // throw
            VerifyColumnID(columnID);
            byte b = 0;
            if (!_conn.Native.TableSchemaIsColumnNullable(_natSchema, (short)columnID, &b))
            {
                _conn.RuntimeErrorCheck(); // throw
            }
            return b == 1;
        }

        /// <summary>
        /// Takes no column id; the publication name goes straight to the native call.
        /// </summary>
        public unsafe bool IsInPublication(string pubName)
        {
            VerifyOpen(); // throw
            byte b = 0;
            if (!_conn.Native.TableSchemaIsInPublication(_natSchema, pubName, &b))
            {
                _conn.RuntimeErrorCheck(); // throw
            }
            return b == 1;
        }

        /// <summary>
        /// Rows of schemaTable are indexed by the column id that GetColumnID returns, and the
        /// c-prefixed arguments are column positions within those rows.
        /// </summary>
        internal override void SetKeyUniqueColumns(DataTable schemaTable, int rowCount, int cBaseTableName, 
            int cInternalUseOnly, int cIsKey, int cIsUnique, int cIsReadOnly)
        {
            // If any ULException is raised, marking stops where it is, and the flags already set
            // stay in the table.
            try
            {
                ULIndexSchema pkeyIndex = this.PrimaryKey;
                int colCount = pkeyIndex.ColumnCount;
                // Columns of an index are numbered from 1 up to ColumnCount.
                for (short i = 1; i <= colCount; i++)
                {
                    int columnId = GetColumnID(pkeyIndex.GetColumnName(i));
                    // Every primary-key column is flagged as both a key and read-only.
                    schemaTable.Rows[columnId][cIsKey] = true;
                    schemaTable.Rows[columnId][cIsReadOnly] = true;
                }
                pkeyIndex.Close();

                int indexCount = this.IndexCount;
                // Index ids run from 1 to IndexCount, matching the range GetIndexName accepts.
                for (int i = 1; i <= indexCount; i++)
                {
                    ULIndexSchema ixSchema = this.GetIndex(this.GetIndexName(i));
                    // Only a unique index over a single column makes that column unique by itself.
                    // A unique index on (a, b) flags neither a nor b.
                    if (ixSchema.ColumnCount == 1 && ixSchema.IsUniqueIndex)
                    {
                        int columnId = GetColumnID(ixSchema.GetColumnName(1));
                        schemaTable.Rows[columnId][cIsUnique] = true;
                    }
                    ixSchema.Close();
                }

            }
            catch (ULException)
            {
                //systemtable.tableschema.primarykey and indexcount methods can return errors if
                //there are special characters in the table name. We want to continue anyway.
            }
        }
    }
}
