// Stand-in for the absent host framework: the contract of an editor whose contents the host can print.

namespace PELTELOR.ElreVia.Core.Printing
{
	/// <summary>
	/// An editor that can print what it edits.
	/// </summary>
	public interface IPrintableEditor
	{
		/// <summary>
		/// A new painter of the edited object's pages, for one print job.
		/// </summary>
		IPrintPainterEx CreatePrintPainter();
	}
}
