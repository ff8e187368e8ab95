/*
 * Draws a jump element as a vertical pin from the cell top down to YOffset, a horizontal line to
 * the right edge and a filled arrow triangle at its end. When the element is marked added,
 * deleted, changed or accepted, a status frame is also drawn around the cell. The layout and
 * display rectangles widen the cell by its first non-property-text child and by a debug area that
 * only has a size in debug mode. GetNeighborCell maps arrow-key directions to the cells of the
 * predecessor, parent, successor or name element. For drag and drop, AcceptDropAt decides which of
 * the Before and After zones a dragged item may take, and Contains gives each zone's hit
 * rectangle; PaintDropPositions and GetDropPosition both build on that pair.
 */
namespace PELTELOR.ElreVia.SFCEditor
{
	using System;
	using System.Drawing;
	using PELTELOR.ElreVia.Controls.Controls;
	using PELTELOR.ElreVia.SFCObject;
	using System.Windows.Forms;
	using PELTELOR.ElreVia.ToolBox;
	using PELTELOR.ElreVia.CommandFramework;
	using PELTELOR.ElreVia.Controls;
	using PELTELOR.ElreVia.Core.Commands;

	public class SFCJumpCell : SFCCell, ISFCDropCell
	{
		/// <summary>
		/// Vertical distance from the cell top to the horizontal line and arrow tip; Contains also
		/// uses it as the height of the Before drop zone.
		/// </summary>
		private int _nYOffset;
		/// <summary>
		/// Horizontal offset of the vertical pin from the cell's left edge; LineX returns it, so
		/// the drop zones are centred on the pin.
		/// </summary>
		private int _nTopPinXOffset;

		public SFCJumpCell(SFCGfxAdapter adapter)
			: base(adapter)
		{
		}

	
		//Visual Properties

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


		//GfxCell Overrides


		public override Rectangle DisplayRectangle
		{
			get
			{
				Rectangle rectChildren = DisplayRectangleChildren;
				// The cell's own area starts at the local origin and is widened by the debug
				// area's width, which is 0 outside debug mode; the union keeps children that reach
				// beyond it inside the display area.
				return Rectangle.Union(new Rectangle(0, 0, this.Width + this.DebugRect.Width, this.Height), rectChildren);
			}
		}

		public override Rectangle LayoutRectangle
		{
			get
			{
				int width = this.Width;
				// A first child that is not a property text cell counts as the neighbour on the
				// right, so the width runs to that child's right edge; e.g. a child at X 40 with
				// width 60 gives 100, before the debug width is added.
				if (base.HasChildren && !(base.Cells[0] is SFCPropertyTextCell))
				{
					GfxCell leftMostChild = base.Cells[0];
					width = leftMostChild.Location.X + leftMostChild.Size.Width;
				}
				return new Rectangle(0, 0, width + this.DebugRect.Width, this.Height);
			}
		}


		public override Size PreferredSize
		{
			get
			{
				return this.Size;
			}
		}

		protected override Rectangle DebugRect
		{
			get
			{
				Rectangle baseDebugRect = base.DebugRect;
				int neighborWidth = 0;
				// Uses the same neighbour rule as LayoutRectangle, so the debug area starts to the
				// right of that child rather than overlapping it.
				if (base.HasChildren && !(base.Cells[0] is SFCPropertyTextCell))
				{
					neighborWidth = base.Cells[0].Size.Width;
				}
				// Outside debug mode a zero-size rectangle at the same spot is returned, so the
				// properties that add DebugRect.Width add nothing.
				if (Adapter.DebugMode)
				{
					return new Rectangle(base.AbsoluteBounds.Right + neighborWidth, base.AbsoluteBounds.Top, baseDebugRect.Width, baseDebugRect.Height);
				}
				return new Rectangle(base.AbsoluteBounds.Right + neighborWidth, base.AbsoluteBounds.Top, 0, 0);
			}
		}


		public override bool UserCanMove
		{
			get
			{
				return true;
			}
		}

