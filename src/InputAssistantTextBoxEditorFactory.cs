#region namespaces

using System;
using System.Windows;
using PELTELOR.ElreVia.PropertyView;
using PELTELOR.ElreVia.InputAssistant;

#endregion

namespace PELTELOR.ElreVia.SFCEditor
{
	#region InputAssistantTextBoxEditorFactory
	
	/// <summary>
	/// Class implements the IPropertyEditorFactory interface.
	/// </summary>
	public class InputAssistantTextBoxEditorFactory : PELTELOR.ElreVia.PropertyView.IPropertyViewEditorFactory
	{
		#region InputAssistantTextBoxEditorFactory implementation

		/// <summary>
		/// Initializes a new instance of the InputAssistantTextBoxEditorFactory class.
		/// </summary>
		public InputAssistantTextBoxEditorFactory(IInputAssistantCategory[] categories, bool bReadOnly, int nProjectHandle, System.Guid owningObjectGuid)
		{
			// One editor instance is built here and reused for every request.
			_editor = new InputAssistantTextBoxTreeTableViewEditor(categories, bReadOnly, nProjectHandle, owningObjectGuid);
		}

		#endregion

		#region IPropertyEditorFactory implementation

		/// <summary>
		/// Returns the input assistant text box editor, regardless of the provided GUID.
		/// </summary>
		public IPropertyViewEditor CreatePropertyViewEditor(Guid guid)
		{
			// The GUID is ignored, so every property this factory serves shares the same
			// categories, read-only flag and context.
			return _editor;
		}


		#endregion

		InputAssistantTextBoxTreeTableViewEditor _editor = null;
	}

	#endregion
}
