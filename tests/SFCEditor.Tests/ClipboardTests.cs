/*
 * Tests an SFC editor opened on a POU in the frame, driving it through the view's edit commands
 * and through editor members. The constructor builds a five-element chart whose step S1 names the
 * action ACT and whose first transition names the transition object T1, adds the POU with those
 * two objects beneath it, opens its editor and focuses the graphic control. Each test selects
 * graphic cells with Select, runs commands, and checks the chart through Root, the POU's children
 * by name through Child, and their duplication mode through IsDeep. Dispose puts back the static
 * answer hook and insertion default that tests change.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.ActionObject;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Frame;
using PELTELOR.ElreVia.ImplementationObject;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.TransitionObject;
using Xunit;
using MessageServiceStandIn = PELTELOR.ElreVia.MessageService.MessageService;

namespace PELTELOR.ElreVia.SFCEditor.Tests
{
	/// <summary>
	/// The clipboard, entry and exit actions and deep duplication, in a POU opened in
	/// the frame; prompts are answered through the message service's answer hook, the language
	/// dialog by a timer once it shows. The SFC commands find the editor through the active form,
	/// which xvfb without a window manager never sets, so the editor members they call are called.
	/// </summary>
	public class ClipboardTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own host, frame and
		/// chart.
		/// </summary>
		private FrameHost _host = TestEnvironment.Start();
		private MainForm _frame;
		private int _nHandle;
		private Guid _guidPou;
		private ISFCStep _s1;
		private ISFCTransition _t1;
		private SFCEditor _editor;
		private IEditorView _view;

		/// <summary>
		/// A POU "Chart": Init, t1 (transition object T1), S1 (main action ACT), t2, jump Init; ACT
		/// and T1 are objects under the POU, plain (not deep).
		/// </summary>
		public ClipboardTests()
		{
			// Elements are appended in chart order, so the tests' indices are 0 Init, 1 t1, 2 S1,
			// 3 the bDone transition, 4 the jump.
			SFCImplementationObject chart = new SFCImplementationObject();
			SFCElementFactory factory = new SFCElementFactory();
			ISFCStep init = factory.CreateStep("Init");
			chart.Root.AppendElement(init);
			// The first step is made the initial step through its attribute value "TRUE".
			init.GetAttribute(Common.GUID_ATTRIBUTE_INITSTEP).Value.Value = "TRUE";
			chart.Root.AppendElement(_t1 = factory.CreateTransition("T1"));
			chart.Root.AppendElement(_s1 = factory.CreateStep("S1"));
			_s1.MainAction.Value.Value = "ACT";
			chart.Root.AppendElement(factory.CreateTransition("bDone"));
			chart.Root.AppendElement(factory.CreateJump("Init"));

			_frame = new MainForm(_host, null);
			_frame.Show();
			IObjectManager om = _host.ObjectManager;
			_nHandle = _frame.Projects.PrimaryProject.Handle;
			// The declaration defines bDone, which both the ACT body and the T1 condition below
			// use.
			_guidPou = om.AddObject(_nHandle, Guid.Empty, Guid.Empty, new POUObject.DefaultPOUObject(new VarDeclObject.DefaultVarDeclObject("PROGRAM Chart\nVAR\n\tbDone : BOOL;\nEND_VAR\n"), chart), "Chart", -1);
			om.AddObject(_nHandle, _guidPou, Guid.Empty, new DefaultActionObject(new STImplementationObject() { Text = "bDone := TRUE;" }), "ACT", -1);
			om.AddObject(_nHandle, _guidPou, Guid.Empty, new DefaultTransitionObject(new STImplementationObject() { Text = "bDone" }), "T1", -1);
			_view = _frame.Editors.Open(_nHandle, _guidPou);
			// Pending window messages are processed so the opened view exists before its editor is
			// looked up and focused.
			Application.DoEvents();
			_editor = TestEnvironment.FindEditor(_view.Control);
			_editor.GfxEdControl.Focus();
			Application.DoEvents();
		}

		public void Dispose()
		{
			// Both values are static and would otherwise carry over into the next test.
			MessageServiceStandIn.Answer = null;
			OptionsHelper.StepActionsDefaultInsertionMethod = (int)StepActionsInsertionMethod.InCallDefaultQualifier;
			_frame.Dispose();
		}

		private ISFCSegment Root
		{
			// Read through the editor at each use, so assertions see the chart as left by the last
			// command or undo.
			get { return _editor.GetImplementationObject(false).Root; }
		}

		/// <summary>
		/// Selects the cells of the elements; the last is focused.
		/// </summary>
		private void Select(params ISFCElement[] elements)
		{
			// Earlier selections are cleared first, so only the given elements end up selected;
			// with no elements, Last throws.
			_editor.GfxEdControl.DeselectAll();
			foreach (ISFCElement element in elements)
			{
				GfxCellOf(element).Selected = true;
			}
			_editor.GfxEdControl.FocusedCell = GfxCellOf(elements.Last());
		}

		private Controls.Controls.GfxCell GfxCellOf(ISFCElement element)
		{
			// The cell is found by the element's id, so an element must already be in the chart
			// for its cell to be found.
			return _editor.GfxEdControl.GetCellByTag(element.Id, 0);
		}

		private IMetaObjectStub Child(string stName)
		{
			// Null where the POU has no child of that name; SingleOrDefault throws if two children
			// share it.
			return _host.ObjectManager.GetMetaObjectStub(_nHandle, _guidPou).SubObjectGuids.Select(g => _host.ObjectManager.GetMetaObjectStub(_nHandle, g)).SingleOrDefault(m => m.Name == stName);
		}

		private bool IsDeep(string stName)
		{
			IMetaObjectStub mos = Child(stName);
			// The action property is tried first, then the transition one; false where neither is
			// present or where the one found is not deep.
			IObjectProperty property = mos.GetProperty(Common.GUID_ACTION_DUPLICATION_MODE_PROPERTY) ?? mos.GetProperty(Common.GUID_TRANSITION_DUPLICATION_MODE_PROPERTY);
			return property is IActionObjectDuplicationModeProperty ? ((IActionObjectDuplicationModeProperty)property).Deep : property is ITransitionObjectDuplicationModeProperty && ((ITransitionObjectDuplicationModeProperty)property).Deep;
		}

		/// <summary>
		/// Answers the language dialog, once it shows, with the language.
		/// </summary>
		private static void AnswerLanguage(string stLanguage)
		{
			// Polls every 20 ms for the language dialog and gives up after 500 ticks without it
			// (about ten seconds), disposing the timer either way.
			Timer timer = new Timer();
			timer.Interval = 20;
			int nTicks = 0;
			timer.Tick += delegate
			{
				AddEmbeddedActionDialog dialog = Application.OpenForms.OfType<AddEmbeddedActionDialog>().FirstOrDefault();
				// The counter only advances while no dialog is open.
				if (dialog == null && ++nTicks < 500)
				{
					return;
				}
				timer.Dispose();
				if (dialog != null)
				{
					ComboBox combo = TestEnvironment.Find<ComboBox>(dialog, "_languageComboBox");
					combo.SelectedIndex = combo.FindStringExact(stLanguage);
					TestEnvironment.Find<Button>(dialog, "_btnOK").PerformClick();
				}
			};
			timer.Start();
		}

		[Fact]
		public void AStepAndATransitionWithEmbeddedObjectsAreCopiedAndPastedWithRenamedCopiesOfThem_AndUndoTakesThemBack()
		{
			// Makes ACT and T1 deep, so copying the elements also copies those objects.
			_editor.ChangeObjectDuplicationMode(true);

			// Edit > Copy on t1 and S1, SFC > Paste after S1.
			Select(_t1, _s1);
			Assert.True(_view.CanExecuteEditCommand(EditCommand.Copy));
			_view.ExecuteEditCommand(EditCommand.Copy);
			Assert.True(Clipboard.ContainsData(Common.CLIPBOARDDATA_SFCSEGMENT));
			Assert.True(_editor.CanPasteAfter);
			_editor.Paste(true);
			// Pasting t1 and S1 after S1 (index 2) puts them at 3 and 4; the transition's name
			// follows its renamed object copy T1_1, while the step keeps the name S1.
			Assert.Equal(new string[] { "Init", "T1", "S1", "T1_1", "S1", "bDone", "Init" }, Enumerable.Range(0, Root.ElementCount).Select(i => Root.GetElement(i).Name.Value.Value));
			ISFCStep pasted = (ISFCStep)Root.GetElement(4);
			Assert.Equal("ACT_1", pasted.MainAction.Value.Value);
			Assert.NotNull(GfxCellOf(pasted));
			Assert.True(GfxCellOf(pasted).Selected);
			IMetaObject copy = _host.ObjectManager.GetObjectToRead(_nHandle, Child("ACT_1").ObjectGuid);
			Assert.Equal("bDone := TRUE;", ((STImplementationObject)((IActionObject)copy.Object).Implementation).Text);
			Assert.True(IsDeep("ACT_1"));
			Assert.True(IsDeep("T1_1"));

			// Edit > Paste before bDone: names unique again; the originals are untouched.
			Select(Root.GetElement(5));
			_view.ExecuteEditCommand(EditCommand.Paste);
			Assert.Equal("T1_2", Root.GetElement(5).Name.Value.Value);
			Assert.Equal("ACT_2", ((ISFCStep)Root.GetElement(6)).MainAction.Value.Value);
			Assert.Equal("ACT", ((ISFCStep)Root.GetElement(2)).MainAction.Value.Value);

			// Two undos take back both pastes and the objects they created, leaving the original
			// five elements.
			_view.ExecuteEditCommand(EditCommand.Undo);
			_view.ExecuteEditCommand(EditCommand.Undo);
			Assert.Equal(5, Root.ElementCount);
			Assert.Null(Child("ACT_1"));
			Assert.Null(Child("T1_2"));
			Assert.NotNull(Child("ACT"));
			Assert.NotNull(Child("T1"));
		}

		[Fact]
		public void APasteIsRefusedWhereTheElementsDoNotFit()
		{
			Select(_t1, _s1);
			_view.ExecuteEditCommand(EditCommand.Copy);
			// A transition with a step fits before a transition or after a step only.
			Select(_s1);
			Assert.False(_view.CanExecuteEditCommand(EditCommand.Paste));
			Select(_t1);
			Assert.False(_editor.CanPasteAfter);
			// With the paste refused, the call leaves all five elements in place.
			_editor.Paste(true);
			Assert.Equal(5, Root.ElementCount);
		}

		[Fact]
		public void ADeletedStepTakesItsEmbeddedActionAlong_AndUndoBringsItBack()
		{
			_editor.ChangeObjectDuplicationMode(true);
			// A lone step goes with its transition.
			Select(_s1);
			// Deleting S1 also removes the bDone transition after it, leaving Init, T1 and the
			// jump.
			_view.ExecuteEditCommand(EditCommand.Delete);
			Assert.Equal(new string[] { "Init", "T1", "Init" }, Enumerable.Range(0, Root.ElementCount).Select(i => Root.GetElement(i).Name.Value.Value));
			Assert.Null(Child("ACT"));
			_view.ExecuteEditCommand(EditCommand.Undo);
			Assert.Equal("ACT", ((ISFCStep)Root.GetElement(2)).MainAction.Value.Value);
			Assert.True(IsDeep("ACT"));
		}

		[Fact]
		public void EntryAndExitActionsAreAddedEmbeddedOrLinked_AsChosenOrStoredAsDefault()
		{
			// The default is set explicitly so the first add asks how to insert the action.
			OptionsHelper.StepActionsDefaultInsertionMethod = (int)StepActionsInsertionMethod.InCallDefaultQualifier;
			int nPrompts = 0;
			MessageServiceStandIn.Answer = (m, c) =>
			{
				nPrompts++;
				Assert.IsType<AddStepActionChoiceControl>(c);
				// Choosing the embed option makes the new entry action deep.
				c.SetValue("radioButton_Embedd", "TRUE");
				return PromptResult.OK;
			};
			Select(_s1);
			Assert.True(_editor.AddEntryExitActionEnabled(false));
			AnswerLanguage("Structured Text (ST)");
			_editor.AddEntryExitAction(false);
			Assert.Equal(1, nPrompts);
			ISFCStep step = (ISFCStep)Root.GetElement(2);
			Assert.Equal("S1_entry", step.EntryAction.Value.Value);
			Assert.True(IsDeep("S1_entry"));
			Assert.IsType<STImplementationObject>(((IActionObject)_host.ObjectManager.GetObjectToRead(_nHandle, Child("S1_entry").ObjectGuid).Object).Implementation);
			Assert.True(GfxCellOf(step).Cells.Cast<Controls.Controls.GfxCell>().Any(c => Equals(c.Tag, step.EntryAction.Id) && c.Visible));
			// The entry action now exists, so adding one is no longer offered for S1.
			Assert.False(_editor.AddEntryExitActionEnabled(false));

			// Link, kept as the default: a plain action; the next time no prompt.
			MessageServiceStandIn.Answer = (m, c) =>
			{
				nPrompts++;
				// Only the default box is ticked here; the stored default checked below is Link.
				c.SetValue("checkBox_SetAsDefault", "TRUE");
				return PromptResult.OK;
			};
			AnswerLanguage("Structured Text (ST)");
			_editor.AddEntryExitAction(true);
			Assert.Equal(2, nPrompts);
			Assert.Equal((int)StepActionsInsertionMethod.Link, OptionsHelper.StepActionsDefaultInsertionMethod);
			Assert.Equal("S1_exit", ((ISFCStep)Root.GetElement(2)).ExitAction.Value.Value);
			Assert.False(IsDeep("S1_exit"));

			// The undo removes the created S1_exit object and clears the step's exit action.
			_view.ExecuteEditCommand(EditCommand.Undo);
			Assert.Null(Child("S1_exit"));
			Assert.Equal("", ((ISFCStep)Root.GetElement(2)).ExitAction.Value.Value);

			// An action of that name is linked as it is.
			Guid guidExit = _host.ObjectManager.AddObject(_nHandle, _guidPou, Guid.Empty, new DefaultActionObject(new STImplementationObject()), "S1_exit", -1);
			Select(Root.GetElement(2));
			// With Link stored as the default there is no prompt, and the existing S1_exit keeps
			// its guid instead of being replaced.
			_editor.AddEntryExitAction(true);
			Assert.Equal(2, nPrompts);
			Assert.Equal("S1_exit", ((ISFCStep)Root.GetElement(2)).ExitAction.Value.Value);
			Assert.Equal(guidExit, Child("S1_exit").ObjectGuid);
		}

		[Fact]
		public void DeepDuplicationIsSetAndRemovedOnActionsAndTransitions_AndTheTreeFollows()
		{
			bool bShown = OptionsHelper.ShowEmbeddedObjects;
			// The option is static, so it is saved here and restored in finally; with it off, deep
			// objects must vanish from the navigator tree.
			OptionsHelper.ShowEmbeddedObjects = false;
			try
			{
				_editor.ChangeObjectDuplicationMode(true);
				Assert.True(IsDeep("ACT"));
				Assert.True(IsDeep("T1"));
				Assert.Null(TestEnvironment.FindNode(_frame.Navigator.Tree.Nodes, "ACT"));
				Assert.Null(TestEnvironment.FindNode(_frame.Navigator.Tree.Nodes, "T1"));
				_editor.ChangeObjectDuplicationMode(false);
				Assert.False(IsDeep("ACT"));
				Assert.False(IsDeep("T1"));
				Assert.NotNull(TestEnvironment.FindNode(_frame.Navigator.Tree.Nodes, "ACT"));
				// Undoing the last mode change makes both objects deep again.
				_view.ExecuteEditCommand(EditCommand.Undo);
				Assert.True(IsDeep("ACT"));
				Assert.True(IsDeep("T1"));
			}
			finally
			{
				OptionsHelper.ShowEmbeddedObjects = bShown;
			}
		}
	}
}