		public override bool UserCanResize
		{
			get
			{
				return false;
			}
		}

		public override bool UserCanSelect
		{
			get
			{					
				return true;	
			}
		}




		public override SFCTextCell GetInputAssistantTargetCell()
		{
			// The jump offers no text cell to the input assistant.
			return null;
		}

		//Navigation

		public override GfxCell GetNeighborCell(GfxDirection direction, bool bAlternative)
		{
			switch (direction)
			{
				case GfxDirection.Left:
					ISFCElement predecessor;

					// With bAlternative, Left goes to the enclosing parent's cell; when there is
					// no parent the result is null.
					if (bAlternative)
					{
						predecessor = FindParent(this.Item); //Leftmost position of braches
						if (predecessor == null)
							goto default;

						return Adapter.GetCell(predecessor.Id);
					}
					else
					{
						bool bSibling;
						predecessor = FindPredecessor(this.Item, out bSibling);
						if (predecessor == null)
							goto default;

						// bSibling picks which of the predecessor's two cells gets focus: 1 when the
						// predecessor is a sibling, otherwise 0.
						return Adapter.GetCell(predecessor.Id, bSibling ? 1 : 0);
					}
				case GfxDirection.Right:
					ISFCElement successor;
					// The successor search starts from this jump, or from its parent when
					// bAlternative is set and a parent exists; without a parent it falls back to
					// the jump itself.
					ISFCItem itemFollow = this.Item;

					if (bAlternative)
					{
						predecessor = FindParent(this.Item); //Rightmost position of braches
						if (predecessor != null)
							itemFollow = predecessor;
					}

					bool bNextSibling;
					successor = FindSuccessor(itemFollow, out bNextSibling);
					if (successor == null)
						goto default;

					// The cell index is the reverse of the Left case: 0 when the successor is a
					// sibling, otherwise 1.
					return Adapter.GetCell(successor.Id, bNextSibling ? 0 : 1);

				case GfxDirection.Up:
					if (bAlternative)
						goto default;

					// Plain Up moves to the cell of the element's name; alternative Up has no
					// target and gives null.
					ISFCElement element = Adapter.Implementation.GetElement(this.ItemId);

					return Adapter.GetCell(element.Name.Id);
				default:
					return null;

			}
		}

		//Other methods
		protected override void OnPaintCellLayer(PaintEventArgs e)
		{
			base.OnPaintCellLayer(e);

			this.PaintDebugInfo(e);

			// The selection colour takes priority over the foreground colour; the arrow outline
			// uses a darker shade of whichever is chosen.
			Color frameColor = this.Selected ? SelectionFaceColor : this.ForeColor;
			Color darkColor = ControlPaint.Dark(frameColor);

			int xPos = base.AbsoluteBounds.Left + TopPinXOffset;
			int yPos = base.AbsoluteLocation.Y + _nYOffset;
			// The arrow's half-height is a quarter of the cell width: with width 40, yArrow is 10,
			// so the back edge runs from yPos-10 to yPos+10 at xPos+5 and the tip sits on yPos at
			// the right edge.
			int yArrow = base.Size.Width / 4;

			// paint pen
			using (Pen penEdge = new Pen(Color.Black))
			{
				// The pin runs from the top edge down to the horizontal line, which continues to
				// the right edge; both are black whatever the selection state.
				e.Graphics.DrawLine(penEdge, new Point(xPos, base.AbsoluteBounds.Top), new Point(xPos, yPos));
				e.Graphics.DrawLine(penEdge, new Point(xPos, yPos), new Point(base.AbsoluteBounds.Right, yPos));
			}
			using (Pen penDark = new Pen(darkColor))
			{
				Point[] points = new Point[3];
				points[0].X = xPos + yArrow / 2;
				points[0].Y = yPos - yArrow;
				points[1].X = points[0].X;
				points[1].Y = points[0].Y + 2 * yArrow;
				points[2].X = base.AbsoluteBounds.Right;
				points[2].Y = yPos;

				using (Brush brFrame = new SolidBrush(frameColor))
				{
					e.Graphics.FillPolygon(brFrame, points);
				}
				e.Graphics.DrawPolygon(penDark, points);
			}


            // Status colour precedence is added, deleted, changed, accepted; only the first flag
            // that is set colours the frame, and Transparent means no frame is drawn.
            Color cAddition = Color.Transparent;
            if (_bAdded)
                cAddition = Color.Green;
            else if (_bDeleted)
                cAddition = Color.Blue;
            else if (_bChanged)
                cAddition = Color.Red;
            else if (_bAccepted)
                cAddition = Color.Gold;

            if (cAddition != Color.Transparent)
            {
                using (Pen pen = new Pen(cAddition, 3))
                {
                    Rectangle rectAdd = base.AbsoluteBounds;
                    // Inflating only horizontally widens the frame by 2 px on each side while its
                    // top and bottom stay on the cell bounds.
                    rectAdd.Inflate(2, 0);
                    e.Graphics.DrawRectangle(pen, rectAdd);
                }
            }


		}

