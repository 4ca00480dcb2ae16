// Calls the embedded database provider as a user would: a database file in the current folder.
// Usage: UltraLiteExample.exe
using System;
using System.Data;
using iAnywhere.Data.UltraLite;

static class Program
{
	const string Db = "DBF=example.udb;UID=DBA;PWD=sql";

	static void Main()
	{
		// Drops a database left in the folder; the ULException raised when there is none is
		// ignored.
		try { ULDatabaseManager.DropDatabase(Db); } catch (ULException) { }
		// page_size and date_order are options fixed when the file is created.
		ULDatabaseManager.CreateDatabase(Db, "page_size=4k;date_order=YMD");
		using (var conn = new ULConnection(Db))
		{
			conn.Open();
			Run(conn, "CREATE TABLE tenant (id INTEGER DEFAULT AUTOINCREMENT PRIMARY KEY, name VARCHAR(40) NOT NULL, rent DECIMAL(10,2), since TIMESTAMP DEFAULT CURRENT TIMESTAMP)");
			Run(conn, "CREATE INDEX tenant_name ON tenant (name)");

			// One command serves all rows. Clear empties its parameters each time, so exactly two
			// are bound per insert.
			var insert = new ULCommand("INSERT INTO tenant (name, rent) VALUES (?, ?)", conn);
			foreach (var (name, rent) in new[] { ("Ada", 700m), ("Grace", 650.5m), ("Linus", 800m) })
			{
				insert.Parameters.Clear();
				insert.Parameters.Add("name", name);
				insert.Parameters.Add("rent", rent);
				insert.ExecuteNonQuery();
				// LastIdentity is the AUTOINCREMENT id just assigned: 1, 2 and 3 in the new file.
				Console.WriteLine("inserted {0}, id {1}", name, conn.LastIdentity);
			}

			// The initializer adds one parameter, min = 600, so all three rents (700, 650.5, 800)
			// pass the filter.
			using (var reader = new ULCommand("SELECT id, name, rent FROM tenant WHERE rent > ? ORDER BY id", conn) { Parameters = { { "min", 600 } } }.ExecuteReader())
				while (reader.Read())
					Console.WriteLine("reader: {0} {1} {2}", reader.GetInt32(0), reader.GetString(1), reader.GetDecimal(2));

			// Unlike the reader, a result set can change its current row: UpdateBegin, the setter,
			// then Update.
			using (var rs = new ULCommand("SELECT name, rent FROM tenant", conn).ExecuteResultSet())
				while (rs.Read())
					if (rs.GetString(0) == "Grace")
					{
						rs.UpdateBegin();
						rs.SetDecimal(1, 675m);
						rs.Update();
						Console.WriteLine("result set: Grace's rent now {0}", rs.GetDecimal(1));
					}

			// TableDirect opens the table itself, ordered by the tenant_name index. FindBegin and
			// FindFirst then search it by name, column 1.
			using (var table = new ULCommand("tenant", conn) { CommandType = CommandType.TableDirect, IndexName = "tenant_name" }.ExecuteTable())
			{
				table.FindBegin();
				table.SetString(1, "Linus");
				// FindFirst returns whether a row matched, and GetInt32(0) reads that row's id.
				Console.WriteLine("table: found Linus {0}, id {1}", table.FindFirst(), table.GetInt32(0));
				// InsertBegin starts a new row. id is not set, so AUTOINCREMENT fills it.
				table.InsertBegin();
				table.SetString(1, "Margaret");
				table.SetDecimal(2, 720m);
				table.Insert();
				Console.WriteLine("table: inserted {0}", table.GetString(1));
			}

			var adapter = new ULDataAdapter("SELECT id, name, rent FROM tenant", conn);
			// The builder derives the adapter's insert, update and delete commands from the
			// SELECT, and Update uses them.
			var builder = new ULCommandBuilder(adapter);
			var set = new DataSet();
			adapter.Fill(set, "tenant");
			Console.WriteLine("adapter: filled {0} rows; insert command: {1}", set.Tables[0].Rows.Count, builder.GetInsertCommand().CommandText);
			set.Tables[0].Rows[0]["rent"] = 710m;
			set.Tables[0].Rows.Add(null, "Barbara", 690m);
			// One changed row and one added row, so Update reports 2.
			Console.WriteLine("adapter: updated {0} rows", adapter.Update(set, "tenant"));

			var source = new DataTable();
			source.Columns.Add("name", typeof(string));
			source.Columns.Add("rent", typeof(decimal));
			source.Rows.Add("Edsger", 600m);
			source.Rows.Add("Donald", 610m);
			// The copy runs in its own transaction, and the mappings carry only name and rent, so
			// id and since take their defaults.
			using (var bulk = new ULBulkCopy(conn, ULBulkCopyOptions.UseInternalTransaction, null) { DestinationTableName = "tenant" })
			{
				bulk.ColumnMappings.Add(new ULBulkCopyColumnMapping("name", "name"));
				bulk.ColumnMappings.Add(new ULBulkCopyColumnMapping("rent", "rent"));
				bulk.WriteToServer(source);
			}
			// Three inserts, one table insert, one adapter insert and two copied rows give 7
			// tenants.
			Console.WriteLine("bulk copy: {0} tenants", new ULCommand("SELECT count(*) FROM tenant", conn).ExecuteScalar());

			var transaction = conn.BeginTransaction();
			new ULCommand("DELETE FROM tenant", conn, transaction).ExecuteNonQuery();
			// Rollback restores every row the DELETE removed, so the count is 7 again.
			transaction.Rollback();
			Console.WriteLine("after rollback: {0} tenants", new ULCommand("SELECT count(*) FROM tenant", conn).ExecuteScalar());

			foreach (DataRow row in conn.GetSchema("Tables").Rows)
				Console.WriteLine("schema: table {0}", row["table_name"]);

			// The misspelled keyword makes the statement fail with ULException.
			try { Run(conn, "SELEKT * FROM tenant"); }
			catch (ULException e) { Console.WriteLine("bad SQL: {0} {1}", e.NativeError, e.Message); }
		}
		// Opening a file that does not exist throws ULException, which is caught and printed.
		try { new ULConnection("DBF=missing.udb").Open(); }
		catch (ULException e) { Console.WriteLine("missing database: {0} {1}", e.NativeError, e.Message); }
	}

	static void Run(ULConnection conn, string sql) => new ULCommand(sql, conn).ExecuteNonQuery();
}
