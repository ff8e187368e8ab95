/*
 * Lays out the elements of an SFC chart on a grid of graphic cells. Each Visit method fetches the
 * element's cells from the adapter and sets their location, size, text, text attributes and online
 * watches. It reports the element's extent in _rect and leaves _curPos at the element's starting
 * point, so VisitSegment stacks elements by adding each _rect height and VisitBranch places
 * segments side by side. Steps, transitions, jumps, actions and macros also place their property
 * cells to their right, in coordinates local to the owning cell. The print constructor sets page
 * dimensions, and AdaptCurrentXPos/AdaptCurrentYPos then push elements past page boundaries;
 * callers read results back through HeightInformation and Macros, and ExpandMacro re-enters
 * VisitMacro to draw a macro's contents on a new page.
 */
namespace PELTELOR.ElreVia.SFCEditor
{
	#region Imports

	using System;
	using System.Reflection;
	using System.Diagnostics;
	using System.ComponentModel.Design;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Drawing.Text;

	using PELTELOR.ElreVia.Core;
	using PELTELOR.ElreVia.Core.LanguageModel;
	using PELTELOR.ElreVia.Core.Objects;
	using PELTELOR.ElreVia.Core.Online;
	using PELTELOR.ElreVia.Core.Printing;
	using PELTELOR.ElreVia.Controls;
	using PELTELOR.ElreVia.Controls.Controls;
	using PELTELOR.ElreVia.SFCObject;
	using PELTELOR.ElreVia.TransitionObject;
	using PELTELOR.ElreVia.PropertyObject;
	using PELTELOR.ElreVia.Utilities;
	using PELTELOR.ElreVia.CommonUtility.GenericValue;
	using PELTELOR.ElreVia.OnlineUI;

	#endregion

	/// <summary>
	/// Implements the visitor pattern for layouting all symbols in the SFC cell grid 
	///  and adding and initializing cells to the grid.
	/// </summary>
	internal class SFCCellLayouter : ISFCElementVisitor
	{
		#region Constants

		/// <summary>
		/// Inset of text inside step and action cells, in pixels; transitions and jumps use half of
		/// it as the gap between their pin cell and their name.
		/// </summary>
		private const int TEXTOFFSET = 4;
		private const int TEXTOFFSET_Y = 2;

		#endregion

		#region Fields

		/// <summary>
		///  Calculated rectangle of the last element (relative to the local visitor origin ( 0, 0 ).
		/// </summary>
		System.Drawing.Rectangle _rect;

		/// <summary>
		/// Current layout point relative to the visitors origin (0, 0 ) of the bottom-left end of the graphic element.
		/// </summary>
		System.Drawing.Point _curPos;

		/// <summary>
		/// Defines if the current element is the first element in the given root segment.
		/// </summary>
		bool _bToplevel;

		/// <summary>
		/// When set, each transition with a variable name gets a second watch on that name plus
		/// "__" through AddValidatedMonitoring.
		/// </summary>
		bool _bCalcActiveTransOnly;

		/// <summary>
		/// Stays true until the first step or macro is laid out; only that first element at top
		/// level is drawn without a top pin of one GridSize.
		/// </summary>
		bool _bFirstStep = true;

		/// <summary>
		/// Attached to the Changed event of every watch created here; the print constructor sets it
		/// to null, so watches created while printing get no handler.
		/// </summary>
		OnlineVarRefEventHandler _ehVarRef;

		/// <summary>
		/// Reference to the gfx adapter with all the gfx cells.
		/// </summary>
		protected SFCGfxAdapter _adapter;

	    /// <summary>
	    /// Page size used for pagination; -1 turns it off, which is always the case in the editor
	    /// constructor and may also be set by the print constructor when the page is too small.
	    /// </summary>
	    int _nPageWidth = -1;
        int _nPageHeight = -1;
        /// <summary>
        /// Height missing from the current page compared with a full page; it is added to Y before
        /// dividing by the page height, so page boundaries are measured from the top of a full
        /// page.
        /// </summary>
        int _nPageYOffset = -1;
        
        /// <summary>
        /// Project handle and object guid are used to look up the transition and action sub-objects
        /// of this chart.
        /// </summary>
        int _nProjectHandle;
        Guid _objGuid;
        /// <summary>
        /// InstancePath gates all monitoring; OnlineApplication decides IsOnline and therefore
        /// whether text cells are read-only.
        /// </summary>
        OnlineState _onlineState;
        bool _bReadOnly;

        /// <summary>
        /// Set by LowestPoint; VisitTransition stretches its pin down to this Y when the transition
        /// ends above it.
        /// </summary>
        int _yLowestCurPos;

        /// <summary>
        /// Macros met in print mode are collected here; _bExpandMacro makes the next VisitMacro
        /// visit the macro's inner segment instead of drawing a macro cell.
        /// </summary>
        private LList<ISFCMacro> _macros;
        private bool _bExpandMacro;

		#endregion
		
		#region Construction

		/// <summary>
		/// Constructor for the SFC element visitor, which takes care of the positioning and initialization of 
		/// all graphic elements.
		/// </summary>
		/// <param name="adapter">Cell grid encapsulation with all the cells.</param>
		public SFCCellLayouter( int nProjectHandle, 
                                Guid objGuid, 
                                SFCGfxAdapter adapter, 
                                OnlineState onlineState, 
                                bool bToplevel, 
                                bool bCalcActiveTransOnly,
                                bool bReadOnly )
		{
			// Editor layout starts one SegmentPaintOffset in from both edges and has no
			// pagination, because the page fields keep -1.
			_adapter = adapter;
            _nProjectHandle = nProjectHandle;
            _objGuid = objGuid;
            _onlineState = onlineState;
			_curPos = new Point( SegmentPaintOffset, SegmentPaintOffset );
            _bToplevel = bToplevel;
			// The adapter's handler is kept so every watch created during layout reports value
			// changes to the adapter.
			_ehVarRef = _adapter.OnlineVarRefChanged;
			_bCalcActiveTransOnly = bCalcActiveTransOnly;
            _bReadOnly = bReadOnly;
		}

		/// <summary>
		/// Constructor for the SFC element visitor, which takes care of the positioning and initialization of 
		/// all graphic elements in print mode.
		/// </summary>
		/// <param name="adapter">Cell grid encapsulation with all the cells.</param>
		/// <param name="ctx">Print context for the paginator.</param>
		public SFCCellLayouter( int nProjectHandle,
                                Guid objGuid,
                                SFCGfxAdapter adapter, 
                                IPrintContext ctx, 
                                bool bReadOnly )
		{
			_adapter = adapter;
            _nProjectHandle = nProjectHandle;
            _objGuid = objGuid;
            _onlineState = new OnlineState();
			_curPos = new Point( 2, 0 );
			_bToplevel = true;
			// No change handler in print mode, since printed output is not updated live.
			_ehVarRef = null;
            _bReadOnly = bReadOnly;

            // Pagination is switched off per axis when a page cannot hold one step or one action
            // with its qualifier across, or one step plus two half-grid pins down; e.g. adapter
            // grid 20 gives GridSize 10, so the height needs StepSizeHeight + 20.
            int nWidth = ctx.FullPageRect.Width;
            int nHeight = ctx.FullPageRect.Height;
            // E.g. a full page of 1000 and a current page of 900 give an offset of 100.
            _nPageYOffset = ctx.FullPageRect.Height - ctx.ThisPageRect.Height;

            if (nWidth < Math.Max(StepSizeWidth, ActionTotalWidth))
                nWidth = -1;

			if ( nHeight < StepSizeHeight + ( 2 * GridSize ) )
				nHeight = -1;
            
			_nPageWidth = nWidth;
			_nPageHeight = nHeight;
		}

