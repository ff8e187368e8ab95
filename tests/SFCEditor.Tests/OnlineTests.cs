/*
 * Tests the chart editor inside a running frame: each test builds one POU through Open, shows it
 * in a new MainForm, then logs in, writes values, builds, posts messages or prints, and checks the
 * cells' online flags, the message marks and the painted pixels. The fields hold the host, the
 * frame, the editor and the chart's items so that Cell, Select and RedPixels can find the matching
 * cells. Open must run first in every test, because it sets _frame and _editor and Dispose uses
 * _frame. Dispose logs the shared online manager out, restores the step-time option read when the
 * instance was created, and disposes the frame.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PELTELOR.ElreVia.Compiler;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Printing;
using PELTELOR.ElreVia.Frame;
using PELTELOR.ElreVia.ImplementationObject;
using PELTELOR.ElreVia.Online;
using PELTELOR.ElreVia.OnlineWin;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.TransitionObject;
using PELTELOR.ElreVia.Utilities;
using Xunit;
using CM = PELTELOR.ElreVia.Core.ComponentModel.ComponentModel;

namespace PELTELOR.ElreVia.SFCEditor.Tests
{
	/// <summary>
	/// Online monitoring, messages marked in the chart and printing, in a POU opened
	/// in the frame.
	/// </summary>
	public class OnlineTests : IDisposable
	{
		/// <summary>
		/// xUnit creates one instance of the class per test, so these initializers run for each
		/// test; Start hands back the host that is started only on first use.
		/// </summary>
		private FrameHost _host = TestEnvironment.Start();
		private MainForm _frame;
		private int _nHandle;
		private Guid _guidPou;
		private ISFCStep _init, _s1;
		private ISFCTransition _t1, _t2;
		private ISFCMacro _macro;
		private ISFCActionAssociation _action;
		private SFCEditor _editor;
		/// <summary>
		/// The option as it was before the test. Open overwrites it, so Dispose writes this value
		/// back and later tests are not affected.
		/// </summary>
		private bool _bShowStepTime = OptionsHelper.ShowOnlineStepTime;

		/// <summary>
		/// A POU "Chart": Init, t1 (bStart), S1, t2 (the condition given), macro M1 { S2 }, jump Init;
		/// with an action name, S1 names that action and the POU holds an action ACT_Count.
		/// </summary>
		private void Open(string stCondition, bool bShowStepTime = false, string stAction = null)
		{
			// Elements are appended to the root in chart order: Init, t1, S1, t2, macro M1 and a
			// jump back to Init, which closes the sequence.
			SFCImplementationObject chart = new SFCImplementationObject();
			SFCElementFactory factory = new SFCElementFactory();
			chart.Root.AppendElement(_init = factory.CreateStep("Init"));
			// The initial-step attribute is set as the text "TRUE", not as a bool.
			_init.GetAttribute(Common.GUID_ATTRIBUTE_INITSTEP).Value.Value = "TRUE";
			chart.Root.AppendElement(_t1 = factory.CreateTransition("bStart"));
			chart.Root.AppendElement(_s1 = factory.CreateStep("S1"));
			// Only when an action name is given does S1 get an association with qualifier N, and
			// only then is _action set; the build test relies on this.
			if (stAction != null)
				_s1.AppendActionAssociation(_action = factory.CreateActionAssociation("N", stAction));
			// The second transition's condition is the caller's text, so a test can give it
			// undeclared names or the name of a transition object.
			chart.Root.AppendElement(_t2 = factory.CreateTransition(stCondition));
			chart.Root.AppendElement(_macro = factory.CreateMacro("M1"));
			// S2 is placed in the macro's own segment, not in the root, so it exists only inside
			// M1; the print test expects it on a separate page.
			_macro.GetSegment().AppendElement(factory.CreateStep("S2"));
			chart.Root.AppendElement(factory.CreateJump("Init"));

			// Set before the frame and the editor are created, so the editor opens with the option
			// the test asked for.
			OptionsHelper.ShowOnlineStepTime = bShowStepTime;
			_frame = new MainForm(_host, null);
			_frame.Show();
			_nHandle = _frame.Projects.PrimaryProject.Handle;
			// The POU declares only bStart and bDone. Names such as bStrat or nCount are
			// undeclared, which the build test relies on.
			_guidPou = _host.ObjectManager.AddObject(_nHandle, Guid.Empty, Guid.Empty, new POUObject.DefaultPOUObject(new VarDeclObject.DefaultVarDeclObject("PROGRAM Chart\nVAR\n\tbStart : BOOL;\n\tbDone : BOOL;\nEND_VAR\n"), chart), "Chart", -1);
			// ACT_Count is added with the POU as its parent, so an association naming ACT_Count
			// resolves and one naming ACT_Nope does not.
			if (stAction != null)
				_host.ObjectManager.AddObject(_nHandle, _guidPou, Guid.Empty, new ActionObject.DefaultActionObject(new SFCImplementationObject()), "ACT_Count", -1);
			// The opened view's control may wrap the editor, so FindEditor searches its child
			// controls recursively.
			_editor = TestEnvironment.FindEditor(_frame.Editors.Open(_nHandle, _guidPou).Control);
			// Processes pending window messages before the tests read cells or paint the control.
			Application.DoEvents();
		}

		public void Dispose()
		{
			// The online manager is shared by all tests, so a login left open here would carry
			// into the next test.
			OnlineManager.Shared.Logout();
			OptionsHelper.ShowOnlineStepTime = _bShowStepTime;
			_frame.Dispose();
		}

		private SFCCell Cell(ISFCItem item)
		{
			// Cells are looked up by the element's Id as tag with sub-index 0; the cast assumes an
			// element's cell is an SFCCell.
			return (SFCCell)_editor.GfxEdControl.GetCellByTag(item.Id, 0);
		}

		private void SetValue(string stVariable, string stValue)
		{
			// The value is written through the same dialog a user would use, and Apply has to
			// report success, so a variable that cannot be written fails the test here.
			using (SetValueDialog dialog = new SetValueDialog(OnlineManager.Shared))
			{
				dialog.Variable = stVariable;
				dialog.ValueText = stValue;
				Assert.True(dialog.Apply());
			}
		}

		private void Select(ISFCElement element)
		{
			// Clears the old selection first so only this element is selected, then makes it the
			// focused cell as well, as a click would.
			_editor.GfxEdControl.DeselectAll();
			Cell(element).Selected = true;
			_editor.GfxEdControl.FocusedCell = Cell(element);
		}

		/// <summary>
		/// Red pixels painted in the cell's bounds (the message marks; the texts here are black).
		/// </summary>
		private int RedPixels(GfxCell cell)
		{
			GfxEdControl gfx = _editor.GfxEdControl;
			// AbsoluteBounds are canvas coordinates and the bitmap is in control coordinates, so
			// the rectangle is converted first.
			Rectangle rect = gfx.RectangleToControl(cell.AbsoluteBounds);
			// Grows the area by 2 pixels on each side horizontally and 4 vertically, so marks
			// drawn just outside the cell count too. For example, a 60x20 cell is checked as
			// 64x28.
			rect.Inflate(2, 4);
			// Clipping to the client area keeps GetPixel inside the bitmap, which has the
			// control's size, even for a cell that is partly scrolled out.
			rect.Intersect(gfx.ClientRectangle);
			using (Bitmap bitmap = new Bitmap(gfx.Width, gfx.Height))
			{
				// Renders the whole control, including the marks, into the bitmap.
				gfx.DrawToBitmap(bitmap, new Rectangle(Point.Empty, gfx.Size));
				int nRed = 0;
				for (int y = rect.Top; y < rect.Bottom; y++)
				{
					for (int x = rect.Left; x < rect.Right; x++)
					{
						Color c = bitmap.GetPixel(x, y);
						// Strong red only: (220, 40, 40) counts, but black text (0, 0, 0) and
						// orange (255, 128, 0) do not.
						if (c.R > 200 && c.G < 80 && c.B < 80)
						{
							nRed++;
						}
					}
				}
				return nRed;
			}
		}

		[Fact]
		public void LoginShowsTheValuesAndToggleStepActiveWritesTheStep()
		{
			Open("bDone");
			// Offline there is no instance path.
			Assert.Null(_editor.OnlineState.InstancePath);
			_frame.Login();
			// After login the editor monitors the program's instance under the application.
			Assert.Equal("App.Chart", _editor.OnlineState.InstancePath);
			Assert.False(Cell(_t1).OnlineActive);

			// Writing bStart makes t1's cell active, and writing the step's _x flag makes Init
			// active, while S1 stays inactive.
			SetValue("Chart.bStart", "TRUE");
			SetValue("Chart.Init._x", "TRUE");
			Assert.True(Cell(_t1).OnlineActive);
			Assert.True(Cell(_init).OnlineActive);
			Assert.False(Cell(_s1).OnlineActive);

			Select(_t1);
			// Only steps can be toggled, so the transition is refused while S1 is accepted.
			Assert.False(_editor.CanToggleSelectedStepActive());
			Select(_s1);
			Assert.True(_editor.CanToggleSelectedStepActive());
			// Toggling writes the step's state, so one toggle activates S1 and a second one
			// deactivates it again.
			_editor.ToggleSelectedStepActive();
			Assert.True(Cell(_s1).OnlineActive);
			_editor.ToggleSelectedStepActive();
			Assert.False(Cell(_s1).OnlineActive);

			// Logout clears the instance path and the cells' online state, and toggling is no
			// longer offered.
			_frame.Logout();
			Assert.Null(_editor.OnlineState.InstancePath);
			Assert.False(Cell(_init).OnlineActive);
			Select(_s1);
			Assert.False(_editor.CanToggleSelectedStepActive());
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void TheStepTimeIsShownOnlineWhereTheOptionSays(bool bShowStepTime)
		{
			Open("bDone", bShowStepTime);
			_frame.Login();
			// Writes the elapsed time of S1 as a TIME literal, which monitoring reads as 2500 ms.
			SetValue("Chart.S1.t", "T#2s500ms");
			SFCMonitoringTextCell time = Cell(_s1).Cells.OfType<SFCMonitoringTextCell>().SingleOrDefault();
			// When the option is off, the monitoring cell either does not exist or is hidden; both
			// cases count as not shown.
			Assert.Equal(bShowStepTime, time != null && time.LocalVisible);
			if (bShowStepTime)
			{
				Assert.Equal(TimeSpan.FromMilliseconds(2500), time.OnlineVarRef.Value);
				// A time is not an active flag (the cell paints itself by OnlineActive).
				Assert.False(time.OnlineActive);
				// Converting the monitored value back gives the same literal that was written, so
				// 2500 ms is shown as T#2s500ms.
				Assert.Equal("T#2s500ms", SFCGfxAdapter.ConverterToIec.GetLiteralText(time.OnlineVarRef.Value, time.OnlineVarRef.Expression.Type.Class));
				_frame.Logout();
				// After logout the time cell still exists but is hidden.
				Assert.False(Cell(_s1).Cells.OfType<SFCMonitoringTextCell>().Single().LocalVisible);
			}
		}

		[Fact]
		public void BuildMarksAnUndeclaredNameUntilItIsFixed()
		{
			// Both the condition's bStrat and the association's ACT_Nope name nothing declared, so
			// the build reports two errors.
			Open("bStrat AND bDone", stAction: "ACT_Nope");
			GfxCell condition = _editor.GfxEdControl.GetCellByTag(_t2.Name.Id, 0);
			// Before the build there are no marks, so the condition cell has no red.
			Assert.Equal(0, RedPixels(condition));

			_frame.Build();
			MessageIndication[] marks = _editor.MessageIndicationController.GetMessageIndications(p => true).ToArray();
			// The marks come in this order, the action association before t2, and are keyed by the
			// element's Id.
			Assert.Equal(new[] { _action.Id, _t2.Id }, marks.Select(m => m.ItemId).ToArray());
			MessageIndication mark = marks[1];
			// Marks that come from the build are not pre-check marks.
			Assert.False(mark.Precompile);
			Assert.Equal(Severity.Error, mark.Severity);
			Assert.Contains("bStrat", mark.Text);
			Assert.Contains("ACT_Nope", marks[0].Text);
			// Column 3 of the frame's message list holds the message text.
			Assert.Contains(_frame.MessagesList.Items.Cast<ListViewItem>(), i => i.SubItems[3].Text.Contains("bStrat"));
			Assert.Contains(_frame.MessagesList.Items.Cast<ListViewItem>(), i => i.SubItems[3].Text.Contains("ACT_Nope"));
			Assert.True(RedPixels(condition) > 0);
			// The association's mark is painted on its name cell.
			Assert.True(RedPixels(_editor.GfxEdControl.GetCellByTag(_action.Name.Id, 0)) > 0);
			// Online no marks are drawn.
			_frame.Login();
			Assert.Empty(_editor.MessageIndicationController.GetMessageIndications(p => true));
			_frame.Logout();

			// Fixed in place and saved (as the pre-check timer saves): the marks go.
			condition = _editor.GfxEdControl.GetCellByTag(_t2.Name.Id, 0);
			// Setting a cell's text edits the element, and SaveAll then runs the same check the
			// timer would.
			condition.Text = "bStart AND bDone";
			_editor.GfxEdControl.GetCellByTag(_action.Name.Id, 0).Text = "ACT_Count";
			_frame.Editors.SaveAll();
			Assert.Empty(_editor.MessageIndicationController.GetMessageIndications(p => true));
			Assert.Equal(0, RedPixels(_editor.GfxEdControl.GetCellByTag(_t2.Name.Id, 0)));
			Assert.Equal(0, RedPixels(_editor.GfxEdControl.GetCellByTag(_action.Name.Id, 0)));

			// Broken again and saved: the pre-check marks it.
			_editor.GfxEdControl.GetCellByTag(_t2.Name.Id, 0).Text = "bStart AND nCount > 1";
			_frame.Editors.SaveAll();
			// Single also checks that the association, whose name is now valid, has no mark.
			mark = _editor.MessageIndicationController.GetMessageIndications(p => true).Single();
			// This mark comes from the pre-check after saving, not from a build.
			Assert.True(mark.Precompile);
			Assert.Contains("nCount", mark.Text);
		}

		/// <summary>
		/// Compile, static analysis and pre-check errors and warnings on an element of the chart
		/// become marks; other categories, information, other objects and positions do not.
		/// </summary>
		[Fact]
		public void OnlyErrorsAndWarningsOfTheCheckCategoriesOnElementsBecomeMarks()
		{
			Open("bDone");
			// Messages are posted straight into the shared storage, without a build, so each
			// filter rule can be checked on its own.
			IMessageStorage2 storage = CM.Singleton.GetSharedInstance<IMessageStorage2>(null);
			IMessageCategory compile = BuildCheck.CompileCategory;
			IMessageCategory other = new OtherCategory();
			List<KeyValuePair<IMessageCategory, IMessage>> posted = new List<KeyValuePair<IMessageCategory, IMessage>>
			{
				Post(compile, _t1.Id, Severity.Warning, _guidPou),
				Post(BuildCheck.PreCompileCategory, _s1.Id, Severity.FatalError, _guidPou),
				Post(compile, _t2.Id, Severity.Information, _guidPou),
				Post(other, _init.Id, Severity.Error, _guidPou),
				Post(compile, 987654, Severity.Error, _guidPou),
				Post(compile, _init.Id, Severity.Error, Guid.NewGuid()),
			};
			try
			{
				// Of the six messages posted above, only t1's compile warning and S1's pre-check
				// fatal error are kept. Information, another category, a position that is no
				// element (987654) and another object's Guid are all dropped.
				MessageIndication[] marks = _editor.MessageIndicationController.GetMessageIndications(p => true).ToArray();
				Assert.Equal(new[] { _t1.Id, _s1.Id }, marks.Select(m => m.ItemId).ToArray());
				Assert.False(marks[0].Precompile);
				Assert.True(marks[1].Precompile);
				// S1's fatal error paints red, but t1's warning does not, so warnings are not
				// marked in that colour.
				Assert.True(RedPixels(_editor.GfxEdControl.GetCellByTag(_s1.Name.Id, 0)) > 0);
				Assert.Equal(0, RedPixels(_editor.GfxEdControl.GetCellByTag(_t1.Name.Id, 0)));

				// Removing a message from the storage updates the marks right away; only S1's mark
				// is left.
				storage.RemoveMessages(compile, m => m.Position == PositionHelper.CombinePosition(_t1.Id, 0));
				Assert.Equal(new[] { _s1.Id }, _editor.MessageIndicationController.GetMessageIndications(p => true).Select(m => m.ItemId).ToArray());
			}
			finally
			{
				// Each posted message is removed by reference in finally, so the shared storage is
				// empty for later tests even when an assert fails.
				foreach (KeyValuePair<IMessageCategory, IMessage> message in posted)
				{
					storage.RemoveMessages(message.Key, m => m == message.Value);
				}
			}
			// With all messages removed, no marks remain.
			Assert.Empty(_editor.MessageIndicationController.GetMessageIndications(p => true));
		}

		/// <summary>
		/// A category of its own, so storage and editor treat it as different from the check
		/// categories.
		/// </summary>
		[Core.Components.TypeGuid("{5D0B2F61-8A3C-4E07-B9D4-2C6E1A7F3B90}")]
		private class OtherCategory : IMessageCategory
		{
			public string Text
			{
				get { return "Other"; }
			}
		}

		private KeyValuePair<IMessageCategory, IMessage> Post(IMessageCategory category, long lPosition, Severity severity, Guid guidObject)
		{
			// The position is the element Id combined with offset 0, and the text names it, for
			// example "message 987654".
			IMessage message = new SimpleMessage(_nHandle, guidObject, PositionHelper.CombinePosition(lPosition, 0), severity, "message " + lPosition);
			CM.Singleton.GetSharedInstance<IMessageStorage2>(null).AddMessage(category, message);
			return new KeyValuePair<IMessageCategory, IMessage>(category, message);
		}

		[Fact]
		public void PrintPreviewShowsTheChartWithTheMacroOnAPageOfItsOwn()
		{
			// The condition TR_Go is not a variable.
			Open("TR_Go");
			// The condition names a transition object of the POU.
			_host.ObjectManager.AddObject(_nHandle, _guidPou, Guid.Empty, new DefaultTransitionObject(new STImplementationObject() { Text = "bStart" }), "TR_Go", -1);
			// Kept to check that printing builds its own cells and leaves the screen control's
			// cells as they were.
			int nScreenCells = _editor.GfxEdControl.Cells.Count;
			IPrintableEditor printable = _editor;
			IPrintPainterEx painter = printable.CreatePrintPainter();
			// Each printed page comes back as a bitmap, and the finally block disposes them all.
			List<Bitmap> pages = BitmapPrintContext.PrintPages(painter);
			try
			{
				// It is printed as an object transition.
				SFCGfxAdapter printAdapter = (SFCGfxAdapter)typeof(SFCPrintPainter).GetField("_adapter", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(painter);
				Assert.True(((SFCTransitionCell)printAdapter.GetCell(_t2.Id, 0)).Object);
				// Two pages: the main chart and the body of macro M1.
				Assert.Equal(2, pages.Count);
				Assert.All(pages, page => Assert.True(DarkPixels(page) > 100));
				// The body of the macro (one step) is smaller than the chart.
				Assert.True(DarkPixels(pages[1]) < DarkPixels(pages[0]));
				Assert.Equal(nScreenCells, _editor.GfxEdControl.Cells.Count);
			}
			finally
			{
				pages.ForEach(p => p.Dispose());
			}
		}

		/// <summary>
		/// Samples every second pixel in both directions, a quarter of the page. For example, an
		/// 800x600 page gives 120000 samples, and each one darker than brightness 0.5 counts; the
		/// result is only compared with others or with a small threshold.
		/// </summary>
		private static int DarkPixels(Bitmap page)
		{
			int nDark = 0;
			for (int y = 0; y < page.Height; y += 2)
			{
				for (int x = 0; x < page.Width; x += 2)
				{
					if (page.GetPixel(x, y).GetBrightness() < 0.5f)
					{
						nDark++;
					}
				}
			}
			return nDark;
		}
	}
}
