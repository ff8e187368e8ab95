// Stand-in for the absent host program: the print preview, pages drawn into bitmaps (Mono has no printer here).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Printing;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// The print context of one A4 page drawn into a bitmap: 10 mm margins, rectangles in tenths of
	/// a millimetre.
	/// </summary>
	public class BitmapPrintContext : IPrintContext
	{
		/// <summary>
		/// The width of an A4 page in tenths of a millimetre.
		/// </summary>
		public const int PAGE_WIDTH = 2100;

		/// <summary>
		/// The height of an A4 page in tenths of a millimetre.
		/// </summary>
		public const int PAGE_HEIGHT = 2970;

		private const int MARGIN = 100;
		private const float DPI = 96f;

		/// <summary>
		/// A white page and its graphics.
		/// </summary>
		public BitmapPrintContext()
		{
			Page = new Bitmap((int)(PAGE_WIDTH * DPI / 254f), (int)(PAGE_HEIGHT * DPI / 254f));
			Page.SetResolution(DPI, DPI);
			Graphics = Graphics.FromImage(Page);
			Graphics.Clear(Color.White);
			FullPageRect = new Rectangle(MARGIN, MARGIN, PAGE_WIDTH - 2 * MARGIN, PAGE_HEIGHT - 2 * MARGIN);
			ThisPageRect = FullPageRect;
		}

		/// <summary>
		/// The page drawn.
		/// </summary>
		public Bitmap Page { get; private set; }

		/// <summary>
		/// The graphics of the page.
		/// </summary>
		public Graphics Graphics { get; private set; }

		/// <summary>
		/// The area inside the margins.
		/// </summary>
		public Rectangle ThisPageRect { get; private set; }

		/// <summary>
		/// The area inside the margins.
		/// </summary>
		public Rectangle FullPageRect { get; private set; }

		/// <summary>
		/// The pages a painter prints, one bitmap each (at most 200).
		/// </summary>
		public static List<Bitmap> PrintPages(IPrintPainterEx painter)
		{
			List<Bitmap> pages = new List<Bitmap>();
			bool bMore = true;
			while (bMore && pages.Count < 200)
			{
				BitmapPrintContext ctx = new BitmapPrintContext();
				int nConsumedHeight;
				bMore = painter.PrintPage(ctx, out nConsumedHeight);
				ctx.Graphics.Dispose();
				pages.Add(ctx.Page);
			}
			return pages;
		}
	}

	/// <summary>
	/// Shows the printed pages side by side, at three quarters of their size.
	/// </summary>
	public class PrintPreviewForm : Form
	{
		private const float SCALE = 0.75f;

		/// <summary>
		/// The preview of the pages.
		/// </summary>
		public PrintPreviewForm(string stTitle, List<Bitmap> pages)
		{
			Text = string.Format("Print Preview - {0} ({1} page(s))", stTitle, pages.Count);
			Size = new Size(1260, 900);
			StartPosition = FormStartPosition.CenterParent;
			FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = Color.DimGray, Padding = new Padding(10) };
			foreach (Bitmap page in pages)
			{
				PictureBox box = new PictureBox { Image = page, SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle, Margin = new Padding(10) };
				box.Size = new Size((int)(page.Width * SCALE), (int)(page.Height * SCALE));
				panel.Controls.Add(box);
			}
			Controls.Add(panel);
			FormClosed += delegate
			{
				foreach (Bitmap page in pages)
					page.Dispose();
			};
		}
	}
}
