using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.SFCObject;

namespace PELTELOR.ElreVia.SFCEditor
{
	/// <summary>
	/// Joins a chart with the graphical editor control that shows it: finds the cells of the chart's
	/// items by id, adds and removes cells, and gives the cells their sizes, styles and colours
	/// (grid and box sizes from the options, the font from the text options) and the state of a
	/// drag in progress. A print adapter measures in tenths of a millimetre instead of pixels.
	/// </summary>
	public class SFCGfxAdapter
	{
		#region constants

		/// <summary>
		/// Layout units (tenths of a millimetre) per screen pixel at 96 dpi, for the print adapter.
		/// </summary>
		private const float PRINT_UNITS_PER_PIXEL = 254f / 96f;

		/// <summary>
		/// The smallest grid in pixels.
		/// </summary>
		private const int MIN_GRID_SIZE = 16;

		#endregion

		#region fields

		private static readonly IecLiteralConverter s_converterToIec = new IecLiteralConverter();

		private GfxEdControl _control;
		private bool _bPrintMode;
		private ISFCImplementationObject _implementation;
		private int _nProjectHandle = -1;
		private Guid _guidObject = Guid.Empty;

		private string _stFontName;
		private float _fFontSize;
		private int _nGridSize;
		private GfxCellAttributes _operandTextAttrs = new GfxCellAttributes(null, SystemColors.WindowText, Color.Transparent);
		private GfxCellAttributes _errorTextAttrs = new GfxCellAttributes(null, Color.Red, Color.Transparent);
		private GfxCellAttributes _stepTextAttrs = new GfxCellAttributes(null, SystemColors.WindowText, Color.Transparent);
		private GfxCellAttributes _propertyTextAttrs = new GfxCellAttributes(null, Color.DimGray, Color.Transparent);
		private GfxCellAttributes _booleanLiteralAttrs = new GfxCellAttributes(null, Color.Blue, Color.Transparent);
		private GfxCellAttributes _connectionAttrs = new GfxCellAttributes(null, Color.Black, Color.Transparent);
		private GfxCellAttributes _stepBoxAttrs = new GfxCellAttributes(null, Color.White, Color.Transparent);

		private object _draggedObject;
		private Point _ptDrop;
		private ISFCDropCell _hangingDropStartCell;
		private object _hangingDropItem;
		private Pos _hangingDropStartPos = Pos.None;
		private ISFCDropCell _hoveredSpecialCell;

		#endregion

		#region construction

		/// <summary>
		/// Creates the adapter for the cells of the control; with bPrintMode the cells are measured
		/// and laid out for printing (tenths of a millimetre, macro bodies expanded).
		/// </summary>
		public SFCGfxAdapter(GfxEdControl control, bool bPrintMode)
		{
			if (control == null)
			{
				throw new ArgumentNullException("control");
			}
			_control = control;
			_bPrintMode = bPrintMode;
			UpdateFont();
		}

		#endregion

		#region object

		/// <summary>
		/// Sets the chart to show and the project object it belongs to.
		/// </summary>
		public void SetObject(int nProjectHandle, Guid objectGuid, ISFCImplementationObject implementation)
		{
			_nProjectHandle = nProjectHandle;
			_guidObject = objectGuid;
			_implementation = implementation;
		}

		/// <summary>
		/// The chart shown, or null.
		/// </summary>
		public ISFCImplementationObject Implementation
		{
			get { return _implementation; }
		}

		/// <summary>
		/// The project of the shown object.
		/// </summary>
		public int ProjectHandle
		{
			get { return _nProjectHandle; }
		}

		/// <summary>
		/// The shown object (POU or action).
		/// </summary>
		public Guid ObjectGuid
		{
			get { return _guidObject; }
		}

		/// <summary>
		/// The name of the variable of an element as the language model looks it up; the chart
		/// keeps its identifiers as written, so this is the name itself.
		/// </summary>
		public string GetNeutralString(ISFCElement element, string stText)
		{
			return stText;
		}

		#endregion

		#region cells

		/// <summary>
		/// The control that shows the cells.
		/// </summary>
		public GfxEdControl Control
		{
			get { return _control; }
		}

		/// <summary>
		/// The main cell of the item with the id (for an attribute: its text cell), or null.
		/// </summary>
		public GfxCell GetCell(long id)
		{
			return GetCell(id, 0);
		}

		/// <summary>
		/// The index-th cell of the item with the id: 0 is the main cell, 1 the closing cell of a
		/// branch. An element with one cell only gives that cell for any index; null where the item
		/// has no cell.
		/// </summary>
		public GfxCell GetCell(long id, int nIndex)
		{
			GfxCell cell = _control.GetCellByTag(id, nIndex);
			if (cell == null && nIndex > 0)
			{
				cell = _control.GetCellByTag(id, 0);
			}
			return cell;
		}

		/// <summary>
		/// Adds a top-level cell.
		/// </summary>
		public void AddCell(GfxCell cell)
		{
			_control.Cells.Add(cell);
		}

