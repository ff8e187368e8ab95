using System;
using System.Drawing;
using System.Windows.Forms;

using PELTELOR.ElreVia;
using PELTELOR.ElreVia.Controls;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Controls.PropertyControl;
using PELTELOR.ElreVia.Core.Undo;
using PELTELOR.ElreVia.UndoManager;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Jump;
using PELTELOR.ElreVia.VariableUsage;
using PELTELOR.ElreVia.ToolBox;
using PELTELOR.ElreVia.POUObject;
using PELTELOR.ElreVia.MessageService;
using PELTELOR.ElreVia.Declaration;
using PELTELOR.ElreVia.Core.Monitoring;
using PELTELOR.ElreVia.Core.Breadcrumbs;
using PELTELOR.ElreVia.Core.Language;
using PELTELOR.ElreVia.ActionEditor;
using System.Runtime.CompilerServices;
using PELTELOR.ElreVia.UtilitiesContrib;

namespace PELTELOR.ElreVia.SFCEditor
{
    /// <summary>
    /// Die gezeichnete Darstellung einer ActionBox eines SFCActionBlock-Elementes
    /// </summary>
    public class SFCActionCell : SFCMonitoringCell, ISFCDropCell
	{
        /// <summary>
		/// Der Offset gibt die Breite der Action-Option-Column zurück.  
        /// </summary>
        // offset for action flag (NON, S, R, D, IF, ...)
		private int _nXOffset;
		
		/// <summary>
		/// Konstruktor der SFCActionBoxCell-Klasse.
		/// </summary>
		/// <param name="adapter">Die SFCGfxAdapter-Instanz der SFCActionBoxCell.</param>
		public SFCActionCell(SFCGfxAdapter adapter)
			: base(adapter) 
		{
		}

		/// <summary>
		/// Gibt die Breite der Action-Option-Column zurück.
		/// </summary>
		public int XOffset 
		{
			get {return _nXOffset;}
			set {_nXOffset = value;}
		}

        public override Rectangle LayoutRectangle
        {
            get
            {
                // Reserves room to the right of the box for the debug overlay, so layout space is
                // wider than the drawn box by DebugRect.Width.
                return new Rectangle(0, 0, Width + DebugRect.Width, Height);
            }
        }

        /// <summary>
        /// Die Größe der SFCActionBoxCell als Recheckt.
        /// </summary>
        public override Rectangle DisplayRectangle
        {
            get
            {
                Rectangle rectChildren = DisplayRectangleChildren;
                // Width is the larger of the shadow margin and the debug area, so neither is
                // clipped. For example, with Width 80, a shadow of 3 and a debug width of 20, the
                // width is 100.
                int iWidth = Math.Max(Width + SFCCell.SHADOW_WIDTH, Width + DebugRect.Width);
                int iHeight = Height + SFCCell.SHADOW_WIDTH;
                Rectangle rect = new Rectangle(0, 0, iWidth, iHeight);
                // The union keeps child cells that reach outside the box inside the repaint area.
                return Rectangle.Union(rect, rectChildren);
            }
        }

		/// <summary>
		/// Die Größe der SFCActionBoxCell als Size.
		/// </summary>
        public override System.Drawing.Size PreferredSize
        {
            get
            { 
                return Size;
            }

        }

        /// <summary>
        /// Gibt wenn true zurück das der Benutzer die Position der SFCActionBoxCell ändern kann.
        /// </summary>
        public override bool UserCanMove
        {
            get { return true; }
        }

        /// <summary>
        /// Gibt wenn true zurück das der Benutzer die Größe der SFCActionBoxCell ändern kann.
        /// </summary>
        public override bool UserCanResize
        {
            get { return false; }
        }

        /// <summary>
        /// Gibt wenn true zurück das der Benutzer die Markierten Zellen ändern kann.
        /// </summary>
        public override bool UserCanSelect
        {
            get { return true; }
        }
        /// <summary>
        /// Liefert die Zelle, welche eine Quelle des InputAssistant sein kann (zum Beispiel ist die TextCell einer TextBox oder GraphicalBox InputAssistant-fähig und kann die Zelle selbst zurück geben). 
        /// Bei komplexen Zellen kann die Quell-Zelle aus unterliegenden Zellen gesucht werden. 
        /// Hinweis: InputAssistant soll nach Drag and Drop nicht weiter aktiviert bleiben
        /// </summary>
        public override SFCTextCell GetInputAssistantTargetCell()
        {
            // The item is looked up by id rather than cast, so a cell whose element is not an
            // action association yields no assistant target.
            ISFCActionAssociation action = Adapter.Implementation.GetElement(ItemId) as ISFCActionAssociation;
            if (action == null)
                return null;
            // The assistant works on the action's name text cell, sub-cell 0 of the name id, not
            // on the action box itself.
            return Adapter.GetCell(action.Name.Id, 0) as SFCTextCell;
        }

