using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Frame;
using PELTELOR.ElreVia.POUObject;
using PELTELOR.ElreVia.ProjectCompare;
using PELTELOR.ElreVia.SFCObject;
using Xunit;

namespace PELTELOR.ElreVia.SFCEditor.Tests
{
	/// <summary>
	/// Comparing: an SFC POU compared with the one of a saved project, as Project > Compare with project
	/// file... does it; and the rules of the chart diff.
	/// </summary>
	public class CompareTests
	{
		private static readonly SFCElementFactory s_factory = new SFCElementFactory();

		/// <summary>
		/// The chart as text: [..] a segment, B{..|..} a branch, M:name[..] a macro, S:, T:, J: steps,
		/// transitions and jumps by name.
		/// </summary>
		private static string Text(ISFCElement element)
		{
			ISFCSegment segment = element as ISFCSegment;
			if (segment != null)
				return "[" + string.Join(" ", Enumerable.Range(0, segment.ElementCount).Select(i => Text(segment.GetElement(i)))) + "]";
			ISFCBranch branch = element as ISFCBranch;
			if (branch != null)
				return "B{" + string.Join("|", Enumerable.Range(0, branch.SegmentCount).Select(i => Text(branch.GetSegment(i)))) + "}";
			ISFCMacro macro = element as ISFCMacro;
			if (macro != null)
				return "M:" + macro.Name.Value.Value + Text(macro.GetSegment());
			string stKind = element is ISFCStep ? "S:" : element is ISFCTransition ? "T:" : "J:";
			return stKind + element.Name.Value.Value;
		}

		private static ISFCSegment Arm(params ISFCSegmentElement[] elements)
		{
			ISFCSegment segment = s_factory.CreateSegment();
			foreach (ISFCSegmentElement element in elements)
				segment.AppendElement(element);
			return segment;
		}

		/// <summary>
		/// Changes the chart of the POU in the project as an editor does.
		/// </summary>
		private static void ModifyChart(IObjectManager om, int nHandle, Guid guidPou, Action<ISFCSegment> change)
		{
			IMetaObject meta = om.GetObjectToModify(nHandle, guidPou);
			change(((ISFCImplementationObject)((IPOUObject)meta.Object).Implementation).Root);
			om.SetObject(meta, true, null);
		}

		private static string ChartText(IObjectManager om, int nHandle, Guid guidPou)
		{
			return Text(((ISFCImplementationObject)((IPOUObject)om.GetObjectToRead(nHandle, guidPou).Object).Implementation).Root);
		}

		[Fact]
		public void ComparingWithTheSavedProjectShowsTheDifferencesAndFinishWritesTheMerge()
		{
			FrameHost host = TestEnvironment.Start();
			IObjectManager om = host.ObjectManager;
			int nLeft = FrameProject.CreateSample(om);
			Guid guidPou = om.GetRootObjectGuids(nLeft).Single(g => om.GetMetaObjectStub(nLeft, g).Name == "SFC_PRG");
			string stPath = Path.Combine(Path.GetTempPath(), "sfceditor-compare-" + Guid.NewGuid() + ".sfcproj");
			om.SaveProject(nLeft, stPath);
			// Renamed condition, a new step with its transition, a new branch and a new macro.
			ModifyChart(om, nLeft, guidPou, root =>
			{
				root.GetElement(1).Name.Value.Value = "bStart";
				root.InsertElement(2, s_factory.CreateStep("S1"));
				root.InsertElement(3, s_factory.CreateTransition("bDone"));
				ISFCBranch branch = s_factory.CreateBranch(false);
				branch.AppendSegment(Arm(s_factory.CreateTransition("a"), s_factory.CreateStep("Sa")));
				branch.AppendSegment(Arm(s_factory.CreateTransition("b"), s_factory.CreateStep("Sb")));
				root.InsertElement(4, branch);
				ISFCMacro macro = s_factory.CreateMacro("M1");
				macro.GetSegment().AppendElement(s_factory.CreateStep("Sm"));
				macro.GetSegment().AppendElement(s_factory.CreateTransition("m"));
				root.InsertElement(5, macro);
			});
			Assert.Equal("[S:Init T:bStart S:S1 T:bDone B{[T:a S:Sa]|[T:b S:Sb]} M:M1[S:Sm T:m] J:Init]", ChartText(om, nLeft, guidPou));
			int nRight = om.LoadProject(stPath);
			try
			{
				// A pane given no object yet shows nothing.
				using (SFCViewer empty = new SFCViewer())
					empty.UpdateContent(null);
				IEmbeddedDiffViewer viewer = CompareDialog.CreateViewer(om, nLeft, guidPou, nRight, "Project", "File");
				Assert.IsAssignableFrom<PELTELOR.ElreVia.POUEditor.IPOUEmbeddedDiffViewer>(viewer);
				using (CompareDialog dialog = new CompareDialog(viewer, "SFC_PRG"))
				{
					dialog.Show();
					Application.DoEvents();
					// Left only: S1, bDone, the branch's four elements, the macro (counted once) and
					// its two elements; one change: the condition.
					Assert.Equal(9, viewer.AdditionsCount);
					Assert.Equal(0, viewer.DeletionsCount);
					Assert.Equal(1, viewer.ChangesCount);
					Assert.True(viewer.CanNextDiff);
					// Rows: 0 Init, 1 the condition, 2 S1, 3 bDone, 4-13 the branch, 14-17 the macro.
					SFCEmbeddedDiffViewer sfcViewer = viewer.EmbeddedControl.Controls.OfType<SFCEmbeddedDiffViewer>().Single();
					SFCViewer left = (SFCViewer)sfcViewer.Panes[0];
					SFCViewer right = (SFCViewer)sfcViewer.Panes[1];
					// Accepting the new branch and the new macro takes them out, with all they hold.
					foreach (int nRow in new[] { 4, 14 })
					{
						left.SelectedElement = nRow;
						Assert.True(viewer.CanAcceptSingle);
						viewer.AcceptSingle();
					}
					Assert.True(viewer.IsDirty());
					// The next difference lies in the macro: both panes show its body.
					viewer.NextDiff();
					Assert.Equal(15, left.SelectedElement);
					foreach (SFCViewer pane in new[] { left, right })
						Assert.IsAssignableFrom<ISFCMacro>(pane.SFCImplementationObject.GetElement(pane.CurrentSegment.IdParent));
					// Stepping out of it in one pane steps out in both, the macro selected.
					left.ZoomMacro(true);
					Assert.Same(left.RootSegment, left.CurrentSegment);
					Assert.Same(right.RootSegment, right.CurrentSegment);
					Assert.Equal(14, left.SelectedElement);
					dialog.FinishCompare(true);
				}
				Assert.Equal("[S:Init T:bStart S:S1 T:bDone J:Init]", ChartText(om, nLeft, guidPou));
			}
			finally
			{
				om.CloseProject(nRight);
				om.CloseProject(nLeft);
				File.Delete(stPath);
			}
		}