		protected override void OnPaintAboveCellLayer(PaintEventArgs e)
		{
			base.OnPaintAboveCellLayer(e);

			if (this.Focused)
			{
				Rectangle rect = base.AbsoluteBounds;
				rect.Width += 1;
				rect.Height += 1;
				ControlPaint.DrawFocusRectangle(e.Graphics, rect);
			}

			// An active drag takes precedence, and the return skips the hanging-drop preview for
			// this paint pass.
			if (Adapter.DraggedObject != null)
			{
				PaintDropPositions(e, Adapter.DraggedObject, Adapter.DropPoint);
				return;
			}

			if (Adapter.HangingDropStartCell != null)
			{
				// A hanging drop has no stored drop point, so the current mouse position is
				// converted from screen to client and then to canvas coordinates, matching the
				// AbsoluteBounds-based rectangles that Contains tests.
				Point clientPoint = Adapter.Control.PointToClient(Control.MousePosition);
				Point canvasPoint = Adapter.Control.PointToCanvas(clientPoint);

				PaintDropPositions(e, Adapter.HangingDropItem, canvasPoint);

			}
		}

		#region ISFCDropCell Members

		public override int LineX
		{
			// The drop line is vertical at the pin offset, starting at the cell top and spanning
			// the full cell height.
			get { return this.TopPinXOffset; }
		}

		public override int LineY
		{
			get { return 0; }
		}

		public override int LineHeight
		{
			get { return this.Height; }
		}



		public Pos GetDropPosition(object objectToDrop, Point p)
		{
			// Before is tested first, so where both zones contain p, Before wins; a null object,
			// or a point outside both accepted zones, gives Pos.None.
			if (objectToDrop != null)
			{
				Rectangle r;
				if (this.AcceptDropAt(objectToDrop, Pos.BeforeElement) &&
					this.Contains(Pos.BeforeElement, p, out r))
				{
					return Pos.BeforeElement;
				}
				if (this.AcceptDropAt(objectToDrop, Pos.AfterElement) &&
					this.Contains(Pos.AfterElement, p, out r))
				{
					return Pos.AfterElement;
				}
			}
			return Pos.None;
		}


		public bool AcceptDropAt(object o, Pos pos)
		{
			/*
			#SpecialTransitionPositions
			 * Step: Transition can be (1)in line able to drop - and the jump have to check (0)not to be on a line alternative fall out
			 * alternative junp fall out: if (1)after out successor there is an jump empty jump can be added else no drop possible
			 */
			if (o is IToolBoxItem)
			{
				AbstractSFCToolBoxItem item = o as AbstractSFCToolBoxItem;
				if (item != null)
				{
					switch (item.KindOf)
					{
						case KindOfToolBoxItem.Step:
						case KindOfToolBoxItem.Transition:
						case KindOfToolBoxItem.Jump:
						case KindOfToolBoxItem.Branch:
						case KindOfToolBoxItem.Macro:
							if (pos == Pos.BeforeElement)
								return true;
							if (pos == Pos.AfterElement)
							{
								bool bSibling;
								ISFCElement successor = this.FindSuccessor(this.Item, out bSibling);
								// After is allowed only at the end of a chain or where the
								// successor is not a sibling.
								if ((successor == null) || (!bSibling))
									return true;
								// is alternative fall out, no drop possible with in line elements
							}
							// An After drop with a sibling successor, and any other kind, reach
							// the final false.
							break;
					}
				}
			}
			return false;
		}

