using System;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.ActionObject;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Frame;
using Xunit;

namespace PELTELOR.ElreVia.SFCEditor.Tests
{
	/// <summary>
	/// J11 and the project tree of the frame.
	/// </summary>
	public class ProjectTreeTests
	{
		private static TreeNode Find(TreeNodeCollection nodes, string stName)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.Text == stName)
					return node;
				TreeNode found = Find(node.Nodes, stName);
				if (found != null)
					return found;
			}
			return null;
		}

		[Fact]
		public void DeepActionsLeaveAndReturnToTheTree()
		{
			FrameHost host = TestEnvironment.Start();
			using (MainForm frame = new MainForm(host, null))
			{
				frame.Show();
				TreeView tree = frame.Navigator.Tree;
				int nHandle = frame.Projects.PrimaryProject.Handle;
				TreeNode action = Find(tree.Nodes, "ACT_Count");
				IMetaObject meta = host.ObjectManager.GetObjectToModify(nHandle, (Guid)action.Tag);
				IActionObjectDuplicationModeProperty deep = APEnvironment.CreateEmbeddedActionProperty();
				deep.Deep = true;
				meta.AddProperty(deep);
				host.ObjectManager.SetObject(meta, true, null);

				tree.SelectedNode = Find(tree.Nodes, "SFC_PRG");
				ICommand toggle = host.Commands.Single(c => c is ToggleShowEmbeddedObject);
				Assert.True(toggle.IsVisible(true));
				bool bShown = OptionsHelper.ShowEmbeddedObjects;
				MainForm.RunCommand(toggle);
				Assert.Equal(!bShown, Find(tree.Nodes, "ACT_Count") != null);
				Assert.NotNull(Find(tree.Nodes, "TRANS_Done"));
				MainForm.RunCommand(toggle);
				Assert.Equal(bShown, Find(tree.Nodes, "ACT_Count") != null);

				tree.SelectedNode = Find(tree.Nodes, "TRANS_Done");
				Assert.False(toggle.IsVisible(true));
			}
		}
	}
}
