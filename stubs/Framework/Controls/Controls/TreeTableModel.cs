// Stand-in for the absent host framework: the tree-table model (nodes, columns, root holder, change events).
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Controls.Controls
{
	/// <summary>
	/// One node of a tree-table model: its children, its parent and one value per column.
	/// </summary>
	public interface ITreeTableNode
	{
		/// <summary>
		/// Whether the node has child nodes.
		/// </summary>
		bool HasChildren { get; }

		/// <summary>
		/// The number of child nodes.
		/// </summary>
		int ChildCount { get; }

		/// <summary>
		/// The parent node, null for a root node.
		/// </summary>
		ITreeTableNode Parent { get; }

		/// <summary>
		/// Returns the child node at the index.
		/// </summary>
		ITreeTableNode GetChild(int nIndex);

		/// <summary>
		/// Returns the index of the child node, -1 if it is no child of this node.
		/// </summary>
		int GetIndex(ITreeTableNode node);

		/// <summary>
		/// Whether the value of the column may be edited.
		/// </summary>
		bool IsEditable(int nColumnIndex);

		/// <summary>
		/// Returns the value shown in the column.
		/// </summary>
		object GetValue(int nColumnIndex);

		/// <summary>
		/// Stores the edited value of the column.
		/// </summary>
		void SetValue(int nColumnIndex, object value);
	}

	/// <summary>
	/// Tells which node of a tree-table model was inserted or changed.
	/// </summary>
	public class TreeTableModelEventArgs : EventArgs
	{
		/// <summary>
		/// Creates the event data: the parent node (null for the root level), the index of the
		/// node within its parent and the node itself. A view finds its row by the node alone.
		/// </summary>
		public TreeTableModelEventArgs(ITreeTableNode parentNode, int nIndex, ITreeTableNode node)
		{
			_node = node;
		}

		/// <summary>
		/// The node concerned.
		/// </summary>
		public ITreeTableNode Node
		{
			get { return _node; }
		}

		private ITreeTableNode _node;
	}

	/// <summary>
	/// One column of a tree-table model: its title, alignment, renderer and editor.
	/// </summary>
	public class TreeTableColumn
	{
		internal TreeTableColumn(string stTitle, HorizontalAlignment alignment, ITreeTableViewRenderer renderer, ITreeTableViewEditor editor, bool bEditable)
		{
			_stTitle = stTitle;
			_alignment = alignment;
			_renderer = renderer;
			_editor = editor;
			_bEditable = bEditable;
		}

		/// <summary>
		/// The header text.
		/// </summary>
		public string Title
		{
			get { return _stTitle; }
		}

		/// <summary>
		/// The alignment of the header text and of the cell texts.
		/// </summary>
		public HorizontalAlignment Alignment
		{
			get { return _alignment; }
		}

		/// <summary>
		/// Draws the cells of this column.
		/// </summary>
		public ITreeTableViewRenderer Renderer
		{
			get { return _renderer; }
		}

		/// <summary>
		/// Edits the cells of this column; null if the column cannot be edited.
		/// </summary>
		public ITreeTableViewEditor Editor
		{
			get { return _editor; }
		}

		/// <summary>
		/// Whether the cells of this column may be edited at all (each node still decides for itself).
		/// </summary>
		public bool Editable
		{
			get { return _bEditable; }
		}

		/// <summary>
		/// The width in pixels the view shows the column with.
		/// </summary>
		public int Width
		{
			get { return _nWidth; }
			set { _nWidth = Math.Max(0, value); }
		}

		private string _stTitle;
		private HorizontalAlignment _alignment;
		private ITreeTableViewRenderer _renderer;
		private ITreeTableViewEditor _editor;
		private bool _bEditable;
		private int _nWidth = 100;
	}

	/// <summary>
	/// Holds the root nodes of a model: a node above them that is not shown.
	/// </summary>
	public class TreeTableSentinelNode : ITreeTableNode
	{
		internal List<ITreeTableNode> _roots = new List<ITreeTableNode>();

		/// <summary>
		/// Whether there are root nodes.
		/// </summary>
		public bool HasChildren
		{
			get { return _roots.Count > 0; }
		}

		/// <summary>
		/// The number of root nodes.
		/// </summary>
		public int ChildCount
		{
			get { return _roots.Count; }
		}

		/// <summary>
		/// Always null: the sentinel has no parent.
		/// </summary>
		public ITreeTableNode Parent
		{
			get { return null; }
		}

		/// <summary>
		/// Returns the root node at the index.
		/// </summary>
		public ITreeTableNode GetChild(int nIndex)
		{
			return _roots[nIndex];
		}

		/// <summary>
		/// Returns the index of the root node, -1 if it is none.
		/// </summary>
		public int GetIndex(ITreeTableNode node)
		{
			return _roots.IndexOf(node);
		}

		/// <summary>
		/// The sentinel is never edited.
		/// </summary>
		public bool IsEditable(int nColumnIndex)
		{
			return false;
		}

		/// <summary>
		/// The sentinel shows no values.
		/// </summary>
		public object GetValue(int nColumnIndex)
		{
			return null;
		}

		/// <summary>
		/// The sentinel stores no values.
		/// </summary>
		public void SetValue(int nColumnIndex, object value)
		{
		}
	}

	/// <summary>
	/// The columns and root nodes behind an <see cref="AbstractTreeTableModel"/>.
	/// </summary>
	public class UnderlyingTreeTableModel
	{
		internal UnderlyingTreeTableModel(AbstractTreeTableModel owner)
		{
			_owner = owner;
			_columnsReadOnly = _columns.AsReadOnly();
		}

		/// <summary>
		/// The columns in the order they were added.
		/// </summary>
		public IList<TreeTableColumn> Columns
		{
			get { return _columnsReadOnly; }
		}

		/// <summary>
		/// The node that holds the root nodes.
		/// </summary>
		public TreeTableSentinelNode Sentinel
		{
			get { return _sentinel; }
		}

		/// <summary>
		/// Adds a column; bEditable tells whether its cells may be edited at all.
		/// </summary>
		public void AddColumn(string stTitle, HorizontalAlignment alignment, ITreeTableViewRenderer renderer, ITreeTableViewEditor editor, bool bEditable)
		{
			_columns.Add(new TreeTableColumn(stTitle, alignment, renderer, editor, bEditable));
			_owner.RaiseStructureChanged(new TreeTableModelEventArgs(null, -1, null));
		}

		/// <summary>
		/// Appends a root node.
		/// </summary>
		public void AddRootNode(ITreeTableNode node)
		{
			_sentinel._roots.Add(node);
			_owner.RaiseInserted(new TreeTableModelEventArgs(null, _sentinel._roots.Count - 1, node));
		}

		/// <summary>
		/// Removes all root nodes.
		/// </summary>
		public void ClearRootNodes()
		{
			_sentinel._roots.Clear();
			_owner.RaiseStructureChanged(new TreeTableModelEventArgs(null, -1, null));
		}

		private AbstractTreeTableModel _owner;
		private List<TreeTableColumn> _columns = new List<TreeTableColumn>();
		private IList<TreeTableColumn> _columnsReadOnly;
		private TreeTableSentinelNode _sentinel = new TreeTableSentinelNode();
	}

	/// <summary>
	/// Base of the models a <see cref="TreeTableView"/> shows: columns, root nodes and the events
	/// that tell the view what changed.
	/// </summary>
	public abstract class AbstractTreeTableModel
	{
		/// <summary>
		/// Creates an empty model.
		/// </summary>
		protected AbstractTreeTableModel()
		{
			_underlyingModel = new UnderlyingTreeTableModel(this);
		}

		/// <summary>
		/// The columns and root nodes.
		/// </summary>
		public UnderlyingTreeTableModel UnderlyingModel
		{
			get { return _underlyingModel; }
		}

		/// <summary>
		/// Raised after a node was inserted.
		/// </summary>
		public event EventHandler<TreeTableModelEventArgs> Inserted;

		/// <summary>
		/// Raised after the values of a node changed.
		/// </summary>
		public event EventHandler<TreeTableModelEventArgs> Changed;

		/// <summary>
		/// Raised after the subtree of a node (or, with no node, the whole model) changed.
		/// </summary>
		public event EventHandler<TreeTableModelEventArgs> StructureChanged;

		/// <summary>
		/// Tells the views that a node was inserted.
		/// </summary>
		public void RaiseInserted(TreeTableModelEventArgs e)
		{
			Inserted?.Invoke(this, e);
		}

		/// <summary>
		/// Tells the views that the values of a node changed.
		/// </summary>
		public void RaiseChanged(TreeTableModelEventArgs e)
		{
			Changed?.Invoke(this, e);
		}

		/// <summary>
		/// Tells the views that the subtree of a node, or the whole model, changed.
		/// </summary>
		public void RaiseStructureChanged(TreeTableModelEventArgs e)
		{
			StructureChanged?.Invoke(this, e);
		}

		private UnderlyingTreeTableModel _underlyingModel;
	}
}
