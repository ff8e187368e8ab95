// Stand-in for the absent host framework: the graphical editor control.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Controls.Controls
{
	/// <summary>
	/// A scrollable, zoomable canvas that holds a tree of <see cref="GfxCell"/>s. It paints the cells
	/// (cell layer first, then the layer above the cells), keeps their selection, focus and hover
	/// state, and routes mouse clicks and arrow keys to them. Canvas coordinates are unzoomed and
	/// unscrolled; <see cref="PointToCanvas"/> and <see cref="RectangleToControl"/> convert. The owner
	/// handles the ordinary control events (KeyDown and KeyPress come before the control's own
	/// arrow-key handling; DragEnter/DragOver/DragDrop with <see cref="PointToCanvas"/>).
	/// </summary>
	public class GfxEdControl : ScrollableControl
	{
		#region fields

		private const int CANVAS_MARGIN = 16;
		private const float MIN_ZOOM = 0.1f;
		private const float MAX_ZOOM = 10f;
		private static readonly float[] s_afZoomLevels = new float[] { 0.25f, 0.5f, 0.75f, 1f, 1.5f, 2f, 3f, 4f };

		private readonly GfxCellCollection _cells;
		private readonly Dictionary<object, List<GfxCell>> _tagIndex = new Dictionary<object, List<GfxCell>>();
		private GfxCell _focusedCell;
		private GfxCell _hoveredCell;
		private float _fZoom = 1f;
		private bool _bCanvasDirty;
		private Size _canvasSize;
		private GfxNeighborCellHandler _neighborCellHandler;
		private GfxCellSelectionHandler _cellSelectionHandler;
		private bool _bZoomButtonVisible;
		private int _nSelectionUpdate;
		private bool _bSelectionChanged;
		private float _fFontScale = 1f;
		private Dictionary<Font, Font> _scaledFonts;

		#endregion

		#region construction

		/// <summary>
		/// Creates an empty, double-buffered canvas.
		/// </summary>
		public GfxEdControl()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			_cells = new GfxCellCollection(this, null);
			AutoScroll = true;
			BackColor = SystemColors.Window;
			PassScrollBarsOnWithOrientation();
		}

		#endregion

		#region events

		/// <summary>
		/// Raised when a cell (with its children) has been added to the control.
		/// </summary>
		public event GfxCellEventHandler CellAdded;

		/// <summary>
		/// Raised when a cell (with its children) has been removed from the control.
		/// </summary>
		public event GfxCellEventHandler CellRemoved;

		/// <summary>
		/// Raised when the text of a cell has changed.
		/// </summary>
		public event GfxCellEventHandler CellChanged;

		/// <summary>
		/// Raised when <see cref="FocusedCell"/> changes and when the keyboard focus enters or leaves
		/// the control (so <see cref="GfxCell.Focused"/> may have changed).
		/// </summary>
		public event EventHandler FocusChanged;

		/// <summary>
		/// Raised when cells have been selected or deselected.
		/// </summary>
		public event EventHandler SelectionChanged;

		/// <summary>
		/// Raised when <see cref="ZoomFactor"/> changes, also by the zoom button.
		/// </summary>
		public event EventHandler ZoomChanged;

		#endregion

		#region cells

		/// <summary>
		/// The top-level cells in paint order.
		/// </summary>
		public GfxCellCollection Cells
		{
			get { return _cells; }
		}

		/// <summary>
		/// Returns the <paramref name="nIndex"/>-th cell (in the order they were added or got their
		/// tag) whose <see cref="GfxCell.Tag"/> equals <paramref name="tag"/>, or null.
		/// </summary>
		public GfxCell GetCellByTag(object tag, int nIndex)
		{
			List<GfxCell> list;
			if (tag != null && _tagIndex.TryGetValue(tag, out list) && nIndex >= 0 && nIndex < list.Count)
			{
				return list[nIndex];
			}
			return null;
		}

		/// <summary>
		/// Returns the innermost visible and enabled cell whose bounds hold the canvas point (the one
		/// painted last wins), or null.
		/// </summary>
		public GfxCell GetCellAt(Point ptCanvas)
		{
			return HitTest(_cells, ptCanvas);
		}

		private static GfxCell HitTest(GfxCellCollection cells, Point ptCanvas)
		{
			for (int i = cells.Count - 1; i >= 0; i--)
			{
				GfxCell cell = cells[i];
				if (!cell.LocalVisible)
				{
					continue;
				}
				GfxCell child = HitTest(cell.Cells, ptCanvas);
				if (child != null)
				{
					return child;
				}
				if (cell.Enabled && cell.AbsoluteBounds.Contains(ptCanvas))
				{
					return cell;
				}
			}
			return null;
		}

		private GfxCell GetSelectableCellAt(Point ptCanvas)
		{
			GfxCell cell = GetCellAt(ptCanvas);
			while (cell != null && !cell.UserCanSelect)
			{
				cell = cell.Parent;
			}
			return cell;
		}

		internal void RegisterTag(GfxCell cell)
		{
			if (cell.Tag != null)
			{
				List<GfxCell> list;
				if (!_tagIndex.TryGetValue(cell.Tag, out list))
				{
					list = new List<GfxCell>();
					_tagIndex.Add(cell.Tag, list);
				}
				list.Add(cell);
			}
		}

		internal void UnregisterTag(GfxCell cell)
		{
			List<GfxCell> list;
			if (cell.Tag != null && _tagIndex.TryGetValue(cell.Tag, out list))
			{
				list.Remove(cell);
				if (list.Count == 0)
				{
					_tagIndex.Remove(cell.Tag);
				}
			}
		}

		private void RegisterTree(GfxCell cell, bool bRegister)
		{
			if (bRegister)
			{
				RegisterTag(cell);
			}
			else
			{
				UnregisterTag(cell);
			}
			foreach (GfxCell child in cell.Cells)
			{
				RegisterTree(child, bRegister);
			}
		}

		internal void OnCellAdded(GfxCell cell)
		{
			RegisterTree(cell, true);
			OnCellGeometryChanged();
			if (CellAdded != null)
			{
				CellAdded(this, new GfxCellEventArgs(cell));
			}
		}

		internal void OnCellRemoving(GfxCell cell)
		{
			RegisterTree(cell, false);
			if (IsInTree(cell, _hoveredCell))
			{
				_hoveredCell = null;
			}
			if (IsInTree(cell, _focusedCell))
			{
				FocusedCell = null;
			}
			BeginSelectionUpdate();
			Deselect(cell);
			EndSelectionUpdate();
		}

		internal void OnCellRemoved(GfxCell cell)
		{
			OnCellGeometryChanged();
			if (CellRemoved != null)
			{
				CellRemoved(this, new GfxCellEventArgs(cell));
			}
		}

		internal void OnCellChanged(GfxCell cell)
		{
			Invalidate();
			if (CellChanged != null)
			{
				CellChanged(this, new GfxCellEventArgs(cell));
			}
		}

		private static bool IsInTree(GfxCell root, GfxCell cell)
		{
			for (GfxCell c = cell; c != null; c = c.Parent)
			{
				if (c == root)
				{
					return true;
				}
			}
			return false;
		}

		#endregion

		#region focus, hover and selection

		/// <summary>
		/// The cell that has the keyboard focus inside the control (arrow keys move it), or null.
		/// </summary>
		public GfxCell FocusedCell
		{
			get { return _focusedCell; }
			set
			{
				if (_focusedCell != value)
				{
					_focusedCell = value;
					Invalidate();
					OnFocusChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// The cell under the mouse pointer, or null.
		/// </summary>
		public GfxCell HoveredCell
		{
			get { return _hoveredCell; }
		}

		/// <summary>
		/// The selected cells in paint order.
		/// </summary>
		public GfxCell[] SelectedCells
		{
			get
			{
				List<GfxCell> list = new List<GfxCell>();
				CollectSelected(_cells, list);
				return list.ToArray();
			}
		}

		private static void CollectSelected(GfxCellCollection cells, List<GfxCell> list)
		{
			foreach (GfxCell cell in cells)
			{
				if (cell.Selected)
				{
					list.Add(cell);
				}
				CollectSelected(cell.Cells, list);
			}
		}

		/// <summary>
		/// Deselects all cells.
		/// </summary>
		public void DeselectAll()
		{
			BeginSelectionUpdate();
			foreach (GfxCell cell in _cells)
			{
				Deselect(cell);
			}
			EndSelectionUpdate();
		}

		private static void Deselect(GfxCell cell)
		{
			cell.Selected = false;
			foreach (GfxCell child in cell.Cells)
			{
				Deselect(child);
			}
		}

		/// <summary>
		/// Asked before a click or an arrow key selects a cell; null allows all cells that
		/// <see cref="GfxCell.UserCanSelect"/>.
		/// </summary>
		public GfxCellSelectionHandler CellSelectionHandler
		{
			get { return _cellSelectionHandler; }
			set { _cellSelectionHandler = value; }
		}

		/// <summary>
		/// Finds the cell an arrow key moves to; with none the arrow keys only focus the first cell
		/// while no cell has the focus.
		/// </summary>
		public GfxNeighborCellHandler NeighborCellHandler
		{
			get { return _neighborCellHandler; }
			set { _neighborCellHandler = value; }
		}

		private void SelectByUser(GfxCell cell)
		{
			if (cell.UserCanSelect && (_cellSelectionHandler == null || _cellSelectionHandler(cell)))
			{
				cell.Selected = true;
			}
		}

		private void BeginSelectionUpdate()
		{
			_nSelectionUpdate++;
		}

		private void EndSelectionUpdate()
		{
			_nSelectionUpdate--;
			if (_nSelectionUpdate == 0 && _bSelectionChanged)
			{
				_bSelectionChanged = false;
				OnSelectionChanged(EventArgs.Empty);
			}
		}

		internal void OnCellSelectionChanged()
		{
			Invalidate();
			if (_nSelectionUpdate > 0)
			{
				_bSelectionChanged = true;
			}
			else
			{
				OnSelectionChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raises <see cref="SelectionChanged"/>.
		/// </summary>
		protected virtual void OnSelectionChanged(EventArgs e)
		{
			if (SelectionChanged != null)
			{
				SelectionChanged(this, e);
			}
		}

		/// <summary>
		/// Raises <see cref="FocusChanged"/>.
		/// </summary>
		protected virtual void OnFocusChanged(EventArgs e)
		{
			if (FocusChanged != null)
			{
				FocusChanged(this, e);
			}
		}

		/// <summary>
		/// Repaints the focus marks and raises <see cref="FocusChanged"/>.
		/// </summary>
		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			Invalidate();
			OnFocusChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Repaints the focus marks and raises <see cref="FocusChanged"/> once the focus has moved.
		/// </summary>
		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave(e);
			Invalidate();
			// Leave can come before the focus has moved, so the event follows once it has.
			if (IsHandleCreated && !Disposing && !IsDisposed)
			{
				BeginInvoke(new MethodInvoker(AfterLeave));
			}
		}

		private void AfterLeave()
		{
			if (IsDisposed || ContainsFocus)
			{
				return;
			}
			Control target = FindForm();
			while (target is ContainerControl && ((ContainerControl)target).ActiveControl != null)
			{
				target = ((ContainerControl)target).ActiveControl;
			}
			OnFocusChanged(EventArgs.Empty);
			// A handler that ended an inline edit may have taken the focus back.
			if (ContainsFocus && target != null && !Contains(target) && target != this && target.CanFocus)
			{
				target.Focus();
			}
		}

		#endregion

		#region canvas, zoom and scrolling

		/// <summary>
		/// Kept for the designer; the left mouse button always edits (<see cref="MouseTool.Edit"/>).
		/// </summary>
		public MouseTool MouseTool { get; set; }

		/// <summary>
		/// Kept for the designer; <see cref="CanvasSize"/> always grows and shrinks with the cells.
		/// </summary>
		public bool AutoUpdateCanvasSize { get; set; } = true;

		/// <summary>
		/// Kept for the designer; the canvas is as large as its cells need.
		/// </summary>
		public Size MinimumCanvasSize { get; set; }

		/// <summary>
		/// Kept for the designer; the canvas is as large as its cells need.
		/// </summary>
		public Rectangle? DanglingCellsArea { get; set; }

		/// <summary>
		/// The unzoomed size of the scrollable canvas; set, it holds until cells are added or moved.
		/// </summary>
		public Size CanvasSize
		{
			get
			{
				UpdateCanvasSize();
				return _canvasSize;
			}
			set
			{
				_canvasSize = value;
				ApplyScrollSize();
			}
		}

		/// <summary>
		/// The zoom factor (1 = 100 %), between 0.1 and 10.
		/// </summary>
		public float ZoomFactor
		{
			get { return _fZoom; }
			set
			{
				float fZoom = Math.Max(MIN_ZOOM, Math.Min(MAX_ZOOM, value));
				if (fZoom != _fZoom)
				{
					Point ptCenter = CenterPoint;
					_fZoom = fZoom;
					ApplyScrollSize();
					CenterPoint = ptCenter;
					Invalidate();
					if (ZoomChanged != null)
					{
						ZoomChanged(this, EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// True to show the zoom button in the top right corner; it offers a choice of zoom factors.
		/// </summary>
		public bool ZoomButtonVisible
		{
			get { return _bZoomButtonVisible; }
			set
			{
				_bZoomButtonVisible = value;
				Invalidate();
			}
		}

		/// <summary>
		/// The canvas point in the middle of the visible area; setting it scrolls there.
		/// </summary>
		public Point CenterPoint
		{
			get { return PointToCanvas(new Point(ViewSize.Width / 2, ViewSize.Height / 2)); }
			set
			{
				Size size = ViewSize;
				AutoScrollPosition = new Point(Math.Max(0, (int)(value.X * _fZoom) - size.Width / 2),
					Math.Max(0, (int)(value.Y * _fZoom) - size.Height / 2));
			}
		}

		/// <summary>
		/// The scroll position as <see cref="ScrollableControl.AutoScrollPosition"/> (reads negative,
		/// is set positive); the canvas size is brought up to date first.
		/// </summary>
		public new Point AutoScrollPosition
		{
			get { return base.AutoScrollPosition; }
			set
			{
				UpdateCanvasSize();
				base.AutoScrollPosition = value;
				Invalidate();
			}
		}

		/// <summary>
		/// The mouse pointer in screen coordinates (as <see cref="Control.MousePosition"/>).
		/// </summary>
		public new Point MousePosition
		{
			get { return System.Windows.Forms.Control.MousePosition; }
		}

		/// <summary>
		/// Converts a client point of the control to a canvas point (undoing scroll and zoom).
		/// </summary>
		public Point PointToCanvas(Point ptClient)
		{
			Point ptScroll = base.AutoScrollPosition;
			return new Point((int)Math.Floor((ptClient.X - ptScroll.X) / _fZoom), (int)Math.Floor((ptClient.Y - ptScroll.Y) / _fZoom));
		}

		/// <summary>
		/// Converts a canvas rectangle to client coordinates of the control (applying zoom and scroll).
		/// </summary>
		public Rectangle RectangleToControl(Rectangle rectCanvas)
		{
			Point ptScroll = base.AutoScrollPosition;
			int nLeft = (int)Math.Floor(rectCanvas.Left * _fZoom) + ptScroll.X;
			int nTop = (int)Math.Floor(rectCanvas.Top * _fZoom) + ptScroll.Y;
			int nRight = (int)Math.Ceiling(rectCanvas.Right * _fZoom) + ptScroll.X;
			int nBottom = (int)Math.Ceiling(rectCanvas.Bottom * _fZoom) + ptScroll.Y;
			return Rectangle.FromLTRB(nLeft, nTop, nRight, nBottom);
		}

		/// <summary>
		/// The client area not covered by scroll bars (some runtimes lay them over the client area).
		/// </summary>
		private Size ViewSize
		{
			get
			{
				Size size = ClientSize;
				if (VerticalScroll.Visible && size.Width == Width)
				{
					size.Width -= SystemInformation.VerticalScrollBarWidth;
				}
				if (HorizontalScroll.Visible && size.Height == Height)
				{
					size.Height -= SystemInformation.HorizontalScrollBarHeight;
				}
				return size;
			}
		}

		/// <summary>
		/// Scrolls so that the cell is inside the visible area.
		/// </summary>
		public void EnsureVisible(GfxCell cell)
		{
			if (cell == null)
			{
				return;
			}
			UpdateCanvasSize();
			Rectangle rect = RectangleToControl(cell.AbsoluteBounds);
			rect.Inflate(CANVAS_MARGIN / 2, CANVAS_MARGIN / 2);
			Size sizeClient = ViewSize;
			Point ptScroll = new Point(-base.AutoScrollPosition.X, -base.AutoScrollPosition.Y);
			Point ptNew = ptScroll;
			if (rect.Right > sizeClient.Width)
			{
				ptNew.X += rect.Right - sizeClient.Width;
			}
			if (rect.Left - (ptNew.X - ptScroll.X) < 0)
			{
				ptNew.X = ptScroll.X + rect.Left;
			}
			if (rect.Bottom > sizeClient.Height)
			{
				ptNew.Y += rect.Bottom - sizeClient.Height;
			}
			if (rect.Top - (ptNew.Y - ptScroll.Y) < 0)
			{
				ptNew.Y = ptScroll.Y + rect.Top;
			}
			if (ptNew != ptScroll)
			{
				AutoScrollPosition = new Point(Math.Max(0, ptNew.X), Math.Max(0, ptNew.Y));
			}
		}

		/// <summary>
		/// Repaints everything after the scroll bars moved, then raises Scroll.
		/// </summary>
		protected override void OnScroll(ScrollEventArgs se)
		{
			Invalidate();
			base.OnScroll(se);
		}

		/// <summary>
		/// Mono's ScrollableControl passes the Scroll of either of its scroll bars on as
		/// HorizontalScroll; each bar's Scroll is passed on here with the orientation of that bar
		/// instead, as the framework's control does.
		/// </summary>
		private void PassScrollBarsOnWithOrientation()
		{
			BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
			MethodInfo passOn = typeof(ScrollableControl).GetMethod("HandleScrollEvent", flags);
			foreach (string stBar in new[] { "vscrollbar", "hscrollbar" })
			{
				ScrollBar bar = typeof(ScrollableControl).GetField(stBar, flags)?.GetValue(this) as ScrollBar;
				if (bar != null && passOn != null)
				{
					bar.Scroll -= (ScrollEventHandler)Delegate.CreateDelegate(typeof(ScrollEventHandler), this, passOn);
					bar.Scroll += delegate(object sender, ScrollEventArgs e)
					{
						OnScroll(new ScrollEventArgs(e.Type, e.OldValue, e.NewValue, sender is VScrollBar ? ScrollOrientation.VerticalScroll : ScrollOrientation.HorizontalScroll));
					};
				}
			}
		}

		internal void OnCellGeometryChanged()
		{
			_bCanvasDirty = true;
			Invalidate();
		}

		/// <summary>
		/// The canvas area the visible cells paint into (their display rectangles), from the origin.
		/// </summary>
		internal Rectangle GetCellsExtent()
		{
			Rectangle rect = Rectangle.Empty;
			AddExtent(_cells, ref rect);
			return rect;
		}

		private static void AddExtent(GfxCellCollection cells, ref Rectangle rect)
		{
			foreach (GfxCell cell in cells)
			{
				if (cell.LocalVisible)
				{
					Rectangle r = cell.DisplayRectangle;
					r.Offset(cell.AbsoluteLocation);
					rect = Rectangle.Union(rect, r);
					AddExtent(cell.Cells, ref rect);
				}
			}
		}

		private void UpdateCanvasSize()
		{
			if (_bCanvasDirty)
			{
				_bCanvasDirty = false;
				Rectangle rect = GetCellsExtent();
				_canvasSize = new Size(Math.Max(0, rect.Right) + CANVAS_MARGIN, Math.Max(0, rect.Bottom) + CANVAS_MARGIN);
				ApplyScrollSize();
			}
		}

		private void ApplyScrollSize()
		{
			Size sizeZoomed = new Size((int)Math.Ceiling(_canvasSize.Width * _fZoom), (int)Math.Ceiling(_canvasSize.Height * _fZoom));
			if (AutoScrollMinSize != sizeZoomed)
			{
				AutoScrollMinSize = sizeZoomed;
			}
		}

		#endregion

		#region painting

		/// <summary>
		/// Factor the cells' fonts are scaled by (set by <see cref="GfxEdPrint"/> where needed).
		/// </summary>
		internal float FontScale
		{
			get { return _fFontScale; }
			set
			{
				_fFontScale = value;
				_scaledFonts = null;
			}
		}

		internal Font GetScaledFont(Font font)
		{
			if (_scaledFonts == null)
			{
				_scaledFonts = new Dictionary<Font, Font>();
			}
			Font scaled;
			if (!_scaledFonts.TryGetValue(font, out scaled))
			{
				scaled = new Font(font.FontFamily, font.Size * _fFontScale, font.Style, font.Unit);
				_scaledFonts.Add(font, scaled);
			}
			return scaled;
		}

		/// <summary>
		/// Paints the cells with zoom and scroll applied, and the zoom button.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			UpdateCanvasSize();
			base.OnPaint(e);
			Graphics g = e.Graphics;
			GraphicsState state = g.Save();
			Point ptScroll = base.AutoScrollPosition;
			g.TranslateTransform(ptScroll.X, ptScroll.Y);
			g.ScaleTransform(_fZoom, _fZoom);
			Point ptTopLeft = PointToCanvas(e.ClipRectangle.Location);
			Point ptBottomRight = PointToCanvas(new Point(e.ClipRectangle.Right, e.ClipRectangle.Bottom));
			PaintCells(g, Rectangle.FromLTRB(ptTopLeft.X, ptTopLeft.Y, ptBottomRight.X + 1, ptBottomRight.Y + 1));
			g.Restore(state);
			if (_bZoomButtonVisible)
			{
				Rectangle rect = ZoomButtonRect;
				ControlPaint.DrawButton(g, rect, ButtonState.Normal);
				TextRenderer.DrawText(g, string.Format("{0:0}%", _fZoom * 100), Font, rect, SystemColors.ControlText,
					TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
			}
		}

		/// <summary>
		/// Paints all visible cells in canvas coordinates: the cell layer of every cell, then the
		/// layer above the cells. Parents come before their children.
		/// </summary>
		internal void PaintCells(Graphics g, Rectangle rectClipCanvas)
		{
			PaintEventArgs e = new PaintEventArgs(g, rectClipCanvas);
			PaintLayer(_cells, e, false);
			PaintLayer(_cells, e, true);
		}

		private static void PaintLayer(GfxCellCollection cells, PaintEventArgs e, bool bAbove)
		{
			foreach (GfxCell cell in cells)
			{
				if (cell.LocalVisible)
				{
					if (bAbove)
					{
						cell.PaintAboveCellLayer(e);
					}
					else
					{
						cell.PaintCellLayer(e);
					}
					PaintLayer(cell.Cells, e, bAbove);
				}
			}
		}

		private Rectangle ZoomButtonRect
		{
			get
			{
				Size size = TextRenderer.MeasureText("0000%", Font);
				return new Rectangle(ViewSize.Width - size.Width - 4, 0, size.Width + 4, size.Height + 4);
			}
		}

		private void ShowZoomMenu()
		{
			ContextMenuStrip menu = new ContextMenuStrip();
			foreach (float fLevel in s_afZoomLevels)
			{
				ToolStripMenuItem item = new ToolStripMenuItem(string.Format("{0:0}%", fLevel * 100));
				item.Checked = Math.Abs(fLevel - _fZoom) < 0.001f;
				item.Tag = fLevel;
				item.Click += delegate(object sender, EventArgs e)
				{
					ZoomFactor = (float)((ToolStripMenuItem)sender).Tag;
				};
				menu.Items.Add(item);
			}
			menu.Closed += delegate
			{
				BeginInvoke(new MethodInvoker(menu.Dispose));
			};
			Rectangle rect = ZoomButtonRect;
			menu.Show(this, new Point(rect.Left, rect.Bottom));
		}

		#endregion

		#region mouse

		/// <summary>
		/// Focuses the control and the clicked cell, clicks the cell and changes the selection (Ctrl
		/// toggles, Shift adds, a plain click selects only that cell, a click on no cell deselects
		/// all); then raises MouseDown.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			Focus();
			if (_bZoomButtonVisible && e.Button == MouseButtons.Left && ZoomButtonRect.Contains(e.Location))
			{
				ShowZoomMenu();
				base.OnMouseDown(e);
				return;
			}
			Keys modifiers = ModifierKeys;
			ClickCell(GetSelectableCellAt(PointToCanvas(e.Location)), e.Button, e.Clicks, (modifiers & Keys.Control) != 0, (modifiers & Keys.Shift) != 0);
			base.OnMouseDown(e);
		}

		private void ClickCell(GfxCell cell, MouseButtons button, int nClicks, bool bControl, bool bShift)
		{
			if (button == MouseButtons.Left)
			{
				if (cell == null)
				{
					if (!bControl && !bShift)
					{
						DeselectAll();
						FocusedCell = null;
					}
					return;
				}
				if (nClicks == 1 && !bControl && !bShift)
				{
					cell.RaiseClick();
				}
				BeginSelectionUpdate();
				if (bControl && cell.Selected)
				{
					cell.Selected = false;
				}
				else
				{
					if (!bControl && !bShift)
					{
						DeselectAllBut(cell);
					}
					SelectByUser(cell);
				}
				EndSelectionUpdate();
				FocusedCell = cell;
			}
			else if (button == MouseButtons.Right && cell != null && !cell.Selected)
			{
				BeginSelectionUpdate();
				DeselectAll();
				SelectByUser(cell);
				EndSelectionUpdate();
				FocusedCell = cell;
			}
		}

		private void DeselectAllBut(GfxCell cell)
		{
			bool bSelected = cell.Selected;
			DeselectAll();
			if (bSelected)
			{
				cell.Selected = true;
			}
		}

		/// <summary>
		/// Double-clicks the cell under the pointer, then raises MouseDoubleClick.
		/// </summary>
		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && !(_bZoomButtonVisible && ZoomButtonRect.Contains(e.Location)))
			{
				GfxCell cell = GetSelectableCellAt(PointToCanvas(e.Location));
				if (cell != null)
				{
					cell.RaiseDoubleClick();
				}
			}
			base.OnMouseDoubleClick(e);
		}

		/// <summary>
		/// Tracks the hovered cell, then raises MouseMove.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			SetHoveredCell(GetCellAt(PointToCanvas(e.Location)));
			base.OnMouseMove(e);
		}

		/// <summary>
		/// Clears the hovered cell, then raises MouseLeave.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			SetHoveredCell(null);
			base.OnMouseLeave(e);
		}

		private void SetHoveredCell(GfxCell cell)
		{
			if (cell != _hoveredCell)
			{
				GfxCell old = _hoveredCell;
				_hoveredCell = cell;
				if (old != null)
				{
					old.RaiseMouseLeave();
				}
				if (cell != null)
				{
					cell.RaiseMouseEnter();
				}
			}
		}

		/// <summary>
		/// Scrolls the canvas, then raises MouseWheel.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			UpdateCanvasSize();
			base.OnMouseWheel(e);
			Invalidate();
		}

		#endregion

		#region keyboard

		/// <summary>
		/// The arrow keys (with any modifier) are handled by the control.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			return IsArrowKey(keyData) || base.IsInputKey(keyData);
		}

		/// <summary>
		/// Every character is handled by the control (typing on a cell edits it), so none opens a
		/// menu as its mnemonic.
		/// </summary>
		protected override bool IsInputChar(char charCode)
		{
			return true;
		}

		/// <summary>
		/// True for an arrow key, with any modifier.
		/// </summary>
		internal static bool IsArrowKey(Keys keyData)
		{
			Keys key = keyData & Keys.KeyCode;
			return key == Keys.Up || key == Keys.Down || key == Keys.Left || key == Keys.Right;
		}

		/// <summary>
		/// Raises KeyDown; if no handler marked the key handled, an arrow key moves the focus to the
		/// neighbouring cell (Alt: the alternative neighbour) and selects it (Shift: adds it to the
		/// selection; Ctrl: keeps the selection).
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled)
			{
				return;
			}
			GfxDirection direction;
			switch (e.KeyCode)
			{
				case Keys.Up:
					direction = GfxDirection.Up;
					break;
				case Keys.Down:
					direction = GfxDirection.Down;
					break;
				case Keys.Left:
					direction = GfxDirection.Left;
					break;
				case Keys.Right:
					direction = GfxDirection.Right;
					break;
				default:
					return;
			}
			e.Handled = true;
			GfxCell next = _focusedCell == null ? FindFirstCell(_cells)
				: (_neighborCellHandler != null ? _neighborCellHandler(_focusedCell, direction, e.Alt) : null);
			if (next == null || next.Control != this || !next.Visible || !next.Enabled)
			{
				return;
			}
			BeginSelectionUpdate();
			if (!e.Shift && !e.Control)
			{
				DeselectAll();
			}
			if (!e.Control)
			{
				SelectByUser(next);
			}
			EndSelectionUpdate();
			FocusedCell = next;
			EnsureVisible(next);
		}

		private static GfxCell FindFirstCell(GfxCellCollection cells)
		{
			foreach (GfxCell cell in cells)
			{
				if (cell.LocalVisible && cell.LocalEnabled)
				{
					if (cell.UserCanSelect)
					{
						return cell;
					}
					GfxCell child = FindFirstCell(cell.Cells);
					if (child != null)
					{
						return child;
					}
				}
			}
			return null;
		}

		#endregion
	}
}
