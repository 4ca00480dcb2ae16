using System.Windows.Forms;

namespace iAnywhere.VSPackage.SQLAnywhere
{
	/// <summary>
	/// The explorer tool window's control: the tree of saved connections and their objects. A
	/// node loads its children when it is expanded; a label edit renames through the node; the
	/// context menu offers the selected node's menu items.
	/// </summary>
	public class SAExplorer : UserControl
	{
		private readonly SAPackage _package;
		private readonly TreeView _tree = new TreeView { Dock = DockStyle.Fill, LabelEdit = true, HideSelection = false };

		public SAExplorer(SAPackage package)
		{
			_package = package;
			Controls.Add(_tree);
			_tree.BeforeExpand += (sender, e) => ((SETreeNode)e.Node).Load();
			_tree.AfterLabelEdit += (sender, e) => {
				if (e.Label != null && !((SETreeNode)e.Node).AfterLabelEdit(e.Label))
					e.CancelEdit = true;
			};
			_tree.NodeMouseClick += (sender, e) => {
				if (e.Button == MouseButtons.Right)
					_tree.SelectedNode = e.Node;
			};
			_tree.ContextMenuStrip = new ContextMenuStrip();
			_tree.ContextMenuStrip.Opening += (sender, e) => e.Cancel = !FillContextMenu(_tree.ContextMenuStrip, _tree.SelectedNode as SETreeNode);
			_tree.Nodes.Add(Connections = new SETreeNodeConnections(package));
			Connections.Expand();
		}

		// The menu text of each SEContextMenuItem but Separator, in its order.
		private static readonly string[] s_menuText = { Strings.AddConnection, Strings.CloseConnection, Strings.Delete,
			Strings.FilterObjectByOwner, Strings.Properties, Strings.Refresh, Strings.Rename, Strings.RetrieveData };

		private static bool FillContextMenu(ContextMenuStrip menu, SETreeNode node)
		{
			menu.Items.Clear();
			if (node == null || node.MenuItems == null)
				return false;
			foreach (SEContextMenuItem item in node.MenuItems)
			{
				if (item == SEContextMenuItem.Separator)
				{
					menu.Items.Add(new ToolStripSeparator());
					continue;
				}
				ToolStripItem entry = menu.Items.Add(Strings.GetString(s_menuText[(int)item]));
				entry.Enabled = node.IsMenuItemEnabled(item);
				SEContextMenuItem clicked = item;
				entry.Click += (sender, e) => node.OnMenuClick(clicked);
			}
			return true;
		}

		internal TreeView TreeView => _tree;

		internal SETreeNodeConnections Connections { get; }

		public void AddNewConnection()
		{
			SETreeNodeConnection node = Connections.AddNewConnection();
			if (node != null)
				_tree.SelectedNode = node;
		}

		public void RefreshTreeView()
		{
			Connections.Refresh();
		}
	}
}
