/*
 * Builds the database-explorer tree under one saved connection: a connection node, folder nodes
 * for tables, views and procedures, and leaf nodes for columns and parameters. Each folder and
 * object node starts with a hidden placeholder child, and its Load override opens the connection,
 * asks the connection node for objects filtered by its owner list, adds child nodes, then removes
 * the placeholder. The connection node keeps that owner list in its registry subkey, named by the
 * node's Id, as a comma-separated "Owners" value. Renaming the node moves its settings to a new
 * Id.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Microsoft.Win32;
using Microsoft.VisualStudio.CommandBars;

using EnvDTE;

using iAnywhere.Data.AsaClient;
using iAnywhere.VSIntegration.AsaClient;

namespace iAnywhere.VSPackage.AsaClient
{
    /// <summary>
    /// Root node for one connection; its children are only the object folders that the connection
    /// reports support for.
    /// </summary>
    internal class SETreeNodeConnection : SETreeNode
    {
        /// <summary>
        /// Owner names used to filter the table, view and procedure lists; read from the registry
        /// or taken from the connection's default users.
        /// </summary>
        private string[] _ownersFilter = null;
        private DataSourceInfo _dataSourceInfo = null;

        public SETreeNodeConnection(SAPackage package, Connection conn, DataSourceInfo dataSourceInfo)
            : base(conn.Name, SETreeNodeImage.ConnectionClosed, SETreeNodeImage.ConnectionClosed, package, conn)
        {
            _dataSourceInfo = dataSourceInfo;
            SETreeNodeTables tables;
            SETreeNodeViews views;
            SETreeNodeProcedures procs;

            this.MenuItems = new SEContextMenuItem[] { 
                SEContextMenuItem.Filter, SEContextMenuItem.Separator,
                SEContextMenuItem.Refresh, SEContextMenuItem.Separator,
                SEContextMenuItem.DeleteConnection, SEContextMenuItem.Separator,
                SEContextMenuItem.CloseConnection, SEContextMenuItem.Separator,
                SEContextMenuItem.Properties };
            this.DataObject = conn;
            this.Editable = true;
            // Registers the connection with the package as soon as the node exists, before it is
            // opened.
            this.Package.DBConnections.Add(DataObject);
            if (conn.SupportDataObject(DataObjectType.Table))
            {
                tables = new SETreeNodeTables(Package);
                this.Nodes.Add(tables);
            }
            if (conn.SupportDataObject(DataObjectType.View))
            {
                views = new SETreeNodeViews(Package);
                this.Nodes.Add(views);
            }
            if (conn.SupportDataObject(DataObjectType.Procedure))
            {
                procs = new SETreeNodeProcedures(Package);
                this.Nodes.Add(procs);
            }

			// Load the owner filter
			if (this.Id != null)
			{
				RegistryKey key = Utility.OpenConnectionSubKey( Package.DTE, this.Id );
				if (key != null)
				{
					string owners = Utility.GetRegistryKeyStringValue( key, "Owners" );
					if (owners.Length > 0)
					{
						// A stored value such as "a,b" becomes the two owners "a" and "b",
						// matching the format SaveOwners writes.
						_ownersFilter = owners.Split( ',' );
					}
				}
			}
			// With no saved non-empty filter, the connection's default users become the filter;
			// their Ids fill an array of the same length.
			if (_ownersFilter == null || _ownersFilter.Length < 1)
			{
				object[] owners = conn.GetDefaultUsers();
				_ownersFilter = new string[ owners.Length ];
				for (int k = 0; k < _ownersFilter.Length; ++k)
				{
					_ownersFilter[k] = ((User)owners[k]).Id;
				}
			}
        }
        public DataSourceInfo DataSourceInfo
        {
            get { return _dataSourceInfo; }
            set { _dataSourceInfo = value; }
        }

        /// <summary>
        /// Loading a connection node only opens the connection; the folder children were already
        /// created in the constructor.
        /// </summary>
        public override void Load()
        {
            if (!Loaded)
            {
                // Loaded is set before the attempt, so if OpenConnection throws, the error is
                // shown and later calls do not try again.
                Loaded = true;
                try
                {
                    OpenConnection();
                }
                catch (Exception ex)
                {
                    EnvDTEUtility.DisplayError(Package.DTE, ex);
                }
            }
        }
        public override void OnMenuClick(SEContextMenuItem menuItem)
        {
            if (menuItem == SEContextMenuItem.Refresh)
            {
                ReloadChildren();
            }
            else if (menuItem == SEContextMenuItem.Filter)
            {
                // The connection is opened before the dialog, because FilterForm is given the live
                // Connection along with the current owners.
                OpenConnection();
                FilterForm form = new FilterForm(Connection, _ownersFilter);
                DialogResult ret = form.ShowDialog(VSMainWin.CreateInstance(this.Package.DTE));
                if (ret == DialogResult.OK)
                {
					// On OK, the new owners are stored and persisted, and the children are
					// reloaded so the folders enumerate again with the new filter.
					_ownersFilter = form.SelectedOwners;
					SaveOwners();
                    ReloadChildren();
                }
            }
            else if (menuItem == SEContextMenuItem.DeleteConnection)
            {
                // Deletion removes the saved settings subtree, closes the connection, and detaches
                // the node and its children from the tree.
                RegistryKey key = Utility.OpenConnectionsSubKey(Package.DTE);
                if (key != null)
                {
                    key.DeleteSubKeyTree(Id);
                }
                this.Connection.Close();
                Nodes.Clear();
                Parent.Nodes.Remove(this);
            }
            else if (menuItem == SEContextMenuItem.CloseConnection)
            {
                Connection.Close();
                // The icon goes back to the closed image, and the properties view is refreshed to
                // match.
                ImageIndex = (int)SETreeNodeImage.ConnectionClosed;
                SelectedImageIndex = ImageIndex;
                ShowProperties(false);
            }
            else
            {
                base.OnMenuClick(menuItem);
            }
        }
        public override bool IsMenuItemEnabled(SEContextMenuItem menuItem)
        {
            if (menuItem == SEContextMenuItem.CloseConnection)
            {
                // Close is offered only while the connection is actually open; other items follow
                // the base rules.
                return Connection.IsOpen();
            }
            return base.IsMenuItemEnabled(menuItem);
        }

        public Connection Connection
        {
            get { return DataObject as Connection; }
        }
        /// <summary>
        /// Renaming re-saves the connection under a fresh GUID Id: the old subtree is deleted, and
        /// a new subkey gets the connection string, data source name and display name. An invalid
        /// label returns false and changes nothing.
        /// </summary>
        public override bool AfterLabelEdit(string label)
        {
            if (!IsLabelValid(label))
            {
                return false;
            }

            RegistryKey key = Utility.OpenConnectionsSubKey(Package.DTE);
            if (key != null)
            {
                key.DeleteSubKeyTree(Id);
            }
            // The trimmed label becomes both the node text and the connection's Name.
            this.Text = label.Trim();
            this.DataObject.Name = Text;
            this.Id = Guid.NewGuid().ToString();
            RegistryKey newkey = key.CreateSubKey(Id);
            if (newkey != null)
            {
                newkey.SetValue("ConnectionString", this.Connection.ConnectionString);
                newkey.SetValue("DataSource", this.DataSourceInfo.Name);
                newkey.SetValue("DisplayName", this.Text);
            }
			// SaveOwners must run after the new Id and subkey exist, because it writes to the
			// subkey for the current Id.
			SaveOwners();
			ShowProperties(false);

            return true;
        }

		public string[]	OwnersFilter
		{
			get { return _ownersFilter; }
		}
		/// <summary>
		/// Writes the filter back as one comma-joined "Owners" value, for example ["a","b"] becomes
		/// "a,b". A null or empty filter writes nothing, so any earlier stored value stays.
		/// </summary>
		private void SaveOwners()
		{
			if (_ownersFilter != null && _ownersFilter.Length > 0)
			{
				RegistryKey	key = Utility.OpenConnectionSubKey( Package.DTE, Id );
				if (key != null)
				{
					StringBuilder	sb = new StringBuilder();
					for (int k = 0; k < _ownersFilter.Length; ++k)
					{
						if (k > 0)
						{
							sb.Append( "," );
						}
						sb.Append( _ownersFilter[k].ToString() );
					}
					key.SetValue( "Owners", sb.ToString() );
				}
			}
		}
    }

    /// <summary>
    /// Base for the Tables, Views and Procedures folders; it has no data object of its own.
    /// </summary>
    internal abstract class SETreeNodeDBObjectCollection : SETreeNode
    {
        public SETreeNodeDBObjectCollection(string text, SETreeNodeImage image, SETreeNodeImage selectedImage, SAPackage package)
            : base(text, image, selectedImage, package, null)
        {
            // The placeholder child is removed by the subclass Load once the real children are
            // added.
            this.AddHiddenChild();
            this.MenuItems = SETreeNode.DefaultMenuItems;
        }
        public override object GetProperties()
        {
            return new DatabaseObjectFolderProperties(Text, Strings.GetString("DbObjectFolder"));
        }
    }
    internal class SETreeNodeTables : SETreeNodeDBObjectCollection
    {
        public SETreeNodeTables(SAPackage package) 
            : base(Strings.GetString("Tables"), SETreeNodeImage.Tables, SETreeNodeImage.Tables, package) { }
        /// <summary>
        /// Loaded is set only after enumeration succeeds, so a failed load is shown and can be
        /// retried on the next expand.
        /// </summary>
        public override void Load()
        {
            if (!this.Loaded)
            {
                this.CollapseAfterExpand = false;
                try
                {
                    OpenConnection();
                    SETreeNodeConnection connNode = GetConnectionNode();
                    // Enumeration is limited to the owners in the connection node's filter and
                    // ordered by the package's sort option.
                    object[] tables = connNode.Connection.EnumerateObjects(
						DataObjectType.Table, connNode.OwnersFilter, PackageOptions.SortDataObject);
                    if (tables != null)
                    {
                        // Each returned object is cast to Table, so the enumeration for this type
                        // must return only Table instances.
                        foreach (Table table in tables)
                        {
                            SETreeNodeTable node = new SETreeNodeTable(Package, table);
                            this.Nodes.Add(node);
                        }
                    }
                    RemoveHiddenChild();
                    this.Loaded = true;
                }
                catch (Exception ex)
                {
                    DisplayLoadingError(ex);
                }
            }
        }
    }
    /// <summary>
    /// Node for one table; SETreeNodeView reuses it for views by overriding the image, the
    /// properties and GetColumns.
    /// </summary>
    internal class SETreeNodeTable : SETreeNode
    {
        public SETreeNodeTable(SAPackage package, DataObject table)
            : base(table.Name, SETreeNodeImage.Table, SETreeNodeImage.Table, package, table)
        {
            this.AddHiddenChild();
            this.MenuItems = new SEContextMenuItem[] { SEContextMenuItem.RetrieveData, 
                SEContextMenuItem.Refresh, 
                SEContextMenuItem.Separator, 
                SEContextMenuItem.Properties };
        }
        public override object GetProperties()
        {
            return new DataObjectProperties(this.DataObject.Name, this.DataObject.Owner, Strings.GetString("Table"));
        }
        public override void Load()
        {
            if (!this.Loaded)
            {
                this.CollapseAfterExpand = false;
                try
                {
                    OpenConnection();
                    // Column loading goes through the virtual GetColumns, so the same Load serves
                    // tables and views.
                    object[] columns = GetColumns();
                    if (columns != null && columns.Length > 0)
                    {
                        foreach (Column column in columns)
                        {
                            SETreeNodeColumn node = new SETreeNodeColumn(Package, column);
                            this.Nodes.Add(node);
                        }
                    }
                    RemoveHiddenChild();
                    this.Loaded = true;
                }
                catch (Exception ex)
                {
                    DisplayLoadingError(ex);
                }
            }
        }
        /// <summary>
        /// Casts the data object to Table; a view node overrides this because its data object is a
        /// View.
        /// </summary>
        protected virtual object[] GetColumns()
        {
            return (this.DataObject as Table).GetColumns();
        }
        public override void OnMenuClick(SEContextMenuItem menuItem)
        {
            if (menuItem == SEContextMenuItem.RetrieveData)
            {
                RetrieveData();
            }
            else
            {
                base.OnMenuClick(menuItem);
            }
        }

        /// <summary>
        /// Writes a query file for this object and opens it in the editor's primary view.
        /// </summary>
        private void RetrieveData()
        {
            SETreeNodeConnection connNode = GetConnectionNode();
            // The kind is taken from the runtime class name: SETreeNodeView ends in "View" and
            // yields "View", and SETreeNodeTable yields "Table".
            string type = 
                this.GetType().Name.EndsWith("View") ? DataObjectType.View.ToString() :
                DataObjectType.Table.ToString();
            string queryFile = QueryFile.CreateQueryFile(
                connNode.Connection.ConnectionString,
                connNode.DataSourceInfo,
                this.DataObject.Name, this.DataObject.Owner,
                type);

            Package.DTE.ItemOperations.OpenFile(queryFile, Constants.vsViewKindPrimary);
        }
    }
    /// <summary>
    /// Leaf node: unlike table and procedure nodes it adds no placeholder child, so it has nothing
    /// to expand.
    /// </summary>
    internal class SETreeNodeColumn : SETreeNode
    {
        public SETreeNodeColumn(SAPackage package, Column column)
            : base(column.Name, SETreeNodeImage.Column, SETreeNodeImage.Column, package, column)
        {
            this.MenuItems = new SEContextMenuItem[] { SEContextMenuItem.Properties };
        }
    }

    /// <summary>
    /// Folder of views; it uses the Tables images, and its Load mirrors the Tables folder but asks
    /// for View objects.
    /// </summary>
    internal class SETreeNodeViews : SETreeNodeDBObjectCollection
    {
        public SETreeNodeViews(SAPackage package)
            : base(Strings.GetString("Views"), SETreeNodeImage.Tables, SETreeNodeImage.Tables, package) { }
        public override void Load()
        {
            if (!this.Loaded)
            {
                this.CollapseAfterExpand = false;
                try
                {
                    OpenConnection();
                    SETreeNodeConnection connNode = GetConnectionNode();
                    object[] views = connNode.Connection.EnumerateObjects(
						DataObjectType.View, connNode.OwnersFilter, PackageOptions.SortDataObject);
                    if (views != null)
                    {
                        foreach (View view in views)
                        {
                            SETreeNodeView node = new SETreeNodeView(Package, view);
                            this.Nodes.Add(node);
                        }
                    }
                    RemoveHiddenChild();
                    this.Loaded = true;
                }
                catch (System.Exception ex)
                {
                    DisplayLoadingError(ex);
                }
            }
        }
    }
    /// <summary>
    /// Inherits the table node's Retrieve Data, Refresh and column loading, so views can be queried
    /// like tables.
    /// </summary>
    internal class SETreeNodeView : SETreeNodeTable
    {
        public SETreeNodeView(SAPackage package, DataObject view)
            : base(package, view) 
        {
            // The base constructor set the table image; this replaces it with the view image for
            // both states.
            this.ImageIndex = (int)SETreeNodeImage.View;
            this.SelectedImageIndex = this.ImageIndex;
        }
        public override object GetProperties()
        {
            return new DataObjectProperties(this.DataObject.Name, this.DataObject.Owner, Strings.GetString("View"));
        }
        protected override object[] GetColumns()
        {
            return (this.DataObject as View).GetColumns();
        }
    }

    internal class SETreeNodeProcedures : SETreeNodeDBObjectCollection
    {
        public SETreeNodeProcedures(SAPackage package)
            : base(Strings.GetString("Procedures"), SETreeNodeImage.Procedures, SETreeNodeImage.Procedures, package) { }
        /// <summary>
        /// Lists the procedures owned by the filtered owners; as with the other folders, Loaded is
        /// set only on success.
        /// </summary>
        public override void Load()
        {
            if (!this.Loaded)
            {
                this.CollapseAfterExpand = false;
                try
                {
                    OpenConnection();
                    SETreeNodeConnection connNode = GetConnectionNode();
                    object[] procs = connNode.Connection.EnumerateObjects(
						DataObjectType.Procedure, connNode.OwnersFilter, PackageOptions.SortDataObject);
                    if (procs != null)
                    {
                        foreach (Procedure proc in procs)
                        {
                            SETreeNodeProcedure node = new SETreeNodeProcedure(Package, proc);
                            this.Nodes.Add(node);
                        }
                    }
                    RemoveHiddenChild();
                    this.Loaded = true;
                }
                catch (Exception ex)
                {
                    DisplayLoadingError(ex);
                }
            }
        }
    }
    /// <summary>
    /// Node for one procedure, whose children are its parameters.
    /// </summary>
    internal class SETreeNodeProcedure : SETreeNode
    {
        public SETreeNodeProcedure(SAPackage package, DataObject proc)
            : base(proc.Name, SETreeNodeImage.Procedure, SETreeNodeImage.Procedure, package, proc)
        {
            this.AddHiddenChild();
            this.MenuItems = new SEContextMenuItem[] { SEContextMenuItem.Refresh, SEContextMenuItem.Separator, SEContextMenuItem.Properties };
        }
        public override object GetProperties()
        {
            return new DataObjectProperties(this.DataObject.Name, this.DataObject.Owner, Strings.GetString("Procedure"));
        }
        public override void Load()
        {
            if (!Loaded)
            {
                this.CollapseAfterExpand = false;
                try
                {
                    OpenConnection();
                    Procedure proc = this.DataObject as Procedure;
                    // The data object is cast to Procedure to get its parameters; null or empty
                    // results add no children, but the placeholder is still removed.
                    object[] parms = proc.GetParameters();
                    if (parms != null && parms.Length > 0)
                    {
                        foreach (Parameter parm in parms)
                        {
                            SETreeNodeParameter node = new SETreeNodeParameter(Package, parm);
                            this.Nodes.Add(node);
                        }
                    }
                    RemoveHiddenChild();
                    this.Loaded = true;
                }
                catch (System.Exception ex)
                {
                    DisplayLoadingError(ex);
                }
            }
        }
    }
    /// <summary>
    /// Leaf node for a procedure parameter.
    /// </summary>
    internal class SETreeNodeParameter : SETreeNode
    {
        public SETreeNodeParameter(SAPackage package, Parameter parm)
            : base(parm.Name, SETreeNodeImage.Parameter, SETreeNodeImage.Parameter, package, parm)
        {
            this.MenuItems = new SEContextMenuItem[] { SEContextMenuItem.Properties };
            // A parameter for which IsColumn is true gets the column image instead of the
            // parameter image.
            this.ImageIndex = parm.IsColumn() ? (int)SETreeNodeImage.Column : (int)SETreeNodeImage.Parameter;
            this.SelectedImageIndex = this.ImageIndex;
        }
    }
}
