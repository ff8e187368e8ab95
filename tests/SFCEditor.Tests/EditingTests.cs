/*
 * Drives the sample SFC POU through the main form as a user would. Each test opens the POU in a
 * Frame, then acts on the graphical editor through toolbox drops, raised mouse and key events,
 * menu commands or editor actions. It then checks the chart twice: as the editor holds it (Chart)
 * and as the project stores it (Stored). Dump turns a chart into one compact string, so each
 * expected state is a single literal. Find, Element and Cell locate elements and their cells by
 * name, so tests never depend on element ids.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.ActionObject;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Frame;
using PELTELOR.ElreVia.ImplementationObject;
using PELTELOR.ElreVia.POUObject;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.ToolBox;
using Xunit;

namespace PELTELOR.ElreVia.SFCEditor.Tests
{
	/// <summary>
	/// Inserting, editing texts, undo/redo and the initial step on the sample POU's chart (Init, TRUE, jump to Init) in the frame, and the
	/// rules they rest on.
	/// </summary>
	public class EditingTests
	{
		#region frame

		/// <summary>
		/// Holds what a test needs for one opened POU. Dispose disposes only the form.
		/// </summary>
		private class Frame : IDisposable
		{
			public MainForm Form;
			public IObjectManager Om;
			public int Handle;
			public Guid Pou;
			/// <summary>
			/// Set last in Open, after the form is shown. Gfx, Chart, Element and Cell all go
			/// through it, so they cannot be used inside the preparation callback, where Editor is
			/// still null.
			/// </summary>
			public SFCEditor Editor;

			public GfxEdControl Gfx
			{
				get { return Editor.GfxEdControl; }
			}

			public ISFCImplementationObject Chart
			{
				// Tests compare its Dump with Stored to check that the editor's object and the
				// project agree after an edit.
				get { return Editor.GetImplementationObject(false); }
			}

			/// <summary>
			/// The chart as the project holds it.
			/// </summary>
			public string Stored
			{
				// Reads the object anew on each call, so it reflects every edit performed so far.
				// The argument's static type picks the Dump overload taking an implementation
				// object.
				get { return Dump(((IPOUObject)Om.GetObjectToRead(Handle, Pou).Object).Implementation as ISFCImplementationObject); }
			}

			public ISFCElement Element(string stName)
			{
				// Returns the first element with that name in depth-first order from the root. The
				// jump to Init shares its name with the step Init, so the step is what is found.
				return Find(Chart.Root, stName);
			}

			public GfxCell Cell(string stName)
			{
				// Tag index 0 with the element's own id gives the element's cell. Its name text
				// has a separate cell, tagged with Name.Id.
				return Gfx.GetCellByTag(Element(stName).Id, 0);
			}

			public void Dispose()
			{
				Form.Dispose();
			}
		}

		/// <summary>
		/// The frame with a new sample project (where given, changed first) and its POU opened as a
		/// double click opens it.
		/// </summary>
		private static Frame Open(Action<Frame> prepare = null)
		{
			// The environment is started before anything else, since the form and the object
			// manager come from the host.
			FrameHost host = TestEnvironment.Start();
			Frame frame = new Frame();
			frame.Form = new MainForm(host, null);
			frame.Om = host.ObjectManager;
			frame.Handle = frame.Form.Projects.PrimaryProject.Handle;
			// Single throws unless exactly one root object of the project is named SFC_PRG.
			frame.Pou = frame.Om.GetRootObjectGuids(frame.Handle).Single(g => frame.Om.GetMetaObjectStub(frame.Handle, g).Name == "SFC_PRG");
			// Runs before the form is shown and the editor opened, so changes made here through
			// the object manager are what the editor loads.
			if (prepare != null)
			{
				prepare(frame);
			}
			frame.Form.Show();
			frame.Editor = TestEnvironment.FindEditor(frame.Form.Editors.Open(frame.Handle, frame.Pou).Control);
			// Lets the form process pending messages before the test starts sending events.
			Application.DoEvents();
			return frame;
		}

		/// <summary>
		/// Checks an element's own name before descending, so a branch or macro can be found by its
		/// name (Element("Branch0")). Segments have no name checked.
		/// </summary>
		private static ISFCElement Find(ISFCElement element, string stName)
		{
			if (!(element is ISFCSegment) && element.Name.Value.Value == stName)
				return element;
			ISFCContainer container = element as ISFCContainer;
			ISFCMacro macro = element as ISFCMacro;
			// A macro is searched only through its segment.
			if (macro != null)
				return Find(macro.GetSegment(), stName);
			// Non-containers end the search with null. Steps are containers but are not descended
			// into, so their action associations are never matched.
			for (int i = 0; container != null && !(element is ISFCStep) && i < container.Count; i++)
			{
				ISFCElement found = Find(container.Get(i), stName);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// The chart in short: * initial, (actions), E= entry action, -> jump, P/A parallel or
		/// alternative branch {arm|arm}, macro [body].
		/// </summary>
		private static string Dump(ISFCElement element)
		{
			ISFCSegment segment = element as ISFCSegment;
			if (segment != null)
				return "[" + string.Join(" ", Enumerable.Range(0, segment.ElementCount).Select(i => Dump(segment.GetElement(i)))) + "]";
			// An implementation object is dumped as its root segment.
			if (element is ISFCImplementationObject)
				return Dump(((ISFCImplementationObject)element).Root);
			ISFCBranch branch = element as ISFCBranch;
			if (branch != null)
				return (branch.Parallel ? "P" : "A") + branch.Name.Value.Value + "{" + string.Join("|", Enumerable.Range(0, branch.SegmentCount).Select(i => Dump(branch.GetSegment(i)))) + "}";
			// A macro's name is followed directly by its body, for example "Macro0[Step2]".
			if (element is ISFCMacro)
				return element.Name.Value.Value + Dump(((ISFCMacro)element).GetSegment());
			if (element is ISFCJump)
				return "->" + element.Name.Value.Value;
			ISFCStep step = element as ISFCStep;
			// Anything other than a step, jump, branch, macro or segment is shown by its name
			// alone. For a transition that is the condition text, such as "bStart AND nCount > 3".
			if (step == null)
				return element.Name.Value.Value;
			// Example: initial step Init with an N action ACT_Count gives "*Init(N ACT_Count)"; a
			// non-empty entry action adds " E=name".
			return (step.InitStep ? "*" : "") + step.Name.Value.Value
				+ (step.ActionCount > 0 ? "(" + string.Join(",", Enumerable.Range(0, step.ActionCount).Select(i => step.GetActionAssociation(i).Qualifier.Value.Value + " " + step.GetActionAssociation(i).Name.Value.Value)) + ")" : "")
				+ (step.EntryAction.Value.Value.Length > 0 ? " E=" + step.EntryAction.Value.Value : "");
		}

		private static string Dump(ISFCImplementationObject chart)
		{
			return Dump(chart.Root);
		}

		/// <summary>
		/// At least one cell must be given, because cells[0] becomes the focused cell.
		/// </summary>
		private static void Select(Frame frame, params GfxCell[] cells)
		{
			frame.Gfx.DeselectAll();
			foreach (GfxCell cell in cells)
				cell.Selected = true;
			frame.Gfx.FocusedCell = cells[0];
		}

		/// <summary>
		/// The text box of the text edited in place.
		/// </summary>
		private static TextBox InlineTextBox(Frame frame)
		{
			// Looks one level below the graphic control's children. Single fails when no text is
			// being edited, which is why tests assert Gfx.Controls empty after Enter or Escape.
			return frame.Gfx.Controls.Cast<Control>().SelectMany(p => p.Controls.OfType<TextBox>()).Single();
		}

		#endregion

		[Fact]
		public void ToolboxItemsDroppedOnTheChartAppearNamed()
		{
			using (Frame frame = Open())
			{
				frame.Form.UpdateToolbox();
				TreeNode category = frame.Form.ToolboxTree.Nodes.Cast<TreeNode>().Single();
				Assert.Equal("SFC", category.Text);
				Assert.Equal(new[] { "Step", "Transition", "Action", "Macro", "Jump", "Branch" }, category.Nodes.Cast<TreeNode>().Select(n => n.Text));
				Func<string, IToolBoxItem> item = stName => (IToolBoxItem)category.Nodes.Cast<TreeNode>().Single(n => n.Text == stName).Tag;

				TestEnvironment.Drop(frame.Gfx, item("Step"), frame.Cell("TRUE"), Pos.BeforeElement);
				Assert.Equal("[*Init Trans0 Step0 TRUE ->Init]", Dump(frame.Chart));
				// After the first drop the root is Init, Trans0, Step0, TRUE and the jump. The
				// jump is taken by index 4 because looking up "Init" would find the step.
				TestEnvironment.Drop(frame.Gfx, item("Transition"), frame.Gfx.GetCellByTag(frame.Chart.Root.GetElement(4).Id, 0), Pos.BeforeElement);
				TestEnvironment.Drop(frame.Gfx, item("Macro"), frame.Cell("Step1"), Pos.BeforeElement);
				TestEnvironment.Drop(frame.Gfx, item("Branch"), frame.Cell("Step0"), Pos.BeforeElement);
				TestEnvironment.Drop(frame.Gfx, item("Jump"), frame.Cell("Step3"), Pos.AfterElement);
				TestEnvironment.Drop(frame.Gfx, item("Action"), frame.Cell("Init"), Pos.StepEmptyActionBlock);
				TestEnvironment.Drop(frame.Gfx, item("Action"), frame.Cell("Step0"), Pos.StepEntry);

				// The same string must match both the editor's chart and the stored object.
				string stExpected = "[*Init(N ACT_Count) Trans0 PBranch0{[Step3 Trans4 ->Init]|[Step4]} Trans3 Step0 E=ACT_Count TRUE Macro0[Step2] Trans2 Step1 Trans1 ->Init]";
				Assert.Equal(stExpected, Dump(frame.Chart));
				Assert.Equal(stExpected, frame.Stored);
				// Each new element's name cell shows the default name it was given.
				foreach (string stName in new[] { "Trans0", "Step0", "Branch0", "Step3", "Trans4", "Step4", "Macro0", "Trans2", "Step1", "Trans1" })
				{
					Assert.Equal(stName, frame.Gfx.GetCellByTag(frame.Element(stName).Name.Id, 0).Text);
				}
				// Dropping an action on the step entry position sets the entry action and shows
				// its cell.
				Assert.True(frame.Gfx.GetCellByTag(((ISFCStep)frame.Element("Step0")).EntryAction.Id, 0).Visible);
			}
		}

		[Fact]
		public void StepAndConditionAreRenamedInPlace()
		{
			Guid guidAction = Guid.Empty;
			using (Frame frame = Open(f =>
			{
				// An action object named after the step is added under the POU, and the step's
				// main action points to it. Renaming the step should then carry both along.
				guidAction = f.Om.AddObject(f.Handle, f.Pou, Guid.Empty, new DefaultActionObject(new SFCImplementationObjectFactory().Create()), "Init_active", -1);
				IMetaObject meta = f.Om.GetObjectToModify(f.Handle, f.Pou);
				ISFCImplementationObject chart = (ISFCImplementationObject)((IPOUObject)meta.Object).Implementation;
				((ISFCStep)chart.Root.GetElement(0)).MainAction.Value.Value = "Init_active";
				f.Om.SetObject(meta, true, null);
			}))
			{
				// A double click on the step's name edits it; Enter takes the new name.
				GfxCell name = frame.Gfx.GetCellByTag(frame.Element("Init").Name.Id, 0);
				// A point two pixels inside the name cell, converted to control coordinates, so
				// the double click lands on the name.
				Point pt = frame.Gfx.RectangleToControl(new Rectangle(name.AbsoluteBounds.Location + new Size(2, 2), new Size(1, 1))).Location;
				TestEnvironment.Raise(frame.Gfx, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, pt.X, pt.Y, 0));
				Assert.Equal("Init", InlineTextBox(frame).Text);
				InlineTextBox(frame).Text = "Start";
				TestEnvironment.Raise(InlineTextBox(frame), "OnKeyDown", new KeyEventArgs(Keys.Enter));
				// Enter commits and removes the inline text box.
				Assert.Empty(frame.Gfx.Controls);
				ISFCStep step = (ISFCStep)frame.Element("Start");
				Assert.Equal("Start", name.Text);
				// The step's prefix in the main action name follows the rename: Init_active
				// becomes Start_active, both in the attribute and in the object's name.
				Assert.Equal("Start_active", step.MainAction.Value.Value);
				Assert.Equal("Start_active", frame.Om.GetMetaObjectStub(frame.Handle, guidAction).Name);

				// Typing on the transition edits its condition, starting with the key; the list
				// offers the POU's variables; Esc drops the text, Enter takes it.
				GfxCell transition = frame.Cell("TRUE");
				Select(frame, transition);
				// A key press on a selected transition opens the editor with that character as its
				// text.
				TestEnvironment.Raise(frame.Gfx, "OnKeyPress", new KeyPressEventArgs('b'));
				Assert.Equal("b", InlineTextBox(frame).Text);
				TestEnvironment.Raise(InlineTextBox(frame), "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.Space));
				// The list is found by type name and read by reflection.
				Control list = frame.Form.Controls.Cast<Control>().Single(c => c.GetType().Name == "IntelliSenseList");
				Assert.True(list.Visible);
				object entries = list.GetType().GetProperty("Entries").GetValue(list);
				Assert.Equal(new[] { "bDone", "bStart" }, ((System.Collections.IEnumerable)entries).Cast<object>().Select(en => (string)en.GetType().GetField("Text").GetValue(en)));
				// The first Escape is sent while the list is open. After the second the inline box
				// is gone and the condition is still TRUE.
				TestEnvironment.Raise(InlineTextBox(frame), "OnKeyDown", new KeyEventArgs(Keys.Escape));
				TestEnvironment.Raise(InlineTextBox(frame), "OnKeyDown", new KeyEventArgs(Keys.Escape));
				Assert.Empty(frame.Gfx.Controls);
				Assert.Equal("[Start TRUE ->Init]", Dump(frame.Chart).Replace("*", ""));
				// F2 opens editing on the still-focused transition.
				TestEnvironment.Raise(frame.Gfx, "OnKeyDown", new KeyEventArgs(Keys.F2));
				InlineTextBox(frame).Text = "bStart AND nCount > 3";
				TestEnvironment.Raise(InlineTextBox(frame), "OnKeyDown", new KeyEventArgs(Keys.Enter));
				Assert.Equal("[*Start bStart AND nCount > 3 ->Init]", frame.Stored);

				// Each edit is one undo step; the action object's name comes back with the step's.
				frame.Form.ExecuteEditCommand(EditCommand.Undo);
				// Undo takes back the condition first, then the rename, which also restores the
				// action object's name and the cell text.
				Assert.Equal("[*Start TRUE ->Init]", frame.Stored);
				frame.Form.ExecuteEditCommand(EditCommand.Undo);
				Assert.Equal("[*Init TRUE ->Init]", frame.Stored);
				Assert.Equal("Init_active", frame.Om.GetMetaObjectStub(frame.Handle, guidAction).Name);
				Assert.Equal("Init", name.Text);
			}
		}

		[Fact]
		public void EditsAreUndoneAndRedoneThroughTheEditMenu()
		{
			using (Frame frame = Open())
			{
				// A freshly opened editor has nothing to undo.
				Assert.False(frame.Form.CanExecuteEditCommand(EditCommand.Undo));
				IToolBoxItem step = frame.Form.EditorViewInFront.ToolBoxItems.Single(i => i.Name == "Step");
				TestEnvironment.Drop(frame.Gfx, step, frame.Cell("TRUE"), Pos.BeforeElement);
				// Setting a cell's text commits it as one edit; it becomes state 2 below.
				frame.Gfx.GetCellByTag(frame.Element("Step0").Name.Id, 0).Text = "Fill";
				// Selecting the transition with its step lets Delete remove the pair.
				Select(frame, frame.Cell("Trans0"), frame.Cell("Fill"));
				Assert.True(frame.Form.CanExecuteEditCommand(EditCommand.Delete));
				frame.Form.ExecuteEditCommand(EditCommand.Delete);

				// states[i] is the chart after i edits: drop, rename, delete. The loop undoes from
				// state 2 back to 0.
				string[] states = { "[*Init TRUE ->Init]", "[*Init Trans0 Step0 TRUE ->Init]", "[*Init Trans0 Fill TRUE ->Init]", "[*Init TRUE ->Init]" };
				Assert.Equal(states[3], frame.Stored);
				// After the delete, focus moves to the element that followed the removed pair.
				Assert.Same(frame.Cell("TRUE"), frame.Gfx.FocusedCell);
				for (int i = 2; i >= 0; i--)
				{
					Assert.True(frame.Form.CanExecuteEditCommand(EditCommand.Undo));
					frame.Form.ExecuteEditCommand(EditCommand.Undo);
					Assert.Equal(states[i], frame.Stored);
					Assert.Equal(states[i], Dump(frame.Chart));
				}
				Assert.False(frame.Form.CanExecuteEditCommand(EditCommand.Undo));
				// Taking the delete back selects what came back.
				frame.Form.ExecuteEditCommand(EditCommand.Redo);
				frame.Form.ExecuteEditCommand(EditCommand.Redo);
				Assert.Equal(states[2], frame.Stored);
				frame.Form.ExecuteEditCommand(EditCommand.Redo);
				frame.Form.ExecuteEditCommand(EditCommand.Undo);
				Assert.Contains(frame.Cell("Fill"), frame.Gfx.SelectedCells);
				Assert.Contains(frame.Cell("Trans0"), frame.Gfx.SelectedCells);
				frame.Form.ExecuteEditCommand(EditCommand.Redo);
				Assert.Equal(states[3], frame.Stored);
				// All three edits redone, nothing is left to redo.
				Assert.False(frame.Form.CanExecuteEditCommand(EditCommand.Redo));
			}
		}

		[Fact]
		public void RenameAfterAnEntryActionsCreationIsUndoneAndRedoneTwice()
		{
			using (Frame frame = Open())
			{
				// Init gets a new entry action object Init_entry, as SFC > Add entry action makes it.
				ISFCStep init = (ISFCStep)frame.Element("Init");
				// The object creation and the attribute change are grouped, so one undo takes back
				// both. The rename is a second undo step.
				CompoundAction add = new CompoundAction(frame.Editor, true);
				add.AddAction(new CreateEmbeddedObjectAction(frame.Editor, frame.Handle, frame.Pou, new DefaultActionObject(new STImplementationObject()), null, "Init_entry", false));
				add.AddAction(new ChangeAttributeAction(frame.Editor, init.EntryAction.Id, "Init_entry", true));
				frame.Editor.PerformAction(add);
				// The rename also carries the entry action to Start_entry, as the Stored check
				// after the redos shows.
				frame.Gfx.GetCellByTag(init.Name.Id, 0).Text = "Start";

				// Running undo and redo twice checks that the grouped creation can be repeated,
				// including the object appearing and vanishing in the navigator.
				for (int i = 0; i < 2; i++)
				{
					frame.Form.ExecuteEditCommand(EditCommand.Undo);
					frame.Form.ExecuteEditCommand(EditCommand.Undo);
					Assert.Equal("[*Init TRUE ->Init]", frame.Stored);
					Assert.Null(TestEnvironment.FindNode(frame.Form.Navigator.Tree.Nodes, "Init_entry"));
					frame.Form.ExecuteEditCommand(EditCommand.Redo);
					frame.Form.ExecuteEditCommand(EditCommand.Redo);
					Assert.Equal("[*Start E=Start_entry TRUE ->Init]", frame.Stored);
					Assert.NotNull(TestEnvironment.FindNode(frame.Form.Navigator.Tree.Nodes, "Start_entry"));
				}
			}
		}

		[Fact]
		public void AnotherStepIsMadeInitialFromTheSfcMenu()
		{
			using (Frame frame = Open())
			{
				IToolBoxItem step = frame.Editor.ToolBoxItems.Single(i => i.Name == "Step");
				TestEnvironment.Drop(frame.Gfx, step, frame.Cell("TRUE"), Pos.BeforeElement);
				TestEnvironment.Drop(frame.Gfx, step, frame.Cell("TRUE"), Pos.BeforeElement);
				// Two initial steps to begin with: afterwards only the chosen one is.
				frame.Editor.PerformAction(new ChangeAttributeAction(frame.Editor, ((ISFCStep)frame.Element("Step1")).GetAttribute(Common.GUID_ATTRIBUTE_INITSTEP).Id, "TRUE", false));
				Assert.Equal("[*Init Trans0 Step0 Trans1 *Step1 TRUE ->Init]", frame.Stored);

				// Activation, focus and selection come first so the SFC menu's commands judge
				// their state by Step0.
				frame.Form.Activate();
				frame.Gfx.Focus();
				Select(frame, frame.Cell("Step0"));
				Application.DoEvents();
				ToolStripMenuItem sfc = frame.Form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == "SFC");
				ToolStripMenuItem setInit = sfc.DropDownItems.OfType<ToolStripMenuItem>().Single(m => m.Tag is SetInitStepCommand);
				// Refreshes Enabled and Checked of the menu's items from the current selection.
				MainForm.UpdateCommandItems(sfc);
				Assert.True(setInit.Enabled);
				Assert.False(setInit.Checked);
				((SetInitStepCommand)setInit.Tag).ExecuteBatch(new string[0]);
				MainForm.UpdateCommandItems(sfc);
				Assert.True(setInit.Checked);
				// Making Step0 initial clears the flag on both other steps, and the cells follow
				// the model.
				Assert.Equal("[Init Trans0 *Step0 Trans1 Step1 TRUE ->Init]", frame.Stored);
				Assert.True(((SFCStepCell)frame.Cell("Step0")).InitStep);
				Assert.False(((SFCStepCell)frame.Cell("Init")).InitStep);

				// One undo restores both earlier initial steps.
				frame.Form.ExecuteEditCommand(EditCommand.Undo);
				Assert.Equal("[*Init Trans0 Step0 Trans1 *Step1 TRUE ->Init]", frame.Stored);
			}
		}

		[Fact]
		public void CompoundIsUndoneInReverseOrder()
		{
			using (Frame frame = Open())
			{
				long idName = frame.Element("Init").Name.Id;
				CompoundAction compound = new CompoundAction(frame.Editor, true);
				// Both actions set the same attribute. Undone in reverse (B back to A, then A back
				// to Init) the name ends as Init; undone in forward order it would end as A.
				compound.AddAction(new ChangeAttributeAction(frame.Editor, idName, "A", true));
				compound.AddAction(new ChangeAttributeAction(frame.Editor, idName, "B", true));
				frame.Editor.PerformAction(compound);
				Assert.Equal("[*B TRUE ->Init]", frame.Stored);
				frame.Editor.Undo();
				Assert.Equal("[*Init TRUE ->Init]", frame.Stored);
				frame.Editor.Redo();
				Assert.Equal("[*B TRUE ->Init]", frame.Stored);
			}
		}

		[Fact]
		public void BranchLeftWithOneArmIsDissolvedAfterADelete()
		{
			using (Frame frame = Open())
			{
				TestEnvironment.Drop(frame.Gfx, frame.Editor.ToolBoxItems.Single(i => i.Name == "Step"), frame.Cell("TRUE"), Pos.BeforeElement);
				// The branch drop yields a parallel branch of Step1 and Step2, plus Trans1 after
				// it.
				TestEnvironment.Drop(frame.Gfx, frame.Editor.ToolBoxItems.Single(i => i.Name == "Branch"), frame.Cell("Step0"), Pos.BeforeElement);
				Assert.Equal("[*Init Trans0 PBranch0{[Step1]|[Step2]} Trans1 Step0 TRUE ->Init]", frame.Stored);

				long idBranch = frame.Element("Branch0").Id;
				Select(frame, frame.Cell("Step1"));
				// Deleting Step1 leaves the branch one arm. The branch is then dissolved: its cell
				// disappears and Step2 takes its place in the root.
				frame.Form.ExecuteEditCommand(EditCommand.Delete);
				Assert.Equal("[*Init Trans0 Step2 Trans1 Step0 TRUE ->Init]", frame.Stored);
				Assert.Null(frame.Gfx.GetCellByTag(idBranch, 0));
				Assert.Equal("Step2", frame.Gfx.GetCellByTag(frame.Element("Step2").Name.Id, 0).Text);

				// One undo restores the branch with both arms.
				frame.Form.ExecuteEditCommand(EditCommand.Undo);
				Assert.Equal("[*Init Trans0 PBranch0{[Step1]|[Step2]} Trans1 Step0 TRUE ->Init]", frame.Stored);
			}
		}
	}
}
