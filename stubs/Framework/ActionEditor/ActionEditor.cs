// Stand-in for the absent host framework: the action editor contracts.
using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.EditorControl;

namespace PELTELOR.ElreVia.ActionEditor
{
	/// <summary>
	/// The host's editor of an action: the implementation's editor control.
	/// </summary>
	public interface IActionEditor : IEditorView, IEditorControlHost
	{
		/// <summary>
		/// Takes the editor control of the action's implementation.
		/// </summary>
		void Initialize(IEditorControl editorControl);
	}

	/// <summary>
	/// The action editor shell: the implementation's editor control filling the view.
	/// </summary>
	[TypeGuid("{B7D3E9A2-6C14-4E8F-A05B-93F1C6D2E7A8}")]
	public class ActionEditorShell : EditorShell, IActionEditor
	{
		/// <summary>
		/// Shows the editor control.
		/// </summary>
		public void Initialize(IEditorControl editorControl)
		{
			SetEditorControl(editorControl);
			editorControl.Control.Dock = DockStyle.Fill;
			Controls.Add(editorControl.Control);
		}
	}
}