		[Fact]
		public void AcceptingAMacroOnlyTheFileHoldsOrAStepInItMergesTheMacroAtItsPlaceAndTakingItBackLeavesTheChart()
		{
			IObjectManager om = TestEnvironment.Start().ObjectManager;
			int nLeft = FrameProject.CreateSample(om);
			Guid guidPou = om.GetRootObjectGuids(nLeft).Single(g => om.GetMetaObjectStub(nLeft, g).Name == "SFC_PRG");
			ModifyChart(om, nLeft, guidPou, root =>
			{
				ISFCMacro macro = s_factory.CreateMacro("Macro1");
				macro.GetSegment().AppendElement(s_factory.CreateStep("Step5"));
				root.InsertElement(2, macro);
				root.InsertElement(3, s_factory.CreateTransition("Trans4"));
			});
			string stPath = Path.Combine(Path.GetTempPath(), "sfceditor-compare-" + Guid.NewGuid() + ".sfcproj");
			om.SaveProject(nLeft, stPath);
			ModifyChart(om, nLeft, guidPou, root => { root.RemoveElement(2); root.RemoveElement(2); });
			int nRight = om.LoadProject(stPath);
			try
			{
				// Rows: 0 Init, 1 TRUE, 2-4 Macro1 with Step5, 5 Trans4, 6 the jump. Step5 or the
				// macro row itself is accepted; the last run merges.
				foreach (var run in new[] { new { nRow = 3, bTakeBack = true }, new { nRow = 2, bTakeBack = true }, new { nRow = 3, bTakeBack = false } })
				{
					IEmbeddedDiffViewer viewer = CompareDialog.CreateViewer(om, nLeft, guidPou, nRight, "Project", "File");
					using (CompareDialog dialog = new CompareDialog(viewer, "SFC_PRG"))
					{
						dialog.Show();
						Application.DoEvents();
						((SFCViewer)viewer.Panes[0]).SelectedElement = run.nRow;
						viewer.AcceptSingle();
						if (run.bTakeBack)
							viewer.AcceptSingle();
						dialog.FinishCompare(true);
					}
					Assert.Equal(run.bTakeBack ? "[S:Init T:TRUE J:Init]" : "[S:Init T:TRUE M:Macro1[S:Step5] J:Init]", ChartText(om, nLeft, guidPou));
				}
			}
			finally
			{
				om.CloseProject(nRight);
				om.CloseProject(nLeft);
				File.Delete(stPath);
			}
		}

