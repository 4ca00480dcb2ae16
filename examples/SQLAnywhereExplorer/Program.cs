// Does the IDE's part for 007's package, and no more: registers its data source and editor as an
// install does, creates SAPackage and sites it on the IDE stand-in, runs the explorer command and
// shows the tree, adds a connection to the README's database through the add-connection command
// and its dialog, filters it to one owner, expands tables and a table's columns, runs Retrieve
// Data and shows the rows in the query-results editor, renames the connection (a label edit) and
// deletes it through the tree's context menu, and reads and writes a General options page value.
// Usage (Mono's registry under MONO_REGISTRY_PATH): SQLAnywhereExplorerExample.exe [host]
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using iAnywhere.Data.SQLAnywhere;
using iAnywhere.VSPackage.SQLAnywhere;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;

static class Program
{
	static readonly Assembly package007 = typeof(SAPackage).Assembly;

	static object Constant(string type, string name) =>
		package007.GetType("iAnywhere.VSPackage.SQLAnywhere." + type).GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

	static void Command(SAPackage package, string id)
	{
		var commands = (IMenuCommandService)((IServiceProvider)package).GetService(typeof(IMenuCommandService));
		commands.FindCommand(new CommandID((Guid)Constant("GuidList", "guidVSPackageCmdSet"), Convert.ToInt32(Constant("PkgCmdIDList", id)))).Invoke();
	}

	static Form Window(string text) => Application.OpenForms.Cast<Form>().First(f => f.Text.StartsWith(text));

	// Picks an entry of the tree's context menu for a node, as a right click and a click do.
	static void Menu(TreeView tree, TreeNode node, string entry)
	{
		tree.SelectedNode = node;
		tree.ContextMenuStrip.Show(tree, 0, 0);
		ToolStripItem item = tree.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == entry);
		tree.ContextMenuStrip.Close();
		item.PerformClick();
		Application.DoEvents();
	}

	static System.Collections.Generic.IEnumerable<Control> All(Control control) =>
		control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

	// Fills the next modal dialog once it is up, and accepts it.
	static void Answer(Action<Form> fill)
	{
		EventHandler answer = null;
		answer = (sender, e) =>
		{
			Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
			if (dialog == null || !((Control)dialog.AcceptButton).CanSelect)
				return;
			Application.Idle -= answer;
			fill(dialog);
			dialog.AcceptButton.PerformClick();
		};
		Application.Idle += answer;
	}

	static string Children(TreeNode node) => string.Join(", ", node.Nodes.Cast<TreeNode>().Select(n => n.Text));

	[STAThread]
	static void Main(string[] args)
	{
		string connectionString = "UID=dba;PWD=sql;DBN=backend;Host=" + (args.Length > 0 ? args[0] : "localhost");
		using (var conn = new SAConnection(connectionString))
		{
			conn.Open();
			foreach (string sql in new[] { "DROP SCHEMA IF EXISTS explorer CASCADE", "CREATE SCHEMA explorer",
					"CREATE TABLE explorer.tenant (id INTEGER PRIMARY KEY, name VARCHAR(40) NOT NULL)",
					"INSERT INTO explorer.tenant VALUES (1, 'Ada'), (2, 'Grace')" })
				new SACommand(sql, conn).ExecuteNonQuery();
		}

		var host = new VisualStudio.Host();
		// What an install leaves in the IDE's registry: the package's data source and its editor's extension.
		string root = host.Dte.RegistryRoot;
		using (RegistryKey key = Registry.LocalMachine.CreateSubKey(root + @"\Packages\" + ((Guid)Constant("GuidList", "guidVSPackagePkg")).ToString("B") + @"\DataSources\SQL Anywhere"))
		{
			key.SetValue("CodeBase", package007.FullName);
			key.SetValue("DataObjectFactory", "iAnywhere.VSPackage.SQLAnywhere.SADataObjectFactory");
		}
		using (RegistryKey key = Registry.LocalMachine.CreateSubKey(root + @"\Editors\" + ((Guid)Constant("GuidList", "guidEditorFactory")).ToString("B") + @"\Extensions"))
			key.SetValue("saqr", 0x28);

		var package = new SAPackage();
		Console.WriteLine("sited: {0}", ((IVsPackage)package).SetSite(host) == 0);
		Command(package, "mnuCmdTSSaExp");
		Form explorerWindow = Window("SQL Anywhere Explorer");
		var tree = (TreeView)explorerWindow.Controls[0].Controls[0];
		Console.WriteLine("explorer shows: {0}", tree.Nodes[0].Text);

		// The add-connection dialog, filled and accepted once it is up.
		EventHandler fill = null;
		fill = (sender, e) =>
		{
			Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
			if (dialog == null || !((Control)dialog.AcceptButton).CanSelect)
				return;
			Application.Idle -= fill;
			All(dialog).OfType<TextBox>().First().Text = connectionString;
			dialog.AcceptButton.PerformClick();
		};
		Application.Idle += fill;
		Command(package, "menuSAExpTBBAddCnn");
		TreeNode connection = tree.Nodes[0].Nodes.Cast<TreeNode>().Last();
		Console.WriteLine("connection added: {0}; folders: {1}", connection.Text, Children(connection));

		Answer(dialog =>
		{
			CheckedListBox owners = All(dialog).OfType<CheckedListBox>().First();
			for (int i = 0; i < owners.Items.Count; i++)
				owners.SetItemChecked(i, owners.Items[i].ToString() == "explorer");
		});
		Menu(tree, connection, "Filter Objects by Owner");
		TreeNode tables = connection.Nodes[0];
		tables.Expand();
		TreeNode tenant = tables.Nodes.Cast<TreeNode>().First(n => n.Text.StartsWith("tenant"));
		tenant.Expand();
		Console.WriteLine("{0} tables; columns of {1}: {2}", tables.Nodes.Count, tenant.Text, Children(tenant));

		Menu(tree, tenant, "Retrieve Data");
		var grid = Application.OpenForms.Cast<Form>().SelectMany(All).OfType<DataGrid>().First();
		var rows = ((System.Data.DataSet)grid.DataSource).Tables[0];
		Console.WriteLine("query results in \"{0}\": {1}", grid.FindForm().Text, string.Join("; ", rows.Rows.Cast<System.Data.DataRow>().Select(r => string.Join(", ", r.ItemArray))));

		// A rename is a label edit in the tree.
		connection.BeginEdit();
		All(tree).OfType<TextBox>().First().Text = "rentals";
		connection.EndEdit(false);
		Console.WriteLine("renamed: {0}", connection.Text);

		Menu(tree, connection, "Delete");
		Console.WriteLine("connections left: {0}", tree.Nodes[0].Nodes.Count);

		var page = new VSPROPSHEETPAGE[1];
		Guid general = (Guid)Constant("GuidList", "guidOptionsPageGeneral");
		((IVsPackage)package).GetPropertyPage(ref general, page);
		var options = Control.FromHandle(page[0].hwndDlg);
		var showSystemObjects = options.Controls[0].Controls.OfType<CheckBox>().First();
		Console.WriteLine("options page: {0} = {1}", showSystemObjects.Text, showSystemObjects.Checked);
		showSystemObjects.Checked = !showSystemObjects.Checked;
		((IVsPackage)package).GetPropertyPage(ref general, page);
		Console.WriteLine("options page again: {0} = {1}", showSystemObjects.Text, ((CheckBox)Control.FromHandle(page[0].hwndDlg).Controls[0].Controls[0]).Checked);
		showSystemObjects.Checked = !showSystemObjects.Checked;
	}
}
