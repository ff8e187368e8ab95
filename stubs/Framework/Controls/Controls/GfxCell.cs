// Stand-in for the absent host framework: a cell of the graphical editor control.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Controls.Controls
{
	/// <summary>
	/// A rectangular element on the canvas of a <see cref="GfxEdControl"/>. Cells form a tree: a
	/// child's <see cref="Location"/> is relative to its parent cell. Derived cells paint themselves
	/// in canvas coordinates (see <see cref="AbsoluteBounds"/>) in two layers.
	/// </summary>
	public class GfxCell
	{
		#region fields

		private GfxEdControl _control;
		private GfxCell _parent;
		private GfxCellCollection _cells;
		private object _tag;
		private GfxCellAttributes _attributes;
		private string _stText = string.Empty;
		private Point _location;
		private Size _size;
		private bool _bLocalVisible = true;
		private bool _bLocalEnabled = true;
		private bool _bSelected;

		#endregion

		#region construction

		/// <summary>
		/// Creates an empty, visible and enabled cell that belongs to no control yet.
		/// </summary>
		public GfxCell()
		{
			_cells = new GfxCellCollection(null, this);
		}

		#endregion

		#region events

		/// <summary>
		/// Raised when the user double-clicks the cell. The sender is the cell.
		/// </summary>
		public event EventHandler DoubleClick;

		/// <summary>
		/// Raised when <see cref="Text"/> changes to a different value, by code or by an inline edit.
		/// </summary>
		public event EventHandler<GfxCellTextChangedEventArgs> TextChanged;

		#endregion

		#region tree

		/// <summary>
		/// The control the cell is shown on, or null while it is not added to one.
		/// </summary>
		public GfxEdControl Control
		{
			get { return _control; }
		}

		/// <summary>
		/// The parent cell, or null for a top-level cell.
		/// </summary>
		public GfxCell Parent
		{
			get { return _parent; }
		}

		/// <summary>
		/// The child cells, painted above this cell.
		/// </summary>
		public GfxCellCollection Cells
		{
			get { return _cells; }
		}

		/// <summary>
		/// True if the cell has child cells.
		/// </summary>
		public bool HasChildren
		{
			get { return _cells.Count > 0; }
		}

		/// <summary>
		/// Free user data; the control also finds cells by it (<see cref="GfxEdControl.GetCellByTag"/>).
		/// </summary>
		public object Tag
		{
			get { return _tag; }
			set
			{
				if (_control != null)
				{
					_control.UnregisterTag(this);
				}
				_tag = value;
				if (_control != null)
				{
					_control.RegisterTag(this);
				}
			}
		}

		internal void SetOwner(GfxEdControl control, GfxCell parent)
		{
			_parent = parent;
			SetControl(control);
		}

		internal void SetControl(GfxEdControl control)
		{
			_control = control;
			foreach (GfxCell cell in _cells)
			{
				cell.SetControl(control);
			}
		}

		#endregion

		#region appearance

		/// <summary>
		/// The shared style (font and colours) of the cell; null uses the control's defaults.
		/// </summary>
		public GfxCellAttributes Attributes
		{
			get { return _attributes; }
			set
			{
				_attributes = value;
				if (_control != null)
				{
					_control.Invalidate();
				}
			}
		}

		/// <summary>
		/// The font from <see cref="Attributes"/>, else the control's font (on a print canvas
		/// scaled where the graphics need it, see <see cref="GfxEdPrint"/>).
		/// </summary>
		public Font Font
		{
			get
			{
				Font font = _attributes != null && _attributes.Font != null ? _attributes.Font
					: (_control != null ? _control.Font : System.Windows.Forms.Control.DefaultFont);
				if (_control != null && _control.FontScale != 1f)
				{
					font = _control.GetScaledFont(font);
				}
				return font;
			}
		}

		/// <summary>
		/// The text colour from <see cref="Attributes"/>, else the control's fore colour.
		/// </summary>
		public Color ForeColor
		{
			get
			{
				if (_attributes != null)
				{
					return _attributes.ForeColor;
				}
				return _control != null ? _control.ForeColor : SystemColors.WindowText;
			}
		}

		/// <summary>
		/// The back colour from <see cref="Attributes"/>, else transparent.
		/// </summary>
		public Color BackColor
		{
			get
			{
				return _attributes != null ? _attributes.BackColor : Color.Transparent;
			}
		}

		/// <summary>
		/// The text of the cell; setting a different value raises <see cref="TextChanged"/>.
		/// </summary>
		public string Text
		{
			get { return _stText; }
			set
			{
				string stNew = value ?? string.Empty;
				if (stNew != _stText)
				{
					_stText = stNew;
					OnTextChanged(new GfxCellTextChangedEventArgs(this, stNew));
				}
			}
		}

		#endregion

		#region geometry

		/// <summary>
		/// Position relative to the parent cell (canvas position for a top-level cell).
		/// </summary>
		public Point Location
		{
			get { return _location; }
			set
			{
				if (_location != value)
				{
					_location = value;
					OnGeometryChanged();
				}
			}
		}

		/// <summary>
		/// Size of the cell.
		/// </summary>
		public Size Size
		{
			get { return _size; }
			set
			{
				if (_size != value)
				{
					_size = value;
					OnGeometryChanged();
				}
			}
		}

		/// <summary>
		/// Location and size, relative to the parent cell.
		/// </summary>
		public Rectangle Bounds
		{
			get { return new Rectangle(_location, _size); }
			set
			{
				Location = value.Location;
				Size = value.Size;
			}
		}

		/// <summary>
		/// X of <see cref="Location"/>.
		/// </summary>
		public int Left
		{
			get { return _location.X; }
		}

		/// <summary>
		/// Y of <see cref="Location"/>.
		/// </summary>
		public int Top
		{
			get { return _location.Y; }
		}

		/// <summary>
		/// Width of <see cref="Size"/>.
		/// </summary>
		public int Width
		{
			get { return _size.Width; }
		}

		/// <summary>
		/// Height of <see cref="Size"/>.
		/// </summary>
		public int Height
		{
			get { return _size.Height; }
		}

		/// <summary>
		/// Position on the canvas: the locations of all parents added up.
		/// </summary>
		public Point AbsoluteLocation
		{
			get
			{
				Point pt = _location;
				for (GfxCell cell = _parent; cell != null; cell = cell._parent)
				{
					pt.Offset(cell._location);
				}
				return pt;
			}
		}

		/// <summary>
		/// The bounds on the canvas.
		/// </summary>
		public Rectangle AbsoluteBounds
		{
			get { return new Rectangle(AbsoluteLocation, _size); }
		}

		/// <summary>
		/// The area the cell paints into, relative to its <see cref="Location"/>; by default its
		/// size joined with the display rectangles of its visible children.
		/// </summary>
		public virtual Rectangle DisplayRectangle
		{
			get
			{
				Rectangle rect = new Rectangle(Point.Empty, _size);
				foreach (GfxCell cell in _cells)
				{
					if (cell.LocalVisible)
					{
						Rectangle r = cell.DisplayRectangle;
						r.Offset(cell._location);
						rect = Rectangle.Union(rect, r);
					}
				}
				return rect;
			}
		}

		/// <summary>
		/// The size the cell would like to have; by default its current size.
		/// </summary>
		public virtual Size PreferredSize
		{
			get { return _size; }
		}

		private void OnGeometryChanged()
		{
			if (_control != null)
			{
				_control.OnCellGeometryChanged();
			}
		}

		#endregion

		#region state

		/// <summary>
		/// The cell's own visibility flag.
		/// </summary>
		public bool LocalVisible
		{
			get { return _bLocalVisible; }
			set
			{
				if (_bLocalVisible != value)
				{
					_bLocalVisible = value;
					OnGeometryChanged();
				}
			}
		}

		/// <summary>
		/// True if the cell and all its parents are visible.
		/// </summary>
		public bool Visible
		{
			get { return _bLocalVisible && (_parent == null || _parent.Visible); }
		}

		/// <summary>
		/// The cell's own enabled flag; a disabled cell takes no clicks and no focus.
		/// </summary>
		public bool LocalEnabled
		{
			get { return _bLocalEnabled; }
			set { _bLocalEnabled = value; }
		}

		/// <summary>
		/// True if the cell and all its parents are enabled.
		/// </summary>
		public bool Enabled
		{
			get { return _bLocalEnabled && (_parent == null || _parent.Enabled); }
		}

		/// <summary>
		/// Selection state; the control raises <see cref="GfxEdControl.SelectionChanged"/> on a change.
		/// </summary>
		public bool Selected
		{
			get { return _bSelected; }
			set
			{
				if (_bSelected != value)
				{
					_bSelected = value;
					if (_control != null)
					{
						_control.OnCellSelectionChanged();
					}
				}
			}
		}

		/// <summary>
		/// True if the cell is the control's <see cref="GfxEdControl.FocusedCell"/> and the control
		/// (or a control inside it) has the keyboard focus.
		/// </summary>
		public bool Focused
		{
			get { return _control != null && _control.FocusedCell == this && _control.ContainsFocus; }
		}

		/// <summary>
		/// True if the user may move the cell.
		/// </summary>
		public virtual bool UserCanMove
		{
			get { return false; }
		}

		/// <summary>
		/// True if the user may resize the cell.
		/// </summary>
		public virtual bool UserCanResize
		{
			get { return false; }
		}

		/// <summary>
		/// True if the user may select and focus the cell by mouse or keyboard.
		/// </summary>
		public virtual bool UserCanSelect
		{
			get { return true; }
		}

		#endregion

		#region painting

		/// <summary>
		/// Repaints the cell at once.
		/// </summary>
		public void Refresh()
		{
			if (_control != null)
			{
				_control.Invalidate();
				_control.Update();
			}
		}

		/// <summary>
		/// Paints the cell's own content. The graphics work in canvas coordinates.
		/// </summary>
		protected virtual void OnPaintCellLayer(PaintEventArgs e)
		{
		}

		/// <summary>
		/// Paints over all cells (focus, hover, drop marks), after the cell layer of every cell.
		/// </summary>
		protected virtual void OnPaintAboveCellLayer(PaintEventArgs e)
		{
		}

		internal void PaintCellLayer(PaintEventArgs e)
		{
			OnPaintCellLayer(e);
		}

		internal void PaintAboveCellLayer(PaintEventArgs e)
		{
			OnPaintAboveCellLayer(e);
		}

		#endregion

		#region input

		/// <summary>
		/// Called when the mouse pointer enters the cell.
		/// </summary>
		protected virtual void OnMouseEnter(EventArgs e)
		{
		}

		/// <summary>
		/// Called when the mouse pointer leaves the cell.
		/// </summary>
		protected virtual void OnMouseLeave(EventArgs e)
		{
		}

		/// <summary>
		/// Called when the user clicks the cell (without Ctrl or Shift), before the click changes
		/// the selection.
		/// </summary>
		protected virtual void OnClick(EventArgs e)
		{
		}

		/// <summary>
		/// Called when the user double-clicks the cell; raises <see cref="DoubleClick"/>.
		/// </summary>
		protected virtual void OnDoubleClick(EventArgs e)
		{
			if (DoubleClick != null)
			{
				DoubleClick(this, e);
			}
		}

		/// <summary>
		/// Called after <see cref="Text"/> changed; raises <see cref="TextChanged"/> and the control's
		/// <see cref="GfxEdControl.CellChanged"/>.
		/// </summary>
		protected virtual void OnTextChanged(GfxCellTextChangedEventArgs e)
		{
			if (TextChanged != null)
			{
				TextChanged(this, e);
			}
			if (_control != null)
			{
				_control.OnCellChanged(this);
			}
		}

		internal void RaiseMouseEnter()
		{
			OnMouseEnter(EventArgs.Empty);
		}

		internal void RaiseMouseLeave()
		{
			OnMouseLeave(EventArgs.Empty);
		}

		internal void RaiseClick()
		{
			OnClick(EventArgs.Empty);
		}

		internal void RaiseDoubleClick()
		{
			OnDoubleClick(EventArgs.Empty);
		}

		#endregion
	}
}
