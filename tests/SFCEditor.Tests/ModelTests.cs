using System;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Frame;
using PELTELOR.ElreVia.POUObject;
using PELTELOR.ElreVia.SFCObject;
using Xunit;

namespace PELTELOR.ElreVia.SFCEditor.Tests
{
	/// <summary>
	/// The project the frame starts with, File > Save and Open, and the model rules the plug-in's
	/// visitors rest on.
	/// </summary>
	public class ModelTests
	{
		private static string Describe(ISFCImplementationObject chart)
		{
			SFCIdCollector ids = new SFCIdCollector(false, true);
			chart.Root.Accept(ids);
			return string.Join(";", ids.Ids.Select(id =>
			{
				ISFCItem item = chart.FindItem(id);
				ISFCAttribute attribute = item as ISFCAttribute;
				return item.GetType().Name + id + "<" + item.IdParent + (attribute != null ? "=" + attribute.Value.Value : string.Empty);
			}));
		}

		[Fact]
		public void SaveAndOpenBringTheChartAndDeclarationBackUnchanged()
		{
			FrameHost host = TestEnvironment.Start();
			string stPath = Path.Combine(Path.GetTempPath(), "sfceditor-roundtrip-" + Guid.NewGuid() + ".sfcproj");
			try
			{
				using (MainForm frame = new MainForm(host, null))
				{
					FrameProject project = (FrameProject)frame.Projects.PrimaryProject;
					Guid guidPou = host.ObjectManager.GetRootObjectGuids(project.Handle)[0];
					IPOUObject pou = (IPOUObject)host.ObjectManager.GetObjectToRead(project.Handle, guidPou).Object;
					string stChart = Describe((ISFCImplementationObject)pou.Implementation);
					Assert.Contains("=Init", stChart);
					project.FilePath = stPath;
					frame.SaveProject(false);

					frame.OpenProject(stPath);
					int nHandle = frame.Projects.PrimaryProject.Handle;
					Assert.NotEqual(project.Handle, nHandle);
					IMetaObjectStub stub = host.ObjectManager.GetMetaObjectStub(nHandle, guidPou);
					Assert.Equal(new[] { "ACT_Count", "TRANS_Done" }, stub.SubObjectGuids.Select(g => host.ObjectManager.GetMetaObjectStub(nHandle, g).Name));
					IPOUObject loaded = (IPOUObject)host.ObjectManager.GetObjectToRead(nHandle, guidPou).Object;
					Assert.Equal(pou.Declaration.Text, loaded.Declaration.Text);
					Assert.Equal(stChart, Describe((ISFCImplementationObject)loaded.Implementation));
				}
			}
			finally
			{
				File.Delete(stPath);
			}
		}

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
			SFCDefaultIdentifierCreator creator = new SFCDefaultIdentifierCreator(DefaultIdentifierType.Step);
			chart.Root.Accept(creator);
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
			new SFCCleaner(null).VisitSegment(chart.Root);
			Assert.DoesNotContain(Enumerable.Range(0, chart.Root.ElementCount).Select(i => chart.Root.GetElement(i)), e => e is ISFCBranch);
			Assert.Contains(Enumerable.Range(0, chart.Root.ElementCount).Select(i => chart.Root.GetElement(i)), e => e.Name != null && e.Name.Value.Value == "S1");
		}
	}
}
