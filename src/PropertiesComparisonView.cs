using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.ProjectCompare;
using PELTELOR.ElreVia.SFCObject;

namespace PELTELOR.ElreVia.SFCEditor
{
	/// <summary>
	/// SFC's implementation of the properties comparison view.
	/// </summary>
	public class PropertiesComparisonView : Form
	{
		/// <summary>
		/// Default constructor for PropertiesComparisonView
		/// </summary>
		public PropertiesComparisonView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Initializes the content of the view.
		/// </summary>
		/// <param name="diffAttributes">The attributes to compare.</param>
		/// <param name="sfcImplObjLeft">The left SFC implementation object.</param>
		/// <param name="sfcImplObjRight">The right SFC implementation object.</param>
		/// <param name="stLeftColumnTitle">The title of the column to show left item's attribute value</param>
		/// <param name="stRightColumnTitle">The title of the column to show right item's attribute value</param>
		internal void Initialize(IDiffItem[] diffAttributes, ISFCImplementationObject sfcImplObjLeft, 
			ISFCImplementationObject sfcImplObjRight, string stLeftColumnTitle, string stRightColumnTitle)
		{
			// Only changed attributes become rows. With no changes the table is empty and nothing
			// gets selected.
			_treeTableView.Model = new AttributesModel(diffAttributes, sfcImplObjLeft, sfcImplObjRight
				, stLeftColumnTitle, stRightColumnTitle);

			// Select first node
			if (_treeTableView.Nodes.Count > 0)
			{
				_treeTableView.Nodes[0].Selected = true;
				_treeTableView.Nodes[0].Focus(0);
			}

			// Widths are set after the model so they fit the rows just added.
			UpdateColumnWidths();
		}

		/// <summary>
		/// Delegate method for adjusting the column widths of the view.
		/// </summary>
		/// <param name="sender">The object that triggered this event.</param>
		/// <param name="e">Specific event args.</param>
		private void OnModelChanged(object sender, TreeTableModelEventArgs e)
		{
			UpdateColumnWidths();
		}

		/// <summary>
		/// Iterates through columns and sets column widths.
		/// </summary>
		private void UpdateColumnWidths()
		{
			// Every column is adjusted, going from the last one to the first.
			for (int i = _treeTableView.Columns.Count - 1; i >= 0; --i)
				_treeTableView.AdjustColumnWidth(i, true);
		}

		/// <summary>
		/// Delegate method for closing the form.
		/// </summary>
		/// <param name="sender">The object that triggered this event.</param>
		/// <param name="e">Specific event args.</param>
		private void _buttonOK_Click(object sender, EventArgs e)
		{
			// The button is both AcceptButton and CancelButton and has DialogResult Cancel. Enter,
			// Escape and a click all close the dialog with a Cancel result.
			Close();
		}

		#region Windows Forms Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Initialize the components residing in this view.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertiesComparisonView));
			this._treeTableView = new PELTELOR.ElreVia.Controls.Controls.TreeTableView();
			this._buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// _treeTableView
			// 
			resources.ApplyResources(this._treeTableView, "_treeTableView");
			this._treeTableView.BackColor = System.Drawing.SystemColors.Window;
			this._treeTableView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this._treeTableView.DoNotShrinkColumnsAutomatically = false;
			this._treeTableView.ForceFocusOnClick = false;
			this._treeTableView.GridLines = false;
			this._treeTableView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this._treeTableView.HideSelection = false;
			this._treeTableView.ImmediateEdit = false;
			this._treeTableView.Indent = 20;
			this._treeTableView.KeepColumnWidthsAdjusted = false;
			this._treeTableView.Model = null;
			this._treeTableView.MultiSelect = true;
			this._treeTableView.Name = "_treeTableView";
			this._treeTableView.NoSearchStrings = false;
			this._treeTableView.OpenEditOnDblClk = false;
			this._treeTableView.ReadOnly = false;
			this._treeTableView.Scrollable = true;
			this._treeTableView.ShowLines = false;
			this._treeTableView.ShowPlusMinus = false;
			this._treeTableView.ShowRootLines = false;
			this._treeTableView.ToggleOnDblClk = false;
			// 
			// _buttonOK
			// 
			resources.ApplyResources(this._buttonOK, "_buttonOK");
			this._buttonOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._buttonOK.Name = "_buttonOK";
			this._buttonOK.UseVisualStyleBackColor = true;
			this._buttonOK.Click += new System.EventHandler(this._buttonOK_Click);
			// 
			// PropertiesComparisonView
			// 
			this.AcceptButton = this._buttonOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._buttonOK;
			this.Controls.Add(this._buttonOK);
			this.Controls.Add(this._treeTableView);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PropertiesComparisonView";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}

