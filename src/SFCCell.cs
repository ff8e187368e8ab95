/*
 * Abstract base classes for the editor's graphical cells, each bound to a model item reached
 * through an SFCGfxAdapter. A cell stores its item id in Tag and resolves it to an item with each
 * lookup. It walks the item's parent chain to find the previous or next element, and the enclosing
 * segment element when there is no sibling. It also supplies selection, hover and debug painting
 * and plain modification flags. The monitoring subclasses hold online variable references and
 * derive active or invalid state from their boolean values.
 */
using System;
using System.Drawing;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.Controls;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Online;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.SFCEditor
{
	/// <summary>
	/// Subclasses must supply the text cell that receives input-assistant results and the neighbour
	/// lookup used for directional navigation.
	/// </summary>
	public abstract class SFCCell : GfxCell, IModificationCell
	{
		private SFCGfxAdapter _adapter;
		
		protected static readonly int SHADOW_WIDTH = 0;

		/// <summary>
		/// Plain storage behind the IModificationCell properties below; nothing in this class sets
		/// them itself.
		/// </summary>
		protected bool _bAdded = false;
		protected bool _bDeleted = false;
		protected bool _bChanged = false;
		protected bool _bAccepted = false;
		protected bool _bEmbedded = false;
		
		/// <summary>
		/// Gray at alpha 96 of 255, shared by every cell and filled over the hovered cell in
		/// OnPaintAboveCellLayer.
		/// </summary>
		protected readonly static Brush HOVER_BRUSH = new SolidBrush(Color.FromArgb(96, Color.Gray));

		/// <summary>
		/// Returned by both LineHeight and PinExtension.
		/// </summary>
		protected int _nPinExtension = 0;
		
		public abstract SFCTextCell GetInputAssistantTargetCell();
		
		public abstract GfxCell GetNeighborCell(GfxDirection direction, bool bAlternative);
		
		public SFCCell(SFCGfxAdapter adapter)
		{
			_adapter = adapter;
		}
		
		public SFCGfxAdapter Adapter
		{
			get
			{
				return _adapter;
			}
		}
		
		/// <summary>
		/// Climbs IdParent links from the item's direct parent container until it reaches a segment
		/// element. It returns null if a parent is missing or is a macro, so the search never
		/// crosses a macro boundary.
		/// </summary>
		protected ISFCContainer FindParent(ISFCItem item)
		{
			ISFCElement element = Adapter.Implementation.GetElement(item) ;
			ISFCContainer container = Adapter.Implementation.GetElement(element.IdParent) as ISFCContainer;
			
			if (container != null)
			{
				while (container is ISFCSegmentElement == false)
				{
					ISFCElement parent = Adapter.Implementation.GetElement(container.IdParent);
					if (parent == null || parent is ISFCMacro)
					{
						return null;
					}
					container = parent as ISFCContainer;
				}
				return container;
			}
			return null;
		}
		
		protected ISFCElement FindPredecessor(ISFCItem item)
		{
			bool bSibling;
			return FindPredecessor(item, out bSibling);
		}
		
		/// <summary>
		/// If the item has a previous sibling, that sibling is returned with bSibling true. If the
		/// item is first in its container, or is not found there, the enclosing segment element is
		/// returned instead with bSibling false. Example: index 2 returns Get(1).
		/// </summary>
		protected ISFCElement FindPredecessor(ISFCItem item, out bool bSibling)
		{
			bSibling = false;
			if (item != null)
			{
				ISFCElement element = Adapter.Implementation.GetElement(item) ;
				ISFCContainer container = Adapter.Implementation.GetElement(element.IdParent) as ISFCContainer;
				if (container != null)
				{
					int nIndex = container.Find(element);
					if (nIndex > 0 && nIndex < container.Count)
					{
						bSibling = true;
						return container.Get(nIndex - 1);
					}
					else
					{
						while (container is ISFCSegmentElement == false)
						{
							ISFCElement parent = Adapter.Implementation.GetElement(container.IdParent);
							if (parent == null || parent is ISFCMacro)
							{
								return null;
							}
							container = parent as ISFCContainer;
						}
						return container;
					}
				}
			}
			return null;
		}
		
		protected ISFCElement FindSuccessor(ISFCItem item)
		{
			bool bSibling;
			return FindSuccessor(item, out bSibling);
		}
		
		/// <summary>
		/// The item must not be null here, because its element is dereferenced directly. A
		/// following sibling is returned with bSibling true. Otherwise the method climbs the
		/// parents: a branch found on the way is returned as the successor, while a missing parent
		/// or a macro gives null.
		/// </summary>
		protected ISFCElement FindSuccessor(ISFCItem item, out bool bSibling)
		{
			bSibling = false;
			ISFCElement element = Adapter.Implementation.GetElement(item) ;
			ISFCContainer container = Adapter.Implementation.GetElement(element.IdParent) as ISFCContainer;
			
			if (container != null)
			{
				int nIndex = container.Find(element);
				// Example: with Count 3, index 1 returns Get(2); index 2 is last, so the search
				// climbs to the parents.
				if (nIndex >= 0 && nIndex < container.Count - 1)
				{
					bSibling = true;
					return container.Get(nIndex + 1);
				}
				else
				{
					while (container is ISFCSegmentElement == false)
					{
						ISFCElement parent = Adapter.Implementation.GetElement(container.IdParent);
						if (parent == null || parent is ISFCMacro)
						{
							return null;
						}
						if (parent is ISFCBranch)
						{
							return parent;
						}
						container = parent as ISFCContainer;
					}
					// Reaching the segment element recurses with that segment as the item, so its
					// own next sibling or enclosing branch becomes the successor.
					return FindSuccessor(container);
				}
			}
			return null;
		}
		
		protected virtual string DebugString
		{
			get 
			{
				// Shows the item id and its parent id, e.g. "[12 (7)]".
				return String.Format("[{0:d} ({1:d})]", ItemId, Item.IdParent);
			}
		}
		
		/// <summary>
		/// Placed just right of the cell, sized to the measured DebugString plus 4 pixels of width.
		/// It has zero size when debug mode is off or the cell has no control.
		/// </summary>
		protected virtual Rectangle DebugRect
		{
			get 
			{
				if (Adapter.DebugMode && Control != null)
				{
					using (Graphics graphics = Control.CreateGraphics())
					{
						Size sz = graphics.MeasureString(DebugString, Font, -1).ToSize();
						return new Rectangle(AbsoluteBounds.Right, AbsoluteBounds.Top, sz.Width + 4, sz.Height);
					}
				}
				return new Rectangle(AbsoluteBounds.Right, AbsoluteBounds.Top, 0, 0);
			}
		}
		
		protected Color ActiveSelectionColor
		{
			get
			{
				// Darkening and then lightening gives a muted variant of the selection face color.
				return ControlPaint.Light(ControlPaint.Dark(SelectionFaceColor));
			}
		}
		
		public virtual bool OnlineActive
		{
			get
			{
				return false;
			}
		}
		
		protected Color OnlineActiveColor
		{
			get
			{
				return SFCGfxAdapter.OnlineActiveColor;
			}
		}
		
		/// <summary>
		/// Draws DebugString in magenta inside DebugRect, only in debug mode.
		/// </summary>
		protected void PaintDebugInfo(PaintEventArgs e)
		{
			if (Adapter.DebugMode)
			{
				string stText = DebugString;
				using (Brush brush = new SolidBrush(Color.Magenta))
				{
					e.Graphics.DrawString(stText, this.Font, brush, DebugRect);
				}
			}
		}
		
		#region IInputAssistantCell Members

		public PELTELOR.ElreVia.InputAssistant.IInputAssistantCategory[] InputAssistantCategories
		{
			get { return Common.GetInputAssistentCategories(Adapter.Implementation, Adapter.Implementation.FindItem(this.ItemId)); }
		}

		/// <summary>
		/// Unboxes Tag as a long. A null Tag or any other boxed type, including int, throws inside
		/// the try and leaves IDVOID.
		/// </summary>
		public long ItemId
		{
			get 
			{ 
				long id = Adapter.Implementation.IDVOID;
				try
				{
					id = (long)Tag;
				}
				catch
				{
				}
				return id;
			}
		}

		/// <summary>
		/// Looked up again on every access; the result is not cached.
		/// </summary>
		public ISFCItem Item
		{
			get { return Adapter.Implementation.FindItem(ItemId); }
		}

		/// <summary>
		/// Forwards the completed text to the subclass's target text cell and does nothing when
		/// there is none.
		/// </summary>
		public void InputAssistantCompleted(string stText)
		{
			SFCTextCell textCell = GetInputAssistantTargetCell();
			if (textCell != null)
			{
				textCell.DoEdit(stText);
			}
		}
		#endregion IInputAssistantCell Members
		
		public virtual Color SelectionFaceColor
		{
			get
			{
				return SFCGfxAdapter.SelectionFaceColor;
			}
		}

		public virtual Color SelectionLineColor
		{
			get
			{
				return SFCGfxAdapter.SelectionLineColor;
			}
		}

		protected Color DarkBackColor
		{
			get
			{
				return ControlPaint.Dark(BackColor);
			}
		}

		protected Color SelectedBackColor
		{
			get
			{
				// Rotates the channels so that blue becomes red, red becomes green and green
				// becomes blue; alpha is dropped. Example: (R10, G20, B30) becomes (R30, G10,
				// B20).
				return Color.FromArgb(BackColor.B, BackColor.R, BackColor.G);
			}
		}
		
		protected Color SelectedDarkBackColor
		{
			get
			{
				return ControlPaint.Dark(SelectedBackColor);
			}
		}
		
		/// <summary>
		/// Union of the visible children's display rectangles, each moved by the child's Location.
		/// It is an empty rectangle at the origin when no child is visible. Every child must be an
		/// SFCCell, or the foreach cast throws.
		/// </summary>
		protected Rectangle DisplayRectangleChildren
		{
			get
			{
				Rectangle rect = new Rectangle(0, 0, 0, 0);
				bool bFirst = true;
				foreach (SFCCell cell in Cells)
				{
					if (cell.Visible)
					{
						Rectangle cellRect = cell.DisplayRectangle;
						Rectangle r = new Rectangle(cell.Location.X + cellRect.X, cell.Location.Y + cellRect.Y, cellRect.Width, cellRect.Height);
						if (bFirst)
						{
							rect = r;
							bFirst = false;
						}
						else
						{
							rect = Rectangle.Union(rect, r);
						}
					}
				}
				return rect;
			}
		}
		
		public virtual Rectangle LayoutRectangle
		{
			get
			{
				return DisplayRectangle;
			}
		}
		
		/// <summary>
		/// The refresh makes the hover overlay appear; OnMouseLeave refreshes again to remove it.
		/// </summary>
		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter (e);
			if (CanHoover)
			{
				this.Refresh();
			}
		}
		
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave (e);
			if (CanHoover)
			{
				this.Refresh();
			}
		}
		
		protected override void OnPaintAboveCellLayer(PaintEventArgs e)
		{
			base.OnPaintAboveCellLayer (e);
			// The overlay is drawn only for a selectable cell that allows hovering, is the
			// control's hovered cell, and only while no hanging drop start cell is set.
			if (UserCanSelect && CanHoover && this == Adapter.Control.HoveredCell && Adapter.HangingDropStartCell == null)
			{
				e.Graphics.FillRectangle(HOVER_BRUSH, this.AbsoluteBounds);
			}
		}
		
		protected virtual bool CanHoover
		{
			get
			{
				return true;
			}
		}
		
		/// <summary>
		/// True only for an existing, OK, elementary reference whose value unboxes to true; a value
		/// that is not a boxed bool throws.
		/// </summary>
		protected bool OnlineVarRefActive(IOnlineVarRef onlinevarref)
		{
			return onlinevarref != null && onlinevarref.State == VarRefState.OK
				&& onlinevarref.Expression.Type.Class == TypeClass.Elementary
				&& (bool)onlinevarref.Value == true;
		}
		
		#region IModificationCell メンバ

		public bool Added
		{
			get
			{
				return _bAdded;
			}
			set
			{
				_bAdded = value;
			}
		}

		public bool Deleted
		{
			get
			{
				return _bDeleted;
			}
			set
			{
				_bDeleted = value;
			}
		}

		public bool Changed
		{
			get
			{
				return _bChanged;
			}
			set
			{
				_bChanged = value;
			}
		}

		public bool Accepted
		{
			get
			{
				return _bAccepted;
			}
			set
			{
				_bAccepted = value;
			}
		}

		public bool Embedded
		{
			get
			{
				return _bEmbedded;
			}
			set
			{
				_bEmbedded = value;
			}
		}

		public virtual Rectangle BoundingBoxWithSubelements
		{
			get
			{
				return AbsoluteBounds;
			}
		}

		public virtual Rectangle BoundingBoxElement
		{
			get
			{
				return AbsoluteBounds;
			}
		}
		
		public virtual int LineX
		{
			get
			{
				return 0;
			}
		}

		public virtual int LineY
		{
			get
			{
				return 0;
			}
		}

		public virtual int LineHeight
		{
			get
			{
				return _nPinExtension;
			}
		}
		
		public int PinExtension
		{
			get
			{
				return _nPinExtension;
			}
			set
			{
				_nPinExtension = value;
			}
		}

		/// <summary>
		/// Grows r upward by an offset that depends on the predecessor's cell type, so the
		/// rectangle reaches that cell's lower connection. A branch subtracts 1 when it is a
		/// sibling. Example: a transition with YOffset 10 gives nOffset 6, so (0,50,20,30) becomes
		/// (0,44,20,36). With no predecessor or another cell type, r keeps its size.
		/// </summary>
		protected virtual Rectangle ExtentToPredecesssor(Rectangle r)
		{
			bool bSibling;
			ISFCElement Pred = FindPredecessor(Item, out bSibling);
			
			if (Pred != null)
			{
				SFCCell cell = Adapter.GetCell(Pred.Id, 0) as SFCCell;
				int nOffset = 0;
				if(cell is SFCStepCell)
					nOffset = (cell as SFCStepCell).LowerPinHeight;
				else if (cell is SFCTransitionCell)
					nOffset = (cell as SFCTransitionCell).YOffset - 4;
				else if (cell is SFCMacroCell)
				{
					nOffset = (cell as SFCMacroCell).LowerPinHeight;
				}
				else if (cell is SFCJumpCell)
					nOffset = (cell as SFCJumpCell).LineHeight -  (cell as SFCJumpCell).YOffset - 2;
				else if (cell is SFCBranchCell)
					nOffset = (cell as SFCBranchCell).PinLen - (bSibling == true ? 1 : 0);
				
				r.Offset(0, -nOffset);
				r.Height += nOffset;
			}
			
			return r;
		}
		#endregion IModificationCell メンバ

	}
	
	/// <summary>
	/// Holds an expression text and an online reference that are both assigned from outside;
	/// OnlineActive uses the shared boolean check.
	/// </summary>
	public abstract class SFCMonitoringCell : SFCCell
	{
		private string _stExpression;
		private IOnlineVarRef _onlinevarref;
				
		public SFCMonitoringCell(SFCGfxAdapter adapter) : base(adapter) {}
		
		public string Expression
		{
			get
			{
				return _stExpression;
			}
			set
			{
				_stExpression = value;
			}
		}
		
		public IOnlineVarRef OnlineVarRef
		{
			get 
			{ 
				return _onlinevarref; 
			}
			set 
			{ 
				_onlinevarref = value; 
			}
		}

		/// <summary>
		/// Makes the same checks as OnlineVarRefActive but does not read the value.
		/// </summary>
		protected virtual bool IsValid		
		{
			get 
			{			
				return _onlinevarref != null && _onlinevarref.State == VarRefState.OK &&
					   _onlinevarref.Expression.Type.Class == TypeClass.Elementary;
			} 				
		}

		public override bool OnlineActive
		{
			get
			{
				return OnlineVarRefActive(_onlinevarref);
			}
		}
	}

	/// <summary>
	/// Adds a second reference whose false value marks the monitored value as invalid.
	/// </summary>
	public abstract class SFCValidatedMonitoringCell : SFCMonitoringCell
	{
		private IOnlineVarRef _onlinevarrefValid;
		
		public SFCValidatedMonitoringCell(SFCGfxAdapter adapter) : base(adapter) {}
		
		public IOnlineVarRef OnlineVarRefValid
		{
			get 
			{ 
				return _onlinevarrefValid; 
			}
			set 
			{ 
				_onlinevarrefValid = value; 
			}
		}
				
		protected Color InvalidSelectionColor
		{
			get
			{
				// The invalid color gets the same darken-then-lighten treatment as
				// ActiveSelectionColor.
				return ControlPaint.Light(ControlPaint.Dark(OnlineInvalidColor));
			}
		}

		/// <summary>
		/// True only when that reference reads false. A missing, non-OK or non-elementary reference
		/// counts as valid, and a non-bool value throws on the cast.
		/// </summary>
		protected bool OnlineValueIsInvalid
		{
			get
			{
				return _onlinevarrefValid != null && _onlinevarrefValid.State == VarRefState.OK
					&& _onlinevarrefValid.Expression.Type.Class == TypeClass.Elementary
					&& (bool)_onlinevarrefValid.Value == false;
			}
		}
		
		protected Color OnlineInvalidColor
		{
			get
			{
				return SFCGfxAdapter.OnlineInvalidColor;
			}
		}
	}
}
