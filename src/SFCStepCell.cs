/*
 * Draws a step element as a filled box with a pin above it, a pin below it and an optional action
 * pin on the right. It adds an inner second frame for an initial step, a status frame and a corner
 * triangle when a main action is set. Colours follow the selection and the online-active state.
 * The layout and display rectangles extend up by YOffset and down by LowerPinHeight, so both pins
 * lie inside the cell's area. GetNeighborCell maps arrow keys to predecessor, parent, action or
 * name cells. For drag and drop, AcceptDropAt, Contains and PaintDropPositions add entry, exit,
 * main-action and empty-action-block zones, located from the step's internal entry and exit action
 * cells, to the Before and After zones.
 */
namespace PELTELOR.ElreVia.SFCEditor
{
	using System;
	using System.Diagnostics;
	using System.Drawing;
	using PELTELOR.ElreVia.SFCObject;
	using PELTELOR.ElreVia.Controls.Controls;
	using System.Windows.Forms;
	using PELTELOR.ElreVia.ToolBox;
	using PELTELOR.ElreVia.CommandFramework;
	using PELTELOR.ElreVia.Controls;
	using PELTELOR.ElreVia.Core.Commands;

	public class SFCStepCell : SFCMonitoringCell, ISFCDropCell
	{
		/// <summary>
		/// When true, an inner second frame is drawn and the focus rectangle gets a larger inset
		/// while selected.
		/// </summary>
		private bool _bInitStep;
		/// <summary>
		/// When true, the corner triangle is drawn and StepActive drops are refused.
		/// </summary>
		private bool _bMainAction;

		/// <summary>
		/// Length of the horizontal pin from the right edge; 0 suppresses it, and the layout widens
		/// by it when it reaches further than the debug area.
		/// </summary>
		private int _nActionPinLength;
		/// <summary>
		/// Vertical distance of the action pin from the cell top.
		/// </summary>
		private int _nActionPinOffset;
		private int _nTopPinXOffset;
		/// <summary>
		/// Height of the pin above the box; the cell rectangles start at -YOffset to include it.
		/// </summary>
		private int _nYOffset;
		/// <summary>
		/// Height of the pin below the box, added to the cell rectangles and to LineHeight.
		/// </summary>
		private int _nLowerPinHeight;

