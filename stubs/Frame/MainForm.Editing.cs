// Stand-in for the absent host program: the main window's Edit menu and Toolbox pane.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.ToolBox;

namespace PELTELOR.ElreVia.Frame
{
	public partial class MainForm
	{
		private TreeView _toolboxTree;
		private IEditorView _toolboxView;

		/// <summary>
		/// The tree of the Toolbox pane: a node per category, under it the items with their icons.
		/// </summary>
		public TreeView ToolboxTree
		{
			get { return _toolboxTree; }
		}

		#region Edit menu

		/// <summary>
		/// Adds the Edit menu after the File menu: Undo, Redo, Cut, Copy, Paste, Delete and Select
		/// All, each handed to the editor view in front and enabled as it says. The keys shown are
		/// those the views handle themselves.
		/// </summary>
		private void AddEditMenu()
		{
			ToolStripMenuItem edit = new ToolStripMenuItem("&Edit");
			edit.DropDownItems.Add(CreateEditItem("&Undo", EditCommand.Undo, "Ctrl+Z"));
			edit.DropDownItems.Add(CreateEditItem("&Redo", EditCommand.Redo, "Ctrl+Y"));
			edit.DropDownItems.Add(new ToolStripSeparator());
			edit.DropDownItems.Add(CreateEditItem("Cu&t", EditCommand.Cut, "Ctrl+X"));
			edit.DropDownItems.Add(CreateEditItem("&Copy", EditCommand.Copy, "Ctrl+C"));
			edit.DropDownItems.Add(CreateEditItem("&Paste", EditCommand.Paste, "Ctrl+V"));
			edit.DropDownItems.Add(CreateEditItem("&Delete", EditCommand.Delete, "Del"));
			edit.DropDownItems.Add(new ToolStripSeparator());
			edit.DropDownItems.Add(CreateEditItem("Select &All", EditCommand.SelectAll, "Ctrl+A"));
			edit.DropDownOpening += delegate
			{
				foreach (ToolStripItem item in edit.DropDownItems)
				{
					if (item.Tag is EditCommand)
						item.Enabled = CanExecuteEditCommand((EditCommand)item.Tag);
				}
			};
			_menu.Items.Insert(Math.Min(1, _menu.Items.Count), edit);
		}

		private ToolStripMenuItem CreateEditItem(string stText, EditCommand command, string stKeys)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(stText, null, delegate { ExecuteEditCommand(command); });
			item.Tag = command;
			item.ShortcutKeyDisplayString = stKeys;
			return item;
		}

		/// <summary>
		/// True where the editor view in front can run the Edit command now.
		/// </summary>
		public bool CanExecuteEditCommand(EditCommand command)
		{
			IEditorView view = EditorViewInFront;
			return view != null && view.CanExecuteEditCommand(command);
		}

		/// <summary>
		/// Runs the Edit command in the editor view in front, where it can run now.
		/// </summary>
		public void ExecuteEditCommand(EditCommand command)
		{
			IEditorView view = EditorViewInFront;
			if (view != null && view.CanExecuteEditCommand(command))
				view.ExecuteEditCommand(command);
		}

		#endregion

		#region Toolbox pane

		/// <summary>
		/// Makes the Toolbox pane: a caption above the tree of the items the editor view in front
		/// offers; dragging an item starts a drag and drop of the item.
		/// </summary>
		private Control CreateToolboxPane()
		{
			_toolboxTree = new TreeView();
			_toolboxTree.ShowRootLines = false;
			_toolboxTree.ShowNodeToolTips = true;
			_toolboxTree.ImageList = new ImageList();
			_toolboxTree.ImageList.ColorDepth = ColorDepth.Depth32Bit;
			_toolboxTree.ItemDrag += OnToolboxItemDrag;
			Application.Idle += OnIdleFollowToolBoxItems;
			return CreatePane("Toolbox", _toolboxTree);
		}

		private void OnIdleFollowToolBoxItems(object sender, EventArgs e)
		{
			if (IsDisposed)
				Application.Idle -= OnIdleFollowToolBoxItems;
			else
				UpdateToolbox();
		}

		/// <summary>
		/// Shows the toolbox items of the editor view in front, once it changed.
		/// </summary>
		public void UpdateToolbox()
		{
			IEditorView view = EditorViewInFront;
			if (view != _toolboxView)
			{
				_toolboxView = view;
				FillToolbox(view != null ? view.ToolBoxItems : new IToolBoxItem[0]);
			}
		}

		/// <summary>
		/// Lists the items by category (in the order of their first item), each with its small
		/// icon and its description as tool tip; an item that is not enabled is grey.
		/// </summary>
		private void FillToolbox(IToolBoxItem[] items)
		{
			_toolboxTree.BeginUpdate();
			_toolboxTree.Nodes.Clear();
			_toolboxTree.ImageList.Images.Clear();
			// The categories show no icon: image 0 is blank.
			_toolboxTree.ImageList.Images.Add(new Bitmap(16, 16));
			foreach (IToolBoxItem item in items)
			{
				string stCategory = item.Category != null ? item.Category.Text : string.Empty;
				TreeNode category = _toolboxTree.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == stCategory);
				if (category == null)
				{
					category = _toolboxTree.Nodes.Add(stCategory);
					category.ToolTipText = item.Category != null ? item.Category.Description : string.Empty;
				}
				int nImage = 0;
				if (item.SmallIcon != null)
				{
					_toolboxTree.ImageList.Images.Add(item.SmallIcon);
					nImage = _toolboxTree.ImageList.Images.Count - 1;
				}
				TreeNode node = category.Nodes.Add(item.Name);
				node.Tag = item;
				node.ToolTipText = item.Description;
				node.ImageIndex = node.SelectedImageIndex = nImage;
				if (!item.Enabled)
					node.ForeColor = SystemColors.GrayText;
			}
			_toolboxTree.ExpandAll();
			_toolboxTree.EndUpdate();
		}

		private void OnToolboxItemDrag(object sender, ItemDragEventArgs e)
		{
			TreeNode node = e.Item as TreeNode;
			IToolBoxItem item = node != null ? node.Tag as IToolBoxItem : null;
			if (item != null && item.Draggable && item.Enabled)
				_toolboxTree.DoDragDrop(item, DragDropEffects.Copy);
		}

		#endregion
	}
}