		public void PaintDropPositions(PaintEventArgs e, Object dropObj, Point dropPoint)
		{
			Rectangle r;
			bool bSpecial;
			Brush brush;

			// Each accepted zone is filled light grey; when dropPoint lies inside it, the zone
			// turns light green, grows by one pixel and this cell is recorded as
			// Adapter.HoveredSpecialCell.
			if (this.AcceptDropAt(dropObj, Pos.BeforeElement))
			{
				bSpecial = this.Contains(Pos.BeforeElement, dropPoint, out r);
				brush = Brushes.LightGray;
				if (bSpecial)
				{
					brush = Brushes.LightGreen;
					r.Inflate(1, 1);

					Adapter.HoveredSpecialCell = this;
				}
				e.Graphics.FillRectangle(brush, r);
				e.Graphics.DrawRectangle(Pens.Black, r);
			}
			if (this.AcceptDropAt(dropObj, Pos.AfterElement))
			{
				bSpecial = this.Contains(Pos.AfterElement, dropPoint, out r);
				brush = Brushes.LightGray;
				if (bSpecial)
				{
					brush = Brushes.LightGreen;
					r.Inflate(1, 1);
					Adapter.HoveredSpecialCell = this;
				}
				e.Graphics.FillRectangle(brush, r);
				e.Graphics.DrawRectangle(Pens.Black, r);
			}
			// The cell where a hanging drop started gets a salmon overlay on its start zone,
			// painted after the grey or green zones; if the start position is neither Before nor
			// After, r stays empty and nothing visible is drawn.
			if (Adapter.HangingDropStartCell == this)
			{
				r = Rectangle.Empty;
				bSpecial = false;
				if (Adapter.HangingDropStartPos == Pos.BeforeElement)
				{
					bSpecial = this.Contains(Pos.BeforeElement, dropPoint, out r);
				}
				else if (Adapter.HangingDropStartPos == Pos.AfterElement)
				{
					bSpecial = this.Contains(Pos.AfterElement, dropPoint, out r);
				}
				brush = Brushes.Salmon;
				if (bSpecial)
					r.Inflate(1, 1);
				e.Graphics.FillRectangle(brush, r);
				e.Graphics.DrawRectangle(Pens.Black, r);
			}
		}

		public bool Contains(Pos position, Point p, out Rectangle r)
		{
			// The hit rectangle is built in absolute canvas coordinates; any position other than
			// Before or After returns false with an empty rectangle.
			r = new Rectangle();
			Rectangle bounds = base.AbsoluteBounds;

			switch (position)
			{
				case Pos.BeforeElement:
					// The zone is GridSize wide and centred on the pin: with GridSize 20 and LineX
					// 10 on a cell at X 100, it spans X 100 to 120 around the line at 110, and its
					// height YOffset covers the pin down to the horizontal line.
					r.Location = new Point(bounds.Location.X + this.LineX - Adapter.GridSize / 2, bounds.Location.Y);
					r.Height = this.YOffset;
					r.Width = Adapter.GridSize;

					// ExtentToPredecesssor reshapes the rectangle before the hit test, so the
					// final zone depends on that call.
					r = ExtentToPredecesssor(r);
					break;
				case Pos.AfterElement:
					// The After zone starts 4 px below the horizontal line and is GridSize/2 + 4
					// high, e.g. 14 px for GridSize 20.
					r.Location = new Point(bounds.Location.X + this.LineX - Adapter.GridSize / 2, bounds.Location.Y + this.YOffset + 4);
					r.Height = Adapter.GridSize / 2 + 4;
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