		#endregion

		#region Layout properties

		/// <summary>
		/// Sizes are grid units from the adapter times the adapter's grid size in pixels.
		/// </summary>
		private int StepSizeWidth { get { return _adapter.StepWidth * _adapter.GridSize; } }
		/// <summary>
		/// Step height adds room for text insets and for the entry/exit action boxes; e.g.
		/// StepHeight 2 and grid 20 give 40 + 8 + 22 = 70.
		/// </summary>
		private int StepSizeHeight { get { return _adapter.StepHeight * _adapter.GridSize + ( 2 * TEXTOFFSET ) + InternalActionSize; } }

		private int ActionSizeWidth { get { return _adapter.ActionWidth * _adapter.GridSize; } }
		/// <summary>
		/// One grid row plus vertical text insets; grid 20 gives 24.
		/// </summary>
		private int ActionSizeHeight { get { return _adapter.GridSize + TEXTOFFSET_Y * 2; } }
		/// <summary>
		/// An action cell holds the qualifier column on its left and the action name on its right.
		/// </summary>
		private int ActionTotalWidth { get { return ActionSizeWidth + QualifierSizeWidth; } }

		private int BranchSizeWidth { get { return StepSizeWidth; } }
		private int BranchSizeHeight { get { return _adapter.GridSize; } }

		private int QualifierSizeWidth { get { return _adapter.QualifierWidth * _adapter.GridSize; } }

		private int PropertySizeWidth { get { return _adapter.PropertyWidth * _adapter.GridSize; } }
		private int PropertySizeHeight { get { return _adapter.GridSize; } }
		private int PropertyCellsOffset { get { return _adapter.GridSize; } }

		private int ActionPinLen { get { return _adapter.GridSize; } }

        /// <summary>
        /// Edge length of the square entry and exit action boxes drawn in the step's lower corners.
        /// </summary>
        private int InternalActionSize { get { return _adapter.GridSize + TEXTOFFSET_Y; } }

		/// <summary>
		/// Horizontal centre of a step; pins of steps, transitions, jumps and branches are drawn
		/// along this line.
		/// </summary>
		private int TopPinXOffset { get { return StepSizeWidth / 2; } }
		private int SegmentPaintOffset { get { return _adapter.GridSize; } }

		#endregion

		#region Utilities

		/// <summary>
		/// Layouts a property cell of the given element below the current position.
		/// </summary>
		/// <param name="element">Element which holds the attribute.</param>
		/// <param name="cell">Property cell to layout.</param>
		protected void LayoutPropertyCell( ISFCElement element, SFCPropertyTextCell cell )
		{
			// The element must be an ISFCAttributeContainer that holds an attribute with the
			// cell's guid, otherwise the cast or the dereference fails.
			ISFCAttribute attribute = ( (ISFCAttributeContainer)element ).GetAttribute( cell.AttributeGuid );
			string stText;
			// Enum attributes show their display identifier for the current value; all others show
			// their symbolic value.
			IEnumValue enumValue = attribute.Value as IEnumValue;
			if ( enumValue != null )
				stText = enumValue.GetDisplayIdentifier( enumValue.LongValue );
			else
				stText = attribute.Value.SymbolicValue;

			cell.Text = stText;
			// An empty text hides the cell and yields a zero-size _rect, so callers that sum _rect
			// heights and widths add nothing for it.
			if ( stText.Length > 0 )
			{
				int nHeight = PropertySizeHeight;
				ISFCAttributeDescription3 description = _adapter.Implementation.GetAttributeDescription( attribute.AttributeId ) as ISFCAttributeDescription3;
				if ( description != null && description.MultiLineEdit )
				{
					// round the preferred height up to a multiple of the property height
					nHeight = cell.GetPreferredHeight( PropertySizeWidth );
					// Rounds up to whole property rows, e.g. a preferred height of 45 with rows of
					// 20 gives (45 + 19) / 20 * 20 = 60.
					nHeight = ( nHeight + PropertySizeHeight - 1 ) / PropertySizeHeight * PropertySizeHeight;
				}

				// Page adaptation can move _curPos, so the cell is placed only after both calls.
				AdaptCurrentXPos( PropertySizeWidth );
				AdaptCurrentYPos( nHeight );
				cell.LocalVisible = true;
				// Callers set _curPos to coordinates local to the owning cell before calling, so
				// this location is relative to that cell.
				cell.Location = new Point( _curPos.X, _curPos.Y );
				cell.Size = new Size( PropertySizeWidth, nHeight );
				_rect = new Rectangle( _curPos, cell.Size );
			}
			else
			{
				cell.LocalVisible = false;
				cell.Location = new Point( 0, 0 );
				cell.Size = new Size( 0, 0 );
				_rect = new Rectangle( _curPos, new Size( 0, 0 ) );
			}
		}

		/// <summary>
		/// Layouts a monitoring cell and adds its expression to the monitoring list. ( If the application is online. )
		/// </summary>
		/// <param name="cell">Monitoring cell to layout.</param>
		protected void LayoutMonitoringCell( SFCMonitoringTextCell cell )
		{
			// The cell is shown only when an instance path is known; it stays visible even when no
			// watch can be created.
			if ( _onlineState.InstancePath != null )
			{
				// The expression is resolved relative to the instance, joined to the instance path
				// with a dot.
				string stVariableRef = _onlineState.InstancePath + "." + cell.Expression;

				ILanguageModelManager manager = APEnvironment.LanguageModelMgr;
				IVarRef varRef = manager.GetVarReference( stVariableRef );
				// A watch is created only for a reference with address information that is not
				// flagged SampleOnStart.
				if ( varRef.AddressInfo != null && !varRef.GetFlag( VarRefFlag.SampleOnStart ) )
				{
					IOnlineVarRef2 onlineVarRef = APEnvironment.OnlineMgr.CreateWatch( varRef ) as IOnlineVarRef2;
					if ( onlineVarRef != null )
					{
						// The tag links the watch back to its cell, so the change handler can find
						// the cell to repaint.
						onlineVarRef.Tag = cell;
						cell.OnlineVarRef = onlineVarRef;
						if ( _ehVarRef != null )
						{
							onlineVarRef.Changed += _ehVarRef;
						}
					}
				}

				cell.LocalVisible = true;
				cell.Location = new Point( _curPos.X, _curPos.Y );
				// Unlike property cells, monitoring cells get no page adaptation and always one
				// property row of height.
				cell.Size = new Size( PropertySizeWidth, PropertySizeHeight );
				_rect = new Rectangle( _curPos, cell.Size );
			}
			else
			{
				cell.LocalVisible = false;
				cell.Location = new Point( 0, 0 );
				cell.Size = new Size( 0, 0 );
				_rect = new Rectangle( _curPos, new Size( 0, 0 ) );
			}
		}
	    
