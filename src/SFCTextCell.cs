/*
 * Implements keyboard navigation, painting and drop handling for the cells of an SFC editor. Each
 * cell class overrides GetNeighborCell to turn an arrow direction and an "alternative" flag into
 * the adjacent cell. It looks up its model element through
 * Adapter.Implementation.GetElement(ItemId), walks the element tree (parent, predecessor,
 * successor, branch segments, step actions), then maps the target id back to a cell with
 * Adapter.GetCell. A null result means there is no neighbour in that direction. The entry/exit
 * action cell and the transition cell also paint their own shapes, and the transition cell exposes
 * before/after drop zones that GetDropPosition, AcceptDropAt and PaintDropPositions all measure
 * with Contains.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PELTELOR.ElreVia.Controls;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Commands;
using PELTELOR.ElreVia.ComponentModel;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.Compiler;
using PELTELOR.ElreVia.ActionObject;

namespace PELTELOR.ElreVia.SFCEditor
{
	public class SFCQualifierTextCell : SFCTextCell
	{
		#region Constructor ----------------------------------------------------
		public SFCQualifierTextCell(SFCGfxAdapter adapter) : base(adapter)
		{
		}
		#endregion
		#region GfxCell overrides ----------------------------------------------
		/// <summary>
		/// Down goes to the owning action association, or to that association's parent when
		/// alternative. Left goes to the association's name cell. Up goes to the parent element,
		/// and Right goes to the succeeding element; alternative Left returns null.
		/// </summary>
		public override GfxCell GetNeighborCell(GfxDirection direction, bool bAlternative)
		{
			switch (direction)
			{
			case GfxDirection.Down:
				// Down and Left both expect ItemId to resolve to an action association and
				// dereference the cast result directly.
				ISFCActionAssociation actionAssociation = Adapter.Implementation.GetElement(ItemId) as ISFCActionAssociation;
				if (bAlternative)
					return Adapter.GetCell(actionAssociation.IdParent);
				else
					return Adapter.GetCell(actionAssociation.Id);
			case GfxDirection.Left:
				ISFCActionAssociation actionAssociationLeft = Adapter.Implementation.GetElement(ItemId) as ISFCActionAssociation;
				if (!bAlternative)
					return Adapter.GetCell(actionAssociationLeft.Name.Id);
				break;
			case GfxDirection.Up:
				ISFCElement element = Adapter.Implementation.GetElement(ItemId);
				return Adapter.GetCell(element.IdParent);
			case GfxDirection.Right:
				// get succeding child element
				bool bAlternativeForAction;
				// The out flag marks a successor reported as an action. In that case Right lands
				// on the next qualifier (or on the association itself when alternative), so
				// repeated Right moves stay in the qualifier column. A flagged successor that is
				// not an association falls through to null.
				ISFCElement succeeding = FindSuccessor(Item, out bAlternativeForAction);
				if (succeeding != null)
				{
					if (bAlternativeForAction)
					{
						// succeeding is an action
						ISFCActionAssociation actionAssociationRight = succeeding as ISFCActionAssociation;
						if (actionAssociationRight != null)
						{
							if (bAlternative)
								return Adapter.GetCell(actionAssociationRight.Id);
							else
								return Adapter.GetCell(actionAssociationRight.Qualifier.Id);
						}
					}
					else
						return Adapter.GetCell(succeeding.Id);
				}
				break;
			}
			return null;
		}
		#endregion
	}

	public class SFCBranchTextCell : SFCTextCell
	{
		#region Constructor ----------------------------------------------------
		public SFCBranchTextCell(SFCGfxAdapter adapter) : base(adapter)
		{
		}
		#endregion
		#region GfxCell overrides ----------------------------------------------
		/// <summary>
		/// Left goes to the parent element unless alternative. Down goes to the predecessor. Right
		/// either enters the branch (first element of its first segment) or, when alternative,
		/// skips past the branch to its successor.
		/// </summary>
		public override GfxCell GetNeighborCell(GfxDirection direction, bool bAlternative)
		{
			switch (direction)
			{
			case GfxDirection.Left:
				ISFCElement element = Adapter.Implementation.GetElement(Item.IdParent);
				if (!bAlternative)
					return Adapter.GetCell(element.Id);
				break;
			case GfxDirection.Down:
				// get predeccsor element
				ISFCElement predeccessor = FindPredecessor(Item);
				if (predeccessor != null)
					return Adapter.GetCell(predeccessor.Id);
				break;
			case GfxDirection.Right:
				ISFCBranch branch = Adapter.Implementation.GetElement(ItemId) as ISFCBranch;
				if (branch != null)
				{
					// go into first element of first segment
					ISFCElement elementDown;
					if (bAlternative)
					{
						elementDown = FindSuccessor(branch);
						if (elementDown != null)
							return Adapter.GetCell(elementDown.Id);
					}
					else
					{
						// A branch with no segments, or with an empty first segment, leaves Right
						// with no target and the method returns null.
						if (branch.SegmentCount > 0)
						{
							ISFCSegment firstSegment = branch.GetSegment(0);
							if (firstSegment.Count > 0)
							{
								ISFCElement firstElement = firstSegment.GetElement(0);
								return Adapter.GetCell(firstElement.Id);
							}
						}
					}
				}
				break;
			}
			return null;	
		}
		#endregion
	}

	public class SFCStepTextCell : SFCParentMonitoringTextCell
	{
		#region Constructor ----------------------------------------------------
		public SFCStepTextCell(SFCGfxAdapter adapter) : base(adapter)
		{
		}
		#endregion
		#region GfxCell overrides ----------------------------------------------
		/// <summary>
		/// Down returns the step's own cell, or when alternative its predecessor. Right enters the
		/// step's actions, or when alternative moves to the succeeding element. Left jumps to the
		/// first action association of the parent step; Up has no target.
		/// </summary>
		public override GfxCell GetNeighborCell(GfxDirection direction, bool bAlternative)
		{
			switch(direction)
			{
			case GfxDirection.Down:
				ISFCStep step = Adapter.Implementation.GetElement(ItemId) as ISFCStep;
				if (bAlternative)
				{
					ISFCElement element = FindPredecessor(step);
					if (element != null)
						return Adapter.GetCell(element.Id);
				}
				else
					return Adapter.GetCell(step.Id);
				break;
			case GfxDirection.Right:
				{
					ISFCStep stepRight = Adapter.Implementation.GetElement(ItemId) as ISFCStep;
					// go to succeeding element
					if (bAlternative)
					{
						ISFCElement element = FindSuccessor(stepRight);
						if (element != null)
							return Adapter.GetCell(element.Id);
					}
					else
					{
						// go into first action
						if (Common.GetIdentifier(stepRight.EntryAction.Value.Value).Length > 0)
							// entry
							return Adapter.GetCell(stepRight.EntryAction.Id);
						else if (Common.GetIdentifier(stepRight.ExitAction.Value.Value).Length > 0)
							// exit
							return Adapter.GetCell(stepRight.ExitAction.Id);
						else
						{
							// first action
							bool bAlternativeForAction;
							ISFCElement element = FindSuccessor(stepRight, out bAlternativeForAction);
							if (element != null)
								return Adapter.GetCell(element.Id, bAlternativeForAction ? 0 : 1);
						}
					}
				}
				break;
			case GfxDirection.Left:
				{
					// go back to first parent and pretend still non macro action (may have been deleted)
					ISFCStep stepLeft = Adapter.Implementation.GetElement(Item.IdParent) as ISFCStep;
					// now children is mayhaps a Macro and has no children
					if (stepLeft.ActionCount > 0)
					{
						ISFCActionAssociation actionAssociation = stepLeft.GetActionAssociation(0);
						return Adapter.GetCell(actionAssociation.Id);
					}
				}
				break;
			}
			return null;
		}
		#endregion
	}

	public class SFCLeftFatherTextCell : SFCTextCell
	{
		#region Constructor ----------------------------------------------------
		public SFCLeftFatherTextCell(SFCGfxAdapter adapter) : base(adapter)
		{
		}
		#endregion
		#region GfxCell overrides ----------------------------------------------
		/// <summary>
		/// Up returns the cell of this cell's own element. Right moves to the first child of the
		/// item, or of its parent when alternative. Down moves to the predecessor, or to the parent
		/// when alternative.
		/// </summary>
		public override GfxCell GetNeighborCell(GfxDirection direction, bool bAlternative)
		{
			switch (direction)
			{
			case GfxDirection.Up:
				ISFCElement element = Adapter.Implementation.GetElement(ItemId);
				return Adapter.GetCell(element.Id);
			case GfxDirection.Right:
				ISFCItem child = Item;
				if (bAlternative)
				{
					// go to next predecessor
					ISFCElement predecessor = FindParent(Item);
					// If no parent is found, the alternative Right move silently falls back to the
					// successor of the item itself.
					if (predecessor != null)
						child = predecessor;
				}
				// left parent -->id's of first child - prefer segments, then actions
				ISFCElement successor = FindSuccessor(child);
				if (successor != null)
					return Adapter.GetCell(successor.Id);
				break;
			case GfxDirection.Down:
				if (bAlternative)	
				{	// go to next predecessor
					ISFCElement parent = FindParent(Item);
					if (parent != null)
						return Adapter.GetCell(parent.Id);
				}
				else
				{	
					ISFCElement predecessor = FindPredecessor(Item);
					if (predecessor != null)
						return Adapter.GetCell(predecessor.Id);	
				}
				break;
			}
			return null;
		}
		#endregion
	}

	public class SFCMacroTextCell : SFCParentMonitoringTextCell
	{
		#region Constructor ----------------------------------------------------
		public SFCMacroTextCell(SFCGfxAdapter adapter) : base(adapter)
		{
		}
		#endregion
		#region GfxCell overrides ----------------------------------------------
		/// <summary>
		/// Down mirrors the step text cell: it goes to the element's own cell, or to the
		/// predecessor when alternative. Right moves into the succeeding element, and Up and Left
		/// return null.
		/// </summary>
		public override GfxCell GetNeighborCell(GfxDirection direction, bool bAlternative)
		{
			switch (direction)
			{
			case GfxDirection.Down:
				ISFCElement element = Adapter.Implementation.GetElement(ItemId);
				if (bAlternative)
				{
					ISFCElement  predecessor = FindPredecessor(element);
					if (predecessor != null)
						return Adapter.GetCell(predecessor.Id);
				}
				else
					return Adapter.GetCell(element.Id);
				break;
			case GfxDirection.Right:
				{
					// go into succeeding element
					ISFCElement elem = Adapter.Implementation.GetElement(ItemId);
					bool bAlternativeChild;
					ISFCElement succsessor = FindSuccessor(elem, out bAlternativeChild);
					if (succsessor != null)
						return Adapter.GetCell(succsessor.Id, bAlternativeChild ? 0 : 1);
				}
				break;
			}
			return null;
		}
		#endregion
	}

	/// <summary>
	/// Small box cell for a step's entry or exit action, labelled "E" or "X". It sits beside the
	/// step and is navigated relative to the step's other actions.
	/// </summary>
	public class SFCInternalActionCell : SFCMonitoringCell
	{
		#region Constructor ----------------------------------------------------
		/// <summary>
		/// bEntry is true for the entry action cell and false for the exit action cell; the value
		/// is fixed for the cell's lifetime.
		/// </summary>
		public SFCInternalActionCell(SFCGfxAdapter adapter, bool bEntry) : base(adapter)
		{
			_bEntry = bEntry;
			// _format is shared by all cells, so only the first cell builds it.
			if (_format == null)
			{
				// Starts from the generic default format and centres the text both ways without
				// wrapping, trimming or hotkey underlines, so the single letter sits in the middle
				// of the box.
				_format = new StringFormat(StringFormat.GenericDefault);
				_format.Alignment = StringAlignment.Center;
				_format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
				_format.LineAlignment = StringAlignment.Center;
				_format.Trimming = StringTrimming.None;
				_format.FormatFlags = (_format.FormatFlags | StringFormatFlags.NoWrap);
			}
		}
		#endregion 
		#region Overrides ------------------------------------------------------
		public bool Entry
		{
			get { return _bEntry; }
		}

		public override Rectangle DisplayRectangle 
		{
			get
			{
				// The displayed width reaches to the right edge of the first child cell, unless
				// that child is a property text cell. Example: Width 20 and a child at X 24 with
				// width 40 give 64; the debug width added here is always 0.
				int childrenWidth = Width;
				if (HasChildren && !(Cells[0] is SFCPropertyTextCell))
				{
					GfxCell childCell = this.Cells[0];
					childrenWidth = childCell.Location.X + childCell.Size.Width;
				}
				return new Rectangle(0, 0, childrenWidth + DebugRect.Width, Height);
			}
		}
		
		public override Size PreferredSize 
		{
			get
			{
				// Returning the current size keeps layout from resizing this cell.
				return this.Size;
			}
		}

		protected override Rectangle DebugRect
		{
			get
			{
				int xOffset = 0;
				// A zero-size rectangle at the right edge, so this cell never reserves room for
				// debug output.
				return new Rectangle(AbsoluteBounds.Right + xOffset, AbsoluteBounds.Top, 0, 0);
			}
		}

		public override SFCTextCell GetInputAssistantTargetCell()
		{
			// Entry and exit action boxes have no text for the input assistant to target.
			return null;
		}

		public override GfxCell GetNeighborCell(GfxDirection direction, bool bAlternative)
		{
			switch (direction)
			{
			case GfxDirection.Down:
				// ItemId resolves to the step that owns this action. Normal Down returns that
				// step's cell; alternative Down returns the step's predecessor.
				ISFCStep stepUp = Adapter.Implementation.GetElement(ItemId) as ISFCStep;
				if (bAlternative)
				{
					ISFCElement predecessor = FindPredecessor(stepUp);
					if (predecessor != null)
						return Adapter.GetCell(predecessor.Id);
				}
				else
					return Adapter.GetCell(stepUp.Id);
				// Reached only on alternative Down when the step has no predecessor; the step's
				// name cell is the fallback.
				return Adapter.GetCell(stepUp.Name.Id);
			case GfxDirection.Up:
				ISFCStep stepRight = Adapter.Implementation.GetElement(ItemId) as ISFCStep;
				// Only the exit cell moves up, and only onto an entry action whose identifier is
				// non-empty; the entry cell has nothing above it.
				if (!bAlternative && !_bEntry)
				{
					if (Common.GetIdentifier(stepRight.EntryAction.Value.Value).Length > 0)
						return Adapter.GetCell(stepRight.EntryAction.Id);
				}
				break;
			case GfxDirection.Left:
				ISFCStep stepLeft = Adapter.Implementation.GetElement(ItemId) as ISFCStep;
				if (bAlternative)
				{
					if (stepLeft.ActionCount > 0)
						return Adapter.GetCell(stepLeft.GetActionAssociation(0).Id);
				}
				else
				{
					// From the entry cell, Left goes to the exit cell when an exit identifier
					// exists, otherwise to the first action association. Alternative Left always
					// prefers the first action association.
					if (_bEntry && (Common.GetIdentifier(stepLeft.ExitAction.Value.Value).Length > 0))
						return Adapter.GetCell(stepLeft.ExitAction.Id);
					else if (stepLeft.ActionCount > 0)
						return Adapter.GetCell(stepLeft.GetActionAssociation(0).Id);
				}
				break;
			case GfxDirection.Right:
				ISFCElement succedding = FindSuccessor(Item);
				if (succedding != null)
					return Adapter.GetCell(succedding.Id);
				break;
			}
			return null;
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

		protected override void OnPaintCellLayer(PaintEventArgs e)
		{
			base.OnPaintCellLayer(e);
			Rectangle rect = AbsoluteBounds;
			Color color;
			// normal color or selected
			color = Selected ? OnlineActive ? ActiveSelectionColor : SelectionFaceColor : OnlineActive ? OnlineActiveColor : SFCGfxAdapter.FaceColor;
			using (Pen pen = new Pen(ControlPaint.Dark(color)))
			{
				// The box is filled only when highlighted; an idle cell shows only its darkened
				// outline and letter.
				if (Selected || OnlineActive)
				{
					using (Brush faceBrush = new SolidBrush(color))
						// color fill
						e.Graphics.FillRectangle(faceBrush, rect);
				}
				// surrounding box black
				e.Graphics.DrawRectangle(pen, rect);
				// state
				rect.Inflate(-1, -1);
				// The letter colour contrasts with the fill: the selected dark colour on a
				// selection, the face colour on an active fill, and ForeColor otherwise.
				using (Brush stringBrush = new SolidBrush(Selected ? SelectedDarkBackColor : OnlineActive ? SFCGfxAdapter.FaceColor : ForeColor))
					e.Graphics.DrawString(_bEntry ? "E" : "X", Font, stringBrush,  rect, _format);
			}
		}

		protected override void OnPaintAboveCellLayer(PaintEventArgs e)
		{
			base.OnPaintAboveCellLayer (e);
			if (Focused)
			{
				Rectangle rect = AbsoluteBounds;
				// Shrinking by one on each side and then growing width and height by one nets one
				// pixel less. For example, 20x20 bounds give a 19x19 focus rectangle starting one
				// pixel in.
				rect.Inflate(-1,-1);
				rect.Width += 1;
				rect.Height += 1;
				ControlPaint.DrawFocusRectangle(e.Graphics, rect);
			}
		}
		#endregion 
		#region Members --------------------------------------------------------
		protected static readonly int TRANS_Y_OFFSET = 2;
		private bool _bEntry;
		private static StringFormat _format;
		#endregion
	}

	/// <summary>
	/// Draws a transition as a short bar on a vertical pin line, navigates around it, and offers
	/// before/after drop zones for toolbox items.
	/// </summary>
	public class SFCTransitionCell : SFCValidatedMonitoringCell, ISFCDropCell
	{
		#region Constructor ----------------------------------------------------
		public SFCTransitionCell(SFCGfxAdapter adapter) : base(adapter)
		{
		}
		#endregion
		#region Properties -----------------------------------------------------
		/// <summary>
		/// When true, a filled triangle marker is painted at the bar's top-right corner.
		/// </summary>
		public bool Object
		{
			get
			{
				return _bObject;
			}
			set
			{
				_bObject = value;
			}
		}

		/// <summary>
		/// Vertical distance, in pixels from the cell's top, of the centre of the transition bar.
		/// </summary>
		public int YOffset
		{
			get 
			{
				return _nYOffset;
			}
			set 
			{ 
				_nYOffset = value;
			}
		}

		/// <summary>
		/// Horizontal offset of the vertical pin line from the cell's left edge; LineX also reports
		/// it.
		/// </summary>
		public int TopPinXOffset
		{
			get 
			{
				return _nTopPinXOffset;
			}
			set 
			{
				_nTopPinXOffset = value;
			}
		}

		#endregion
		#region Overrides ------------------------------------------------------
		public override Rectangle DisplayRectangle 
		{
			get
			{
				Rectangle childrenRect = DisplayRectangleChildren; 
				// The union keeps both this cell (widened by any debug area) and all its children
				// inside the displayed region.
				return Rectangle.Union(new Rectangle(0, 0, Width + DebugRect.Width, Height), childrenRect);
			}
		}
		
		public override Rectangle LayoutRectangle
		{
			get
			{
				// Same width rule as the entry/exit action cell, except that DebugRect here can
				// have a non-zero width in debug mode.
				int childrenWidth = Width;
				if (HasChildren && !(Cells[0] is SFCPropertyTextCell))
				{
					GfxCell childCell = this.Cells[0];
					childrenWidth = childCell.Location.X + childCell.Size.Width;
				}
				return new Rectangle(0, 0, childrenWidth + DebugRect.Width, Height);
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
				Rectangle rect = base.DebugRect;
				int xOffset = 0;
				if (HasChildren && !(Cells[0] is SFCPropertyTextCell))
				{
					// The debug area is placed after the first child, so that child's text is not
					// covered.
					xOffset = Cells[0].Size.Width;
				}
				// Outside debug mode the rectangle keeps its position but has zero size, so layout
				// reserves no space for it.
				if (Adapter.DebugMode)
				{
					return new Rectangle(AbsoluteBounds.Right + xOffset, AbsoluteBounds.Top, rect.Width, rect.Height);
				}
				else
				{
					return new Rectangle(AbsoluteBounds.Right + xOffset, AbsoluteBounds.Top, 0, 0);
				}
			}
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
			ISFCTransition transition = Adapter.Implementation.GetElement(ItemId) as ISFCTransition;
			if (transition == null)
				return null;
			// The transition's name text cell is the input assistant target; null when ItemId is
			// not a transition.
			return (Adapter.GetCell(transition.Name.Id) as SFCTextCell);
		}

		public override GfxCell GetNeighborCell(GfxDirection direction, bool bAlternative)
		{
			switch (direction)
			{
			case GfxDirection.Down:
				ISFCElement predecessor;
				if (bAlternative)
				{
					predecessor = FindParent(Item);	// use FindParent(Item): if transition is terminal element BranchSeriesMerge is the acceptable fall back level
					if (predecessor != null)
						return Adapter.GetCell(predecessor.Id);
				}
				else
				{
					bool bPredAlternative;
					predecessor = FindPredecessor(Item, out bPredAlternative);
					if (predecessor != null)
						return Adapter.GetCell(predecessor.Id, bPredAlternative ? 1 : 0);
				}
				break;
			case GfxDirection.Right:
				{
					ISFCElement sucessor;
					ISFCItem item = Item;
					if (bAlternative)
					{
						ISFCElement parent = FindParent(Item); // use FindParent(Item): if transition is terminal element BranchSeriesMerge is the acceptable fall back level
						if (parent != null)
							item = parent;
					}
					// look for a transition as child
					bool bSuccAlternative;
                    // The alternative Right move looks up the successor of the parent.
                    sucessor = FindSuccessor(item, out bSuccAlternative);
					if (sucessor != null)
						return Adapter.GetCell(sucessor.Id, bSuccAlternative ? 0 : 1);
				}
				break;
			case GfxDirection.Left:
				if (!bAlternative)
				{
					ISFCElement transition = Adapter.Implementation.GetElement(ItemId);
					// Left always lands on the transition's name cell; alternative Left has no
					// target.
					return Adapter.GetCell(transition.Name.Id);
				}
				break;
			}	
			return null;
		}
		#endregion
		#region Paint ----------------------------------------------------------
		protected override void OnPaintCellLayer(PaintEventArgs e)
		{
			base.OnPaintCellLayer(e);

			Rectangle rect = AbsoluteBounds;

			PaintDebugInfo(e);
			
			Color color;
			// Without an online variable reference only selection matters. With one, an invalid
			// online value or an invalid cell takes the invalid colours; otherwise online activity
			// and selection choose the colour.
			if (OnlineVarRef != null)
			{
				if (OnlineValueIsInvalid)
				{
					color = Selected ? InvalidSelectionColor : OnlineInvalidColor;
				}
				else
				{
					if (IsValid)
						color = OnlineActive ? (Selected ? ActiveSelectionColor : OnlineActiveColor) : (Selected ? SelectionFaceColor : ForeColor);
					else
						color = Selected ? InvalidSelectionColor : OnlineInvalidColor;
				}
			}
			else
				color = Selected ? SelectionFaceColor : ForeColor;
            
			Color darkColor = ControlPaint.Dark(color);
			int x = AbsoluteBounds.Left + TopPinXOffset;
			int y = AbsoluteLocation.Y + _nYOffset;

			using (Pen solidPen = new Pen(System.Drawing.Color.Black))
			{
				// The pin is split around the bar. Example: AbsoluteLocation.Y 100 and YOffset 20
				// give y 120; the upper line ends at 118, the bar spans 118 to 122, and the lower
				// line starts at 122 and runs past the bottom by _nPinExtension.
				e.Graphics.DrawLine(solidPen, new Point(x, AbsoluteBounds.Top), new Point(x, y - TRANS_Y_OFFSET));
				e.Graphics.DrawLine(solidPen, new Point(x, y + TRANS_Y_OFFSET), new Point(x, AbsoluteBounds.Bottom + _nPinExtension));
			}

			Rectangle transitionRect;

			using (Pen pen = new Pen(darkColor))
			{
				transitionRect = AbsoluteBounds;
				// The bar keeps the cell's horizontal extent but is only 2 * TRANS_Y_OFFSET (4 px)
				// tall, centred on y.
				transitionRect.Y = (y - TRANS_Y_OFFSET);
				transitionRect.Height = (2 * TRANS_Y_OFFSET);
				using (Brush faceBrush = new SolidBrush(color))
				{
					e.Graphics.FillRectangle(faceBrush, transitionRect);
					e.Graphics.DrawRectangle(pen, transitionRect);
				}
    		
				Color debugColor = Color.Transparent;
				// Only one state outline is drawn, chosen in the order added, deleted, changed,
				// accepted. The 3 px pen is applied to the bar inflated by one pixel.
				if (_bAdded)
					debugColor = Color.Green;	
				else if (_bDeleted)
					debugColor = Color.Blue;	
				else if (_bChanged)
					debugColor = Color.Red;	
				else if (_bAccepted)
					debugColor = Color.Gold;	
				if (debugColor != Color.Transparent)
				{
					using (Pen selectedPen = new Pen(debugColor, 3.0F))
					{
						Rectangle erect = transitionRect;
						erect.Inflate(1, 1);
						e.Graphics.DrawRectangle(selectedPen, erect);
					}
				}
			}

			if (_bObject)
			{
				// Each leg of the marker triangle is a quarter grid; a GridSize of 16 gives a 4 px
				// right triangle hanging from the bar's top-right corner.
				int triangleWidth = Adapter.GridSize / 4;
				using (Pen triangle = new Pen(darkColor))
				{
					Point[] points = new Point[3];
					// upper right
					points[0].X = AbsoluteBounds.Right;
					points[0].Y = transitionRect.Y;
					// down
					points[1].X = points[0].X;
					points[1].Y = points[0].Y + triangleWidth;
					// left
					points[2].X = points[0].X - triangleWidth;
					points[2].Y = points[0].Y;
					using (Brush triPaint = new SolidBrush(darkColor))
						e.Graphics.FillPolygon(triPaint, points);
				}
			}
		}

		protected override void OnPaintAboveCellLayer(PaintEventArgs e)
		{
			base.OnPaintAboveCellLayer (e);
			if (Focused)
			{
				Rectangle rect = AbsoluteBounds;
				rect.Width += 1;
				rect.Height += 1;
				ControlPaint.DrawFocusRectangle(e.Graphics, rect);
			}

			// During an active drag the hints use the adapter's drop point. For a hanging drop the
			// current mouse position is converted from screen to client to canvas coordinates
			// first.
			if (Adapter.DraggedObject != null)
			{
				PaintDropPositions(e, Adapter.DraggedObject, Adapter.DropPoint);
			}
			else if (Adapter.HangingDropStartCell != null)
			{
				Point point = Adapter.Control.PointToClient(Control.MousePosition);
				Point p = Adapter.Control.PointToCanvas(point);
				PaintDropPositions(e, Adapter.HangingDropItem, p);
			}
		}

		public override  int LineX
		{
			get { return TopPinXOffset; }
		}
		
		public override int LineY
		{
			get { return 0; }
		}

		public override int LineHeight
		{
			get { return Height; }
		}

		#endregion
		#region Members ------------------------------------------------
		protected static readonly int TRANS_Y_OFFSET = 2;
		private int _nYOffset = 0;
		private int _nTopPinXOffset = 0;
		private bool _bObject = false;
		#endregion
		#region ISFCDropCell Members -------------------------------------------
		public Pos GetDropPosition(object objectToDrop, Point p)
		{
			// The before zone is tested first, so a point inside both zones resolves to
			// BeforeElement. Returns None for a null object or for a point outside every accepted
			// zone.
			if (objectToDrop != null)
			{
				if (AcceptDropAt(objectToDrop, Pos.BeforeElement))
				{
					Rectangle rectangle;
					if (Contains(Pos.BeforeElement, p, out rectangle))
					{
						return Pos.BeforeElement;
					}
				}
				if (AcceptDropAt(objectToDrop, Pos.AfterElement))
				{
					Rectangle rectangle;
					if (Contains(Pos.AfterElement, p, out rectangle))
					{
						return Pos.AfterElement;
					}
				}
			}
			return Pos.None;
		}

		public bool AcceptDropAt(object o, Pos pos)
		{
			// insertings before and after a transition may or may not be accepted
			if (o is PELTELOR.ElreVia.ToolBox.IToolBoxItem)
			{
				// Only abstract SFC toolbox items qualify; any other object, or any other item
				// kind, is rejected.
				AbstractSFCToolBoxItem item = o as AbstractSFCToolBoxItem;
				if (item != null)
				{
					switch (item.KindOf)
					{
						// step or transition is always accepted
						case KindOfToolBoxItem.Step:
						case KindOfToolBoxItem.Transition:
						case KindOfToolBoxItem.Jump:
						case KindOfToolBoxItem.Nested:
						case KindOfToolBoxItem.JumpToReturn:
							{
								if (pos == Pos.BeforeElement)
									return true;
								else if (pos == Pos.AfterElement)
								{
									bool bSucAlternative;
									ISFCElement testSuc  = FindSuccessor(Item, out bSucAlternative);
									// After the transition, a drop is refused when the successor
									// is one that FindSuccessor flags. It is allowed when there is
									// no successor or the flag is clear.
									if (testSuc == null || !bSucAlternative)
										return true;
								}
							}
							break;
					}
				}
			}
			return false;
		}

		public void PaintDropPositions(PaintEventArgs e, object dropObj, Point dropPoint)
		{
			Rectangle drop;

			bool bCanDrop;

			// before
			if (AcceptDropAt(dropObj, Pos.BeforeElement))
			{
				// Accepted zones are drawn grey, or green and one pixel larger when the drop point
				// is inside them. A hit also registers this cell as the adapter's hovered special
				// cell.
				bCanDrop = Contains(Pos.BeforeElement, dropPoint, out drop);
				Brush brush = Brushes.LightGray;
				if (bCanDrop)
				{
					brush = Brushes.LightGreen;
					drop.Inflate(1, 1);
					Adapter.HoveredSpecialCell = this;
				}
				e.Graphics.FillRectangle(brush, drop);
				e.Graphics.DrawRectangle(Pens.Black, drop);
			}

			// after
			if (AcceptDropAt(dropObj, Pos.AfterElement))
			{
				bCanDrop = Contains(Pos.AfterElement, dropPoint, out drop);
				Brush brush = Brushes.LightGray;
				if (bCanDrop)
				{
					brush = Brushes.LightGreen;
					drop.Inflate(1, 1);
					Adapter.HoveredSpecialCell = this;
				}
				e.Graphics.FillRectangle(brush, drop);
				e.Graphics.DrawRectangle(Pens.Black, drop);
			}

			// hanging drag hint
			if (Adapter.HangingDropStartCell == this)
			{
				drop = Rectangle.Empty;
				bCanDrop = false;
				if (Adapter.HangingDropStartPos == Pos.BeforeElement)
				{
					bCanDrop = Contains(Pos.BeforeElement, dropPoint, out drop);
				}
				else if (Adapter.HangingDropStartPos == Pos.AfterElement)
				{
					bCanDrop = Contains(Pos.AfterElement, dropPoint, out drop);
				}
				Brush brush = Brushes.Salmon;
				if (bCanDrop)
				{
					drop.Inflate(1, 1);
				}
				e.Graphics.FillRectangle(brush, drop);
				e.Graphics.DrawRectangle(Pens.Black, drop);
			}
		}

		public bool Contains(Pos position, Point p, out Rectangle r)
		{
			r = new Rectangle();
			Rectangle absRect = AbsoluteBounds;
			switch (position)
			{
				case Pos.BeforeElement:
					// The before zone starts at the top-left corner, one quarter of the height
					// tall and one grid wide, and is then passed through ExtentToPredecesssor.
					r.Location = absRect.Location;
					r.Height = absRect.Height / 4;
					r.Width = Adapter.GridSize;
					r = ExtentToPredecesssor(r);
					break;
				case Pos.AfterElement:
					// The after zone starts at the last quarter of the height and is half a grid
					// plus 4 tall. Example: top 100, height 40, GridSize 16 gives the zone 130 to
					// 142, extending 2 px below the cell's bottom at 140.
					r.Location = new Point(absRect.Location.X, (absRect.Bottom - (absRect.Height / 4)));
					r.Height = Adapter.GridSize / 2 + 4;
					r.Width = Adapter.GridSize;
					break;
				default:
					// Any other position yields false with r left as an empty rectangle.
					return false;
			}
			return r.Contains(p);
		}
		#endregion
	}
}
