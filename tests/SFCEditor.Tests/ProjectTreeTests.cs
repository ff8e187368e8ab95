/*
 * Tests the command that shows and hides embedded objects in the frame's navigator tree. The
 * action ACT_Count is marked as a deep embedded object by giving it a duplication-mode property,
 * and the command is then run twice on SFC_PRG. After each run the test checks whether the action
 * is in the tree, and checks that the command is not offered on a transition node.
 */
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
	/// Showing and hiding embedded objects, and the project tree of the frame.
	/// </summary>
	public class ProjectTreeTests
	{
		[Fact]
		public void DeepActionsLeaveAndReturnToTheTree()
		{
			FrameHost host = TestEnvironment.Start();
			using (MainForm frame = new MainForm(host, null))
			{
				frame.Show();
				TreeView tree = frame.Navigator.Tree;
				int nHandle = frame.Projects.PrimaryProject.Handle;
				TreeNode action = TestEnvironment.FindNode(tree.Nodes, "ACT_Count");
				IMetaObject meta = host.ObjectManager.GetObjectToModify(nHandle, (Guid)action.Tag);
				IActionObjectDuplicationModeProperty deep = APEnvironment.CreateEmbeddedActionProperty();
				deep.Deep = true;
				// The property is saved through SetObject, and only then does the tree treat the
				// action as embedded.
				meta.AddProperty(deep);
				host.ObjectManager.SetObject(meta, true, null);

				tree.SelectedNode = TestEnvironment.FindNode(tree.Nodes, "SFC_PRG");
				ICommand toggle = host.Commands.Single(c => c is ToggleShowEmbeddedObject);
				Assert.True(toggle.IsVisible(true));
				bool bShown = OptionsHelper.ShowEmbeddedObjects;
				MainForm.RunCommand(toggle);
				// Each run of the command flips the current setting, so the action's presence
				// follows the opposite of the saved option, and a second run restores it.
				Assert.Equal(!bShown, TestEnvironment.FindNode(tree.Nodes, "ACT_Count") != null);
				Assert.NotNull(TestEnvironment.FindNode(tree.Nodes, "TRANS_Done"));
				MainForm.RunCommand(toggle);
				Assert.Equal(bShown, TestEnvironment.FindNode(tree.Nodes, "ACT_Count") != null);

				tree.SelectedNode = TestEnvironment.FindNode(tree.Nodes, "TRANS_Done");
				// The command is not offered when a transition is selected.
				Assert.False(toggle.IsVisible(true));
			}
		}
	}
}
