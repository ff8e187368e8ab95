using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Frame;
using PELTELOR.ElreVia.SFCObject;
using Xunit;

namespace PELTELOR.ElreVia.SFCEditor.Tests
{
	/// <summary>
	/// Opening, selecting and macro navigation: charts opened as the frame opens them (the factory that accepts the object,
	/// Create, SetObject), shown, walked with the keys and stepped into and out of macros.
	/// </summary>
	public class DisplayTests
	{
		#region chart

		/// <summary>
		/// Lines end in "\n" only; the declaration test swaps the text box's "\r\n" for "\n" before
		/// comparing.
		/// </summary>
		private const string DECLARATION = "PROGRAM Chart\nVAR\n\tbStart : BOOL;\n\tbDone : BOOL;\nEND_VAR\n";

		/// <summary>
		/// Init (N A1, S A2), bStart, alternative branch [S1, x1 | M1 { S2, y, S3 }, x2], S4, bDone, jump Init.
		/// </summary>
		private class Chart
		{
			public SFCImplementationObject Object = new SFCImplementationObject();
			public ISFCStep Init, S1, S2, S3, S4;
			public ISFCTransition Start, X1, X2, Y, Done;
			public ISFCActionAssociation A1, A2;
			public ISFCBranch Branch;
			public ISFCMacro Macro;
			public ISFCJump Jump;

			/// <summary>
			/// Elements are appended in chart order, and each one is kept in a field so tests can
			/// look up its cell by id. Macro's body is filled after the macro is placed in the
			/// right arm, and the closing jump names Init.
			/// </summary>
			public Chart()
			{
				SFCElementFactory factory = new SFCElementFactory();
				ISFCSegment root = Object.Root;
				root.AppendElement(Init = factory.CreateStep("Init"));
				// Marks Init as the initial step; the POU test checks that its cell reports
				// InitStep.
				Init.GetAttribute(Common.GUID_ATTRIBUTE_INITSTEP).Value.Value = "TRUE";
				Init.AppendActionAssociation(A1 = factory.CreateActionAssociation("N", "A1"));
				Init.AppendActionAssociation(A2 = factory.CreateActionAssociation("S", "A2"));
				root.AppendElement(Start = factory.CreateTransition("bStart"));
				root.AppendElement(Branch = factory.CreateBranch(false));
				ISFCSegment left = factory.CreateSegment();
				Branch.AppendSegment(left);
				left.AppendElement(S1 = factory.CreateStep("S1"));
				left.AppendElement(X1 = factory.CreateTransition("x1"));
				ISFCSegment right = factory.CreateSegment();
				Branch.AppendSegment(right);
				right.AppendElement(Macro = factory.CreateMacro("M1"));
				right.AppendElement(X2 = factory.CreateTransition("x2"));
				Macro.GetSegment().AppendElement(S2 = factory.CreateStep("S2"));
				Macro.GetSegment().AppendElement(Y = factory.CreateTransition("y"));
				Macro.GetSegment().AppendElement(S3 = factory.CreateStep("S3"));
				root.AppendElement(S4 = factory.CreateStep("S4"));
				root.AppendElement(Done = factory.CreateTransition("bDone"));
				root.AppendElement(Jump = factory.CreateJump("Init"));
			}
		}

		/// <summary>
		/// A new project with a POU holding the chart and an action under it holding another.
		/// </summary>
		private static int CreateProject(FrameHost host, Chart pouChart, Chart actionChart, out Guid guidPou, out Guid guidAction)
		{
			IObjectManager om = host.ObjectManager;
			int nHandle = om.CreateProject();
			guidPou = om.AddObject(nHandle, Guid.Empty, Guid.NewGuid(), new POUObject.DefaultPOUObject(new VarDeclObject.DefaultVarDeclObject(DECLARATION), pouChart.Object), "Chart", -1);
			guidAction = om.AddObject(nHandle, guidPou, Guid.NewGuid(), new ActionObject.DefaultActionObject(actionChart.Object), "Act", -1);
			return nHandle;
		}