        public override GfxCell GetNeighborCell(GfxDirection direction, bool bAlternative)
		{
			switch (direction)
            {
                case GfxDirection.Up:
                    // Up goes to the previous entry in the same container; at the first entry
                    // nothing is found, and the switch falls through to return null.
                    ISFCElement pre = FindPredecessor(Item);
                    if (pre != null) return Adapter.GetCell(pre.Id,0);
                    break;
                case GfxDirection.Left:
                    // Left leads back to the step that owns this action, which is found through
                    // the parent id.
                    ISFCStep step = Adapter.Implementation.GetElement(Item.IdParent) as ISFCStep;
                    return Adapter.GetCell(step.Id, 0);
                case GfxDirection.Down:
                    // Down moves into the qualifier cell of the same action rather than to the
                    // next action.
                    ISFCActionAssociation association = Adapter.Implementation.GetElement(ItemId) as ISFCActionAssociation;
                    return Adapter.GetCell(association.Qualifier.Id, 0);
			}
			return null;
		}

//******************************************************************************
#region Get and Paint *

        /// <summary>
        /// Behandelt das Paint-Event der Zelle.
        /// </summary>
        /// <param name="e">Die dem Ereignis zugehörigen Daten.</param>
		protected override void OnPaintCellLayer(PaintEventArgs e)
		{
			// The base layer and the debug info are drawn first, so the boxes below paint over
			// them.
			base.OnPaintCellLayer(e);

            PaintDebugInfo(e);

			// One face colour is used for both parts of the box, and the border is a darker shade
			// of it.
			Color face = (Selected ? SelectionFaceColor : this.ForeColor);
			Color dark = ControlPaint.Dark(face);

            Rectangle dispRect = AbsoluteBounds;

			using (Brush brush = new SolidBrush(face))
			{
				using (Pen pen = new Pen(dark))
				{
                    // draw the selection surface for the action flags
                    dispRect = AbsoluteBounds;
                    // The left part, XOffset pixels wide, is the qualifier column, and it gets its
                    // own filled and framed rectangle.
                    dispRect.Width = _nXOffset;
				
					e.Graphics.FillRectangle(brush, dispRect);
					e.Graphics.DrawRectangle(pen, dispRect);
				}
			}

            // define the unselected or selected color for the action name
			// selected or unselected: omit display while display of action name online.
            face = (Selected ? 
                        (OnlineActive ? ActiveSelectionColor : face) : 
                        (OnlineActive ? OnlineActiveColor : face)); 
          
            // set the flag-region (XOffset will be used newly (1.2.2004))
            dispRect = AbsoluteBounds;
            
            // draw the selection surface for the name of the action
			using (Brush brush = new SolidBrush(face))
			{
				using (Pen pen = new Pen(dark))
				{
                    // The name area starts where the qualifier column ends. For example, with
                    // bounds X=10, Width=120 and XOffset=30, it spans X=40 and Width=90.
                    dispRect.X += _nXOffset;
                    dispRect.Width -= _nXOffset;
					e.Graphics.FillRectangle(brush, dispRect);
					e.Graphics.DrawRectangle(pen, dispRect);
				}
			}

			Color color = Color.Transparent;
			// Only one status frame is drawn, and the order decides which one wins: added, then
			// deleted, then changed, then accepted.
			if (_bAdded)
				color = Color.Green;
			else
				if (_bDeleted)
				color = Color.Blue;
			else 
				if (_bChanged)
				color = Color.Red;
			else 
				if (_bAccepted)
				color = Color.Gold;

			// Draw a rectangle around for drawing different status
			if (color != Color.Transparent)
			{
				using (Pen pen = new Pen(color,3))
				{
                    dispRect = AbsoluteBounds;
                    // The 3-pixel pen is inset by 2 so the frame stays inside the cell bounds.
                    dispRect.Inflate(-2, -2);
					e.Graphics.DrawRectangle(pen, dispRect);
				}
			}
		}

