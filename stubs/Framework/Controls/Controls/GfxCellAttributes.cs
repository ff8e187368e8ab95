// Stand-in for the absent host framework: the shared style of graphical editor cells.
using System;
using System.Drawing;

namespace PELTELOR.ElreVia.Controls.Controls
{
	/// <summary>
	/// Font and colours shared by many cells (<see cref="GfxCell.Attributes"/>). A font change shows once
	/// the control is repainted.
	/// </summary>
	public class GfxCellAttributes
	{
		private Font _font;
		private readonly Color _foreColor;
		private readonly Color _backColor;

		/// <summary>
		/// Creates attributes with the given font and colours.
		/// </summary>
		public GfxCellAttributes(Font font, Color foreColor, Color backColor)
		{
			_font = font;
			_foreColor = foreColor;
			_backColor = backColor;
		}

		/// <summary>
		/// The text font; null uses the control's font.
		/// </summary>
		public Font Font
		{
			get { return _font; }
			set { _font = value; }
		}

		/// <summary>
		/// The text and line colour.
		/// </summary>
		public Color ForeColor
		{
			get { return _foreColor; }
		}

		/// <summary>
		/// The background colour.
		/// </summary>
		public Color BackColor
		{
			get { return _backColor; }
		}
	}
}
