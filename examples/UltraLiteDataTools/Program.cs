// Does the IDE data tools' part for 003's provider, and no more: registers it as its installer
// does, creates its registered classes, fills the connection properties for a database made here
// with 002, opens the connection support, enumerates tables, columns and keys through the
// enumerator that the object support names, runs a query and an update, and shows the connection
// dialog once. Usage (Mono's registry under MONO_REGISTRY_PATH): UltraLiteDataToolsExample.exe
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using iAnywhere.Data.UltraLite;
using Microsoft.VisualStudio.Data;
using Microsoft.Win32;

static class Program
{
	/// <summary>
	/// The provider's registration key; the assembly name and the supported object types are read
	/// from under it.
	/// </summary>
	const string ProviderKey = @"SOFTWARE\Microsoft\VisualStudio\8.0\DataProviders\{A3D7F1C2-58E4-4E61-B0A9-3F6D2C8E7B14}";

	/// <summary>
	/// Set in Main after registration. Create depends on it, so nothing can be created before then.
	/// </summary>
	static Assembly provider;

	// A registered class of the provider, as the data tools make it.
	static object Create(string supportedObject)
	{
		// The default value of a SupportedObjects subkey is a type name in the provider assembly.
		// GetType with true throws if the type is missing, and Activator may use a non-public
		// constructor.
		using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ProviderKey + @"\SupportedObjects\" + supportedObject))
			return Activator.CreateInstance(provider.GetType((string)key.GetValue(""), true), true);
	}

	/// <summary>
	/// Prints name=value pairs per row, NULL for null items, and closes the reader after the last
	/// row.
	/// </summary>
	static void Show(string title, DataReader reader)
	{
		Console.WriteLine(title);
		while (reader.Read())
		{
			var items = new string[reader.ItemCount];
			for (int i = 0; i < items.Length; i++)
				items[i] = reader.GetItemName(i) + "=" + (reader.IsNullItem(i) ? "NULL" : reader.GetItem(i));
			Console.WriteLine("  " + string.Join(", ", items));
		}
		reader.Close();
	}

	[STAThread]
	static void Main()
	{
		// The full path is stored in DatabaseOnDesktop later, so it does not depend on the current
		// folder.
		string db = Path.GetFullPath("datatools.udb");
		// Dropping first lets the file be created fresh; the error raised when it is absent is
		// ignored.
		try { ULDatabaseManager.DropDatabase("DBF=" + db); } catch (ULException) { }
		ULDatabaseManager.CreateDatabase("DBF=" + db, "");
		using (var conn = new ULConnection("DBF=" + db))
		{
			conn.Open();
			// tenant is created before rental because rental's foreign key refers to it, and the
			// rows go in the same order.
			foreach (string sql in new[] { "CREATE TABLE tenant (id INTEGER PRIMARY KEY, name VARCHAR(40) NOT NULL)",
					"CREATE TABLE rental (id INTEGER PRIMARY KEY, tenant_id INTEGER NOT NULL, rent DECIMAL(10,2), FOREIGN KEY (tenant_id) REFERENCES tenant (id))",
					"INSERT INTO tenant VALUES (1, 'Ada')", "INSERT INTO tenant VALUES (2, 'Grace')", "INSERT INTO rental VALUES (10, 1, 700)" })
				new ULCommand(sql, conn).ExecuteNonQuery();
		}

		// The installer's registration (019 calls it the same way), then the data tools' part.
		Type resource = typeof(iAnywhere.VSPackage.UltraLite.ULDataConnectionUIControl).Assembly.GetType("iAnywhere.VSPackage.UltraLite.Resource");
		// The non-public static registration method is reached by reflection with no arguments. It
		// must run before the key is opened below.
		resource.GetMethod("CreateRegistryKeys", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		// The provider assembly is loaded by the name stored in the key's Assembly value.
		using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ProviderKey))
			provider = Assembly.Load((string)key.GetValue("Assembly"));

		var properties = (DataConnectionProperties)Create("DataConnectionProperties");
		Console.WriteLine("connection properties complete: {0}", properties.IsComplete);
		properties["DatabaseOnDesktop"] = db;
		properties["UserID"] = "DBA";
		properties["Password"] = "sql";
		// IsSensitive reports whether the pwd key is treated as sensitive.
		Console.WriteLine("connection properties complete: {0}; password is sensitive: {1}", properties.IsComplete, properties.IsSensitive("pwd"));

		var support = (DataConnectionSupport)Create("DataConnectionSupport");
		support.ConnectionString = properties.ToFullString();
		var connection = new DataConnection(support);
		Console.WriteLine("opened: {0}; identifier quotes {1}{2}", support.Open(false),
			connection.SourceInformation["IdentifierOpenQuote"], connection.SourceInformation["IdentifierCloseQuote"]);

		// Unlike the identifier converter, the object support is built from its registry entry
		// through Create.
		var objectSupport = (DataObjectSupport)Create("DataObjectSupport");
		string enumeratorType = objectSupport.Document.SelectSingleNode("//Type[@name='Table']/Services/Service/@implementationType").Value;
		var enumerator = (Microsoft.VisualStudio.Data.AdoDotNet.AdoDotNetObjectEnumerator)Activator.CreateInstance(provider.GetType(enumeratorType), true);
		enumerator.Connection = connection;
		// An empty type name with no restrictions enumerates the root object, the database.
		Show("database:", enumerator.EnumerateObjects("", null, new object[0], null, null));
		// The two nulls leave the first two restriction parts open, and the later calls add the
		// table name as the third.
		Show("tables:", enumerator.EnumerateObjects("Table", null, new object[] { null, null }, null, null));
		Show("columns of rental:", enumerator.EnumerateObjects("TableColumn", null, new object[] { null, null, "rental" }, null, null));
		Show("unique keys of rental:", enumerator.EnumerateObjects("TableUniqueKey", null, new object[] { null, null, "rental" }, null, null));
		Show("foreign key columns:", enumerator.EnumerateObjects("TableForeignKeyColumn", null, new object[] { null, null, "rental" }, null, null));
		var converter = (DataObjectIdentifierConverter)support.GetService(typeof(DataObjectIdentifierConverter));
		Console.WriteLine("identifier of rental.rent: {0}", converter.ConvertToString("TableColumn", new object[] { null, null, "rental", "rent" }));

		// Execute returns a data reader, printed like the enumerations; the command type is passed
		// as its integer value.
		Show("query:", support.Execute("SELECT id, name FROM tenant ORDER BY id", (int)CommandType.Text, null, 0));
		Show("update, then the table:", support.Execute("UPDATE tenant SET name = 'Ada L.' WHERE id = 1", (int)CommandType.Text, null, 0));
		support.Close();

		// The dialog shares the properties object, so LoadProperties shows the values set above.
		var dialog = (UserControl)Create("DataConnectionUIControl");
		((DataConnectionUIControl)dialog).Initialize(properties);
		((DataConnectionUIControl)dialog).LoadProperties();
		using (var form = new Form { Text = "Add Connection", ClientSize = dialog.Size })
		{
			form.Controls.Add(dialog);
			form.Show();
			Application.DoEvents();
			// Find searches the child controls recursively, and [0] takes the first match.
			Control user = dialog.Controls.Find("textBoxUserID", true)[0];
			Console.WriteLine("dialog loaded: user ID field \"{0}\"", user.Text);
			user.Text = "admin";
			// Reading UserID after the edit shows whether the dialog wrote the new text back into
			// the properties.
			Console.WriteLine("dialog saved: UserID property \"{0}\"", properties["UserID"]);
			form.Close();
		}
	}
}
