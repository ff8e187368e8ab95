// Stand-in for the absent host program: the project tree (navigator).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.NavigatorControl;
using CM = PELTELOR.ElreVia.Core.ComponentModel.ComponentModel;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Shows the objects of the primary project as a tree, minus those a hidden-object adorner
	/// hides; a double click opens an object, the context menu runs the commands visible there.
	/// </summary>
	public class NavigatorView : UserControl, INavigatorControl
	{
		private TreeView _tree = new TreeView();
		private ContextMenuStrip _contextMenu = new ContextMenuStrip();
		private FrameProjects _projects;
		private IObjectManager _objectManager;
		private IList<IHiddenObjectAdorner> _adorners;
		private IList<ICommand> _commands;

		/// <summary>
		/// Raised when the user double-clicks an object.
		/// </summary>
		public event EventHandler<ObjectEventArgs> OpenObject;

		/// <summary>
		/// Makes the tree of the projects; the adorners and commands are those the host found.
		/// </summary>
		public NavigatorView(FrameProjects projects, IObjectManager objectManager, IList<IHiddenObjectAdorner> adorners, IList<ICommand> commands)
		{
			_projects = projects;
			_objectManager = objectManager;
			_adorners = adorners;
			_commands = commands;
			_tree.Dock = DockStyle.Fill;
			_tree.HideSelection = false;
			_tree.ContextMenuStrip = _contextMenu;
			_tree.AfterSelect += delegate { UpdateSelection(); };
			// The node right-clicked is selected on the press, before the context menu is filled for it.
			_tree.MouseDown += delegate(object sender, MouseEventArgs e)
			{
				TreeNode node = _tree.GetNodeAt(e.Location);
				if (e.Button == MouseButtons.Right && node != null)
					_tree.SelectedNode = node;
			};
			_tree.NodeMouseDoubleClick += delegate(object sender, TreeNodeMouseClickEventArgs e)
			{
				IProject project = _projects.PrimaryProject;
				if (project != null && OpenObject != null && e.Node.Tag is Guid)
					OpenObject(this, new ObjectEventArgs(project.Handle, (Guid)e.Node.Tag));
			};
			_contextMenu.Opening += delegate(object sender, System.ComponentModel.CancelEventArgs e)
			{
				MainForm.FillContextMenu(_contextMenu.Items, _commands);
				e.Cancel = _contextMenu.Items.Count == 0;
			};
			Controls.Add(_tree);
			_objectManager.ObjectAdded += delegate { Refill(); };
			_objectManager.ObjectRemoved += delegate { Refill(); };
			_objectManager.ObjectRenamed += delegate { Refill(); };
			_objectManager.ObjectModified += delegate { Refill(); };
		}

		/// <summary>
		/// The tree.
		/// </summary>
		public TreeView Tree
		{
			get { return _tree; }
		}

		/// <summary>
		/// The view's control.
		/// </summary>
		public Control Control
		{
			get { return this; }
		}

		/// <summary>
		/// Fills the tree anew from the primary project, keeping the selected object selected.
		/// </summary>
		public void Refill()
		{
			object selected = _tree.SelectedNode == null ? null : _tree.SelectedNode.Tag;
			_tree.BeginUpdate();
			_tree.Nodes.Clear();
			IProject project = _projects.PrimaryProject;
			if (project != null)
			{
				TreeNode root = new TreeNode(((FrameProject)project).Id);
				_tree.Nodes.Add(root);
				foreach (Guid guid in _objectManager.GetRootObjectGuids(project.Handle))
					AddNode(root.Nodes, project.Handle, guid);
				_tree.ExpandAll();
				TreeNode node = FindNode(_tree.Nodes, selected);
				if (node != null)
					_tree.SelectedNode = node;
			}
			_tree.EndUpdate();
			UpdateSelection();
		}

		private void AddNode(TreeNodeCollection nodes, int nHandle, Guid guid)
		{
			IMetaObjectStub stub = _objectManager.GetMetaObjectStub(nHandle, guid);
			if (stub == null || _adorners.Any(a => a.ShouldBeHidden(stub)))
				return;
			TreeNode node = new TreeNode(stub.Name);
			node.Tag = guid;
			nodes.Add(node);
			foreach (Guid sub in stub.SubObjectGuids)
				AddNode(node.Nodes, nHandle, sub);
		}

		private static TreeNode FindNode(TreeNodeCollection nodes, object tag)
		{
			foreach (TreeNode node in nodes)
			{
				if (tag != null && tag.Equals(node.Tag))
					return node;
				TreeNode found = FindNode(node.Nodes, tag);
				if (found != null)
					return found;
			}
			return null;
		}

		private void UpdateSelection()
		{
			FrameProject project = _projects.PrimaryProject as FrameProject;
			if (project != null)
			{
				TreeNode node = _tree.SelectedNode;
				project.SelectedSVNodes = node != null && node.Tag is Guid ? new ISVNode[] { new SVNode(project.Handle, (Guid)node.Tag) } : new ISVNode[0];
			}
		}
	}
}
