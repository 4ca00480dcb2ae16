using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;
using iAnywhere.Data.SQLAnywhere;

namespace iAnywhere.VSIntegration.SQLAnywhere
{
	/// <summary>
	/// A dialog of fields in a column, with OK and Cancel; OK runs Accept, and an exception keeps
	/// the dialog open with its message. The designers' dialogs and the explorer's (007) are ones.
	/// </summary>
	public class FieldsDialog : Form
	{
		protected readonly FlowLayoutPanel Panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
		protected readonly Label Status = new Label { AutoSize = true };

		protected FieldsDialog(string title, Size size)
		{
			Text = title;
			ClientSize = size;
			Controls.Add(Panel);
			var ok = new Button { Text = "OK" };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			ok.Click += delegate {
				try
				{
					Accept();
					DialogResult = DialogResult.OK;
				}
				catch (Exception ex)
				{
					Status.Text = ex.Message;
				}
			};
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
			buttons.Controls.AddRange(new Control[] { cancel, ok, Status });
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		// A labelled field, as wide as the dialog allows.
		protected T AddField<T>(string label, T field) where T : Control
		{
			Panel.Controls.Add(new Label { Text = label, AutoSize = true });
			field.Width = ClientSize.Width - 40;
			Panel.Controls.Add(field);
			return field;
		}

		// What OK does; an exception keeps the dialog open with its message.
		protected virtual void Accept() { }
	}

	/// <summary>
	/// The dialogs that DataAdapterDesigner's verbs open on a data adapter component.
	/// </summary>
	public class DataAdapterDialog : FieldsDialog
	{
		protected readonly IDbDataAdapter Adapter;

		protected DataAdapterDialog(IComponent component, string title) : base(Strings.GetString(title), new Size(520, 360))
		{
			Adapter = (IDbDataAdapter)component;
		}

		protected Control Add(string label, Control field) => AddField(Strings.GetString(label), field);

		// The adapter's result set: its schema, or its rows too.
		protected DataTable Read(bool withRows)
		{
			var set = new DataSet();
			if (withRows) Adapter.Fill(set); else Adapter.FillSchema(set, SchemaType.Mapped);
			return set.Tables.Count > 0 ? set.Tables[0] : new DataTable();
		}
	}

	/// <summary>
	/// Configure Data Adapter: its connection and SELECT statement, checked against the database.
	/// </summary>
	public class DataAdapterWizard : DataAdapterDialog
	{
		readonly TextBox _connection, _select;

		public DataAdapterWizard(IComponent component) : base(component, "ConfigAdapter")
		{
			IDbCommand select = Adapter.SelectCommand;
			_connection = (TextBox)Add("EnterConnProps", new TextBox { Text = select?.Connection?.ConnectionString ?? "" });
			_select = (TextBox)Add("EnterSQL", new TextBox { Text = select?.CommandText ?? "", Multiline = true, Height = 120 });
		}

		protected override void Accept()
		{
			var command = new SACommand(_select.Text, new SAConnection(_connection.Text));
			command.Connection.Open();
			try
			{
				command.ExecuteReader(CommandBehavior.SchemaOnly).Close();
			}
			finally
			{
				command.Connection.Close();
			}
			Adapter.SelectCommand = command;
		}
	}

	/// <summary>
	/// Generate DataSet: a DataSet of the adapter's schema, added to the designer's container.
	/// </summary>
	public class GenerateDataSetForm : DataAdapterDialog
	{
		readonly TextBox _name;

		public GenerateDataSetForm(IComponent component) : base(component, "GenerateDataSet")
		{
			_name = (TextBox)Add("EnterNameForDataSet", new TextBox { Text = "DataSet1" });
		}

		public DataSet DataSet { get; private set; }

		protected override void Accept()
		{
			var set = new DataSet(_name.Text);
			((DbDataAdapter)Adapter).FillSchema(set, SchemaType.Mapped);
			((IComponent)Adapter).Site?.Container.Add(set, _name.Text);
			DataSet = set;
		}
	}

	/// <summary>
	/// Preview Data: the adapter's rows in a grid.
	/// </summary>
	public class PreviewDataForm : DataAdapterDialog
	{
		public PreviewDataForm(IComponent component) : base(component, "PreviewData")
		{
			Table = Read(true);
			Add("Rows", new Label { Text = Table.Rows.Count.ToString(), AutoSize = true });
			Add("DataSetColumns", new DataGridView { DataSource = Table, Height = 220, ReadOnly = true });
		}

		public DataTable Table { get; }
	}

	/// <summary>
	/// Design Data Form: per column of the adapter, its label and kind of control; OK builds a
	/// form with those controls bound to the adapter's rows.
	/// </summary>
	public class DataBindingForm : DataAdapterDialog
	{
		readonly DataTable _columns = new DataTable();

		public DataBindingForm(IComponent component) : base(component, "DesignDataForm")
		{
			_columns.Columns.Add(Strings.GetString("DataColumn"));
			_columns.Columns.Add(Strings.GetString("LabelText"));
			_columns.Columns.Add(Strings.GetString("ControlType"));
			foreach (DataColumn column in Read(false).Columns)
				_columns.Rows.Add(column.ColumnName, column.ColumnName, column.DataType == typeof(bool) ? "CheckBox" : "TextBox");
			Add("DataSetColumns", new DataGridView { DataSource = _columns, Height = 220 });
		}

		public Form DataForm { get; private set; }

		protected override void Accept()
		{
			var binding = new BindingSource { DataSource = Read(true) };
			var form = new Form { Text = Text };
			var fields = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };
			foreach (DataRow row in _columns.Rows)
			{
				Control field = (string)row[2] == "CheckBox" ? (Control)new CheckBox() : new TextBox();
				field.DataBindings.Add(field is CheckBox ? "Checked" : "Text", binding, (string)row[0], true);
				fields.Controls.Add(new Label { Text = (string)row[1], AutoSize = true });
				fields.Controls.Add(field);
			}
			form.Controls.Add(fields);
			form.Controls.Add(new BindingNavigator(binding) { Dock = DockStyle.Bottom });
			DataForm = form;
		}
	}
}
