/*
 * Draws an SFC branch as a vertical line with an upper and a lower horizontal connector and one
 * vertical pin per segment, and acts as a drop target for toolbox items. Parallel branches draw
 * each connector as a double line. A layout pass feeds in the geometry through the setters and
 * through paired AddSegmentPosition and AddSegmentHeight calls made after ClearSegmentInfo. The
 * paint and hit-test members then read those stored values together with AbsoluteBounds and the
 * adapter's settings. OnPaintCellLayer draws the lines and OnPaintAboveCellLayer overlays the
 * focus and drop markers. GetDropPosition, AcceptDropAt and Contains together decide where a
 * dragged item may land.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.ToolBox;
using PELTELOR.ElreVia.Controls;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.InputAssistant;
using PELTELOR.ElreVia.Core.Online;

using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.SFCEditor
{
	public class SFCBranchCell : SFCCell, ISFCDropCell
	{
		/// <summary>
		/// Horizontal padding added on both sides of the bounding boxes and to LineX, fixed at 5
		/// pixels.
		/// </summary>
		private int _nMargin = 5;

		private int _nYOffsetTop;		// distance of upper horizontal line to cell
		private int _nPinLen;			// vertical length of pins below upper horizontal line and above lower horizontal line
		private int _nPinLenLast;		// vertical length of last pin of branch segments
		private int _nXOffset;			// distance of vertical line to cell
		private int _nXEndUpper;		// right end of upper horizontal line
		private int _nXEndLower;		// right end of lower horizontal line
		private int _nHeight;			// total vertical length of the branch
		private int _nWidth;			// width of 'the container with pins', vertical width of all segments and and the space between, whole horizontal extension
		private bool _bParallel;		// branch is parallel

		/// <summary>
		/// Segment x positions, relative to the branch's left end, kept index-aligned with
		/// _listSegmentHeight. Painting reads the height list at every position index, so that list
		/// must hold at least as many entries.
		/// </summary>
		private LList<int> _listSegmentPos = new LList<int>();
		/// <summary>
		/// Segment end y, relative to the cell top. A value of zero or less sets the end to the
		/// lower connector, so no lower pin length remains for that segment.
		/// </summary>
		private LList<int> _listSegmentHeight = new LList<int>();

		public SFCBranchCell(SFCGfxAdapter adapter) : base(adapter)
		{
		}

		public bool Parallel
		{
			get { return _bParallel; }
			set { _bParallel = value; }
		}
		/// <summary>
		/// Spacing used for a parallel branch's double lines: each line sits this many pixels above
		/// and below the connector's y.
		/// </summary>
		public int ParallelYOffset
		{
			get
			{
				return Adapter.PixelSize;
			}
		}
		public int YOffsetTop
		{
			get { return _nYOffsetTop; }
			set { _nYOffsetTop = value; }
		}
		public int PinLen
		{
			get { return _nPinLen; }
			set { _nPinLen = value; }
		}
		public int PinLenLast
		{
			get { return _nPinLenLast; }
			set { _nPinLenLast = value; }
		}
		public int XOffset
		{
			set { _nXOffset = value; }
		}
		public int XEndUpper
		{
			set { _nXEndUpper = value; }
		}
		public int XEndLower
		{
			set { _nXEndLower = value; }
		}
		public int LayoutHeight
		{
			get { return _nHeight; }
			set { _nHeight = value; }
		}
		public int LayoutWidth
		{
			set { _nWidth = value; }
		}
		/// <summary>
		/// Relative to the cell origin, it starts _nXOffset to the left and _nYOffsetTop above. For
		/// example, XOffset 20, YOffsetTop 10, width 150, height 200 and no debug area give (-20,
		/// -10, 150, 200).
		/// </summary>
		public override Rectangle LayoutRectangle
		{
			get { return new Rectangle(-_nXOffset, -_nYOffsetTop, _nWidth + DebugRect.Width, _nHeight); }
		}
		/// <summary>
		/// Same origin as LayoutRectangle but one pixel wider, and merged with the children's
		/// display area.
		/// </summary>
		public override Rectangle DisplayRectangle
		{
			get
			{
				Rectangle rectChildren = DisplayRectangleChildren;
				int xDisplay = _nWidth + 1 + DebugRect.Width;
				int yDisplay = _nHeight;
				return Rectangle.Union(new Rectangle(-_nXOffset, -_nYOffsetTop, xDisplay, yDisplay), rectChildren);
			}
		}
		/// <summary>
		/// Reports the current size, so the preferred size always equals the existing one.
		/// </summary>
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

		/// <summary>
		/// Call once per segment during layout, in the same order as AddSegmentHeight.
		/// </summary>
		public void AddSegmentPosition(int nPos)
		{
			_listSegmentPos.Add(nPos);
		}
		public void AddSegmentHeight(int nHeight)
		{
			_listSegmentHeight.Add(nHeight);
		}
		/// <summary>
		/// Clears both lists together so their indexes stay aligned; call this before adding a new
		/// layout's segments.
		/// </summary>
		public void ClearSegmentInfo()
		{
			_listSegmentPos.Clear();
			_listSegmentHeight.Clear();
		}

		public override SFCTextCell GetInputAssistantTargetCell()
		{
			return null;
		}

		/// <summary>
		/// Up goes to the predecessor, or with bAlternative first to the parent, using cell index 1
		/// when the predecessor is a sibling. Down goes to this item's cell 1 with bAlternative,
		/// otherwise to the first element of the first segment. Left goes to the element's name
		/// cell, and every other case gives null.
		/// </summary>
		public override GfxCell GetNeighborCell(GfxDirection direction, bool bAlternative)
		{
			switch (direction)
			{
			case GfxDirection.Up:
				if (bAlternative)
				{
					ISFCElement parent = FindParent(Item);
					if (parent != null)
						return Adapter.GetCell(parent.Id, 0);
					else
					{
						bool bSibling = false;
						ISFCElement predecessor = FindPredecessor(Item, out bSibling);
						if (predecessor != null)
							return Adapter.GetCell(predecessor.Id, bSibling ? 1 : 0);
					}
				}
				else
				{
					bool bSibling = false;
					ISFCElement predecessor = FindPredecessor(Item, out bSibling);
					if (predecessor != null)
						return Adapter.GetCell(predecessor.Id, bSibling ? 1 : 0);
				}
				break;
			case GfxDirection.Down:
				if (bAlternative)
					return Adapter.GetCell(ItemId, 1);
				else
				{
					// Falls through to null when the item is not a branch, has no segments, or its
					// first segment is empty.
					ISFCBranch branch = Adapter.Implementation.GetElement(ItemId) as ISFCBranch;
					if (branch != null && branch.SegmentCount > 0)
					{
						ISFCSegment segment = branch.GetSegment(0);
						if (segment.Count > 0)
						{
							ISFCElement element = segment.GetElement(0);
							return Adapter.GetCell(element.Id, 0);
						}
					}
				}
				break;
			case GfxDirection.Left:
				ISFCElement branchElement = Adapter.Implementation.GetElement(ItemId);
				return Adapter.GetCell(branchElement.Name.Id, 0);
			}
			return null;
		}

		protected override void OnPaintAboveCellLayer(PaintEventArgs e)
		{
			base.OnPaintAboveCellLayer (e);

			// dynamic focus rectangle
			if (Focused)
			{
				Rectangle rectFocus = AbsoluteBounds;
				// Widened by two pixels horizontally only.
				rectFocus.Inflate(2, 0);
				ControlPaint.DrawFocusRectangle(e.Graphics, rectFocus);
			}

			// During a drag, the adapter's stored drop point is used. For a hanging drop without a
			// drag object, the live mouse position is converted from screen to client to canvas
			// coordinates instead.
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

		protected override void OnPaintCellLayer(PaintEventArgs e)
		{
			base.OnPaintCellLayer (e);

			PaintDebugInfo(e);

			Color colContactFrame = Color.Black;

			Color colSelection = SelectionFaceColor;
			
			// Bottom of the layout area, which starts YOffsetTop above Top. For example, Top 50,
			// YOffsetTop 10 and height 200 give yBottom 240.
			int yBottom = AbsoluteBounds.Top + _nHeight - YOffsetTop;
			// xRight works out to AbsoluteBounds.Left, where the vertical line sits. For example,
			// Left 100 and XOffset 20 give xLeft 80 and xRight 100, and XEndUpper 150 then gives
			// xUpper 230.
			int xLeft = AbsoluteBounds.Left - _nXOffset;

			int xRight = xLeft + _nXOffset;
			int xUpper = xLeft + _nXEndUpper;
			int xLower = xLeft + _nXEndLower;

			// The upper connector sits one pin length below the top and the lower connector one
			// pin length above yBottom. By default, segment pins start at the upper connector and
			// run one more pin length down.
			int yTopUpper = AbsoluteBounds.Top + _nPinLen;
			int yTopLower = yBottom - _nPinLen;
			int yTopSegment = yTopUpper;
			int yBottomSegment = yTopUpper + _nPinLen;
			int yBottomLower = yTopLower;
			
			if (Selected)
			{
				Rectangle rectFill = AbsoluteBounds;
				// Grows one pixel left and right but shrinks one pixel at top and bottom.
				rectFill.Inflate(1, -1);
				using (Brush brush = new SolidBrush(colSelection))
				{
					e.Graphics.FillRectangle(brush, rectFill);
				}
			}

			int nPinPixelSize = ParallelYOffset;
			// The change-tracking color applies only to pens built from color. The first set flag
			// wins, in the order added, deleted, changed, accepted. Lines drawn with penContact
			// stay black.
			Color color = colContactFrame;
			if (_bAdded)
				color = Color.Green;
			else if (_bDeleted)
				color = Color.Blue;
			else if (_bChanged)
				color = Color.Red;
			else if (_bAccepted)
				color = Color.Gold;

			using (Pen penContact = new Pen(colContactFrame))
			{
				// vertical line at left end of branch cell
				e.Graphics.DrawLine(penContact, new Point(xRight, AbsoluteBounds.Top - _nYOffsetTop), new Point(xRight, AbsoluteBounds.Bottom));

				// upper and lower pins or parallel pins
				{
					if (Parallel)
					{
						// The left lower pin is skipped only when the lower line does not reach
						// right of the vertical line, segments exist, and the first segment's
						// height is zero or less.
						if (xLower > xRight || _listSegmentHeight.Count <= 0 || _listSegmentHeight[0] > 0)		// draw left lower pin
						{
							// Parallel form: short black ticks at the connector ends span both
							// lines, and each connector is drawn twice, ParallelYOffset above and
							// below its y.
							e.Graphics.DrawLine(penContact, new Point(xRight, yBottom - _nPinLen - nPinPixelSize), 
								new Point(xRight, yBottom));
							e.Graphics.DrawLine(penContact, new Point(xUpper, yTopUpper - nPinPixelSize), 
								new Point(xUpper, yTopUpper + nPinPixelSize));
							e.Graphics.DrawLine(penContact, new Point(xLower, yTopLower - nPinPixelSize), 
								new Point(xLower, yTopLower + nPinPixelSize));
							using (Pen pen = new Pen(color))
							{
								e.Graphics.DrawLine(pen, new Point(xRight, yTopLower - nPinPixelSize),
									new Point(xLower, yTopLower - nPinPixelSize));
								e.Graphics.DrawLine(pen, new Point(xRight, yTopLower + nPinPixelSize),
									new Point(xLower, yTopLower + nPinPixelSize));
							}
						}

						using (Pen pen = new Pen(color))
						{
							// draw upper pins
							e.Graphics.DrawLine(pen, new Point(xRight, yTopUpper - nPinPixelSize),
								new Point(xUpper, yTopUpper - nPinPixelSize));
							e.Graphics.DrawLine(pen, new Point(xRight, yTopUpper + nPinPixelSize),
								new Point(xUpper, yTopUpper + nPinPixelSize));
						}

						// In the parallel form, segment pins start below the upper double line and
						// end above the lower one rather than at their centres.
						yTopSegment += nPinPixelSize;
						yBottomLower -= nPinPixelSize;		
					}
					else
					{
						using (Pen pen = new Pen(color))
						{
							if (xLower > xRight || _listSegmentHeight.Count <= 0 || _listSegmentHeight[0] > 0)		// draw left lower pin
							{
								e.Graphics.DrawLine(pen, new Point(xRight, yBottom - _nPinLen), new Point(xRight, yBottom));
								e.Graphics.DrawLine(pen, new Point(xRight, yTopLower), new Point(xLower, yTopLower));
							}
							// draw upper pin
							e.Graphics.DrawLine(pen, new Point(xRight, yTopUpper), new Point(xUpper, yTopUpper));
						}
					}
				}

				// The upper part of each pin runs down from the upper connector, and the last
				// segment uses PinLenLast instead of PinLen. The lower part runs from the segment
				// end to the lower connector and is drawn only for segments at or left of the
				// lower line's right end.
				for (int i = 0; i < _listSegmentPos.Count; i++)							// draw segment pins
				{
					int xSegment = xLeft + _listSegmentPos[i];
					int ySegmentEnd = _listSegmentHeight[i];
					if (ySegmentEnd > 0)
						ySegmentEnd += AbsoluteBounds.Top;
					else
						ySegmentEnd = yBottomLower;

					if (i == _listSegmentPos.Count - 1)
						yBottomSegment = yTopUpper + _nPinLenLast;

					e.Graphics.DrawLine(penContact, new Point(xSegment, yTopSegment), new Point(xSegment, yBottomSegment));
					if (xSegment <= xLower)
						e.Graphics.DrawLine(penContact, new Point(xSegment, ySegmentEnd), new Point(xSegment, yBottomLower));
				}
			}
		}

		/// <summary>
		/// Area below the cell that holds the segments, starting two pixels above the cell bottom
		/// and padded by the margin on both sides. For example, height 200, base height 20 and
		/// PinLen 10 give a height of 166.
		/// </summary>
		public override Rectangle BoundingBoxWithSubelements
		{
			get
			{
				Rectangle rect = AbsoluteBounds;
				return new Rectangle(new Point(rect.X - _nXOffset - _nMargin, rect.Bottom - 2),
					new Size(_nWidth + 2 * _nMargin, _nHeight - base.Height - _nPinLen - 4));
			}
		}
		/// <summary>
		/// Band around the upper connector, starting one pin length below the top and two pin
		/// lengths tall, as wide as the branch plus margins.
		/// </summary>
		public override Rectangle BoundingBoxElement
		{
			get
			{
				Rectangle rect = AbsoluteBounds;
				return new Rectangle(new Point(rect.X - _nXOffset - _nMargin, rect.Top + _nPinLen),
					new Size(_nWidth + 2 * _nMargin, 2 * _nPinLen));
			}
		}

		/// <summary>
		/// Connection reference line: x is the vertical-line offset plus the margin, y starts one
		/// pin length above the cell, and the height spans the whole branch.
		/// </summary>
		public override int LineX
		{
			get { return _nXOffset + _nMargin; }
		}

		public override int LineY
		{
			get { return -_nPinLen; }
		}
		public override int LineHeight
		{
			get { return _nHeight; }
		}

		#region drag drop
		/// <summary>
		/// Before is tested first, so it wins where both areas hold the point. A null object, or a
		/// point outside both areas, gives None.
		/// </summary>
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
		/// Only SFC toolbox items are accepted. Steps, transitions, macros and jumps may go before
		/// the branch, and after it only when nothing follows or the follower is not a sibling.
		/// Branches may go only before, and every other kind is refused.
		/// </summary>
		public bool AcceptDropAt(object o, Pos pos)
		{
			if (o is IToolBoxItem)
			{
				AbstractSFCToolBoxItem item = o as AbstractSFCToolBoxItem;
				if (item != null)
				{
					switch (item.KindOf)
					{
					case KindOfToolBoxItem.Step:
					case KindOfToolBoxItem.Transition:
					case KindOfToolBoxItem.Macro:
					case KindOfToolBoxItem.Jump:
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
						break;
					case KindOfToolBoxItem.Branch:
						{
							if (pos == Pos.BeforeElement)
								return true;
						}
						break;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Accepted positions are filled grey. The one under dropPoint is filled green, enlarged by
		/// a pixel and recorded as the adapter's hovered cell. The start cell of a hanging drop
		/// also gets a salmon marker.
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
				// Only a BeforeElement start is located here; for any other start, the salmon
				// marker uses an empty rectangle.
				rect = Rectangle.Empty;
				bHit = false;
				if (Adapter.HangingDropStartPos == Pos.BeforeElement)
				{
					bHit = Contains(Pos.BeforeElement, dropPoint, out rect);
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
		/// Builds the hit area for a position in canvas coordinates and returns it through r even
		/// on a miss. An unknown position yields an empty r and false.
		/// </summary>
		public bool Contains(Pos position, Point p, out Rectangle r)
		{
			r = new Rectangle();
			Rectangle rect = AbsoluteBounds;
			int x, y;
			switch (position)
			{
			case Pos.BeforeElement:
				// The Before area is GridSize wide and centred on the cell's left edge; for
				// example, GridSize 20 and Left 100 give x 90 to 110. Its height is the pin length
				// less ParallelYOffset, before ExtentToPredecesssor adjusts it.
				r.Location = new Point(rect.Location.X - Adapter.GridSize / 2, rect.Location.Y);
				r.Height = this.PinLen - ParallelYOffset;		// the free space around the drag cell should always be size of gridsize/2
				r.Width = Adapter.GridSize;
				r = ExtentToPredecesssor(r);
				break;
			case Pos.AfterElement:
				x = rect.Location.X - Adapter.GridSize / 2;
				// The After area starts one pixel below the top of the last pin's span near the
				// branch bottom and is GridSize minus two pixels tall.
				y = rect.Top + _nHeight - _nPinLenLast + 1;
				r.Location = new Point(x, y);
				r.Height = Adapter.GridSize - 1 - 1;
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
