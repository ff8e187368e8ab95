/*
 * Checks two model rules on charts built directly with the factories, without a frame or editor:
 * how default step names are numbered, and how the cleaner treats a branch with one arm.
 */
using System.Linq;
using PELTELOR.ElreVia.SFCObject;
using Xunit;

namespace PELTELOR.ElreVia.SFCEditor.Tests
{
	/// <summary>
	/// The model rules the plug-in's visitors rest on.
	/// </summary>
	public class ModelTests
	{
		[Fact]
		public void DefaultNamesCountPastTheNumberedNamesOfTheChart()
		{
			TestEnvironment.Start();
			ISFCImplementationObject chart = (ISFCImplementationObject)new SFCImplementationObjectFactory().Create();
			SFCElementFactory factory = new SFCElementFactory();
			chart.Root.AppendElement(factory.CreateTransition("TRUE"));
			chart.Root.AppendElement(factory.CreateStep("step7"));
			chart.Root.AppendElement(factory.CreateTransition("TRUE"));
			chart.Root.AppendElement(factory.CreateStep("Step2x"));
			chart.Root.AppendElement(factory.CreateTransition("TRUE"));
			chart.Root.AppendElement(factory.CreateStep("Step99999999999"));
			SFCDefaultIdentifierCreator creator = new SFCDefaultIdentifierCreator(DefaultIdentifierType.Step);
			chart.Root.Accept(creator);
			// Step8 can only come from step7, so the lower-case name counts, while Step2x and
			// Step99999999999 do not.
			Assert.Equal("Step8", creator.DefaultIdentifier);
		}

		[Fact]
		public void CleaningWithoutAnEditorDissolvesAOneArmedBranch()
		{
			TestEnvironment.Start();
			ISFCImplementationObject chart = (ISFCImplementationObject)new SFCImplementationObjectFactory().Create();
			SFCElementFactory factory = new SFCElementFactory();
			ISFCBranch branch = factory.CreateBranch(false);
			ISFCSegment arm = factory.CreateSegment();
			arm.AppendElement(factory.CreateTransition("bStart"));
			arm.AppendElement(factory.CreateStep("S1"));
			branch.AppendSegment(arm);
			chart.Root.InsertElement(1, branch);
			// The cleaner runs with a null editor. The branch is removed, and its arm's step S1
			// stays in the root.
			new SFCCleaner(null).VisitSegment(chart.Root);
			Assert.DoesNotContain(Enumerable.Range(0, chart.Root.ElementCount).Select(i => chart.Root.GetElement(i)), e => e is ISFCBranch);
			Assert.Contains(Enumerable.Range(0, chart.Root.ElementCount).Select(i => chart.Root.GetElement(i)), e => e.Name != null && e.Name.Value.Value == "S1");
		}
	}
}
