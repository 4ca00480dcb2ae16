/*
 * Defines the SQL Anywhere explorer's small dialogs and its General options page. It also defines
 * the read-only objects shown in the properties window and the components created when an object
 * is dropped on a designer. The dialogs build on FieldsDialog through Add, which places a labeled
 * control and returns it. Each dialog overrides Accept to check its input and publishes the result
 * in a property set only there. The options page copies PackageOptions into its controls once,
 * then writes every value back whenever any control changes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace iAnywhere.VSPackage.SQLAnywhere
{
	/// <summary>
	/// The explorer's dialogs: 009's dialog of fields, at the explorer's size.
	/// </summary>
	internal class ExplorerDialog : iAnywhere.VSIntegration.SQLAnywhere.FieldsDialog
	{
		/// <summary>
		/// Every explorer dialog gets the same fixed size; subclasses supply only the title.
		/// </summary>
		protected ExplorerDialog(string title) : base(title, new Size(420, 300))
		{
		}

		/// <summary>
		/// Returns the field with its own type, so subclasses keep a typed reference to the control
		/// they added.
		/// </summary>
		protected T Add<T>(string label, T field) where T : Control => AddField(label, field);
	}

	/// <summary>
	/// A connection string, checked by opening a connection with it.
	/// </summary>
	internal class ConnectionStringForm : ExplorerDialog
	{
		private readonly TextBox _connectionString;

		public ConnectionStringForm() : base(Strings.GetString(Strings.AddConnection))
		{
			_connectionString = Add("Connection string:", new TextBox());
		}

		public string ConnectionStringValue { get; private set; }

		public void InitConnectionProperties(string connStr)
		{
			// A null connection string shows as an empty box.
			_connectionString.Text = connStr ?? "";
		}

		protected override void Accept()
		{
			// The connection is opened and disposed at once. If Open throws, ConnectionStringValue
			// keeps its previous value.
			using (var conn = new iAnywhere.Data.SQLAnywhere.SAConnection(_connectionString.Text))
				conn.Open();
			ConnectionStringValue = _connectionString.Text;
		}
	}

	/// <summary>
	/// One of the registered data sources.
	/// </summary>
	internal class SelectDataSourceForm : ExplorerDialog
	{
		private readonly ListBox _sources;

		public SelectDataSourceForm(SAPackage package) : base(Strings.GetString(Strings.AddConnection))
		{
			_sources = Add("Data source:", new ListBox { Height = 160 });
			// The items are the DataSourceInfo objects themselves; DisplayMember shows their Name,
			// while SelectedItem still returns the object.
			foreach (DataSourceInfo info in Utility.GetDataSources(package.DTE))
				_sources.Items.Add(info);
			_sources.DisplayMember = "Name";
			// Preselects the first source, so Accept has a selection whenever the list is not
			// empty.
			if (_sources.Items.Count > 0)
				_sources.SelectedIndex = 0;
		}

		public DataSourceInfo DataSourceInfo { get; private set; }

		protected override void Accept()
		{
			// With no selection this throws InvalidOperationException instead of storing null.
			DataSourceInfo = (DataSourceInfo)_sources.SelectedItem ?? throw new InvalidOperationException("No data source is selected.");
		}
	}

	/// <summary>
	/// The owners whose objects a connection shows, from its database's users.
	/// </summary>
	internal class FilterForm : ExplorerDialog
	{
		private readonly CheckedListBox _owners;

		public FilterForm(Connection connection, string[] selectedOwners) : base(Strings.GetString(Strings.FilterObjectByOwner))
		{
			_owners = Add("Owners:", new CheckedListBox { Height = 200, CheckOnClick = true });
			foreach (object user in connection.GetDefaultUsers())
			{
				string id = ((User)user).Id;
				// A null selectedOwners checks every user; otherwise only users whose Id appears
				// in the array start checked.
				_owners.Items.Add(id, selectedOwners == null || Array.IndexOf(selectedOwners, id) >= 0);
			}
		}

		public string[] SelectedOwners { get; private set; }

		protected override void Accept()
		{
			// The items are the Id strings added in the constructor, so the copy converts to
			// string[] without a cast failure.
			var owners = new ArrayList(_owners.CheckedItems);
			SelectedOwners = (string[])owners.ToArray(typeof(string));
		}
	}

	/// <summary>
	/// The General options page: what the explorer shows and what dropping an object generates
	/// (PackageOptions), saved as each value changes.
	/// </summary>
	internal class OptionsPageGeneral : UserControl
	{
		private readonly CheckBox _showSystemObjects = new CheckBox { Text = "Show system objects", AutoSize = true };
		private readonly CheckBox _limitResults = new CheckBox { Text = "Limit query results to", AutoSize = true };
		/// <summary>
		/// MaxRows must lie between 1 and 1000000, because NumericUpDown throws
		/// ArgumentOutOfRangeException when Value is set outside its range, and LoadOptions sets it
		/// directly.
		/// </summary>
		private readonly NumericUpDown _maxRows = new NumericUpDown { Minimum = 1, Maximum = 1000000 };
		private readonly CheckBox _sortByOwner = new CheckBox { Text = "Sort objects by owner", AutoSize = true };
		private readonly CheckBox _tableMappings = new CheckBox { Text = "Generate table mappings", AutoSize = true };
		private readonly CheckBox _adapterCommands = new CheckBox { Text = "Generate data adapter commands", AutoSize = true };
		private readonly CheckBox _userInterface = new CheckBox { Text = "Generate user interface", AutoSize = true };

		public OptionsPageGeneral(SAPackage package)
		{
			var fields = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
			fields.Controls.AddRange(new Control[] { _showSystemObjects, _limitResults, _maxRows, _sortByOwner, _tableMappings, _adapterCommands, _userInterface });
			Controls.Add(fields);
			// Options are loaded before the change handlers are attached, so filling the controls
			// does not write them straight back.
			LoadOptions();
			foreach (Control field in fields.Controls)
			{
				if (field is CheckBox box)
					box.CheckedChanged += (sender, e) => SaveOptions();
				else
					((NumericUpDown)field).ValueChanged += (sender, e) => SaveOptions();
			}
		}

		public void LoadOptions()
		{
			_showSystemObjects.Checked = PackageOptions.ShowSystemObjects;
			_limitResults.Checked = PackageOptions.LimitQueryResults;
			_maxRows.Value = PackageOptions.MaxRows;
			_sortByOwner.Checked = PackageOptions.SortByOwner;
			_tableMappings.Checked = PackageOptions.GenerateTableMappings;
			_adapterCommands.Checked = PackageOptions.GenerateAdapterCommands;
			_userInterface.Checked = PackageOptions.GenerateUserInterface;
		}

		public void SaveOptions()
		{
			PackageOptions.ShowSystemObjects = _showSystemObjects.Checked;
			PackageOptions.LimitQueryResults = _limitResults.Checked;
			PackageOptions.MaxRows = (int)_maxRows.Value;
			PackageOptions.SortByOwner = _sortByOwner.Checked;
			// SortByObject is always written as the opposite of SortByOwner, so the two never hold
			// together.
			PackageOptions.SortByObject = !_sortByOwner.Checked;
			PackageOptions.GenerateTableMappings = _tableMappings.Checked;
			PackageOptions.GenerateAdapterCommands = _adapterCommands.Checked;
			PackageOptions.GenerateUserInterface = _userInterface.Checked;
		}
	}

	/// <summary>
	/// What the properties window shows of a table, view or procedure.
	/// </summary>
	internal class DataObjectProperties
	{
		public DataObjectProperties(string name, string owner, string type)
		{
			Name = name;
			Owner = owner;
			Type = type;
		}

		/// <summary>
		/// ReadOnly(true) makes the property grid show these values without letting them be edited.
		/// </summary>
		[ReadOnly(true)] public string Name { get; }
		[ReadOnly(true)] public string Owner { get; }
		[ReadOnly(true)] public string Type { get; }
	}

	/// <summary>
	/// What the properties window shows of a folder of the explorer.
	/// </summary>
	internal class DatabaseObjectFolderProperties
	{
		public DatabaseObjectFolderProperties(string name, string type)
		{
			Name = name;
			Type = type;
		}

		[ReadOnly(true)] public string Name { get; }
		[ReadOnly(true)] public string Type { get; }
	}

	/// <summary>
	/// Dropping a table, view or procedure on a designer: a connection and a data adapter whose
	/// SELECT (or procedure call) reads the object, named after it.
	/// </summary>
	internal class SADragDropSupport : DragDropSupport
	{
		public SADragDropSupport(Language lang, CodeGenerationOptions options, EnvDTE.DTE dte, IDesignerHost host, DataObject dataObject)
			: base(lang, options, dte, host, dataObject)
		{
		}

		public override IComponent[] CreateComponents()
		{
			// Both components are created through the designer host so they are sited on the
			// design surface, and the command is tied to the new connection.
			var conn = (iAnywhere.Data.SQLAnywhere.SAConnection)Host.CreateComponent(typeof(iAnywhere.Data.SQLAnywhere.SAConnection));
			conn.ConnectionString = DataObject.Connection.ConnectionString;
			var command = (iAnywhere.Data.SQLAnywhere.SACommand)Host.CreateComponent(typeof(iAnywhere.Data.SQLAnywhere.SACommand));
			command.Connection = conn;
			if (DataObject is Procedure)
			{
				command.CommandType = CommandType.StoredProcedure;
				// A procedure is called by its OwnerName, with the command type set to
				// StoredProcedure.
				command.CommandText = DataObject.OwnerName;
			}
			else
				command.CommandText = "SELECT * FROM \"" + Utility.EscapeQuotationMarks('"', DataObject.Owner) + "\".\"" + Utility.EscapeQuotationMarks('"', DataObject.Name) + "\"";
			// The connection comes first in the array, then the command.
			return new IComponent[] { conn, command };
		}
	}
}