		#endregion

		#region view

		/// <summary>
		/// The open views, for the host's editor manager.
		/// </summary>
		private static readonly List<IEditorView> s_views = new List<IEditorView>();

		/// <summary>
		/// The host's editor manager where the test run has no frame: the open views' editors.
		/// </summary>
		private class EditorManager : IEditorManager
		{
			/// <summary>
			/// Matches on both the project handle and the object guid. s_views is static, so an
			/// undisposed view would still answer here in later tests.
			/// </summary>
			public IEditor[] GetEditors(int nProjectHandle, Guid objectGuid)
			{
				return s_views.Select(v => v.Editor).Where(e => e.ProjectHandle == nProjectHandle && e.ObjectGuid == objectGuid).ToArray();
			}

			public void SaveEditor(IEditor editor, bool bCommit)
			{
				editor.Save(bCommit);
			}
		}

		/// <summary>
		/// A view opened in a window.
		/// </summary>
		private class View : IDisposable
		{
			public Form Form = new Form();
			public IEditorView EditorView;
			public SFCEditor Editor;

			public GfxEdControl Gfx
			{
				get { return Editor.GfxEdControl; }
			}

			/// <summary>
			/// Index 0 is an element's own cell; a branch also has a cell at index 1, the end drawn
			/// below its arms.
			/// </summary>
			public GfxCell Cell(long id, int nIndex = 0)
			{
				return Gfx.GetCellByTag(id, nIndex);
			}

			/// <summary>
			/// The editor view leaves s_views before its window is disposed, so the editor manager
			/// no longer reports an editor that was closed.
			/// </summary>
			public void Dispose()
			{
				s_views.Remove(EditorView);
				Form.Dispose();
			}
		}

		/// <summary>
		/// Opens the object as the frame does: the factory that accepts its type, Create, SetObject.
		/// </summary>
		private static View Open(FrameHost host, int nHandle, Guid guidObject, Type factoryType)
		{
			if (host.Engine.EditorManager == null)
			{
				host.Engine.EditorManager = new EditorManager();
			}
			// The factory is chosen from the object's meta stub; the type check tells the POU
			// editor factory from the action editor factory.
			IModelessEditorViewFactory factory = host.FindEditorFactory(host.ObjectManager.GetMetaObjectStub(nHandle, guidObject));
			Assert.IsType(factoryType, factory);
			View view = new View();
			view.EditorView = factory.Create();
			// The object is set before the control is docked, shown and given a DoEvents pass.
			view.EditorView.Editor.SetObject(nHandle, guidObject);
			s_views.Add(view.EditorView);
			view.Form.Size = new Size(900, 800);
			view.EditorView.Control.Dock = DockStyle.Fill;
			view.Form.Controls.Add(view.EditorView.Control);
			view.Form.Show();
			Application.DoEvents();
			// The SFC editor is looked up inside the shown view control; the asserts below rely on
			// it being found.
			view.Editor = TestEnvironment.FindEditor(view.EditorView.Control);
			Assert.NotNull(view.Editor);
			return view;
		}

		/// <summary>
		/// Depth first: each child is yielded before its own descendants.
		/// </summary>
		private static IEnumerable<Control> All(Control control)
		{
			foreach (Control child in control.Controls)
			{
				yield return child;
				foreach (Control grandChild in All(child))
				{
					yield return grandChild;
				}
			}
		}

		/// <summary>
		/// A client point of the control where the cell is hit (not one of its children).
		/// </summary>
		private static Point PointOf(GfxEdControl gfx, GfxCell cell)
		{
			// Scans the cell's bounds row by row, left to right, and returns the first point whose
			// hit test gives this very cell rather than a child. Example: a 40 by 20 cell whose
			// child covers its first 10 columns of every row yields (Left + 10, Top), then turned
			// into control coordinates.
			Rectangle rect = cell.AbsoluteBounds;
			for (int y = rect.Top; y < rect.Bottom; y++)
			{
				for (int x = rect.Left; x < rect.Right; x++)
				{
					if (gfx.GetCellAt(new Point(x, y)) == cell)
					{
						return gfx.RectangleToControl(new Rectangle(x, y, 1, 1)).Location;
					}
				}
			}
			throw new InvalidOperationException("The cell cannot be hit.");
		}

