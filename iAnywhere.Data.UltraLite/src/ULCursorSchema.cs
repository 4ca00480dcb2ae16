/*
 * Describes the columns of a cursor by querying a native schema handle through the connection's
 * Native calls, and every failed call is passed to RuntimeErrorCheck to throw. Open attaches the
 * connection and sets the open flag, GetColumnCount caches the column count, and VerifyColumnID
 * and GetSchemaTable both depend on that cached count. Subclasses supply VerifyOpen, Name and the
 * marking of key and unique columns. GetSchemaTable builds one DataTable row per column and takes
 * nullability and auto-increment from the schema of the column's base table.
 */
namespace iAnywhere.Data.UltraLite
{
    using System;
    using System.Data;
    using System.Text;

    /// <summary>
    /// The columns of a cursor (a table or a result set), read through the native result set
    /// schema. Column IDs are zero-based.
    /// </summary>
    public abstract class ULCursorSchema
    {
        // The member "_conn" is the connection the schema belongs to.
        internal ULConnection _conn;

        // The member "_natSchema" is the handle to the native schema.
        internal IntPtr _natSchema;

        // The member "_isOpen" indicates if this schema is allocated.
        internal bool _isOpen;

        /// <summary>
        /// Holds 0 until GetColumnCount runs, so before that VerifyColumnID rejects every ID and
        /// GetSchemaTable returns no rows.
        /// </summary>
        private short _columnCount;

        internal ULCursorSchema()
        {
            _conn = null;
            _natSchema = IntPtr.Zero;
            _isOpen = false;
        }

        /// <summary>
        /// A null connection throws before any field changes; this method sets neither the native
        /// handle nor the column count.
        /// </summary>
        internal void Open(ULConnection conn)
        {
            if (conn == null)
            {
                throw new System.InvalidOperationException(ULRes.GetString(ULResID.IDS_AMP_PROP_NOT_INITIALIZED1, "Connection"));
            }
            _conn = conn;
            _isOpen = true;
        }

        /// <summary>
        /// Only clears the flag; _conn, _natSchema and _columnCount keep their values.
        /// </summary>
        internal virtual void Close()
        {
            _isOpen = false;
        }

        protected abstract void VerifyOpen();

        /// <summary>
        /// The table's name, or the query of a result set.
        /// </summary>
        public abstract string Name { get; }

        public bool IsOpen
        {
            get { return _isOpen; }
        }

        public short ColumnCount
        {
            get
            {
                // Returns the cached value and makes no native call.
                VerifyOpen();
                return _columnCount;
            }
        }

        internal unsafe void GetColumnCount()
        {
            short n = 0;
            // The native call writes the count into a local through a pointer, and the field is
            // assigned only after the check.
            if (!_conn.Native.ResultSetSchemaGetColumnCount(_natSchema, &n))
            {
                _conn.RuntimeErrorCheck(); // throw
            }
            _columnCount = n;
        }

        internal void VerifyColumnID(int columnID)
        {
            VerifyOpen();
            // Valid IDs run from 0 to the count minus 1; with 3 columns, an ID of 3 or -1 throws
            // SQLE_COLUMN_NOT_FOUND with the ID as text.
            if (columnID < 0 || columnID >= _columnCount)
            {
                throw new ULException(ULSQLCode.SQLE_COLUMN_NOT_FOUND, columnID.ToString());
            }
        }

        private string GetName(int columnID, ULColumnNameType type)
        {
            VerifyColumnID(columnID);
            // The builder's capacity is passed as the buffer size, so the native call writes at
            // most that many characters.
            StringBuilder str = new StringBuilder(257);
            if (!_conn.Native.ResultSetSchemaGetColumnName(_natSchema, (short)columnID, str, str.Capacity, type))
            {
                _conn.RuntimeErrorCheck(); // throw
            }
            return str.ToString();
        }

        /// <summary>
        /// The column's name: its alias, or the column name without a table.
        /// </summary>
        public string GetColumnName(int columnID)
        {
            return GetName(columnID, ULColumnNameType.SqlColumnOnly);
        }

        /// <summary>
        /// The column's name as the query writes it.
        /// </summary>
        public string GetColumnSQLName(int columnID)
        {
            return GetName(columnID, ULColumnNameType.Sql);
        }

