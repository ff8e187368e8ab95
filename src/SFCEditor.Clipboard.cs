using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.ActionObject;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ImplementationObject;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.SFCEditor
{
	/// <summary>
	/// The clipboard part of the chart editor (cut, copy, paste, paste after, with copies of the
	/// embedded action and transition objects), the entry and exit actions of a step, and the deep
	/// duplication of the chart's actions and transitions.
	/// </summary>
	public partial class SFCEditor
	{
		#region clipboard

		/// <summary>
		/// True if chart elements are selected (as Delete counts them).
		/// </summary>
		internal bool CanCopy
		{
			get { return SelectedElementIds.Count > 0; }
		}

		/// <summary>
		/// True if chart elements are selected and the chart can be changed.
		/// </summary>
		internal bool CanCut
		{
			get { return CanCopy && CanDelete; }
		}

		/// <summary>
		/// True if the clipboard holds chart elements that can go before the focused element.
		/// </summary>
		internal bool CanPaste
		{
			get { return CanPasteAt(false); }
		}

		/// <summary>
		/// True if the clipboard holds chart elements that can go after the focused element.
		/// </summary>
		public bool CanPasteAfter
		{
			get { return CanPasteAt(true); }
		}

		/// <summary>
		/// Copies the selected elements to the clipboard, then deletes them.
		/// </summary>
		internal void Cut()
		{
			if (!CanCut)
			{
				return;
			}
			Copy();
			Delete();
		}

		/// <summary>
		/// Writes the selected elements to the clipboard, with copies of the embedded action and
		/// transition objects they name. Where only part of a branch is selected, the branch keeps
		/// the selected parts; a branch left with one arm gives way to that arm's elements. Action
		/// associations selected alone are copied as an action list.
		/// </summary>
		internal void Copy()
		{
			ISFCImplementationObject implementation = GetImplementationObject(false);
			ISFCSegment segment = CurrentSegment;
			if (implementation == null || segment == null)
			{
				return;
			}
			// The elements that Delete removes are copied, as SFCRemoveUnselected keeps them.
			LList<long> llSelected = SelectedElementIds;
			ISFCElement[] selected = SelectedElements.Where(e => llSelected.Contains(e.Id)).ToArray();
			if (selected.Length == 0)
			{
				return;
			}
			ClipboardSelection selection = new ClipboardSelection(ProjectHandle, ObjectGuid);
			if (selected.All(e => e is ISFCActionAssociation))
			{
				foreach (ISFCElement action in selected)
				{
					selection.AddElement((ISFCElement)((ICloneable)action).Clone());
				}
			}
			else
			{
				// Selected elements go whole (a step with all its actions); of an unselected
				// branch only the selected parts stay.
				ISFCSegment copy = (ISFCSegment)((ICloneable)segment).Clone();
				for (int i = copy.ElementCount - 1; i >= 0; i--)
				{
					ISFCElement element = copy.GetElement(i);
					if (element is ISFCBranch && !llSelected.Contains(element.Id))
					{
						element.Accept(new SFCRemoveUnselected(llSelected));
					}
					else if (!llSelected.Contains(element.Id))
					{
						copy.RemoveElement(i);
					}
				}
				copy.Accept(new SFCCleaner(null));
				for (int i = 0; i < copy.ElementCount; i++)
				{
					ISFCElement element = copy.GetElement(i);
					if (element is ISFCBranch && !llSelected.Contains(element.Id))
					{
						selection.UnselectedBranch = true;
					}
					selection.AddElement(element);
				}
			}
			if (selection.Elements == null)
			{
				return;
			}
			MemoryStream stream = new MemoryStream();
			APEnvironment.CreateBinaryArchiveWriter().Write(stream, selection);
			DataObject data = new DataObject();
			data.SetData(selection.DataId, stream);
			Clipboard.SetDataObject(data, true);
		}

		/// <summary>
		/// Inserts the clipboard's elements after (bAfter) or before the focused element: chart
		/// parts into its segment, action associations into its step. The embedded action and
		/// transition objects they carry become new objects of the POU under unique names, which
		/// the elements then name. One undo step.
		/// </summary>
		public void Paste(bool bAfter)
		{
			ISFCImplementationObject implementation = GetImplementationObject(false);
			ClipboardSelection selection = ReadClipboardSelection();
			ISFCContainer parent;
			int nIndex;
			if (implementation == null || selection == null
				|| !FindPastePosition(implementation, selection.Elements, bAfter, out parent, out nIndex))
			{
				return;
			}
			IMetaObjectStub mosPou = Common.GetPOUObject(ProjectHandle, ObjectGuid);
			SFCEmbeddedObjectsDeserializer deserializer = new SFCEmbeddedObjectsDeserializer(ProjectHandle, mosPou.ObjectGuid, this);
			BeginCompoundAction();
			try
			{
				foreach (ISFCElement element in selection.Elements)
				{
					element.Accept(deserializer);
					PerformAction(new InsertElementAction(this, parent.Id, nIndex++, element, true));
				}
			}
			finally
			{
				EndCompoundAction();
			}
		}

		/// <summary>
		/// True if the clipboard holds chart elements that have a place before (or after) the
		/// focused element and the chart can be changed.
		/// </summary>
		private bool CanPasteAt(bool bAfter)
		{
			ISFCImplementationObject implementation = GetImplementationObject(false);
			ClipboardSelection selection = implementation != null && !IsOnline() ? ReadClipboardSelection() : null;
			ISFCContainer parent;
			int nIndex;
			return selection != null && FindPastePosition(implementation, selection.Elements, bAfter, out parent, out nIndex);
		}

		/// <summary>
		/// The selection the clipboard holds, or null.
		/// </summary>
		private static ClipboardSelection ReadClipboardSelection()
		{
			IDataObject data = Clipboard.GetDataObject();
			if (data == null)
			{
				return null;
			}
			foreach (string stFormat in new string[] { Common.CLIPBOARDDATA_SFCSEGMENT, Common.CLIPBOARDDATA_SFCACTIONLIST })
			{
				Stream stream = data.GetDataPresent(stFormat) ? data.GetData(stFormat) as Stream : null;
				if (stream != null)
				{
					stream.Position = 0;
					ClipboardSelection selection = APEnvironment.CreateBinaryArchiveReader().Read(stream) as ClipboardSelection;
					if (selection != null && selection.Elements != null)
					{
						return selection;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The container and index where pasted elements go: action associations into the focused
		/// step (after or before the focused action), other elements into the segment of the
		/// focused element (a focused action stands for its step). False where nothing is focused,
		/// action associations have no step or the other elements do not fit there.
		/// </summary>
		private bool FindPastePosition(ISFCImplementationObject implementation, ISFCElement[] elements, bool bAfter, out ISFCContainer parent, out int nIndex)
		{
			bool bActions = elements.All(e => e is ISFCActionAssociation);
			parent = null;
			nIndex = -1;
			ISFCElement target = GetClipboardTarget(implementation);
			if (target == null)
			{
				return false;
			}
			if (bActions)
			{
				if (target is ISFCActionAssociation)
				{
					parent = implementation.GetElement(target.IdParent) as ISFCStep;
					nIndex = parent != null ? parent.Find(target) + (bAfter ? 1 : 0) : -1;
				}
				else if (target is ISFCStep)
				{
					parent = (ISFCStep)target;
					nIndex = bAfter ? parent.Count : 0;
				}
				return parent != null && nIndex >= 0;
			}
			if (target is ISFCActionAssociation)
			{
				target = implementation.GetElement(target.IdParent);
			}
			if (target is ISFCSegment)
			{
				parent = (ISFCSegment)target;
				nIndex = bAfter ? parent.Count : 0;
				return FitsAt(implementation, (ISFCSegment)parent, nIndex, elements);
			}
			parent = target != null ? implementation.GetElement(target.IdParent) as ISFCSegment : null;
			nIndex = parent != null ? parent.Find(target) + (bAfter ? 1 : 0) : -1;
			return parent != null && nIndex >= 0 && FitsAt(implementation, (ISFCSegment)parent, nIndex, elements);
		}

		/// <summary>
		/// True where the elements inserted at the index of the segment keep steps and transitions
		/// taking turns: each takes the place the one before leaves (a step, macro, jump or
		/// parallel branch that of a step), and the last leaves the place the index had.
		/// </summary>
		private static bool FitsAt(ISFCImplementationObject implementation, ISFCSegment segment, int nIndex, ISFCElement[] elements)
		{
			bool bStepPlace = IsStepPlace(implementation, segment, nIndex);
			foreach (ISFCElement element in elements)
			{
				if ((element is ISFCJump || !IsStepPlaceAfter(element)) != bStepPlace)
				{
					return false;
				}
				bStepPlace = IsStepPlaceAfter(element);
			}
			return bStepPlace == IsStepPlace(implementation, segment, nIndex);
		}

		/// <summary>
		/// The element of the focused cell, else of the first selected one; null where none.
		/// </summary>
		private ISFCElement GetClipboardTarget(ISFCImplementationObject implementation)
		{
			SFCCell cell = _gfxEdControl.FocusedCell as SFCCell;
			if (cell == null)
			{
				cell = _gfxEdControl.SelectedCells.OfType<SFCCell>().FirstOrDefault();
			}
			return cell != null ? implementation.GetElement(cell.ItemId) : null;
		}

		#endregion

		#region entry and exit actions

		/// <summary>
		/// True if one step without an entry (exit) action is selected and the chart can be
		/// changed.
		/// </summary>
		public bool AddEntryExitActionEnabled(bool bExit)
		{
			ISFCStep step = IsOnline() ? null : SelectedStep;
			return step != null && Common.GetIdentifier(bExit ? step.ExitAction : step.EntryAction).Length == 0;
		}

		/// <summary>
		/// Adds an entry (exit) action to the selected step. Unless a default is stored, the user
		/// chooses to link it (the step names an action object of the POU: the one named after the
		/// step where there is one, else a new one) or to embed it (a new action object marked for
		/// deep duplication), then the language of a new action. One undo step.
		/// </summary>
		public void AddEntryExitAction(bool bExit)
		{
			if (!AddEntryExitActionEnabled(bExit))
			{
				return;
			}
			ISFCStep step = SelectedStep;
			ISFCAttribute attribute = bExit ? step.ExitAction : step.EntryAction;
			int nMethod = OptionsHelper.StepActionsDefaultInsertionMethod;
			if (nMethod != (int)StepActionsInsertionMethod.Link && nMethod != (int)StepActionsInsertionMethod.Embedd)
			{
				AddStepActionChoiceControl choice = new AddStepActionChoiceControl();
				string stMessage = Strings.GetString(bExit ? "Command.AddExitAction.Description" : "Command.AddEntryAction.Description");
				if (APEnvironment.MessageService.Prompt(stMessage, PromptChoice.OKCancel, PromptResult.OK, "AddStepAction", choice) != PromptResult.OK)
				{
					return;
				}
				bool bLink, bEmbedd, bSetAsDefault;
				choice.Data(out bLink, out bEmbedd, out bSetAsDefault);
				if (!bLink && !bEmbedd)
				{
					return;
				}
				nMethod = (int)(bEmbedd ? StepActionsInsertionMethod.Embedd : StepActionsInsertionMethod.Link);
				if (bSetAsDefault)
				{
					OptionsHelper.StepActionsDefaultInsertionMethod = nMethod;
				}
			}
			bool bEmbed = nMethod == (int)StepActionsInsertionMethod.Embedd;

			IMetaObjectStub mosPou = Common.GetPOUObject(ProjectHandle, ObjectGuid);
			string stBaseName = Common.GetIdentifier(step.Name) + "_" + (bExit ? Common.STEP_EXIT_ACTION_SUFFIX : Common.STEP_ENTRY_ACTION_SUFFIX);
			IMetaObjectStub mosExisting = bEmbed ? null : Common.GetSubObjectOfPOU(mosPou, stBaseName);
			if (mosExisting != null && typeof(IActionObject).IsAssignableFrom(mosExisting.ObjectType) && !Common.IsActionObjectEmbedded(mosExisting))
			{
				PerformAction(new ChangeAttributeAction(this, attribute.Id, mosExisting.Name, true));
				return;
			}

			IImplementationObjectFactory factory = ChooseImplementationObjectFactory(false);
			if (factory == null)
			{
				return;
			}
			IActionObject2 action = APEnvironment.CreateActionObject();
			action.Implementation = factory.Create();
			LList<IObjectProperty> properties = new LList<IObjectProperty>();
			if (bEmbed)
			{
				IActionObjectDuplicationModeProperty property = APEnvironment.CreateEmbeddedActionProperty();
				property.Deep = true;
				properties.Add(property);
			}
			Guid guidUnused;
			string stName = APEnvironment.ObjectMgr.GetUniqueName(ProjectHandle, mosPou.ObjectGuid, mosPou.Namespace, stBaseName, out guidUnused);
			CompoundAction compound = new CompoundAction(this, true);
			compound.AddAction(new CreateEmbeddedObjectAction(this, ProjectHandle, mosPou.ObjectGuid, action, properties, stName, false));
			compound.AddAction(new ChangeAttributeAction(this, attribute.Id, stName, true));
			PerformAction(compound);
		}

		/// <summary>
		/// Lets the user choose the language of a new action (transition) object; null where the
		/// user cancels.
		/// </summary>
		private IImplementationObjectFactory ChooseImplementationObjectFactory(bool bTransition)
		{
			string[] arguments;
			using (AddEmbeddedActionDialog dialog = new AddEmbeddedActionDialog(bTransition))
			{
				dialog.Initialize(null);
				if (dialog.ShowDialog(FindForm()) != DialogResult.OK)
				{
					return null;
				}
				arguments = dialog.CreateBatchArguments();
			}
			if (arguments == null || arguments.Length != 1)
			{
				return null;
			}
			Guid guidFactory = new Guid(arguments[0]);
			return APEnvironment.CreateImplementationObjectFactories().FirstOrDefault(f => ImplObjectFactoryEntry.TypeGuid(f.GetType()) == guidFactory);
		}

		#endregion

		#region deep duplication

		/// <summary>
		/// Sets (bDeep) or removes deep duplication of the action and transition objects that the
		/// chart names (the Deep flag of their duplication-mode property). One undo step.
		/// </summary>
		public void ChangeObjectDuplicationMode(bool bDeep)
		{
			ISFCImplementationObject implementation = GetImplementationObject(false);
			if (implementation == null || IsOnline())
			{
				return;
			}
			IEmbeddedObjectsReferenceCollector collector = APEnvironment.CreateSFCEmbeddedObjectsReferenceCollector();
			collector.Initialize(ProjectHandle, ObjectGuid, ObjectsCollectorModes.All, false);
			implementation.Root.Accept(collector);
			CompoundAction compound = new CompoundAction(this, false);
			foreach (ISFCObjectReference reference in collector.References.Distinct(new RefGuidComparer()))
			{
				IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(ProjectHandle, reference.ObjectGuid);
				// Only objects whose flag changes, so that undo gives each its flag back.
				if (mos != null && (reference.RefType == SFCReferencedObjectType.Transition ? Common.IsTransitionObjectEmbedded(mos) : Common.IsActionObjectEmbedded(mos)) != bDeep)
				{
					compound.AddAction(new ChangeEmbeddedObjectAction(this, mos, mos.ParentObjectGuid, mos.Name, false, bDeep ? EmbeddedChangeMode.Set : EmbeddedChangeMode.Remove, false));
				}
			}
			if (compound.Count > 0)
			{
				PerformAction(compound);
			}
		}

		#endregion
	}
}
