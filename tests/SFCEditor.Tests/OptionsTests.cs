/*
 * Tests the options page of the chart editor inside an OptionsDialog built from the host's option
 * editors. Values are set on the page's named controls and in its show-properties tree, Accept
 * commits them, and the result is read back three ways: through OptionsHelper, through a second
 * dialog, and through a new OptionStorage that reads the option file. FindRow and Toggle drive the
 * tree the way its view does. Both tests use the shared host and the option file that
 * TestEnvironment sets up for the process.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Frame;
using Xunit;

namespace PELTELOR.ElreVia.SFCEditor.Tests
{
	/// <summary>
	/// The options page, reached as the frame's Tools > Options dialog reaches it.
	/// </summary>
	public class OptionsTests
	{
		/// <summary>
		/// Reads the same sub key that OptionsHelper uses under the engine root.
		/// </summary>
		private static IOptionKey StoredKey()
		{
			// A new storage reads the option file, as the frame does after a restart.
			return new OptionStorage.OptionStorage().GetRootKey(OptionRoot.Engine).CreateSubKey(OptionsHelper.SUB_KEY);
		}

		private static OptionControl Page(OptionsDialog dialog)
		{
			// Single fails when the dialog has no OptionControl page or more than one.
			return (OptionControl)dialog.PageControls.Single(c => c is OptionControl);
		}

		private static TreeTableViewNode FindRow(TreeTableViewNode[] rows, Func<AbstractShowPropertyNode, bool> match, TreeTableView view)
		{
			// Depth-first, each row before its children; the first match wins and null means no
			// row matched. Every model node is cast to AbstractShowPropertyNode.
			foreach (TreeTableViewNode row in rows)
			{
				if (match((AbstractShowPropertyNode)view.GetModelNode(row)))
					return row;
				TreeTableViewNode found = FindRow(row.Nodes.ToArray(), match, view);
				if (found != null)
					return found;
			}
			return null;
		}

		private static void Toggle(TreeTableViewNode row, int nColumn)
		{
			// As the view does on a click: the column's editor makes the new value, the node takes it.
			bool bComplete = false;
			// BeginEdit returns null for a cell that cannot be edited now, as the second test
			// shows for the name column.
			Control editControl = MyCheckBoxTreeTableViewEditor.CheckBox.BeginEdit(row, nColumn, '\0', ref bComplete);
			// The value goes to the tree's model node, not to the option; the option changes only
			// when the dialog is accepted.
			row.View.GetModelNode(row).SetValue(nColumn, MyCheckBoxTreeTableViewEditor.CheckBox.AcceptEdit(row, editControl));
		}

		[Fact]
		public void SavedValuesAreShownAgainAndKeptAcrossARestart()
		{
			FrameHost host = TestEnvironment.Start();
			Guid guidStepComment = Common.GUID_ATTRIBUTE_COMMENT;
			using (OptionsDialog dialog = new OptionsDialog(host.CreateOptionEditors()))
			{
				OptionControl page = Page(dialog);
				TestEnvironment.Find<NumericUpDown>(page, "_stepWidthNumeric").Value = 9;
				TestEnvironment.Find<NumericUpDown>(page, "_stepHeightNumeric").Value = 3;
				TestEnvironment.Find<NumericUpDown>(page, "_qualifierWidthNumeric").Value = 4;
				TestEnvironment.Find<CheckBox>(page, "_stepTimeCheckBox").Checked = false;
				TestEnvironment.Find<ComboBox>(page, "_comboBoxDefaultInsertionMethod").SelectedIndex = 1;
				TreeTableView view = TestEnvironment.Find<TreeTableView>(page, "_showPropertiesTreeTableView");
				// The comment attribute's row is found by its class and its shown label.
				TreeTableViewNode stepComment = FindRow(view.Nodes.ToArray(), n => n is AttributeNode && n.Class == "Step" && (string)((MyIconLabelTreeTableViewCellData)n.GetValue(0)).Label == "Comment", view);
				// The value column is toggled before the name column, because the name can only be
				// edited once the value is shown.
				Toggle(stepComment, ShowPropertiesTreeModel.COLIDX_SHOWVALUE);
				Toggle(stepComment, ShowPropertiesTreeModel.COLIDX_SHOWNAME);
				// Accept must succeed; it commits all page changes together.
				Assert.True(dialog.Accept());
			}
			// The font is set directly, not through the dialog, and is still expected in the file.
			TextOptionsHelper.Font = "Courier New";
			TextOptionsHelper.FontSize = 11.5f;

			Assert.Equal(9, OptionsHelper.StepWidth);
			Assert.Equal(3, OptionsHelper.StepHeight);
			Assert.Equal(4, OptionsHelper.QualifierWidth);
			Assert.False(OptionsHelper.ShowOnlineStepTime);
			Assert.Equal(1, OptionsHelper.StepActionsDefaultInsertionMethod);
			Assert.True(OptionsHelper.GetShowPropertyValue("Step", guidStepComment));
			Assert.True(OptionsHelper.GetShowPropertyName("Step", guidStepComment));

			// A second dialog has to show the values that were saved, not the defaults.
			using (OptionsDialog dialog = new OptionsDialog(host.CreateOptionEditors()))
			{
				OptionControl page = Page(dialog);
				Assert.Equal(9, TestEnvironment.Find<NumericUpDown>(page, "_stepWidthNumeric").Value);
				Assert.Equal(1, TestEnvironment.Find<ComboBox>(page, "_comboBoxDefaultInsertionMethod").SelectedIndex);
				Assert.False(TestEnvironment.Find<CheckBox>(page, "_stepTimeCheckBox").Checked);
			}

			// Reading the file again, as after a restart, has to find the same values under the
			// keys listed here.
			IOptionKey stored = StoredKey();
			Assert.Equal(9, stored["StepWidth"]);
			Assert.Equal(false, stored["Show.Online.StepTime"]);
			Assert.Equal("Courier New", stored["Font"]);
			Assert.Equal(11.5f, stored["FontSize"]);
		}

		[Fact]
		public void TreeChangesWaitForOkAndNameNeedsValue()
		{
			FrameHost host = TestEnvironment.Start();
			Guid guidMinTime = Common.GUID_ATTRIBUTE_MINTIME;
			using (OptionsDialog dialog = new OptionsDialog(host.CreateOptionEditors()))
			{
				TreeTableView view = TestEnvironment.Find<TreeTableView>(Page(dialog), "_showPropertiesTreeTableView");
				TreeTableViewNode minTime = FindRow(view.Nodes.ToArray(), n => n is AttributeNode && n.Class == "Step" && (string)((MyIconLabelTreeTableViewCellData)n.GetValue(0)).Label == "Minimal time", view);
				bool bComplete = false;
				// While Minimal time's value is hidden, the name column offers no editor.
				Assert.Null(MyCheckBoxTreeTableViewEditor.CheckBox.BeginEdit(minTime, ShowPropertiesTreeModel.COLIDX_SHOWNAME, '\0', ref bComplete));
				Toggle(minTime, ShowPropertiesTreeModel.COLIDX_SHOWVALUE);
				// Toggling changes only the tree, and the option stays the same while the dialog
				// is open.
				Assert.False(OptionsHelper.GetShowPropertyValue("Step", guidMinTime));
			}
			// The dialog is disposed without Accept, so the change is dropped.
			Assert.False(OptionsHelper.GetShowPropertyValue("Step", guidMinTime));
		}
	}
}
