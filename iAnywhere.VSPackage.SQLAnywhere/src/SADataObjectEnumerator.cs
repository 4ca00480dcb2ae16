/*
 * Supplies the Visual Studio data tools with lists of database objects for one connection.
 * EnumerateObjects locks the provider connection, opens it if needed, and picks a private routine
 * from the object type name. That routine queries the sys catalog tables or reads schema metadata,
 * then copies the result into a DataTable wrapped in an AdoDotNetDataTableReader. Restrictions are
 * positional: slot 0 is the catalog, which is never queried and is only echoed into each row's
 * Catalog column, while later slots become equality filters built by GenerateWhereClause.
 * GetFilterObjectsByOwner hides objects with listed owners unless PackageOptions.ShowSystemObjects
 * is set. Key names are built from schema and table names, not read from the database.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using iAnywhere.Data.SQLAnywhere;


namespace iAnywhere.VSPackage.SQLAnywhere
{
	/// <summary>
	/// Handles the type names tested in EnumerateObjects itself; any other type name falls through
	/// to the base AdoDotNetObjectEnumerator.
	/// </summary>
	class SADataObjectEnumerator : AdoDotNetObjectEnumerator
    {
        /// <summary>
		/// Constructor
		/// </summary>
		public SADataObjectEnumerator()
		{
		}

		/// <summary>
		/// This method returns an appropriate DataReader object depending on the type of object
		/// to be enumerated
		/// </summary>
		/// <param name="typeName"></param>
		/// <param name="items"></param>
		/// <param name="restrictions"></param>
		/// <param name="sort"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public override DataReader EnumerateObjects(string typeName, object[] items, object[] restrictions, string sort, object[] parameters)
		{
            // The provider connection stays locked for the whole dispatch. The finally block
            // unlocks it on every return path, including when a query throws.
            DbConnection conn = Connection.GetLockedProviderObject() as DbConnection;
            try
            {
                // The routines below run commands on this connection directly, so it must be open
                // first; it is left open afterwards.
                if (conn.State != ConnectionState.Open)
                    conn.Open();

                // An empty type name asks for the root object, and all matching ignores case.
                // Table and View share one routine and differ only in the table_type suffix.
                // ProcedureParameter and ProcedureColumn share one routine and differ only in the
                // columnsOnly flag.
                if (typeName.Equals("", StringComparison.InvariantCultureIgnoreCase))
                    return EnumerateRoot(conn, items, restrictions, sort, parameters);
                else if (typeName.Equals("Catalog", StringComparison.InvariantCultureIgnoreCase))
                    return EnumerateCatalog(conn, items, restrictions, sort, parameters);
                else if (typeName.Equals("Table", StringComparison.InvariantCultureIgnoreCase))
                    return EnumerateTable(conn, items, restrictions, sort, parameters, "BASE");
                else if (typeName.Equals("View", StringComparison.InvariantCultureIgnoreCase))
                    return EnumerateTable(conn, items, restrictions, sort, parameters, "VIEW");
                else if (typeName.Equals("TableColumn", StringComparison.InvariantCultureIgnoreCase))
                    return EnumerateTableColumn(conn, items, restrictions, sort, parameters);
                else if (typeName.Equals("Procedure", StringComparison.InvariantCultureIgnoreCase))
                    return EnumerateProcedure(conn, items, restrictions, sort, parameters);
                else if (typeName.Equals("Function", StringComparison.InvariantCultureIgnoreCase))
                    return EnumerateFunction(conn, items, restrictions, sort, parameters);
                else if (typeName.Equals("ProcedureParameter", StringComparison.InvariantCultureIgnoreCase))
                    return EnumerateProcedureParameter(conn, items, restrictions, sort, parameters, false);
                else if (typeName.Equals("ProcedureColumn", StringComparison.InvariantCultureIgnoreCase))
                    return EnumerateProcedureParameter(conn, items, restrictions, sort, parameters, true);
                else if (typeName.Equals("TableUniqueKey", StringComparison.InvariantCultureIgnoreCase))
                    return EnumerateTableUniqueKey(conn, items, restrictions, sort, parameters);
                else if (typeName.Equals("TableUniqueKeyColumn", StringComparison.InvariantCultureIgnoreCase))
                    return EnumerateTableUniqueKeyColumn(conn, items, restrictions, sort, parameters);
                else if (typeName.Equals("TableForeignKey", StringComparison.InvariantCultureIgnoreCase))
                    return EnumerateTableForeignKey(conn, items, restrictions, sort, parameters);
                else if (typeName.Equals("TableForeignKeyColumn", StringComparison.InvariantCultureIgnoreCase))
                    return EnumerateTableForeignKeyColumn(conn, items, restrictions, sort, parameters);
                else
                    return base.EnumerateObjects(typeName, items, restrictions, sort, parameters);
            }
            finally
            {
                Connection.UnlockProviderObject();
            }
		}
        
        /// <summary>
        /// This method returns the catalog if provided
        /// </summary>
        /// <param name="restrictions"></param>
        /// <returns></returns>
        private string GetCatalog(object[] restrictions)
        {
            // Returns restrictions[0] only when it is a non-empty string. A null array, an empty
            // array, a non-string value, null or "" all give "", which callers then store as the
            // Catalog of every row.
            if (restrictions != null && restrictions.Length > 0 && restrictions[0] is string)
            {
                string name = restrictions[0] as string;
                if (!string.IsNullOrEmpty(name))
                    return name;
            }
            return "";
        }

        /// <summary>
        /// This method gets the Root data object,
        /// which represent the database connection of this data connection
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="items"></param>
        /// <param name="restrictions"></param>
        /// <param name="sort"></param>
        /// <param name="parameters"></param>
        private DataReader EnumerateRoot(DbConnection conn, object[] items, object[] restrictions, string sort, object[] parameters)
        {
            // Builds a one-row table from the open connection's DataSource and Database
            // properties. No query is run and the restriction arguments are ignored.
            DataTable dt = new DataTable();
            dt.Columns.Add("Server", typeof(string));
            dt.Columns.Add("Database", typeof(string));
            DataRow row = dt.NewRow();
            row[0] = conn.DataSource;
            row[1] = conn.Database;
            dt.Rows.Add(row);
            return new AdoDotNetDataTableReader(dt);
        }

        /// <summary>
        /// This method gets the catalog data object,
        /// which represent the catalog of this data connection
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="items"></param>
        /// <param name="restrictions"></param>
        /// <param name="sort"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private DataReader EnumerateCatalog(DbConnection conn, object[] items, object[] restrictions, string sort, object[] parameters)
        {
            // Always returns exactly one row, whose Name is the catalog restriction or "" when
            // none was given; the database is not consulted.
            DataTable dt = new DataTable();
            dt.Columns.Add("Name", typeof(string));
            DataRow row = dt.NewRow();
            row[0] = GetCatalog(restrictions);
            dt.Rows.Add(row);
            return new AdoDotNetDataTableReader(dt); 
        }

        /// <summary>
        /// This method enumerates the tables or views contains in the database
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="items"></param>
        /// <param name="restrictions"></param>
        /// <param name="sort"></param>
        /// <param name="parameters"></param>
        /// <param name="tableType"> type is BASE for table, and type is VIEW for view </param>
        /// <returns></returns>
        private DataReader EnumerateTable(DbConnection conn, object[] items, object[] restrictions, string sort, object[] parameters, string tableType)
        {
            // The LIKE pattern '%' plus tableType matches table_type values that end in that
            // suffix, so "BASE" selects tables and "VIEW" selects views. The owner filter is ANDed
            // in before the restriction filters, and restrictions 1 and 2 map to user_name and
            // table_name.
            string filterClause = String.Format("( table_type LIKE '%{0}' ) AND {1}", tableType, GetFilterObjectsByOwner());
            string where = GenerateWhereClause(filterClause, restrictions, "user_name", "table_name");

            // Three string columns, named after the query aliases Catalog, Schema and Name in
            // reader order.
            Type[] rtypes = { typeof(string), typeof(string), typeof(string) };
            DataTable table = new DataTable();
            using (DbCommand command = conn.CreateCommand())
            {
                command.CommandText = String.Format("SELECT '' AS Catalog, user_name AS Schema, table_name AS Name FROM sys.systable JOIN sys.sysuserperms ON systable.creator = sysuserperms.user_id WHERE {0} ORDER BY user_name, table_name", where);
                using (DbDataReader reader = command.ExecuteReader())
                {
                    string catalog = GetCatalog(restrictions);
                    for (int i = 0; i < rtypes.Length; i++)
                        table.Columns.Add(reader.GetName(i), rtypes[i]);

                    while (reader.Read())
                    {
                        DataRow row = table.NewRow();
                        for (int i = 0; i < reader.FieldCount; i++)
                            row[i] = reader[i];

                        // Replaces the empty Catalog literal from the query with the catalog
                        // restriction, so the output echoes what the caller asked for.
                        row[0] = catalog;
                        
                        table.Rows.Add(row);
                    }
                }
            }
            return new AdoDotNetDataTableReader(table);
        }

        /// <summary>
        /// This method gets the sql to filter out system owned tables, views, procs, functions.
        /// </summary>
        /// <returns></returns>
        private string GetFilterObjectsByOwner()
        {
            // Owners whose objects are hidden; each name is escaped for single quotes and wrapped
            // in them.
            string[] otherMethodDBAs = { "dbo", "ml_server", "rs_systabgroup", "SA_DEBUG", "SYS" };
            
            // With the option on, this always-true condition keeps the caller's AND chain valid
            // while filtering nothing.
            if (PackageOptions.ShowSystemObjects)
                return "( 1 = 1 )";

            // The result has the shape ( NOT ( user_name IN ( 'a', 'b', ... ) ) ), where each
            // entry is an escaped owner name. A comma goes before every name except the first.
            StringBuilder filter = new StringBuilder("( NOT ( user_name IN ( ");
            for (int i = 0; i < otherMethodDBAs.Length; i++)
            {
                if (i > 0)
                {
                    filter.Append(", ");
                }
                filter.AppendFormat("'{0}'", Utility.EscapeQuotationMarks('\'', otherMethodDBAs[i]));
            }
            filter.Append(") ) )");

            return filter.ToString();	
        }

        /// <summary>
        /// This method enumerates the table columns contains in the database table
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="items"></param>
        /// <param name="restrictions"></param>
        /// <param name="sort"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private DataReader EnumerateTableColumn(DbConnection conn, object[] items, object[] restrictions, string sort, object[] parameters)
        {
            // Only the outer join to sys.sysusertype has an ON condition written here. UserType is
            // null for columns that have no user-defined type, which the outer join allows.
            string filterSQL = "SELECT '' AS Catalog, user_name AS Schema, table_name AS 'Table', column_name AS 'Name', domain_name AS DataTypeName, column_id AS Ordinal, syscolumn.width AS ColumnSize, syscolumn.width AS 'Precision', syscolumn.scale AS Scale, syscolumn.nulls AS Nullable, type_name AS UserType FROM sys.sysuserperms JOIN sys.systable JOIN sys.syscolumn JOIN sys.sysdomain LEFT OUTER JOIN sys.sysusertype ON sysusertype.type_id = syscolumn.user_type WHERE {0} ORDER BY user_name, table_name, column_id";
            string filter = "( 1 = 1 )";
            // Restriction slots 1 to 3 filter on user_name, table_name and column_name. The base
            // condition is always true, so each generated condition can simply be appended with
            // AND.
            string where = GenerateWhereClause(filter, restrictions, "user_name", "table_name", "column_name");	
            // Types for the first ten query columns, Catalog through Nullable: five strings, four
            // ints and a bool. UserType, the eleventh query column, gets no table column, and
            // three mapping columns are appended after these.
            Type[] rtypes = { typeof(string),
						      typeof(string),
						      typeof(string),
						      typeof(string),
						      typeof(string),
						      typeof(int), 
						      typeof(int), 
						      typeof(int), 
						      typeof(int), 
						      typeof(bool)
					        };
            DataTable table = new DataTable();
            using (DbCommand command = conn.CreateCommand())
            {
                command.CommandText = String.Format(filterSQL, where);
                using (DbDataReader reader = command.ExecuteReader())
                {
                    string catalog = GetCatalog(restrictions);
                    for (int i = 0; i < rtypes.Length; i++)
                        table.Columns.Add(reader.GetName(i), rtypes[i]);

                    table.Columns.Add("ProviderDataType", typeof(int));
                    table.Columns.Add("ProviderDbType", typeof(int));
                    table.Columns.Add("FrameworkDataType", typeof(string));
                    while (reader.Read())
                    {
                        DataRow row = table.NewRow();
                        // Only Catalog through Ordinal are copied as read. Type name, size,
                        // precision, scale and nullability are set below from derived values.
                        for (int i = 0; i < 6; i++)
                            row[i] = reader[i];

                        // The displayed type name prefers the user-defined type when there is one.
                        // The provider type, DbType and framework type mappings always use the
                        // base domain name held in name.
                        string name = reader["DataTypeName"] as string;
                        if (reader.IsDBNull(reader.GetOrdinal("UserType")))
                            row["DataTypeName"] = name;
                        else
                            row["DataTypeName"] = reader["UserType"] as string;
                        row["ProviderDataType"] = (int)SADataTypeMapper.GetProviderTypeFromNativeType(name);
                        row["ProviderDbType"] = (int)SADataTypeMapper.GetDbTypeFromNativeType(name);
                        row["FrameworkDataType"] = SADataTypeMapper.GetFrameworkTypeFromNativeType(name).FullName;

                        // ColumnSize and Precision both come from syscolumn.width. Precision and
                        // scale are kept only for types that Utility.IsDecimal accepts and become
                        // DBNull otherwise.
                        row[SchemaTableColumn.ColumnSize] = GetColumnSize(name, reader["ColumnSize"]);
                        row["Precision"] = GetPrecision(name, reader["Precision"]);
                        row["Scale"] = GetScale(name, reader["Scale"]);
                        
                        // True only for "Y" in either case; any other string gives false, and a
                        // non-string such as DBNull gives DBNull.
                        row["Nullable"] = ConvertYNToBool(reader["Nullable"]);
                        row["Catalog"] = catalog;

                        table.Rows.Add(row);
                    }
                }
            }
            return new AdoDotNetDataTableReader(table);
        }

        /// <summary>
        /// This method enumerates the procedures contains in the database
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="items"></param>
        /// <param name="restrictions"></param>
        /// <param name="sort"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private DataReader EnumerateProcedure(DbConnection conn, object[] items, object[] restrictions, string sort, object[] parameters)
        {            
            // Lists rows from sys.sysprocedure with the same owner filter used for tables;
            // restrictions 1 and 2 map to user_name and proc_name. No proc_defn condition is
            // applied here, unlike in EnumerateFunction.
            string filterClause = GetFilterObjectsByOwner();
            string where = GenerateWhereClause(filterClause, restrictions, "user_name", "proc_name");

            Type[] rtypes = { typeof(string), typeof(string), typeof(string) };
            DataTable table = new DataTable();
            using (DbCommand command = conn.CreateCommand())
            {
                command.CommandText = String.Format("SELECT '' AS Catalog, user_name AS Schema, proc_name AS Name FROM sys.sysprocedure JOIN sys.sysuserperms ON sysprocedure.creator = sysuserperms.user_id WHERE {0} ORDER BY user_name, proc_name", where);
                using (DbDataReader reader = command.ExecuteReader())
                {
                    string catalog = GetCatalog(restrictions);
                    for (int i = 0; i < rtypes.Length; i++)
                        table.Columns.Add(reader.GetName(i), rtypes[i]);

                    while (reader.Read())
                    {
                        DataRow row = table.NewRow();
                        for (int i = 0; i < reader.FieldCount; i++)
                            row[i] = reader[i];
                        
                        row[0] = catalog;
                        
                        table.Rows.Add(row);
                    }
                }
            }
            return new AdoDotNetDataTableReader(table);
        }

        /// <summary>
        /// This method enumerates the functions contains in the database
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="items"></param>
        /// <param name="restrictions"></param>
        /// <param name="sort"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private DataReader EnumerateFunction(DbConnection conn, object[] items, object[] restrictions, string sort, object[] parameters)
        {            
            string filterClause = GetFilterObjectsByOwner();
            string where = GenerateWhereClause(filterClause, restrictions, "user_name", "proc_name");	
            
            // FunctionType, the fourth column, is an int. The query's fifth column, ParmType, is
            // read but never stored in the table.
            Type[] rtypes = { typeof(string), typeof(string), typeof(string), typeof(int) };
            DataTable table = new DataTable();
            using (DbCommand command = conn.CreateCommand())
            {
                // The join with sys.sysprocparm yields one row per parameter, so a function can
                // arrive several times. The ORDER BY keeps each function's rows adjacent, which
                // the loop below relies on, and the proc_defn prefix test keeps only definitions
                // that begin with create function.
                command.CommandText = String.Format("SELECT '' AS Catalog, user_name AS Schema, proc_name AS Name, 1 AS 'FunctionType', parm_type AS ParmType FROM sys.sysuserperms JOIN sys.sysprocedure JOIN sys.sysprocparm WHERE {0} AND ( proc_defn LIKE 'create function%' ) ORDER BY user_name, proc_name ", where);
                using (DbDataReader reader = command.ExecuteReader())
                {
                    string catalog = GetCatalog(restrictions);
                    for (int i = 0; i < rtypes.Length; i++)
                        table.Columns.Add(reader.GetName(i), rtypes[i]);

                    // schema and name remember the last function added, so consecutive rows for
                    // the same function collapse into one output row. Both start empty, so the
                    // first reader row starts a new output row unless its schema and name are both
                    // empty.
                    string schema = string.Empty;
                    string name = string.Empty;
                    DataRow row = null;
                    while (reader.Read())
                    {
                        // Any parameter row with ParmType 1 sets FunctionType to 2; otherwise the
                        // literal 1 from the query stays. Example: rows with ParmType 0 and 4 give
                        // one output row with FunctionType 1, and a further row with ParmType 1
                        // changes it to 2.
                        if (schema.Equals(reader["Schema"] as string) && name.Equals(reader["Name"] as string))
                        {
                            if (Convert.ToInt32(reader["ParmType"]) == 1)
                                row["FunctionType"] = 2;
                        }
                        else
                        {
                            schema = reader["Schema"] as string;
                            name = reader["Name"] as string;

                            // Rows.Add with values fills Catalog, Schema, Name and FunctionType in
                            // that order and returns the new row, which is kept for later updates.
                            row = table.Rows.Add(catalog, reader[1], reader[2], reader[3]);
                            if (Convert.ToInt32(reader["ParmType"]) == 1)
                                row["FunctionType"] = 2;
                        }
                    }
                }
            }
            return new AdoDotNetDataTableReader(table); 
        }

        /// <summary>
        /// This method enumerates the procedure columns / procedure parameters contains in the database
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="items"></param>
        /// <param name="restrictions"></param>
        /// <param name="sort"></param>
        /// <param name="parameters"></param>
        /// <param name="columnsOnly"> If true, display procedure columns only; else display procedure parameters. </param>
        /// <returns></returns>
        private DataReader EnumerateProcedureParameter(DbConnection conn, object[] items, object[] restrictions, string sort, object[] parameters, bool columnsOnly)
        {
            string filter = "( 1 = 1 )";
            // Restriction slots 1 to 3 filter on creator, procname and parmname in
            // sys.sysprocparms. The parmtype condition is appended after them, so result columns
            // (1) and ordinary parameters (0) are listed separately.
            string where = GenerateWhereClause(filter, restrictions, "creator", "procname", "parmname");
            if (columnsOnly)
                where += " AND ( parmtype = 1 )"; // PROCEDURE COLUMNS
            else
                where += " AND ( parmtype = 0 )"; // PROCEDURE PARAMETERS
            // Types for Catalog through ParameterType. ParameterType is a string because the
            // numeric parmtype is replaced by a label below; ParmMode and UserType get no table
            // column.
            Type[] rtypes = { typeof(string),
						      typeof(string),
						      typeof(string),
						      typeof(string),
						      typeof(string),
						      typeof(int), 
						      typeof(int), 
						      typeof(int), 
						      typeof(int), 
						      typeof(string)
					        };
            DataTable table = new DataTable();

            using (DbCommand command = conn.CreateCommand())
            {
                // ColumnSize and Precision both read length. ParmMode and UserType are fetched
                // only to derive ParameterType and DataTypeName.
                command.CommandText = String.Format("SELECT '' AS Catalog, creator AS Schema, procname AS 'Procedure', parmname AS 'Name', parmdomain AS DataTypeName, parm_id AS Ordinal, length AS ColumnSize, length AS 'Precision', scale AS 'Scale', parmtype AS ParameterType, parmmode AS ParmMode, user_type AS UserType FROM sys.sysprocparms WHERE {0} ORDER BY creator, procname, parm_id", where);
                using (DbDataReader reader = command.ExecuteReader())
                {
                    string catalog = GetCatalog(restrictions);
                    for (int i = 0; i < rtypes.Length; i++)
                        table.Columns.Add(reader.GetName(i), rtypes[i]);

                    table.Columns.Add("ProviderDataType", typeof(int));
                    table.Columns.Add("ProviderDbType", typeof(int));
                    table.Columns.Add("FrameworkDataType", typeof(string));

                    while (reader.Read())
                    {
                        DataRow row = table.NewRow();

                        // Catalog through Ordinal are copied as read; every later column is set
                        // from derived values.
                        for (int i = 0; i < 6; i++)
                            row[i] = reader[i];

                        string name = reader["DataTypeName"] as string;
                        if (reader.IsDBNull(reader.GetOrdinal("UserType")))
                            row["DataTypeName"] = name;
                        else
                            row["DataTypeName"] = reader["UserType"] as string;
                        // Unlike table columns, the chosen type name goes through
                        // SADataTypeMapper.EnsureDataTypeName before it is stored. The type
                        // mappings below still use the base domain name.
                        row["DataTypeName"] = SADataTypeMapper.EnsureDataTypeName(row["DataTypeName"] as string);
                        row["ProviderDataType"] = (int)SADataTypeMapper.GetProviderTypeFromNativeType(name);
                        row["ProviderDbType"] = (int)SADataTypeMapper.GetDbTypeFromNativeType(name);
                        row["FrameworkDataType"] = SADataTypeMapper.GetFrameworkTypeFromNativeType(name).FullName;

                        row[SchemaTableColumn.ColumnSize] = GetColumnSize(name, reader["ColumnSize"]);
                        row["Precision"] = GetPrecision(name, reader["Precision"]);
                        row["Scale"] = GetScale(name, reader["Scale"]);

                        // The label comes from the number: 1 gives RESULT_COL, 4 gives RETVAL, and
                        // anything else is labelled from parmmode as INOUT, IN or OUT, ignoring
                        // case. A mode outside those three leaves ParameterType as DBNull in the
                        // row.
                        int paraType = Convert.ToInt32(reader["ParameterType"]);
                        if (paraType == 1)
                            row["ParameterType"] = "RESULT_COL";
                        else if (paraType == 4)
                            row["ParameterType"] = "RETVAL";
                        else
                        {
                            string parmMode = reader["ParmMode"] as string;
                            if (parmMode.Equals("INOUT", StringComparison.InvariantCultureIgnoreCase))
                                row["ParameterType"] = "IN/OUT";
                            else if (parmMode.Equals("IN", StringComparison.InvariantCultureIgnoreCase))
                                row["ParameterType"] = "IN";
                            else if (parmMode.Equals("OUT", StringComparison.InvariantCultureIgnoreCase))
                                row["ParameterType"] = "OUT";
                        }

                        row["Catalog"] = catalog;

                        table.Rows.Add(row);
                    }
                }
            }

            return new AdoDotNetDataTableReader(table);
        }

        /*
         * Unique Key Enumeration
         */

        private DataReader EnumerateTableUniqueKey(DbConnection conn, object[] items, object[] restrictions, string sort, object[] parameters)
        {
            // Produces at most one row, marked as primary, for the table named by restrictions 1
            // (schema) and 2 (table). The row is added only when GetKeyColumns finds at least one
            // key column.
            DataTable dt = new DataTable();
            dt.Columns.Add("Catalog", typeof(string));
            dt.Columns.Add("Schema", typeof(string));
            dt.Columns.Add("Table", typeof(string));
            dt.Columns.Add("Name", typeof(string));            
            dt.Columns.Add("IsPrimary", typeof(bool));
                       
            string[] columns = GetKeyColumns(conn, restrictions);
            if (columns != null)
            {
                DataRow row = dt.NewRow();
                row["Catalog"] = GetCatalog(restrictions);
                // restrictions[1] and restrictions[2] are indexed directly, so this type needs a
                // restriction array with at least three entries.
                row["Schema"] = restrictions[1];
                row["Table"] = restrictions[2];
                // The key name is built, not read from the database: schema dbo and table orders
                // give dbo_orders_Primary_Key.
                row["Name"] = GetPrimaryKeyName(restrictions[1] as string, restrictions[2] as string);
                row["IsPrimary"] = true;
                dt.Rows.Add(row);
            }

            return new AdoDotNetDataTableReader(dt);
        }

        /// <summary>
        /// This method enumerates the primary key columns / unique key columns contains in the database
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="items"></param>
        /// <param name="restrictions"></param>
        /// <param name="sort"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private DataReader EnumerateTableUniqueKeyColumn(DbConnection conn, object[] items, object[] restrictions, string sort, object[] parameters)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Catalog", typeof(string));
            dt.Columns.Add("Schema", typeof(string));
            dt.Columns.Add("Table", typeof(string));
            dt.Columns.Add("TableUniqueKey", typeof(string));
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Ordinal", typeof(int));
            
            // Lists each column that GetKeyColumns reports, in schema-table order. Each row uses
            // the same built key name as EnumerateTableUniqueKey, so the two results match on
            // TableUniqueKey.
            string[] columns = GetKeyColumns(conn, restrictions);
            if (columns != null)
            {
                string catalog = GetCatalog(restrictions);                
                foreach (string column in columns)
                {
                    DataRow row = dt.NewRow();
                    row["Catalog"] = catalog;
                    row["Schema"] = restrictions[1];
                    row["Table"] = restrictions[2];
                    row["TableUniqueKey"] = GetPrimaryKeyName(restrictions[1] as string, restrictions[2] as string);
                    row["Name"] = column;
                    // Ordinal counts the rows already added plus one, giving 1, 2, 3 in the order
                    // the columns were found.
                    row["Ordinal"] = dt.Rows.Count + 1;
                    dt.Rows.Add(row);
                }

            }
            
            return new AdoDotNetDataTableReader(dt);
        }


        /*
         * Foreign Key Enumeration
         */

        /// <summary>
        /// This method enumerates the table foreign keys contains in the database
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="items"></param>
        /// <param name="restrictions"></param>
        /// <param name="sort"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private DataReader EnumerateTableForeignKey(DbConnection conn, object[] items, object[] restrictions, string sort, object[] parameters)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Catalog", typeof(string));
            dt.Columns.Add("Schema", typeof(string));
            dt.Columns.Add("Table", typeof(string));
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("ReferencedTableSchema", typeof(string));
            dt.Columns.Add("ReferencedTable", typeof(string));

            // Each sys.sysforeignkeys row becomes one key, already ordered by foreign and primary
            // owner and table.
            using (DbDataReader reader = GetTableForeignKey(conn, items, restrictions, sort, parameters))
            {
                string catalog = GetCatalog(restrictions);
                while (reader.Read())
                {
                    DataRow row = dt.NewRow();
                    row["Catalog"] = catalog;
                    row["Schema"] = reader["Schema"];
                    row["Table"] = reader["Table"];
                    row["ReferencedTableSchema"] = reader["ReferencedTableSchema"];
                    row["ReferencedTable"] = reader["ReferencedTable"];
                    // The name is built from the four schema and table values, using the same
                    // formula as the column enumeration so their rows can be matched.
                    row["Name"] = GetForeignKeyName(row["Schema"] as string, row["Table"] as string, row["ReferencedTableSchema"] as string, row["ReferencedTable"] as string);

                    dt.Rows.Add(row);
                }
            }

            return new AdoDotNetDataTableReader(dt);
        }

        /// <summary>
        /// Expands each foreign key row into one row per column pair. The same name formula as
        /// EnumerateTableForeignKey links each row to its key through TableForeignKey.
        /// </summary>
        private DataReader EnumerateTableForeignKeyColumn(DbConnection conn, object[] items, object[] restrictions, string sort, object[] parameters)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Catalog", typeof(string));
            dt.Columns.Add("Schema", typeof(string));
            dt.Columns.Add("Table", typeof(string));
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("TableForeignKey", typeof(string));
            dt.Columns.Add("ReferencedColumn", typeof(string));
            dt.Columns.Add("Ordinal", typeof(int));

            using (DbDataReader reader = GetTableForeignKey(conn, items, restrictions, sort, parameters))
            {
                string catalog = GetCatalog(restrictions);
                while (reader.Read())
                {
                    string foreignKeyName = GetForeignKeyName(reader["Schema"] as string, reader["Table"] as string, reader["ReferencedTableSchema"] as string, reader["ReferencedTable"] as string);
                    // The columns text is split on commas, and each piece is split on " IS "; the
                    // left side is the local column and the right side the referenced one.
                    // Example: "a IS x, b IS y" gives (a, x, 1) and (b, y, 2) after trimming.
                    string[] columns = (reader["columns"] as string).Split(new string[] { "," }, StringSplitOptions.None);
                    for (int ordinal = 0; ordinal < columns.GetLength(0); ordinal++)
                    {
                        DataRow row = dt.NewRow();
                        row["Catalog"] = catalog;
                        row["Schema"] = reader["Schema"];
                        row["Table"] = reader["Table"];
                        row["TableForeignKey"] = foreignKeyName;
                        string[] columnNames = columns[ordinal].Split(new string[] {" IS " }, StringSplitOptions.None);
                        row["Name"] = columnNames[0].Trim();
                        row["ReferencedColumn"] = columnNames[1].Trim();
                        row["Ordinal"] = ordinal + 1;

                        dt.Rows.Add(row);
                    }
                }
            }

            return new AdoDotNetDataTableReader(dt);
        }

        /// <summary>
        /// This method retrieves the expected table foreign keys contains in the database
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="items"></param>
        /// <param name="restrictions"></param>
        /// <param name="sort"></param>
        /// <param name="parameters"></param>
        /// <returns>A DbDataReader contains the table foreign keys information.</returns>
        private DbDataReader GetTableForeignKey(DbConnection conn, object[] items, object[] restrictions, string sort, object[] parameters)
        {
            // Restriction slots 1 and 2 filter on foreign_creator and foreign_tname, which
            // identify the table holding the key. The reader is returned open, and both callers
            // read it inside a using block, which closes it.
            string filter = "( 1 = 1 )";
            string where = GenerateWhereClause(filter, restrictions, "foreign_creator", "foreign_tname");

            DbCommand command = conn.CreateCommand();
            command.CommandText = String.Format("SELECT foreign_creator AS 'Schema', foreign_tname AS 'Table', primary_creator AS ReferencedTableSchema, primary_tname AS ReferencedTable, columns FROM sys.sysforeignkeys WHERE {0} ORDER BY foreign_creator, foreign_tname, primary_creator, primary_tname", where);

            return command.ExecuteReader();
        }

        private string GetPrimaryKeyName(string schema, string table)
        {
            return string.Format("{0}_{1}_Primary_Key", schema, table);
        }

        /// <summary>
        /// Example: dbo, orders, dbo, customers give FK_dbo_orders_dbo_customers.
        /// </summary>
        private string GetForeignKeyName(string schema, string table, string referencedTableSchema, string referencedTable)
        {
            return string.Format("FK_{0}_{1}_{2}_{3}", schema, table, referencedTableSchema, referencedTable);
        }

        /// <summary>
        /// Finds key columns by running SELECT * on the restricted table with
        /// CommandBehavior.SchemaOnly, which returns column metadata without rows. It then collects
        /// ColumnName from every schema row whose IsKey is boolean true. Schema and table are each
        /// escaped for double quotes and wrapped in them. Returns null rather than an empty array
        /// when no column qualifies, and callers test for null.
        /// </summary>
        private string[] GetKeyColumns(DbConnection conn, object[] restrictions)
        {
            if (conn.State != ConnectionState.Open)
                conn.Open();

            DbCommand command = conn.CreateCommand();
            command.CommandText = String.Format("SELECT * FROM \"{0}\".\"{1}\"", Utility.EscapeQuotationMarks('"', Convert.ToString(restrictions[1])), Utility.EscapeQuotationMarks('"', Convert.ToString(restrictions[2])));
            DbDataReader reader = command.ExecuteReader(CommandBehavior.SchemaOnly);
            // The schema table is fetched while the reader is still open; the reader is then
            // closed because only metadata is needed.
            DataTable schemaTable = reader.GetSchemaTable();
            reader.Close();

            ArrayList columns = new ArrayList();
            foreach (DataRow row in schemaTable.Rows)
            {
                object val = row[SchemaTableColumn.IsKey];
                // A DBNull IsKey fails the bool test and counts as not a key.
                if (row[SchemaTableColumn.IsKey] is bool && (bool)val)
                    columns.Add(row[SchemaTableColumn.ColumnName]);
            }
            if (columns.Count > 0)
            {
                string[] result = new string[columns.Count];
                columns.CopyTo(result);
                return result;
            }
            return null;
        }

		/// <summary>
		/// This method generates a where clause to retrieve data from the database
		/// </summary>
		/// <param name="where"></param>
		/// <param name="restrictions"></param>
		/// <param name="columnNames"></param>
		/// <returns></returns>
		private string GenerateWhereClause(string where, object[] restrictions, params string[] columnNames)
		{
			// Appends one equality test for each non-null restriction, pairing restriction i with
			// columnNames[i - 1], because slot 0 is the catalog and has no column. Restrictions
			// beyond the given column names are ignored. Example: restrictions {cat, null, T1}
			// with columns user_name and table_name add only AND ( table_name = '...' ), holding
			// T1 after unquoting and escaping.
			string clause = where;
            for (int i = 1; i < restrictions.Length; i++)
            {
                if (restrictions[i] != null && i - 1 < columnNames.Length)
                {
                    // The builder is used only for UnquoteIdentifier. Double quotes as prefix and
                    // suffix mean a value wrapped in double quotes is compared without them, and
                    // single quotes are then escaped for the string literal.
                    SACommandBuilder b = new SACommandBuilder();
                    b.QuotePrefix = "\"";
                    b.QuoteSuffix = "\"";
                    clause = string.Format("{0} AND ( {1} = '{2}' )", clause, columnNames[i - 1], Utility.EscapeQuotationMarks('\'', b.UnquoteIdentifier(restrictions[i].ToString())));
                }
            }
			return clause;
		}

        /// <summary>
        /// This method returns the expected column size of the specified data type
        /// </summary>
        /// <param name="domainName">Native data type</param>
        /// <param name="columnSize"></param>
        /// <returns></returns>
        private object GetColumnSize(string domainName, object columnSize)
        {
            // Null and DBNull are returned unchanged; any other value is turned into text and
            // passed to Utility.ReviseDataTypeSize with the domain name.
            if (columnSize != null && !DBNull.Value.Equals(columnSize))
                return Utility.ReviseDataTypeSize(domainName, columnSize.ToString());
            return columnSize;
        }

        /// <summary>
        /// This method returns the precision to be expected for the specified data domain
        /// </summary>
        /// <param name="domainName"></param>
        /// <param name="precision"></param>
        /// <returns></returns>
        private object GetPrecision(string domainName, object precision)
        {
            // The width or length reported as precision is kept only for types that
            // Utility.IsDecimal accepts; every other type gets DBNull.
            if (Utility.IsDecimal(domainName))
                return precision;
            return DBNull.Value;
        }

        /// <summary>
        /// This method returns the scale to be expected for the specified data domain
        /// </summary>
        /// <param name="domainName"></param>
        /// <param name="scale"></param>
        /// <returns></returns>
        private object GetScale(string domainName, object scale)
        {
            if (Utility.IsDecimal(domainName))
                return scale;
            return DBNull.Value;
        }

        /// <summary>
        /// This method converts the SA database expected type to Framework type
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private object ConvertYNToBool(object val)
        {
            // Maps the catalog's Y/N text to a bool; only "Y" in either case counts as true.
            if (val is string)
            {
                if (((string)val).Equals("Y", StringComparison.InvariantCultureIgnoreCase))
                    return true;
                else
                    return false;
            }
            return DBNull.Value;
        }

        
	}
}