        /// <summary>
        /// Takes a name, not an ID, so no range check runs; a null name throws before the native
        /// call, and a name that is not found fails inside the native call.
        /// </summary>
        public unsafe int GetColumnID(string name)
        {
            VerifyOpen();
            if (name == null)
            {
                throw new ULException(ULSQLCode.SQLE_ARGUMENT_CANNOT_BE_NULL, "name", "ULCursorSchema.GetColumnID");
            }
            short id = 0;
            if (!_conn.Native.ResultSetSchemaGetColumnID(_natSchema, name, &id))
            {
                _conn.RuntimeErrorCheck(); // throw
            }
            return id;
        }

        public unsafe ULDbType GetColumnULDbType(int columnID)
        {
            VerifyColumnID(columnID);
            short type = 0;
            if (!_conn.Native.ResultSetSchemaGetColumnType(_natSchema, (short)columnID, &type))
            {
                _conn.RuntimeErrorCheck(); // throw
            }
            // The native short type code is cast straight to ULDbType without any mapping.
            return (ULDbType)type;
        }

        public unsafe int GetColumnSize(int columnID)
        {
            VerifyColumnID(columnID);
            int n = 0;
            if (!_conn.Native.ResultSetSchemaGetColumnSize(_natSchema, (short)columnID, &n))
            {
                _conn.RuntimeErrorCheck(); // throw
            }
            return n;
        }

        public unsafe int GetColumnScale(int columnID)
        {
            VerifyColumnID(columnID);
            int n = 0;
            if (!_conn.Native.ResultSetSchemaGetColumnScale(_natSchema, (short)columnID, &n))
            {
                _conn.RuntimeErrorCheck(); // throw
            }
            return n;
        }

        public unsafe int GetColumnPrecision(int columnID)
        {
            VerifyColumnID(columnID);
            int n = 0;
            if (!_conn.Native.ResultSetSchemaGetColumnPrecision(_natSchema, (short)columnID, &n))
            {
                _conn.RuntimeErrorCheck(); // throw
            }
            return n;
        }

        /// <summary>
        /// Does no ID check of its own, because GetSchemaTable calls it only with IDs below the
        /// count; a native byte of 1 means aliased, and any other value means not aliased.
        /// </summary>
        private unsafe bool IsColumnAliased(int columnID)
        {
            byte b = 0;
            if (!_conn.Native.ResultSetSchemaIsAliased(_natSchema, (short)columnID, &b))
            {
                _conn.RuntimeErrorCheck(); // throw
            }
            return b == 1;
        }

