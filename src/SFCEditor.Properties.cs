using System;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.InputAssistant;
using PELTELOR.ElreVia.PropertyView;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.SFCEditor
{
	/// <summary>
	/// The properties part of the chart editor: the property view lists the attributes of the
	/// selected element and changes them undoably, and the host's input assistant fills the text
	/// of the focused element.
	/// </summary>
	public partial class SFCEditor : IPropertyViewContent, IInputAssistantTarget
	{
		#region properties

		private static readonly EmbeddedObjectPropertyViewRendererFactory s_embeddedObjectRendererFactory = new EmbeddedObjectPropertyViewRendererFactory();

		private IPropertyView _propertyView;

		/// <summary>
		/// The property view that shows the selection, set by the view; it follows the selection
		/// and every layout of the chart.
		/// </summary>
		public IPropertyView PropertyView
		{
			get { return _propertyView; }
			set
			{
				if (_propertyView == null && value != null)
				{
					_gfxEdControl.SelectionChanged += new EventHandler(OnSelectionChanged);
				}
				else if (_propertyView != null && value == null)
				{
					_gfxEdControl.SelectionChanged -= new EventHandler(OnSelectionChanged);
				}
				_propertyView = value;
			}
		}

		/// <summary>
		/// The attributes of the one selected element that are not hidden, under their categories:
		/// enumerated values as a choice, the others as text with the input assistant categories of
		/// the attribute; attributes that name an embedded action or transition are read-only and
		/// drawn grey. Online everything is read-only.
		/// </summary>
		public IPropertyViewNodeItem[] GetPropertyNodes()
		{
			ISFCImplementationObject implementation = GetImplementationObject(false);
			ISFCElement element = implementation != null ? GetSelectedElement(implementation) : null;
			if (element == null)
			{
				return new IPropertyViewNodeItem[0];
			}
			IPropertyViewNodeItemFactory factory = APEnvironment.CreatePropertyViewNodeItemFactory();
			LList<IPropertyViewNodeItem> topNodes = new LList<IPropertyViewNodeItem>();
			LDictionary<Guid, IPropertyViewNodeItem> categoryNodes = new LDictionary<Guid, IPropertyViewNodeItem>();
			bool bOnline = IsOnline();
			foreach (ISFCAttribute attribute in element.Attributes)
			{
				ISFCAttributeDescription description = implementation.GetAttributeDescription(attribute.AttributeId);
				if (description == null || description.Hidden)
				{
					continue;
				}
				IPropertyViewNodeItem node = factory.CreatePropertyNode(attribute.AttributeId, description.Title, attribute.Value.Value);
				node.Tag = attribute.Id;
				bool bEmbedded = NamesEmbeddedObject(element, attribute);
				if (description.EnumValues != null && !bOnline)
				{
					node.ObjectWrapper = new EnumPropertyWrapper(description.EnumValues);
				}
				else
				{
					node.EditorFactory = new InputAssistantTextBoxEditorFactory(Common.GetInputAssistentCategories(implementation, attribute), bOnline || bEmbedded, ProjectHandle, ObjectGuid);
				}
				if (bEmbedded)
				{
					node.RendererFactory = s_embeddedObjectRendererFactory;
				}
				IPropertyViewNodeItem parent = GetCategoryNode(implementation, description.ParentCategory, factory, categoryNodes, topNodes);
				if (parent != null)
				{
					parent.AddChild(node);
				}
				else
				{
					topNodes.Add(node);
				}
			}
			return topNodes.ToArray();
		}

		/// <summary>
		/// Writes the value entered for an attribute (a text, or the index of an enumerated value)
		/// as an undoable change: through the attribute's text cell where the chart shows one, else
		/// as Set initial step where it makes a step initial, else through a
		/// <see cref="ChangeAttributeAction"/>; an unchanged value is left alone.
		/// </summary>
		public void SetPropertyValue(IPropertyViewNodeItem node, object value)
		{
			ISFCImplementationObject implementation = GetImplementationObject(false);
			if (node == null || !(node.Tag is long) || implementation == null || IsOnline())
			{
				return;
			}
			string stText = value as string;
			EnumPropertyWrapper wrapper = node.ObjectWrapper as EnumPropertyWrapper;
			if (wrapper != null && value is int)
			{
				wrapper.StandardObject = value;
				stText = (string)wrapper.ArrayListObject[(int)wrapper.StandardObject];
			}
			ISFCAttribute attribute = implementation.FindItem((long)node.Tag) as ISFCAttribute;
			if (stText == null || attribute == null || stText == attribute.Value.Value)
			{
				return;
			}
			SFCTextCell textCell = _adapter.GetCell(attribute.Id) as SFCTextCell;
			if (textCell != null)
			{
				// As an edit in place of the text: a step's new name also renames the actions
				// named after the step.
				textCell.Text = stText;
			}
			else if (attribute.AttributeId == Common.GUID_ATTRIBUTE_INITSTEP && stText == "TRUE")
			{
				// As SFC > Set initial step: every other step becomes a plain one in the same undo step.
				SetInitStep();
			}
			else
			{
				PerformAction(new ChangeAttributeAction(this, attribute.Id, stText, false));
			}
		}

		/// <summary>
		/// Shows the current selection and values in the property view.
		/// </summary>
		private void UpdatePropertyView()
		{
			if (_propertyView != null)
			{
				_propertyView.UpdateModel();
			}
		}

		private void OnSelectionChanged(object sender, EventArgs e)
		{
			UpdatePropertyView();
		}

		/// <summary>
		/// The element of the selected cells, where they all belong to one; else null.
		/// </summary>
		private ISFCElement GetSelectedElement(ISFCImplementationObject implementation)
		{
			ISFCElement selected = null;
			foreach (GfxCell cell in _gfxEdControl.SelectedCells)
			{
				SFCCell sfcCell = cell as SFCCell;
				ISFCElement element = sfcCell != null ? implementation.GetElement(sfcCell.ItemId) : null;
				if (element == null)
				{
					continue;
				}
				if (selected != null && selected.Id != element.Id)
				{
					return null;
				}
				selected = element;
			}
			return selected;
		}

		/// <summary>
		/// The node of the category (made with those of its parent categories), or null for none.
		/// </summary>
		private static IPropertyViewNodeItem GetCategoryNode(ISFCImplementationObject implementation, Guid guidCategory, IPropertyViewNodeItemFactory factory,
			LDictionary<Guid, IPropertyViewNodeItem> categoryNodes, LList<IPropertyViewNodeItem> topNodes)
		{
			IPropertyViewNodeItem node;
			if (guidCategory == Guid.Empty)
			{
				return null;
			}
			if (categoryNodes.TryGetValue(guidCategory, out node))
			{
				return node;
			}
			ISFCAttributeCategory category = implementation.GetCategory(guidCategory);
			if (category == null)
			{
				return null;
			}
			node = factory.CreateCategoryNode(category.Title);
			categoryNodes[guidCategory] = node;
			IPropertyViewNodeItem parent = GetCategoryNode(implementation, category.ParentCategory, factory, categoryNodes, topNodes);
			if (parent != null)
			{
				parent.AddChild(node);
			}
			else
			{
				topNodes.Add(node);
			}
			return node;
		}

		/// <summary>
		/// True where the attribute names an embedded (deep duplicated) object: a transition
		/// condition its transition object, a step's main, entry or exit action its action object.
		/// </summary>
		private bool NamesEmbeddedObject(ISFCElement element, ISFCAttribute attribute)
		{
			if (element is ISFCTransition && attribute.AttributeId == Common.GUID_ATTRIBUTE_NAME)
			{
				IMetaObjectStub stub = Common.GetTransitionSubObjectByName(ProjectHandle, ObjectGuid, attribute.Value.Value.Trim(), false);
				return stub != null && Common.IsTransitionObjectEmbedded(stub);
			}
			if (element is ISFCStep && (attribute.AttributeId == Common.GUID_ATTRIBUTE_MAINACTION
				|| attribute.AttributeId == Common.GUID_ATTRIBUTE_ENTRYACTION || attribute.AttributeId == Common.GUID_ATTRIBUTE_EXITACTION))
			{
				return Common.IsActionObjectEmbedded(Common.GetActionSubObject(ProjectHandle, ObjectGuid, attribute));
			}
			return false;
		}

		#endregion

		#region input assistant

		/// <summary>
		/// No arguments are inserted with function block calls.
		/// </summary>
		public IInputAssistantArgumentsFormatter FunctionBlockArgumentsFormatter
		{
			get { return null; }
		}

		/// <summary>
		/// No arguments are inserted with function calls.
		/// </summary>
		public IInputAssistantArgumentsFormatter FunctionArgumentsFormatter
		{
			get { return null; }
		}

		/// <summary>
		/// No arguments are inserted with action calls.
		/// </summary>
		public IInputAssistantArgumentsFormatter ActionArgumentsFormatter
		{
			get { return null; }
		}

		/// <summary>
		/// No arguments are inserted with program calls.
		/// </summary>
		public IInputAssistantArgumentsFormatter ProgramArgumentsFormatter
		{
			get { return null; }
		}

		/// <summary>
		/// No arguments are inserted with method calls.
		/// </summary>
		public IInputAssistantArgumentsFormatter MethodArgumentsFormatter
		{
			get { return null; }
		}

		/// <summary>
		/// True where the focused element has a text the input assistant may fill (offline, not
		/// read-only).
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				SFCTextCell cell = InputAssistantTargetCell;
				return cell != null && cell.Editable && !cell.ReadOnly && !IsOnline();
			}
		}

		/// <summary>
		/// The categories of the focused element's text, or null.
		/// </summary>
		public IInputAssistantCategory[] GetInputAssistantCategories()
		{
			SFCTextCell cell = InputAssistantTargetCell;
			return cell != null ? cell.InputAssistantCategories : null;
		}

		/// <summary>
		/// Writes the chosen text into the focused element's text, as an edit in place does.
		/// </summary>
		public void InputAssistantCompleted(string stText)
		{
			SFCCell cell = _gfxEdControl.FocusedCell as SFCCell;
			if (cell != null && IsEnabled)
			{
				cell.InputAssistantCompleted(stText);
			}
		}

		private SFCTextCell InputAssistantTargetCell
		{
			get
			{
				SFCCell cell = _gfxEdControl.FocusedCell as SFCCell;
				return cell != null ? cell.GetInputAssistantTargetCell() : null;
			}
		}

		#endregion
	}
}
