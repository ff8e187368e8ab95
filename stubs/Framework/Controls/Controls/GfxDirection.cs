// Stand-in for the absent host framework: the enumerations of the graphical editor control.
using System;

namespace PELTELOR.ElreVia.Controls.Controls
{
	/// <summary>
	/// A direction on the canvas, for moving between neighbouring cells.
	/// </summary>
	public enum GfxDirection
	{
		/// <summary>
		/// Upwards.
		/// </summary>
		Up,
		/// <summary>
		/// Downwards.
		/// </summary>
		Down,
		/// <summary>
		/// To the left.
		/// </summary>
		Left,
		/// <summary>
		/// To the right.
		/// </summary>
		Right,
		/// <summary>
		/// The same as <see cref="Up"/>.
		/// </summary>
		Top = Up,
		/// <summary>
		/// The same as <see cref="Down"/>.
		/// </summary>
		Bottom = Down
	}

	/// <summary>
	/// What the left mouse button does on a <see cref="GfxEdControl"/>.
	/// </summary>
	public enum MouseTool
	{
		/// <summary>
		/// Clicks select, focus and click cells.
		/// </summary>
		Edit
	}
}
