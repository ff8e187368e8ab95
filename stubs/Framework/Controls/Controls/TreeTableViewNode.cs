// Stand-in for the absent host framework: one row of the tree-table view.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace PELTELOR.ElreVia.Controls.Controls
{
	/// <summary>
	/// A row of a <see cref="TreeTableView"/>: it shows one model node and holds its cell values.
	/// </summary>
	public class TreeTableViewNode
	{
		internal TreeTableViewNode(TreeTableView view, TreeTableViewNode parent, ITreeTableNode modelNode)
		{
			_view = view;
			_parent = parent;
			_modelNode = modelNode;
			_nLevel = (parent == null) ? 0 : parent._nLevel + 1;
			ReadValues();
		}

		/// <summary>
		/// The view that shows the row.
		/// </summary>
		public TreeTableView View
		{
			get { return _view; }
		}

		/// <summary>
		/// The parent row, null for a root row.
		/// </summary>
		public TreeTableViewNode Parent
		{
			get { return _parent; }
		}

		/// <summary>
		/// The depth in the tree, 0 for a root row.
		/// </summary>
		internal int Level
		{
			get { return _nLevel; }
		}

		/// <summary>
		/// The values of the cells, one per column, as the model node returned them.
		/// </summary>
		public object[] CellValues
		{
			get { return _cellValues; }
		}

		/// <summary>
		/// The child rows.
		/// </summary>
		public ReadOnlyCollection<TreeTableViewNode> Nodes
		{
			get
			{
				EnsureChildren();
				return _childrenReadOnly;
			}
		}

		/// <summary>
		/// Whether the child rows are shown.
		/// </summary>
		public bool Expanded
		{
			get { return _bExpanded; }
			set
			{
				if (value == _bExpanded)
					return;
				if (value)
					EnsureChildren();
				_bExpanded = value;
				_view.OnNodeExpandedChanged(this);
			}
		}

		/// <summary>
		/// Whether the row is selected.
		/// </summary>
		public bool Selected
		{
			get { return _view.SelectedNode == this; }
			set { _view.SetSelected(this, value); }
		}

		/// <summary>
		/// Makes the cell of this row in the column the focused cell and scrolls it into view.
		/// </summary>
		public void Focus(int nColumnIndex)
		{
			_view.SetFocusedCell(this, nColumnIndex);
		}

		/// <summary>
		/// Returns the bounds of the cell in the view's client coordinates, empty if the row is not
		/// shown.
		/// </summary>
		public Rectangle GetBounds(int nColumnIndex, CellBoundsPortion portion)
		{
			return _view.GetCellBounds(this, nColumnIndex, portion);
		}

		internal ITreeTableNode ModelNode
		{
			get { return _modelNode; }
		}

		internal List<TreeTableViewNode> Children
		{
			get { return _children; }
		}

		internal bool HasChildren
		{
			get { return (_children != null) ? _children.Count > 0 : _modelNode.HasChildren; }
		}

		internal void ReadValues()
		{
			int nCount = _view.Columns.Count;
			if (_cellValues == null || _cellValues.Length != nCount)
				_cellValues = new object[nCount];
			for (int i = 0; i < nCount; i++)
				_cellValues[i] = _modelNode.GetValue(i);
		}

		internal void EnsureChildren()
		{
			if (_children != null)
				return;
			_children = new List<TreeTableViewNode>();
			_childrenReadOnly = _children.AsReadOnly();
			_view.FillChildren(this, _children, _modelNode);
		}

		internal int _nRow = -1;

		private TreeTableView _view;
		private TreeTableViewNode _parent;
		private ITreeTableNode _modelNode;
		private int _nLevel;
		private object[] _cellValues;
		private List<TreeTableViewNode> _children;
		private ReadOnlyCollection<TreeTableViewNode> _childrenReadOnly;
		private bool _bExpanded;
	}
}
