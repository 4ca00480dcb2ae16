// Calls the older table API as a user would: a database file and its schema files in the current folder.
// Usage: UltraLiteTablesExample.exe   (opens the synchronization dialog, so it needs a display)
using System;
using System.IO;
using iAnywhere.UltraLite;

static class Program
{
	const string Db = "tables.udb";

	/// <summary>
	/// Reports schema upgrade progress as the state and the counter out of FinalProgressCount, and
	/// always returns false.
	/// </summary>
	class Progress : SchemaUpgradeListener
	{
		public bool SchemaUpgrading(SchemaUpgradeData data)
		{
			Console.WriteLine("upgrade: {0} {1} of {2}", data.State, data.ProgressCounter, data.FinalProgressCount);
			return false;
		}
	}

	static void Main()
	{
		// File.Delete does nothing when the file is missing, so the example can also run on a
		// folder with no earlier database.
		File.Delete(Db);
		File.WriteAllText("customer.usm", "CREATE TABLE customer (id INTEGER PRIMARY KEY, name VARCHAR(40) NOT NULL);");
		// The second schema adds the since column and an index on name, and it is applied later to
		// the database that the first schema created.
		File.WriteAllText("customer2.usm", "CREATE TABLE customer (id INTEGER PRIMARY KEY, name VARCHAR(40) NOT NULL, since TIMESTAMP);"
			+ "CREATE INDEX customer_name ON customer (name);");

		var manager = new DatabaseManager();
		var create = new CreateParms { DatabaseOnDesktop = Db };
		create.Schema.SchemaOnDesktop = "customer.usm";
		manager.CreateDatabase(create);
		Connection conn = manager.OpenConnection(new ConnectionParms { DatabaseOnDesktop = Db });

		// The upgrade has to run before GetColumnID asks for since, because the first schema has
		// no since column.
		conn.Schema.ApplyFile(new SchemaParms(null, "customer2.usm", null), new Progress());
		Console.WriteLine("tables: {0}, first: {1}", conn.Schema.TableCount, conn.Schema.GetTableName(1));

		Table customer = conn.OpenTable("customer");
		// Column IDs are looked up once here and then used for every Set and Get on the table.
		short id = customer.Schema.GetColumnID("id"), name = customer.Schema.GetColumnID("name"), since = customer.Schema.GetColumnID("since");
		foreach (var (key, who) in new[] { (1, "Ada"), (2, "Grace"), (3, "Linus") })
		{
			// Each row follows the sequence InsertBegin, the Set calls, then Insert; key 1 to 3
			// also gives the timestamp's day 1 to 3.
			customer.InsertBegin();
			customer.SetInt(id, key);
			customer.SetString(name, who);
			customer.SetTimestamp(since, new DateTime(2026, 1, key, 9, 30, 0));
			customer.Insert();
		}

		// FindBegin puts the table in search mode, so the SetInt that follows sets the search
		// value, not a column value; FindFirst then moves to the row with id 2.
		customer.FindBegin();
		customer.SetInt(id, 2);
		if (customer.FindFirst())
		{
			Console.WriteLine("found: {0} since {1:yyyy-MM-dd HH:mm}", customer.GetString(name), customer.GetTimestamp(since));
			customer.UpdateBegin();
			customer.SetString(name, "Grace Hopper");
			customer.Update();
		}
		customer.FindBegin();
		customer.SetInt(id, 3);
		if (customer.FindFirst())
			customer.Delete();
		// After the update above, the lookup of id 2 prints the new name.
		customer.LookupBegin();
		customer.SetInt(id, 2);
		if (customer.LookupForward())
			Console.WriteLine("lookup: {0} {1}", customer.GetInt(id), customer.GetString(name));
		customer.Close();

		// Result set columns are counted from 1 in the order of the SELECT list, so 1 is id and 2
		// is name.
		PreparedStatement query = conn.PrepareStatement("SELECT id, name FROM customer ORDER BY id");
		ResultSet rows = query.ExecuteQuery();
		while (rows.Next())
			Console.WriteLine("result set: {0} {1}", rows.GetInt(1), rows.GetString(2));
		rows.Close();

		// An unknown column name throws SQLException, and its message is printed.
		try { customer.Schema.GetColumnID("address"); }
		catch (SQLException e) { Console.WriteLine("bad column: {0}", e.Message); }

		conn.SyncParms.UserName = "example";
		// SQLCode and SyncResult are read only after ShowDialog returns.
		using (var dialog = new SyncProgressDialog(manager, conn))
			Console.WriteLine("sync dialog: {0}, {1}, upload ok {2}", dialog.ShowDialog(), dialog.SQLCode, conn.SyncResult.UploadOK);
		conn.Close();
	}
}
