/*
 * Tests the frame's Properties pane and the input assistant on the chart of the sample project's
 * SFC_PRG, opened by Open. Select makes the first cell of a type both selected and focused, and
 * the pane then shows that element's properties. Row finds a row by name under the category rows,
 * and Enter types a value through the value column's editor and hands it to the row, as the pane
 * does. Description gives fixed bounds, font and colours so a property editor can be started
 * without the pane.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Frame;
using PELTELOR.ElreVia.IECTextEditor;
using PELTELOR.ElreVia.PropertyView;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.TransitionObject;
using Xunit;

namespace PELTELOR.ElreVia.SFCEditor.Tests
{
	/// <summary>
	/// Properties and the input assistant of text editing: the frame's Properties pane on the sample POU's chart,
	/// and the rules of the property editor.
	/// </summary>
	public class PropertiesTests
	{
		/// <summary>
		/// Only Value changes; the fixed 200x20 bounds, default font and black on white are enough
		/// for BeginEdit.
		/// </summary>
		private class Description : IPropertyViewNodeDescription
		{
			public object Value { get; set; }
			public Rectangle Bounds { get { return new Rectangle(0, 0, 200, 20); } }
			public Font Font { get { return SystemFonts.DefaultFont; } }
			public Color BackColor { get { return Color.White; } }
			public Color ForeColor { get { return Color.Black; } }
		}

		/// <summary>
		/// The frame with a new sample project and its POU opened, as a double click opens it.
		/// </summary>
		private static MainForm Open(out SFCEditor editor)
		{
			FrameHost host = TestEnvironment.Start();
			MainForm form = new MainForm(host, null);
			form.Show();
			IObjectManager om = host.ObjectManager;
			int nHandle = form.Projects.PrimaryProject.Handle;
			// Single fails unless exactly one root object is named SFC_PRG.
			Guid guidPou = om.GetRootObjectGuids(nHandle).Single(g => om.GetMetaObjectStub(nHandle, g).Name == "SFC_PRG");
			editor = TestEnvironment.FindEditor(form.Editors.Open(nHandle, guidPou).Control);
			Application.DoEvents();
			return form;
		}

		private static T Select<T>(SFCEditor editor) where T : GfxCell
		{
			// The first cell of that type in the control's cell order.
			T cell = editor.GfxEdControl.Cells.OfType<T>().First();
			editor.GfxEdControl.DeselectAll();
			cell.Selected = true;
			editor.GfxEdControl.FocusedCell = cell;
			return cell;
		}

		private static TreeTableViewNode Row(MainForm form, string stName)
		{
			// Searches only the children of the top-level category rows, and exactly one row of
			// that name must exist.
			return form.PropertyView.TreeTableView.Nodes.SelectMany(c => c.Nodes).Single(r => (string)r.CellValues[0] == stName);
		}

		/// <summary>
		/// Enters a value as the pane does: its value column's editor, then the row takes the result.
		/// </summary>
		private static void Enter(TreeTableViewNode row, Action<Control> type)
		{
			ITreeTableViewEditor valueEditor = row.View.Columns[PropertyViewControl.COLIDX_VALUE].Editor;
			bool bComplete = false;
			// For text rows the created control's Tag holds the IEC text editor, and for choice
			// rows the control is a ComboBox.
			Control control = valueEditor.BeginEdit(row, PropertyViewControl.COLIDX_VALUE, '\0', ref bComplete);
			type(control);
			object value = valueEditor.AcceptEdit(row, control);
			// The value is taken first, then the edit control is disposed, because the row keeps
			// only the value.
			control.Dispose();
			row.View.GetModelNode(row).SetValue(PropertyViewControl.COLIDX_VALUE, value);
		}

		[Fact]
		public void StepAttributesAreListedChangedAndUndone()
		{
			SFCEditor editor;
			using (MainForm form = Open(out editor))
			{
				// A cell's Tag is the element's Id.
				ISFCStep step = (ISFCStep)editor.GetImplementationObject(false).GetElement((long)Select<SFCStepCell>(editor).Tag);
				Assert.Same(editor, form.PropertyView.Content);
				// The categories in the order the pane lists them for a step.
				Assert.Equal(new[] { "General", "Step", "Step actions", "Build" }, form.PropertyView.TreeTableView.Nodes.Select(n => (string)n.CellValues[0]));
				Assert.Equal("Init", Row(form, "Name").CellValues[1]);

				Enter(Row(form, "Name"), c => ((ISingleLineIECTextEditor)c.Tag).Text = "Start");
				Enter(Row(form, "Minimal time"), c => ((ISingleLineIECTextEditor)c.Tag).Text = "T#2s");
				Enter(Row(form, "Initial step"), c => ((ComboBox)c).SelectedItem = "FALSE");
				// The element is fetched again by Id after the edits.
				step = (ISFCStep)editor.GetImplementationObject(false).GetElement(step.Id);
				Assert.Equal("Start", step.Name.Value.Value);
				Assert.Equal("T#2s", step.GetAttribute(Common.GUID_ATTRIBUTE_MINTIME).Value.Value);
				Assert.False(step.InitStep);
				Assert.Equal("Start", editor.GfxEdControl.GetCellByTag(step.Name.Id, 0).Text);
				Assert.Equal("T#2s", Row(form, "Minimal time").CellValues[1]);

				// Three edits were made, and three Undo calls bring back the name, the initial
				// flag and a minimal time of T#0s.
				for (int i = 0; i < 3; i++)
				{
					editor.ExecuteEditCommand(EditCommand.Undo);
				}
				step = (ISFCStep)editor.GetImplementationObject(false).GetElement(step.Id);
				Assert.Equal("Init", step.Name.Value.Value);
				Assert.True(step.InitStep);
				Assert.Equal("T#0s", Row(form, "Minimal time").CellValues[1]);
				Assert.Equal("Init", editor.GfxEdControl.GetCellByTag(step.Name.Id, 0).Text);

				// TRUE for Initial step on another step leaves that one the only initial step, in one undo step.
				TestEnvironment.Drop(editor.GfxEdControl, editor.ToolBoxItems.Single(i => i.Name == "Step"), Select<SFCTransitionCell>(editor), Pos.BeforeElement);
				SFCStepCell other = editor.GfxEdControl.Cells.OfType<SFCStepCell>().Single(c => (long)c.Tag != step.Id);
				editor.GfxEdControl.DeselectAll();
				other.Selected = true;
				Enter(Row(form, "Initial step"), c => ((ComboBox)c).SelectedItem = "TRUE");
				ISFCImplementationObject chart = editor.GetImplementationObject(false);
				Assert.True(((ISFCStep)chart.GetElement((long)other.Tag)).InitStep);
				Assert.False(((ISFCStep)chart.GetElement(step.Id)).InitStep);
				// Both initial flags change with one Undo.
				editor.ExecuteEditCommand(EditCommand.Undo);
				chart = editor.GetImplementationObject(false);
				Assert.False(((ISFCStep)chart.GetElement((long)other.Tag)).InitStep);
				Assert.True(((ISFCStep)chart.GetElement(step.Id)).InitStep);
			}
		}

		[Fact]
		public void TransitionConditionTakesTheInputAssistantsChoice()
		{
			SFCEditor editor;
			using (MainForm form = Open(out editor))
			{
				Select<SFCTransitionCell>(editor);
				// The categories for a transition condition, in this order.
				Assert.Equal(new[] { "Variables", "Transitions", "Steps" }, editor.GetInputAssistantCategories().Select(c => c.Name));
				// An empty filter lists all variables, including bStart.
				Assert.Contains("bStart", editor.GetInputAssistantCategories()[0].GetItems("", editor.ProjectHandle, editor.ObjectGuid).Select(i => i.Name));
				Assert.True(editor.IsEnabled);

				// In the pane: the condition's editor shows the input assistant button.
				Enter(Row(form, "Name"), c =>
				{
					// While the condition is edited in the pane, its input-assistant button is
					// shown.
					Assert.True(c.Controls.OfType<Button>().Single().Visible);
					((ISingleLineIECTextEditor)c.Tag).Text = "bDone";
				});
				Assert.Equal("bDone", Row(form, "Name").CellValues[1]);

				// The host's input assistant command writes into the focused transition's condition.
				editor.InputAssistantCompleted("bStart");
				ISFCTransition transition = (ISFCTransition)editor.GetImplementationObject(false).GetElement((long)editor.GfxEdControl.FocusedCell.Tag);
				Assert.Equal("bStart", transition.Name.Value.Value);
				Assert.Equal("bStart", Row(form, "Name").CellValues[1]);
			}
		}

		[Fact]
		public void ConditionNamingAnEmbeddedTransitionIsGreyAndReadOnly()
		{
			SFCEditor editor;
			using (MainForm form = Open(out editor))
			{
				// Start returns the already running host, so this object manager is the one the
				// frame uses.
				IObjectManager om = TestEnvironment.Start().ObjectManager;
				IMetaObjectStub pou = om.GetMetaObjectStub(editor.ProjectHandle, editor.ObjectGuid);
				Guid guidTransition = pou.SubObjectGuids.Single(g => om.GetMetaObjectStub(editor.ProjectHandle, g).Name == "TRANS_Done");
				IMetaObject meta = om.GetObjectToModify(editor.ProjectHandle, guidTransition);
				// The deep duplication mode makes TRANS_Done an embedded transition of the POU.
				meta.AddProperty(new TransitionObjectDuplicationModeProperty { Deep = true });
				om.SetObject(meta, true, null);
				Select<SFCTransitionCell>(editor);
				Enter(Row(form, "Name"), c => ((ISingleLineIECTextEditor)c.Tag).Text = "TRANS_Done");

				// The condition's Name node, taken from the first property category.
				IPropertyViewNodeItem item = editor.GetPropertyNodes()[0].Children.Single(n => n.Name == "Name");
				Assert.IsType<EmbeddedObjectPropertyViewRenderer>(item.RendererFactory.CreatePropertyViewRenderer(item.Id));
				bool bComplete = false;
				// Starts the editor directly with Description, outside the pane, to check its
				// state.
				Control control = ((IPropertyViewEditor2)item.EditorFactory.CreatePropertyViewEditor(item.Id)).BeginEdit(new Description { Value = item.Value }, 0, '\0', ref bComplete);
				Assert.True(((TextBox)((ISingleLineIECTextEditor)control.Tag).Control).ReadOnly);
				// Both the text box and the input assistant are closed for a condition that names
				// an embedded transition.
				Assert.False(control.Controls.OfType<Button>().Single().Visible);
			}
		}
	}
}
