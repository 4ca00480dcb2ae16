/*
 * Reads the schema of an SQL Anywhere database for the explorer (tables, views and procedures with
 * their owners, columns and parameters, the owners themselves) and the rows of one object. Every
 * catalog query goes through Query, which opens the single wrapped connection on demand, binds its
 * values to '?' markers in order and reads the whole result into memory. RetrieveData runs its own
 * command instead, so that it keeps column names and types in a DataSet and can stop after
 * maxRows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using DataAccess = iAnywhere.Data.SQLAnywhere;

namespace iAnywhere.VSPackage.SQLAnywhere
{
	/// <summary>
	/// The explorer's connection to an SQL Anywhere database, through the data-access classes; its
	/// objects are read from the system catalog (owners from SYSUSERLIST).
	/// </summary>
	internal class SAConnection : Connection
	{
		/// <summary>
		/// Names that GetDefaultUsers leaves out; the match is exact and case-sensitive, which is
		/// why both "SYS" and "sys" are listed.
		/// </summary>
		private static readonly string[] s_systemUsers = { "SYS", "dbo", "rs_systabgroup", "SA_DEBUG", "ml_server", "sys" };

		private readonly DataAccess.SAConnection _conn;

		public SAConnection(string connStr) : base(connStr)
		{
			_conn = new DataAccess.SAConnection(connStr);
		}

		public override void Open()
		{
			// Guarded so that Query, GetServerName and RetrieveData can each call Open on a
			// connection that is already open.
			if (!IsOpen()) _conn.Open();
		}

		public override void Close()
		{
			_conn.Close();
		}

		public override bool IsOpen()
		{
			return _conn.State == ConnectionState.Open;
		}

		public override bool SupportDataObject(DataObjectType type)
		{
			return type == DataObjectType.Table || type == DataObjectType.View || type == DataObjectType.Procedure;
		}

		/// <summary>
		/// Values bind to the '?' markers by position, so callers must pass them in the order the
		/// markers appear in the SQL.
		/// </summary>
		private List<object[]> Query(string sql, params object[] values)
		{
			Open();
			var command = new DataAccess.SACommand(sql, _conn);
			foreach (object value in values)
				command.Parameters.Add(new DataAccess.SAParameter { Value = value });
			var rows = new List<object[]>();
			using (IDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					var row = new object[reader.FieldCount];
					reader.GetValues(row);
					rows.Add(row);
				}
			}
			return rows;
		}

		public override object[] EnumerateObjects(DataObjectType type, string[] owners, SortDataObject sort)
		{
			var sql = new StringBuilder();
			// "WHERE 1 = 1" gives the procedure query a WHERE clause, so the owner filter below
			// can always start with AND.
			if (type == DataObjectType.Procedure)
				sql.Append("SELECT p.proc_name, u.name FROM sys.sysprocedure p JOIN sys.sysuserlist u ON u.user_id = p.user_id WHERE 1 = 1");
			else
				sql.Append("SELECT t.table_name, u.name FROM sys.systable t JOIN sys.sysuserlist u ON u.user_id = t.creator WHERE t.table_type = ?");
			var values = new List<object>();
			// The table_type value goes first because its marker comes before any owner marker.
			if (type != DataObjectType.Procedure)
				values.Add(type == DataObjectType.View ? "VIEW" : "BASE");
			if (owners != null)
			{
				// The leading '' keeps the IN list valid when owners is empty: none gives IN (''),
				// and {"DBA","joe"} gives IN ('', ?, ?); a null owners array adds no filter at
				// all.
				sql.Append(" AND u.name IN (''");
				foreach (string owner in owners)
				{
					sql.Append(", ?");
					values.Add(owner);
				}
				sql.Append(")");
			}
			// OwnerName sorts by owner (column 2) and then by name.
			sql.Append(sort == SortDataObject.OwnerName ? " ORDER BY 2, 1" : " ORDER BY 1, 2");
			var objects = new List<object>();
			foreach (object[] row in Query(sql.ToString(), values.ToArray()))
			{
				string name = (string)row[0], owner = (string)row[1];
				objects.Add(type == DataObjectType.Table ? (object)new SATable(name, owner, this)
					: type == DataObjectType.View ? new SAView(name, owner, this) : (object)new SAProcedure(name, owner, this));
			}
			return objects.ToArray();
		}

		public object[] EnumerateColumns(string name, string owner)
		{
			var columns = new List<object>();
			foreach (object[] row in Query("SELECT c.column_name, d.domain_name, c.nulls FROM sys.syscolumn c JOIN sys.systable t ON t.table_id = c.table_id"
					+ " JOIN sys.sysuserlist u ON u.user_id = t.creator JOIN sys.sysdomain d ON d.domain_id = c.domain_id"
					+ " WHERE t.table_name = ? AND u.name = ? ORDER BY c.column_id", name, owner))
				columns.Add(new Column((string)row[0], owner, this, (string)row[1], "Y".Equals(row[2])));
			return columns.ToArray();
		}

		public object[] EnumerateParameters(string name, string owner)
		{
			var parameters = new List<object>();
			foreach (object[] row in Query("SELECT pp.parm_name, d.domain_name, pp.parm_type FROM sys.sysprocparm pp JOIN sys.sysprocedure p ON p.proc_id = pp.proc_id"
					+ " JOIN sys.sysuserlist u ON u.user_id = p.user_id JOIN sys.sysdomain d ON d.domain_id = pp.domain_id"
					+ " WHERE p.proc_name = ? AND u.name = ? ORDER BY pp.parm_id", name, owner))
				parameters.Add(new Parameter((string)row[0], owner, this, (string)row[1],
					Convert.ToInt32(row[2]) == 0 ? ParameterType.NormalParameter : ParameterType.ResultsetVariable));
			return parameters.ToArray();
		}

		/// <summary>
		/// Every owner but the system's.
		/// </summary>
		public override object[] GetDefaultUsers()
		{
			var users = new List<object>();
			foreach (object[] row in Query("SELECT name FROM sys.sysuserlist ORDER BY name"))
				if (Array.IndexOf(s_systemUsers, row[0]) < 0)
					users.Add(new User((string)row[0]));
			return users.ToArray();
		}

		public override string GetServerName()
		{
			Open();
			return _conn.DataSource;
		}

		public override string GetCurrentUser()
		{
			return (string)Query("SELECT CURRENT USER")[0][0];
		}

		public override DataSet RetrieveData(string name, string owner, DataObjectType type, bool limitRows, int maxRows)
		{
			Open();
			var command = new DataAccess.SACommand(type == DataObjectType.Procedure ? "\"" + owner + "\".\"" + name + "\""
				: "SELECT * FROM \"" + Utility.EscapeQuotationMarks('"', owner) + "\".\"" + Utility.EscapeQuotationMarks('"', name) + "\"", _conn);
			if (type == DataObjectType.Procedure)
				command.CommandType = CommandType.StoredProcedure;
			var set = new DataSet();
			var table = set.Tables.Add(name);
			using (IDataReader reader = command.ExecuteReader())
			{
				for (int i = 0; i < reader.FieldCount; i++)
					table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
				// The limit is checked before Read, so no row beyond maxRows is fetched: with
				// maxRows 100, reading stops after the 100th row, and with maxRows 0 the table
				// gets only its columns.
				while ((!limitRows || table.Rows.Count < maxRows) && reader.Read())
				{
					var row = new object[reader.FieldCount];
					reader.GetValues(row);
					table.Rows.Add(row);
				}
			}
			return set;
		}
	}
}