        /// <summary>
		/// Add 'nWidth' to the current x position 'this._curPos.X' and modify the value to the next page
		/// if appropriate.
		/// </summary>
		/// <param name="nWidth">New width to add.</param>
		private void AdaptCurrentXPos( int nWidth )
		{
			// Works out whether the span from X to X + nWidth falls on two pages and, if so, moves
			// X to the start of the next page plus SegmentPaintOffset; e.g. page 500, X 450, width
			// 100 give indices 0 and 1, so X becomes 500 + offset. Ending exactly on the boundary
			// also counts as crossing.
			if ( _nPageWidth > 0 )
			{
				int nPageInsert = (_curPos.X) / _nPageWidth;
                int nPageAppend = (_curPos.X + nWidth) / _nPageWidth;
				if ( nPageInsert != nPageAppend )
				{
					_curPos.X = ( nPageInsert + 1 ) * _nPageWidth + SegmentPaintOffset;
				}
			}
		}

		/// <summary>
		/// Add 'nHeight' to the current y position 'this._curPos.Y' and modify the value to the next page
		/// if appropriate.
		/// </summary>
		/// <param name="nHeight">New height to add.</param>
		private void AdaptCurrentYPos( int nHeight )
		{
			if ( _nPageHeight > 0 )
			{
                // Same test on Y with the page offset added; e.g. page 1000, offset 100, Y 850,
                // height 70 give indices 0 and 1, so Y becomes 1000 + 1 - 100 = 901, one pixel
                // below the boundary in full-page terms.
                int nPageInsert = (_nPageYOffset + _curPos.Y) / _nPageHeight;
                int nPageAppend = (_curPos.Y + _nPageYOffset + nHeight) / _nPageHeight;
				if ( nPageInsert != nPageAppend )
				{
					_curPos.Y = ( nPageInsert + 1 ) * _nPageHeight + 1 - _nPageYOffset;
				}
			}
		}

		/// <summary>
		/// Add a variable name to the monitoring list. ( If the application is online. )
		/// </summary>
		/// <param name="stVariable">Variable name relative to the instance.</param>
		private void AddMonitoring( SFCMonitoringCell cell, string stVariable )
		{
            // Creates a watch for the cell the same way LayoutMonitoringCell does, but changes no
            // layout; offline it does nothing.
            if (_onlineState.InstancePath != null)
            {
                // convert the instance path in e.g. 'sfcinst.t1' to 'Plc.app/prg.sfcinst.t1'
                string stVariableRef = _onlineState.InstancePath + "." + stVariable;
			
				ILanguageModelManager manager = APEnvironment.LanguageModelMgr;
                IVarRef varRef = manager.GetVarReference(stVariableRef);
                if (varRef.AddressInfo != null && !varRef.GetFlag(VarRefFlag.SampleOnStart))
                {
					IOnlineVarRef2 onlineVarRef = APEnvironment.OnlineMgr.CreateWatch( varRef ) as IOnlineVarRef2;
					if ( onlineVarRef != null )
					{
						onlineVarRef.Tag = cell;
						cell.OnlineVarRef = onlineVarRef;
					    if(_ehVarRef != null)
					    {
					        onlineVarRef.Changed += _ehVarRef;
					    }
					}
                }
			}
		}

		/// <summary>
		/// Add a variable name to the monitoring list. ( If the application is online. )
		/// </summary>
		/// <param name="stVariableValid">Variable name relative to the instance.</param>
		private void AddValidatedMonitoring( SFCValidatedMonitoringCell cell, string stVariableValid)
		{
            // Also skips null or empty names, and stores the watch as the cell's validity
            // reference instead of its main reference.
            if (_onlineState.InstancePath != null && stVariableValid != null && stVariableValid.Length > 0)
            {
                // convert the instance path in e.g. 'sfcinst.t1' to 'Plc.app/prg.sfcinst.t1'
                string sConvertedVar = _onlineState.InstancePath + "." + stVariableValid;

                ILanguageModelManager manager = APEnvironment.LanguageModelMgr;
                IVarRef varRef = manager.GetVarReference(sConvertedVar);
                if (varRef.AddressInfo != null && !varRef.GetFlag(VarRefFlag.SampleOnStart))
                {
                    IOnlineVarRef2 onlineVarRef = APEnvironment.OnlineMgr.CreateWatch(varRef) as IOnlineVarRef2;
                    if (onlineVarRef != null)
                    {
                        onlineVarRef.Tag = cell;
                        cell.OnlineVarRefValid = onlineVarRef;
                        if (_ehVarRef != null)
                        {
                            onlineVarRef.Changed += _ehVarRef;
                        }
                    }
                }
            }
		}

		#endregion

		#region ISFCElementVisitor-Implementation

		/// <summary>
		/// Initializes an ISFCSegment element.
		/// </summary>
		/// <param name="sfcsegment">Segment element.</param>
		public void VisitSegment( ISFCSegment sfcsegment )
		{
			// The resulting rectangle starts at the entry position; each element leaves _curPos at
			// its own start and reports its extent in _rect.
			Rectangle rectOriginal = new Rectangle( _curPos, new Size() );
			Point originalPos = _curPos;

			for ( int i = 0; i < sfcsegment.ElementCount; i++ )
			{
                // visit SFC element
				sfcsegment.GetElement( i ).Accept( this );

                // add height
				rectOriginal.Height += _rect.Height;
				// Moves down by the element's height so the next element is placed directly below
				// it.
				_curPos.Y += _rect.Height;

                // and if necessary width
				if ( rectOriginal.Width < _rect.Width )
					rectOriginal.Width = _rect.Width;
			}

            // add padding for segment width
            if ( rectOriginal.Width < StepSizeWidth )
				rectOriginal.Width = StepSizeWidth;

			// Y is restored so the caller sees the same convention as for a single element:
			// _curPos at the start, extent in _rect.
			_curPos.Y = originalPos.Y;
			_rect		= rectOriginal;
		}

