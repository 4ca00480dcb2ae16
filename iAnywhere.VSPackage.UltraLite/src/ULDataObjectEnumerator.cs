/*
 * Produces the object lists shown in the data explorer for the provider: the root database node,
 * tables, columns, primary keys with their columns, and foreign keys with their columns.
 * EnumerateObjects locks the provider connection, opens it if needed, dispatches on the type name
 * without regard to case, and unlocks the connection in a finally block. Each list is built into
 * an in-memory DataTable and returned through AdoDotNetDataTableReader, so no open database reader
 * outlives the call. Tables and columns come from the provider's schema objects. Primary key
 * columns come from the IsKey flags of a schema-only query, and foreign keys come from a join over
 * the system tables. Restrictions 0, 1 and 2 carry the catalog, the schema and the table name, and
 * the first two are copied into rows unchanged.
 */
namespace iAnywhere.VSPackage.UltraLite
{
    using iAnywhere.Data.UltraLite;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using Microsoft.VisualStudio.Data;
    using Microsoft.VisualStudio.Data.AdoDotNet;
    using System.Data.Common;
    using System.Data;

    internal class ULDataObjectEnumerator : AdoDotNetObjectEnumerator
    {
        public ULDataObjectEnumerator()
        {
            // Selects the standalone runtime before any connection is used.
            iAnywhere.Data.UltraLite.ULDatabaseManager.RuntimeType = iAnywhere.Data.UltraLite.ULRuntimeType.STANDALONE_UL;
        }

        public override DataReader EnumerateObjects(string typeName, object[] items, object[] restrictions, string sort, object[] parameters)
        {
            // The lock must be released on every path, which the finally block below does.
            DbConnection conn = base.Connection.GetLockedProviderObject() as DbConnection;
            try
            {
                // Opened only when needed; a connection already open is reused as is.
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                // Database Enumeration
                if (typeName.Equals("", StringComparison.InvariantCultureIgnoreCase))
                {
                    // An empty type name asks for the root node.
                    return this.EnumerateRoot(conn, items, restrictions, sort, parameters);
                }
                // Table Enumeration
                else if (typeName.Equals("Table", StringComparison.InvariantCultureIgnoreCase))
                {
                    return this.EnumerateTable(conn, items, restrictions, sort, parameters);
                }
                // Column Enumeration
                else if (typeName.Equals("TableColumn", StringComparison.InvariantCultureIgnoreCase))
                {
                    return EnumerateTableColumn(conn, items, restrictions, sort, parameters);
                }
                // Unique Key Enumeration
                else if (typeName.Equals("TableUniqueKey", StringComparison.InvariantCultureIgnoreCase))
                {
                    return EnumerateTableUniqueKey(conn, items, restrictions, sort, parameters);
                }
                // Unique Key Column Enumeration
                else if (typeName.Equals("TableUniqueKeyColumn", StringComparison.InvariantCultureIgnoreCase))
                {
                    return EnumerateTableUniqueKeyColumn(conn, items, restrictions, sort, parameters);
                }
                // Foreign Key Enumeration
                else if (typeName.Equals("TableForeignKey", StringComparison.InvariantCultureIgnoreCase))
                {
                    return EnumerateTableForeignKey(conn, items, restrictions, sort, parameters);
                }
                // Foreign Key Column Enumeration
                else if (typeName.Equals("TableForeignKeyColumn", StringComparison.InvariantCultureIgnoreCase))
                {
                    return EnumerateTableForeignKeyColumn(conn, items, restrictions, sort, parameters);
                }
                else
                {
                    // Any other type name is left to the base enumerator.
                    return base.EnumerateObjects(typeName, items, restrictions, sort, parameters);
                }
            }
            finally
            {
                // Safe to unlock here because every result is already copied into a DataTable.
                base.Connection.UnlockProviderObject();
            }
        }

        private DataReader EnumerateRoot(DbConnection conn, object[] items, object[] restrictions, string sort, object[] parameters)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("Database", typeof(string));
            DataRow dataRow = dataTable.NewRow();
            string prefix = Strings.GetString(StringsID.UltraLiteName); 
            // The root node has a single row, the resource prefix and database name joined by a
            // dot, for example "P" and "demo" give "P.demo".
            dataRow[0] = prefix + "." + conn.Database;
            dataTable.Rows.Add(dataRow);
            return new AdoDotNetDataTableReader(dataTable);
        }