		/// <summary>
		/// Saved: Init, TRUE, S1, bDone, S2, x, jump. Now: S1 renamed, S2 and x deleted, a branch
		/// and a macro added, y in place of x. With an action name, S1 of both names that action.
		/// </summary>
		private static SFCDiff CreateDiff(out ISFCImplementationObject left, string stAction = null)
		{
			TestEnvironment.Start();
			ISFCImplementationObject right = (ISFCImplementationObject)new SFCImplementationObjectFactory().Create();
			right.Root.RemoveElement(2);
			foreach (ISFCSegmentElement element in new ISFCSegmentElement[] { s_factory.CreateStep("S1"), s_factory.CreateTransition("bDone"), s_factory.CreateStep("S2"), s_factory.CreateTransition("x"), s_factory.CreateJump("Init") })
				right.Root.AppendElement(element);
			if (stAction != null)
				((ISFCStep)right.Root.GetElement(2)).AppendActionAssociation(s_factory.CreateActionAssociation("N", stAction));
			left = (ISFCImplementationObject)right.Clone();
			ISFCSegment root = left.Root;
			root.GetElement(2).Name.Value.Value = "S1x";
			root.RemoveElement(4);
			root.RemoveElement(4);
			ISFCBranch branch = s_factory.CreateBranch(false);
			branch.AppendSegment(Arm(s_factory.CreateTransition("a"), s_factory.CreateStep("Sa")));
			branch.AppendSegment(Arm(s_factory.CreateTransition("b")));
			root.InsertElement(4, branch);
			ISFCMacro macro = s_factory.CreateMacro("M1");
			macro.GetSegment().AppendElement(s_factory.CreateStep("Sm"));
			root.InsertElement(5, macro);
			root.InsertElement(6, s_factory.CreateTransition("y"));
			SFCDiff diff = new SFCDiff(left, right, false, false, true);
			diff.Calculate();
			return diff;
		}

		private static string Side(object item)
		{
			SFCTag tag = item as SFCTag;
			if (tag != null)
				return tag.TagType + (tag.Element == null ? "" : "(" + Side(tag.Element) + ")");
			ISFCElement element = item as ISFCElement;
			if (element == null)
				return "-";
			return element is ISFCSegment ? "Seg" : element is ISFCBranch ? "B" : element is ISFCMacro ? "M:" + element.Name.Value.Value : Text(element);
		}

		[Fact]
		public void RowsPairEqualAndChangedElementsAndTagBranchesAndMacrosOfOneSide()
		{
			ISFCImplementationObject left;
			SFCDiff diff = CreateDiff(out left);
			string[] astRows = diff.DiffItems.Select(d => (d.DiffState == DiffState.Unchanged ? "=" : d.DiffState == DiffState.Changed ? "~" : d.DiffState == DiffState.Added ? "+" : d.DiffState == DiffState.Deleted ? "-" : "?")
				+ " " + Side(d.LeftItem) + " " + Side(d.RightItem)).ToArray();
			Assert.Equal(new[]
			{
				"= S:Init S:Init", "= T:TRUE T:TRUE", "~ S:S1x S:S1", "= T:bDone T:bDone",
				"+ BranchStart(B) BranchStart", "+ BranchSegmentStart(Seg) BranchSegmentStart", "+ T:a -", "+ S:Sa -", "+ BranchSegmentEnd(Seg) BranchSegmentEnd",
				"+ BranchSegmentStart(Seg) BranchSegmentStart", "+ T:b -", "+ BranchSegmentEnd(Seg) BranchSegmentEnd", "+ BranchEnd(B) BranchEnd",
				"+ MacroStart(M:M1) MacroStart", "+ S:Sm -", "+ MacroEnd(M:M1) MacroEnd",
				"- - S:S2", "~ T:y T:x", "= J:Init J:Init",
			}, astRows);
			// The macro counts once, tags not at all.
			Assert.Equal(5, diff.AdditionsCount);
			Assert.Equal(1, diff.DeletionsCount);
			Assert.Equal(2, diff.ChangesCount);
			// Both panes hold every row: the other side's element stands in where a side has none.
			Assert.Equal("[S:Init T:TRUE S:S1x T:bDone B{[T:a S:Sa]|[T:b]} M:M1[S:Sm] S:S2 T:y J:Init]", Text(diff.CreateVirtualSFCImplObj(true).Root));
			Assert.Equal("[S:Init T:TRUE S:S1 T:bDone B{[T:a S:Sa]|[T:b]} M:M1[S:Sm] S:S2 T:x J:Init]", Text(diff.CreateVirtualSFCImplObj(false).Root));
		}

		[Fact]
		public void AcceptedRowsTakeTheSavedSideInTheMergedChart()
		{
			ISFCImplementationObject left;
			SFCDiff diff = CreateDiff(out left, "A1");
			// The renamed step (its action row follows it), the deleted step, the macro with its content.
			foreach (int nRow in new[] { 2, 14, 15, 16, 17 })
				diff.SetAcceptState(nRow, AcceptState.Accept);
			ISFCImplementationObject merged = (ISFCImplementationObject)left.Clone();
			diff.ResultingObject(merged);
			Assert.Equal("[S:Init T:TRUE S:S1 T:bDone B{[T:a S:Sa]|[T:b]} S:S2 T:y J:Init]", Text(merged.Root));
			// The merged step holds an action of its own: renaming it leaves the compared chart's.
			((ISFCStep)merged.Root.GetElement(2)).GetActionAssociation(0).Name.Value.Value = "A2";
			Assert.Equal("A1", ((ISFCStep)left.Root.GetElement(2)).GetActionAssociation(0).Name.Value.Value);
		}
	}
}