        /// <summary>
        /// One row per column, in column ID order. InternalUseOnly holds the column's one-based
        /// ordinal in its base table (0 for an expression), which SetKeyUniqueColumns reads to
        /// mark key, unique and read-only columns.
        /// </summary>
        public DataTable GetSchemaTable()
        {
            VerifyOpen();
            DataTable table = new DataTable("SchemaTable");
            table.Locale = System.Globalization.CultureInfo.InvariantCulture;
            DataColumnCollection c = table.Columns;
            c.Add(ULDataReader.SC_ColumnName, typeof(string));
            c.Add(ULDataReader.SC_ColumnOrdinal, typeof(int));
            c.Add(ULDataReader.SC_ColumnSize, typeof(int));
            c.Add(ULDataReader.SC_NumericPrecision, typeof(short));
            c.Add(ULDataReader.SC_NumericScale, typeof(short));
            c.Add(ULDataReader.SC_IsUnique, typeof(bool));
            c.Add(ULDataReader.SC_IsKey, typeof(bool));
            c.Add(ULDataReader.SC_BaseCatalogName, typeof(string));
            c.Add(ULDataReader.SC_BaseColumnName, typeof(string));
            c.Add(ULDataReader.SC_BaseSchemaName, typeof(string));
            c.Add(ULDataReader.SC_BaseTableName, typeof(string));
            c.Add(ULDataReader.SC_DataType, typeof(Type));
            c.Add(ULDataReader.SC_AllowDBNull, typeof(bool));
            c.Add(ULDataReader.SC_ProviderType, typeof(int));
            c.Add(ULDataReader.SC_IsAliased, typeof(bool));
            c.Add(ULDataReader.SC_IsExpression, typeof(bool));
            c.Add(ULDataReader.SC_IsIdentity, typeof(bool));
            c.Add(ULDataReader.SC_IsAutoIncrement, typeof(bool));
            c.Add(ULDataReader.SC_IsRowVersion, typeof(bool));
            c.Add(ULDataReader.SC_IsLong, typeof(bool));
            c.Add(ULDataReader.SC_IsReadOnly, typeof(bool));
            c.Add(ULDataReader.SC_InternalUseOnly, typeof(int));

            // Not null when this object is a table's own schema: the base table is then this table
            // and names come from its columns, while a result set asks the native schema for each
            // column's base table and column name.
            ULTableSchema tableSchema = this as ULTableSchema;
            for (short i = 0; i < _columnCount; i++)
            {
                ULDbType type = GetColumnULDbType(i);
                string baseTable = tableSchema != null ? tableSchema.Name : GetName(i, ULColumnNameType.BaseTable);
                string baseColumn = tableSchema != null ? GetColumnName(i) : GetName(i, ULColumnNameType.BaseColumn);
                int ordinal = 0;
                bool nullable = true, autoIncrement = false;
                // An empty base table name marks an expression: the ordinal stays 0, the column
                // stays nullable and not auto-increment, and the row is flagged as an expression
                // and read-only.
                if (baseTable.Length > 0)
                {
                    // For a result set column, the base table's schema is opened from the
                    // connection and closed after use; a table's own schema is never closed here.
                    ULTableSchema baseSchema = tableSchema ?? _conn.Schema.GetTableSchema(baseTable);
                    int baseID = baseSchema.GetColumnID(baseColumn);
                    // Makes the ordinal one-based, so base column ID 0 becomes ordinal 1.
                    ordinal = baseID + 1;
                    nullable = baseSchema.IsColumnNullable(baseID);
                    // Either kind of auto-increment counts, and the same value fills both
                    // IsIdentity and IsAutoIncrement.
                    autoIncrement = baseSchema.IsColumnAutoIncrement(baseID) || baseSchema.IsColumnGlobalAutoIncrement(baseID);
                    if (tableSchema == null)
                    {
                        baseSchema.Close();
                    }
                }
                DataRow row = table.NewRow();
                row[ULDataReader.SC_ColumnName] = GetColumnName(i);
                row[ULDataReader.SC_ColumnOrdinal] = (int)i;
                row[ULDataReader.SC_ColumnSize] = GetColumnSize(i);
                // Precision and scale are narrowed to short to match the types of those schema
                // columns.
                row[ULDataReader.SC_NumericPrecision] = (short)GetColumnPrecision(i);
                row[ULDataReader.SC_NumericScale] = (short)GetColumnScale(i);
                row[ULDataReader.SC_IsUnique] = false;
                row[ULDataReader.SC_IsKey] = false;
                row[ULDataReader.SC_BaseCatalogName] = DBNull.Value;
                row[ULDataReader.SC_BaseSchemaName] = DBNull.Value;
                // Empty names are stored as DBNull instead of empty strings.
                row[ULDataReader.SC_BaseColumnName] = baseColumn.Length > 0 ? (object)baseColumn : DBNull.Value;
                row[ULDataReader.SC_BaseTableName] = baseTable.Length > 0 ? (object)baseTable : DBNull.Value;
                row[ULDataReader.SC_DataType] = ULDbTypeConverter.ToType(type);
                row[ULDataReader.SC_AllowDBNull] = nullable;
                row[ULDataReader.SC_ProviderType] = (int)type;
                // The && skips the native alias query for table columns, which are always reported
                // as not aliased.
                row[ULDataReader.SC_IsAliased] = tableSchema == null && IsColumnAliased(i);
                row[ULDataReader.SC_IsExpression] = baseTable.Length == 0;
                row[ULDataReader.SC_IsIdentity] = autoIncrement;
                row[ULDataReader.SC_IsAutoIncrement] = autoIncrement;
                row[ULDataReader.SC_IsRowVersion] = false;
                // Only LongVarchar and LongBinary count as long.
                row[ULDataReader.SC_IsLong] = type == ULDbType.LongVarchar || type == ULDbType.LongBinary;
                row[ULDataReader.SC_IsReadOnly] = baseTable.Length == 0;
                row[ULDataReader.SC_InternalUseOnly] = ordinal;
                table.Rows.Add(row);
            }
            // The column positions are passed by index so the subclass can address the cells of
            // each row by ordinal; the row count equals the column count.
            SetKeyUniqueColumns(table, _columnCount, c.IndexOf(ULDataReader.SC_BaseTableName), c.IndexOf(ULDataReader.SC_InternalUseOnly),
                c.IndexOf(ULDataReader.SC_IsKey), c.IndexOf(ULDataReader.SC_IsUnique), c.IndexOf(ULDataReader.SC_IsReadOnly));
            return table;
        }

        internal abstract void SetKeyUniqueColumns(DataTable schemaTable, int rowCount, int cBaseTableName,
            int cInternalUseOnly, int cIsKey, int cIsUnique, int cIsReadOnly);
    }
}
