/*
 * Exercises the data adapter designer's four verbs on an adapter held in a design container,
 * answering each dialog from an Application.Idle handler that is registered before the verb opens
 * it. The dialogs run modal message loops, so the whole run happens on a separate STA thread and
 * any failure is rethrown on the test thread. The verbs build on one another: configuring sets the
 * select command, which preview, dataset generation and the data form then use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Linq;
using System.Windows.Forms;
using iAnywhere.Data.SQLAnywhere;
using iAnywhere.VSIntegration.SQLAnywhere;
using Xunit;

namespace Backend.Tests
{
	// 009's data adapter designer: its verbs on an adapter in a designer's container, their dialogs
	// driven as a user would.
	public class SQLAnywhereDesignerTests
	{
		/// <summary>
		/// DbDataAdapter is abstract, so this empty subclass gives the designer a concrete adapter.
		/// </summary>
		class RentalAdapter : DbDataAdapter { }

		/// <summary>
		/// Depth-first: each control comes before its descendants, so nested fields are found in
		/// the order their Controls collections give.
		/// </summary>
		internal static IEnumerable<Control> All(Control root) => root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

		// Runs act on the dialog of type T once it shows and takes clicks.
		internal static void WhenShown<T>(Action<T> act) where T : Form
		{
			// The handler starts as null so the lambda can unsubscribe itself; it waits until a T
			// is open and its accept button can be selected, then runs act exactly once.
			EventHandler idle = null;
			idle = (sender, e) => {
				T form = Application.OpenForms.OfType<T>().FirstOrDefault();
				if (form == null || !((Control)form.AcceptButton).CanSelect) return;
				Application.Idle -= idle;
				try
				{
					act(form);
				}

				finally
				{
					// A dialog that its driver didn't end would block the test.
					if (form.Visible) form.Close();
				}
			};
			Application.Idle += idle;
		}

		// The dialogs' message loops run on a thread of their own.
		static void OnUIThread(Action act)
		{
			Exception error = null;
			// An exception on the other thread would not reach the test, so it is caught there and
			// rethrown after Join, with the original kept as the inner exception.
			var thread = new System.Threading.Thread(() => { try { act(); } catch (Exception e) { error = e; } });
			thread.SetApartmentState(System.Threading.ApartmentState.STA);
			thread.Start();
			thread.Join();
			if (error != null) throw new Exception(error.Message, error);
		}

		[Fact]
		public void AdapterVerbsConfigurePreviewAndGenerateADataSet() => OnUIThread(RunVerbs);

		static void RunVerbs()
		{
			using (var conn = new SAConnection(TestEnvironment.ConnectionString))
			{
				conn.Open();
				new SACommand("drop table if exists designer_rental; create table designer_rental (id int primary key, tenant varchar(40)); " +
					"insert into designer_rental values (1, 'Ada'), (2, 'Grace')", conn).ExecuteNonQuery();
			}
			var container = new Container();
			var adapter = new RentalAdapter();
			container.Add(adapter, "adapter1");
			var designer = new DataAdapterDesigner();
			designer.Initialize(adapter);
			// The verb indices used below depend on this order: 0 configures, 1 designs the form,
			// 2 generates the DataSet and 3 previews.
			Assert.Equal(new[] { "Configure Data Adapter...", "Design Data Form...", "Generate DataSet...", "Preview Data..." },
				designer.Verbs.Cast<DesignerVerb>().Select(v => v.Text));

			string status = null;
			// The first text box takes the connection string and the second the query; accepting
			// the unknown column leaves the status naming it, and the valid query then sets the
			// select command.
			WhenShown<DataAdapterWizard>(wizard => {
				TextBox[] fields = All(wizard).OfType<TextBox>().ToArray();
				fields[0].Text = TestEnvironment.ConnectionString;
				fields[1].Text = "SELECT nothing FROM designer_rental";
				((Button)wizard.AcceptButton).PerformClick();
				status = All(wizard).OfType<Label>().Last(l => l.Text.Length > 0).Text;
				fields[1].Text = "SELECT id, tenant FROM designer_rental ORDER BY id";
				((Button)wizard.AcceptButton).PerformClick();
			});
			designer.Verbs[0].Invoke();
			Assert.Contains("nothing", status);
			Assert.Equal("SELECT id, tenant FROM designer_rental ORDER BY id", adapter.SelectCommand.CommandText);

			int rows = 0;
			WhenShown<PreviewDataForm>(preview => { rows = preview.Table.Rows.Count; preview.Close(); });
			designer.Verbs[3].Invoke();
			Assert.Equal(2, rows);

			WhenShown<GenerateDataSetForm>(generate => ((Button)generate.AcceptButton).PerformClick());
			designer.Verbs[2].Invoke();
			// Generating the DataSet adds it to the container under the name DataSet1.
			var set = (System.Data.DataSet)container.Components["DataSet1"];
			Assert.Equal(new[] { "id", "tenant" }, set.Tables[0].Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));

			Form dataForm = null;
			WhenShown<DataBindingForm>(form => { ((Button)form.AcceptButton).PerformClick(); dataForm = form.DataForm; });
			designer.Verbs[1].Invoke();
			// The data form is returned unshown; once shown, its single layout panel binds the
			// first row, id 1 and Ada.
			dataForm.Show();
			Assert.Equal(new[] { "1", "Ada" }, All(dataForm).OfType<TableLayoutPanel>().Single().Controls.OfType<TextBox>().Select(t => t.Text));
			dataForm.Close();
		}
	}
}