		#region public members
		public SFCStepCell(SFCGfxAdapter adapter)
			: base(adapter)
		{
			this.InitStep = false;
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

		public int LowerPinHeight
		{
			get { return _nLowerPinHeight; }
			set { _nLowerPinHeight = value; }
		}

		public int ActionPinLength
		{
			get { return _nActionPinLength; }
			set { _nActionPinLength = value; }
		}

		public int ActionPinOffset
		{
			get { return _nActionPinOffset; }
			set { _nActionPinOffset = value; }
		}

		public bool InitStep
		{
			get { return _bInitStep; }
			set { _bInitStep = value; }
		}

		public bool MainAction
		{
			get { return _bMainAction; }
			set { _bMainAction = value; }
		}

		#endregion

		#region GfxCell Overrides

		public override Rectangle LayoutRectangle
		{
			get
			{
				// The width is the larger of the action pin's reach and the debug area's reach,
				// and the debug area plus SHADOW_WIDTH counts only when it has width; e.g. Width
				// 60, pin 20 and no debug area give 80. The height spans the upper pin, the box
				// and the lower pin.
				return new Rectangle(0, -YOffset, Math.Max(this.Width + _nActionPinLength, this.Width + (this.DebugRect.Width > 0 ? SHADOW_WIDTH + this.DebugRect.Width : 0)), this.Height + YOffset + LowerPinHeight);
			}
		}


		public override Rectangle DisplayRectangle
		{
			get
			{
				Rectangle r = DisplayRectangleChildren;

				// Unlike LayoutRectangle, SHADOW_WIDTH is added even when DebugRect has zero
				// width, so the display area can be wider than the layout area.
				int w = Math.Max(this.Width + this._nActionPinLength, this.Width + SHADOW_WIDTH + this.DebugRect.Width);
				int h = this.Height + this.LowerPinHeight + this.YOffset;

				return Rectangle.Union(r, new Rectangle(0, -YOffset, w, h));
			}
		}

		protected override Rectangle DebugRect
		{
			get
			{
				// The debug area begins SHADOW_WIDTH to the right of the box; outside debug mode
				// it has zero size.
				if (Adapter.DebugMode)
				{
					Rectangle baseDebugRect = base.DebugRect;
					return new Rectangle(base.AbsoluteBounds.Right + SHADOW_WIDTH, base.AbsoluteBounds.Top, baseDebugRect.Width, baseDebugRect.Height);
				}
				return new Rectangle(base.AbsoluteBounds.Right + SHADOW_WIDTH, base.AbsoluteBounds.Top, 0, 0);
			}
		}


		public override Size PreferredSize
		{
			get
			{
				return this.Size;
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
			return null;
		}

		//Navigation

		public override GfxCell GetNeighborCell(GfxDirection direction, bool bAlternative)
		{
			switch (direction)
			{
				case GfxDirection.Left:
					ISFCElement predecessor;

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

						return Adapter.GetCell(predecessor.Id, bSibling ? 1 : 0);
					}
				case GfxDirection.Right:
					// Right moves to the cell of the first action association; a step with no
					// actions gives null.
					ISFCStep step = Adapter.Implementation.GetElement(this.ItemId) as ISFCStep;
					if (step.ActionCount > 0)
					{
						return Adapter.GetCell(step.GetActionAssociation(0).Id);
					}
					// else no action, return null
					goto default;
				case GfxDirection.Up:
					ISFCElement successor;
					// Alternative Up goes to the successor of the enclosing parent, giving null if
					// there is no parent or no successor; plain Up goes to the name cell.
					if (bAlternative)
					{
						predecessor = FindParent(this.Item); //Leftmost position of braches
						if (predecessor == null)
							goto default;

						successor = this.FindSuccessor(predecessor);

						if (successor == null)
							goto default;

						return Adapter.GetCell(successor.Id);
					}
					else
					{
						predecessor = Adapter.Implementation.GetElement(this.ItemId);

						return Adapter.GetCell(predecessor.Name.Id);
					}
				default:
					return null;
			}
		}
		#endregion

		#region Other methods
		protected override void OnPaintCellLayer(PaintEventArgs e)
		{
			base.OnPaintCellLayer(e);

			this.PaintDebugInfo(e);

			// Selected and online-active gives ActiveSelectionColor, selected alone gives
			// SelectionFaceColor, online-active alone gives OnlineActiveColor, and otherwise
			// ForeColor is used.
			Color frameColor = this.Selected ? (OnlineActive ? this.ActiveSelectionColor : SelectionFaceColor) : (OnlineActive ? OnlineActiveColor : this.ForeColor);
			Color darkColor = ControlPaint.Dark(frameColor);

			int xPos = this.AbsoluteBounds.Left + TopPinXOffset;
			Rectangle rectStep = AbsoluteStepRect;

			// paint pen
			using (Pen penEdge = new Pen(Color.Black))
			{
				e.Graphics.DrawLine(penEdge, new Point(xPos, rectStep.Top - YOffset), new Point(xPos, rectStep.Top));
				e.Graphics.DrawLine(penEdge, new Point(xPos, rectStep.Bottom), new Point(xPos, rectStep.Bottom + LowerPinHeight));
				if (ActionPinLength > 0)
				{
					e.Graphics.DrawLine(penEdge, new Point(this.AbsoluteBounds.Right, this.AbsoluteBounds.Top + ActionPinOffset), new Point(this.AbsoluteBounds.Right + ActionPinLength, this.AbsoluteBounds.Top + ActionPinOffset));
				}
			}
			// paint initial box frame
			int widthExtIS = -2 * Adapter.PixelSize;
			// A selected step gets a 4 px outline.
			float penWidth = this.Selected ? 4 : 1;

			using (Brush brFrame = new SolidBrush(frameColor))
			{
				using (Pen penDark = new Pen(darkColor, penWidth))
				{
					// The fill comes before the outline so the outline stays visible.
					e.Graphics.FillRectangle(brFrame, rectStep);
					e.Graphics.DrawRectangle(penDark, rectStep);
					if (this.InitStep)
					{
						Rectangle rectInitialFrame = rectStep;
						rectInitialFrame.Inflate(widthExtIS, widthExtIS);

						e.Graphics.DrawRectangle(penDark, rectInitialFrame);
					}
				}
			}

			// The status colour uses the same precedence as the jump cell, but here the frame is
			// drawn 1 px outside the box on all four sides.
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
					Rectangle rectAdd = rectStep;
					rectAdd.Inflate(1, 1);
					e.Graphics.DrawRectangle(pen, rectAdd);
				}
			}

			//paint mainaction triangle
			if (MainAction)
			{
				// The triangle's right angle is at the top-right corner, with legs of GridSize/2
				// running down and left, e.g. 10 px for GridSize 20; it is filled and outlined in
				// the dark shade.
				int wArrow = Adapter.GridSize / 2;

				using (var penDark = new Pen(darkColor))
				{
					Point[] points = new Point[3];
					points[0].X = this.AbsoluteBounds.Right;
					points[0].Y = this.AbsoluteBounds.Top;
					points[1].X = points[0].X;
					points[1].Y = points[0].Y + wArrow;
					points[2].X = points[0].X - wArrow;
					points[2].Y = points[0].Y;

					using (Brush brFrame = new SolidBrush(darkColor))
					{
						e.Graphics.FillPolygon(brFrame, points);
					}
					e.Graphics.DrawPolygon(penDark, points);
				}
			}
		}

