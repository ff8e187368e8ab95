// Stand-in for the absent host framework: the events of the graphical editor control.
using System;

namespace PELTELOR.ElreVia.Controls.Controls
{
	/// <summary>
	/// Handles an event about one cell of a <see cref="GfxEdControl"/>.
	/// </summary>
	public delegate void GfxCellEventHandler(object sender, GfxCellEventArgs e);

	/// <summary>
	/// Finds the cell that the arrow key <paramref name="direction"/> moves the focus to from
	/// <paramref name="cell"/>; <paramref name="bAlternative"/> is true while Alt is held. Returns
	/// null to keep the focus where it is.
	/// </summary>
	public delegate GfxCell GfxNeighborCellHandler(GfxCell cell, GfxDirection direction, bool bAlternative);

	/// <summary>
	/// Asked before a click or key selects <paramref name="cell"/>; returns false to refuse.
	/// </summary>
	public delegate bool GfxCellSelectionHandler(GfxCell cell);

	/// <summary>
	/// Data of an event about one cell.
	/// </summary>
	public class GfxCellEventArgs : EventArgs
	{
		private readonly GfxCell _cell;

		/// <summary>
		/// Creates the data for the given cell.
		/// </summary>
		public GfxCellEventArgs(GfxCell cell)
		{
			_cell = cell;
		}

		/// <summary>
		/// The cell the event is about.
		/// </summary>
		public GfxCell Cell
		{
			get { return _cell; }
		}
	}

	/// <summary>
	/// Data of <see cref="GfxCell.TextChanged"/>: the cell with its new text.
	/// </summary>
	public class GfxCellTextChangedEventArgs : GfxCellEventArgs
	{
		private readonly string _stNewText;

		/// <summary>
		/// Creates the data for a text change of the given cell.
		/// </summary>
		public GfxCellTextChangedEventArgs(GfxCell cell, string stNewText) : base(cell)
		{
			_stNewText = stNewText;
		}

		/// <summary>
		/// The text after the change.
		/// </summary>
		public string NewText
		{
			get { return _stNewText; }
		}
	}
}
