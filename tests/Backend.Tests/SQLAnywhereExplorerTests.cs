/*
 * Keeps one STA thread as the IDE's UI thread for the whole run: the static constructor starts it,
 * registers the data source and editor under the host's registry root, and sites the package. Run
 * queues an action on that thread and blocks until it ends, rethrowing its error. Explorer tests
 * run entirely inside Run: they open the explorer through menu commands, add connections through
 * the dialog answered by WhenShown, and check both the tree and the connections saved in the
 * registry. Each test deletes the connections it adds.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Design;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using iAnywhere.Data.SQLAnywhere;
using iAnywhere.VSPackage.SQLAnywhere;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using Xunit;
using static Backend.Tests.SQLAnywhereDesignerTests;
using SAConnection = iAnywhere.Data.SQLAnywhere.SAConnection;

namespace Backend.Tests
{
	// 007's package sited on the IDE stand-in (stubs/VisualStudioHost), with its data source and editor
	// registered as an install leaves them, on one thread that stays the IDE's UI thread.
	static class SitedPackage
	{
		/// <summary>
		/// Actions run one at a time, in the order they were added, on the single consuming thread.
		/// </summary>
		static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
		internal static SAPackage Package;

		static SitedPackage()
		{
			// The registry is switched before anything below writes to it.
			TestEnvironment.UsePrivateRegistry();
			// The thread and the siting touch no static of this class, which is still being made.
			BlockingCollection<Action> queue = work;
			// A background thread doesn't keep the process alive if the queue is never completed.
			var thread = new Thread(() => { foreach (Action act in queue.GetConsumingEnumerable()) act(); }) { IsBackground = true };
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			SAPackage package = null;
			// The package goes into a local first and becomes visible through Package only after
			// SetSite has finished; Run blocks until then.
			Run(() =>
			{
				var host = new VisualStudio.Host();
				SQLAnywhereExplorerTests.Register(host.Dte.RegistryRoot);
				package = new SAPackage();
				((IVsPackage)package).SetSite(host);
				Assert.NotNull(package.DTE);
			});
			Package = package;
			// The IDE's windows close when the run ends.
			AppDomain.CurrentDomain.DomainUnload += delegate { queue.Add(Application.ExitThread); queue.CompleteAdding(); };
		}

		/// <summary>
		/// done is set even when act throws, so the caller never hangs; the error is rethrown on
		/// the caller with the original as inner exception. An action already on the UI thread must
		/// not call Run, because the wait would then block the only consumer.
		/// </summary>
		internal static void Run(Action act)
		{
			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				work.Add(() => {
					try { act(); }
					catch (Exception e) { error = e; }
					finally
					{
						done.Set();
					}
				});
				done.Wait();
			}
			if (error != null) throw new Exception(error.Message, error);
		}
	}

	public class SQLAnywhereExplorerTests
	{
		// What an install leaves: the package's data source and its editor's file extension.
		internal static void Register(string registryRoot)
		{
			// The data source key sits under the package GUID in braces, with the assembly's full
			// name and the factory's type name.
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(registryRoot + @"\Packages\" + GuidList.guidVSPackagePkg.ToString("B") + @"\DataSources\SQL Anywhere"))
			{
				key.SetValue("CodeBase", typeof(SAPackage).Assembly.FullName);
				key.SetValue("DataObjectFactory", typeof(SADataObjectFactory).FullName);
			}
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(registryRoot + @"\Editors\" + GuidList.guidEditorFactory.ToString("B") + @"\Extensions"))
				key.SetValue("saqr", 0x28);
		}

		static void Command(uint id)
		{
			// Commands are found by the package's command set GUID and the given id, and invoked
			// directly.
			var commands = (IMenuCommandService)((IServiceProvider)SitedPackage.Package).GetService(typeof(IMenuCommandService));
			commands.FindCommand(new CommandID(GuidList.guidVSPackageCmdSet, Convert.ToInt32(id))).Invoke();
		}

		// The explorer's tree, through the explorer command, with what the installers' tests remove
		// registered again.
		static SETreeNodeConnections Explorer()
		{
			Register(((EnvDTE._DTE)SitedPackage.Package.DTE).RegistryRoot);
			// The explorer command shows the tool window, so its tree exists before Connections is
			// read.
			Command(PkgCmdIDList.mnuCmdTSSaExp);
			return SitedPackage.Package.SAExplorerToolWindow.SAExplorer.Connections;
		}

		static SETreeNodeConnection AddConnection(string connectionString)
		{
			SETreeNodeConnections connections = Explorer();
			// Only when the count grows is the last node taken as the new connection; a refused
			// connection yields null.
			int before = connections.Nodes.Count;
			WhenShown<ConnectionStringForm>(dialog => {
				All(dialog).OfType<TextBox>().First().Text = connectionString;
				((Button)dialog.AcceptButton).PerformClick();
			});
			Command(PkgCmdIDList.menuSAExpTBBAddCnn);
			return connections.Nodes.Count > before ? (SETreeNodeConnection)connections.Nodes[connections.Nodes.Count - 1] : null;
		}

		/// <summary>
		/// Each saved connection is a registry subkey named by the node's Id.
		/// </summary>
		static RegistryKey Saved(SETreeNodeConnection node) => Utility.OpenConnectionsSubKey(SitedPackage.Package.DTE).OpenSubKey(node.Id);

		[Fact]
		public void CommandsShowTheExplorerAndAddASavedConnection() => SitedPackage.Run(() =>
		{
			Assert.Equal("Data Connections", Explorer().Text);
			SETreeNodeConnection node = AddConnection(TestEnvironment.ConnectionString);
			Assert.True(node.Connection.IsOpen());
			Assert.Equal(node.Text, Saved(node).GetValue("DisplayName"));
			// An opened connection gets its three category nodes, and its saved DisplayName
			// matches the node text.
			Assert.Equal(new[] { "Tables", "Views", "Procedures" }, node.Nodes.Cast<TreeNode>().Select(n => n.Text));
			node.OnMenuClick(SEContextMenuItem.DeleteConnection);
		});

		[Fact]
		public void TreeFiltersExpandsRetrievesDataRenamesAndDeletes() => SitedPackage.Run(() =>
		{
			using (var conn = new SAConnection(TestEnvironment.ConnectionString))
			{
				conn.Open();
				foreach (string sql in new[] { "DROP SCHEMA IF EXISTS explorer_tests CASCADE", "CREATE SCHEMA explorer_tests",
						"CREATE TABLE explorer_tests.tenant (id INTEGER PRIMARY KEY, name VARCHAR(40))", "INSERT INTO explorer_tests.tenant VALUES (1, 'Ada'), (2, 'Grace')" })
					new SACommand(sql, conn).ExecuteNonQuery();
			}
			SETreeNodeConnection node = AddConnection(TestEnvironment.ConnectionString);
			// Only the explorer_tests owner stays checked, so the Tables node then holds the
			// single table.
			WhenShown<FilterForm>(dialog => {
				CheckedListBox owners = All(dialog).OfType<CheckedListBox>().First();
				for (int i = 0; i < owners.Items.Count; i++)
					owners.SetItemChecked(i, owners.Items[i].ToString() == "explorer_tests");
				((Button)dialog.AcceptButton).PerformClick();
			});
			node.OnMenuClick(SEContextMenuItem.Filter);
			TreeNode tables = node.Nodes[0];
			tables.Expand();
			var table = (SETreeNode)tables.Nodes.Cast<TreeNode>().Single();
			table.Expand();
			// A column node's text starts with the column name followed by details after a space,
			// so only the first word is compared.
			Assert.Equal(new[] { "id", "name" }, table.Nodes.Cast<TreeNode>().Select(n => n.Text.Split(' ')[0]));

			table.OnMenuClick(SEContextMenuItem.RetrieveData);
			// Retrieve Data opens its results form without blocking, so it is the last open form,
			// titled with owner and table.
			Form results = Application.OpenForms.Cast<Form>().Last();
			Assert.Equal("explorer_tests.tenant", results.Text);
			DataTable rows = ((DataSet)All(results).OfType<DataGrid>().Single().DataSource).Tables[0];
			Assert.Equal(new object[] { 2, "Grace" }, rows.Rows[1].ItemArray);
			results.Close();

			// A whitespace-only label is refused, while a new name is accepted and saved as
			// DisplayName.
			Assert.False(node.AfterLabelEdit("  "));
			Assert.True(node.AfterLabelEdit("rentals"));
			Assert.Equal("rentals", Saved(node).GetValue("DisplayName"));
			node.OnMenuClick(SEContextMenuItem.CloseConnection);
			Assert.False(node.Connection.IsOpen());
			// The id is kept because deletion removes both the tree node and its registry subkey.
			string id = node.Id;
			node.OnMenuClick(SEContextMenuItem.DeleteConnection);
			Assert.Null(node.TreeView);
			Assert.Null(Utility.OpenConnectionsSubKey(SitedPackage.Package.DTE).OpenSubKey(id));
		});

		[Fact]
		public void ExplorerOpenedAgainKeepsAFilterAndListsAConnectionThatFailsToOpen() => SitedPackage.Run(() =>
		{
			SETreeNodeConnection filtered = AddConnection(TestEnvironment.ConnectionString);
			WhenShown<FilterForm>(dialog => {
				CheckedListBox owners = All(dialog).OfType<CheckedListBox>().First();
				for (int i = 0; i < owners.Items.Count; i++)
					owners.SetItemChecked(i, i == 0);
				((Button)dialog.AcceptButton).PerformClick();
			});
			filtered.OnMenuClick(SEContextMenuItem.Filter);
			// A saved connection whose password the server now refuses.
			SETreeNodeConnection refused = AddConnection(TestEnvironment.ConnectionString);
			// The saved connection string is overwritten so that a reloaded explorer reads the
			// refused password.
			using (RegistryKey key = Utility.OpenConnectionSubKey(SitedPackage.Package.DTE, refused.Id))
				key.SetValue("ConnectionString", TestEnvironment.ConnectionString.Replace("PWD=sql", "PWD=wrong"));

			// A new explorer rebuilds its nodes from the registry, keyed here by Id; the filter
			// comes back, and loading the refused connection leaves it closed without throwing.
			var again = new SAExplorer(SitedPackage.Package).Connections.Nodes.Cast<SETreeNodeConnection>().ToDictionary(node => node.Id);
			Assert.Single(again[filtered.Id].OwnersFilter);
			Assert.Equal(filtered.OwnersFilter, again[filtered.Id].OwnersFilter);
			again[refused.Id].Load();
			Assert.False(again[refused.Id].Connection.IsOpen());
			filtered.OnMenuClick(SEContextMenuItem.DeleteConnection);
			refused.OnMenuClick(SEContextMenuItem.DeleteConnection);
		});

		[Fact]
		public void AConnectionThatFailsToOpenKeepsTheDialogAndAddsNothing() => SitedPackage.Run(() =>
		{
			string message = null;
			SETreeNodeConnections connections = Explorer();
			int before = connections.Nodes.Count;
			WhenShown<ConnectionStringForm>(dialog => {
				All(dialog).OfType<TextBox>().First().Text = TestEnvironment.ConnectionString.Replace("PWD=sql", "PWD=wrong");
				((Button)dialog.AcceptButton).PerformClick();
				// After the refused accept the dialog stays open and shows a message, and no node
				// is added.
				message = All(dialog).OfType<Label>().Last(l => l.Text.Length > 0).Text;
			});
			Command(PkgCmdIDList.menuSAExpTBBAddCnn);
			Assert.Contains("password", message);
			Assert.Equal(before, connections.Nodes.Count);
		});

		[Fact]
		public void OptionsPageWritesWhatTheNextPageReads() => SitedPackage.Run(() =>
		{
			var page = new VSPROPSHEETPAGE[1];
			Guid general = GuidList.guidOptionsPageGeneral;
			CheckBox ShowSystemObjects()
			{
				((IVsPackage)SitedPackage.Package).GetPropertyPage(ref general, page);
				return All(Control.FromHandle(page[0].hwndDlg)).OfType<CheckBox>().First();
			}
			Assert.False(ShowSystemObjects().Checked);
			ShowSystemObjects().Checked = true;
			try { Assert.True(PackageOptions.ShowSystemObjects && ShowSystemObjects().Checked); }
			finally { PackageOptions.ShowSystemObjects = false; }
			Guid unknown = Guid.NewGuid();
			// A page GUID the package doesn't know is refused with NotSupportedException.
			Assert.Throws<NotSupportedException>(() => ((IVsPackage)SitedPackage.Package).GetPropertyPage(ref unknown, page));
		});
	}
}
