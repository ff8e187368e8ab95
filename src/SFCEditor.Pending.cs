using System;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.SFCEditor
{
	/// <summary>
	/// Temporary: the members that only later jobs need, each to be written in the partial-class
	/// files of those jobs (this file will then be removed).
	/// </summary>
	public partial class SFCEditor
	{
		#region clipboard, undo and edit commands (J5, J6, J7)

		#endregion
	}
}
