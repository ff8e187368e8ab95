// Stand-in for the absent host framework: helpers for the user interface.
using System.Linq;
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
			// Without a window manager (as under Xvfb) no form is active; the form holding the focus stands in.
			Control control = Form.ActiveForm ?? Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.ContainsFocus);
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
