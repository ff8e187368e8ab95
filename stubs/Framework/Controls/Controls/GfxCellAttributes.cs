// Stand-in for the absent host framework: the shared style of graphical editor cells.
using System;
using System.Drawing;

namespace PELTELOR.ElreVia.Controls.Controls
{
	/// <summary>
	/// Font and colours shared by many cells (<see cref="GfxCell.Attributes"/>). A change shows once
	/// the control is repainted.
	/// </summary>
	public class GfxCellAttributes
	{
		private Font _font;
		private Color _foreColor = SystemColors.WindowText;
		private Color _backColor = Color.Transparent;

		/// <summary>
		/// Creates attributes with no own font, the window text colour and a transparent background.
		/// </summary>
		public GfxCellAttributes()
		{
		}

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
			set { _foreColor = value; }
		}

		/// <summary>
		/// The background colour.
		/// </summary>
		public Color BackColor
		{
			get { return _backColor; }
			set { _backColor = value; }
		}
	}
}
