/*
 * Editor options page that copies layout and view settings from OptionsHelper into its controls
 * when constructed and writes them back in Save. Its ShowPropertiesTreeModel builds a tree with
 * one root per SFC element class, nested category nodes and one node per visible attribute, each
 * with check boxes for showing the value and the name. Save pushes the numeric and check box
 * values back, then calls Flush on the model's class nodes, and refills navigator views only when
 * an embedded-object flag changed. The font button is different: it writes TextOptionsHelper at
 * once, without waiting for Save.
 */
using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.SFCEditor
{
	/// <summary>
	/// UserControl for the editor's layout and view options.
	/// </summary>
	[PELTELOR.ElreVia.Core.OnlineHelp.AssociatedOnlineHelpTopicAttribute("elrevia.chm::/_cds_dlg_options_as_editor.htm")]
	[PELTELOR.ElreVia.Core.OnlineHelp.AssociatedOnlineHelpTopicAttribute("core.SFCEditor.Options.chm::/core_sfceditor_options_home.htm")]
	public partial class OptionControl : UserControl
	{
		public OptionControl()
		{
			// Must run first: every control assigned below is created here.
			InitializeComponent();
			// init Layout
			// Size
			_stepHeightNumeric.Value			= OptionsHelper.StepHeight;
			// Assigning NumericUpDown.Value outside Minimum..Maximum throws; the designer sets the
			// minimum to 2 for the widths and 1 for the step height.
			_stepWidthNumeric.Value				= OptionsHelper.StepWidth;
			_actionWidthNumeric.Value			= OptionsHelper.ActionWidth;
			_qualifierWidthNumeric.Value		= OptionsHelper.QualifierWidth;
			_propertyWidthNumeric.Value			= OptionsHelper.PropertyWidth;
			_stepTimeCheckBox.Checked			= OptionsHelper.ShowOnlineStepTime;
			// The combo box holds three items, so a stored value outside -1..2 makes this setter
			// throw ArgumentOutOfRangeException.
			_comboBoxDefaultInsertionMethod.SelectedIndex = OptionsHelper.StepActionsDefaultInsertionMethod;
			_cbShowEmbeddedObjects.Checked		= OptionsHelper.ShowEmbeddedObjects;
			_cbShowEmbeddedObjectsInProjectCompare.Checked = OptionsHelper.ShowEmbeddedObjectsInProjectCompare;
			// Only visibility depends on the adorner check; the box is still loaded here and saved
			// in Save when hidden.
			_cbShowEmbeddedObjectsInProjectCompare.Visible = HiddenObjectAdornerHelper.ExistsItfIHiddenObjectAdorner2();
			// init Properties TreeTableView
			try
			{
				// EndUpdate sits in finally, so the view leaves update mode even if building the
				// model throws while it queries the environment factories.
				_showPropertiesTreeTableView.BeginUpdate();
				_showPropertiesTreeTableView.Model = new ShowPropertiesTreeModel();
				_showPropertiesTreeTableView.ExpandAll();
			}
			finally
			{
				_showPropertiesTreeTableView.EndUpdate();
			}
		}


		/// <summary>
		/// See <see cref="Control.OnLoad"/>.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

            _showPropertiesTreeTableView.FitToControl(true, false, true);
		}


		/// <summary>
		/// Always returns true; stMessage and failedControl are never set, so the caller never sees
		/// a failure from this page.
		/// </summary>
		public bool Save(ref string stMessage, ref Control failedControl)
		{
			// The decimal to int casts truncate any fraction.
			OptionsHelper.ActionWidth		= (int)(_actionWidthNumeric.Value);
			OptionsHelper.StepWidth			= (int)(_stepWidthNumeric.Value);
			OptionsHelper.StepHeight		= (int)(_stepHeightNumeric.Value);
			OptionsHelper.QualifierWidth	= (int)(_qualifierWidthNumeric.Value);
			OptionsHelper.PropertyWidth		= (int)(_propertyWidthNumeric.Value);
			OptionsHelper.ShowOnlineStepTime = _stepTimeCheckBox.Checked;
			OptionsHelper.StepActionsDefaultInsertionMethod = _comboBoxDefaultInsertionMethod.SelectedIndex;

			(_showPropertiesTreeTableView.Model as ShowPropertiesTreeModel).Flush();

			// Compares stored values with the check boxes before writing, so the costly navigator
			// refill runs only on a real change; both flags are written together even if only one
			// differs.
			if (OptionsHelper.ShowEmbeddedObjects != _cbShowEmbeddedObjects.Checked || OptionsHelper.ShowEmbeddedObjectsInProjectCompare != _cbShowEmbeddedObjectsInProjectCompare.Checked)
			{
				OptionsHelper.ShowEmbeddedObjects = _cbShowEmbeddedObjects.Checked;
				OptionsHelper.ShowEmbeddedObjectsInProjectCompare = _cbShowEmbeddedObjectsInProjectCompare.Checked;
				
				// refresh explorer view
				if (APEnvironment.Engine.Frame != null)
				{
					Core.Views.IView[] views = APEnvironment.Engine.Frame.GetViews();
					if (views != null)
					{
						// Only views implementing INavigatorControl are refilled; other views are
						// left untouched.
						foreach (Core.Views.IView view in views)
						{
							if (view is NavigatorControl.INavigatorControl)
								(view as NavigatorControl.INavigatorControl).Refill();
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Shows a Font Dialog when the Button is clicked and stores the chosen font in the text options and on the button.
		/// </summary>
		/// <param name="sender">Default parameter for EventHandler: The sender object.</param>
		/// <param name="e">Default parameter for EventHandler: Mouse and/or keydown informations.</param>
		private void _fontButton_Click(object sender, System.EventArgs e)
		{
			string fontName = TextOptionsHelper.Font;
			float fontSize = TextOptionsHelper.FontSize;
			// The dialog opens in Regular style; whatever style the user picks is discarded,
			// because only name and size are stored.
			System.Drawing.FontStyle fontStyle = System.Drawing.FontStyle.Regular;
			_fontDialog.Font = CombineFont(fontName, fontSize, fontStyle);
			if (_fontDialog.ShowDialog(this) == DialogResult.OK)
			{
				SplitFont(_fontDialog.Font, out fontName, out fontSize, out fontStyle);
				// The button font below is always built in Regular style, and the Font constructor
				// throws for a family without it, so such a font is rejected and the stored
				// options stay unchanged.
				if (!_fontDialog.Font.FontFamily.IsStyleAvailable(System.Drawing.FontStyle.Regular))
				{
					string msg = string.Format(Strings.GetString("WrongFont"), fontName);
					APEnvironment.Engine.MessageService.Error(msg);
					return;
				}
				// Stored immediately, not in Save, so cancelling the options page does not undo a
				// font change.
				TextOptionsHelper.Font = fontName;
				TextOptionsHelper.FontSize = fontSize;
				_fontButton.Font = CombineFont(fontName, fontSize, System.Drawing.FontStyle.Regular);
			}
		}

		/// <summary>
		/// Creates a font from name, size and style.
		/// </summary>
		/// <param name="stFontName">The name of the font (as string).</param>
		/// <param name="fFontSize">The size of the font (as float).</param>
		/// <param name="fontStyle">The style of the font (as FontStyle).</param>
		private System.Drawing.Font CombineFont(string stFontName, float fFontSize, System.Drawing.FontStyle fontStyle)
		{
			return new System.Drawing.Font(stFontName, fFontSize, fontStyle);
		}

		/// <summary>
		/// Splits a font into name, size and style.
		/// </summary>
		/// <param name="stFontName">The name of the font.</param>
		/// <param name="fFontSize">The size of the font.</param>
		/// <param name="fontStyle">The style of the font.</param>
		private void SplitFont(System.Drawing.Font font, out string stFontName, out float fFontSize, out System.Drawing.FontStyle fontStyle)
		{
			stFontName = font.Name;
			fFontSize = font.Size;
			fontStyle = font.Style;
		}
	}//Class: OptionControl



	/// <summary>
	/// Tree model for the properties view; column positions match the COLIDX constants.
	/// </summary>
	public class ShowPropertiesTreeModel : PELTELOR.ElreVia.Controls.Controls.AbstractTreeTableModel
	{
		public ShowPropertiesTreeModel()
		{
			// Column order fixes the indexes: name at 0, show-value at 1, show-name at 2.
			base.UnderlyingModel.AddColumn(Strings.GetString("ShowProperties.Column.Property"), HorizontalAlignment.Left, MyIconLabelTreeTableViewRenderer.NormalString, MyIconTextBoxTreeTableViewEditor.TextBox, false);
			base.UnderlyingModel.AddColumn(Strings.GetString("ShowProperties.Column.Value"), HorizontalAlignment.Left, MyCheckBoxTreeTableViewRenderer.CheckBox,	MyCheckBoxTreeTableViewEditor.CheckBox,	true);
			base.UnderlyingModel.AddColumn(Strings.GetString("ShowProperties.Column.Name"),  HorizontalAlignment.Left, MyCheckBoxTreeTableViewRenderer.CheckBox,	MyCheckBoxTreeTableViewEditor.CheckBox,	true);

			// Columns must exist before nodes are added, so the tree is filled last.
			Refill();
		}


		public const int COLIDX_NAME		= 0;
		public const int COLIDX_SHOWVALUE	= 1;
		public const int COLIDX_SHOWNAME	= 2;


		public void RaiseChanged(PELTELOR.ElreVia.Controls.Controls.ITreeTableNode node)
		{
			if (node == null)
				throw new ArgumentNullException("node");

			// Root nodes have no parent, so their index is taken from the sentinel that holds all
			// roots.
			int idx = (node.Parent != null) ? node.Parent.GetIndex(node) : base.UnderlyingModel.Sentinel.GetIndex(node);
			base.RaiseChanged(new PELTELOR.ElreVia.Controls.Controls.TreeTableModelEventArgs(node, idx, node));
		}


		public void Invalidate()
		{
			// With no roots nothing is raised; otherwise only the first root is reported as
			// structurally changed.
			if (base.UnderlyingModel.Sentinel.ChildCount > 0)
			{
				PELTELOR.ElreVia.Controls.Controls.ITreeTableNode root = base.UnderlyingModel.Sentinel.GetChild(0);
				int idx = (root.Parent != null) ? root.Parent.GetIndex(root) : base.UnderlyingModel.Sentinel.GetIndex(root);
				RaiseStructureChanged(new PELTELOR.ElreVia.Controls.Controls.TreeTableModelEventArgs(null, idx, root));
			}
		}


		public void Flush()
		{
			// Only direct children of the sentinel, the class nodes, are flushed; children that
			// are not AbstractShowPropertyNode are skipped.
			for (int i = 0; i < base.UnderlyingModel.Sentinel.ChildCount; i++)
			{
				AbstractShowPropertyNode node = base.UnderlyingModel.Sentinel.GetChild(i) as AbstractShowPropertyNode;
				if (node != null)
				{
					node.Flush();
				}
			}
		}


		void Refill()
		{
			// Clearing first keeps a repeated Refill from duplicating class nodes; if no
			// implementation object is created, the tree stays empty.
			base.UnderlyingModel.ClearRootNodes();

			ISFCElementFactory2 fact = APEnvironment.CreateSFCElementFactory();
			ISFCImplementationObject impl = APEnvironment.CreateSFCImplementationObjectFactory().Create() as ISFCImplementationObject;
			if (impl == null) return;

			foreach (ISFCElement elem in fact.ClassElements)
			{
				AddNode(elem, fact, impl);
			}
		}


		/// <summary>
		/// The category dictionary is new for each class, so a category shared by two classes gets
		/// a separate node under each. A class without visible attributes still becomes a root.
		/// </summary>
		private void AddNode(ISFCElement element, ISFCElementFactory2 factory, ISFCImplementationObject impl)
		{
			ISFCAttribute[] attrs = element.Attributes;

			ClassNode classNode = new ClassNode(this, null, factory.GetElementClassName(element), factory.GetElementClassKey(element), System.Drawing.Bitmap.FromHicon(factory.GetElementClassIcon(element).Handle));

			LDictionary<Guid, AbstractShowPropertyNode> dictCategories = new LDictionary<Guid, AbstractShowPropertyNode>();

			foreach (ISFCAttribute attr in attrs)
			{
				ISFCAttributeDescription desc = impl.GetAttributeDescription(attr.AttributeId);
				if (desc == null || desc.Hidden)					continue;
				// Attributes whose description marks them hidden, or not visible in the editor,
				// get no node.
				if (desc is ISFCAttributeDescription2 && !((desc as ISFCAttributeDescription2).EditorVisibilityHint))		continue;

				// Example: an attribute in category B whose parent is A creates A under the class,
				// B under A, and the lookup below then finds B as the parent.
				InsertCategoryNodes(impl, classNode, dictCategories, desc);

				AbstractShowPropertyNode parent		= classNode;
				AbstractShowPropertyNode categoryNode;

				// Falls back to the class node when the category id is empty or no category node
				// was made for it.
				if (desc.ParentCategory != Guid.Empty && dictCategories.TryGetValue(desc.ParentCategory, out categoryNode))
				{
					parent = categoryNode;
				}

				AttributeNode attrNode = new AttributeNode(this,		parent, desc.Title, attr.AttributeId);
				parent.AddChild(attrNode);
			}

			// The class node joins the model only after all its children are attached.
			base.UnderlyingModel.AddRootNode(classNode);
		}


		/// <summary>
		/// Looks up the attribute's category; unknown ids add no nodes.
		/// </summary>
		private void InsertCategoryNodes(ISFCImplementationObject impl,
										 AbstractShowPropertyNode parent,
										 LDictionary<Guid, AbstractShowPropertyNode> dictCategories,
										 ISFCAttributeDescription desc)
		{
			ISFCAttributeCategory category = impl.GetCategory(desc.ParentCategory);
			// An attribute without a category (empty id) hangs under the class node alone.
			if (category != null)
				InsertCategoryNodes(impl, parent, dictCategories, category);
		}


		private AbstractShowPropertyNode InsertCategoryNodes(ISFCImplementationObject impl,
															 AbstractShowPropertyNode parent,
															 LDictionary<Guid, AbstractShowPropertyNode> dictCategories,
															 ISFCAttributeCategory category)
		{
			AbstractShowPropertyNode categoryNode;

			// A category already seen for this class is returned as is, so each category appears
			// once and attributes sharing it land under the same node.
			if (!dictCategories.TryGetValue(category.Id, out categoryNode))
			{
				if (category.ParentCategory != Guid.Empty)
				{
					ISFCAttributeCategory parentCategory = impl.GetCategory(category.ParentCategory);
					// Parent categories are inserted first, so the new node is made and added below
					// its nearest parent category instead of the class node.
					parent = InsertCategoryNodes(impl, parent, dictCategories, parentCategory);
				}

				categoryNode = new CategoryNode(this, parent, category.Title);
				// Registered before the recursion returns, so later attributes and subcategories
				// reuse this node.
				dictCategories[category.Id] = categoryNode;

				parent.AddChild(categoryNode);
			}

			return categoryNode;
		}
	}//ShowPropertiesTreeModel
}
