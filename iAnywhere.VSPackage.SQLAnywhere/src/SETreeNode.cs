/*
 * Builds the SQL Anywhere explorer tree as TreeNode subclasses: a root that lists saved
 * connections, one node per connection, and folder nodes for tables, views and procedures. The
 * root reads each saved connection from the registry (connection string, data source name, display
 * name and owner filter) and writes them back when connections are added, renamed, filtered or
 * deleted. Child folders start with a placeholder child so they can be expanded before their
 * contents are loaded. Context menu clicks reach a node through OnMenuClick, and a node sends its
 * properties object to the Visual Studio Properties window through ITrackSelection.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using EnvDTE;
using Microsoft.Win32;
using Microsoft.VisualStudio.Shell.Interop;
using iAnywhere.Data.SQLAnywhere;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.OLE.Interop;
using iAnywhere.VSIntegration.SQLAnywhere;

namespace iAnywhere.VSPackage.SQLAnywhere
{
	/// <summary>
	/// Base node that holds the package, the data object behind the node, its menu items and its
	/// load state. The base Load only sets the loaded flag, and Reload calls the virtual Load, so a
	/// subclass's Load decides what reloading does.
	/// </summary>
	internal abstract class SETreeNode : TreeNode
	{
		#region Fields
		private string				_id;
		private bool				_editable			= false;
		private bool				_loaded				= false;
		private bool				_hasContextMenu		= true;
		private bool				_collapseAfterExpand= false;
		/// <summary>
		/// Placeholder node added before loading; it is tracked here so that it, and no real child,
		/// is removed later.
		/// </summary>
		private TreeNode			_hiddenChild		= null;
		private SAPackage			_package			= null;
		private DataObject			_dataObject			= null;
		private SEContextMenuItem[]	_menuItems			= null;
		#endregion

		#region Constructors/Destructors
		protected SETreeNode(string text, SETreeNodeImage imageIndex, SETreeNodeImage selectedImageIndex, SAPackage package, DataObject dataObject) : base(
			text, (int)imageIndex, (int)selectedImageIndex)
		{
			_package	= package;
			_dataObject	= dataObject;
		}// SETreeNode
		#endregion

		#region Properties
		public bool Editable 
		{ 
			get { return _editable; }
			set { _editable = value; }
		}
		public string Id 
		{ 
			get { return _id; }
			set { _id = value; }
		}
		public bool HasContextMenu 
		{ 
			get { return _hasContextMenu; }
			set { _hasContextMenu = value; }
		}
		public bool Loaded 
		{ 
			get { return _loaded; }
			set { _loaded = value; }
		}
		public bool CollapseAfterExpand 
		{ 
			get { return _collapseAfterExpand; }
			set { _collapseAfterExpand = value; }
		}
		public SEContextMenuItem[] MenuItems 
		{ 
			get { return _menuItems; }
			set { _menuItems = value; }
		}
		public SAPackage Package
		{ 
			get { return _package; }
			set { _package = value; }
		}
		public DataObject DataObject
		{ 
			get { return _dataObject; }
			set { _dataObject = value; }
		}
		public SEContextMenuItem[] DefaultMenuItems 
		{ 
			get { return s_collObjMenuItems; }
		}
		#endregion

		#region Methods
		public virtual bool AfterLabelEdit(string label)
		{
			return true;
		}// AfterLabelEdit

		/// <summary>
		/// Walks up Parent until it reaches an SETreeNodeConnection, so it returns this node when
		/// called on a connection node.
		/// </summary>
		public SETreeNodeConnection GetConnectionNode()
		{
			TreeNode node = this;
			while(!(node is SETreeNodeConnection))
				node = node.Parent;
			return (SETreeNodeConnection)node;
		}// GetConnectionNode

		public Connection GetConnection()
		{
			return GetConnectionNode().DataObject as Connection;
		}// GetConnection

		protected void AddHiddenChild()
		{
			// Gives a not-yet-loaded node one child so the tree shows it as expandable.
			_hiddenChild = new TreeNode("Hidden Child");
			Nodes.Add(_hiddenChild);
		}// AddHiddenChild

		protected void RemoveHiddenChild()
		{
			if(_hiddenChild != null) 
			{
				Nodes.Remove(_hiddenChild);
				_hiddenChild = null;
			}// if
		}// RemoveHiddenChild

		/// <summary>
		/// If real children were added alongside the placeholder (more than one child), the
		/// placeholder is removed. Otherwise only the placeholder, or nothing, is there, and the
		/// node is flagged through CollapseAfterExpand. The error is then shown in either case.
		/// </summary>
		protected void DisplayLoadingError(System.Exception ex)
		{
			if(Nodes.Count > 1)
			{
				RemoveHiddenChild();
			}
			else
			{
				_collapseAfterExpand = true;
			}// if
			EnvDTEUtility.DisplayError(_package.DTE, ex);
		}// DisplayLoadingError

		protected void Rename()
		{
			// The node is selected before BeginEdit so the label editor opens on the node the user
			// sees as current.
			TreeView.SelectedNode = this;
			if(!IsEditing)
			{
				BeginEdit();
			}// if
		}// Rename

		/// <summary>
		/// The label is trimmed first, so "  " is rejected and " Sales " is compared as "Sales".
		/// The sibling check ignores case, so "sales" clashes with a sibling named "Sales". Each
		/// sibling is cast to SETreeNode.
		/// </summary>
		protected bool IsLabelValid(string label)
		{
			if(label == null)
				return false;
			label = label.Trim();
			if(label.Length < 1)
				return false;
			foreach(SETreeNode node in Parent.Nodes)
			{
				if(node != this)
				{
					if(String.Compare(node.Text, label, true) == 0)
						return false;
				}// if
			}// foreach
			return true;
		}// IsLabelValid

		public virtual void Load() 
		{ 
			if(!_loaded)
			{
				_loaded = true;
			}// if
		}// Load

		/// <summary>
		/// Does nothing on a node that was never loaded. callBeginUpdate is false when
		/// ReloadChildren has already wrapped the whole batch in BeginUpdate/EndUpdate.
		/// </summary>
		public void Reload(bool callBeginUpdate)
		{
			if(_loaded)
			{
				if(callBeginUpdate)
				{
					TreeView.BeginUpdate();
				}// if
				// The placeholder reference is dropped before Nodes.Clear, so RemoveHiddenChild
				// will not later try to remove a node that is already gone.
				RemoveHiddenChild();
				Nodes.Clear();
				// The flag is reset so that the virtual Load runs its loading work again instead
				// of returning at once.
				_loaded = false;
				Load();
				if(callBeginUpdate)
				{
					TreeView.EndUpdate();
				}// if
			}// if
		}// Reload

		public void ReloadChildren()
		{
			TreeView.BeginUpdate();
			foreach(SETreeNode node in Nodes)
			{
				node.Reload(false);
			}// foreach
			TreeView.EndUpdate();
		}// ReloadChildren

		public virtual bool IsMenuItemEnabled(SEContextMenuItem menuItem)
		{
			return true;
		}// IsMenuItemEnabled

		/// <summary>
		/// Base handling covers only Properties, which also makes the Properties window visible,
		/// and Rename. Subclasses handle their own items and pass the rest here.
		/// </summary>
		public virtual void OnMenuClick(SEContextMenuItem menuItem)
		{
			if(menuItem == SEContextMenuItem.Properties)
			{
				ShowProperties(true);
			}
			else if(menuItem == SEContextMenuItem.Rename) 
			{
				Rename();
			}// if
		}// OnMenuClick

		public void ShowProperties(bool showPropsWin)
		{
			if(showPropsWin)
			{
				EnvDTE.Window dirPropsWin = (EnvDTE.Window)_package.DTE.Windows.Item(EnvDTE.Constants.vsWindowKindProperties);
				dirPropsWin.Visible = true;
			}// if
			// The properties object is offered as both the selectable and the selected object, so
			// the Properties window shows it alone. The HRESULT from OnSelectChange is passed to
			// InteropUtility.ThrowOnFailure.
			ITrackSelection pITS = (ITrackSelection)_package.SAExplorerToolWindow.GetVSService(typeof(ITrackSelection));
			if(null != pITS)
			{
				object propObj = GetProperties();
				ArrayList list = new ArrayList();
				list.Add(propObj);
				Microsoft.VisualStudio.Shell.SelectionContainer sc = new Microsoft.VisualStudio.Shell.SelectionContainer(true, true);
				sc.SelectableObjects = list;
				sc.SelectedObjects = list;
				int hr = pITS.OnSelectChange((ISelectionContainer)sc);
				InteropUtility.ThrowOnFailure(hr);
			}// if
		}// ShowProperties

		public virtual object GetProperties()
		{
			return (_dataObject != null ? _dataObject.GetProperties() : null);
		}// GetProperties

		public void OpenConnection()
		{
			// Works on the owning connection node, so any node in a connection's subtree can call
			// it. The connection is opened only if it is closed, but the open icon is set in both
			// cases.
			SETreeNodeConnection node = GetConnectionNode();
			if(!node.Connection.IsOpen())
			{
				node.Connection.Open();
			}// if
			node.ImageIndex = (int)SETreeNodeImage.ConnectionOpen;
			node.SelectedImageIndex = node.ImageIndex;
			// Properties are refreshed without raising the window, and only when the connection
			// node itself is selected, because the open state changes what it shows.
			if(TreeView != null && node == TreeView.SelectedNode)
			{
				node.ShowProperties(false);
			}// if
		}// OpenConnection
		#endregion

		#region Fields
		/// <summary>
		/// One static array shared by every node whose MenuItems is DefaultMenuItems, so changing
		/// its elements changes the menu of all those nodes.
		/// </summary>
		private static SEContextMenuItem[] s_collObjMenuItems = new SEContextMenuItem[] {
			SEContextMenuItem.Refresh, 
			SEContextMenuItem.Separator,
			SEContextMenuItem.Properties};
		#endregion
	}// SETreeNode

	#region SETreeNodeConnections
	internal class SETreeNodeConnections : SETreeNode
	{
		#region Constructors/Destructors
		public SETreeNodeConnections(SAPackage package) : base(Strings.GetString("DataConnections"), SETreeNodeImage.Connections, SETreeNodeImage.Connections, package, null)
		{
			MenuItems = new SEContextMenuItem[] {
				SEContextMenuItem.Refresh, 
				SEContextMenuItem.Separator,
				SEContextMenuItem.AddConnection, 
				SEContextMenuItem.Separator,
				SEContextMenuItem.Properties};		
			// Each subkey name is a connection Id. A saved connection is skipped without notice if
			// any of its three values is empty or its data source can no longer be found.
			RegistryKey key = Utility.OpenConnectionsSubKey(Package.DTE);
			if(key != null)
			{
				string[] connectionIds = key.GetSubKeyNames();
				for(int i = 0; i < connectionIds.Length; ++i) 
				{
					string connectionId = connectionIds[i];
					RegistryKey connectionKey = key.OpenSubKey(connectionId);
					if(connectionKey != null)
					{
						string connString = Utility.GetRegistryKeyStringValue(connectionKey, "ConnectionString");
						string dataSourceName = Utility.GetRegistryKeyStringValue(connectionKey, "DataSource");
						string displayName = Utility.GetRegistryKeyStringValue(connectionKey, "DisplayName");
						if(connString.Length > 0 && dataSourceName.Length > 0 && displayName.Length > 0)
						{
							DataSourceInfo dataSourceInfo = Utility.FindDataSource(Package.DTE, dataSourceName);
							if(dataSourceInfo != null)
							{
								DataObjectFactory factory = Utility.CreateDataObjectFactory(dataSourceInfo);
								Connection conn = factory.CreateConnection(connString);
								conn.Name = displayName;
								SETreeNodeConnection treeNode = new SETreeNodeConnection(Package, conn, dataSourceInfo, connectionId);
								Nodes.Add(treeNode);
							}// if
						}// if
					}// if
				}// for
			}// if
			// All connection nodes are built in the constructor, so the root is marked loaded and
			// the base Load has nothing more to do.
			Loaded = true;
		}// SETreeNodeConnections
		#endregion
	
		#region Methods
		public SETreeNodeConnection AddNewConnection()
		{
			ArrayList dataSources = Utility.GetDataSources(Package.DTE);
			DataSourceInfo dataSourceInfo = null;
			// With exactly one data source, no dialog is shown. With none or several, the user
			// picks one, and cancelling returns null.
			if(dataSources.Count == 1)
			{
				dataSourceInfo = dataSources[0] as DataSourceInfo;
			}
			else
			{
				SelectDataSourceForm dlg = new SelectDataSourceForm(Package);
				if(dlg.ShowDialog(iAnywhere.VSIntegration.SQLAnywhere.VSMainWin.CreateInstance(Package.DTE)) == DialogResult.OK)
				{
					dataSourceInfo = dlg.DataSourceInfo;
				}// if
			}// if
			if(dataSourceInfo != null)
			{
				return AddNewConnection(dataSourceInfo);
			}// if
			return null;
		}// AddNewConnection

		public SETreeNodeConnection AddNewConnection(DataSourceInfo dataSourceInfo)
		{
			DataObjectFactory factory = Utility.CreateDataObjectFactory(dataSourceInfo);
			Connection conn = factory.CreateConnectionDialog(iAnywhere.VSIntegration.SQLAnywhere.VSMainWin.CreateInstance(Package.DTE));
			if(conn != null)
			{
				// The connection is opened before naming because the name is built from the server
				// name and current user, e.g. "srv.DBA".
				conn.Open();
				string name = String.Format("{0}.{1}", conn.GetServerName(), conn.GetCurrentUser());
				int uniqueNameSuffix = 0;
				bool nameIsValid;
				string uniqueName;
				do 
				{
					nameIsValid = false;
					// A first pass with suffix 0 tries the bare name. If a sibling has it
					// (compared ignoring case), the loop tries name+"2", then name+"3": "srv.DBA"
					// is taken, so "srv.DBA2" is tried next.
					uniqueName = (uniqueNameSuffix == 0 ? name : name + (uniqueNameSuffix + 1).ToString());
					foreach(TreeNode node in Nodes)
					{
						if(String.Compare(uniqueName, node.Text, true) == 0)
						{
							nameIsValid = true;
							break;
						}
					}
					uniqueNameSuffix++;
				} while(nameIsValid);
				conn.Name = uniqueName;
				// A new GUID becomes both the registry subkey name and the node Id, so a display
				// name can change without changing where the connection is stored.
				string cxnId = Guid.NewGuid().ToString();
				RegistryKey key = Utility.OpenConnectionSubKey(Package.DTE, cxnId);
				if(key != null)
				{
					key.SetValue("ConnectionString", conn.ConnectionString);
					key.SetValue("DataSource", dataSourceInfo.Name);
					key.SetValue("DisplayName", uniqueName);
				}// if
				SETreeNodeConnection node2 = new SETreeNodeConnection(Package, conn, dataSourceInfo, cxnId);
				Nodes.Add(node2);
				// The connection is already open, so this call mainly sets the open icon and
				// refreshes the properties if the node is selected.
				node2.OpenConnection();
				Expand();
				TreeView.SelectedNode = node2;
				return node2;
			}// if
			return null;
		}// AddNewConnection
		
		public override void OnMenuClick(SEContextMenuItem menuItem)
		{
			if(menuItem == SEContextMenuItem.AddConnection)
			{
				AddNewConnection();
			}
			else if(menuItem == SEContextMenuItem.Refresh)
			{
				Refresh();
			}
			else
			{
				base.OnMenuClick(menuItem);
			}// if
		}// OnMenuClick

		public override object GetProperties()
		{
			return new DatabaseObjectFolderProperties(Text, Strings.GetString("ConnectionFolder"));
		}

		/// <summary>
		/// Reloads the folders under each connection node, not the connection list itself, so
		/// connections added to the registry elsewhere do not appear.
		/// </summary>
		public void Refresh()
		{
			foreach(SETreeNode node in Nodes)
			{
				node.ReloadChildren();
			}// foreach
		}// Refresh
		#endregion
	}// SETreeNodeConnections
	#endregion

	#region SETreeNodeConnection
	internal class SETreeNodeConnection : SETreeNode
	{
		#region Fields
		private string[]		_ownersFilter;
		private DataSourceInfo	_dataSourceInfo;
		#endregion

		#region Constructors/Destructors
		// The saved owner filter is read under id, so it is given here rather than set afterwards.
		public SETreeNodeConnection(SAPackage package, Connection conn, DataSourceInfo dataSourceInfo, string id) : base(conn.Name, SETreeNodeImage.ConnectionClosed, SETreeNodeImage.ConnectionClosed, package, conn)
		{
			Id = id;
			_dataSourceInfo = dataSourceInfo;
			MenuItems = new SEContextMenuItem[] {
				SEContextMenuItem.Filter,
				SEContextMenuItem.Separator,
				SEContextMenuItem.Refresh, 
				SEContextMenuItem.Separator,
				SEContextMenuItem.DeleteConnection, 
				SEContextMenuItem.Separator,
				SEContextMenuItem.CloseConnection, 
				SEContextMenuItem.Separator,
				SEContextMenuItem.Properties};		
			this.DataObject = conn;
			Editable = true;
			// The connection object is added to the package's DBConnections collection as soon as
			// its node is built.
			Package.DBConnections.Add(this.DataObject);
			// A folder node is added only for object types the connection says it supports.
			if(conn.SupportDataObject(DataObjectType.Table))
			{
				SETreeNodeTables tablesNode = new SETreeNodeTables(Package);
				Nodes.Add(tablesNode);
			}// if
			if(conn.SupportDataObject(DataObjectType.View))
			{
				SETreeNodeViews viewNode = new SETreeNodeViews(Package);
				Nodes.Add(viewNode);
			}// if
			if(conn.SupportDataObject(DataObjectType.Procedure))
			{
				SETreeNodeProcedures procNode = new SETreeNodeProcedures(Package);
				Nodes.Add(procNode);
			}// if
			RegistryKey key = null;
			if(Id != null)
			{
				key = Utility.OpenConnectionSubKey(Package.DTE, Id);
				if(key != null)
				{
					string strOwners = Utility.GetRegistryKeyStringValue(key, "Owners");
					if(strOwners.Length > 0)
					{
						// The saved value is the comma-joined list written by SaveOwners.
						_ownersFilter = strOwners.Split(new char[] {','});
					}// if
				}// if
			}// if
		}// SETreeNodeConnection
		#endregion

		#region Properties
		public DataSourceInfo DataSourceInfo
		{
			get { return _dataSourceInfo; }
			set { _dataSourceInfo = value; }
		}// DataSourceInfo
		#endregion

		#region Methods
		public override void Load() 
		{ 
			if(!Loaded)
			{
				// Loaded is set before the open is tried, so after a failed open a later Load does
				// nothing until Reload resets the flag.
				Loaded = true;
				try
				{
					OpenConnection();
				}
				catch(Exception ex)
				{
					EnvDTEUtility.DisplayError(Package.DTE, ex);
				}
			}// if		
		}// Load
		
		public override void OnMenuClick(SEContextMenuItem menuItem)
		{
			if(menuItem == SEContextMenuItem.Refresh)
			{
				ReloadChildren();
			}
			else if(menuItem == SEContextMenuItem.Filter)
			{
				// The connection is opened first because the filter dialog is given the
				// connection, and OwnersFilter may ask it for default users.
				OpenConnection();
				FilterForm dlg = new FilterForm(Connection, OwnersFilter);
				DialogResult ret = dlg.ShowDialog(iAnywhere.VSIntegration.SQLAnywhere.VSMainWin.CreateInstance(Package.DTE));
				if(ret == DialogResult.OK)
				{
					_ownersFilter = dlg.SelectedOwners;
					SaveOwners();
					// The new filter is saved before the folders are reloaded.
					ReloadChildren();
				}// if
			}
			else if(menuItem == SEContextMenuItem.DeleteConnection)
			{
				// The registry entry is removed first, and then the connection is closed and the
				// node detached from its parent.
				RegistryKey key = Utility.OpenConnectionsSubKey(Package.DTE);
				if(key != null)
				{
					key.DeleteSubKeyTree(Id);
				}// if
				Connection.Close();
				Nodes.Clear();
				Parent.Nodes.Remove(this);
			}
			else if(menuItem == SEContextMenuItem.CloseConnection)
			{
				Connection.Close();
				// The node stays in the tree with the closed icon, and a later OpenConnection
				// reopens the connection.
				ImageIndex			= (int)SETreeNodeImage.ConnectionClosed;
				SelectedImageIndex	= ImageIndex;
				ShowProperties(false);
			}
			else
			{
				base.OnMenuClick(menuItem);
			}// if
		}// OnMenuClick
		
		public override bool IsMenuItemEnabled(SEContextMenuItem menuItem)
		{
			if(menuItem == SEContextMenuItem.CloseConnection)
			{
				// Close is offered only while the connection is open.
				return Connection.IsOpen();
			}// if
			return base.IsMenuItemEnabled(menuItem);
		}// IsMenuItemEnabled

		public Connection Connection { get { return DataObject as Connection; } }

		public override bool AfterLabelEdit(string label)
		{
			if(!IsLabelValid(label))
			{
				return false;
			}
			else
			{
				// Delete the registry entry for this connection and create a new entry with the new name
				RegistryKey key = Utility.OpenConnectionsSubKey(Package.DTE);
				if(key != null)
				{
					key.DeleteSubKeyTree(Id);
				}// if
				
				Text			= label.Trim();
				DataObject.Name	= Text;

				// The entry is rewritten under a new GUID, so the node's Id changes with every
				// successful rename.
				Id	= Guid.NewGuid().ToString();
				RegistryKey newKey = key.CreateSubKey(Id);
				if(newKey != null)
				{
					newKey.SetValue("ConnectionString", Connection.ConnectionString);
					newKey.SetValue("DataSource", DataSourceInfo.Name);
					newKey.SetValue("DisplayName", Text);
				}// if
				// Runs after the new Id and key exist, because SaveOwners writes the owner filter
				// under the current Id.
				SaveOwners();
				ShowProperties(false);
				return true;
			}// if
		}// AfterLabelEdit

		public string[] OwnersFilter
		{
			get
			{
				// With no saved owners, the filter is the Ids of the connection's default users,
				// asked of the connection only when it is needed: a saved connection that can't be
				// opened is still listed.
				if(_ownersFilter == null || _ownersFilter.Length < 1)
				{
					object[] users = Connection.GetDefaultUsers();
					_ownersFilter = new string[users.Length];
					for(int i = 0; i < _ownersFilter.Length; i++)
					{
						// Each default user is cast to User, and its Id is what goes into the
						// filter.
						_ownersFilter[i] = ((User)users[i]).Id;
					}// for
				}// if
				return _ownersFilter;
			}
		}// OwnersFilter

		/// <summary>
		/// Joins the owners with commas, e.g. {"DBA","GROUPO"} becomes "DBA,GROUPO", the format the
		/// constructor splits. With a null or empty filter nothing is written.
		/// </summary>
		private void SaveOwners()
		{
			if(_ownersFilter != null && _ownersFilter.Length > 0)
			{
				RegistryKey key = Utility.OpenConnectionSubKey(Package.DTE, Id);
				if(key != null)
				{
					StringBuilder sb = new StringBuilder();
					for(int i = 0; i < _ownersFilter.Length; i++)
					{
						if(i > 0)
						{
							sb.Append(",");	//invariant culture
						}// if
						sb.Append(_ownersFilter[i].ToString());
					}// for
					key.SetValue("Owners", sb.ToString());
				}// if
			}// if
		}// SaveOwners
		#endregion
	}// SETreeNodeConnection
	#endregion

	#region SETreeNodeDBObjectCollection
	/// <summary>
	/// Base for the folder nodes under a connection. Each one starts with a placeholder child and
	/// the shared default menu.
	/// </summary>
	internal abstract class SETreeNodeDBObjectCollection : SETreeNode
	{
		#region Constructors/Destructors
		public SETreeNodeDBObjectCollection(string text, SETreeNodeImage image, SETreeNodeImage selectedImage, SAPackage package) : base(text, image, selectedImage, package, null)
		{
			AddHiddenChild();
			MenuItems = DefaultMenuItems;
		}// SETreeNodeDBObjectCollection
		#endregion

		/// <summary>
		/// Folder nodes have no data object, so they show a folder properties object instead of the
		/// base null.
		/// </summary>
		public override object GetProperties()
		{
			return new DatabaseObjectFolderProperties(Text, Strings.GetString("DbObjectFolder"));
		}
	}// SETreeNodeDBObjectCollection
	#endregion
}
