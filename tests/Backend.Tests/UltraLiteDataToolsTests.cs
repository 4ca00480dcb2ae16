/*
 * Tests the UltraLite data-tools provider the way the IDE's data tools call it: connection
 * properties, object enumeration, command execution, the connection dialog, and the adapter and
 * command designers. NewDatabase creates a small schema with single-column and two-column keys,
 * and Open returns a provider connected to it. Its DataConnection is used by the enumerator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.IO;
using System.Windows.Forms;
using iAnywhere.Data.UltraLite;
using iAnywhere.VSPackage.UltraLite;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using Xunit;

namespace Backend.Tests
{
	// 003's data-tools provider, driven as the IDE's data tools drive it (stubs/VisualStudio.Data).
	public class UltraLiteDataToolsTests
	{
		/// <summary>
		/// Creates four tables: tenant, rental with a one-column foreign key to tenant, unit with a
		/// two-column primary key, and lease with a two-column foreign key to unit. tenant gets one
		/// row with id 1.
		/// </summary>
		static string NewDatabase()
		{
			string db = Path.Combine(TestEnvironment.NewFolder(), "dt.udb");
			ULDatabaseManager.CreateDatabase("DBF=" + db, "");
			using (var conn = new ULConnection("DBF=" + db))
			{
				conn.Open();
				foreach (string sql in new[] { "CREATE TABLE tenant (id INTEGER PRIMARY KEY, name VARCHAR(40) NOT NULL)",
						"CREATE TABLE rental (id INTEGER PRIMARY KEY, tenant_id INTEGER NOT NULL, FOREIGN KEY (tenant_id) REFERENCES tenant (id))",
						"CREATE TABLE unit (building INTEGER, floor INTEGER, PRIMARY KEY (building, floor))",
						"CREATE TABLE lease (id INTEGER PRIMARY KEY, building INTEGER, floor INTEGER, FOREIGN KEY (building, floor) REFERENCES unit (building, floor))",
						"INSERT INTO tenant VALUES (1, 'Ada')" })
					new ULCommand(sql, conn).ExecuteNonQuery();
			}
			return db;
		}

		/// <summary>
		/// The DataConnection is built around the support object before Open. Both are returned
		/// because the enumerator needs the DataConnection, while the tests call the support object
		/// directly.
		/// </summary>
		static (ULDataConnectionSupport, DataConnection) Open(string db)
		{
			var properties = new ULDataConnectionProperties();
			properties["DatabaseOnDesktop"] = db;
			var support = new ULDataConnectionSupport { ConnectionString = properties.ToFullString() };
			var connection = new DataConnection(support);
			support.Open(false);
			return (support, connection);
		}

		[Fact]
		public void ConnectionPropertiesAreCompleteWithADatabase()
		{
			var properties = new ULDataConnectionProperties();
			Assert.False(properties.IsComplete);
			// A database value of whitespace alone does not make the properties complete.
			properties["DatabaseOnDesktop"] = "  ";
			Assert.False(properties.IsComplete);
			properties["DatabaseOnDesktop"] = "x.udb";
			Assert.True(properties.IsComplete);
			// dbkey is checked by its short name and counts as sensitive; uid does not.
			Assert.True(properties.IsSensitive(ULConnectionStringBuilder.GetShortName("dbkey")));
			Assert.False(properties.IsSensitive("uid"));
		}

		[Fact]
		public void EnumeratorListsTablesColumnsAndKeys()
		{
			var (support, connection) = Open(NewDatabase());
			var enumerator = new ULDataObjectEnumerator { Connection = connection };
			// Copies an enumeration into a DataTable, naming the columns after the reader's items.
			// The callers pass the table name as the third restriction, after two nulls.
			DataTable Read(string type, params object[] restrictions)
			{
				var table = new DataTable();
				using (DataReader reader = enumerator.EnumerateObjects(type, null, restrictions, null, null))
				{
					for (int i = 0; i < reader.ItemCount; i++) table.Columns.Add(reader.GetItemName(i), typeof(object));
					while (reader.Read())
					{
						var row = new object[reader.ItemCount];
						for (int i = 0; i < row.Length; i++) row[i] = reader.GetItem(i);
						table.Rows.Add(row);
					}
				}
				return table;
			}
			// Tables are listed in the order they were created.
			Assert.Equal(new object[] { "tenant", "rental", "unit", "lease" }, Array.ConvertAll(Read("Table", null, null).Select(), r => r["Name"]));
			DataTable columns = Read("TableColumn", null, null, "tenant");
			// Row 1 is tenant's second column: VarChar, size 40, not nullable.
			Assert.Equal(("name", "VarChar", 40, false), ((string)columns.Rows[1]["Name"], (string)columns.Rows[1]["DataTypeName"], (int)columns.Rows[1]["ColumnSize"], (bool)columns.Rows[1]["Nullable"]));
			Assert.Equal("tenant_Primary_key", Read("TableUniqueKey", null, null, "tenant").Rows[0]["Name"]);
			DataTable fk = Read("TableForeignKeyColumn", null, null, "rental");
			Assert.Equal(("FK_rental_tenant", "tenant_id", "id"), ((string)fk.Rows[0]["TableForeignKey"], (string)fk.Rows[0]["Name"], (string)fk.Rows[0]["ReferencedColumn"]));
			// Keys of two columns: one row each, the table's own foreign key alone, its columns paired by position.
			Assert.Single(Read("TableUniqueKey", null, null, "unit").Rows);
			Assert.Equal(new object[] { "FK_lease_unit" }, Array.ConvertAll(Read("TableForeignKey", null, null, "lease").Select(), r => r["Name"]));
			// The two columns of the lease key are paired by position with the columns of the unit
			// key, with ordinals 1 and 2.
			Assert.Equal(new[] { "building=building 1", "floor=floor 2" }, Array.ConvertAll(Read("TableForeignKeyColumn", null, null, "lease").Select(), r => r["Name"] + "=" + r["ReferencedColumn"] + " " + r["Ordinal"]));
			var converter = (DataObjectIdentifierConverter)support.GetService(typeof(DataObjectIdentifierConverter));
			// The converter quotes each part and leaves out the null parts, giving
			// "tenant"."name".
			Assert.Equal("\"tenant\".\"name\"", converter.ConvertToString("TableColumn", new object[] { null, null, "tenant", "name" }));
			support.Close();
		}

		[Fact]
		public void ExecuteRunsQueriesAndUpdatesAndRefusesBadSql()
		{
			var (support, connection) = Open(NewDatabase());
			// The :id placeholder is bound to the parameter named "id".
			DataReader query = support.Execute("SELECT name FROM tenant WHERE id = :id", (int)CommandType.Text,
				new[] { new DataParameter { Name = "id", Value = 1, Type = "Int32" } }, 0);
			Assert.True(query.Read());
			Assert.Equal("Ada", query.GetItem(0));
			query.Close();
			// According to the test, executing an UPDATE returns a reader over the updated row,
			// which holds the new name.
			DataReader updated = support.Execute("UPDATE tenant SET name = 'Grace' WHERE id = 1", (int)CommandType.Text, null, 0);
			Assert.True(updated.Read());
			Assert.Equal("Grace", updated.GetItem("name"));
			updated.Close();
			support.BeginTransaction();
			Assert.Equal(1, support.ExecuteWithoutResults("DELETE FROM tenant WHERE id = 1", (int)CommandType.Text, null, 0));
			// Because the first delete is rolled back, the row still exists, so the second delete
			// also reports 1 row.
			support.RollbackTransaction();
			// After the transaction, a statement commits on its own again.
			Assert.Equal(1, support.ExecuteWithoutResults("DELETE FROM tenant WHERE id = 1", (int)CommandType.Text, null, 0));
			support.BeginTransaction();
			support.RollbackTransaction();
			// The second delete was committed, so the row is gone even after an empty transaction.
			query = support.Execute("SELECT name FROM tenant WHERE id = 1", (int)CommandType.Text, null, 0);
			Assert.False(query.Read());
			query.Close();
			// Selecting a column that does not exist throws ULException.
			Assert.Throws<ULException>(() => support.Execute("SELECT nothing FROM tenant", (int)CommandType.Text, null, 0));
			support.Close();
		}

		[Fact]
		public void ConnectionDialogLoadsAndSavesItsFields()
		{
			var properties = new ULDataConnectionProperties();
			properties["DatabaseOnDesktop"] = "rentals.udb";
			properties["UserID"] = "DBA";
			var dialog = new ULDataConnectionUIControl();
			// LoadProperties fills the controls from the properties. Editing a text box writes the
			// new value back to the properties at once.
			dialog.Initialize(properties);
			dialog.LoadProperties();
			Control user = dialog.Controls.Find("textBoxUserID", true)[0];
			Assert.Equal("DBA", user.Text);
			Assert.Equal("rentals.udb", dialog.Controls.Find("comboBoxDBF", true)[0].Text);
			user.Text = "admin";
			Assert.Equal("admin", properties["UserID"]);
		}

		// A design container: removing a component disposes its designer first, as the designer host does.
		class DesignContainer : System.ComponentModel.Container
		{
			/// <summary>
			/// Maps each component to its designer, so Remove can dispose the designer before the
			/// component leaves the container.
			/// </summary>
			readonly Dictionary<IComponent, ComponentDesigner> designers = new Dictionary<IComponent, ComponentDesigner>();

			public void Add(IComponent component, string name, ComponentDesigner designer)
			{
				Add(component, name);
				designer.Initialize(component);
				designers[component] = designer;
			}

			public override void Remove(IComponent component)
			{
				if (designers.TryGetValue(component, out ComponentDesigner designer))
					designer.Dispose();
				base.Remove(component);
			}
		}

		[Fact]
		public void DesignersRemoveAnAdaptersCommandsAndClearARemovedOne()
		{
			// An adapter with its three hidden commands and a command of the user's as its update command.
			var container = new DesignContainer();
			var adapter = new ULDataAdapter();
			container.Add(adapter, "ulDataAdapter1", new DataAdapterDesigner());
			var user = new ULCommand("UPDATE tenant SET name = ? WHERE id = ?");
			adapter.UpdateCommand = user;
			container.Add(user, "ulCommand1", new CommandDesigner());
			foreach (string name in new[] { "Select", "Insert", "Delete" })
			{
				var command = new ULCommand { DesignTimeVisible = false };
				// Makes the new command the adapter's Select, Insert or Delete command.
				Utility.SetAdapterCommand(adapter, command, name + "Command");
				container.Add(command, "ul" + name + "Command1", new CommandDesigner());
			}

			// Removing the user's command clears the adapter's UpdateCommand but leaves the other
			// commands in place.
			container.Remove(user);
			Assert.Null(adapter.UpdateCommand);
			Assert.NotNull(adapter.SelectCommand);
			container.Remove(adapter);
			// Removing the adapter also removes its three hidden commands, so the container ends
			// up empty.
			Assert.Empty(container.Components);
		}
	}
}