		/// <summary>
		/// Initializes an ISFCBranch element.
		/// </summary>
		/// <param name="sfcbranch">Branch element.</param>
		public void VisitBranch( ISFCBranch sfcbranch )
		{
			// Any step or macro visited after a branch is no longer the first top-level element.
			_bToplevel = false;
            
			// Cell index 0 is the branch line cell; index 1 is the lower post cell set up at the
			// end.
			SFCBranchCell cell = _adapter.GetCell( sfcbranch.Id, 0 ) as SFCBranchCell;
            Debug.Assert(cell != null);

			Rectangle rectOrig = new Rectangle( _curPos, new Size() );
			Point pointOrig = _curPos;

			// Adapt possibly branch width and height to page width.
			AdaptCurrentXPos( BranchSizeWidth );
			AdaptCurrentYPos( BranchSizeHeight );
			// Shifts caused by page breaks; positions measured from pointOrig are corrected by
			// them so they stay relative to the branch cell.
			int nYOffsetInitial = _curPos.Y - pointOrig.Y;
			int nXOffsetInitial = _curPos.X - pointOrig.X;

			cell.ClearSegmentInfo();	// Clear previous info, otherwise the segment indices get out of range

			// Both pins start at half a branch height; the lower one grows when the branch's
			// property cells are taller than one branch line.
			int nUpperPinLen = BranchSizeHeight / 2;
			int nLowerPinLen = nUpperPinLen;
			
			int nUpperXOffset = TopPinXOffset;

			// Y of the top branch line; segments begin one branch height below it.
			int nYBranchTop = _curPos.Y;
			_curPos.Y += BranchSizeHeight;
			int pointXNewTop = _curPos.X;
			int pointXNewLower = _curPos.X;
			for ( int i = 0; i < sfcbranch.SegmentCount; i++ )
			{
				int nSeqW = _curPos.X;
				int nPropertyW = 0;
				int nPropertyH = 0;
				// For last segment add the width of the parallel port 
				if ( i == sfcbranch.SegmentCount - 1 )
				{
					// Save the x- and y-position
					int pointXNew = _curPos.X;
					int pointYNew = _curPos.Y;

					// The branch's property cells sit to the right of the last segment, in
					// coordinates local to the branch: X is the distance from the branch start
					// plus an offset, Y starts at 0.
					_curPos.X = _curPos.X - pointOrig.X + PropertyCellsOffset;
					_curPos.Y = 0;

					foreach ( GfxCell cellColl in cell.Cells )
					{
						SFCPropertyTextCell propcell = cellColl as SFCPropertyTextCell;
						if ( propcell != null )
						{
							LayoutPropertyCell( sfcbranch, propcell );

							// Calculate the width and height of the property parallel port cell
							nPropertyH += _rect.Height;
							_curPos.Y += _rect.Height;

							if ( nPropertyW < _rect.Width )
								nPropertyW = _rect.Width;
						}
					}

					// Add the necessary space of the parallel port cell to the x-position
					if ( nPropertyW > 0 )
					{
						// The port width includes the gap between the last segment's X and the
						// property column.
						nPropertyW += PropertyCellsOffset + ( _curPos.X - pointXNew );
					}

					// Restore the x- and y-position
					_curPos.X = pointXNew;
					if ( nPropertyH > 0 )
					{
						// With properties present the last segment starts below them, and the
						// lower pin grows by their excess over one branch line; e.g. properties of
						// 60 and a branch height of 20 give a lower pin of 10 + 40 = 50.
						_curPos.Y = nYBranchTop + nPropertyH;	// Set y for the lower rectangle
						nLowerPinLen += nPropertyH - BranchSizeHeight;
					}
					else
						_curPos.Y = pointYNew;
				}

                #region sequence

				ISFCSegment sfcseg = sfcbranch.GetSegment( i );
				// Laying out the segment leaves its size in _rect and _curPos at the segment's
				// start.
				sfcseg.Accept( this );
				// add width of sequence incl the width of the parallel port
				rectOrig.Width += _rect.Width + ( _curPos.X - nSeqW ) + nPropertyW;
				if ( i > 0 )
					rectOrig.Width += SegmentPaintOffset;
				pointXNewTop = _curPos.X;
				int nSegmentHeight = 0;	// Height of the segment for the short segment branch condition

				// If no jump is found in this segment, take its x-position and height for the lower branch line.
				if ( sfcseg.ElementCount > 0 )
				{
					// A segment that ends in a jump does not reach the lower branch line, so only
					// segments without a jump move the lower line's end and record a height; empty
					// or jumping segments record 0.
					SFCVirtualJumpFinder finder = new SFCVirtualJumpFinder();
					sfcseg.Accept( finder );
					if ( !finder.IsJump )
					{
						pointXNewLower = _curPos.X;
						nSegmentHeight = _curPos.Y - pointOrig.Y - nYOffsetInitial + _rect.Height;
					}
				}

				// Pin position of the segment relative to the branch cell, which itself is placed
				// at the origin plus the pin offset and the page-break shift.
				cell.AddSegmentPosition( _curPos.X - pointOrig.X + nUpperXOffset - nXOffsetInitial );
				cell.AddSegmentHeight( nSegmentHeight );

				// The next segment starts to the right of this one, after one SegmentPaintOffset
				// gap.
				_curPos.X += _rect.Width + ( SegmentPaintOffset );

				// Calculate the height
				int nHeight = _rect.Height;
				// The segment's height includes the part of the property column that extends below
				// the top branch line.
				if ( nPropertyH > 0 )
					nHeight += nPropertyH - BranchSizeHeight;
				if ( rectOrig.Height < nHeight )
					rectOrig.Height = nHeight;
                #endregion sequence
			}

			// X and Y go back to the branch start before the end positions are made relative to
			// it.
			_curPos = pointOrig;

			// Turns the last segment's absolute X values into offsets from the branch start,
			// without the page-break shift.
			pointXNewTop -= _curPos.X + nXOffsetInitial;
			pointXNewLower -= _curPos.X + nXOffsetInitial;

			// Adds the top and bottom branch lines and any page-break shift on top.
			rectOrig.Height += 2 * BranchSizeHeight;
			rectOrig.Height += nYOffsetInitial;

			rectOrig.Width += nXOffsetInitial;
			_rect = rectOrig;
			_curPos = pointOrig;

			cell.Parallel = sfcbranch.Parallel;
			cell.YOffsetTop = nYOffsetInitial;
			cell.PinLen = nUpperPinLen;
			cell.PinLenLast = nLowerPinLen;
			cell.XOffset = nUpperXOffset;

			cell.XEndUpper = pointXNewTop + nUpperXOffset;
			cell.XEndLower = pointXNewLower + nUpperXOffset;
			cell.Location = new Point( _curPos.X + nUpperXOffset + nXOffsetInitial, _curPos.Y + nYOffsetInitial );
			cell.LayoutHeight = rectOrig.Height;
			cell.LayoutWidth = rectOrig.Width;
            // The line cell runs from the first to the last segment pin and is one branch line
            // high.
            cell.Size = new Size( pointXNewTop + 1, BranchSizeHeight );

            // initialize branch name
            SFCTextCell cellName = _adapter.GetCell(sfcbranch.Name.Id, 0) as SFCTextCell;
            Debug.Assert(cellName != null);

	        // The branch name is shown and enabled only for parallel branches.
	        cellName.Text = sfcbranch.Name.Value.Value;
            cellName.ReadOnly = IsOnline() || _bReadOnly;
	        // The name sits in the half step to the left of the first pin, vertically on the top
	        // branch line.
	        cellName.Location = new Point( TEXTOFFSET - nUpperXOffset, cell.YOffsetTop + nUpperPinLen - BranchSizeHeight / 2 );
            cellName.Attributes = Common.CheckInvalidChars(sfcbranch.Name.Value.Value) ? _adapter.OperandTextAttrs : _adapter.ErrorTextAttrs;
            if (cell.Parallel)
            {
                cellName.LocalEnabled = true;
                cellName.LocalVisible = true;
                cellName.Editable = true;
            }
            else
            {
                cellName.LocalEnabled = false;
                cellName.LocalVisible = false;
                cellName.Editable = false;
            }
            cellName.Editable = !_bReadOnly;
            cellName.Size = new Size(nUpperXOffset - 8, _adapter.GridSize);

	        // initialize branch post cell
            SFCBranchPostCell cellPost = _adapter.GetCell(sfcbranch.Id, 1) as SFCBranchPostCell;
            Debug.Assert(cellPost != null);

	        // AbsoluteBounds is read only after the line cell's location and layout height are
	        // set, so the post cell lines up with the lower branch line.
	        Rectangle rectAbs = cell.AbsoluteBounds;
	        int nYPos = rectAbs.Top + cell.LayoutHeight - cell.YOffsetTop - cell.PinLen - BranchSizeHeight / 2;
	        cellPost.Location	= new Point( rectAbs.Left, nYPos );
	        cellPost.Size		= cell.Size;
        }

