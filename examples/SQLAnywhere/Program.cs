// Calls the data-access classes as a user would, against the database of the README.
// Usage: SQLAnywhereExample.exe ["UID=...;PWD=...;DBN=...;Host=..."]
using System;
using System.Data;
using iAnywhere.Data.AsaClient;
using iAnywhere.Data.SQLAnywhere;

static class Program
{
	static void Main(string[] args)
	{
		string connStr = args.Length > 0 ? args[0] : "UID=dba;PWD=sql;DBN=backend;Host=localhost";
		using (var conn = new SAConnection(connStr))
		{
			conn.Open();
			// Dropping the table first lets the example run again on the same database.
			new SACommand("DROP TABLE IF EXISTS example_rentals", conn).ExecuteNonQuery();
			new SACommand("CREATE TABLE example_rentals (id INTEGER PRIMARY KEY, tenant VARCHAR(40) NOT NULL, since TIMESTAMP DEFAULT current timestamp)", conn).ExecuteNonQuery();
			foreach (var (id, tenant) in new[] { (1, "Ada"), (2, "Grace") })
			{
				// A new command per row, with its ? markers bound in the order the parameters are
				// added.
				var insert = new SACommand("INSERT INTO example_rentals (id, tenant) VALUES (?, ?)", conn);
				insert.Parameters.Add(new SAParameter("id", SADbType.Integer) { Value = id });
				insert.Parameters.Add(new SAParameter("tenant", SADbType.VarChar) { Value = tenant });
				// ExecuteNonQuery returns the affected row count, which is 1 for each insert.
				Console.WriteLine("inserted {0} row", insert.ExecuteNonQuery());
			}
			using (var reader = new SACommand("SELECT id, tenant FROM example_rentals ORDER BY id", conn).ExecuteReader())
				while (reader.Read())
					Console.WriteLine("row: {0} {1}", reader.GetInt32(0), reader[1]);

			// A procedure of the server's (PostgreSQL's) dialect, called as the callers call one.
			new SACommand("CREATE OR REPLACE FUNCTION example_count(prefix varchar, OUT total integer) AS $$ SELECT count(*)::int FROM example_rentals WHERE tenant LIKE prefix || '%' $$ LANGUAGE sql", conn).ExecuteNonQuery();
			// With the StoredProcedure type the command text is the procedure name. The function's
			// OUT argument comes back through the Output parameter.
			var call = new SACommand("example_count", conn) { CommandType = CommandType.StoredProcedure };
			call.Parameters.Add(new SAParameter("@prefix", SADbType.VarChar) { Value = "G" });
			var total = call.Parameters.Add(new SAParameter("@total", SADbType.Integer) { Direction = ParameterDirection.Output });
			// total.Value is read only after execution, once the output has been filled in.
			call.ExecuteNonQuery();
			Console.WriteLine("procedure: {0} tenant(s) starting with G", total.Value);

			// The DELETE runs inside the transaction, so Rollback restores both rows and the
			// following count prints 2.
			using (var transaction = conn.BeginTransaction())
			{
				new SACommand("DELETE FROM example_rentals", conn) { Transaction = transaction }.ExecuteNonQuery();
				transaction.Rollback();
			}
			Console.WriteLine("after rollback: {0} rows", new SACommand("SELECT count(*) FROM example_rentals", conn).ExecuteScalar());
		}

		try
		{
			// The wrong password makes Open throw SAException, and its NativeError and Message are
			// printed.
			new SAConnection("UID=dba;PWD=wrong;DBN=backend").Open();
		}
		catch (SAException e)
		{
			Console.WriteLine("bad login: SAException {0}: {1}", e.NativeError, e.Message);
		}

		using (var conn = new AsaConnection(connStr))
		{
			// The restrictions are three values with the table name in the middle; the nulls leave
			// the other parts unrestricted.
			foreach (DataRow row in conn.GetSchema("Tables", new[] { null, "example_rentals", null }).Rows)
				Console.WriteLine("table: {0}.{1} ({2})", row["name"], row["table_name"], row["table_type"]);
			foreach (DataRow row in conn.GetSchema("Columns", new[] { null, "example_rentals", null }).Rows)
				Console.WriteLine("column: {0} {1} nulls={2}", row["column_name"], row["domain_name"], row["nulls"]);
		}
	}
}