		/// <summary>
		/// Behandelt das AfterPaint-Event der Zelle.
		/// </summary>
	    /// <param name="e">Die dem Ereignis zugehörigen Daten.</param>
		protected override void OnPaintAboveCellLayer(PaintEventArgs e)
		{
			base.OnPaintAboveCellLayer (e);

			// The focus rectangle is drawn above the cell layer so the fills do not cover it.
			if (this.Focused)
			{
                Rectangle rectangle = AbsoluteBounds;
				rectangle.Inflate(-1,-1);
				ControlPaint.DrawFocusRectangle (e.Graphics,rectangle);
			}

            // Drop markers are shown only while the adapter holds a dragged object, and they are
            // drawn on top of everything else.
            if (Adapter.DraggedObject != null)
            {
                PaintDropPositions(e, Adapter.DraggedObject, Adapter.DropPoint);
            }
        }

        /// <summary>
        /// Rechteck für den Bereich aller überdeckter Zellen.
        /// </summary>
        public override Rectangle BoundingBoxWithSubelements
        {
            get
            {
                Rectangle boundingBox = AbsoluteBounds;
                // The box is widened by 2 on each side so the 3-pixel status frame and the focus
                // frame lie inside the reported area.
                boundingBox.Inflate(2, 2);
                return boundingBox;
            }
        }

        /// <summary>
        /// Ermittelt der Bereich zum neuen Block ablegen.
        /// </summary>
        /// <param name="objectToDrop">Objekt was abgelegt (gedroppt) wird.</param>
        /// <param name="p">Zielpunkt.</param>
        public Pos GetDropPosition(object objectToDrop, System.Drawing.Point p)
        {
            // The checks run in order ActionBlockBefore, ActionBlockAfter, then
            // ActionAssociationBefore. The first two test the same upper band, so the first match
            // decides which position is returned.
            if (objectToDrop == null) return Pos.None;

            Rectangle r;
            if (this.AcceptDropAt(objectToDrop, Pos.ActionBlockBefore)
                && Contains(Pos.ActionBlockBefore, p, out r))
            {
                return Pos.ActionBlockBefore;
            }
            else if (this.AcceptDropAt(objectToDrop, Pos.ActionBlockAfter)
                && Contains(Pos.ActionBlockAfter, p, out r))
            {
                return Pos.ActionBlockAfter;
            }
            else if (this.AcceptDropAt(objectToDrop, Pos.ActionAssociationBefore)
                && Contains(Pos.ActionAssociationBefore, p, out r))
            {
                return Pos.ActionAssociationBefore;
            }

            return Pos.None;
        }