		/// <summary>
		/// Initializes an ISFCTransition element.
		/// </summary>
		/// <param name="sfctrans">Transition element.</param>
		public void VisitTransition( ISFCTransition sfctrans )
		{
			bool bObject = false;
			bool bObjectIsEmbedded = false;
			// The trimmed name looks up a transition or property sub-object; if one exists the
			// cell is marked as an object, and if it is embedded its name becomes read-only.
			string sName = sfctrans.Name.Value.Value.Trim();
			IMetaObjectStub stub = Common.GetTransitionSubObjectByName( _nProjectHandle, _objGuid, sName, false );
			// check for a sub-object of type ITransitionObject or IPropertyObject
			if ( stub != null )
			{
				if ( typeof( ITransitionObject ).IsAssignableFrom( stub.ObjectType ) ||
					 typeof( IPropertyObject ).IsAssignableFrom( stub.ObjectType ) )
				{
					bObject = true;
					if( Common.IsTransitionObjectEmbedded( stub ) )
						bObjectIsEmbedded = true;
				}
			}

			SFCTransitionCell cell = _adapter.GetCell( sfctrans.Id, 0 ) as SFCTransitionCell;
            Debug.Assert(cell != null);

			int nYOffsetOrig = _curPos.Y;
			// GridSize is half the adapter grid, so a transition is one adapter grid high.
			int nTransHeight = 2 * GridSize;

			AdaptCurrentXPos( StepSizeWidth );
			AdaptCurrentYPos( nTransHeight );

			// The page-break shift goes into YOffset and the cell height, so the cell still starts
			// at the original Y and its pin spans the gap.
			int nYOffset = _curPos.Y - nYOffsetOrig;

			cell.YOffset = GridSize + nYOffset;

			// Centres the one-grid-wide cell on the step centre; e.g. step width 100 and grid 20
			// give a cell offset of 40 and a pin offset of 10 inside the cell.
			int nPinOffset = TopPinXOffset - _adapter.GridSize / 2;
			cell.Location = new Point( _curPos.X + nPinOffset, nYOffsetOrig );
			cell.Size = new Size(_adapter.GridSize, nTransHeight + nYOffset);
			cell.TopPinXOffset = TopPinXOffset - nPinOffset;
			cell.Object = bObject;

			if (sfctrans.VariableName != null)
			{
				// Watches the transition variable; a second watch on the same name plus "__" is
				// added only when _bCalcActiveTransOnly is set.
				AddMonitoring(cell, _adapter.GetNeutralString(sfctrans, sfctrans.VariableName));
                // only for the validated checking
                if (_bCalcActiveTransOnly)
                    AddValidatedMonitoring(cell, _adapter.GetNeutralString(sfctrans, sfctrans.VariableName) + "__");
			}

			SFCTextCell cellName = _adapter.GetCell( sfctrans.Name.Id, 0 ) as SFCTextCell;
            Debug.Assert( cellName != null );

            cellName.Text = sfctrans.Name.Value.Value;
            cellName.ReadOnly = IsOnline() || _bReadOnly || bObjectIsEmbedded;
            cellName.Editable = !_bReadOnly;
            cellName.Location = new Point( cell.Size.Width + TEXTOFFSET / 2, cell.YOffset - _adapter.GridSize / 2 );

			// TRUE and FALSE get the literal style whatever their case; invalid names get the
			// error style.
			string stName = sfctrans.Name.Value.Value.ToUpperInvariant().Trim();
            if (stName == "FALSE" || stName == "TRUE")
            {
                cellName.Attributes = _adapter.BooleanLiteral;
            }
            else if (!Common.CheckInvalidChars(stName))
            {
                cellName.Attributes = _adapter.ErrorTextAttrs;
            }
            else
            {
                cellName.Attributes = _adapter.OperandTextAttrs;
            }

			// Adapt the size of the operand cell.
			AdaptOperatorCellSize( cellName, _adapter );

			int nnewheight = 0;
			int nnewwidth = 0;

			int seqWidth = _curPos.X;
			// Property cells are placed right of the transition cell in its local coordinates,
			// starting half a grid above the transition bar.
			_curPos.X = cell.LayoutRectangle.Width + PropertyCellsOffset;
			_curPos.Y = cell.YOffset - _adapter.GridSize / 2;

			int propWidth = _curPos.X;
			foreach ( GfxCell cellColl in cell.Cells )
			{
				SFCPropertyTextCell propcell = cellColl as SFCPropertyTextCell;
				if ( propcell != null )
				{
					LayoutPropertyCell( sfctrans, propcell );
					nnewheight += _rect.Height;
					_curPos.Y += _rect.Height;

					if ( nnewwidth < _rect.Width )
						nnewwidth = _rect.Width;
				}
			}

			// Add the width of this cell to the property width
			if ( nnewwidth > 0 )
				nnewwidth += _curPos.X - propWidth + PropertyCellsOffset;

			// Calculate the new height of the transition cell.
			int nHeight = cell.LayoutRectangle.Height;
			// The cell grows when the property column reaches further down than the cell itself.
			if ( nnewheight + cell.YOffset - _adapter.GridSize / 2 > nHeight )
				nHeight = nnewheight + cell.YOffset - _adapter.GridSize / 2;

			_curPos.Y = nYOffsetOrig;
			_curPos.X = seqWidth;
			cell.Size = new Size( cell.Size.Width, nHeight );
			// The width includes the pin offset from the step's left edge, so it lines up with
			// steps in the same segment.
			_rect = new Rectangle( _curPos, new Size( nPinOffset + cell.LayoutRectangle.Width + nnewwidth , nHeight ) );

		    // A transition ending above the lowest point gets a pin extension that reaches down to
		    // it.
		    if(_rect.Bottom < _yLowestCurPos)
		    {
                cell.PinExtension = _yLowestCurPos - _rect.Bottom;
		    }
			_bToplevel = false;
		}