		protected override void OnPaintAboveCellLayer(PaintEventArgs e)
		{
			base.OnPaintAboveCellLayer(e);

			if (this.Focused)
			{
				Rectangle rect = AbsoluteStepRect;
				// The focus rectangle is inset further when selected (4 px outline) and further
				// still for an initial step, whose inner frame lies inside the box; unselected, it
				// is inset 3 px and then grown by one in width and height.
				if (this.Selected)
				{
					if (this._bInitStep)
						rect.Inflate(-6, -6);
					else
						rect.Inflate(-4, -4);
				}
				else
				{
					rect.Inflate(-3, -3);
					rect.Width += 1;
					rect.Height += 1;
				}
				ControlPaint.DrawFocusRectangle(e.Graphics, rect);
			}
			// An active drag takes precedence, and the return skips the hanging-drop preview.
			if (Adapter.DraggedObject != null)
			{
				PaintDropPositions(e, Adapter.DraggedObject, Adapter.DropPoint);
				return;
			}
			if (Adapter.HangingDropStartCell != null)
			{
				// The current mouse position is converted from screen to client to canvas
				// coordinates, because a hanging drop has no stored drop point.
				Point clientPoint = Adapter.Control.PointToClient(Control.MousePosition);
				Point canvasPoint = Adapter.Control.PointToCanvas(clientPoint);

				PaintDropPositions(e, Adapter.HangingDropItem, canvasPoint);

			}
		}

		private Rectangle AbsoluteStepRect
		{
			get
			{
				// The box is exactly the cell's absolute bounds; the pins are drawn outside it.
				return base.AbsoluteBounds;
			}
		}

		#endregion

		#region ISFCDropCell Members

		public override int LineX
		{
			get { return this.TopPinXOffset; }
		}

		public override int LineY
		{
			// The drop line runs from the top of the upper pin to the bottom of the lower pin:
			// YOffset 10, Height 40 and LowerPinHeight 10 give a start at -10 and a height of 60.
			get { return -_nYOffset; }
		}

		public override int LineHeight
		{
			get { return _nYOffset + this.Height + _nLowerPinHeight; }
		}


