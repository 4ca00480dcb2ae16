// Does the IDE data tools' part for 007's provider, and no more: sites the package on the IDE
// stand-in, gets the SAProviderObjectFactory that it offers and creates the provider's objects,
// fills the connection properties for the README's database, opens the connection, enumerates
// tables, views, procedures, columns and parameters of what it makes here, formats an identifier,
// maps types, and shows the connection dialog once.
// Usage (Mono's registry under MONO_REGISTRY_PATH): SQLAnywhereDataToolsExample.exe [host]
using System;
using System.Data;
using System.Windows.Forms;
using iAnywhere.Data.SQLAnywhere;
using iAnywhere.VSPackage.SQLAnywhere;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using Microsoft.VisualStudio.Shell.Interop;

static class Program
{
	/// <summary>
	/// Prints each row as name=value pairs, with NULL for null items, and then closes the reader. A
	/// row with id 1 and a null rent prints "  id=1, rent=NULL".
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

	/// <summary>
	/// STAThread is needed because the Windows Forms dialog at the end runs on this thread.
	/// </summary>
	[STAThread]
	static void Main(string[] args)
	{
		string host = args.Length > 0 ? args[0] : "localhost";
		using (var conn = new SAConnection("UID=dba;PWD=sql;DBN=backend;Host=" + host))
		{
			conn.Open();
			// The schema is dropped with CASCADE and rebuilt on every run. search_path sends the
			// later CREATE statements into it.
			foreach (string sql in new[] { "DROP SCHEMA IF EXISTS datatools CASCADE", "CREATE SCHEMA datatools", "SET search_path = datatools",
					"CREATE TABLE dt_tenant (id INTEGER PRIMARY KEY, name VARCHAR(40) NOT NULL)",
					"CREATE TABLE dt_rental (id INTEGER PRIMARY KEY, tenant_id INTEGER NOT NULL REFERENCES dt_tenant (id), rent NUMERIC(10,2))",
					"CREATE VIEW dt_rents AS SELECT name, rent FROM dt_tenant JOIN dt_rental ON dt_tenant.id = tenant_id",
					"CREATE OR REPLACE PROCEDURE dt_raise(tenant integer, amount numeric) AS $$ UPDATE dt_rental SET rent = rent + amount WHERE tenant_id = tenant $$ LANGUAGE sql" })
				new SACommand(sql, conn).ExecuteNonQuery();
		}

		// The package as the IDE loads it; its Initialize offers the provider's object factory.
		var package = new SAPackage();
		// SetSite returning 0, the COM success code, means the package took the site; the line
		// then prints True.
		Console.WriteLine("sited: {0}", ((IVsPackage)package).SetSite(new VisualStudio.Host()) == 0);
		// The factory type is looked up by name in the package's assembly and used as the service
		// key.
		var factory = (AdoDotNetProviderObjectFactory)((IServiceProvider)package).GetService(typeof(SAPackage).Assembly.GetType("iAnywhere.VSPackage.SQLAnywhere.SAProviderObjectFactory"));

		// IsComplete is printed before any property is set and again after the four values below.
		var properties = (DataConnectionProperties)factory.CreateObject(typeof(DataConnectionProperties));
		Console.WriteLine("connection properties complete: {0}", properties.IsComplete);
		properties["UserID"] = "dba";
		properties["Password"] = "sql";
		properties["DatabaseName"] = "backend";
		properties["Host"] = host;
		Console.WriteLine("connection properties complete: {0}: {1}", properties.IsComplete, properties.ToFullString());

		var support = (DataConnectionSupport)factory.CreateObject(typeof(DataConnectionSupport));
		// The support gets the properties' full string, so it opens the database that the
		// properties describe.
		support.ConnectionString = properties.ToFullString();
		// DataConnection wraps the support; its SourceInformation supplies the quote characters
		// printed beside Open's result.
		var connection = new DataConnection(support);
		Console.WriteLine("opened: {0}; identifier quotes {1}{2}", support.Open(false),
			connection.SourceInformation["IdentifierOpenQuote"], connection.SourceInformation["IdentifierCloseQuote"]);

		var objectSupport = (DataObjectSupport)support.GetService(typeof(DataObjectSupport));
		// The enumerator's type name comes from the object support's XML document, in the service
		// entry of the Table type.
		string enumeratorType = objectSupport.Document.SelectSingleNode("//Type[@name='Table']/Services/Service/@implementationType").Value;
		// Passing true lets Activator use a non-public constructor. GetType with true throws if
		// the name does not resolve.
		var enumerator = (AdoDotNetObjectEnumerator)Activator.CreateInstance(typeof(SAPackage).Assembly.GetType(enumeratorType, true), true);
		enumerator.Connection = connection;
		// Restrictions are positional: null, the datatools schema, then an object name where one
		// is given. Results are limited to the objects made above.
		Show("tables:", enumerator.EnumerateObjects("Table", null, new object[] { null, "datatools" }, null, null));
		Show("views:", enumerator.EnumerateObjects("View", null, new object[] { null, "datatools" }, null, null));
		Show("procedures:", enumerator.EnumerateObjects("Procedure", null, new object[] { null, "datatools" }, null, null));
		Show("columns of dt_rental:", enumerator.EnumerateObjects("TableColumn", null, new object[] { null, "datatools", "dt_rental" }, null, null));
		Show("parameters of dt_raise:", enumerator.EnumerateObjects("ProcedureParameter", null, new object[] { null, "datatools", "dt_raise" }, null, null));
		Show("primary key columns of dt_rental:", enumerator.EnumerateObjects("TableUniqueKeyColumn", null, new object[] { null, "datatools", "dt_rental" }, null, null));
		Show("foreign keys of dt_rental:", enumerator.EnumerateObjects("TableForeignKey", null, new object[] { null, "datatools", "dt_rental" }, null, null));
		var converter = (DataObjectIdentifierConverter)support.GetService(typeof(DataObjectIdentifierConverter));
		// Turns the four-part identifier of the rent column into its text form.
		Console.WriteLine("identifier of dt_rental.rent: {0}", converter.ConvertToString("TableColumn", new object[] { null, "datatools", "dt_rental", "rent" }));
		var mapper = (AdoDotNetObjectConceptMapper)Activator.CreateInstance(typeof(SAPackage).Assembly.GetType("iAnywhere.VSPackage.SQLAnywhere.SAObjectConceptMapper"));
		// Each type name is mapped to three concepts: provider type, DbType and framework type.
		foreach (string type in new[] { "integer", "numeric", "varchar" })
			Console.WriteLine("{0}: provider type {1}, DbType {2}, framework type {3}", type, mapper.MapValuesToConcept("TableColumn", "ProviderDataType", new object[] { type }),
				mapper.MapValuesToConcept("TableColumn", "ProviderDbType", new object[] { type }), mapper.MapValuesToConcept("TableColumn", "FrameworkDataType", new object[] { type }));
		// The support is closed before the dialog is shown, because the dialog does not use it.
		support.Close();

		// The dialog is initialized with the same properties object. LoadProperties fills its
		// fields from the values set above, and the field edit below is read back from that
		// object.
		var dialog = (UserControl)factory.CreateObject(typeof(DataConnectionUIControl));
		((DataConnectionUIControl)dialog).Initialize(properties);
		((DataConnectionUIControl)dialog).LoadProperties();
		using (var form = new Form { Text = "Add Connection", ClientSize = dialog.Size })
		{
			form.Controls.Add(dialog);
			form.Show();
			// DoEvents lets the shown form process pending messages before the text box is read.
			Application.DoEvents();
			// Find searches the child controls recursively, and [0] takes the first match.
			Control user = dialog.Controls.Find("textBoxUserID", true)[0];
			Console.WriteLine("dialog loaded: user ID field \"{0}\"", user.Text);
			user.Text = "admin";
			// The edited field is read back from the properties object under the UID key.
			Console.WriteLine("dialog saved: user ID \"{0}\"", properties["UID"]);
			form.Close();
		}
	}
}
