// Stand-in for the absent host framework: the printing contracts.
using System.Drawing;

namespace PELTELOR.ElreVia.Core.Printing
{
	/// <summary>
	/// What the host hands a print painter for one page. Rectangles are in tenths of a millimetre,
	/// relative to the origin of <see cref="Graphics"/> at that unit (PageUnit Millimeter,
	/// PageScale 0.1), which is the unit cells are measured in when printing.
	/// </summary>
	public interface IPrintContext
	{
		/// <summary>
		/// The graphics of the page being printed.
		/// </summary>
		Graphics Graphics { get; }

		/// <summary>
		/// The area left for the painter on this page (below what was printed before on it).
		/// </summary>
		Rectangle ThisPageRect { get; }

		/// <summary>
		/// The area a painter gets on a fresh page.
		/// </summary>
		Rectangle FullPageRect { get; }
	}

	/// <summary>
	/// Prints a document part page by page.
	/// </summary>
	public interface IPrintPainterEx
	{
		/// <summary>
		/// Prints the next page into <see cref="IPrintContext.ThisPageRect"/>; returns true if more
		/// pages follow. <paramref name="nConsumedHeight"/> is the height used on this page, so the
		/// host can print what follows below it.
		/// </summary>
		bool PrintPage(IPrintContext ctx, out int nConsumedHeight);
	}
}