		private System.ComponentModel.IContainer components = null;
		private PELTELOR.ElreVia.Controls.Controls.TreeTableView _treeTableView;
		private System.Windows.Forms.Button _buttonOK;

		#endregion
	}

    /// <summary>
    /// Attributes Table Model (names, left values and right values).
    /// </summary>
    internal class AttributesModel : AbstractTreeTableModel
    {
        /// <summary>
        /// Default constructor for AttributesModel
        /// </summary>
        /// <param name="diffAttributes">The attributes to compare.</param>
        /// <param name="sfcImplObjLeft">The left SFC implementation object.</param>
        /// <param name="sfcImplObjRight">The right SFC implementation object.</param>
        /// <param name="stLeftColumnTitle">The title of the column to show left item's attribute value</param>
		/// <param name="stRightColumnTitle">The title of the column to show right item's attribute value</param>
		public AttributesModel(IDiffItem[] diffAttributes, ISFCImplementationObject sfcImplObjLeft, 
			ISFCImplementationObject sfcImplObjRight, string stLeftColumnTitle, string stRightColumnTitle)
        {
            // Construct column collection
            UnderlyingModel.AddColumn(Strings.GetString("SFCCompare_Name"), HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, false);
            // The column order is name 0, left 1, right 2. AttributeDiffNode.GetValue and the
            // renderer's column checks rely on it. The name column uses the plain label renderer,
            // so only the value columns get colours.
            UnderlyingModel.AddColumn(stLeftColumnTitle, HorizontalAlignment.Left, PropertiesComparerRenderer.Singleton, TextBoxTreeTableViewEditor.TextBox, false);
            UnderlyingModel.AddColumn(stRightColumnTitle, HorizontalAlignment.Left, PropertiesComparerRenderer.Singleton, TextBoxTreeTableViewEditor.TextBox, false);

			// Populate row data
			foreach (IDiffItem diffItem in diffAttributes)
			{
				if (diffItem.DiffState != DiffState.Unchanged)
				{
					// An added or deleted row holds an attribute on one side only; the other
					// side's value is shown empty.
					Debug.Assert(diffItem.LeftItem is ISFCAttribute || diffItem.RightItem is ISFCAttribute);

					ISFCAttribute attrLeft = diffItem.LeftItem as ISFCAttribute;
					ISFCAttribute attrRight = diffItem.RightItem as ISFCAttribute;

					// The row title always comes from the left object's description of the
					// attribute's id.
					AttributeDiffNode node = new AttributeDiffNode(diffItem,
						sfcImplObjLeft.GetAttributeDescription((attrLeft ?? attrRight).AttributeId).Title,
						(attrLeft != null) ? attrLeft.Value.Value : string.Empty, (attrRight != null) ? attrRight.Value.Value : string.Empty);

					UnderlyingModel.AddRootNode(node);
				}
			}
		}
	}

	/// <summary>
	/// Provides a data container for one row.
	/// </summary>
	internal class AttributeDiffNode : ITreeTableNode
	{
		/// <summary>
		/// This is a read-only leaf row. It has no children and no parent, and no column can be
		/// edited.
		/// </summary>
		private IDiffItem _diffItem;
		private string _stAttributeDescription;
		private string _stLeftValue;
		private string _stRightValue;

