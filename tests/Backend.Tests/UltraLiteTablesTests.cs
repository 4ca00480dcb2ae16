/*
 * Drives the native-style API of DatabaseManager, Connection, Table, PreparedStatement and
 * ResultSet, each test on a database created from a schema file. NewDatabase writes the schema SQL
 * to a file beside the database, creates the database from it and opens a connection. Insert fills
 * a row through the sequence InsertBegin, set the values, Insert, and columns are numbered from 1.
 * Recorder serves as both schema-upgrade and sync-progress listener, logging each state and
 * stopping at a chosen one, while ServerSync records server-sync messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using iAnywhere.UltraLite;
using Xunit;

namespace Backend.Tests
{
	// 016's jobs on the native runtimes' stand-in, each on a new database.
	public class UltraLiteTablesTests
	{
		/// <summary>
		/// Column 1 is id, the key, and column 2 is name, which may not be null.
		/// </summary>
		const string Customer = "CREATE TABLE customer (id INTEGER PRIMARY KEY, name VARCHAR(40) NOT NULL);";

		static Connection NewDatabase(DatabaseManager manager, string schema)
		{
			string folder = TestEnvironment.NewFolder(), db = Path.Combine(folder, "t.udb");
			var create = new CreateParms { DatabaseOnDesktop = db };
			create.Schema.SchemaOnDesktop = Path.Combine(folder, "t.usm");
			// The database is created from this schema file, so the file has to be written before
			// CreateDatabase runs.
			File.WriteAllText(create.Schema.SchemaOnDesktop, schema);
			manager.CreateDatabase(create);
			return manager.OpenConnection(new ConnectionParms { DatabaseOnDesktop = db });
		}

		static void Insert(Table table, int id, string name)
		{
			table.InsertBegin();
			table.SetInt(1, id);
			table.SetString(2, name);
			table.Insert();
		}

		class Recorder : SchemaUpgradeListener, SyncProgressListener
		{
			public List<string> States = new List<string>();
			/// <summary>
			/// STATE_LAST is never reported, so by default the recorder stops nothing.
			/// </summary>
			public SyncProgressState CancelAt = SyncProgressState.STATE_LAST;
			public SchemaUpgradeState StopAt = SchemaUpgradeState.STATE_LAST;
			public bool SchemaUpgrading(SchemaUpgradeData data) { States.Add(data.State.ToString()); return data.State == StopAt; }
			/// <summary>
			/// Sync states are logged together with the table index, so a test can tell which table
			/// was in progress.
			/// </summary>
			public bool SyncProgressed(SyncProgressData data) { States.Add(data.State + " " + data.TableIndex); return data.State == CancelAt; }
		}

		[Fact]
		public void SchemaUpgradeKeepsRowsOfColumnsThatRemain()
		{
			Connection conn = NewDatabase(new DatabaseManager(), Customer);
			Table table = conn.OpenTable("customer");
			Insert(table, 1, "Ada");
			table.Close();
			string file = Path.Combine(TestEnvironment.NewFolder(), "v2.usm");
			File.WriteAllText(file, "CREATE TABLE customer (id INTEGER PRIMARY KEY, name VARCHAR(40) NOT NULL, city VARCHAR(20));"
				+ "CREATE TABLE region (code CHAR(2) PRIMARY KEY);");
			var recorder = new Recorder();
			// Applying the schema file upgrades the open database in place: customer gains a
			// nullable column and region is added.
			conn.Schema.ApplyFile(new SchemaParms(null, file, null), recorder);

			// Two UPGRADING states are logged, matching the two tables in the new schema.
			Assert.Equal(new[] { "STATE_STARTING", "STATE_UPGRADING", "STATE_UPGRADING", "STATE_DONE" }, recorder.States);
			Assert.Equal(2, conn.Schema.TableCount);
			table = conn.OpenTable("customer");
			Assert.Equal(3, table.Schema.ColumnCount);
			Assert.True(table.Next());
			Assert.Equal("Ada", table.GetString(2));
			// The existing row keeps its values, and the new third column reads null.
			Assert.True(table.IsNull(3));

			// The listener stops an upgrade while it runs.
			File.WriteAllText(file, "CREATE TABLE customer (id INTEGER PRIMARY KEY, name VARCHAR(40) NOT NULL);");
			recorder = new Recorder { StopAt = SchemaUpgradeState.STATE_UPGRADING };
			// Returning true at UPGRADING aborts the apply, which throws SQLE_INTERRUPTED and logs
			// STATE_ABORT last.
			var e = Assert.Throws<SQLException>(() => conn.Schema.ApplyFile(new SchemaParms(null, file, null), recorder));
			Assert.Equal(SQLCode.SQLE_INTERRUPTED, e.ErrorCode);
			Assert.Equal("STATE_ABORT", recorder.States[recorder.States.Count - 1]);

			File.WriteAllText(file, "CREATE TABLE broken (");
			// A schema file that does not parse fails with a syntax error.
			e = Assert.Throws<SQLException>(() => conn.Schema.ApplyFile(new SchemaParms(null, file, null)));
			Assert.Equal(SQLCode.SQLE_SYNTAX_ERROR, e.ErrorCode);
			conn.Close();
		}

		[Fact]
		public void TableInsertsFindsUpdatesDeletesAndLooksUp()
		{
			Connection conn = NewDatabase(new DatabaseManager(), Customer);
			Table table = conn.OpenTable("customer");
			Insert(table, 3, "Linus");
			Insert(table, 1, "Ada");
			Insert(table, 2, "Grace");

			// FindBegin, then setting the key, then FindFirst searches for an exact match on the
			// primary key. The cursor stays on the found row, so the Update and Delete that follow
			// act on it.
			table.FindBegin();
			table.SetInt(1, 2);
			Assert.True(table.FindFirst());
			table.UpdateBegin();
			table.SetString(2, "Grace Hopper");
			table.Update();
			table.FindBegin();
			table.SetInt(1, 1);
			Assert.True(table.FindFirst());
			table.Delete();
			table.FindBegin();
			table.SetInt(1, 9);
			Assert.False(table.FindFirst());

			// A lookup stops at the first row at or after the value, in the primary key's order.
			table.LookupBegin();
			// A lookup from 0 lands on the lowest remaining key. Id 1 was deleted, so it lands on
			// id 2 with its updated name.
			table.SetInt(1, 0);
			Assert.True(table.LookupForward());
			Assert.Equal("2 Grace Hopper", table.GetInt(1) + " " + table.GetString(2));
			Assert.True(table.Next());
			Assert.Equal(3, table.GetInt(1));
			Assert.False(table.Next());

			// Name is left unset, so the insert fails on the NOT NULL column.
			table.InsertBegin();
			table.SetInt(1, 4);
			var e = Assert.Throws<SQLException>(() => table.Insert());
			Assert.Equal(SQLCode.SQLE_COLUMN_CANNOT_BE_NULL, e.ErrorCode);
			table.Close();
			// After Close, every call on the table throws the closed-object code.
			e = Assert.Throws<SQLException>(() => table.FindBegin());
			Assert.Equal(SQLCode.SQLE_ULTRALITE_OBJ_CLOSED, e.ErrorCode);
			conn.Close();
		}

		[Fact]
		public void ResultSetReadsAQueryAndItsColumns()
		{
			Connection conn = NewDatabase(new DatabaseManager(), Customer);
			Table table = conn.OpenTable("customer");
			Insert(table, 2, "Grace");
			Insert(table, 1, "Ada");
			// The second column is computed as id * 10 and is named by its alias.
			PreparedStatement statement = conn.PrepareStatement("SELECT name, id * 10 AS tens FROM customer ORDER BY name");
			ResultSet rows = statement.ExecuteQuery();
			Assert.Equal("tens", rows.Schema.GetColumnName(2));
			// The VARCHAR column is reported as SQLType.CHAR.
			Assert.Equal(SQLType.CHAR, rows.Schema.GetColumnSQLType("name"));
			var read = new List<string>();
			while (rows.Next())
				read.Add(rows.GetString(1) + rows.GetLong(2));
			Assert.Equal(new[] { "Ada10", "Grace20" }, read);
			rows.Close();
			// ExecuteStatement returns the number of rows affected.
			Assert.Equal(2, conn.PrepareStatement("DELETE FROM customer").ExecuteStatement());
			conn.Close();
		}

		[Fact]
		public void ErrorsNameWhatFailed()
		{
			var manager = new DatabaseManager();
			Connection conn = NewDatabase(manager, Customer);
			Table table = conn.OpenTable("customer");
			// The message names the missing column.
			var e = Assert.Throws<SQLException>(() => table.Schema.GetColumnID("address"));
			Assert.Equal(SQLCode.SQLE_COLUMN_NOT_FOUND, e.ErrorCode);
			Assert.Contains("address", e.Message);
			// Column 7 does not exist in a two-column table, and this is reported with the same
			// code.
			e = Assert.Throws<SQLException>(() => table.SetString(7, "x"));
			Assert.Equal(SQLCode.SQLE_COLUMN_NOT_FOUND, e.ErrorCode);
			e = Assert.Throws<SQLException>(() => conn.OpenTable("nosuch"));
			Assert.Equal(SQLCode.SQLE_TABLE_NOT_FOUND, e.ErrorCode);
			e = Assert.Throws<SQLException>(() => conn.PrepareStatement("SELEKT 1"));
			Assert.Equal(SQLCode.SQLE_SYNTAX_ERROR, e.ErrorCode);
			e = Assert.Throws<SQLException>(() => manager.OpenConnection(new ConnectionParms { DatabaseOnDesktop = Path.Combine(TestEnvironment.NewFolder(), "none.udb") }));
			Assert.Equal(SQLCode.SQLE_ULTRALITE_DATABASE_NOT_FOUND, e.ErrorCode);
			conn.Close();
		}

		[Fact]
		public void AutoCommitOffLeavesChangesToCommitOrRollback()
		{
			Connection conn = NewDatabase(new DatabaseManager(), Customer);
			// With AutoCommit off, changes wait for Commit or Rollback. The first insert is rolled
			// back and the second committed, so only id 2 is found after reopening.
			conn.AutoCommit = false;
			Table table = conn.OpenTable("customer");
			Insert(table, 1, "Ada");
			conn.Rollback();
			Insert(table, 2, "Grace");
			conn.Commit();
			conn.Close();
			// ConnectionOpenParms still holds the parameters after Close, so they reopen the same
			// database.
			conn = new DatabaseManager().OpenConnection(conn.ConnectionOpenParms);
			ResultSet rows = conn.PrepareStatement("SELECT id FROM customer").ExecuteQuery();
			Assert.True(rows.Next());
			Assert.Equal(2, rows.GetInt(1));
			Assert.False(rows.Next());
			conn.Close();
		}

		[Fact]
		public void SyncProgressDialogPlaysASynchronization()
		{
			var manager = new DatabaseManager();
			Connection conn = NewDatabase(manager, Customer + "CREATE TABLE region (code CHAR(2) PRIMARY KEY);");
			Insert(conn.OpenTable("customer"), 1, "Ada");
			conn.SyncParms.UserName = "tests";
			// The dialog runs a sync itself, closes with OK and exposes the SQL code it finished
			// with.
			using (var dialog = new SyncProgressDialog(manager, conn))
			{
				Assert.Equal(System.Windows.Forms.DialogResult.OK, dialog.ShowDialog());
				Assert.Equal(SQLCode.SQLE_NOERROR, dialog.SQLCode);
			}
			Assert.True(conn.SyncResult.UploadOK);
			Assert.Equal(AuthStatusCode.VALID, conn.SyncResult.AuthStatus);

			// The listener hears the tables by their number in the database, and stops the sync.
			var recorder = new Recorder { CancelAt = SyncProgressState.STATE_SENDING_TABLE };
			// SYNC_ALL_DB brings every table into the sync, so the recorder cancels at the first
			// STATE_SENDING_TABLE, on table 1.
			conn.SyncParms.PublicationMask = PublicationSchema.SYNC_ALL_DB;
			var e = Assert.Throws<SQLException>(() => conn.Synchronize(recorder));
			Assert.Equal(SQLCode.SQLE_INTERRUPTED, e.ErrorCode);
			Assert.Contains("STATE_SENDING_TABLE 1", recorder.States);
			Assert.Equal("STATE_CANCELLED 1", recorder.States[recorder.States.Count - 1]);

			// Without a user name, Synchronize is refused as invalid sync info.
			conn.SyncParms.UserName = null;
			e = Assert.Throws<SQLException>(() => conn.Synchronize());
			Assert.Equal(SQLCode.SQLE_SYNC_INFO_INVALID, e.ErrorCode);
			conn.Close();
		}

		class ServerSync : ServerSyncListener
		{
			/// <summary>
			/// Released once per message, so the test can wait for a delivery that arrives on
			/// another thread.
			/// </summary>
			public System.Threading.SemaphoreSlim Heard = new System.Threading.SemaphoreSlim(0);
			public string Message;
			/// <summary>
			/// Then runs inside the callback before Heard is released, so a test can act from
			/// within the call.
			/// </summary>
			public Action Then = () => { };
			public void ServerSyncInvoked(string messageName) { Message = messageName; Then(); Heard.Release(); }
		}

		// The notifier's part of the engine stand-in: posts a message to an application's window.
		[System.Runtime.InteropServices.DllImport("ulnet9.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		static extern int ULNativeSSWPostMessage(string className, string messageName);

		[Fact]
		public void ServerSyncListenerHearsItsMessageUntilRemoved()
		{
			var manager = new DatabaseManager();
			var listener = new ServerSync();
			manager.SetServerSyncListener("sync.now", "TablesApp", listener);
			// The post returns 1 while a listener is registered for the class and message, and 0
			// once it has been removed.
			Assert.Equal(1, ULNativeSSWPostMessage("TablesApp", "sync.now"));
			Assert.True(listener.Heard.Wait(5000));
			Assert.Equal("sync.now", listener.Message);
			manager.SetServerSyncListener("sync.now", "TablesApp", null);
			Assert.Equal(0, ULNativeSSWPostMessage("TablesApp", "sync.now"));

			// A listener may remove itself when it is called.
			manager.SetServerSyncListener("sync.once", "TablesApp", listener);
			// The listener removes itself from inside its own callback, and the next post finds
			// nobody to deliver to.
			listener.Then = () => manager.SetServerSyncListener("sync.once", "TablesApp", null);
			Assert.Equal(1, ULNativeSSWPostMessage("TablesApp", "sync.once"));
			Assert.True(listener.Heard.Wait(5000));
			Assert.Equal(0, ULNativeSSWPostMessage("TablesApp", "sync.once"));
		}
	}
}