		private static void Click(View view, GfxCell cell, int nClicks = 1)
		{
			Point pt = PointOf(view.Gfx, cell);
			// Raises the protected mouse handler with the left button and the click count; a
			// double click follows the press with the double-click handler, as the window system
			// orders them.
			TestEnvironment.Raise(view.Gfx, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, nClicks, pt.X, pt.Y, 0));
			if (nClicks == 2)
			{
				TestEnvironment.Raise(view.Gfx, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, pt.X, pt.Y, 0));
			}
		}

		private static void Press(View view, Keys keys)
		{
			// Modifiers travel in the same value, e.g. Keys.Left | Keys.Alt.
			TestEnvironment.Raise(view.Gfx, "OnKeyDown", new KeyEventArgs(keys));
		}

		/// <summary>
		/// The cell is the focused and the only selected one.
		/// </summary>
		private static void AssertFocused(View view, GfxCell cell)
		{
			Assert.NotNull(cell);
			Assert.Same(cell, view.Gfx.FocusedCell);
			// The selection must hold exactly this one cell, compared as a sequence.
			Assert.Equal(new GfxCell[] { cell }, view.Gfx.SelectedCells);
		}

		#endregion

		#region drawn chart

		/// <summary>
		/// Each element of the segment has its cells with its texts, each below its predecessor;
		/// macro bodies have none. Returns the bottom of the segment's cells.
		/// </summary>
		private static int AssertSegment(View view, ISFCSegment segment)
		{
			// Starts below any coordinate, so the first element always passes the
			// below-predecessor check.
			int nBottom = int.MinValue;
			for (int i = 0; i < segment.ElementCount; i++)
			{
				ISFCElement element = segment.GetElement(i);
				GfxCell cell = view.Cell(element.Id);
				Assert.NotNull(cell);
				Assert.True(cell.Visible && cell.Width > 0 && cell.Height > 0, element.Name.Value.Value);
				Assert.True(cell.AbsoluteBounds.Top >= nBottom, element.Name.Value.Value + " is not below its predecessor");
				// The name is drawn in a separate cell looked up by the name attribute's id.
				Assert.Equal(element.Name.Value.Value, view.Cell(element.Name.Id).Text);
				nBottom = cell.AbsoluteBounds.Bottom;
				if (element is ISFCStep)
				{
					Assert.IsType<SFCStepCell>(cell);
					ISFCStep step = (ISFCStep)element;
					// Each action lies right of its step and below the previous action.
					int nActionTop = int.MinValue;
					for (int j = 0; j < step.ActionCount; j++)
					{
						ISFCActionAssociation action = step.GetActionAssociation(j);
						GfxCell actionCell = view.Cell(action.Id);
						Assert.IsType<SFCActionCell>(actionCell);
						Assert.True(actionCell.AbsoluteBounds.Left >= cell.AbsoluteBounds.Right && actionCell.AbsoluteBounds.Top >= nActionTop);
						Assert.Equal(action.Qualifier.Value.Value, view.Cell(action.Qualifier.Id).Text);
						nActionTop = actionCell.AbsoluteBounds.Bottom;
					}
				}
				else if (element is ISFCTransition)
				{
					Assert.IsType<SFCTransitionCell>(cell);
				}
				else if (element is ISFCJump)
				{
					Assert.IsType<SFCJumpCell>(cell);
				}
				else if (element is ISFCMacro)
				{
					Assert.IsType<SFCMacroCell>(cell);
					// While the parent chart is shown, no cell exists for the macro body's first
					// element.
					Assert.Null(view.Cell(((ISFCMacro)element).GetSegment().GetElement(0).Id));
				}
				else if (element is ISFCBranch)
				{
					Assert.IsType<SFCBranchCell>(cell);
					ISFCBranch branch = (ISFCBranch)element;
					int nLeft = int.MinValue;
					for (int j = 0; j < branch.SegmentCount; j++)
					{
						ISFCSegment arm = branch.GetSegment(j);
						GfxCell first = view.Cell(arm.GetElement(0).Id);
						// Each arm starts no higher than the branch cell and right of the previous
						// arm's first cell.
						Assert.True(first.AbsoluteBounds.Top >= cell.AbsoluteBounds.Top && first.AbsoluteBounds.Left > nLeft, "arm " + j);
						nLeft = first.AbsoluteBounds.Right;
						// The branch's bottom is the lowest bottom of all its arms, found by
						// recursing into each.
						nBottom = Math.Max(nBottom, AssertSegment(view, arm));
					}
					GfxCell post = view.Cell(branch.Id, 1);
					Assert.IsType<SFCBranchPostCell>(post);
					// The one-pixel tolerance lets the branch end touch the lowest arm.
					Assert.True(post.AbsoluteBounds.Top >= nBottom - 1, "the branch's end is not below its arms");
					nBottom = post.AbsoluteBounds.Bottom;
				}
			}
			return nBottom;
		}

		[Fact]
		public void APOUOpensWithItsDeclarationAboveAndEachElementOfItsChartDrawnBelowItsPredecessor()
		{
			FrameHost host = TestEnvironment.Start();
			Chart chart = new Chart();
			Guid guidPou, guidAction;
			int nHandle = CreateProject(host, chart, new Chart(), out guidPou, out guidAction);
			using (View view = Open(host, nHandle, guidPou, typeof(SFCPOUEditorFactory)))
			{
				// The POU view holds exactly one text box, the declaration; the action view holds
				// none.
				TextBox declaration = All(view.EditorView.Control).OfType<TextBox>().Single();
				Assert.Equal(DECLARATION, declaration.Text.Replace("\r\n", "\n"));
				// Screen coordinates are compared because the text box and the drawing control
				// have different parents.
				Assert.True(declaration.RectangleToScreen(declaration.ClientRectangle).Bottom <= view.Gfx.RectangleToScreen(view.Gfx.ClientRectangle).Top);
				AssertSegment(view, chart.Object.Root);
				Assert.True(((SFCStepCell)view.Cell(chart.Init.Id)).InitStep);
				Assert.Equal(guidPou, view.Editor.ObjectGuid);
				// A freshly opened editor has no instance path and is not online.
				Assert.Null(view.Editor.OnlineState.InstancePath);
				Assert.False(view.Editor.IsOnline());
			}
		}

		[Fact]
		public void AnActionOpensWithItsChart()
		{
			FrameHost host = TestEnvironment.Start();
			Chart chart = new Chart();
			Guid guidPou, guidAction;
			int nHandle = CreateProject(host, new Chart(), chart, out guidPou, out guidAction);
			using (View view = Open(host, nHandle, guidAction, typeof(SFCActionEditorFactory)))
			{
				Assert.Empty(All(view.EditorView.Control).OfType<TextBox>());
				AssertSegment(view, chart.Object.Root);
				Assert.Equal(guidAction, view.Editor.ObjectGuid);
			}
		}

		#endregion

		#region moves and zoom

		[Fact]
		public void ClicksAndArrowKeysMoveFocusAndSelectionAsTheCellsSay_AndTheZoomIsKeptPerObject()
		{
			FrameHost host = TestEnvironment.Start();
			Chart chart = new Chart();
			Guid guidPou, guidAction;
			int nHandle = CreateProject(host, chart, new Chart(), out guidPou, out guidAction);
			using (View view = Open(host, nHandle, guidPou, typeof(SFCPOUEditorFactory)))
			{
				Click(view, view.Cell(chart.Init.Id));
				AssertFocused(view, view.Cell(chart.Init.Id));
				// A step's right neighbour is its first action, an action's left one its step.
				Press(view, Keys.Right);
				AssertFocused(view, view.Cell(chart.A1.Id));
				Press(view, Keys.Left);
				AssertFocused(view, view.Cell(chart.Init.Id));
				// A transition's right neighbour is its successor; a branch's lower one the first
				// element of its first arm; Alt+Left from there is the enclosing branch.
				Click(view, view.Cell(chart.Start.Id));
				Press(view, Keys.Right);
				AssertFocused(view, view.Cell(chart.Branch.Id));
				Press(view, Keys.Down);
				AssertFocused(view, view.Cell(chart.S1.Id));
				Press(view, Keys.Left | Keys.Alt);
				AssertFocused(view, view.Cell(chart.Branch.Id));
				// Where a cell has no neighbour, nothing moves.
				Click(view, view.Cell(chart.S4.Id));
				Press(view, Keys.Right);
				AssertFocused(view, view.Cell(chart.S4.Id));
				// Alt+Down on the end of a branch that ends the chart has nowhere to go either.
				ISFCSegment root = view.Editor.GetImplementationObject(true).Root;
				while (root.ElementCount > 3)
				{
					root.RemoveElement(3);
				}
				view.Editor.RefreshEditorContent(true);
				// Index 1 selects the branch's end cell, not its start.
				Click(view, view.Cell(chart.Branch.Id, 1));
				Press(view, Keys.Down | Keys.Alt);
				AssertFocused(view, view.Cell(chart.Branch.Id, 1));

				// The zoom set here is checked after the view is closed: reopening the same POU
				// shows 1.5, while the action, another object, opens at 1.
				view.Gfx.ZoomFactor = 1.5f;
			}
			using (View view = Open(host, nHandle, guidPou, typeof(SFCPOUEditorFactory)))
			{
				Assert.Equal(1.5f, view.Gfx.ZoomFactor);
			}
			using (View view = Open(host, nHandle, guidAction, typeof(SFCActionEditorFactory)))
			{
				Assert.Equal(1f, view.Gfx.ZoomFactor);
			}
		}

		#endregion

		#region macros

		[Fact]
		public void ADoubleClickOnAMacroShowsItsBodyAndBackspaceTheParentChartWithTheMacroSelected()
		{
			FrameHost host = TestEnvironment.Start();
			Chart chart = new Chart();
			Guid guidPou, guidAction;
			int nHandle = CreateProject(host, chart, new Chart(), out guidPou, out guidAction);
			using (View view = Open(host, nHandle, guidPou, typeof(SFCPOUEditorFactory)))
			{
				// A double click on the macro switches the editor to the macro's body segment, so
				// only its elements have cells and Init has none.
				Click(view, view.Cell(chart.Macro.Id), 2);
				Assert.Equal(chart.Macro.GetSegment().Id, view.Editor.CurrentSegment.Id);
				AssertSegment(view, chart.Macro.GetSegment());
				Assert.Null(view.Cell(chart.Init.Id));
				// The info bar above the chart names the macro whose body is shown.
				Assert.Contains("M1", view.Editor.Controls.OfType<InfoBarControl>().Single().HeaderText);

				// Backspace returns to the parent segment and leaves the macro focused as the only
				// selected cell.
				Press(view, Keys.Back);
				Assert.Equal(chart.Object.Root.Id, view.Editor.CurrentSegment.Id);
				AssertSegment(view, chart.Object.Root);
				AssertFocused(view, view.Cell(chart.Macro.Id));

				// At the top level Backspace does nothing.
				Press(view, Keys.Back);
				Assert.Equal(chart.Object.Root.Id, view.Editor.CurrentSegment.Id);
			}
		}

		#endregion
	}
}
