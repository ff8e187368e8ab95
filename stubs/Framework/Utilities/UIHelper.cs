// Stand-in for the absent host framework: helpers for the user interface.
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Utilities
{
	/// <summary>
	/// Finds user-interface elements.
	/// </summary>
	public static class UIHelper
	{
		/// <summary>
		/// The innermost control of type T that holds the input focus (the focused control or one of
		/// its parents) in the active window, or null.
		/// </summary>
		public static T GetFirstFocusedUiElement<T>() where T : class
		{
			Control control = Form.ActiveForm;
			ContainerControl container = control as ContainerControl;
			while (container != null && container.ActiveControl != null)
			{
				control = container.ActiveControl;
				container = control as ContainerControl;
			}
			for (; control != null; control = control.Parent)
			{
				if (control is T)
					return control as T;
			}
			return null;
		}
	}
}