        // Table Enumeration
        private DataReader EnumerateTable(DbConnection conn, object[] items, object[] restrictions, string sort, object[] parameters)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("Catalog", typeof(string));
            dataTable.Columns.Add("Schema", typeof(string));
            dataTable.Columns.Add("Name", typeof(string));
            ULConnection ulConn = (ULConnection)conn;
            ULDatabaseSchema schema = ulConn.Schema;
            // Table indexes run from 1 to TableCount inclusive; for a count of 3 it reads tables
            // 1, 2 and 3.
            for (int i = 1; i <= schema.TableCount; i++)
            {
                DataRow dataRow = dataTable.NewRow();
                // Catalog and schema are taken from the restrictions, not from the database.
                dataRow["Catalog"] = restrictions[0] as string;
                dataRow["Schema"] = restrictions[1] as string;
                dataRow["Name"] = schema.GetTableName(i);
                dataTable.Rows.Add(dataRow);
            }

            return new AdoDotNetDataTableReader(dataTable);
        }

        // Column Enumeration
        private void EnumerateTableColumn(ULConnection conn, object[] restrictions, ref DataTable dataTable)
        {
            // TableDirect opens the table named in restrictions[2] directly so its schema can be
            // read.
            ULCommand cmd = new ULCommand(restrictions[2] as string, conn);
            cmd.CommandType = CommandType.TableDirect;
            ULTable table = cmd.ExecuteTable();
            ULTableSchema tableSchema = table.Schema;
            // Column indexes here start at 0, unlike table indexes above.
            for (int i = 0; i < tableSchema.ColumnCount; i++)
            {
                DataRow dataRow = dataTable.NewRow();
                dataRow["Catalog"] = restrictions[0] as string;
                dataRow["Schema"] = restrictions[1] as string;
                dataRow["Table"] = restrictions[2] as string;
                dataRow["Name"] = tableSchema.GetColumnName(i);
                // Ordinal is stored as a 0-based string, because that column is typed as string.
                dataRow["Ordinal"] = i.ToString();
                ULDbType type = tableSchema.GetColumnULDbType(i);
                dataRow["DataTypeName"] = type.ToString();
                // The provider data type is the enum value plus one, so a value of 4 is reported
                // as 5.
                dataRow["ProviderDataType"] = ((int)type) + 1;
                dataRow["ProviderDbType"] = (int)ULDataConvert.MapToDbType(type);
                dataRow["FrameworkDataType"] = ULDataConvert.MapToDotNetType(type).FullName;
                // ColumnSize is filled only for Char, Binary and VarChar; other types leave it
                // DBNull.
                switch (type)
                {
                    case ULDbType.Char:
                    case ULDbType.Binary:
                    case ULDbType.VarChar:
                        dataRow["ColumnSize"] = tableSchema.GetColumnSize(i);
                        break;
                }

                // Precision and scale are filled only for Decimal columns.
                if (type == ULDbType.Decimal)
                {
                    dataRow["Precision"] = tableSchema.GetColumnPrecision(i);
                    dataRow["Scale"] = tableSchema.GetColumnScale(i);
                }
                dataRow["Nullable"] = tableSchema.IsColumnNullable(i);
                dataTable.Rows.Add(dataRow);
            }
        }

        /// <summary>
        /// Defines the column list the explorer expects, then lets the overload above fill one row
        /// per table column.
        /// </summary>
        private DataReader EnumerateTableColumn(DbConnection conn, object[] items, object[] restrictions, string sort, object[] parameters)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("Catalog", typeof(string));
            dataTable.Columns.Add("Schema", typeof(string));
            dataTable.Columns.Add("Table", typeof(string));
            dataTable.Columns.Add("Name", typeof(string));
            dataTable.Columns.Add("Ordinal", typeof(string));
            dataTable.Columns.Add("DataTypeName", typeof(string));
            dataTable.Columns.Add("ProviderDataType", typeof(int));
            dataTable.Columns.Add("ProviderDbType", typeof(int));
            dataTable.Columns.Add("FrameworkDataType", typeof(string));
            dataTable.Columns.Add("ColumnSize", typeof(int));
            dataTable.Columns.Add("Precision", typeof(int));
            dataTable.Columns.Add("Scale", typeof(int));
            dataTable.Columns.Add("Nullable", typeof(bool));
            ULConnection ulConn = (ULConnection)conn;
            EnumerateTableColumn(ulConn, restrictions, ref dataTable);

            return new AdoDotNetDataTableReader(dataTable);
        }

        /// <summary>
        /// Finds a table's key columns by running a schema-only SELECT on it and keeping the
        /// columns whose IsKey flag is true. The table name is quoted with embedded quotes doubled,
        /// so my"t becomes "my""t". Returns null rather than an empty array when no column is a
        /// key.
        /// </summary>
        private string[] GetKeyColumns(DbConnection conn, object[] restrictions)
        {
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            DbCommand selectCommand = conn.CreateCommand(); 
            selectCommand.CommandText = string.Format("SELECT * FROM \"{0}\"", Convert.ToString(restrictions[2]).Replace("\"", "\"\""));
            DbDataReader reader = selectCommand.ExecuteReader(CommandBehavior.SchemaOnly);
            DataTable schemaTable = reader.GetSchemaTable();
            // The schema table stays usable after the reader is closed, so the reader is released
            // before the loop.
            reader.Close();

            ArrayList list = new ArrayList();
            foreach (DataRow dataRow in schemaTable.Rows)
            {
                object val = dataRow["IsKey"];
                // IsKey can be DBNull, so it must be a bool and true to count.
                if (dataRow["IsKey"] is bool && ((bool)val))
                {
                    list.Add(dataRow["ColumnName"]);
                }
            }

            if (list.Count > 0)
            {
                string[] keyColumns = new string[list.Count];
                list.CopyTo(keyColumns);
                return keyColumns;
            }

            return null;
        }

        private DataReader EnumerateTableUniqueKey(DbConnection conn, object[] items, object[] restrictions, string sort, object[] parameters)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("Catalog", typeof(string));
            dataTable.Columns.Add("Schema", typeof(string));
            dataTable.Columns.Add("Table", typeof(string));
            dataTable.Columns.Add("Name", typeof(string));
            dataTable.Columns.Add("IsPrimary", typeof(bool));

            // A table with key columns gets exactly one row named "<table>_Primary_key", for
            // example "Orders_Primary_key", which must match the TableUniqueKey value of its
            // column rows.
            string[] keyColumns = GetKeyColumns(conn, restrictions);
            if (keyColumns != null)
            {
                foreach (string name in keyColumns)
                {
                    DataRow dataRow = dataTable.NewRow();
                    dataRow["Catalog"] = restrictions[0];
                    dataRow["Schema"] = restrictions[1];
                    dataRow["Table"] = restrictions[2];
                    dataRow["Name"] = string.Format("{0}_Primary_key", restrictions[2]);
                    dataRow["IsPrimary"] = true;
                    dataTable.Rows.Add(dataRow);
                    // The key is one row, however many columns it has.
                    break;
                }
            }

            return new AdoDotNetDataTableReader(dataTable);
        }

        private DataReader EnumerateTableUniqueKeyColumn(DbConnection conn, object[] items, object[] restrictions, string sort, object[] parameters)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("Catalog", typeof(string));
            dataTable.Columns.Add("Schema", typeof(string));
            dataTable.Columns.Add("Table", typeof(string));
            dataTable.Columns.Add("TableUniqueKey", typeof(string));
            dataTable.Columns.Add("Name", typeof(string));
            dataTable.Columns.Add("Ordinal", typeof(int));

            // One row per key column, all tied to the same "<table>_Primary_key" name.
            string[] keyColumns = GetKeyColumns(conn, restrictions);
            if (keyColumns != null)
            {
                foreach (string name in keyColumns)
                {
                    DataRow dataRow = dataTable.NewRow();
                    dataRow["Catalog"] = restrictions[0];
                    dataRow["Schema"] = restrictions[1];
                    dataRow["Table"] = restrictions[2];
                    dataRow["TableUniqueKey"] = string.Format("{0}_Primary_key", restrictions[2]);
                    dataRow["Name"] = name;
                    // Ordinals count up from 1 in schema-table order; the first column gets 0 + 1
                    // = 1, before its row is added.
                    dataRow["Ordinal"] = dataTable.Rows.Count + 1;
                    dataTable.Rows.Add(dataRow);
                }
            }

            return new AdoDotNetDataTableReader(dataTable);
        }

        private DataReader EnumerateTableForeignKey(DbConnection conn, object[] items, object[] restrictions, string sort, object[] parameters)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("Catalog", typeof(string));
            dataTable.Columns.Add("Schema", typeof(string));
            dataTable.Columns.Add("Table", typeof(string));
            dataTable.Columns.Add("Name", typeof(string));
            dataTable.Columns.Add("ReferencedTable", typeof(string));

            // The reader is disposed when the loop ends, even if a row fails.
            using (DbDataReader reader = GetTableForeignKey(conn, items, restrictions, sort, parameters))
            {
                while (reader.Read())
                {
                    DataRow dataRow = dataTable.NewRow();
                    dataRow["Catalog"] = restrictions[0];
                    dataRow["Schema"] = restrictions[1];
                    dataRow["Table"] = reader["Table"];
                    dataRow["ReferencedTable"] = reader["ReferencedTable"];
                    // Keys are named from the two table names, for example Orders referencing
                    // Customers gives "FK_Orders_Customers". The duplicate check below compares
                    // only with the previous row, so it relies on the query's ordering to bring a
                    // key's rows together.
                    dataRow["Name"] = GetForeignKeyName(dataRow["Table"] as string, dataRow["ReferencedTable"] as string);
                    // The rows of one key's column pairs come together, and the key is listed once.
                    if (dataTable.Rows.Count > 0 && dataRow["Name"].Equals(dataTable.Rows[dataTable.Rows.Count - 1]["Name"]))
                        continue;
                    dataTable.Rows.Add(dataRow);
                }
            }

            return new AdoDotNetDataTableReader(dataTable);
        }

        private DataReader EnumerateTableForeignKeyColumn(DbConnection conn, object[] items, object[] restrictions, string sort, object[] parameters)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("Catalog", typeof(string));
            dataTable.Columns.Add("Schema", typeof(string));
            dataTable.Columns.Add("Table", typeof(string));
            dataTable.Columns.Add("Name", typeof(string));
            dataTable.Columns.Add("TableForeignKey", typeof(string));
            dataTable.Columns.Add("ReferencedColumn", typeof(string));
            dataTable.Columns.Add("Ordinal", typeof(int));

            // Ordinals restart at 1 whenever the key name changes. For rows of keys FK_A_B, FK_A_B
            // and FK_A_C the ordinals are 1, 2 and 1.
            using (DbDataReader reader = GetTableForeignKey(conn, items, restrictions, sort, parameters))
            {
                int count = 0;
                string foreignKeyName = string.Empty;
                while (reader.Read())
                {
                    DataRow dataRow = dataTable.NewRow();
                    dataRow["Catalog"] = restrictions[0];
                    dataRow["Schema"] = restrictions[1];
                    dataRow["Table"] = reader["Table"];
                    // Built in the same way as the name in EnumerateTableForeignKey, so these
                    // column rows link to their key rows.
                    dataRow["TableForeignKey"] = GetForeignKeyName(reader["Table"] as string, reader["ReferencedTable"] as string);
                    dataRow["Name"] = reader["Column"];
                    dataRow["ReferencedColumn"] = reader["ReferencedColumn"];
                    // Key names are compared without regard to case.
                    if (foreignKeyName.Equals(dataRow["TableForeignKey"] as string, StringComparison.InvariantCultureIgnoreCase))
                    {
                        count++;
                    }
                    else
                    {
                        count = 1;
                        foreignKeyName = dataRow["TableForeignKey"] as string;
                    }

                    dataRow["Ordinal"] = count;
                    dataTable.Rows.Add(dataRow);
                }
            }

            return new AdoDotNetDataTableReader(dataTable);
        }

        /// <summary>
        /// Joins each index's columns on the foreign side to the columns at the same position of its
        /// primary index, for the table named by restrictions[2]. System tables are excluded, and the
        /// other arguments are not used by the query.
        /// </summary>
        private DbDataReader GetTableForeignKey(DbConnection conn, object[] items, object[] restrictions, string sort, object[] parameters)
        {
            DbCommand command = conn.CreateCommand();
            // One row per column pair of each foreign key, ordered by the foreign and referenced
            // table names. The ? placeholder is filled positionally by the single parameter added
            // below.
            command.CommandText = string.Format("SELECT foreigntable.table_name AS \"Table\", primarytable.table_name As ReferencedTable, foreigncol.column_name As \"Column\", primarycol.column_name As ReferencedColumn FROM sysindex JOIN sysixcol as foreignixcol ON \tforeignixcol.table_id = sysindex.table_id AND \tforeignixcol.index_id = sysindex.object_id JOIN syscolumn as foreigncol ON \tforeigncol.table_id = sysindex.table_id AND \tforeigncol.object_id = foreignixcol.column_id JOIN sysixcol as primaryixcol ON \tprimaryixcol.table_id = sysindex.primary_table_id AND \tprimaryixcol.index_id = sysindex.primary_index_id AND \tprimaryixcol.sequence = foreignixcol.sequence JOIN syscolumn as primarycol ON \tprimarycol.table_id = primaryixcol.table_id AND \tprimarycol.object_id = primaryixcol.column_id JOIN systable AS foreigntable ON     foreigntable.object_id = foreignixcol.table_id JOIN systable AS primarytable ON     primarytable.object_id = primaryixcol.table_id WHERE foreigntable.table_type != 'sys' AND foreigntable.table_name = ? ORDER BY foreigntable.table_name, primarytable.table_name");
            DbParameter table = command.CreateParameter();
            // The table name is bound as a parameter value rather than written into the SQL text.
            table.Value = restrictions[2];
            command.Parameters.Add(table);
            // The caller owns and must dispose the returned reader.
            return command.ExecuteReader();
        }

        private string GetForeignKeyName(string table, string referencedTable)
        {
            // Joins the table and the referenced table names after an "FK_" prefix.
            return string.Format("FK_{0}_{1}", table, referencedTable);
        }
    }
}