		/// <summary>
		/// Adds a cell as a child of another; its location is then relative to the parent.
		/// </summary>
		public void AddCell(GfxCell parent, GfxCell child)
		{
			parent.Cells.Add(child);
		}

		/// <summary>
		/// Removes a cell with its children.
		/// </summary>
		public void RemoveCell(GfxCell cell)
		{
			if (cell.Parent != null)
			{
				cell.Parent.Cells.Remove(cell);
			}
			else
			{
				_control.Cells.Remove(cell);
			}
		}

		/// <summary>
		/// Removes all cells.
		/// </summary>
		public void ClearCells()
		{
			EndEdit(true);
			_control.Cells.Clear();
		}

		/// <summary>
		/// Ends an in-place edit of a text cell, if one is open: bCancel drops the typed text,
		/// else it is taken.
		/// </summary>
		public void EndEdit(bool bCancel)
		{
			foreach (GfxCell cell in _control.Cells)
			{
				EndEdit(cell, bCancel);
			}
		}

		private static void EndEdit(GfxCell cell, bool bCancel)
		{
			SFCTextCell textCell = cell as SFCTextCell;
			if (textCell != null)
			{
				textCell.EndEdit(bCancel);
			}
			foreach (GfxCell child in cell.Cells)
			{
				EndEdit(child, bCancel);
			}
		}

		/// <summary>
		/// True for an adapter that lays the cells out for printing.
		/// </summary>
		public bool PrintMode
		{
			get { return _bPrintMode; }
		}

		/// <summary>
		/// True to draw the ids of the items beside their cells (a developer aid; off).
		/// </summary>
		public bool DebugMode
		{
			get { return false; }
		}

		/// <summary>
		/// Repaints the chart when a watched value has changed.
		/// </summary>
		public void OnlineVarRefChanged(object sender, EventArgs e)
		{
			if (_control.IsDisposed)
			{
				return;
			}
			if (_control.InvokeRequired)
			{
				_control.BeginInvoke(new MethodInvoker(_control.Invalidate));
			}
			else
			{
				_control.Invalidate();
			}
		}

		#endregion

		#region sizes

		/// <summary>
		/// The grid unit of the layout: one line of text with a margin, at least 16 pixels (in
		/// print mode the same in tenths of a millimetre).
		/// </summary>
		public int GridSize
		{
			get
			{
				UpdateFont();
				return _nGridSize;
			}
		}

		/// <summary>
		/// One screen pixel in layout units: the gap of double lines and of the initial step frame.
		/// </summary>
		public int PixelSize
		{
			get { return _bPrintMode ? (int)Math.Round(PRINT_UNITS_PER_PIXEL) : 1; }
		}

		/// <summary>
		/// The width of a step in grid units.
		/// </summary>
		public int StepWidth
		{
			get { return OptionsHelper.StepWidth; }
		}

		/// <summary>
		/// The height of a step in grid units.
		/// </summary>
		public int StepHeight
		{
			get { return OptionsHelper.StepHeight; }
		}

		/// <summary>
		/// The width of an action name in grid units.
		/// </summary>
		public int ActionWidth
		{
			get { return OptionsHelper.ActionWidth; }
		}

		/// <summary>
		/// The width of an action qualifier in grid units.
		/// </summary>
		public int QualifierWidth
		{
			get { return OptionsHelper.QualifierWidth; }
		}

		/// <summary>
		/// The width of an attribute shown below an element, in grid units.
		/// </summary>
		public int PropertyWidth
		{
			get { return OptionsHelper.PropertyWidth; }
		}

		/// <summary>
		/// Takes the font of the text options into the styles and the grid when it has changed, so
		/// a new font shows at the next layout and repaint.
		/// </summary>
		private void UpdateFont()
		{
			string stFontName = TextOptionsHelper.Font;
			float fFontSize = TextOptionsHelper.FontSize;
			if (_stFontName == stFontName && _fFontSize == fFontSize)
			{
				return;
			}
			_stFontName = stFontName;
			_fFontSize = fFontSize;
			Font font = new Font(stFontName, fFontSize > 0 ? fFontSize : SystemFonts.DefaultFont.SizeInPoints);
			foreach (GfxCellAttributes attrs in new GfxCellAttributes[] { _operandTextAttrs, _errorTextAttrs, _stepTextAttrs,
				_propertyTextAttrs, _booleanLiteralAttrs, _connectionAttrs, _stepBoxAttrs })
			{
				attrs.Font = font;
			}
			int nGridPixels = Math.Max(MIN_GRID_SIZE, font.Height + 3);
			_nGridSize = _bPrintMode ? (int)Math.Round(nGridPixels * PRINT_UNITS_PER_PIXEL) : nGridPixels;
			_control.Invalidate();
		}

		#endregion

		#region styles

		/// <summary>
		/// Names and conditions.
		/// </summary>
		public GfxCellAttributes OperandTextAttrs
		{
			get { return Attrs(_operandTextAttrs); }
		}

		/// <summary>
		/// Names that are not valid (they hold a tab).
		/// </summary>
		public GfxCellAttributes ErrorTextAttrs
		{
			get { return Attrs(_errorTextAttrs); }
		}

