/*
 * Exercises the UltraLite ADO.NET classes through xUnit facts, each of which builds a new database
 * file in a fresh folder. Open runs setup statements in the order given and hands back the
 * connection. Insert then fills the tenant table through one reused parameterized command, so ids
 * come from autoincrement starting at 1. Each fact checks its results against values traced from
 * those inserts: row order, counts, identities and the native error code carried by ULException.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using iAnywhere.Data.UltraLite;
using Xunit;

namespace Backend.Tests
{
	// 002's jobs on the engine stand-in, each on a new database.
	public class UltraLiteEngineTests
	{
		/// <summary>
		/// Returns the connection string rather than the path, so callers can open, validate or
		/// drop the same file with it. Creating twice on one string fails, as the first fact shows.
		/// </summary>
		static string NewDatabase()
		{
			var cs = "DBF=" + Path.Combine(TestEnvironment.NewFolder(), "t.udb");
			ULDatabaseManager.CreateDatabase(cs, "page_size=4k");
			return cs;
		}

		/// <summary>
		/// The caller owns the returned connection and must dispose it. Statements run in the order
		/// given, so a table must come before an index on it.
		/// </summary>
		static ULConnection Open(string cs, params string[] sql)
		{
			var conn = new ULConnection(cs);
			conn.Open();
			foreach (var s in sql)
				new ULCommand(s, conn).ExecuteNonQuery();
			return conn;
		}

		/// <summary>
		/// Inserts leave id out and let autoincrement number the rows from 1.
		/// </summary>
		const string Tenant = "CREATE TABLE tenant (id INTEGER DEFAULT AUTOINCREMENT PRIMARY KEY, name VARCHAR(40) NOT NULL, rent DECIMAL(10,2))";

		static void Insert(ULConnection conn, params string[] names)
		{
			var cmd = new ULCommand("INSERT INTO tenant (name, rent) VALUES (?, ?)", conn);
			foreach (var name in names)
			{
				// The command is reused, so old values are cleared first; each row then binds just
				// two values to the two placeholders.
				cmd.Parameters.Clear();
				cmd.Parameters.Add("name", name);
				// Rent is 100 times the name length: "Ada" gives 300, "Grace" and "Linus" give 500
				// each.
				cmd.Parameters.Add("rent", 100m * name.Length);
				cmd.ExecuteNonQuery();
			}
		}

		[Fact]
		public void DatabaseManagerCreatesValidatesAndDrops()
		{
			var cs = NewDatabase();
			var e = Assert.Throws<ULException>(() => ULDatabaseManager.CreateDatabase(cs, "page_size=4k"));
			Assert.Equal(ULSQLCode.SQLE_DATABASE_NOT_CREATED, e.NativeError);
			ULDatabaseManager.ValidateDatabase(cs, ULDBValid.FULL_VALIDATE);
			ULDatabaseManager.DropDatabase(cs);
			// Once dropped, the file no longer opens and the engine reports it as not found.
			e = Assert.Throws<ULException>(() => new ULConnection(cs).Open());
			Assert.Equal(ULSQLCode.SQLE_ULTRALITE_DATABASE_NOT_FOUND, e.NativeError);
		}

		[Fact]
		public void ConnectionChecksUserAndPassword()
		{
			var cs = NewDatabase();
			var e = Assert.Throws<ULException>(() => new ULConnection(cs + ";UID=DBA;PWD=wrong").Open());
			Assert.Equal(ULSQLCode.SQLE_INVALID_LOGON, e.NativeError);
			using (var conn = Open(cs + ";UID=dba;PWD=sql"))
				Assert.Equal(ConnectionState.Open, conn.State);
		}

		[Fact]
		public void CommandsTakeParametersAndReadersScroll()
		{
			using (var conn = Open(NewDatabase(), Tenant))
			{
				Insert(conn, "Ada", "Grace", "Linus");
				// Three inserts numbered from 1 leave 3 as the last identity.
				Assert.Equal(3UL, conn.LastIdentity);
				// All three rents (300, 500, 500) pass the filter. START AT 2 skips id 1 and TOP 2
				// keeps ids 2 and 3, so exactly two rows come back, Grace first.
				var cmd = new ULCommand("SELECT TOP 2 START AT 2 id, name, rent FROM tenant WHERE rent >= ? ORDER BY id", conn);
				cmd.Parameters.Add("min", 300m);
				using (var reader = cmd.ExecuteReader())
				{
					Assert.True(reader.Read());
					Assert.Equal(new object[] { 2, "Grace", 500m }, new[] { reader.GetValue(0), reader.GetValue(1), reader.GetValue(2) });
					Assert.True(reader.Read());
					Assert.False(reader.Read());
					// Rewinds the reader, so the next Read returns Grace again.
					reader.MoveBeforeFirst();
					Assert.True(reader.Read());
					Assert.Equal("Grace", reader.GetString(1));
				}
				Assert.Equal(3, new ULCommand("SELECT count(*) FROM tenant", conn).ExecuteScalar());
			}
		}

		[Fact]
		public void ResultSetUpdatesAndDeletesRows()
		{
			using (var conn = Open(NewDatabase(), Tenant))
			{
				Insert(conn, "Ada", "Grace");
				// Ordered by name, Ada comes first and gets rent 42 (column 1 of the select), and
				// Grace is deleted. Only Ada's row remains for the check on 104.
				using (var rs = new ULCommand("SELECT name, rent FROM tenant ORDER BY name", conn).ExecuteResultSet())
				{
					Assert.True(rs.Read());
					rs.UpdateBegin();
					rs.SetDecimal(1, 42m);
					rs.Update();
					Assert.True(rs.Read());
					rs.Delete();
				}
				Assert.Equal(42m, new ULCommand("SELECT rent FROM tenant", conn).ExecuteScalar());
				// A count(*) result has no underlying row to change, so UpdateBegin is refused.
				using (var rs = new ULCommand("SELECT count(*) FROM tenant", conn).ExecuteResultSet())
				{
					rs.Read();
					Assert.Equal(ULSQLCode.SQLE_NON_UPDATEABLE_CURSOR, Assert.Throws<ULException>(() => rs.UpdateBegin()).NativeError);
				}
			}
		}

		[Fact]
		public void TableCursorFindsLooksUpAndInserts()
		{
			using (var conn = Open(NewDatabase(), Tenant, "CREATE INDEX by_name ON tenant (name)"))
			{
				// Inserted out of name order, the rows get ids Grace 1, Ada 2, Linus 3, while the
				// by_name index orders them Ada, Grace, Linus.
				Insert(conn, "Grace", "Ada", "Linus");
				using (var table = new ULCommand("tenant", conn) { CommandType = CommandType.TableDirect, IndexName = "by_name" }.ExecuteTable())
				{
					// FindFirst wants an exact match on the index column; column 1 is name.
					table.FindBegin();
					table.SetString(1, "Grace");
					Assert.True(table.FindFirst());
					Assert.Equal(1, table.GetInt32(0));
					// A lookup stops at the first name not below "B" in index order, which is
					// Grace.
					table.LookupBegin();
					table.SetString(1, "B");
					Assert.True(table.LookupForward());
					Assert.Equal("Grace", table.GetString(1));
					// Barbara becomes the fourth row and gets id 4.
					table.InsertBegin();
					table.SetString(1, "Barbara");
					table.Insert();
					Assert.Equal(4, table.GetInt32(0));
					table.FindBegin();
					table.SetString(1, "Zed");
					Assert.False(table.FindFirst());
				}
			}
		}

		[Fact]
		public void DataAdapterFillsAndUpdatesThroughTheCommandBuilder()
		{
			using (var conn = Open(NewDatabase(), Tenant))
			{
				Insert(conn, "Ada");
				var adapter = new ULDataAdapter("SELECT id, name, rent FROM tenant", conn);
				var builder = new ULCommandBuilder(adapter);
				// The builder leaves the autoincrement id out of the insert it derives.
				Assert.Equal("INSERT INTO tenant (name, rent) VALUES (?, ?)", builder.GetInsertCommand().CommandText);
				Assert.StartsWith("UPDATE tenant SET name = ?, rent = ? WHERE ", builder.GetUpdateCommand().CommandText);
				var set = new DataSet();
				adapter.Fill(set, "tenant");
				set.Tables[0].Rows[0]["name"] = "Ada L.";
				set.Tables[0].Rows.Add(null, "Grace", 1m);
				// One modified row plus one added row make 2 rows written.
				Assert.Equal(2, adapter.Update(set, "tenant"));
				Assert.Equal(2, new ULCommand("SELECT count(*) FROM tenant WHERE name IN ('Ada L.', 'Grace')", conn).ExecuteScalar());

				// A row that fails is marked, and the others still go in.
				adapter.ContinueUpdateOnError = true;
				// Rows 2 and 3 are new. Row 3's null name breaks NOT NULL, so only Linus is
				// written and row 3 carries the error.
				set.Tables[0].Rows.Add(null, "Linus", 2m);
				set.Tables[0].Rows.Add(null, null, 3m);
				Assert.Equal(1, adapter.Update(set, "tenant"));
				Assert.True(set.Tables[0].Rows[3].HasErrors);
			}
		}

		[Fact]
		public void BulkCopyWritesMappedColumns()
		{
			string cs = NewDatabase();
			var source = new DataTable();
			source.Columns.Add("who", typeof(string));
			source.Rows.Add("Ada");
			source.Rows.Add("Grace");
			// Left out by its state, the last row reaches no commit of a batch.
			source.Rows.Add("Linus").AcceptChanges();
			using (var conn = Open(cs, Tenant))
			{
				void Copy(ULBulkCopyOptions options, ULTransaction transaction)
				{
					// A timeout of 0 is no limit.
					using (var bulk = new ULBulkCopy(conn, options, transaction) { DestinationTableName = "tenant", BulkCopyTimeout = 0 })
					{
						// Only name is mapped; rent is left unset and id comes from autoincrement.
						bulk.ColumnMappings.Add(new ULBulkCopyColumnMapping("who", "name"));
						bulk.WriteToServer(source, DataRowState.Added);
					}
				}
				// Two copies outside the caller's transaction leave 4 rows.
				Copy(ULBulkCopyOptions.UseInternalTransaction, null);
				Copy(ULBulkCopyOptions.Default, null);
				// A copy in the caller's transaction is left to it.
				ULTransaction caller = conn.BeginTransaction();
				Copy(ULBulkCopyOptions.Default, caller);
				// Inside the caller's transaction the third copy shows 6 rows; the rollback takes
				// back its two.
				Assert.Equal(6, new ULCommand("SELECT count(*) FROM tenant", conn, caller).ExecuteScalar());
				caller.Rollback();
			}
			// Reopening reads the stored file, which holds the 4 rows from the first two copies.
			using (var conn = Open(cs))
				Assert.Equal(4, new ULCommand("SELECT count(*) FROM tenant", conn).ExecuteScalar());
		}

		[Fact]
		public void TransactionRollsBackItsWork()
		{
			using (var conn = Open(NewDatabase(), Tenant))
			{
				Insert(conn, "Ada");
				var transaction = conn.BeginTransaction();
				// Inside the transaction the delete shows 0 rows, and after the rollback Ada is
				// back.
				new ULCommand("DELETE FROM tenant", conn, transaction).ExecuteNonQuery();
				Assert.Equal(0, new ULCommand("SELECT count(*) FROM tenant", conn, transaction).ExecuteScalar());
				transaction.Rollback();
				Assert.Equal(1, new ULCommand("SELECT count(*) FROM tenant", conn).ExecuteScalar());
			}
		}

		[Fact]
		public void GetSchemaListsTablesColumnsAndKeys()
		{
			using (var conn = Open(NewDatabase(), Tenant, "CREATE TABLE lease (id INT PRIMARY KEY, tenant_id INTEGER REFERENCES tenant(id))"))
			{
				// Tables are listed in creation order.
				Assert.Equal(new[] { "tenant", "lease" }, conn.GetSchema("Tables").Rows.Cast<DataRow>().Select(r => r["table_name"]));
				// The first restriction names the table; null leaves the second unrestricted.
				var columns = conn.GetSchema("Columns", new[] { "tenant", null }).Rows.Cast<DataRow>().ToList();
				Assert.Equal(new[] { "id", "name", "rent" }, columns.Select(r => r["column_name"]));
				Assert.Equal("autoincrement", columns[0]["default"]);
				Assert.Equal("tenant_id", conn.GetSchema("ForeignKeys").Rows.Cast<DataRow>().Single()["column_name"]);
				// As many restrictions as the collection advertises are taken.
				var advertised = conn.GetSchema("MetaDataCollections").Rows.Cast<DataRow>().Single(r => (string)r["CollectionName"] == "IndexColumns");
				// The array is sized from the advertised count, with only the table name set and
				// the rest left null.
				var restrictions = new string[Convert.ToInt32(advertised["NumberOfRestrictions"])];
				restrictions[0] = "lease";
				// For lease, the index columns come back as id and tenant_id.
				Assert.Equal(new[] { "id", "tenant_id" }, conn.GetSchema("IndexColumns", restrictions).Rows.Cast<DataRow>().Select(r => r["column_name"]));
				using (var reader = new ULCommand("SELECT * FROM lease", conn).ExecuteReader())
					Assert.True((bool)reader.GetSchemaTable().Rows[0]["IsKey"]);
				// Over a join, the key of the table whose key is selected whole is told.
				using (var reader = new ULCommand("SELECT lease.id, tenant.name FROM lease JOIN tenant ON tenant.id = lease.tenant_id", conn).ExecuteReader())
					Assert.Equal(new[] { true, false }, reader.GetSchemaTable().Rows.Cast<DataRow>().Select(r => (bool)r["IsKey"]));
			}
		}

		[Fact]
		public void ErrorsComeBackAsExceptions()
		{
			using (var conn = Open(NewDatabase(), Tenant))
			{
				// Bad SQL is rejected as a syntax error, and an unknown table fails as the reader
				// is made.
				Assert.Equal(ULSQLCode.SQLE_SYNTAX_ERROR, Assert.Throws<ULException>(() => new ULCommand("SELEKT 1", conn).ExecuteNonQuery()).NativeError);
				Assert.Equal(ULSQLCode.SQLE_TABLE_NOT_FOUND, Assert.Throws<ULException>(() => new ULCommand("SELECT * FROM nowhere", conn).ExecuteReader()).NativeError);
				Insert(conn, "Ada");
				// Ada already took id 1, so inserting id 1 again breaks the primary key.
				Assert.Equal(ULSQLCode.SQLE_PRIMARY_KEY_NOT_UNIQUE, Assert.Throws<ULException>(() => new ULCommand("INSERT INTO tenant (id, name) VALUES (1, 'Dup')", conn).ExecuteNonQuery()).NativeError);
				// Run asynchronously, the error comes back from End; a Begin that failed leaves the command as it was.
				var insert = new ULCommand("INSERT INTO tenant (id, name) VALUES (1, 'Dup')", conn);
				Assert.Equal(ULSQLCode.SQLE_PRIMARY_KEY_NOT_UNIQUE, Assert.Throws<ULException>(() => insert.EndExecuteNonQuery(insert.BeginExecuteNonQuery())).NativeError);
				insert.CommandText = "INSERT INTO tenant (id, name) VALUES (1";
				// This text is cut short, so Begin itself throws the syntax error.
				Assert.Equal(ULSQLCode.SQLE_SYNTAX_ERROR, Assert.Throws<ULException>(() => insert.BeginExecuteNonQuery()).NativeError);
				insert.CommandText = "INSERT INTO tenant (id, name) VALUES (2, 'Grace')";
				// After the failed Begin the command still runs once its text is fixed, inserting
				// one row.
				Assert.Equal(1, insert.ExecuteNonQuery());
				conn.Close();
				// Once closed, the connection refuses new transactions; the using block still
				// disposes it.
				Assert.Equal(ULSQLCode.SQLE_ULTRALITE_OBJ_CLOSED, Assert.Throws<ULException>(() => conn.BeginTransaction()).NativeError);
			}
		}
	}
}
