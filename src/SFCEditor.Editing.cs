using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.ActionObject;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.ToolBox;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.SFCEditor
{
	/// <summary>
	/// The editing part of the chart editor: every change runs as an undoable action through
	/// <see cref="PerformAction"/>; the Edit menu commands, deleting, the initial step, the toolbox
	/// items with their drag and drop, and the texts edited in place.
	/// </summary>
	public partial class SFCEditor
	{
		#region fields

		private IUndoManager _undoManager;

		/// <summary>
		/// The compound that collects the actions performed while it is open, or null.
		/// </summary>
		private CompoundAction _compoundAction;
		private LList<long> _llCompoundSelection;

		private static readonly AbstractSFCToolBoxItem[] s_toolBoxItems = new AbstractSFCToolBoxItem[]
		{
			new SFCStepToolBoxItem(), new SFCTransitionToolBoxItem(), new SFCActionToolBoxItem(),
			new SFCMacroToolBoxItem(), new SFCJumpToolBoxItem(), new SFCBranchToolBoxItem()
		};

		#endregion

		#region actions and undo

		/// <summary>
		/// The undo history of the editor.
		/// </summary>
		private IUndoManager UndoManager
		{
			get
			{
				if (_undoManager == null)
				{
					_undoManager = APEnvironment.CreateUndoMgr();
				}
				return _undoManager;
			}
		}

		/// <summary>
		/// Runs a change (its first Redo) and records it for undo; while a compound is open the
		/// change joins it instead. The chart is then stored in the project and the items the change
		/// names are selected.
		/// </summary>
		internal void PerformAction(AbstractAction action)
		{
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}
			LList<long> llIds = action.Redo(true);
			if (_compoundAction != null)
			{
				_compoundAction.AddAction(action);
				if (llIds != null)
				{
					_llCompoundSelection.AddRange(llIds);
				}
				return;
			}
			UndoManager.AddAction(action);
			_host.Save(true);
			CompoundAction compound = action as CompoundAction;
			if (compound == null || !compound.SelectOnUndoRedoOnly)
			{
				SelectItems(llIds);
			}
		}

		/// <summary>
		/// Opens a compound: the actions performed until <see cref="EndCompoundAction"/> form one
		/// undo step. The chart is checked out first, so that what the actions change is what the
		/// caller reads meanwhile.
		/// </summary>
		private void BeginCompoundAction()
		{
			GetImplementationObject(true);
			_compoundAction = new CompoundAction(this, true);
			_llCompoundSelection = new LList<long>();
			BeginUpdate();
		}

		/// <summary>
		/// Closes the compound opened by <see cref="BeginCompoundAction"/>, lays the cells out and
		/// records it (where it holds any action).
		/// </summary>
		private void EndCompoundAction()
		{
			CompoundAction compound = _compoundAction;
			_compoundAction = null;
			EndUpdate();
			if (compound.Count > 0)
			{
				UndoManager.AddAction(compound);
				_host.Save(true);
				SelectItems(_llCompoundSelection);
			}
		}

		/// <summary>
		/// True where there is a change to take back.
		/// </summary>
		public bool CanUndo
		{
			get { return !IsOnline() && _undoManager != null && _undoManager.CanUndo; }
		}

		/// <summary>
		/// True where there is a change taken back to make again.
		/// </summary>
		public bool CanRedo
		{
			get { return !IsOnline() && _undoManager != null && _undoManager.CanRedo; }
		}

		/// <summary>
		/// Takes the last change back, with the selection it had.
		/// </summary>
		public void Undo()
		{
			_adapter.EndEdit(true);
			AfterUndoRedo(UndoManager.Undo());
		}

		/// <summary>
		/// Makes the last change taken back again, with the selection it had.
		/// </summary>
		public void Redo()
		{
			_adapter.EndEdit(true);
			AfterUndoRedo(UndoManager.Redo());
		}

		private void AfterUndoRedo(object result)
		{
			_host.Save(true);
			if (CurrentSegment == null)
			{
				RefreshEditorContent(true);
			}
			SelectItems(result as LList<long>);
		}

		/// <summary>
		/// Forgets the changes made so far (the object was read anew from outside).
		/// </summary>
		private void ClearUndo()
		{
			if (_undoManager != null)
			{
				_undoManager.Clear();
			}
		}

		/// <summary>
		/// Selects the cells of the items (an attribute without a cell of its own by the cell of its
		/// element), the first one focused; where the first item lies in another segment than the
		/// one shown, that segment is shown first.
		/// </summary>
		private void SelectItems(LList<long> llIds)
		{
			ISFCImplementationObject implementation = GetImplementationObject(false);
			if (llIds == null || llIds.Count == 0 || implementation == null)
			{
				return;
			}
			ISFCElement firstElement = implementation.GetElement(llIds[0]);
			ISFCSegment current = CurrentSegment;
			if (firstElement != null && firstElement != implementation.Root && current != null)
			{
				long idSegment = GetParentEditorSegment(implementation, firstElement).Id;
				if (idSegment != current.Id)
				{
					DisplaySegment(idSegment);
				}
			}
			_gfxEdControl.DeselectAll();
			GfxCell first = null;
			foreach (long id in llIds)
			{
				GfxCell cell = _adapter.GetCell(id);
				ISFCElement element = cell == null ? implementation.GetElement(id) : null;
				if (element != null)
				{
					cell = _adapter.GetCell(element.Id);
				}
				if (cell != null && cell.UserCanSelect && cell.Visible)
				{
					cell.Selected = true;
					if (first == null)
					{
						first = cell;
					}
				}
			}
			if (first != null)
			{
				_gfxEdControl.FocusedCell = first;
				_gfxEdControl.EnsureVisible(first);
			}
		}

		#endregion

		#region edit commands

		/// <summary>
		/// True where the Edit menu command can run now: in the text edited in place while one is
		/// open, else on the chart.
		/// </summary>
		public bool CanExecuteEditCommand(EditCommand command)
		{
			TextBoxBase textBox = InlineTextBox;
			if (textBox != null)
			{
				switch (command)
				{
					case EditCommand.Undo:
						return textBox.CanUndo;
					case EditCommand.Cut:
					case EditCommand.Copy:
					case EditCommand.Delete:
						return textBox.SelectionLength > 0;
					case EditCommand.Paste:
						return Clipboard.ContainsText();
					case EditCommand.SelectAll:
						return textBox.TextLength > 0;
					default:
						return false;
				}
			}
			switch (command)
			{
				case EditCommand.Undo:
					return CanUndo;
				case EditCommand.Redo:
					return CanRedo;
				case EditCommand.Cut:
					return CanCut;
				case EditCommand.Copy:
					return CanCopy;
				case EditCommand.Paste:
					return CanPaste;
				case EditCommand.Delete:
					return CanDelete;
				case EditCommand.SelectAll:
					return CurrentSegment != null;
				default:
					return false;
			}
		}

		/// <summary>
		/// Runs an Edit menu command: in the text edited in place while one is open, else on the
		/// chart.
		/// </summary>
		public void ExecuteEditCommand(EditCommand command)
		{
			TextBoxBase textBox = InlineTextBox;
			if (textBox != null)
			{
				switch (command)
				{
					case EditCommand.Undo:
						textBox.Undo();
						break;
					case EditCommand.Cut:
						textBox.Cut();
						break;
					case EditCommand.Copy:
						textBox.Copy();
						break;
					case EditCommand.Paste:
						textBox.Paste();
						break;
					case EditCommand.Delete:
						textBox.SelectedText = string.Empty;
						break;
					case EditCommand.SelectAll:
						textBox.SelectAll();
						break;
				}
				return;
			}
			switch (command)
			{
				case EditCommand.Undo:
					Undo();
					break;
				case EditCommand.Redo:
					Redo();
					break;
				case EditCommand.Cut:
					Cut();
					break;
				case EditCommand.Copy:
					Copy();
					break;
				case EditCommand.Paste:
					Paste(false);
					break;
				case EditCommand.Delete:
					Delete();
					break;
				case EditCommand.SelectAll:
					SelectAll();
					break;
			}
		}

		/// <summary>
		/// The text box of the text edited in place, where it has the focus; else null.
		/// </summary>
		private TextBoxBase InlineTextBox
		{
			get
			{
				Control control = _gfxEdControl;
				ContainerControl container = control.Controls.Count > 0 ? FindForm() : null;
				while (container != null && container.ActiveControl != null)
				{
					control = container.ActiveControl;
					container = control as ContainerControl;
				}
				TextBoxBase textBox = control as TextBoxBase;
				return textBox != null && _gfxEdControl.Contains(textBox) ? textBox : null;
			}
		}

		/// <summary>
		/// Selects every element of the segment shown.
		/// </summary>
		public void SelectAll()
		{
			_adapter.EndEdit(false);
			foreach (GfxCell cell in _gfxEdControl.Cells)
			{
				if (cell.UserCanSelect && cell.Visible)
				{
					cell.Selected = true;
				}
			}
		}

		#endregion

		#region selection

		/// <summary>
		/// The elements of the selected cells (a text cell stands for its element), each once, in
		/// the order of the chart; the segment shown is never among them.
		/// </summary>
		internal LList<ISFCElement> SelectedElements
		{
			get
			{
				LList<ISFCElement> elements = new LList<ISFCElement>();
				ISFCImplementationObject implementation = GetImplementationObject(false);
				if (implementation == null)
				{
					return elements;
				}
				foreach (GfxCell cell in _gfxEdControl.SelectedCells)
				{
					SFCCell sfcCell = cell as SFCCell;
					ISFCElement element = sfcCell != null ? implementation.GetElement(sfcCell.ItemId) : null;
					if (element != null && !elements.Contains(element) && !(element is ISFCSegment))
					{
						elements.Add(element);
					}
				}
				return elements;
			}
		}

		/// <summary>
		/// The ids of the entry and exit marks among the selected cells.
		/// </summary>
		private LList<long> SelectedMarks
		{
			get { return new LList<long>(_gfxEdControl.SelectedCells.OfType<SFCInternalActionCell>().Select(c => c.ItemId)); }
		}

		/// <summary>
		/// The ids of the elements that Delete removes and Copy copies: the selected elements but a
		/// step that only its selected entry or exit mark stands for. A lone step or macro
		/// (transition) takes the transition (step or macro) beside it along, the one after it
		/// where there is one, as the toolbox inserts them together, so that steps and transitions
		/// still take turns.
		/// </summary>
		private LList<long> SelectedElementIds
		{
			get
			{
				LList<long> llMarks = SelectedMarks;
				LList<long> llElements = new LList<long>(SelectedElements.Where(e => !llMarks.Contains(e.Id) && !IsStepOfMarkOnly(e, llMarks)).Select(e => e.Id));
				ISFCImplementationObject implementation = GetImplementationObject(false);
				long[] selected = llElements.ToArray();
				foreach (long id in selected)
				{
					ISFCElement element = implementation.GetElement(id);
					ISFCSegment segment = implementation.GetElement(element.IdParent) as ISFCSegment;
					if (segment == null || !(element is ISFCStep || element is ISFCMacro || element is ISFCTransition))
					{
						continue;
					}
					int nIndex = segment.Find(element);
					ISFCElement[] partners = new ISFCElement[] { nIndex + 1 < segment.ElementCount ? segment.GetElement(nIndex + 1) : null, nIndex > 0 ? segment.GetElement(nIndex - 1) : null }
						.Where(n => element is ISFCTransition ? n is ISFCStep || n is ISFCMacro : n is ISFCTransition).ToArray();
					if (partners.Length > 0 && !partners.Any(n => selected.Contains(n.Id)))
					{
						llElements.Add(partners[0].Id);
					}
				}
				return llElements;
			}
		}

		/// <summary>
		/// The step that is the one selected element, or null.
		/// </summary>
		private ISFCStep SelectedStep
		{
			get
			{
				LList<ISFCElement> elements = SelectedElements;
				return elements.Count == 1 ? elements[0] as ISFCStep : null;
			}
		}

		#endregion

		#region delete

		/// <summary>
		/// True where elements are selected and the chart can be changed.
		/// </summary>
		public bool CanDelete
		{
			get { return !IsOnline() && SelectedElements.Count > 0; }
		}

		/// <summary>
		/// Removes the selected elements (see <see cref="SelectedElementIds"/>) in one undo step,
		/// with the embedded action and transition objects they name; a selected entry or exit mark
		/// clears the step's entry or exit action (an embedded action object goes with it). Then the
		/// chart is tidied: no empty or one-armed branch stays.
		/// </summary>
		public void Delete()
		{
			if (!CanDelete)
			{
				return;
			}
			_adapter.EndEdit(true);
			LList<long> llMarks = SelectedMarks;
			LList<long> llElements = SelectedElementIds;
			BeginCompoundAction();
			try
			{
				ISFCImplementationObject implementation = GetImplementationObject(true);
				foreach (long idMark in llMarks)
				{
					ISFCAttribute attribute = implementation.FindItem(idMark) as ISFCAttribute;
					if (attribute == null || implementation.GetElement(attribute) == null)
					{
						continue;
					}
					IMetaObjectStub mosAction = Common.GetActionSubObject(ProjectHandle, ObjectGuid, attribute);
					if (mosAction != null && Common.IsActionObjectEmbedded(mosAction))
					{
						PerformAction(new RemoveEmbeddedObjectAction(this, idMark, mosAction, false));
					}
					else
					{
						PerformAction(new ChangeAttributeAction(this, idMark, string.Empty, false));
					}
				}
				IEmbeddedObjectsReferenceCollector collector = APEnvironment.CreateSFCEmbeddedObjectsReferenceCollector();
				collector.Initialize(ProjectHandle, ObjectGuid, ObjectsCollectorModes.All, true);
				foreach (long id in llElements)
				{
					implementation.GetElement(id).Accept(collector);
				}
				// The embedded objects go with the elements as the clipboard carries them: the main,
				// entry and exit actions of steps and the transition objects.
				foreach (ISFCObjectReference reference in collector.References.Where(r => r.Step != null || r.Transition != null).Distinct(new RefGuidComparer()))
				{
					ISFCAttribute attribute = reference.Transition != null ? reference.Transition.Name
						: reference.RefType == SFCReferencedObjectType.Main ? reference.Step.MainAction
						: reference.RefType == SFCReferencedObjectType.Entry ? reference.Step.EntryAction : reference.Step.ExitAction;
					PerformAction(new RemoveEmbeddedObjectAction(this, attribute.Id, APEnvironment.ObjectMgr.GetMetaObjectStub(ProjectHandle, reference.ObjectGuid), false));
				}
				foreach (long id in llElements)
				{
					// An element inside another one removed before has gone with it.
					if (implementation.GetElement(id) != null)
					{
						PerformAction(new RemoveElementAction(this, id, true));
					}
				}
				ISFCSegment segment = CurrentSegment;
				if (segment != null)
				{
					segment.Accept(new SFCCleaner(this));
				}
			}
			finally
			{
				EndCompoundAction();
			}
		}

		/// <summary>
		/// True for the step of a selected entry or exit mark where only its mark and name (not the
		/// step cell) stand for it among the selected cells.
		/// </summary>
		private bool IsStepOfMarkOnly(ISFCElement element, LList<long> llMarks)
		{
			ISFCStep step = element as ISFCStep;
			if (step == null || (!llMarks.Contains(step.EntryAction.Id) && !llMarks.Contains(step.ExitAction.Id)))
			{
				return false;
			}
			GfxCell stepCell = _adapter.GetCell(step.Id);
			GfxCell nameCell = _adapter.GetCell(step.Name.Id);
			return !(stepCell != null && stepCell.Selected) && !(nameCell != null && nameCell.Selected);
		}

		#endregion

		#region initial step

		/// <summary>
		/// True if the selected step is the initial step.
		/// </summary>
		public bool InitStepChecked()
		{
			ISFCStep step = SelectedStep;
			return step != null && step.InitStep;
		}

		/// <summary>
		/// True if one step is selected and the chart can be changed.
		/// </summary>
		public bool SetInitStepEnabled()
		{
			return !IsOnline() && SelectedStep != null;
		}

		/// <summary>
		/// Makes the selected step the initial step and every other step of the chart a plain one,
		/// in one undo step.
		/// </summary>
		public void SetInitStep()
		{
			ISFCStep step = SelectedStep;
			if (!SetInitStepEnabled() || step.InitStep)
			{
				return;
			}
			_adapter.EndEdit(false);
			long idInit = step.GetAttribute(Common.GUID_ATTRIBUTE_INITSTEP).Id;
			BeginCompoundAction();
			try
			{
				GetImplementationObject(true).Root.Accept(new SFCInitStepHandler(this, SFCInitStepMode.Clear));
				PerformAction(new ChangeAttributeAction(this, idInit, "TRUE", false));
			}
			finally
			{
				EndCompoundAction();
			}
		}

		#endregion

		#region toolbox, drag and drop

		/// <summary>
		/// The toolbox items the editor offers: step (with a transition), transition, action,
		/// macro, jump and branch.
		/// </summary>
		public IToolBoxItem[] ToolBoxItems
		{
			get { return s_toolBoxItems.Cast<IToolBoxItem>().ToArray(); }
		}

		/// <summary>
		/// Lets the chart take toolbox items dropped on it, starts in-place edits on a double click,
		/// on typing and on F2, and offers the context menu on a right click; the Edit keys run the
		/// Edit commands.
		/// </summary>
		private void InitializeEditing()
		{
			_gfxEdControl.AllowDrop = true;
			_gfxEdControl.DragEnter += new DragEventHandler(OnChartDragOver);
			_gfxEdControl.DragOver += new DragEventHandler(OnChartDragOver);
			_gfxEdControl.DragLeave += new EventHandler(OnChartDragLeave);
			_gfxEdControl.DragDrop += new DragEventHandler(OnChartDragDrop);
			_gfxEdControl.MouseDoubleClick += new MouseEventHandler(OnChartMouseDoubleClick);
			_gfxEdControl.MouseDown += new MouseEventHandler(OnChartMouseDown);
			_gfxEdControl.KeyDown += new KeyEventHandler(OnChartEditKeyDown);
			_gfxEdControl.KeyPress += new KeyPressEventHandler(OnChartKeyPress);
		}

		/// <summary>
		/// Shows where the dragged toolbox item may go (the cells paint the places) and whether it
		/// may go under the pointer.
		/// </summary>
		private void OnChartDragOver(object sender, DragEventArgs e)
		{
			AbstractSFCToolBoxItem item = GetToolBoxItem(e.Data);
			Point ptCanvas = _gfxEdControl.PointToCanvas(_gfxEdControl.PointToClient(new Point(e.X, e.Y)));
			Pos pos;
			e.Effect = item != null && !IsOnline() && FindDropCell(item, ptCanvas, out pos) != null ? DragDropEffects.Copy : DragDropEffects.None;
			if (item != _adapter.DraggedObject || ptCanvas != _adapter.DropPoint)
			{
				_adapter.DraggedObject = IsOnline() ? null : item;
				_adapter.DropPoint = ptCanvas;
				_gfxEdControl.Invalidate();
			}
		}

		private void OnChartDragLeave(object sender, EventArgs e)
		{
			EndDrag();
		}

		private void OnChartDragDrop(object sender, DragEventArgs e)
		{
			AbstractSFCToolBoxItem item = GetToolBoxItem(e.Data);
			Point ptCanvas = _gfxEdControl.PointToCanvas(_gfxEdControl.PointToClient(new Point(e.X, e.Y)));
			EndDrag();
			if (item != null)
			{
				DropToolBoxItem(item, ptCanvas);
			}
		}

		private void EndDrag()
		{
			_adapter.DraggedObject = null;
			_adapter.HoveredSpecialCell = null;
			_gfxEdControl.Invalidate();
		}

		/// <summary>
		/// The editor's toolbox item that the drag carries, or null.
		/// </summary>
		private static AbstractSFCToolBoxItem GetToolBoxItem(IDataObject data)
		{
			if (data == null)
			{
				return null;
			}
			foreach (string stFormat in data.GetFormats())
			{
				AbstractSFCToolBoxItem item = data.GetData(stFormat) as AbstractSFCToolBoxItem;
				if (item != null)
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Inserts the elements of the toolbox item where a cell offers a place for it at the canvas
		/// point, named by default; nothing where no cell does.
		/// </summary>
		private void DropToolBoxItem(AbstractSFCToolBoxItem toolBoxItem, Point ptCanvas)
		{
			Pos pos = Pos.None;
			SFCCell cell = !IsOnline() ? FindDropCell(toolBoxItem, ptCanvas, out pos) as SFCCell : null;
			ISFCImplementationObject implementation = GetImplementationObject(false);
			ISFCElement target = cell != null ? implementation.GetElement(cell.ItemId) : null;
			if (target == null)
			{
				return;
			}
			_adapter.EndEdit(false);
			if (toolBoxItem.KindOf == KindOfToolBoxItem.Action)
			{
				InsertAction(implementation, target, pos);
				return;
			}
			ISFCSegment segment = implementation.GetElement(target.IdParent) as ISFCSegment;
			if (segment == null)
			{
				return;
			}
			int nIndex = segment.Find(target) + (pos == Pos.AfterElement ? 1 : 0);
			CompoundAction compound = new CompoundAction(this, true);
			foreach (ISFCSegmentElement element in CreateElements(implementation, toolBoxItem.KindOf, IsStepPlace(implementation, segment, nIndex)))
			{
				compound.AddAction(new InsertElementAction(this, segment.Id, nIndex++, element, true));
			}
			PerformAction(compound);
		}

		/// <summary>
		/// The first shown cell that offers a place for the item at the canvas point, with that
		/// place; null where none does.
		/// </summary>
		private ISFCDropCell FindDropCell(object item, Point ptCanvas, out Pos pos)
		{
			return FindDropCell(_gfxEdControl.Cells, item, ptCanvas, out pos);
		}

		private static ISFCDropCell FindDropCell(GfxCellCollection cells, object item, Point ptCanvas, out Pos pos)
		{
			foreach (GfxCell cell in cells)
			{
				if (!cell.Visible)
				{
					continue;
				}
				ISFCDropCell dropCell = cell as ISFCDropCell;
				pos = dropCell != null ? dropCell.GetDropPosition(item, ptCanvas) : Pos.None;
				if (pos != Pos.None)
				{
					return dropCell;
				}
				dropCell = FindDropCell(cell.Cells, item, ptCanvas, out pos);
				if (dropCell != null)
				{
					return dropCell;
				}
			}
			pos = Pos.None;
			return null;
		}

		/// <summary>
		/// True where the element inserted at the index of the segment takes the place of a step
		/// (after a transition, at the start of the chart, of a macro or of a parallel branch's arm),
		/// false where it takes the place of a transition.
		/// </summary>
		private static bool IsStepPlace(ISFCImplementationObject implementation, ISFCSegment segment, int nIndex)
		{
			if (nIndex > 0)
			{
				return IsStepPlaceAfter(segment.GetElement(nIndex - 1));
			}
			ISFCBranch branch = implementation.GetElement(segment.IdParent) as ISFCBranch;
			return branch == null || branch.Parallel;
		}

		/// <summary>
		/// True where the place after the element is that of a step, false where it is that of a
		/// transition.
		/// </summary>
		private static bool IsStepPlaceAfter(ISFCElement previous)
		{
			// An alternative branch ends in transitions, a parallel one in steps.
			if (previous is ISFCBranch)
			{
				return !((ISFCBranch)previous).Parallel;
			}
			return !(previous is ISFCStep || previous is ISFCMacro);
		}

		/// <summary>
		/// The new elements a toolbox item inserts, so that steps and transitions still take turns:
		/// a step or a transition comes as a step with a transition; a macro (holding a step) with a
		/// transition; a jump after a transition; a branch of two arms (parallel in the place of a
		/// step, alternative in that of a transition) with a transition or a step after it. Names
		/// are the next free default names.
		/// </summary>
		private static ISFCSegmentElement[] CreateElements(ISFCImplementationObject implementation, KindOfToolBoxItem kind, bool bStepPlace)
		{
			ISFCElementFactory2 factory = APEnvironment.CreateSFCElementFactory();
			LDictionary<DefaultIdentifierType, SFCDefaultIdentifierCreator> creators = new LDictionary<DefaultIdentifierType, SFCDefaultIdentifierCreator>();
			LDictionary<DefaultIdentifierType, int> numbers = new LDictionary<DefaultIdentifierType, int>();
			Func<DefaultIdentifierType, string> nextName = delegate(DefaultIdentifierType type)
			{
				if (!creators.ContainsKey(type))
				{
					SFCDefaultIdentifierCreator creator = new SFCDefaultIdentifierCreator(type);
					implementation.Root.Accept(creator);
					creators[type] = creator;
					numbers[type] = creator.DefaultIdentifierNumber;
				}
				return creators[type].BuildDefaultIdentifier(numbers[type]++);
			};
			switch (kind)
			{
				case KindOfToolBoxItem.Step:
				case KindOfToolBoxItem.Transition:
				{
					ISFCStep step = factory.CreateStep(nextName(DefaultIdentifierType.Step));
					ISFCTransition transition = factory.CreateTransition(nextName(DefaultIdentifierType.Transition));
					return bStepPlace ? new ISFCSegmentElement[] { step, transition } : new ISFCSegmentElement[] { transition, step };
				}
				case KindOfToolBoxItem.Macro:
				{
					ISFCMacro macro = factory.CreateMacro(nextName(DefaultIdentifierType.Macro));
					macro.GetSegment().AppendElement(factory.CreateStep(nextName(DefaultIdentifierType.Step)));
					ISFCTransition transition = factory.CreateTransition(nextName(DefaultIdentifierType.Transition));
					return bStepPlace ? new ISFCSegmentElement[] { macro, transition } : new ISFCSegmentElement[] { transition, macro };
				}
				case KindOfToolBoxItem.Jump:
				{
					ISFCJump jump = factory.CreateJump(GetJumpTarget(implementation));
					return bStepPlace ? new ISFCSegmentElement[] { jump } : new ISFCSegmentElement[] { factory.CreateTransition(nextName(DefaultIdentifierType.Transition)), jump };
				}
				case KindOfToolBoxItem.Branch:
				{
					ISFCBranch branch = factory.CreateBranch(bStepPlace);
					branch.Name.Value.Value = nextName(DefaultIdentifierType.Branch);
					for (int i = 0; i < 2; i++)
					{
						ISFCSegment arm = factory.CreateSegment();
						arm.AppendElement(bStepPlace ? (ISFCSegmentElement)factory.CreateStep(nextName(DefaultIdentifierType.Step)) : factory.CreateTransition(nextName(DefaultIdentifierType.Transition)));
						branch.AppendSegment(arm);
					}
					return new ISFCSegmentElement[] { branch, bStepPlace ? (ISFCSegmentElement)factory.CreateTransition(nextName(DefaultIdentifierType.Transition)) : factory.CreateStep(nextName(DefaultIdentifierType.Step)) };
				}
				default:
					return new ISFCSegmentElement[0];
			}
		}

		/// <summary>
		/// The step a new jump goes to: the initial step of the top level, else its first step.
		/// </summary>
		private static string GetJumpTarget(ISFCImplementationObject implementation)
		{
			ISFCStep first = null;
			for (int i = 0; i < implementation.Root.ElementCount; i++)
			{
				ISFCStep step = implementation.Root.GetElement(i) as ISFCStep;
				if (step != null && step.InitStep)
				{
					return step.Name.Value.Value;
				}
				if (first == null)
				{
					first = step;
				}
			}
			return first != null ? first.Name.Value.Value : string.Empty;
		}

		/// <summary>
		/// Gives a step the default action at the place the action item was dropped: its entry,
		/// exit or main action, or a new action association (qualifier N) before or after an action
		/// or as the first one.
		/// </summary>
		private void InsertAction(ISFCImplementationObject implementation, ISFCElement target, Pos pos)
		{
			string stAction = GetDefaultActionName();
			ISFCStep step = target as ISFCStep;
			switch (pos)
			{
				case Pos.StepEntry:
					PerformAction(new ChangeAttributeAction(this, step.EntryAction.Id, stAction, true));
					return;
				case Pos.StepExit:
					PerformAction(new ChangeAttributeAction(this, step.ExitAction.Id, stAction, true));
					return;
				case Pos.StepActive:
					PerformAction(new ChangeAttributeAction(this, step.MainAction.Id, stAction, true));
					return;
			}
			ISFCActionAssociation association = APEnvironment.CreateSFCElementFactory().CreateActionAssociation("N", stAction);
			if (pos == Pos.StepEmptyActionBlock)
			{
				PerformAction(new InsertElementAction(this, step.Id, 0, association, true));
				return;
			}
			ISFCContainer parent = implementation.GetElement(target.IdParent) as ISFCContainer;
			if (parent != null)
			{
				PerformAction(new InsertElementAction(this, parent.Id, parent.Find(target) + (pos == Pos.ActionBlockAfter ? 1 : 0), association, true));
			}
		}

		/// <summary>
		/// The name a dropped action gets: the first action object of the POU that is not embedded
		/// (nor the object edited), else "Action".
		/// </summary>
		private string GetDefaultActionName()
		{
			IMetaObjectStub mosPou = Common.GetPOUObject(ProjectHandle, ObjectGuid);
			if (mosPou != null)
			{
				foreach (Guid guid in mosPou.SubObjectGuids)
				{
					IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(ProjectHandle, guid);
					if (mos != null && guid != ObjectGuid && typeof(IActionObject).IsAssignableFrom(mos.ObjectType) && !Common.IsActionObjectEmbedded(mos))
					{
						return mos.Name;
					}
				}
			}
			return "Action";
		}

		#endregion

		#region in-place text

		/// <summary>
		/// Writes the text accepted in a text cell into the chart as one undoable change; a new
		/// step name also renames the action objects named after the step (the step name with
		/// "_active", "_entry" or "_exit").
		/// </summary>
		private void OnCellTextChanged(object sender, GfxCellTextChangedEventArgs e)
		{
			SFCTextCell cell = sender as SFCTextCell;
			ISFCImplementationObject implementation = GetImplementationObject(false);
			ISFCAttribute attribute = cell != null && implementation != null ? implementation.FindItem(cell.ItemId) as ISFCAttribute : null;
			// The layout writes the model's texts into the cells: nothing to change then.
			if (attribute == null || attribute.Value.Value == e.NewText)
			{
				return;
			}
			ISFCStep step = implementation.GetElement(attribute) as ISFCStep;
			if (step == null || step.Name.Id != attribute.Id)
			{
				PerformAction(new ChangeAttributeAction(this, attribute.Id, e.NewText, false, true));
				return;
			}
			CompoundAction compound = new CompoundAction(this, true, true);
			compound.AddAction(new ChangeAttributeAction(this, attribute.Id, e.NewText, true));
			string stOldName = Common.GetIdentifier(step.Name);
			string stNewName = Common.GetIdentifier(e.NewText);
			ISFCAttribute[] actions = new ISFCAttribute[] { step.MainAction, step.EntryAction, step.ExitAction };
			string[] suffixes = new string[] { Common.STEP_MAIN_ACTION_SUFFIX, Common.STEP_ENTRY_ACTION_SUFFIX, Common.STEP_EXIT_ACTION_SUFFIX };
			for (int i = 0; i < actions.Length && stOldName.Length > 0 && stNewName.Length > 0; i++)
			{
				if (string.Compare(Common.GetIdentifier(actions[i]), stOldName + "_" + suffixes[i], StringComparison.OrdinalIgnoreCase) != 0)
				{
					continue;
				}
				IMetaObjectStub mosAction = Common.GetActionSubObject(ProjectHandle, ObjectGuid, actions[i]);
				if (mosAction != null)
				{
					Guid guidUnused;
					string stActionName = APEnvironment.ObjectMgr.GetUniqueName(ProjectHandle, mosAction.ParentObjectGuid, mosAction.Namespace, stNewName + "_" + suffixes[i], out guidUnused);
					compound.AddAction(new ChangeStepNameAction(this, actions[i].Id, mosAction, stActionName, false));
				}
			}
			PerformAction(compound);
		}

		/// <summary>
		/// A right click offers the frame's context menu.
		/// </summary>
		private void OnChartMouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				APEnvironment.Engine.Frame.DisplayContextMenu(Guid.Empty, null, null, _gfxEdControl, new Point(e.X, e.Y));
			}
		}

		/// <summary>
		/// A double click on a text cell (not a macro's title, which steps into the macro) edits it
		/// in place.
		/// </summary>
		private void OnChartMouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left || _gfxEdControl.Controls.Count > 0)
			{
				return;
			}
			SFCTextCell textCell = _gfxEdControl.GetCellAt(_gfxEdControl.PointToCanvas(e.Location)) as SFCTextCell;
			if (textCell != null && !(textCell.Parent is SFCMacroCell))
			{
				textCell.BeginEdit();
			}
		}

		/// <summary>
		/// Typing a character on a cell edits its text (the name of an element) in place, starting
		/// with that character.
		/// </summary>
		private void OnChartKeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.Handled || char.IsControl(e.KeyChar))
			{
				return;
			}
			SFCTextCell textCell = GetTextCellToEdit(_gfxEdControl.FocusedCell);
			if (textCell != null && !textCell.ReadOnly && textCell.BeginEdit(e.KeyChar))
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// F2 edits the text of the focused cell in place; the Edit keys run the Edit commands.
		/// </summary>
		private void OnChartEditKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}
			EditCommand command;
			switch (e.KeyData)
			{
				case Keys.F2:
					SFCTextCell textCell = GetTextCellToEdit(_gfxEdControl.FocusedCell);
					e.Handled = textCell != null && textCell.BeginEdit();
					return;
				case Keys.Control | Keys.Z:
					command = EditCommand.Undo;
					break;
				case Keys.Control | Keys.Y:
					command = EditCommand.Redo;
					break;
				case Keys.Control | Keys.X:
					command = EditCommand.Cut;
					break;
				case Keys.Control | Keys.C:
					command = EditCommand.Copy;
					break;
				case Keys.Control | Keys.V:
					command = EditCommand.Paste;
					break;
				case Keys.Delete:
					command = EditCommand.Delete;
					break;
				case Keys.Control | Keys.A:
					command = EditCommand.SelectAll;
					break;
				default:
					return;
			}
			e.Handled = true;
			if (CanExecuteEditCommand(command))
			{
				ExecuteEditCommand(command);
			}
		}

		/// <summary>
		/// The text cell that edits the text of a cell: the cell itself, a transition's condition,
		/// or the name of the element whose cell it is; null where there is none to edit.
		/// </summary>
		private SFCTextCell GetTextCellToEdit(GfxCell cell)
		{
			SFCTextCell textCell = cell as SFCTextCell;
			SFCCell sfcCell = cell as SFCCell;
			if (textCell == null && sfcCell != null)
			{
				textCell = sfcCell.GetInputAssistantTargetCell();
				ISFCImplementationObject implementation = GetImplementationObject(false);
				ISFCElement element = implementation != null ? implementation.GetElement(sfcCell.ItemId) : null;
				if (textCell == null && element != null && element.Id == sfcCell.ItemId && element.Name != null)
				{
					textCell = _adapter.GetCell(element.Name.Id) as SFCTextCell;
				}
			}
			return textCell != null && textCell.Editable && textCell.Visible ? textCell : null;
		}

		#endregion
	}
}
