/*
 * Registers an options page under the engine option root. It supplies its name and description
 * from string resources and its icon from the resource manager. CreateControl makes an
 * OptionControl as the page, and Save hands saving to that same control. The large icon reuses the
 * small icon.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Options;
using System.Windows.Forms;
using System.Drawing;


namespace PELTELOR.ElreVia.SFCEditor
{
	#region OptionEditor
	[TypeGuid("{8343B45C-CACD-41a9-9D83-1BDFCEF602EF}")]
	public class OptionEditor : IOptionEditor
	{
		#region IOptionEditor Members

		public OptionRoot OptionRoot 
		{ 
			get 
			{
				return OptionRoot.Engine;
			} 
		}

		public System.Drawing.Icon LargeIcon 
		{
			// No separate large image; the small icon is returned for both sizes.
			get { return SmallIcon; } 
		}

		public string Description 
		{
			get 
			{
				return Strings.GetString("OptionEditor.Description");
			}  
		}

		public string Name 
		{
			get 
			{
				return Strings.GetString("OptionEditor.Name");
			} 
		}

		public Control CreateControl()
		{
			return new OptionControl();
		}

		public Icon SmallIcon
		{
			get
			{
                return APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "PELTELOR.ElreVia.SFCEditor.Resources.SFCSmall.ico");
			}
		}

		public bool Save(Control control, ref string stMessage,ref Control failedControl)
		{
			// The control must be the OptionControl made by CreateControl, since it is cast
			// directly. The message and failed-control references are passed through.
			return ((OptionControl)control).Save(ref stMessage, ref failedControl);
		}

		#endregion
	}
	#endregion
}