		/// <summary>
		/// Default constructor for AttributeDiffNode
		/// </summary>
		/// <param name="diffItem">IDiffItem containing the diff state.</param>
		/// <param name="stAttributeDescription">A string for the attribute title.</param>
		/// <param name="stLeftValue">A string containing the left item's attribute value.</param>
		/// <param name="stRightValue">A string containing the right item's attribute value.</param>
		public AttributeDiffNode(IDiffItem diffItem, string stAttributeDescription, string stLeftValue, string stRightValue)
		{
			  _diffItem = diffItem;
			  _stAttributeDescription = stAttributeDescription;
			  _stLeftValue = stLeftValue;
			  _stRightValue = stRightValue;
		}

		/// <summary>
        /// Returns the diff item associated with this node.
        /// </summary>
		public IDiffItem DiffItem
		{
			get { return _diffItem; }
		}

		#region ITreeTableNode Members

		public int ChildCount
		{
			get { return 0; }
		}

		public ITreeTableNode GetChild(int nIndex)
		{
			// Any index is out of range, since ChildCount is always 0.
			throw new ArgumentOutOfRangeException("nIndex");
		}

		public int GetIndex(ITreeTableNode node)
		{
			return -1;
		}

		public object GetValue(int nColumnIndex)
		{
			switch (nColumnIndex)
			{
				// These indexes must match the column order added in AttributesModel.
				case 0: return _stAttributeDescription;
				case 1: return _stLeftValue;
				case 2: return _stRightValue;
			}
			throw new ArgumentOutOfRangeException("nColumnIndex");
		}

		public bool HasChildren
		{
			get { return false; }
		}

		public bool IsEditable(int nColumnIndex)
		{
			return false;
		}

		public ITreeTableNode Parent
		{
			get { return null; }
		}

		public void SetValue(int nColumnIndex, object value)
		{
			// The rows are read-only, which matches IsEditable returning false.
			throw new NotSupportedException();
		}

		public void SwapChildren(int nIndex1, int nIndex2)
		{
			// There are no children, so any swap is out of range.
			throw new ArgumentOutOfRangeException("nIndex1");
		}
		#endregion
	}

	/// <summary>
	/// Custom renderer - enhances the label renderer, adding coloring capabilities/
	/// </summary>
	internal class PropertiesComparerRenderer : LabelTreeTableViewRenderer
	{
		/// <summary>
		/// Singleton instance of PropertiesComparerRenderer.
		/// </summary>
		internal static readonly PropertiesComparerRenderer Singleton = new PropertiesComparerRenderer();

		/// <summary>
		/// Default constructor for PropertiesComparerRenderer
		/// </summary>
		private PropertiesComparerRenderer() : base(false)
		{
		}

		/// <summary>
		/// Returns the color of the text based on the diff state.
		/// </summary>
		/// <param name="node">The tree view node to be colored.</param>
		/// <param name="nColumnIndex">Specifies, which column is effected.</param>
		/// <returns>Forecolor as brush.</returns>
		protected override Brush GetForeColorBrush(TreeTableViewNode node, int nColumnIndex)
		{
			if (null == node)
			{
				throw new ArgumentNullException("node");
			}

			if (null == node.View)
			{
				throw new ArgumentNullException("node.View");
			}

			Brush brush;
			// A row whose model node is not an AttributeDiffNode is drawn in black.
			AttributeDiffNode diffNode = node.View.GetModelNode(node) as AttributeDiffNode;

			if (diffNode != null)
			{
				// Added rows are red in every column. Deleted rows are black in the left column
				// (1) and green elsewhere. Modified rows are blue in the left column and black
				// elsewhere. Any other state is black.
				switch (diffNode.DiffItem.DiffState)
				{
					case DiffState.Added: brush = new SolidBrush(Color.Red); break; 
					case DiffState.Deleted: brush = (nColumnIndex == 1) ? new SolidBrush(Color.Black) : new SolidBrush(Color.Green); break;
					case DiffState.Modified: brush = (nColumnIndex == 1) ? new SolidBrush(Color.Blue) : new SolidBrush(Color.Black); break;
					default: brush = new SolidBrush(Color.Black); break;
				}
				return brush;
			}

			return new SolidBrush(Color.Black);
		}
	}
}
