// Stand-in for the absent host program: the Properties pane and the input assistant command of the main window.
using System;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.InputAssistant;
using PELTELOR.ElreVia.PropertyView;
using CM = PELTELOR.ElreVia.Core.ComponentModel.ComponentModel;

namespace PELTELOR.ElreVia.Frame
{
	public partial class MainForm
	{
		private PropertyViewControl _propertyView;

		/// <summary>
		/// The property view of the Properties pane.
		/// </summary>
		public PropertyViewControl PropertyView
		{
			get { return _propertyView; }
		}

		/// <summary>
		/// Makes the Properties pane: a caption above the property view, which shows the content of
		/// the editor in front (the editor view itself or the first control in it that offers one).
		/// </summary>
		private Control CreatePropertiesPane()
		{
			_propertyView = new PropertyViewControl();
			_editorTabs.SelectedIndexChanged += delegate { FollowEditorInFront(); };
			_editorTabs.ControlAdded += delegate { FollowEditorInFront(); };
			_editorTabs.ControlRemoved += delegate { FollowEditorInFront(); };
			FormClosed += delegate { _propertyView.Content = null; };
			return CreatePane("Properties", _propertyView);
		}

		/// <summary>
		/// Shows the property content of the editor in front, where it changed.
		/// </summary>
		private void FollowEditorInFront()
		{
			IPropertyViewContent content = FindInEditorInFront<IPropertyViewContent>();
			if (content != _propertyView.Content)
				_propertyView.Content = content;
		}

		/// <summary>
		/// Adds "Input Assistant..." at the end of the Edit menu, enabled where the editor in front
		/// offers categories for its focused element.
		/// </summary>
		private void AddInputAssistantMenuItem()
		{
			ToolStripMenuItem edit = _menu.Items.OfType<ToolStripMenuItem>().First(m => m.Text == "&Edit");
			ToolStripMenuItem item = new ToolStripMenuItem("&Input Assistant...", null, delegate { ShowInputAssistant(); });
			edit.DropDownItems.Add(new ToolStripSeparator());
			edit.DropDownItems.Add(item);
			edit.DropDownOpening += delegate { item.Enabled = GetInputAssistantCategories() != null; };
		}

		/// <summary>
		/// The input assistant categories of the focused element of the editor in front, or null
		/// where it offers none.
		/// </summary>
		private IInputAssistantCategory[] GetInputAssistantCategories()
		{
			IInputAssistantTarget target = FindInEditorInFront<IInputAssistantTarget>();
			IInputAssistantCategory[] categories = target != null && target.IsEnabled ? target.GetInputAssistantCategories() : null;
			return categories != null && categories.Length > 0 ? categories : null;
		}

		/// <summary>
		/// Opens the input assistant with the categories of the focused element of the editor in
		/// front and hands it the name chosen; nothing where the editor offers none.
		/// </summary>
		public void ShowInputAssistant()
		{
			IEditorView view = EditorViewInFront;
			IInputAssistantTarget target = FindInEditorInFront<IInputAssistantTarget>();
			IInputAssistantCategory[] categories = GetInputAssistantCategories();
			if (categories == null)
				return;
			IInputAssistantService service = CM.Singleton.CreateInstance<IInputAssistantService>(null);
			string stText = service.Invoke(categories, target.FunctionBlockArgumentsFormatter, target.FunctionArgumentsFormatter, target.ActionArgumentsFormatter,
				target.ProgramArgumentsFormatter, target.MethodArgumentsFormatter, view.Editor.ProjectHandle, view.Editor.ObjectGuid, this);
			if (stText != null)
				target.InputAssistantCompleted(stText);
		}

		/// <summary>
		/// The editor view in front where it is a T, else the first control in it that is one; null
		/// where there is none.
		/// </summary>
		private T FindInEditorInFront<T>() where T : class
		{
			IEditorView view = EditorViewInFront;
			if (view == null)
				return null;
			return view as T ?? Find<T>(view.Control);
		}

		/// <summary>
		/// The control where it is a T, else the first control in it that is one; null where there
		/// is none.
		/// </summary>
		internal static T Find<T>(Control control) where T : class
		{
			if (control == null)
				return null;
			if (control is T)
				return control as T;
			foreach (Control child in control.Controls)
			{
				T found = Find<T>(child);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
