using System.Windows.Forms;

namespace iAnywhere.VSPackage.SQLAnywhere
{
	/// <summary>
	/// The explorer tool window's control: the tree of saved connections and their objects. A
	/// node loads its children when it is expanded; a label edit renames through the node.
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
			_tree.Nodes.Add(Connections = new SETreeNodeConnections(package));
			Connections.Expand();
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
