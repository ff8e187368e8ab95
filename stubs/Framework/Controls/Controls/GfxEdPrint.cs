// Stand-in for the absent host framework: printing the cells of a graphical editor control.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PELTELOR.ElreVia.Controls.Controls
{
	/// <summary>
	/// Prints the cells of a <see cref="GfxEdControl"/> page by page. The canvas (in tenths of a
	/// millimetre, see <see cref="PELTELOR.ElreVia.Core.Printing.IPrintContext"/>) is cut into a grid
	/// of full page sizes, where the first row starts on the shorter rest of the first page. Pages
	/// are printed row by row, left to right.
	/// </summary>
	public class GfxEdPrint
	{
		// Some GDI+ implementations size fonts at a fixed 96 dpi whatever the page unit and
		// resolution; there the print canvas scales its fonts and pages are drawn in pixels.
		private static readonly bool s_bFixedFontResolution = HasFixedFontResolution();
		private const float FIXED_FONT_DPI = 96f;

		private readonly GfxEdControl _control;
		private int _nPage;
		private int _nPageWidth;
		private int _nPageHeight;
		private int _nFirstPageHeight;
		private int _nHorzPages;
		private int _nVertPages;
		private Rectangle _rectExtent;

		/// <summary>
		/// Creates a printer for the cells of the given control.
		/// </summary>
		public GfxEdPrint(GfxEdControl control)
		{
			_control = control;
			if (s_bFixedFontResolution)
			{
				_control.FontScale = 254f / FIXED_FONT_DPI;
			}
		}

		private static bool HasFixedFontResolution()
		{
			using (Font font = new Font(FontFamily.GenericSansSerif, 10f))
			using (Bitmap bmp1 = new Bitmap(1, 1))
			using (Bitmap bmp2 = new Bitmap(1, 1))
			{
				bmp1.SetResolution(96, 96);
				bmp2.SetResolution(192, 192);
				using (Graphics g1 = Graphics.FromImage(bmp1))
				using (Graphics g2 = Graphics.FromImage(bmp2))
				{
					return Math.Abs(g1.MeasureString("MMMM", font).Width - g2.MeasureString("MMMM", font).Width) < 1f;
				}
			}
		}

		/// <summary>
		/// Cuts the current cells into pages and returns how many pages wide and high the print is.
		/// Call it after the cells are laid out and before the first page.
		/// </summary>
		public void GetPageCount(Rectangle rectThisPage, Rectangle rectFullPage, out int nHorzPages, out int nVertPages)
		{
			_nPageWidth = Math.Max(1, rectFullPage.Width);
			_nPageHeight = Math.Max(1, rectFullPage.Height);
			_nFirstPageHeight = Math.Max(1, Math.Min(rectThisPage.Height, _nPageHeight));
			_rectExtent = _control.GetCellsExtent();
			_nHorzPages = Math.Max(1, (_rectExtent.Right + _nPageWidth - 1) / _nPageWidth);
			int nRest = _rectExtent.Bottom - _nFirstPageHeight;
			_nVertPages = 1 + Math.Max(0, (nRest + _nPageHeight - 1) / _nPageHeight);
			nHorzPages = _nHorzPages;
			nVertPages = _nVertPages;
		}

		/// <summary>
		/// Prints the next page into <paramref name="rectThisPage"/> of <paramref name="g"/> and
		/// returns true if more pages follow. <paramref name="nConsumedHeight"/> is the height used.
		/// </summary>
		public bool PrintPage(Graphics g, Rectangle rectThisPage, out int nConsumedHeight)
		{
			int nRow = _nPage / _nHorzPages;
			int nCol = _nPage % _nHorzPages;
			int nTop = nRow == 0 ? 0 : _nFirstPageHeight + (nRow - 1) * _nPageHeight;
			int nHeight = nRow == 0 ? _nFirstPageHeight : _nPageHeight;
			Rectangle rectSource = new Rectangle(nCol * _nPageWidth, nTop, _nPageWidth, nHeight);
			Rectangle rectClip = new Rectangle(rectThisPage.Location, new Size(Math.Min(rectSource.Width, rectThisPage.Width), Math.Min(rectSource.Height, rectThisPage.Height)));

			GraphicsState state = g.Save();
			if (s_bFixedFontResolution)
			{
				g.PageUnit = GraphicsUnit.Pixel;
				g.ScaleTransform(g.DpiX / 254f, g.DpiY / 254f);
			}
			else
			{
				g.PageUnit = GraphicsUnit.Millimeter;
				g.PageScale = 0.1f;
			}
			g.SetClip(rectClip);
			g.TranslateTransform(rectThisPage.X - rectSource.X, rectThisPage.Y - rectSource.Y);
			_control.PaintCells(g, rectSource);
			g.Restore(state);

			bool bLastRow = nRow == _nVertPages - 1;
			nConsumedHeight = bLastRow ? Math.Max(0, Math.Min(rectClip.Height, _rectExtent.Bottom - nTop)) : rectClip.Height;
			_nPage++;
			return _nPage < _nHorzPages * _nVertPages;
		}
	}
}