		//#SpecialTransitionPositions
		//Step: Special positions	
		//StepEntry - enty action
		//StepExit  - exit action
		//StepActive - mainaction, only for first action association
		//StepEmptyActionBlock - first action association
		public Pos GetDropPosition(object objectToDrop, Point p)
		{
			if (objectToDrop != null)
			{
				Rectangle r;
				if (this.AcceptDropAt(objectToDrop, Pos.StepEntry) &&
					this.Contains(Pos.StepEntry, p, out r))
				{
					return Pos.StepEntry;
				}
				if (this.AcceptDropAt(objectToDrop, Pos.StepExit) &&
					this.Contains(Pos.StepExit, p, out r))
				{
					return Pos.StepExit;
				}
				if (this.AcceptDropAt(objectToDrop, Pos.StepActive) &&
					this.Contains(Pos.StepActive, p, out r))
				{
					return Pos.StepActive;
				}
				if (this.AcceptDropAt(objectToDrop, Pos.StepEmptyActionBlock) &&
					this.Contains(Pos.StepEmptyActionBlock, p, out r))
				{
					return Pos.StepEmptyActionBlock;
				}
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
			 * Step: Special positions	
			 *		(none) entry, exit, actionblock , only to be used for first action association
			 *		StepActive - mainaction - might be an action association of different block
			 */
			if (o is IToolBoxItem)
			{
				AbstractSFCToolBoxItem item = o as AbstractSFCToolBoxItem;
				if (item != null)
				{
					// The step is only read in the Action case below.
					ISFCStep step = Item as ISFCStep;


					switch (item.KindOf)
					{
						case KindOfToolBoxItem.Step:
						case KindOfToolBoxItem.Transition:
						case KindOfToolBoxItem.Macro:
						case KindOfToolBoxItem.Jump:
						case KindOfToolBoxItem.Branch:
							if (pos == Pos.BeforeElement)
								return true;
							if (pos == Pos.AfterElement)
							{
								bool bSibling;
								ISFCElement successor = this.FindSuccessor(this.Item, out bSibling);
								if ((successor == null) || (!bSibling))
									return true;
								// is alternative fall out, no drop possible with in line elements
							}
							break;
						// An action is accepted at entry or exit only when that action's value is
						// null or empty, at StepActive only without a main action, and at the
						// empty action block only when the step has no action associations;
						// actions are never accepted at Before or After.
						case KindOfToolBoxItem.Action:
							if (pos == Pos.StepEntry && string.IsNullOrEmpty(step.EntryAction.Value.Value))
								return true;
							if (pos == Pos.StepExit && string.IsNullOrEmpty(step.ExitAction.Value.Value))
								return true;
							if (pos == Pos.StepActive && !MainAction)
								return true;
							if (pos == Pos.StepEmptyActionBlock && step.ActionCount <= 0)
								return true;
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

			// In this method only hits on the empty action block, Before and After set
			// HoveredSpecialCell; entry, exit and active hits only turn the zone green.
			if (this.AcceptDropAt(dropObj, Pos.StepEntry))
			{
				bSpecial = this.Contains(Pos.StepEntry, dropPoint, out r);
				brush = Brushes.LightGray;
				if (bSpecial)
				{
					brush = Brushes.LightGreen;
					r.Inflate(1, 1);
				}
				e.Graphics.FillRectangle(brush, r);
				e.Graphics.DrawRectangle(Pens.Black, r);
			}
			if (this.AcceptDropAt(dropObj, Pos.StepExit))
			{
				bSpecial = this.Contains(Pos.StepExit, dropPoint, out r);
				brush = Brushes.LightGray;
				if (bSpecial)
				{
					brush = Brushes.LightGreen;
					r.Inflate(1, 1);
				}
				e.Graphics.FillRectangle(brush, r);
				e.Graphics.DrawRectangle(Pens.Black, r);
			}
			if (this.AcceptDropAt(dropObj, Pos.StepActive))
			{
				bSpecial = this.Contains(Pos.StepActive, dropPoint, out r);
				brush = Brushes.LightGray;
				if (bSpecial)
				{
					brush = Brushes.LightGreen;
					r.Inflate(1, 1);
				}
				e.Graphics.FillRectangle(brush, r);
				e.Graphics.DrawRectangle(Pens.Black, r);
			}
			if (this.AcceptDropAt(dropObj, Pos.StepEmptyActionBlock))
			{
				bSpecial = this.Contains(Pos.StepEmptyActionBlock, dropPoint, out r);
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
			// The salmon overlay marks the start zone of a hanging drop begun on this cell; a
			// start position other than Before or After leaves r empty.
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
			ISFCStep step = this.Item as ISFCStep;
			r = new Rectangle();
			// The internal entry and exit action cells are looked up on every call, even for
			// Before and After; the asserts check them only in debug builds.
			SFCInternalActionCell actionEntryCell = Adapter.GetCell(step.EntryAction.Id) as SFCInternalActionCell;
			Debug.Assert(actionEntryCell != null);
			SFCInternalActionCell actionExitCell = Adapter.GetCell(step.ExitAction.Id) as SFCInternalActionCell;
			Debug.Assert(actionExitCell != null);

			switch (position)
			{
				case Pos.StepEntry:
					r = actionEntryCell.AbsoluteBounds;
					break;
				case Pos.StepExit:
					r = actionExitCell.AbsoluteBounds;
					break;
				case Pos.StepActive:
					r = actionExitCell.AbsoluteBounds;
					// The StepActive zone is the exit cell's rectangle moved up by Height minus
					// its own height, e.g. Height 40 and exit height 10 move it up by 30.
					r.Offset(0, -this.Height + r.Height);
					break;
				case Pos.StepEmptyActionBlock:
					r = actionExitCell.AbsoluteBounds;
					// The zone moves right by its width plus 4 and vertically so its centre meets
					// the step's centre: with a step top of 100 and height 40 (centre 120) and an
					// exit cell top of 130 and height 10 (centre 135), it shifts by -15 to a top
					// of 115.
					r.Offset(r.Width + 4, this.AbsoluteBounds.Top + this.Height / 2 - (r.Top + r.Height / 2));
					break;
				case Pos.BeforeElement:
					Rectangle bounds = base.AbsoluteBounds;
					// The Before zone starts at the top of the upper pin, is YOffset high and
					// GridSize wide, and is centred on the pin.
					r.Location = new Point(bounds.Location.X + this.LineX - Adapter.GridSize / 2, bounds.Location.Y - this.YOffset);
					r.Height = this.YOffset;
					r.Width = Adapter.GridSize;

					r = ExtentToPredecesssor(r);
					// A zone left with no height gets GridSize/2, and if YOffset is 0 it is first
					// moved up by that amount, e.g. with GridSize 20 it moves up 10 and becomes 10
					// high.
					if (r.Height == 0)
					{
						if (YOffset == 0)
							r.Offset(0, -Adapter.GridSize / 2);
						r.Height = Adapter.GridSize / 2;
					}

					break;
				case Pos.AfterElement:
					Rectangle cellBounds = base.AbsoluteBounds;
					// The After zone begins at the box bottom, is GridSize-1 high and GridSize
					// wide, and is centred on the pin.
					r.Location = new Point(cellBounds.Location.X + this.LineX - Adapter.GridSize / 2, cellBounds.Bottom);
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