		/// <summary>
		/// Initializes an ISFCJump element.
		/// </summary>
		/// <param name="sfcjump">Jump element.</param>
		public void VisitJump(ISFCJump sfcjump)
		{
			SFCJumpCell cell = _adapter.GetCell(sfcjump.Id, 0) as SFCJumpCell;
            Debug.Assert(cell != null);

			// A jump takes three half-grids of height, with its bar two half-grids down.
			int nYOffsetOrig = _curPos.Y;
			int nJumpHeight = 3 * GridSize;

			AdaptCurrentXPos(StepSizeWidth);
			AdaptCurrentYPos(nJumpHeight);

			// As for transitions, the page-break shift is kept inside the cell so it still starts
			// at the original Y.
			int nYOffset = _curPos.Y - nYOffsetOrig;

			cell.YOffset = 2 * GridSize + nYOffset;

			int nPinOffset = TopPinXOffset - _adapter.GridSize / 2;
			cell.Location = new Point(_curPos.X + nPinOffset, nYOffsetOrig);
			cell.Size = new Size(_adapter.GridSize, nJumpHeight + nYOffset);
			cell.TopPinXOffset = TopPinXOffset - nPinOffset;

			SFCTextCell cellName = _adapter.GetCell(sfcjump.Name.Id, 0) as SFCTextCell;
            Debug.Assert(cellName != null);
			cellName.Text = sfcjump.Name.Value.Value;
            cellName.ReadOnly = IsOnline() || _bReadOnly;
            cellName.Editable = !_bReadOnly;
			cellName.Location = new Point( cell.Size.Width + TEXTOFFSET / 2, cell.YOffset - _adapter.GridSize / 2 );

			cellName.Attributes = Common.CheckInvalidChars(sfcjump.Name.Value.Value) ? _adapter.OperandTextAttrs : _adapter.ErrorTextAttrs;

            // Adapt the size of the operand cell.
			AdaptOperatorCellSize( cellName, _adapter );

			int nnewheight = 0;
			int nnewwidth = 0;

			int seqWidth = _curPos.X;
			// Property cells go right of the jump cell, half a grid above the bar, in cell-local
			// coordinates.
			_curPos.X = cell.LayoutRectangle.Width + PropertyCellsOffset;
			_curPos.Y = cell.YOffset - _adapter.GridSize / 2;

			int propWidth = _curPos.X;
			foreach (GfxCell cellColl in cell.Cells)
			{
				SFCPropertyTextCell propcell = cellColl as SFCPropertyTextCell;
				if (propcell != null)
				{
					LayoutPropertyCell(sfcjump, propcell);
					nnewheight += _rect.Height;
					_curPos.Y += _rect.Height;

					if (nnewwidth < _rect.Width)
						nnewwidth = _rect.Width;
				}
			}
			
            // Add the width of this cell to the property width
			if (nnewwidth > 0)
				nnewwidth += _curPos.X - propWidth + PropertyCellsOffset;

			// Calculate the new height of the jump cell.
			int nHeight = cell.LayoutRectangle.Height;
			// The cell grows to cover a property column that reaches below it.
			if (nnewheight + cell.YOffset - _adapter.GridSize / 2 > nHeight)
				nHeight = nnewheight + cell.YOffset - _adapter.GridSize / 2;

			_curPos.Y = nYOffsetOrig;
			_curPos.X = seqWidth;
			cell.Size = new Size(cell.Size.Width, nHeight);
			// The jump's extent includes the pin offset and the property column width.
			_rect = new Rectangle(_curPos, new Size(nPinOffset + cell.LayoutRectangle.Width + nnewwidth, nHeight));
			
            _curPos.Y = nYOffsetOrig;
			_bToplevel = false;
		}

		/// <summary>
		/// Initializes an ISFCStep element.
		/// </summary>
		/// <param name="sfcstep">Step element.</param>
		public void VisitStep( ISFCStep sfcstep )
		{
			SFCStepCell cell = _adapter.GetCell( sfcstep.Id, 0 ) as SFCStepCell;
            Debug.Assert(cell != null);

			// X is adapted before the origin is saved and Y after, so pOrigPoint keeps the
			// pre-break Y and the break shift becomes part of YOffset.
			AdaptCurrentXPos( StepSizeWidth );
			Point pOrigPoint = _curPos;	// safe

            // action y
			AdaptCurrentYPos( StepSizeHeight + 2 * GridSize );
			// internal YOffset
			int nYOffset = _curPos.Y - pOrigPoint.Y;
			cell.YOffset = nYOffset;
            // add virtual pin
			if ( !_bFirstStep || !_bToplevel )
				cell.YOffset += GridSize;
			_bFirstStep = false;

			Common.GetActionSubObject( _nProjectHandle, _objGuid, sfcstep.MainAction );
			Common.GetActionSubObject( _nProjectHandle, _objGuid, sfcstep.EntryAction );
			Common.GetActionSubObject( _nProjectHandle, _objGuid, sfcstep.ExitAction );

            // initialize

			Rectangle rectNew = new Rectangle( pOrigPoint, new Size() );
            // The step box starts below its top pin and any page-break shift.
            cell.Location = new Point(_curPos.X, pOrigPoint.Y + cell.YOffset); // to display step cell after internal cell
            cell.MainAction = Common.GetIdentifier(sfcstep.MainAction).Length > 0;
			cell.Size = new Size( StepSizeWidth, StepSizeHeight );
			cell.InitStep = sfcstep.InitStep;
			cell.LowerPinHeight = GridSize;
			cell.ActionPinLength = 0;
			cell.ActionPinOffset = ActionSizeHeight / 2;
			cell.TopPinXOffset = TopPinXOffset;

			if (sfcstep.ActionCount > 0)
				cell.ActionPinLength = ActionPinLen;

            // The step's active flag is watched as the step variable plus "._x".
            AddMonitoring( cell, _adapter.GetNeutralString( sfcstep, sfcstep.VariableName ) + "._x" );

			SFCTextCell cellName = _adapter.GetCell( sfcstep.Name.Id, 0 ) as SFCTextCell;
            Debug.Assert(cellName != null);
			cellName.Text = sfcstep.Name.Value.Value;
            cellName.ReadOnly = IsOnline() || _bReadOnly;
            cellName.Editable = !_bReadOnly;
            cellName.Location = new Point(TEXTOFFSET, TEXTOFFSET);
            cellName.Size = new Size(cell.Size.Width - (2 * TEXTOFFSET), _adapter.GridSize);
			cellName.Attributes = Common.CheckInvalidChars( sfcstep.Name.Value.Value ) ? _adapter.StepTextAttrs : _adapter.ErrorTextAttrs;

			SFCInternalActionCell entryActionCell = _adapter.GetCell( sfcstep.EntryAction.Id, 0 ) as SFCInternalActionCell;
            Debug.Assert(entryActionCell != null);
			// The entry action box sits in the lower-left corner and the exit box in the
			// lower-right; each is shown and enabled only when its action has an identifier.
			entryActionCell.Location = new Point(0, cell.Size.Height - InternalActionSize);
			entryActionCell.LocalVisible = Common.GetIdentifier(sfcstep.EntryAction).Length > 0;
			entryActionCell.LocalEnabled = entryActionCell.LocalVisible;
            entryActionCell.Size = new Size( InternalActionSize, InternalActionSize );

			SFCInternalActionCell exitActionCell = _adapter.GetCell( sfcstep.ExitAction.Id, 0 ) as SFCInternalActionCell;
            Debug.Assert(exitActionCell != null);
			exitActionCell.Location		= new Point(
				cell.Size.Width - InternalActionSize, cell.Size.Height - InternalActionSize );
			exitActionCell.LocalVisible = Common.GetIdentifier( sfcstep.ExitAction ).Length > 0;
			exitActionCell.LocalEnabled = exitActionCell.LocalVisible;
            exitActionCell.Size = new Size( InternalActionSize, InternalActionSize );

			// Initialize property cells:
			_curPos.Y = pOrigPoint.Y + cell.YOffset;
			// Absolute right edge of the step box; action associations are placed from here
			// because their positions are absolute, unlike the property cells.
			_curPos.X = cell.AbsoluteBounds.Left + cell.LayoutRectangle.Width;

			int pointXGeneralProp = _curPos.X; // save
			// Property cells use coordinates local to the step cell, starting one offset to the
			// right of it.
			_curPos.X = cell.Size.Width + PropertyCellsOffset;
			// Save the x-position for the monitoring cell layouter
			int seqPropCell = _curPos.X;

			// With actions present, properties start one action row down, and that row already
			// counts toward their height.
			_curPos.Y = ( ( 0 == sfcstep.ActionCount ) ? 0 : ( ActionSizeHeight ) );

			int nPropHeight = 0;
			if ( 0 < sfcstep.ActionCount )
				nPropHeight = ActionSizeHeight;

            int nPropWidth = 0;
			foreach ( GfxCell cellColl in cell.Cells )
			{
				SFCPropertyTextCell propcell = cellColl as SFCPropertyTextCell;
				if ( propcell != null )
				{
					LayoutPropertyCell( sfcstep, propcell );

					// Add height for property cell
					nPropHeight += _rect.Height;
					_curPos.Y += _rect.Height;
					if ( nPropWidth < _rect.Width )
						nPropWidth = _rect.Width;
				}
				else
				{
					SFCMonitoringTextCell monCell = cellColl as SFCMonitoringTextCell;
					// Monitoring cells are stacked in the same column as property cells.
					if ( monCell != null )
					{
						LayoutMonitoringCell( monCell );

						// Add height for monitoring cell
						nPropHeight += _rect.Height;
						_curPos.Y += _rect.Height;
						if ( nPropWidth < _rect.Width )
							nPropWidth = _rect.Width;
					}
				}
			}

			// Add width for property cell
			if ( nPropWidth > 0 )
				nPropWidth += _curPos.X - seqPropCell;

			_curPos.X = pointXGeneralProp;	// retrieve
			// Add the width of the cell to the property width
			if ( nPropWidth > 0 )
			{
				// Actions are pushed right of the property column.
				_curPos.X += nPropWidth + PropertyCellsOffset;
			}

			// Actions start level with the top of the step box.
			_curPos.Y = pOrigPoint.Y + cell.YOffset;
			int nActionHeight = 0;
			int nActionWidth = 0;

            // Each action association is laid out from _curPos and stacked below the previous one.
            for ( int i = 0; i < sfcstep.ActionCount; i++ )
			{
				ISFCElement currentAction = sfcstep.GetActionAssociation( i );
				currentAction.Accept( this );
                nActionHeight += _rect.Height;                
				_curPos.Y += _rect.Height;
				if ( nActionWidth < _rect.Width )
					nActionWidth = _rect.Width;
			}
			
            // With actions present the action pin grows to cross any property column between the
            // step and its actions.
            if ( nActionWidth > 0 )
				cell.ActionPinLength += _curPos.X - pointXGeneralProp;
			else
			{
				// Without actions the width is the property column alone, minus the trailing
				// offset added above.
				nActionWidth = _curPos.X - pointXGeneralProp;
				if ( nPropWidth > 0 )
					_curPos.X -= PropertyCellsOffset;
			}

			rectNew.Width = cell.LayoutRectangle.Width + nActionWidth;
			rectNew.Height = Math.Max( nActionHeight, nPropHeight );
			rectNew.Height = Math.Max( rectNew.Height, cell.Size.Height );
			
            // Adds the top pin shift, which holds the nYOffset page-break shift, and the lower pin;
            // the rectangle starts at pOrigPoint, before that shift.
            rectNew.Height += cell.YOffset + GridSize;

            rectNew.Height = Math.Max(rectNew.Height, cell.LayoutRectangle.Height);
            rectNew.Width = Math.Max(rectNew.Width, cell.LayoutRectangle.Width);

            // The lower pin is stretched so the step reaches the bottom of its rectangle; e.g. a
            // height of 150, box 70 and YOffset 10 give a pin of 70.
            if ( rectNew.Height > cell.LayoutRectangle.Height )
                cell.LowerPinHeight = rectNew.Height - cell.Size.Height - cell.YOffset;

			_curPos = pOrigPoint;
			_rect = rectNew;
			_bToplevel = false;
		}