        /// <summary>
        /// Entscheidet ob dieses Objekt abgeleget (gedroppt) werden soll.
        /// </summary>
        /// <param name="o">Instanz von Action Element.</param>
        /// <param name="pos">Die Position.</param>
        public bool AcceptDropAt(object o, Pos pos)
        {
            // Only action toolbox items are accepted; any other dragged object never yields a drop
            // position.
            if (o is IToolBoxItem && o is SFCActionToolBoxItem)
            {
                ISFCActionAssociation action = Item as ISFCActionAssociation;
                ISFCContainer actions = this.FindParent(action);
                // The index of this action in its parent container decides which markers apply.
                // The first action offers a block insert before it, the last offers one after it,
                // and every action except the first offers an association insert before it. A
                // single action gets both block markers.
                int index = actions.Find(action);
                int count = actions.Count;
                if (pos == Pos.ActionBlockBefore && index == 0)
                {
                    return true;
                }
                else if (pos == Pos.ActionBlockAfter && index == count-1)
                {
                    return true;
                }
                else if (pos == Pos.ActionAssociationBefore && index > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Zeichnet eine Markierung für die Position wo das Objekt (während Drag and Drop) abgelegt wird. 
        /// </summary>
        public void PaintDropPositions(PaintEventArgs e, object dropObj, Point dropPoint)
        {
            Rectangle r;
            Brush brush;

            #region ActionBlockBefore
            if (AcceptDropAt(dropObj, Pos.ActionBlockBefore))
            {
                bool bContains = Contains(Pos.ActionBlockBefore, dropPoint, out r);
                // The hit band is shrunk to its middle third for drawing. For example, a 30-pixel
                // band becomes 10 pixels high (30 minus 2 times 10). When hovered it grows back by
                // 2 on each side, to 14, as feedback.
                r.Inflate(0, -r.Height / 3);
                brush = Brushes.LightGray;
                if (bContains)
                {
                    brush = Brushes.LightGreen; 
                    r.Inflate(0, 2);
                    // The hovered marker registers this cell with the adapter, so the drop goes to
                    // this cell.
                    Adapter.HoveredSpecialCell = this;
                }
                e.Graphics.FillRectangle(brush, r);
                e.Graphics.DrawRectangle(Pens.Black, r);
            }
            #endregion

            #region ActionAssociationBefore
            if (AcceptDropAt(dropObj, Pos.ActionAssociationBefore))
            {
                bool bContains = Contains(Pos.ActionAssociationBefore, dropPoint, out r);
                r.Inflate(0, -r.Height / 3);
                brush = Brushes.LightGray;
                if (bContains)
                {
                    brush = Brushes.LightGreen;
                    r.Inflate(0, 2);
                    Adapter.HoveredSpecialCell = this;
                }
                e.Graphics.FillRectangle(brush, r);
                e.Graphics.DrawRectangle(Pens.Black, r);
            }
            #endregion

            #region ActionBlockAfter
            if (AcceptDropAt(dropObj, Pos.ActionBlockAfter))
            {
                bool bContains = Contains(Pos.ActionBlockAfter, dropPoint, out r);
                r.Inflate(0, -r.Height / 3);
                brush = Brushes.LightGray;
                if (bContains)
                {
                    brush = Brushes.LightGreen;
                    r.Inflate(0, 2);
                    Adapter.HoveredSpecialCell = this;
                }
                e.Graphics.FillRectangle(brush, r);
                e.Graphics.DrawRectangle(Pens.Black, r);
            }
            #endregion
        }

        /// <summary>
        /// Each band is the box height minus 2, shifted by half its height. "Before" straddles the
        /// top edge and "After" straddles the bottom edge. For a box with Y=100 and Height=40, the
        /// band starts at Y=101 with Height 38. "Before" then moves to Y=82, and "After" moves to
        /// Y=121.
        /// </summary>
        public bool Contains(Pos position, Point p, out Rectangle r)
        {
            r = new Rectangle();
            switch (position)
            {
                case Pos.ActionBlockBefore:
                    r = AbsoluteBounds;
                    r.Inflate(0, -1);
                    r.Offset(0, -r.Height / 2);
                    break;
                case Pos.ActionBlockAfter:
                    r = AbsoluteBounds;
                    r.Inflate(0, -1);
                    r.Offset(0, r.Height / 2 + 1);
                    break;
                // This uses the same band as ActionBlockBefore. Which insert is meant is decided
                // only by the action's index in AcceptDropAt.
                case Pos.ActionAssociationBefore:
                    r = AbsoluteBounds;
                    r.Inflate(0, -1);
                    r.Offset(0, -r.Height / 2);
                    break;
                default:
                    // Unknown positions leave r empty and report no hit.
                    return false;
            }
            return r.Contains(p);
        }

#endregion
    }


    /// <summary>
    /// SFCVirtualCell der gezeichneten Darstellung eines ActionBlock-Elementes
    /// </summary>
    public class SFCVirtualCell : SFCCell
	{
		private int _xLine;
		private int _yLine;
		private int _iLineHeight;
        private Rectangle _rSelection;
		
		/// <summary>
		/// Konstruktor der SFCVirtualCell-Klasse.
		/// </summary>
		/// <param name="adapter">Die SFCGfxAdapter-Instanz der SFCVirtualCell.</param>
		public SFCVirtualCell(SFCGfxAdapter adapter)
			: base(adapter) 
		{
		}

        /// <summary>
        /// The line coordinates are relative to the cell's top-left corner and are drawn as a
        /// vertical grey line. For example, xLine=5, yLine=0 and iLineHeight=20 draw from (Left+5,
        /// Top) to (Left+5, Top+20).
        /// </summary>
        public void ConnectionLine(int xLine, int yLine, int iLineHeight)
        {
            _xLine = xLine;
            _yLine = yLine;
            _iLineHeight = iLineHeight;
        }

		/// <summary>
		/// Liefert die Zelle, welche eine Quelle des InputAssistant sein kann (zum Beispiel ist die TextCell einer TextBox oder GraphicalBox InputAssistant-fähig und kann die Zelle selbst zurück geben). 
		/// Bei komplexen Zellen kann die Quell-Zelle aus unterliegenden Zellen gesucht werden. 
		/// Hinweis: InputAssistant soll nach Drag and Drop nicht weiter aktiviert bleiben
		/// </summary>
        public override SFCTextCell GetInputAssistantTargetCell()
		{
			return null;
		}

		/// <summary>
		/// Gibt nach Richtung das benachbarte corresponding Mengen Element zurück.
		/// </summary>
		/// <param name="direction">Die angegebene Richtung.</param>
		public override GfxCell GetNeighborCell(GfxDirection direction, bool bAlternative)
		{
			switch (direction)
			{
				case GfxDirection.Up: 
					ISFCElement predecessor;
					// With the alternative flag, Up jumps to the enclosing parent element instead
					// of the previous sibling.
					if (bAlternative)
					{
						predecessor = FindParent(Item);
						if (predecessor != null)
							return Adapter.GetCell(predecessor.Id, 0);
					}
					else
					{
						predecessor = FindPredecessor(Item);
						if (predecessor != null)
							return Adapter.GetCell(predecessor.Id, 0);
					}
					break;

				case GfxDirection.Down: 
					ISFCItem item = Item;
					
					// With the alternative flag, the search for the successor starts from the
					// parent, so Down leaves the enclosing structure. If there is no parent, it
					// stays on this item.
					if (bAlternative)
					{
						// exercise the alternative
						ISFCElement parent = FindParent (Item);
						if (parent != null)
							item = parent;
					}
					
					ISFCElement successor = FindSuccessor(item);
					if (successor != null)
						return Adapter.GetCell(successor.Id, 0);
					break;

				case GfxDirection.Right: 
					if (! bAlternative)
					{
						// exercise the branch associated with this step
						ISFCElement step = Adapter.Implementation.GetElement(ItemId);
						// Right moves to the name text cell of the element this cell stands for.
						return Adapter.GetCell(step.Name.Id, 0);
					}
					break;

                case GfxDirection.Left:
                    break;
			}
			return null;
		}
		
//*********************************************************
#region Get and Paint *

		/// <summary>
        /// Die Größe der SFCActionBoxCell als Recheckt.
        /// </summary>
        public override Rectangle DisplayRectangle
        {
            get
            {
                Rectangle rectChildren = DisplayRectangleChildren;
                // Unlike the action box, no shadow margin is added, only the debug area.
                Rectangle rect = new Rectangle(0, 0, Width + DebugRect.Width, Height);
                return Rectangle.Union(rect, rectChildren);
            }
        }

 		/// <summary>
		/// Die Größe der SFCActionBoxCell als Size.
		/// </summary>
        public override System.Drawing.Size PreferredSize
        {
            get { return Size; }
        }

        /// <summary>
        /// Gibt wenn true zurück das der Benutzer die Position der SFCActionBoxCell ändern kann.
        /// </summary>
        public override bool UserCanMove
        {
            get { return false; }
        }

        /// <summary>
        /// Gibt wenn true zurück das der Benutzer die Größe der SFCActionBoxCell ändern kann.
        /// </summary>
        public override bool UserCanResize
        {
            get { return false; }
        }

        /// <summary>
        /// Gibt wenn true zurück das der Benutzer die Markierten Zellen ändern kann.
        /// </summary>
        public override bool UserCanSelect
        {
            get { return true; }
        }

		/// <summary>
		/// Behandelt das Paint-Event der Zelle.
		/// </summary>
        /// <param name="e">Die dem Ereignis zugehörigen Daten.</param>
        protected override void OnPaintCellLayer(PaintEventArgs e)
		{
			base.OnPaintCellLayer (e);

			// Drawing uses _rSelection and not the cell bounds. Until SetSelectionRectangle is
			// called, it is an empty rectangle at the origin.
			Rectangle rectangle = _rSelection;
			rectangle.Inflate(-2, -2);
			ControlPaint.DrawBorder(e.Graphics,rectangle, Color.LightGray, ButtonBorderStyle.Dotted);

            using (Pen pen = new Pen(Color.LightGray))
            {
                e.Graphics.DrawLine(pen,
                    new Point(AbsoluteBounds.Left + _xLine, AbsoluteBounds.Top + _yLine),
                    new Point(AbsoluteBounds.Left + _xLine, AbsoluteBounds.Top + _yLine + _iLineHeight));
            }

			Color color = Color.Transparent;
			if(_bAdded)
				color = Color.Green;
			else
				if(_bDeleted)
				color = Color.Blue;
			else 
				if(_bChanged)
				color = Color.Red;
			else 
				if(_bAccepted)
				color = Color.Gold;

			// Draw a rectangle around for drawing different status
			if (color != Color.Transparent)
			{
				using (Pen pen = new Pen(color,3))
				{
					rectangle = _rSelection;
					// Inflating by 1 and then trimming width and height by 1 puts the 3-pixel
					// status frame just outside the dotted border.
					rectangle.Inflate(1, 1);
					rectangle.Width--;
					rectangle.Height--;
					e.Graphics.DrawRectangle(pen, rectangle);
				}
			}
		}
		
		/// <summary>
		/// Behandelt das AfterPaint-Event der Zelle.
		/// </summary>
		/// <param name="e">Die dem Ereignis zugehörigen Daten.</param>
        protected override void OnPaintAboveCellLayer(PaintEventArgs e)
		{
			base.OnPaintAboveCellLayer (e);

			if (this.Focused)
			{
                Rectangle rectangle = _rSelection;
				rectangle.Inflate(-1,-1);
				ControlPaint.DrawFocusRectangle (e.Graphics,rectangle);
			}
		}
		
        /// <summary>
        /// _rSelection Einstellung.
        /// </summary>
        public void SetSelectionRectangle(Rectangle rect)
        {
            _rSelection = rect;
        }
#endregion
	}
		
	/// <summary>
	/// SFCTextInfoCell der gezeichneten Darstellung eines Comment-Elementes
	/// </summary>
	public class SFCTextInfoCell : SFCTextCell
	{
		//*********************************************************
		#region constructors
		
		
		/// <summary>
		/// Konstruktor der SFCTextInfoCell-Klasse.
		/// </summary>
		/// <param name="adapter">Die SFCGfxAdapter-Instanz der SFCTextInfoCell.</param>
		public SFCTextInfoCell(SFCGfxAdapter adapter)
			: base(adapter) 
		{
		}
		#endregion
		

		#region public methods
		
		/// <summary>
		/// Gibt nach Richtung das benachbarte corresponding Mengen Element zurück.
		/// </summary>
		/// <param name="direction">Die angegebene Richtung.</param>
		public override GfxCell GetNeighborCell(GfxDirection direction, bool bAlternative)
		{
			// Info text cells are not keyboard targets, so navigation never leaves them in any
			// direction.
			return null;
		}
	  		#endregion

        //*********************************************************
        #region User Actions

        /// <summary>
        /// Gibt wenn true zurück das der Benutzer die Markierten Zellen ändern kann.
        /// </summary>
        public override bool UserCanSelect
        {
            // Info text cells cannot be selected by the user.
            get { return false; }
        }

        #endregion

	}
	
	/// <summary>
	/// SFCBranchPostCell der gezeichneten Darstellung eines SFCConnector-Elementes
	/// </summary>
	public class SFCBranchPostCell : SFCCell
	{
		long _lId;
		SFCBranchCell _sfcBranchCell;

		#region constructors		
		
		/// <summary>
		/// Konstruktor der SFCConnectorCell-Klasse.
		/// </summary>
		/// <param name="adapter">Die SFCGfxAdapter-Instanz der SFCConnectorCell.</param>
        public SFCBranchPostCell(SFCGfxAdapter adapter, long lId, SFCBranchCell sfcBranchCell)
			: base(adapter) 
		{
			// The branch cell is kept so painting can query Parallel and ParallelYOffset. It must
			// not be null, because painting reads it without a check.
			_lId = lId;
			_sfcBranchCell = sfcBranchCell;
		}
		#endregion
		

		#region public methods
        /// <summary>
        /// Liefert die Zelle, welche eine Quelle des InputAssistant sein kann (zum Beispiel ist die TextCell einer TextBox oder GraphicalBox InputAssistant-fähig und kann die Zelle selbst zurück geben). 
        /// Bei komplexen Zellen kann die Quell-Zelle aus unterliegenden Zellen gesucht werden. 
        /// Hinweis: InputAssistant soll nach Drag and Drop nicht weiter aktiviert bleiben
        /// </summary>
        public override SFCTextCell GetInputAssistantTargetCell()
        {
            return null;
        }

        /// <summary>
        /// Gibt nach Richtung das benachbarte corresponding Mengen Element zurück.
        /// </summary>
        /// <param name="direction">Die angegebene Richtung.</param>
        public override GfxCell GetNeighborCell(GfxDirection direction, bool bAlternative)
        {
            switch (direction)
            {
                case GfxDirection.Up:
                    // With the alternative flag, Up goes to the branch cell itself, at sub-cell 0
                    // of this id.
                    if (bAlternative)
                        return Adapter.GetCell(ItemId, 0);

                    // last element of the first segment of the branch
                    ISFCBranch branch = Adapter.Implementation.GetElement(ItemId) as ISFCBranch;
                    // Otherwise Up goes to sub-cell 1 of the last element in the first segment. If
                    // the branch has no segments, or the first segment is empty, Up returns null.
                    if (branch != null && branch.SegmentCount > 0)
                    {
                        ISFCSegment segment = branch.GetSegment(0);
                        if (segment.Count > 0)
                        {
                            ISFCElement lastElement = segment.GetElement(segment.Count - 1);
                            return Adapter.GetCell(lastElement.Id, 1);
                        }
                    }
                    break;

                case GfxDirection.Down:
                    ISFCItem item = Item;
                    bool bFirstCell = false;

                    if (bAlternative)
                    {
                        ISFCElement parent = FindParent(Item);
                        if (parent != null)
                        {
                            item = parent;
                        }
                        else
                        {
                            bFirstCell = false;
                            // When there is no parent, the successor is used, and bFirstCell
                            // records whether its first sub-cell is meant.
                            item = FindSuccessor(item, out bFirstCell);
                        }

                        // This looks up the element for the item after the alternative step; only
                        // a branch is a target here. If it is not a branch, the normal successor
                        // search below runs on the same item.
                        ISFCBranch parentBranch = Adapter.Implementation.GetElement(item) as ISFCBranch;
                        if (parentBranch != null)
                            return Adapter.GetCell(parentBranch.Id, bFirstCell ? 0 : 1);
                    }

                    // The flag is reset so that a value from the alternative path does not change
                    // which sub-cell the successor lookup picks.
                    bFirstCell = false;
                    ISFCElement successor = item != null ? FindSuccessor(item, out bFirstCell) : null;
                    if (successor != null)
                        return Adapter.GetCell(successor.Id, bFirstCell ? 0 : 1);
                    break;

                case GfxDirection.Right:
                    if (!bAlternative)
                    {
                        ISFCElement element = Adapter.Implementation.GetElement(ItemId);
                        return Adapter.GetCell(element.Name.Id, 0);
                    }
                    break;

                case GfxDirection.Left:
                    break;
            }
            return null;
        }
		#endregion

        #region SFCRenderEngine properties

        /// <summary>
        /// Die Größe der SFCConnectorBoxCell als Recheckt.
        /// </summary>
        public override Rectangle DisplayRectangle
        {
            get { return new Rectangle(0, 0, Width, Height); }
        }

        /// <summary>
        /// Die Größe der SFCConnectorCell als Size.
        /// </summary>
        public override System.Drawing.Size PreferredSize
        {
            get { return Size; }
        }

        /// <summary>
        /// Gibt wenn true zurück das der Benutzer die Position der SFCConnectorCell ändern kann.
        /// </summary>
        public override bool UserCanMove
        {
            get { return true; }
        }

        /// <summary>
        /// Gibt wenn true zurück das der Benutzer die Größe der SFCConnectorCell ändern kann.
        /// </summary>
        public override bool UserCanResize
        {
            get { return false; }
        }

        /// <summary>
        /// Gibt wenn true zurück das der Benutzer die Markierten Zellen ändern kann.
        /// </summary>
        public override bool UserCanSelect
        {
            get { return true; }
        }

        /// <summary>
        /// Behandelt das Paint-Event der Zelle.
        /// </summary>
        /// <param name="e">Die dem Ereignis zugehörigen Daten.</param>
        protected override void OnPaintAboveCellLayer(PaintEventArgs e)
        {
            base.OnPaintAboveCellLayer(e);

            Color paintcolor = Color.Black;

            if (this.Focused)
            {
                Rectangle rectangle = AbsoluteBounds;
                // The focus frame is widened horizontally only, because the post is a narrow
                // vertical cell.
                rectangle.Inflate(2, 0);
                ControlPaint.DrawFocusRectangle(e.Graphics, rectangle);
            }

            // Hover lines are drawn only while no hanging drop is in progress, so they do not
            // compete with the drop feedback.
            bool bPaintSequenceAssociation =
                UserCanSelect
                && CanHoover
                && (this == Adapter.Control.HoveredCell)
                && Adapter.HangingDropStartCell == null;

            using (Pen pen = new Pen(paintcolor))
            {
                if (bPaintSequenceAssociation)
                {
                    // Lines are placed relative to the vertical centre. For example, with Top=100,
                    // Bottom=140 and ParallelYOffset=3, a parallel branch gets lines at 117 and
                    // 123, and an alternative branch gets one line at 120.
                    int y = (this.AbsoluteBounds.Bottom + this.AbsoluteBounds.Top) / 2;
                    if (_sfcBranchCell.Parallel)
                    {
                        // im Parallelzweig erfolgt der Anschluß der Sequenz auf einer Höhe
                        // oberhalb und unterhalb der Delimiter
                        // die Höhenabstände berechnen:
                        int iOffset = _sfcBranchCell.ParallelYOffset;
                        e.Graphics.DrawLine(
                            pen,
                            new Point(AbsoluteBounds.Left, y - iOffset),
                            new Point(AbsoluteBounds.Right, y - iOffset)
                        );
                        e.Graphics.DrawLine(
                            pen,
                            new Point(AbsoluteBounds.Left, y + iOffset),
                            new Point(AbsoluteBounds.Right, y + iOffset)
                        );
                    }
                    else
                    {
                        // im Alternativzweig, wie gehabt, in einer Höhe malen
                        e.Graphics.DrawLine(
                            pen,
                            new Point(AbsoluteBounds.Left, y),
                            new Point(AbsoluteBounds.Right, y)
                        );
                    }
                }
            }
        }

		/// <summary>
		/// Behandelt das Paint-Event der Zelle.
		/// </summary>
        /// <param name="e">Die dem Ereignis zugehörigen Daten.</param>
        protected override void OnPaintCellLayer(PaintEventArgs e)
		{
			base.OnPaintCellLayer (e);

			Rectangle rectangle = AbsoluteBounds;
            
			// Paint debug info
			PaintDebugInfo (e);

            Color paintcolor = Color.Black;
			Color face = SelectionFaceColor;

			face = (Selected ? SelectionFaceColor : this.ForeColor);
			// When selected, the fill is one pixel wider on each side and one pixel shorter at top
			// and bottom.
			if (Selected)
			{
				rectangle.Inflate(1, -1);
				using (Brush brush = new SolidBrush(face))
				{
					e.Graphics.FillRectangle(brush, rectangle);
				}
			}

			bool bPaintSequenceAssociation =
					UserCanSelect
					&& CanHoover
					&& (this == Adapter.Control.HoveredCell)
					&& Adapter.HangingDropStartCell == null;

            using (Pen pen = new Pen(paintcolor))
            {
				// The lines are painted here when the cell is selected, or when it is focused but
				// not hovered. The hovered case is painted by OnPaintAboveCellLayer, so focused
				// and hovered does not draw them twice.
				if ((Focused && !bPaintSequenceAssociation) || this.Selected)
				{
					int y = (this.AbsoluteBounds.Bottom + this.AbsoluteBounds.Top) / 2;
					if (_sfcBranchCell.Parallel)
					{
						// im Parallelzweig erfolgt der Anschluß der Sequenz auf einer Höhe
						// oberhalb und unterhalb der Delimiter
						// die Höhenabstände berechnen:
						int iOffset = _sfcBranchCell.ParallelYOffset;
						e.Graphics.DrawLine(
							pen, 
							new Point(AbsoluteBounds.Left, y - iOffset), 
							new Point(AbsoluteBounds.Right, y - iOffset)
							);
						e.Graphics.DrawLine(
							pen, 
							new Point(AbsoluteBounds.Left, y + iOffset), 
							new Point(AbsoluteBounds.Right, y + iOffset)
							);
					}
					else
					{
						// im Alternativzweig, wie gehabt, in einer Höhe malen
						e.Graphics.DrawLine(
							pen, 
							new Point(AbsoluteBounds.Left, y), 
							new Point(AbsoluteBounds.Right, y)
							);
					}
				}
			}
		}
		#endregion
	}
}
