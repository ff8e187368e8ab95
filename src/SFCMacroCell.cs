/*
 * Draws an SFC macro as a stacked three-layer box with a pin above and below it, colored by
 * selection, online activity and change tracking, and acts as a drop target for toolbox items.
 * Online activity comes from variable references supplied through AddOnlineVarRef. It is
 * recomputed on every cell-layer paint, and OnlineActive returns the result of the last paint.
 * GetNeighborCell handles keyboard navigation. GetDropPosition, AcceptDropAt, Contains and
 * PaintDropPositions together decide and show where dragged items may land.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using PELTELOR.ElreVia.ToolBox;
using PELTELOR.ElreVia.Controls;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.InputAssistant;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Online;
using PELTELOR.ElreVia.OnlineWin;
using PELTELOR.ElreVia.EditorControl;
using PELTELOR.ElreVia.POUEditorControl;
using PELTELOR.ElreVia.Core.Online;

using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.SFCEditor
{
	public class SFCMacroCell : SFCCell, ISFCDropCell
	{
		private int _nYOffset;					// space between top border and upper pin
		private int _nLowerPinHeight;			// length of lower pin
		/// <summary>
		/// Horizontal offset from the cell's left edge, shared by both pins and by LineX.
		/// </summary>
		private int _nTopPinXOffset;			// top pin

		/// <summary>
		/// References checked by UpdateOnlineActive, filled through AddOnlineVarRef and emptied by
		/// ClearOnlineVarRefs.
		/// </summary>
		private LList<PELTELOR.ElreVia.Core.Online.IOnlineVarRef> _varRefs = new LList<PELTELOR.ElreVia.Core.Online.IOnlineVarRef>();

		public void ClearOnlineVarRefs()
		{
			_varRefs.Clear();
		}

		public void AddOnlineVarRef(PELTELOR.ElreVia.Core.Online.IOnlineVarRef onlinevarref)
		{
			_varRefs.Add(onlinevarref);
		}

		public SFCMacroCell(SFCGfxAdapter adapter) : base(adapter)
		{
		}

		public int YOffset
		{
			get { return _nYOffset; }
			set { _nYOffset = value; }
		}

		public int TopPinXOffset
		{
			get { return _nTopPinXOffset; }
			set { _nTopPinXOffset = value; }
		}
		
		public int LowerPinHeight
		{
			get { return _nLowerPinHeight; }
			set { _nLowerPinHeight = value; }
		}

		/// <summary>
		/// Relative to the cell origin, extended up by YOffset and down by LowerPinHeight, with the
		/// shadow width added only when a debug area is shown. For example, width 100, height 40,
		/// YOffset 10 and LowerPinHeight 10 with debug off give (0, -10, 100, 60).
		/// </summary>
		public override Rectangle LayoutRectangle
		{
			get
			{
				return new Rectangle(0, -YOffset,
					Width + (DebugRect.Width > 0 ? SHADOW_WIDTH + DebugRect.Width : 0),
					Height + YOffset + LowerPinHeight);
			}
		}
		/// <summary>
		/// Unlike the layout rectangle, this always includes SHADOW_WIDTH, and it is merged with
		/// the children's area.
		/// </summary>
		public override Rectangle DisplayRectangle
		{
			get
			{
				Rectangle rectChildren = DisplayRectangleChildren;
				int xDisplay = Width + SHADOW_WIDTH + DebugRect.Width;
				int yDisplay = Height + LowerPinHeight + YOffset;
				return Rectangle.Union(new Rectangle(0, -YOffset, xDisplay, yDisplay), rectChildren);
			}
		}

		/// <summary>
		/// The debug area sits right of the box, past the shadow. With debug mode off it has zero
		/// size, so layout and display add nothing for it.
		/// </summary>
		protected override Rectangle DebugRect
		{
			get
			{
				if (Adapter.DebugMode)
				{
					Rectangle rect = base.DebugRect;
					return new Rectangle(AbsoluteBounds.Right + SHADOW_WIDTH, AbsoluteBounds.Top, rect.Width, rect.Height);
				}
				else
					return new Rectangle(AbsoluteBounds.Right + SHADOW_WIDTH, AbsoluteBounds.Top, 0, 0);
			}
		}
		public override Size PreferredSize
		{
			get { return base.Size; }
		}
		public override bool UserCanMove
		{
			get { return true; }
		}
		public override bool UserCanResize
		{
			get { return false; }
		}
		public override bool UserCanSelect
		{
			get { return true; }
		}

		public override SFCTextCell GetInputAssistantTargetCell()
		{
			return null;
		}

		/// <summary>
		/// Up goes to the parent with bAlternative, otherwise to the predecessor, using cell index
		/// 1 when that is a sibling. Down goes to the parent's successor with bAlternative,
		/// otherwise to the element's name cell. Other directions and missing targets give null.
		/// </summary>
		public override GfxCell GetNeighborCell(GfxDirection direction, bool bAlternative)
		{
				if (direction == GfxDirection.Up)
				{
					if (bAlternative)
					{
						ISFCElement parent = FindParent(Item);
						if (parent != null)
							return Adapter.GetCell(parent.Id, 0);
					}
					else
					{
						bool bSibling = false;
						ISFCElement predecessor = FindPredecessor(Item, out bSibling);
						if (predecessor != null)
							return Adapter.GetCell(predecessor.Id, bSibling ? 1 : 0);
					}
				}
				else if (direction == GfxDirection.Down)
				{
					if (bAlternative)
					{
						ISFCElement parent = FindParent(Item);
						if (parent != null)
						{
							ISFCElement Succ = FindSuccessor(parent);
							if (Succ != null)
								return Adapter.GetCell(Succ.Id, 0);
						}
					}
					else
					{
						ISFCElement element = Adapter.Implementation.GetElement(ItemId);
						return Adapter.GetCell(element.Name.Id, 0);
					}
				}
			return null;
		}

		protected override void OnPaintCellLayer(PaintEventArgs e)
		{
			base.OnPaintCellLayer (e);

			PaintDebugInfo(e);

			// online
			UpdateOnlineActive();

			// Colors
			Color color = Selected ? (OnlineActive ? ActiveSelectionColor : SelectionFaceColor) : (OnlineActive ? OnlineActiveColor : ForeColor);
			Color colorShadow = ControlPaint.Dark(color);

			// Both pins share this x, TopPinXOffset to the right of the cell's left edge.
			int xLeft = AbsoluteBounds.Left + TopPinXOffset;

			// upper and lower pin
			Rectangle rectFace = AbsoluteMacroRect;
			using (Pen penPin = new Pen(Color.Black))
			{
				e.Graphics.DrawLine(penPin, new Point(xLeft, rectFace.Top - YOffset),
					new Point(xLeft, rectFace.Top));
				e.Graphics.DrawLine(penPin, new Point(xLeft, rectFace.Bottom),
					new Point(xLeft, rectFace.Bottom + LowerPinHeight));
			}

			// macro cell
			using (Brush brushFace = new SolidBrush(color))
			{
				using (Pen penShadow = new Pen(colorShadow))
				{
					// Three filled, outlined copies of the box are drawn, each one half a shadow
					// width further up-left, so the dark outlines of the earlier copies show as a
					// stacked edge. For example, SHADOW_WIDTH 4 and bounds (0,0,100,40) give faces
					// at (4,4), (2,2) and (0,0), each 96 by 36.
					rectFace.Width -= SHADOW_WIDTH;
					rectFace.Height -= SHADOW_WIDTH;
					rectFace.Offset(SHADOW_WIDTH, SHADOW_WIDTH);
					e.Graphics.FillRectangle(brushFace, rectFace);
					e.Graphics.DrawRectangle(penShadow, rectFace);
					rectFace.Offset(-SHADOW_WIDTH/2, -SHADOW_WIDTH/2);
					e.Graphics.FillRectangle(brushFace, rectFace);
					e.Graphics.DrawRectangle(penShadow, rectFace);
					rectFace.Offset(-SHADOW_WIDTH/2, -SHADOW_WIDTH/2);
					e.Graphics.FillRectangle(brushFace, rectFace);
					e.Graphics.DrawRectangle(penShadow, rectFace);
				}			
			}

			if (Selected)
			{
				// The selection frame is drawn inside the front face. Its pen width is rounded
				// down to an even number; for example, SHADOW_WIDTH 5 gives width 4.
				rectFace.Inflate(-SHADOW_WIDTH/2, -SHADOW_WIDTH/2);
				using (Pen penSelectionFrame = new Pen(colorShadow, 2 * (SHADOW_WIDTH / 2)))
				{
					e.Graphics.DrawRectangle(penSelectionFrame, rectFace);
				}
			}

			// Transparent means no tracking flag is set; otherwise the first set flag wins, in the
			// order added, deleted, changed, accepted. The frame follows rectFace, including any
			// shrinking from the selection step above.
			Color colMarking = Color.Transparent;
			if (_bAdded)
				colMarking = Color.Green;
			else if (_bDeleted)
				colMarking = Color.Blue;
			else if (_bChanged)
				colMarking = Color.Red;
			else if (_bAccepted)
				colMarking = Color.Gold;
			if (colMarking != Color.Transparent)
			{
				using (Pen penMarking = new Pen(colMarking, 3))
				{
					Rectangle rectMarking = rectFace;
					rectMarking.Inflate(1, 1);
					e.Graphics.DrawRectangle(penMarking, rectMarking);
				}
			}
		}

		protected override void OnPaintAboveCellLayer(PaintEventArgs e)
		{
			base.OnPaintAboveCellLayer (e);

			// dynamic focus rectangle
			if (Focused)
			{
				Rectangle rectFocus = AbsoluteMacroRect;
				// Places the focus rectangle inside the front face. For example, SHADOW_WIDTH 4
				// and bounds (0,0,100,40) give (6,6,86,26).
				rectFocus.Inflate(-SHADOW_WIDTH - SHADOW_WIDTH / 2, -SHADOW_WIDTH - SHADOW_WIDTH / 2);
				rectFocus.Width -= SHADOW_WIDTH/2;
				rectFocus.Height -= SHADOW_WIDTH / 2;
				ControlPaint.DrawFocusRectangle(e.Graphics, rectFocus);
			}

			// During a drag, the adapter's stored drop point is used; for a hanging drop, the live
			// mouse position is converted to canvas coordinates.
			if (Adapter.DraggedObject != null)
			{
				PaintDropPositions(e, Adapter.DraggedObject, Adapter.DropPoint);
			}
			else if (Adapter.HangingDropStartCell != null)
			{
				Point pt = Adapter.Control.PointToClient(Control.MousePosition);
				Point ptCanvas = Adapter.Control.PointToCanvas(pt);
				PaintDropPositions(e, Adapter.HangingDropItem, ptCanvas);
			}
		} 

		/// <summary>
		/// Same as AbsoluteBounds; painting and focus both go through it.
		/// </summary>
		private Rectangle AbsoluteMacroRect
		{
			get { return AbsoluteBounds; }
		}

		/// <summary>
		/// Result of the last UpdateOnlineActive call, which runs on each cell-layer paint.
		/// </summary>
		private bool _bOnlineActive;

		public override bool OnlineActive
		{
			get { return _bOnlineActive; }
		}

		#region Online related Members

		/// <summary>
		/// Sets the flag as soon as any reference reports active and stops there; with no
		/// references, the flag stays false.
		/// </summary>
		private bool UpdateOnlineActive()
		{
			_bOnlineActive = false;
			foreach (PELTELOR.ElreVia.Core.Online.IOnlineVarRef onlinevarref in _varRefs)
			{
				if(OnlineVarRefActive(onlinevarref))
				{
					_bOnlineActive = true;
					break;
				}
			}
			return _bOnlineActive;
		}		
	
		#endregion

		/// <summary>
		/// The connection line runs at the pin x from the top of the upper pin, through the box, to
		/// the end of the lower pin.
		/// </summary>
		public override int LineX
		{
			get { return TopPinXOffset; }
		}

		public override int LineY
		{
			get { return -YOffset; }
		}
		public override int LineHeight
		{
			get { return YOffset + Height + LowerPinHeight; }
		}

		#region drag drop
		public Pos GetDropPosition(object objectToDrop, Point p)
		{
			if (objectToDrop != null)
			{
				Rectangle rect;
				if (AcceptDropAt(objectToDrop, Pos.BeforeElement))
				{
					if (Contains(Pos.BeforeElement, p, out rect))
						return Pos.BeforeElement;
				}
				if (AcceptDropAt(objectToDrop, Pos.AfterElement))
				{
					if (Contains(Pos.AfterElement, p, out rect))
						return Pos.AfterElement;
				}
			}
			return Pos.None;
		}
		/// <summary>
		/// Steps, transitions, macros, jumps and step-transitions may go before the macro, and
		/// after it only when nothing follows or the follower is not a sibling. Branches and all
		/// other kinds are refused.
		/// </summary>
		public bool AcceptDropAt(object o, Pos pos)
		{
			if (o is IToolBoxItem)
			{
				AbstractSFCToolBoxItem item = o as AbstractSFCToolBoxItem;
				if (item != null)
				{
					KindOfToolBoxItem kind = item.KindOf;
					if (kind == KindOfToolBoxItem.Step || kind == KindOfToolBoxItem.Transition ||
						kind == KindOfToolBoxItem.Macro || kind == KindOfToolBoxItem.Jump ||
						kind == KindOfToolBoxItem.StepTransition)
					{
						if (pos == Pos.BeforeElement)
							return true;
						else if (pos == Pos.AfterElement)
						{
							// no more elements behind this & no NextTransition
							bool bSibling;
							ISFCElement nextElement = FindSuccessor(this.Item, out bSibling);
							if (nextElement == null || !bSibling)
								return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Grey marks accepted positions and green marks the one under dropPoint, which is also
		/// recorded as the hovered cell. The salmon hanging-drop marker follows whichever position
		/// the drop started at.
		/// </summary>
		public void PaintDropPositions(PaintEventArgs e, object dropObj, Point dropPoint)
		{
			Rectangle rect;
			bool bHit;
			Brush brush;

			if (AcceptDropAt(dropObj, Pos.BeforeElement))
			{
				bHit = Contains(Pos.BeforeElement, dropPoint, out rect);
				brush = Brushes.LightGray;
				if (bHit)
				{
					brush = Brushes.LightGreen;
					rect.Inflate(1, 1);
					Adapter.HoveredSpecialCell = this;
				}
				e.Graphics.FillRectangle(brush, rect);
				e.Graphics.DrawRectangle(Pens.Black, rect);
			}
			if (AcceptDropAt(dropObj, Pos.AfterElement))
			{
				bHit = Contains(Pos.AfterElement, dropPoint, out rect);
				brush = Brushes.LightGray;
				if (bHit)
				{
					brush = Brushes.LightGreen;
					rect.Inflate(1, 1);
					Adapter.HoveredSpecialCell = this;
				}
				e.Graphics.FillRectangle(brush, rect);
				e.Graphics.DrawRectangle(Pens.Black, rect);
			}

			if (Adapter.HangingDropStartCell == this)
			{
				rect = Rectangle.Empty;
				bHit = false;
				if (Adapter.HangingDropStartPos == Pos.BeforeElement)
				{
					bHit = Contains(Pos.BeforeElement, dropPoint, out rect);
				}
				else if (Adapter.HangingDropStartPos == Pos.AfterElement)
				{
					bHit = Contains(Pos.AfterElement, dropPoint, out rect);
				}
				
				brush = Brushes.Salmon;
				if (bHit)
				{
					rect.Inflate(1, 1);
				}
				e.Graphics.FillRectangle(brush, rect);
				e.Graphics.DrawRectangle(Pens.Black, rect);
			}
		}

		/// <summary>
		/// Hit areas are GridSize wide, centred on the pin x, and given in canvas coordinates; r is
		/// filled even when the point misses.
		/// </summary>
		public bool Contains(Pos position, Point p, out Rectangle r)
		{
			r = new Rectangle();
			Rectangle rect = AbsoluteBounds;
			int x, y;
			switch (position)
			{
			case Pos.BeforeElement:
				//If the display of macro can be changed, the drag area should be changed too, e.g. margin or two lines.
				r.Location = new Point(rect.Location.X + LineX - Adapter.GridSize / 2, rect.Location.Y - YOffset);
				r.Height = YOffset;
				r.Width = Adapter.GridSize;
				r = ExtentToPredecesssor(r);
				// When ExtentToPredecesssor leaves no height, the area gets half a grid of height
				// and is moved up by half a grid when YOffset is 0. For example, GridSize 20 gives
				// a 10-pixel band raised 10 pixels.
				if (r.Height == 0)
				{
					if(YOffset == 0)
					{
						r.Offset(0, -Adapter.GridSize / 2);
					}
					r.Height = Adapter.GridSize/2;
				}
				
				break;
			case Pos.AfterElement:
				// The After area starts at the box bottom, covering the start of the lower pin,
				// and is GridSize minus one pixel tall.
				x = rect.Location.X + LineX - Adapter.GridSize / 2;
				y = rect.Bottom;
				r.Location = new Point(x, y);
				r.Height = Adapter.GridSize - 1;
				r.Width = Adapter.GridSize; 
				break;
			default:
				return false;
			}
			return r.Contains(p);
		}
	   #endregion
	}
}