        /// <summary>
        /// Initializes an ISFCActionAssociation element.
        /// </summary>
        /// <param name="sfcaa">ActionAssociation element.</param>
        public void VisitActionAssociation(ISFCActionAssociation sfcaa)
        {
            SFCActionCell cell = _adapter.GetCell(sfcaa.Id, 0) as SFCActionCell;
            Debug.Assert(cell != null);

            // X is adapted before the origin is saved, so a page break moves the whole action.
            AdaptCurrentXPos(ActionTotalWidth);
            Point origPoint = _curPos;	// safe

            // action y
            AdaptCurrentYPos(ActionSizeHeight);
            int YOffset = TEXTOFFSET_Y;
            int XOffset = TEXTOFFSET;

            // The qualifier fills the left column; the name starts right of it.
            cell.XOffset = QualifierSizeWidth;
            cell.Location    = new Point(_curPos.X, _curPos.Y);
            cell.Size        = new Size(ActionTotalWidth, ActionSizeHeight);

            // The action's active flag is watched as its variable plus ".x".
            AddMonitoring(cell, _adapter.GetNeutralString( sfcaa, sfcaa.VariableName ) + ".x");

            // Set Qualifier position and metrics
            SFCTextCell cellQualifier = _adapter.GetCell( sfcaa.Qualifier.Id, 0 ) as SFCTextCell;
            Debug.Assert(cellQualifier != null);
            cellQualifier.Text = sfcaa.Qualifier.Value.Value;
            cellQualifier.ReadOnly = IsOnline() || _bReadOnly;
            cellQualifier.Editable = !_bReadOnly;
            cellQualifier.Location = new Point(XOffset, YOffset);
            cellQualifier.Size = new Size(cell.XOffset - (2 * XOffset), _adapter.GridSize);
            cellQualifier.Attributes = Common.CheckInvalidChars(sfcaa.Qualifier.Value.Value) ? _adapter.OperandTextAttrs : _adapter.ErrorTextAttrs;

            // Set Action name position and metrics
            SFCTextCell cellName = _adapter.GetCell(sfcaa.Name.Id, 0) as SFCTextCell;
            Debug.Assert(cellName != null);
            cellName.Text = sfcaa.Name.Value.Value;
            cellName.ReadOnly = IsOnline() || _bReadOnly;
            cellName.Editable = !_bReadOnly;
            cellName.Location = new Point(cell.XOffset + XOffset, YOffset);
            cellName.Size = new Size(ActionSizeWidth - 2 * XOffset, _adapter.GridSize);
            cellName.Attributes = Common.CheckInvalidChars(sfcaa.Name.Value.Value) ? _adapter.OperandTextAttrs : _adapter.ErrorTextAttrs;

            // Initialize property cells:
            _curPos.X = cell.LayoutRectangle.Width + PropertyCellsOffset;
            _curPos.Y = 0;

            int pointXGeneralProp = _curPos.X; // save

            int nPropHeight = 0;
            int nPropWidth = 0;
            foreach (GfxCell cellColl in cell.Cells)
            {
                SFCPropertyTextCell propcell = cellColl as SFCPropertyTextCell;
                if (propcell != null)
                {
                    LayoutPropertyCell(sfcaa, propcell);

                    // Add height for property cell
                    nPropHeight += _rect.Height;
                    _curPos.Y += _rect.Height;
                    if (nPropWidth < _rect.Width)
                        nPropWidth = _rect.Width;
                }
            }

            // Add width for property cell
            if (nPropWidth > 0)
                nPropWidth += (_curPos.X - pointXGeneralProp) + PropertyCellsOffset;

            int rectWidth = cell.LayoutRectangle.Width + nPropWidth;
            int rectHeight = cell.LayoutRectangle.Height;
            // The action cell grows to the height of its property column when that is taller.
            if (rectHeight < nPropHeight)
            {
                rectHeight = nPropHeight;
                cell.Size = new Size(cell.Size.Width, rectHeight);
            }

            _curPos = origPoint;
            _rect = new Rectangle(_curPos, new Size(rectWidth, rectHeight));
        }

