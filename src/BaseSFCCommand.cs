using System;
using System.Drawing;

namespace PELTELOR.ElreVia.SFCEditor
{
	/// <summary>
	/// Base of the editor's commands: it files them under <see cref="SFCCommandCategory"/> and gives
	/// the defaults of the members the commands do not all override.
	/// </summary>
	public abstract class BaseSFCCommand
	{
		/// <summary>
		/// The category of every SFC command.
		/// </summary>
		public Guid Category
		{
			get { return SFCCommandCategory.TypeGuid; }
		}

		/// <summary>
		/// The menu text.
		/// </summary>
		public abstract string Name { get; }

		/// <summary>
		/// Enabled while the editor in front edits an object with an SFC body.
		/// </summary>
		public virtual bool Enabled
		{
			get { return APEnvironment.Engine.Frame != null && Common.IsEditingSFCObject; }
		}

		/// <summary>
		/// Shown in menus and context menus alike.
		/// </summary>
		public virtual bool IsVisible(bool bContextMenu)
		{
			return true;
		}

		/// <summary>
		/// The chart editor's icon.
		/// </summary>
		public virtual Icon SmallIcon
		{
			get { return Strings.GetIcon("SFCSmall.ico"); }
		}

		/// <summary>
		/// The small icon serves as the large icon.
		/// </summary>
		public Icon LargeIcon
		{
			get { return SmallIcon; }
		}

		/// <summary>
		/// A run from a menu takes no arguments.
		/// </summary>
		public string[] CreateBatchArguments()
		{
			return new string[0];
		}
	}
}