		/// <summary>
		/// Texts on steps and macros.
		/// </summary>
		public GfxCellAttributes StepTextAttrs
		{
			get { return Attrs(_stepTextAttrs); }
		}

		/// <summary>
		/// Attributes shown below an element.
		/// </summary>
		public GfxCellAttributes PropertyTextAttrs
		{
			get { return Attrs(_propertyTextAttrs); }
		}

		/// <summary>
		/// A transition condition that is the literal TRUE or FALSE.
		/// </summary>
		public GfxCellAttributes BooleanLiteral
		{
			get { return Attrs(_booleanLiteralAttrs); }
		}

		/// <summary>
		/// Lines: transitions, jumps, branches.
		/// </summary>
		public GfxCellAttributes ConnectionAttrs
		{
			get { return Attrs(_connectionAttrs); }
		}

		/// <summary>
		/// Boxes: steps, macros, actions; the fore colour is the face of the box.
		/// </summary>
		public GfxCellAttributes StepBoxAttrs
		{
			get { return Attrs(_stepBoxAttrs); }
		}

		private GfxCellAttributes Attrs(GfxCellAttributes attrs)
		{
			UpdateFont();
			return attrs;
		}

		/// <summary>
		/// The face of boxes; the text colour on an online-active element.
		/// </summary>
		public static Color FaceColor
		{
			get { return Color.White; }
		}

		/// <summary>
		/// The fill of a selected element.
		/// </summary>
		public static Color SelectionFaceColor
		{
			get { return Color.FromArgb(185, 209, 234); }
		}

		/// <summary>
		/// The lines of a selected element.
		/// </summary>
		public static Color SelectionLineColor
		{
			get { return Color.FromArgb(0, 84, 166); }
		}

		/// <summary>
		/// An active step, action or transition while online.
		/// </summary>
		public static Color OnlineActiveColor
		{
			get { return Color.FromArgb(0, 160, 0); }
		}

		/// <summary>
		/// A transition whose value is not valid while online.
		/// </summary>
		public static Color OnlineInvalidColor
		{
			get { return Color.Gray; }
		}

		/// <summary>
		/// Writes watched values as IEC literals.
		/// </summary>
		internal static IecLiteralConverter ConverterToIec
		{
			get { return s_converterToIec; }
		}

		#endregion

		#region drag and drop

		/// <summary>
		/// The toolbox item dragged over the chart, or null.
		/// </summary>
		public object DraggedObject
		{
			get { return _draggedObject; }
			set { _draggedObject = value; }
		}

		/// <summary>
		/// The point of the drag on the canvas.
		/// </summary>
		public Point DropPoint
		{
			get { return _ptDrop; }
			set { _ptDrop = value; }
		}

		/// <summary>
		/// The cell where an insertion started by a click is waiting for its target, or null.
		/// </summary>
		public ISFCDropCell HangingDropStartCell
		{
			get { return _hangingDropStartCell; }
			set { _hangingDropStartCell = value; }
		}

		/// <summary>
		/// The toolbox item of the waiting insertion.
		/// </summary>
		public object HangingDropItem
		{
			get { return _hangingDropItem; }
			set { _hangingDropItem = value; }
		}

		/// <summary>
		/// The position at the start cell where the waiting insertion started.
		/// </summary>
		public Pos HangingDropStartPos
		{
			get { return _hangingDropStartPos; }
			set { _hangingDropStartPos = value; }
		}

		/// <summary>
		/// The cell whose drop target is under the pointer; set by the cells while they paint.
		/// </summary>
		public ISFCDropCell HoveredSpecialCell
		{
			get { return _hoveredSpecialCell; }
			set { _hoveredSpecialCell = value; }
		}

		#endregion
	}

	/// <summary>
	/// Writes values read from the controller as IEC literals.
	/// </summary>
	internal class IecLiteralConverter
	{
		/// <summary>
		/// The literal of a value of the type class: TRUE/FALSE, T#..., a quoted string, a number.
		/// </summary>
		public string GetLiteralText(object value, TypeClass typeClass)
		{
			if (value == null)
			{
				return string.Empty;
			}
			if (value is bool)
			{
				return (bool)value ? "TRUE" : "FALSE";
			}
			if (value is TimeSpan)
			{
				return GetTimeLiteral((TimeSpan)value);
			}
			if (typeClass == TypeClass.String)
			{
				return "'" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "$'") + "'";
			}
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		private static string GetTimeLiteral(TimeSpan time)
		{
			if (time == TimeSpan.Zero)
			{
				return "T#0ms";
			}
			string stText = "T#" + (time < TimeSpan.Zero ? "-" : string.Empty);
			time = time.Duration();
			if (time.Days > 0)
			{
				stText += time.Days + "d";
			}
			if (time.Hours > 0)
			{
				stText += time.Hours + "h";
			}
			if (time.Minutes > 0)
			{
				stText += time.Minutes + "m";
			}
			if (time.Seconds > 0)
			{
				stText += time.Seconds + "s";
			}
			if (time.Milliseconds > 0)
			{
				stText += time.Milliseconds + "ms";
			}
			return stText;
		}
	}
}