		/// <summary>
		/// Initializes an ISFCMacro element.
		/// </summary>
		/// <param name="sfcmacro">Marco element.</param>
		public void VisitMacro( ISFCMacro sfcmacro )
		{
            // In print mode, after ExpandMacro, the macro's inner segment is laid out in place of
            // the macro cell, once.
            if (_adapter.PrintMode && _bExpandMacro)
            {
                _bFirstStep = false;
                _bExpandMacro = false;
                sfcmacro.GetSegment().Accept(this);
            }
            else
            {
                SFCMacroCell cell = _adapter.GetCell( sfcmacro.Id, 0 ) as SFCMacroCell;
                Debug.Assert( cell != null );

                AdaptCurrentXPos( StepSizeWidth );
                Point pOrigPoint = _curPos; // safe
                AdaptCurrentYPos( StepSizeHeight + 2 * GridSize );

                int nYOffset = _curPos.Y - pOrigPoint.Y;
                cell.YOffset = nYOffset;
                // The same top-pin rule as for steps applies.
                if ( !_bFirstStep || !_bToplevel )
                    cell.YOffset += GridSize;
                _bFirstStep = false;

                cell.Location = new Point( _curPos.X, pOrigPoint.Y + cell.YOffset );
                cell.Size = new Size( StepSizeWidth, StepSizeHeight );
                cell.LowerPinHeight = GridSize;
                cell.TopPinXOffset = TopPinXOffset;

                SFCTextCell cellName = _adapter.GetCell( sfcmacro.Name.Id, 0 ) as SFCTextCell;
                Debug.Assert( cellName != null );
                cellName.Text = sfcmacro.Name.Value.Value;
                cellName.ReadOnly = IsOnline() || _bReadOnly;
                cellName.Editable = !_bReadOnly;
                cellName.Location = new Point( TEXTOFFSET, TEXTOFFSET );
                cellName.Attributes = Common.CheckInvalidChars( sfcmacro.Name.Value.Value ) ? _adapter.StepTextAttrs : _adapter.ErrorTextAttrs;
                cellName.Size = new Size( cell.Size.Width - ( 2 * TEXTOFFSET ), _adapter.GridSize );

                // Initialize property cells:
                _curPos.X = cell.LayoutRectangle.Width + PropertyCellsOffset;
                _curPos.Y = 0;
                int pointXGeneralProp = _curPos.X; // save
                int nPropHeight = 0;
                int nPropWidth = 0;
                foreach ( GfxCell cellColl in cell.Cells)
                {
                    SFCPropertyTextCell propcell = cellColl as SFCPropertyTextCell;
                    if ( propcell != null )
                    {
                        LayoutPropertyCell( sfcmacro, propcell );

                        // Add height for property cell
                        nPropHeight += _rect.Height;
                        _curPos.Y += _rect.Height;
                        if ( nPropWidth < _rect.Width )
                            nPropWidth = _rect.Width;
                    }
                }

                // Add width for property cell
                if ( nPropWidth > 0 )
                    nPropWidth += _curPos.X - pointXGeneralProp + PropertyCellsOffset;

                int rectWidth = cell.LayoutRectangle.Width + nPropWidth;
                int rectHeight = cell.LayoutRectangle.Height;
                // Unlike steps, the height check includes the page-break shift, and the lower pin
                // is stretched to the new height.
                if ( rectHeight < nYOffset + nPropHeight )
                {
                    rectHeight = nYOffset + nPropHeight;
                    cell.LowerPinHeight = rectHeight - cell.Size.Height - cell.YOffset;
                }

                // Macros met while printing are collected so the caller can expand each one later
                // through ExpandMacro.
                if ( _adapter.PrintMode )
                {
                    if ( _macros == null )
                        _macros = new LList<ISFCMacro>();
                    _macros.Add( sfcmacro );
                }

                // Old watches are dropped first; when online, the collector walks the macro's
                // contents and attaches their watches to this cell.
                cell.ClearOnlineVarRefs();
                if ( _onlineState.InstancePath != null )
                {
                    SFCMacroOnlineVarRefCollector collector = new SFCMacroOnlineVarRefCollector(cell, _onlineState.InstancePath, _ehVarRef, _adapter);
                    sfcmacro.Accept( collector );
                }

                _curPos = pOrigPoint;
                _rect = new Rectangle( _curPos, new Size( rectWidth, rectHeight ) );
            }
			_bToplevel = false;
		}        

		#endregion
	
		#region Helper

		/// <summary>
		/// Half the adapter grid; used for pins and transition and jump heights, not the full grid
		/// used for cell sizes.
		/// </summary>
		private int GridSize { get { return _adapter.GridSize / 2; } }


        /// <summary>
        /// Adapt the width of the given cell to the prefered size.
        /// </summary>
        /// <param name="cell">Cell too adopt.</param>
        /// <param name="adapter">Adapter which provides the grid size.</param>
		public static void AdaptOperatorCellSize( SFCCell cell, SFCGfxAdapter adapter )
		{
            // The cell is at least three grids wide and one grid high, and takes its preferred
            // size when that is wider.
            cell.Size = new Size(3 * adapter.GridSize, adapter.GridSize);
			if ( cell.PreferredSize.Width > cell.Size.Width )
				cell.Size = cell.PreferredSize;
		}

		/// <summary>
		/// Retrieve wether the application is online or not.
		/// </summary>
		/// <returns>True if online else false.</returns>
		private bool IsOnline()
		{
            // Online means the online state names a non-empty application guid.
            return _onlineState.OnlineApplication != Guid.Empty;
		}

		#endregion

        public void LowestPoint(int yAmount)
        {
            // Read by VisitTransition to extend pins down to this Y.
            _yLowestCurPos = yAmount;
        }

        public HeightInfo HeightInformation 
        { 
            // The setter restores only the height and the Y position; width and X stay as they
            // are.
            get { return new HeightInfo(_rect, _curPos); }
            set { _rect.Height = value.Rectangle.Height; _curPos.Y = value.Point.Y; }
        }

        public ISFCMacro[] Macros {
            get
            {
                // Returns null rather than an empty array when no macro was collected.
                return (_macros != null ? _macros.ToArray() : null);
            }
        }

        internal void ExpandMacro(ISFCMacro sfcmacro, SFCTextInfoCell textInfoCell)
        {
            // Moves to the top of the next page; e.g. page 1000, offset 0, height 200 and Y 650
            // give diff 150, so Y becomes 1000. It relies on pagination being active.
            int diff = _nPageHeight - ((_rect.Height + _nPageYOffset + _curPos.Y) % _nPageHeight);
            _curPos.Y += _rect.Height + diff;
            _bExpandMacro = true;
            // Macros found inside this expansion are collected afresh.
            _macros = null;

            Debug.Assert(textInfoCell != null);
            textInfoCell.ReadOnly = true;
            textInfoCell.Editable = false;
            textInfoCell.Location = new Point(_curPos.X, _curPos.Y);

            AdaptOperatorCellSize(textInfoCell, _adapter);

            // The expanded macro starts one grid below the info text cell.
            _curPos.Y += textInfoCell.Height + _adapter.GridSize;

            VisitMacro(sfcmacro);
        }
    }
}
