// Stand-in for the absent host framework: the property view control (a category tree with name and value columns).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.PropertyView
{
	/// <summary>
	/// Shows the nodes of its content: categories (bold, grey) holding properties with their
	/// values. A value is edited with the editor of the node's editor factory, a drop-down list of
	/// its object wrapper's entries, or a text box; the result goes to the content.
	/// </summary>
	public class PropertyViewControl : UserControl, IPropertyView
	{
		/// <summary>
		/// The index of the name column.
		/// </summary>
		public const int COLIDX_NAME = 0;

		/// <summary>
		/// The index of the value column.
		/// </summary>
		public const int COLIDX_VALUE = 1;

		private TreeTableView _view = new TreeTableView();
		private IPropertyViewContent _content;
		private HashSet<string> _collapsed = new HashSet<string>();
		private bool _bUpdatePending;

		/// <summary>
		/// Creates an empty view.
		/// </summary>
		public PropertyViewControl()
		{
			_view.Dock = DockStyle.Fill;
			_view.GridLines = true;
			_view.SizeChanged += new EventHandler(FitValueColumn);
			Controls.Add(_view);
			UpdateModel();
		}

		/// <summary>
		/// The tree-table view that shows the nodes.
		/// </summary>
		public TreeTableView TreeTableView
		{
			get { return _view; }
		}

		/// <summary>
		/// The content shown, or null.
		/// </summary>
		public IPropertyViewContent Content
		{
			get { return _content; }
			set
			{
				if (value == _content)
					return;
				IPropertyViewContent old = _content;
				_content = value;
				if (old != null && old.PropertyView == this)
					old.PropertyView = null;
				if (_content != null)
					_content.PropertyView = this;
				UpdateModel();
			}
		}

		/// <summary>
		/// Reads the content's nodes anew, keeping collapsed categories collapsed and the focused
		/// property focused. While a value is edited this waits for the messages queued before, so
		/// that an edit ended by a click elsewhere is accepted first.
		/// </summary>
		public void UpdateModel()
		{
			if (_view.IsEditing && IsHandleCreated)
			{
				if (!_bUpdatePending)
				{
					_bUpdatePending = true;
					BeginInvoke(new MethodInvoker(delegate
					{
						_bUpdatePending = false;
						ReadNodes();
					}));
				}
				return;
			}
			ReadNodes();
		}

		private void ReadNodes()
		{
			string stFocused = _view.SelectedNode != null ? GetPath(_view.SelectedNode) : null;
			RememberCollapsed(_view.Nodes);

			PropertyViewTreeModel model = new PropertyViewTreeModel(this);
			IPropertyViewNodeItem[] nodes = _content != null ? _content.GetPropertyNodes() : null;
			if (nodes != null)
			{
				foreach (IPropertyViewNodeItem item in nodes)
					model.UnderlyingModel.AddRootNode(new PropertyViewTreeNode(model, null, item));
			}
			int nNameWidth = _view.Columns.Count > 0 ? _view.Columns[COLIDX_NAME].Width : 130;
			_view.BeginUpdate();
			try
			{
				_view.Model = model;
				_view.Columns[COLIDX_NAME].Width = nNameWidth;
				FitValueColumn(this, EventArgs.Empty);
				_view.ExpandAll();
				Restore(_view.Nodes, stFocused);
			}
			finally
			{
				_view.EndUpdate();
			}
		}

		/// <summary>
		/// Gives the value column the width the name column leaves.
		/// </summary>
		private void FitValueColumn(object sender, EventArgs e)
		{
			if (_view.Columns.Count > COLIDX_VALUE)
				_view.Columns[COLIDX_VALUE].Width = Math.Max(60, _view.ClientSize.Width - _view.Columns[COLIDX_NAME].Width - SystemInformation.VerticalScrollBarWidth);
		}

		/// <summary>
		/// Hands an edited value to the content.
		/// </summary>
		internal void SetValue(IPropertyViewNodeItem item, object value)
		{
			if (_content != null)
				_content.SetPropertyValue(item, value);
		}

		/// <summary>
		/// The row's names from the top, joined by '/'.
		/// </summary>
		private string GetPath(TreeTableViewNode node)
		{
			PropertyViewTreeNode modelNode = _view.GetModelNode(node) as PropertyViewTreeNode;
			string st = modelNode != null ? modelNode.Item.Name : string.Empty;
			return node.Parent == null ? st : GetPath(node.Parent) + "/" + st;
		}

		private void RememberCollapsed(IEnumerable<TreeTableViewNode> nodes)
		{
			foreach (TreeTableViewNode node in nodes)
			{
				if (node.Nodes.Count == 0)
					continue;
				string stPath = GetPath(node);
				if (node.Expanded)
					_collapsed.Remove(stPath);
				else
					_collapsed.Add(stPath);
				RememberCollapsed(node.Nodes);
			}
		}

		private void Restore(IEnumerable<TreeTableViewNode> nodes, string stFocused)
		{
			foreach (TreeTableViewNode node in nodes)
			{
				string stPath = GetPath(node);
				if (stPath == stFocused)
				{
					node.Selected = true;
					node.Focus(COLIDX_VALUE);
				}
				Restore(node.Nodes, stFocused);
				if (_collapsed.Contains(stPath))
					node.Expanded = false;
			}
		}
	}

	/// <summary>
	/// The columns and nodes of a property view.
	/// </summary>
	internal class PropertyViewTreeModel : AbstractTreeTableModel
	{
		private PropertyViewControl _control;

		/// <summary>
		/// Creates the model with its two columns.
		/// </summary>
		public PropertyViewTreeModel(PropertyViewControl control)
		{
			_control = control;
			UnderlyingModel.AddColumn("Property", HorizontalAlignment.Left, new PropertyNameRenderer(), null, false);
			UnderlyingModel.AddColumn("Value", HorizontalAlignment.Left, new PropertyValueRenderer(), new PropertyValueEditor(), true);
		}

		/// <summary>
		/// The control that shows the model.
		/// </summary>
		public PropertyViewControl Control
		{
			get { return _control; }
		}
	}

	/// <summary>
	/// A row of the model: a node item and the rows below it.
	/// </summary>
	internal class PropertyViewTreeNode : ITreeTableNode
	{
		private PropertyViewTreeModel _model;
		private PropertyViewTreeNode _parent;
		private IPropertyViewNodeItem _item;
		private List<PropertyViewTreeNode> _children;

		/// <summary>
		/// Creates the row of the item and those of its children.
		/// </summary>
		public PropertyViewTreeNode(PropertyViewTreeModel model, PropertyViewTreeNode parent, IPropertyViewNodeItem item)
		{
			_model = model;
			_parent = parent;
			_item = item;
			_children = item.Children.Select(c => new PropertyViewTreeNode(model, this, c)).ToList();
		}

		/// <summary>
		/// The node item shown.
		/// </summary>
		public IPropertyViewNodeItem Item
		{
			get { return _item; }
		}

		public bool HasChildren
		{
			get { return _children.Count > 0; }
		}

		public int ChildCount
		{
			get { return _children.Count; }
		}

		public ITreeTableNode Parent
		{
			get { return _parent; }
		}

		public ITreeTableNode GetChild(int nIndex)
		{
			return _children[nIndex];
		}

		public int GetIndex(ITreeTableNode node)
		{
			return _children.IndexOf(node as PropertyViewTreeNode);
		}

		/// <summary>
		/// Only the value of a property is edited.
		/// </summary>
		public bool IsEditable(int nColumnIndex)
		{
			return nColumnIndex == PropertyViewControl.COLIDX_VALUE && !_item.IsCategory;
		}

		public object GetValue(int nColumnIndex)
		{
			return nColumnIndex == PropertyViewControl.COLIDX_NAME ? _item.Name : _item.Value;
		}

		/// <summary>
		/// Hands the edited value to the content.
		/// </summary>
		public void SetValue(int nColumnIndex, object value)
		{
			if (IsEditable(nColumnIndex))
				_model.Control.SetValue(_item, value);
		}
	}

	/// <summary>
	/// What an editor or renderer is told of a cell.
	/// </summary>
	internal class PropertyNodeDescription : IPropertyViewNodeDescription
	{
		/// <summary>
		/// Describes the cell of the row in the column.
		/// </summary>
		public PropertyNodeDescription(TreeTableViewNode node, int nColumnIndex, bool bEditing)
		{
			Value = node.CellValues[nColumnIndex];
			Bounds = node.GetBounds(nColumnIndex, CellBoundsPortion.Content);
			Font = node.View.Font;
			Color selection = node.View.GetSelectionBackColor(node);
			BackColor = bEditing || selection == Color.Transparent ? node.View.BackColor : selection;
			ForeColor = node.View.ForeColor;
		}

		public object Value { get; private set; }

		public Rectangle Bounds { get; private set; }

		public Font Font { get; private set; }

		public Color BackColor { get; private set; }

		public Color ForeColor { get; private set; }

		/// <summary>
		/// The node item of a row.
		/// </summary>
		public static IPropertyViewNodeItem GetItem(TreeTableViewNode node)
		{
			PropertyViewTreeNode modelNode = node.View.GetModelNode(node) as PropertyViewTreeNode;
			return modelNode != null ? modelNode.Item : null;
		}
	}

	/// <summary>
	/// Draws names; category rows bold on the grid line colour.
	/// </summary>
	internal class PropertyNameRenderer : LabelTreeTableViewRenderer
	{
		public PropertyNameRenderer() : base(false)
		{
		}

		protected override Brush GetBackColorBrush(TreeTableViewNode node, int nColumnIndex)
		{
			return CategoryBrush(node) ?? base.GetBackColorBrush(node, nColumnIndex);
		}

		protected override FontStyle GetFontStyle(TreeTableViewNode node, int nColumnIndex)
		{
			IPropertyViewNodeItem item = PropertyNodeDescription.GetItem(node);
			return item != null && item.IsCategory ? FontStyle.Bold : base.GetFontStyle(node, nColumnIndex);
		}

		/// <summary>
		/// The brush of a category row that is not selected, else null.
		/// </summary>
		internal static Brush CategoryBrush(TreeTableViewNode node)
		{
			IPropertyViewNodeItem item = PropertyNodeDescription.GetItem(node);
			if (item == null || !item.IsCategory || node.View.GetSelectionBackColor(node) != Color.Transparent)
				return null;
			return new SolidBrush(TreeTableView.GridLineColor);
		}
	}

	/// <summary>
	/// Draws values: through the renderer of the node's renderer factory, else as text.
	/// </summary>
	internal class PropertyValueRenderer : LabelTreeTableViewRenderer
	{
		public PropertyValueRenderer() : base(false)
		{
		}

		public override void DrawCell(TreeTableViewNode node, int nColumnIndex, Graphics g)
		{
			IPropertyViewRenderer renderer = GetRenderer(node);
			if (renderer == null)
			{
				base.DrawCell(node, nColumnIndex, g);
				return;
			}
			renderer.DrawCell(new PropertyNodeDescription(node, nColumnIndex, false), nColumnIndex, g);
		}

		public override Rectangle GetEditableArea(TreeTableViewNode node, int nColumnIndex, Graphics g)
		{
			IPropertyViewRenderer renderer = GetRenderer(node);
			return renderer != null ? renderer.GetEditableArea(new PropertyNodeDescription(node, nColumnIndex, true), nColumnIndex, g) : base.GetEditableArea(node, nColumnIndex, g);
		}

		protected override Brush GetBackColorBrush(TreeTableViewNode node, int nColumnIndex)
		{
			return PropertyNameRenderer.CategoryBrush(node) ?? base.GetBackColorBrush(node, nColumnIndex);
		}

		private static IPropertyViewRenderer GetRenderer(TreeTableViewNode node)
		{
			IPropertyViewNodeItem item = PropertyNodeDescription.GetItem(node);
			return item != null && item.RendererFactory != null ? item.RendererFactory.CreatePropertyViewRenderer(item.Id) : null;
		}
	}

	/// <summary>
	/// Edits values: with the editor of the node's editor factory, a drop-down list of the object
	/// wrapper's entries, or a text box.
	/// </summary>
	internal class PropertyValueEditor : ITreeTableViewEditor
	{
		private IPropertyViewEditor2 _editor;

		public Control BeginEdit(TreeTableViewNode node, int nColumnIndex, char cImmediate, ref bool bEditComplete)
		{
			_editor = null;
			IPropertyViewNodeItem item = PropertyNodeDescription.GetItem(node);
			if (item.ObjectWrapper != null)
			{
				ComboBox combo = new ComboBox();
				combo.DropDownStyle = ComboBoxStyle.DropDownList;
				combo.Font = node.View.Font;
				combo.Bounds = node.GetBounds(nColumnIndex, CellBoundsPortion.Content);
				string stValue = Convert.ToString(item.Value);
				foreach (object entry in item.ObjectWrapper.ConvertToArrayObject(item.Value))
				{
					int nIndex = combo.Items.Add(entry);
					if (Convert.ToString(entry) == stValue)
						combo.SelectedIndex = nIndex;
				}
				combo.Tag = item.ObjectWrapper;
				return combo;
			}
			if (item.EditorFactory != null)
			{
				_editor = item.EditorFactory.CreatePropertyViewEditor(item.Id) as IPropertyViewEditor2;
				if (_editor != null)
					return _editor.BeginEdit(new PropertyNodeDescription(node, nColumnIndex, true), nColumnIndex, cImmediate, ref bEditComplete);
			}
			return TextBoxTreeTableViewEditor.TextBox.BeginEdit(node, nColumnIndex, cImmediate, ref bEditComplete);
		}

		public object AcceptEdit(TreeTableViewNode node, Control control)
		{
			ComboBox combo = control as ComboBox;
			if (combo != null && combo.Tag is IPropertyViewObjectWrapper)
				return combo.SelectedItem != null ? ((IPropertyViewObjectWrapper)combo.Tag).ConvertToStandardObject(new ArrayList { combo.SelectedItem }) : null;
			if (_editor != null)
				return _editor.AcceptEdit(new PropertyNodeDescription(node, PropertyViewControl.COLIDX_VALUE, true), control);
			return TextBoxTreeTableViewEditor.TextBox.AcceptEdit(node, control);
		}

		public bool OneClickEdit(TreeTableViewNode node, int nColumnIndex)
		{
			IPropertyViewNodeItem item = PropertyNodeDescription.GetItem(node);
			if (item.ObjectWrapper != null)
				return true;
			IPropertyViewEditor2 editor = item.EditorFactory != null ? item.EditorFactory.CreatePropertyViewEditor(item.Id) as IPropertyViewEditor2 : null;
			return editor != null && editor.OneClickEdit(new PropertyNodeDescription(node, nColumnIndex, true), nColumnIndex);
		}
	}
}
