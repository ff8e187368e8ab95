/*
 * Shows one side of a graphical SFC comparison in a read-only cell editor, lets the user step into
 * and out of macros, and marks each cell with its diff state. SFCViewer owns a GfxEdControl inside
 * an InfoBarControl and drives it through an SFCGfxAdapter. SetObject must run before
 * UpdateContent, which stores the SFCDiff, regenerates the current segment's cells with
 * SFCCellGenerator and lays them out with SFCComparisingCellLayouter. That layouter has two modes:
 * without a height table it records a HeightInfo per diff flat index, and with one it reuses those
 * positions and flags cells as added, changed, deleted or accepted, swapping some for
 * SFCVirtualCell placeholders. Macro navigation, scrolling and mouse-wheel activity are raised as
 * events for the viewer's owner.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Engine;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Core.Actions;
using PELTELOR.ElreVia.Core.Notification;
using PELTELOR.ElreVia.Controls;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.PropertyView;
using PELTELOR.ElreVia.ToolBox;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.SFCEditor;
using PELTELOR.ElreVia.ProjectCompare;


namespace PELTELOR.ElreVia.SFCEditor
{
    /// <summary>
    /// Event data for MacroNavigation. When Out is true, ZoomMacro passes the id of the parent
    /// segment now shown; when false, it passes the id taken from the focused cell, which names the
    /// macro entered.
    /// </summary>
    public class MacroNavigationEventArgs
    {
        private long _id;
        private bool _bOut;
        public MacroNavigationEventArgs(long id, bool bOut)
        {
            _id = id;
            _bOut = bOut;
        }
        public long Id
        {
            get
            {
                return this._id;
            }
        }
        public bool Out
        {
            get
            {
                return this._bOut;
            }
        }

    }

    public class SFCViewer : UserControl
    {
        private IPropertyView _propertyView;

        private ISFCImplementationObject _implObj;
        private SFCGfxAdapter _adapter;
        private int _nProjectHandle;
        private Guid _objectGuid;

        /// <summary>
        /// Id of the segment being displayed. Starts at -1 and is compared with the object's IDVOID
        /// by CurrentSegment and UpdateContent.
        /// </summary>
        private long _lCurrentSegment = -1;
        /// <summary>
        /// Set through SetParentViewer; OnCellDoubleClick uses it to open the property comparison
        /// for a changed cell.
        /// </summary>
        private SFCEmbeddedDiffViewer _sfcParentViewer;
        /// <summary>
        /// Hosts _gfxEdControl as its content; its header shows the macro path whenever a non-root
        /// segment is displayed.
        /// </summary>
        private InfoBarControl _headerPanel = new InfoBarControl();

        /// <summary>
        /// Created once and handed to every SFCCellGenerator built in UpdateCells, so all generated
        /// cells get the same double-click handler.
        /// </summary>
        private EventHandler _ehDblClick;
        /// <summary>
        /// Chooses the diff side: true makes header checks, SelectedElement and the layouter use
        /// the left item, false the right item.
        /// </summary>
        private bool _bLeft;
        public event MacroNavigationEventHandler MacroNavigation;
        public event ScrollEventHandler VertScroll;
        public event MouseEventHandler Wheeled;
        /// <summary>
        /// Diff supplied by UpdateContent. DisplaySegment, SelectedElement and the layouter
        /// dereference it, so UpdateContent has to run before any of them.
        /// </summary>
        private SFCDiff _sfcDiff;
        /// <summary>
        /// Height table from the most recent LayoutCells call; null until the first layout.
        /// </summary>
        private LDictionary<int, HeightInfo> _heights = null;

        /// <summary>
        /// After the header panel takes _gfxEdControl as its content, Controls is cleared and only
        /// the panel is added, so the panel becomes this control's single child. The adapter is
        /// created last, on the editor control already configured by InitializeComponent.
        /// </summary>
        public SFCViewer()
        {
            InitializeComponent();

            _ehDblClick = new System.EventHandler(this.OnCellDoubleClick);
            this._headerPanel.HeaderVisible = false;
            this._headerPanel.ContentControl = this._gfxEdControl;
            this._headerPanel.Dock = DockStyle.Fill;
            this.Controls.Clear();
            this.Controls.Add(this._headerPanel);
            // Backspace steps out of a macro.
            this._gfxEdControl.KeyDown += delegate(object sender, KeyEventArgs e) { if (e.KeyData == Keys.Back) this.ZoomMacro(true); };

            _adapter = new SFCGfxAdapter(_gfxEdControl, false);

        }

        /// <summary>
        /// Browsable so the designer can set which side of the diff this instance shows.
        /// </summary>
        [Browsable(true)]
        public bool LeftViewer
        {
            get { return this._bLeft; }
            set { this._bLeft = value; }
        }



        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (DesignMode)
            {
                return;
            }
        }



        /// <summary>
        /// Returns the part-0 cell of an element id, or null when there is none or it is not an
        /// SFCCell.
        /// </summary>
        internal SFCCell GetCell(long id)
        {
            return this._adapter.GetCell(id, 0) as SFCCell;
        }

        /// <summary>
        /// Scroll and wheel handlers are attached only once a window handle exists and are detached
        /// again in OnHandleDestroyed, keeping the subscriptions paired with the handle's lifetime.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            _adapter.Control.Scroll += new ScrollEventHandler(this.OnScroll);
            _adapter.Control.MouseWheel += new MouseEventHandler(this.OnControlMouseWheel);
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);

            if (_propertyView != null)
            {
                IPropertyView propertyView = _propertyView;
                _propertyView = null;
                propertyView.UpdateModel();
            }

            // Removing with a new delegate works because delegates compare equal when target and
            // method match, so these lines undo the subscriptions made in OnHandleCreated.
            _adapter.Control.Scroll -= new ScrollEventHandler(this.OnScroll);
            _adapter.Control.MouseWheel -= new MouseEventHandler(this.OnControlMouseWheel);
        }


        /// <summary>
        /// Stores the project handle, object guid and implementation object used by every later
        /// lookup and passes them on to the adapter. The displayed segment is not touched here;
        /// UpdateContent decides what is shown.
        /// </summary>
        public void SetObject(int nProjectHandle, Guid objectGuid, ISFCImplementationObject implObj)
        {
            _implObj = implObj;
            _nProjectHandle = nProjectHandle;
            _objectGuid = objectGuid;

            _adapter.SetObject(nProjectHandle, objectGuid, implObj);
        }

        /// <summary>
        /// Installs a new diff and rebuilds the view. A current segment still equal to the object's
        /// void id is replaced by the root segment, while a segment chosen earlier is kept, so a
        /// refresh stays inside the macro being viewed.
        /// </summary>
        internal void UpdateContent(SFCDiff sfcDiff)
        {
            if (_implObj != null)
            {
                if (_lCurrentSegment == _implObj.IDVOID)
                {
                    _lCurrentSegment = _implObj.Root.Id;
                }
            }
            else
            {
                // No object to ask for its void id: the field's initial -1 stands for it.
                _lCurrentSegment = -1;
            }
            _sfcDiff = sfcDiff;
            RefreshEditorContent(true);
        }

        /// <summary>
        /// With bReset the current segment's cells are regenerated from scratch before layout; the
        /// layouter looks cells up by element id, so generation must come first. Layout here always
        /// runs without a height table, which only records heights into Heights. Any exception is
        /// swallowed, leaving whatever cells were produced up to that point.
        /// </summary>
        internal void RefreshEditorContent(bool bReset)
        {
            try
            {
                if (bReset)
                {
                    UpdateCells(CurrentSegment, false, true);
                }
                LayoutCells(null);
            }
            catch
            {
            }
        }

        /// <summary>
        /// bRemove runs SFCCellRemover over the element. Otherwise SFCCellGenerator runs, after
        /// ClearCells only when bReset is set, so without bReset the new cells join those already
        /// present.
        /// </summary>
        internal void UpdateCells(ISFCElement element, bool bRemove, bool bReset)
        {
            if (bRemove)
            {
                SFCCellRemover remover = new SFCCellRemover(_adapter);
                element.Accept(remover);
            }
            else
            {
                SFCCellGenerator generator = new SFCCellGenerator(_adapter, null, this._ehDblClick);
                if (bReset)
                {
                    _adapter.ClearCells();
                }
                element.Accept(generator);
            }
        }

        /// <summary>
        /// Lays out the current segment. Passing null makes the layouter record heights only;
        /// passing a table recorded earlier makes it align elements to the stored rectangles and
        /// mark their diff states. Afterwards _heights holds the table it used or built; with no
        /// current segment nothing is visited and that table stays empty or unchanged.
        /// </summary>
        internal void LayoutCells(LDictionary<int, HeightInfo> maxHeights)
        {
            ISFCSegment segment = this.CurrentSegment;

            // Only objects implementing ISFCImplementationObject2 can request
            // active-transition-only calculation; all others use false.
            bool bActive = false;
            if (_implObj is ISFCImplementationObject2)
            {
                bActive = ((ISFCImplementationObject2)_implObj).CalcActiveTransOnly;
            }
            // The segment counts as top level when it is the very root object; read-only is always
            // true here, and each layout gets a fresh OnlineState.
            SFCComparisingCellLayouter layouter = new SFCComparisingCellLayouter(_nProjectHandle, _objectGuid, _adapter, new PELTELOR.ElreVia.OnlineUI.OnlineState(),
                (segment == this.RootSegment), bActive, true, _sfcDiff, _bLeft, maxHeights);

            if (this.CurrentSegment != null)
            {
                this.CurrentSegment.Accept(layouter);
            }
            _heights = layouter.Heights;
        }

        /// <summary>
        /// Null when no object is set, when the stored id is the void id, or when the id does not
        /// resolve to a segment.
        /// </summary>
        internal ISFCSegment CurrentSegment
        {
            get
            {
                ISFCSegment segment = null;
                if (_implObj != null && _lCurrentSegment != _implObj.IDVOID)
                {
                    segment = _implObj.GetElement(_lCurrentSegment) as ISFCSegment;
                }

                return segment;
            }
        }

        /// <summary>
        /// Root segment of the implementation object, or null before SetObject.
        /// </summary>
        internal ISFCSegment RootSegment
        {
            get
            {
                ISFCSegment segment = null;
                if (_implObj != null)
                {
                    segment = _implObj.Root;
                }
                return segment;
            }
        }

        /// <summary>
        /// Both directions first end any edit in the adapter. Out moves from a macro's segment to
        /// the segment that contains the macro and selects, focuses and scrolls to the macro's
        /// cell; at the root nothing happens. In reads a macro id from the focused cell's tag and
        /// shows that macro's segment.
        /// </summary>
        public void ZoomMacro(bool bOut)
        {
            ISFCSegment root = this.RootSegment;
            ISFCSegment current = this.CurrentSegment;

            _adapter.EndEdit(true);

            if (bOut)
            {
                if (root != null && current != null)
                {
                    if (root.Id != current.Id)
                    {
                        ISFCSegment parent = this.FindParentEditorSegment(current);
                        if (parent != null)
                        {
                            // The current segment's parent is the macro that owns it; its cell is
                            // fetched only after DisplaySegment, because the switch regenerates
                            // every cell.
                            ISFCElement element = _implObj.GetElement(current.Id);
                            ISFCMacro macro = null;
                            if (element != null)
                            {
                                macro = _implObj.GetElement(element.IdParent) as ISFCMacro;
                            }
                            this.DisplaySegment(parent.Id);

                            if (macro != null)
                            {
                                GfxCell macroCell = _adapter.GetCell(macro.Id, 0);
                                if (macroCell != null)
                                {
                                    macroCell.Selected = true;
                                    _gfxEdControl.FocusedCell = macroCell;
                                    _gfxEdControl.EnsureVisible(macroCell);
                                }

                            }
                            MacroNavigation(this, new MacroNavigationEventArgs(parent.Id, true));

                        }
                    }
                }
            }
            else
            {
                // With no focused cell, zooming in does nothing and no event is raised.
                if (_gfxEdControl.FocusedCell != null)
                {
                    long nMacroId = GetId(_gfxEdControl.FocusedCell);
                    // GetId yields the void id for cells without a usable tag, which ends the zoom
                    // here.
                    if (nMacroId == _implObj.IDVOID)
                    {
                        return;
                    }

                    ISFCMacro macro = _implObj.GetElement(nMacroId) as ISFCMacro;
                    if (macro != null)
                    {
                        this.DisplaySegment(macro.GetSegment().Id);
                    }
                    // Raised with the tag's id even when that id is not a macro and the display
                    // stayed the same.
                    MacroNavigation(this, new MacroNavigationEventArgs(nMacroId, bOut));

                }
            }
        }

        /// <summary>
        /// Same navigation as ZoomMacro(bool) but raises no MacroNavigation, and zooming in uses
        /// the given Id instead of the focused cell. Returns true only when a parent segment was
        /// found going out, or Id named a macro going in.
        /// </summary>
        public bool ZoomMacro(long Id, bool bOut)
        {
            ISFCSegment root = this.RootSegment;
            ISFCSegment current = this.CurrentSegment;

            _adapter.EndEdit(true);
            bool bResult = false;
            if (bOut)
            {
                if (root != null && current != null)
                {
                    if (root.Id != current.Id)
                    {
                        ISFCSegment parent = this.FindParentEditorSegment(current);
                        if (parent != null)
                        {
                            ISFCElement element = _implObj.GetElement(current.Id);
                            ISFCMacro macro = null;
                            if (element != null)
                            {
                                macro = _implObj.GetElement(element.IdParent) as ISFCMacro;
                            }
                            this.DisplaySegment(parent.Id);

                            if (macro != null)
                            {
                                GfxCell macroCell = _adapter.GetCell(macro.Id, 0);
                                if (macroCell != null)
                                {
                                    macroCell.Selected = true;
                                    _gfxEdControl.FocusedCell = macroCell;
                                    _gfxEdControl.EnsureVisible(macroCell);
                                }

                            }
                            bResult = true;

                        }
                    }
                }
            }
            else
            {
                // An Id that is not a macro leaves the view unchanged and the result false.
                ISFCMacro macro = _implObj.GetElement(Id) as ISFCMacro;
                if (macro != null)
                {
                    this.DisplaySegment(macro.GetSegment().Id);
                    bResult = true;
                }
            }

            return bResult;
        }

        /// <summary>
        /// Reads the element id kept in the cell's Tag. A null cell, a null tag or a tag that is
        /// not a boxed long gives IDVOID, because the failed unboxing is caught.
        /// </summary>
        private long GetId(GfxCell cell)
        {
            long nResult = _implObj.IDVOID;
            if (cell != null)
            {
                try
                {
                    nResult = (long)cell.Tag;
                }
                catch
                {
                }
            }
            return nResult;
        }

        /// <summary>
        /// Switches to the segment and rebuilds its cells, then updates the header. For a non-root
        /// segment the header shows the element path joined with " -&gt; "; when the owning
        /// element's diff item lacks this side's item, the path is bracketed, so "A -&gt; B"
        /// becomes " [A -&gt; B]". The root hides the header.
        /// </summary>
        private void DisplaySegment(long idSegment)
        {
            _lCurrentSegment = idSegment;
            RefreshEditorContent(true);

            ISFCSegment root = this.RootSegment;
            ISFCSegment current = this.CurrentSegment;
            if (root != null && root.Id != current.Id)
            {
                AcceptState acceptState;
                int nFlatIndex = -1;
                // The diff item is looked up for the segment's parent, the owning macro, so the
                // bracket tells whether that macro exists on this side.
                IDiffItem diffItem = _sfcDiff.GetDiffItem(_implObj.GetElement(current.IdParent), _bLeft, out acceptState, out nFlatIndex);
                bool bExists = true;
                if (diffItem != null)
                {
                    if ((_bLeft && diffItem.LeftItem == null) || (!_bLeft && diffItem.RightItem == null))
                    {
                        bExists = false;
                    }
                }

                _headerPanel.HeaderText = _implObj.GetElementPath(current, "", " -> ");
                if (!bExists)
                {
                    _headerPanel.HeaderText = " [" + _headerPanel.HeaderText + "]";
                }
                this._headerPanel.HeaderVisible = true;
            }
            else
            {

                this._headerPanel.HeaderVisible = false;
            }
        }

        /// <summary>
        /// Walks up from the element's parent until a macro is met and returns that macro's
        /// segment, which is the segment the element is drawn in. An element with a void parent or
        /// no macro ancestor maps to the root segment.
        /// </summary>
        internal ISFCSegment GetParentEditorSegment(ISFCElement element)
        {
            if (element.IdParent != _implObj.IDVOID)
            {
                ISFCElement parent = _implObj.GetElement(element.IdParent);
                while (parent != null)
                {
                    ISFCMacro macro = parent as ISFCMacro;
                    if (macro != null)
                    {
                        return macro.GetSegment();
                    }
                    parent = _implObj.GetElement(parent.IdParent);
                }
            }
            return this.RootSegment;
        }

        /// <summary>
        /// For a segment, finds the segment that contains its owning macro: the parent must be a
        /// macro, and the search continues from that macro through GetParentEditorSegment. Any
        /// other parent yields the root segment.
        /// </summary>
        private ISFCSegment FindParentEditorSegment(ISFCElement element)
        {

            if (element.IdParent != _implObj.IDVOID)
            {
                ISFCMacro macro = _implObj.GetElement(element.IdParent) as ISFCMacro;
                if (macro != null)
                {
                    return GetParentEditorSegment(macro);
                }
            }

            return this.RootSegment;
        }

        /// <summary>
        /// The getter maps the focused cell to a diff row index. In the left viewer an item id is
        /// first looked up on the left; if that gives -1 the right side is tried, and the right
        /// viewer does the reverse. The result is -1 with no focused SFCCell, an item id of -1, or
        /// no match on either side.
        /// </summary>
        internal int SelectedElement
        {
            get
            {
                int nResult = -1;
                SFCCell sfcCell = _gfxEdControl.FocusedCell as SFCCell;
                if (sfcCell != null)
                {
                    long lItemId = sfcCell.ItemId;
                    if (lItemId != -1)
                    {
                        if (_bLeft)
                        {
                            nResult = this._sfcDiff.GetLeftDiffIndex(lItemId, false);

                            if (nResult == -1)
                            {
                                nResult = this._sfcDiff.GetRightDiffIndex(lItemId, false);

                            }
                        }
                        else
                        {
                            nResult = this._sfcDiff.GetRightDiffIndex(lItemId, false);
                            if (nResult == -1)
                            {
                                nResult = this._sfcDiff.GetLeftDiffIndex(lItemId, false);
                            }
                        }
                    }
                }
                return nResult;
            }
            set
            {
                // -1 clears the selection. Other values are mapped through the row's virtual
                // element to a real element id, and nothing happens if that mapping fails.
                if (value == -1)
                {
                    _gfxEdControl.DeselectAll();
                }
                else
                {
                    ISFCElement sfcElem = null;
                    long id = -1;
                    // A tag stands for its macro or branch; where this side has no element, the
                    // other side's element is shown as a placeholder.
                    if (_bLeft)
                    {
                        sfcElem = Untag(_sfcDiff.GetVirtualLeftSFCElement(value)) ?? Untag(_sfcDiff.GetVirtualRightSFCElement(value));
                        if (sfcElem != null)
                        {
                            id = _sfcDiff.GetLeftElementId(sfcElem.Id);
                        }
                    }
                    else
                    {
                        sfcElem = Untag(_sfcDiff.GetVirtualRightSFCElement(value)) ?? Untag(_sfcDiff.GetVirtualLeftSFCElement(value));
                        if (sfcElem != null)
                        {
                            id = _sfcDiff.GetRightElementId(sfcElem.Id);
                        }
                    }
                    if (id != -1)
                    {
                        Select(PositionHelper.CombinePosition(id, 0), -1);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces an SFCTag by the element it carries; other elements and null pass through, so
        /// the ?? fallbacks above still work.
        /// </summary>
        private static ISFCElement Untag(ISFCElement sfcElem)
        {
            return (sfcElem is SFCTag) ? (sfcElem as SFCTag).Element : sfcElem;
        }

        /// <summary>
        /// Splits the position into element id and part, then clears the selection, moves to the
        /// segment that contains the element if it differs from the current one, and selects and
        /// focuses its part-0 cell. A missing or invisible cell is retried with element.Id. The
        /// finally block scrolls to and focuses the cell whenever one was found, even if a later
        /// step threw. An id that resolves to no element changes nothing.
        /// </summary>
        public void Select(long nPosition, int nLength)
        {
            long lElementId;
            short shPart;
            PositionHelper.SplitPosition(nPosition, out lElementId, out shPart);
            ISFCElement element = _implObj.GetElement(lElementId);
            GfxCell iCell = null;
            if (element != null)
            {
                try
                {
                    _gfxEdControl.DeselectAll();
                    ISFCSegment segment = this.GetParentEditorSegment(element);
                    if (segment != null)
                    {
                        // DisplaySegment regenerates the cells, so the cell lookup below has to
                        // follow it.
                        if (segment.Id != this.CurrentSegment.Id)
                        {
                            this.DisplaySegment(segment.Id);
                        }
                    }

                    iCell = _adapter.GetCell(lElementId, 0);

                    if (iCell == null || !iCell.Visible)
                        iCell = _adapter.GetCell(element.Id, 0);


                    if (iCell != null)
                    {
                        iCell.Selected = true;
                        _gfxEdControl.FocusedCell = iCell;
                    }
                }
                finally
                {
                    if (iCell != null)
                    {
                        _gfxEdControl.EnsureVisible(iCell);
                        _gfxEdControl.Focus();
                    }
                }
            }
        }


        /// <summary>
        /// ZoomMacro(false) works from the focused cell, not from sender. Step, transition, jump
        /// and action cells open the parent viewer's property comparison only when the layouter
        /// marked them Changed; all other cells are ignored.
        /// </summary>
        private void OnCellDoubleClick(object sender, EventArgs e)
        {
            if (sender is SFCMacroCell)
            {
                this.ZoomMacro(false);
            }
            else if (sender is SFCStepCell || sender is SFCTransitionCell || sender is SFCJumpCell || sender is SFCActionCell)
            {
                if ((sender as SFCCell).Changed)
                {
                    ISFCElement element = (sender as SFCCell).Item as ISFCElement;
                    _sfcParentViewer.OpenPropertiesCompareView(element, _bLeft);

                }
            }
        }

        /// <summary>
        /// A right click opens the frame's context menu at the click position, given in the editor
        /// control's coordinates.
        /// </summary>
        private void OnControlMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                APEnvironment.Engine.Frame.DisplayContextMenu(Guid.Empty, null, null, _gfxEdControl, new Point(e.X, e.Y));
            }
        }

        /// <summary>
        /// Forwards wheel events with this viewer as sender; does nothing without subscribers.
        /// </summary>
        private void OnControlMouseWheel(object sender, MouseEventArgs e)
        {
            if (Wheeled != null)
            {
                this.Wheeled(this, e);
            }
        }

        /// <summary>
        /// After RefreshEditorContent this is the table recorded by a first layout pass, keyed by
        /// diff flat index.
        /// </summary>
        internal LDictionary<int, HeightInfo> Heights
        {
            get
            {
                return this._heights;
            }
        }

        internal ISFCImplementationObject SFCImplementationObject
        {
            get
            {
                return this._implObj;
            }
        }

        /// <summary>
        /// OnCellDoubleClick forwards changed cells to the viewer set here.
        /// </summary>
        internal void SetParentViewer(SFCEmbeddedDiffViewer sfcEmbeddedDiffViewer)
        {
            this._sfcParentViewer = sfcEmbeddedDiffViewer;
        }

        /// <summary>
        /// Exposes the editor control's AutoScrollPosition so it can be read and set from outside
        /// this viewer.
        /// </summary>
        public Point ScrollPosition
        {
            get { return  this._gfxEdControl.AutoScrollPosition; }
            set { this._gfxEdControl.AutoScrollPosition = value; }
        }

        #region region container components

        /// <summary>
        /// Every scroll event of the editor control, whatever its orientation, is raised again as
        /// VertScroll with this viewer as sender.
        /// </summary>
        protected virtual void OnScroll(object sender, ScrollEventArgs e)
        {
            if (VertScroll != null)
                VertScroll(this, e);
        }

        #endregion

        #region generated

        private IContainer components;
        private GfxEdControl _gfxEdControl;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SFCViewer));
            this._gfxEdControl = new PELTELOR.ElreVia.Controls.Controls.GfxEdControl();
            this.SuspendLayout();
            // 
            // _gfxEdControl
            // 
            this._gfxEdControl.AllowDrop = true;
            resources.ApplyResources(this._gfxEdControl, "_gfxEdControl");
            this._gfxEdControl.AutoUpdateCanvasSize = true;
            this._gfxEdControl.BackColor = System.Drawing.SystemColors.Window;
            this._gfxEdControl.CanvasSize = new System.Drawing.Size(32, 32);
            this._gfxEdControl.CausesValidation = false;
            this._gfxEdControl.CellSelectionHandler = null;
            this._gfxEdControl.CenterPoint = new System.Drawing.Point(190, 165);
            this._gfxEdControl.DanglingCellsArea = null;
            this._gfxEdControl.FocusedCell = null;
            this._gfxEdControl.MinimumCanvasSize = new System.Drawing.Size(0, 0);
            this._gfxEdControl.MouseTool = PELTELOR.ElreVia.Controls.Controls.MouseTool.Edit;
            this._gfxEdControl.Name = "_gfxEdControl";
            this._gfxEdControl.NeighborCellHandler = null;
            this._gfxEdControl.ZoomButtonVisible = true;
            this._gfxEdControl.ZoomFactor = 1F;
            this._gfxEdControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseDown);
            // 
            // SFCViewer
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._gfxEdControl);
            this.Name = "SFCViewer";
            this.ResumeLayout(false);

        }

        #endregion

        #endregion
    }


    /// <summary>
    /// Placement recorded for one diff row: the layouter stores its HeightInformation here in the
    /// first pass and hands it back in the second.
    /// </summary>
    public class HeightInfo
    {
        private Rectangle _rect;
        private Point _point;
        public HeightInfo(Rectangle rect, Point point)
        {
            this._rect = rect;
            this._point = point;
        }
        public Rectangle Rectangle
        {
            get
            {
                return this._rect;
            }
        }
        public Point Point
        {
            get
            {
                return this._point;
            }
        }
    }

    /// <summary>
    /// Adds diff handling to SFCCellLayouter. Built without a table it runs a first pass that
    /// records a HeightInfo per flat index; built with a table it runs a second pass that positions
    /// elements from those entries and marks or replaces cells according to diff and accept state.
    /// </summary>
    class SFCComparisingCellLayouter : SFCCellLayouter, ISFCElementVisitor
    {
        private SFCDiff _sfcDiff;
        private bool _bLeft;
        private LDictionary<int, HeightInfo> _heightInfos;
        /// <summary>
        /// True when no table was passed in; then elements are only measured, never marked.
        /// </summary>
        private bool _bFirstPass;

        public SFCComparisingCellLayouter(int nProjectHandle, Guid objGuid, SFCGfxAdapter adapter, OnlineUI.OnlineState onlineState,
            bool bToplevel, bool bCalcActiveTransOnly, bool bReadOnly, SFCDiff sfcDiff, bool bLeft, LDictionary<int, HeightInfo> heightInfos)
            : base(nProjectHandle, objGuid, adapter, onlineState, bToplevel, bCalcActiveTransOnly, bReadOnly)
        {
            _sfcDiff = sfcDiff;
            _bLeft = bLeft;
            _bFirstPass = (heightInfos == null);
            if (_bFirstPass)
            {
                _heightInfos = new LDictionary<int, HeightInfo>();
            }
            else
            {
                _heightInfos = heightInfos;
            }
        }

        /// <summary>
        /// In the second pass the entry recorded for the element's flat index gives the bottom of
        /// its rectangle to LowestPoint before the base layouter places the element; a recorded
        /// bottom of 120 becomes LowestPoint(120). Without an entry the lowest point is left as it
        /// is, and the first pass always passes 0.
        /// </summary>
        private void PreProcessElement(ISFCElement sfcElement)
        {
            if (!_bFirstPass)
            {

                AcceptState acceptState = AcceptState.NotAccepted;
                int nFlatIndex;
                // Only nFlatIndex from this lookup decides which height entry is used below.
                DiffState diffState = _sfcDiff.GetDiffItem(sfcElement, _bLeft, out acceptState, out nFlatIndex).DiffState;

                SFCCell sfcCell = (_adapter.GetCell(sfcElement.Id, 0) as SFCCell);
                System.Diagnostics.Debug.Assert(sfcCell != null);
                HeightInfo heightInfo;
                if (_heightInfos.TryGetValue(nFlatIndex, out heightInfo))
                {
                    LowestPoint(heightInfo.Rectangle.Bottom);
                }
            }
            else
            {
                LowestPoint(0);
            }
        }

        /// <summary>
        /// Runs after the base layouter has placed the element. The first pass stores the current
        /// HeightInformation under the element's flat index; the second pass applies the diff
        /// marking and then sets HeightInformation back to the recorded entry.
        /// </summary>
        private void PostProcessElement(ISFCElement sfcElement)
        {
            AcceptState acceptState = AcceptState.NotAccepted;
            int nFlatIndex;
            IDiffItem diffItem = this._sfcDiff.GetDiffItem(sfcElement, _bLeft, out acceptState, out nFlatIndex);
            DiffState diffState = diffItem.DiffState;
            SFCCell sfcCell = (_adapter.GetCell(sfcElement.Id, 0) as SFCCell);
            System.Diagnostics.Debug.Assert(sfcCell != null);
            if (_heightInfos == null)
            {
                _heightInfos = new LDictionary<int, HeightInfo>();
            }

            if (_bFirstPass)
            {
                // Each element adds its own entry keyed by its flat index.
                _heightInfos.Add(nFlatIndex, HeightInformation);
            }
            else
            {
                SFCCell virtualCell = null;
                if (_bLeft)
                {
                    // Left side: Added marks the real cell Added, or with MergeToLeft becomes an
                    // accepted virtual cell; Changed marks it Changed, becomes virtual when the
                    // diff has no left item, or is Accepted with MergeToLeft; Deleted becomes
                    // virtual, or is Accepted with MergeToLeft.
                    switch (diffState)
                    {
                        case DiffState.Added:
                            if (acceptState == AcceptState.NotAccepted)
                            {
                                sfcCell.Added = true;
                            }
                            else if (acceptState == AcceptState.MergeToLeft)
                            {
                                virtualCell = ReplaceCellByVirtualCell(sfcCell);
                                virtualCell.Accepted = true;
                            }
                            else
                            {
                                // Any other accept state returns early, which also skips restoring
                                // HeightInformation at the end.
                                System.Diagnostics.Debug.Fail("Unexpected accept-state");
                                return;
                            }
                            break;
                        case DiffState.Changed:
                            if (acceptState == AcceptState.NotAccepted)
                            {
                                if (diffItem.LeftItem == null)
                                {
                                    virtualCell = ReplaceCellByVirtualCell(sfcCell);
                                }
                                else
                                {
                                    sfcCell.Changed = true;
                                }
                            }
                            else if (acceptState == AcceptState.MergeToLeft)
                            {
                                sfcCell.Accepted = true;
                            }
                            else
                            {
                                System.Diagnostics.Debug.Fail("Unexpected accept-state");
                                return;
                            }
                            break;
                        case DiffState.Deleted:
                            if (acceptState == AcceptState.NotAccepted)
                            {
                                virtualCell = ReplaceCellByVirtualCell(sfcCell);
                            }
                            else if (acceptState == AcceptState.MergeToLeft)
                            {
                                sfcCell.Accepted = true;
                            }
                            else
                            {
                                System.Diagnostics.Debug.Fail("Unexpected accept-state");
                                return;
                            }
                            break;
                        case DiffState.NotChanged:
                            break;
                        default:
                            // Diff states other than the four handled throw instead of drawing the
                            // cell unmarked.
                            throw new ApplicationException("Unexpected diff state for left item");
                    }
                }
                else
                {
                    // Right side: Deleted marks the cell Deleted, or Accepted with MergeToLeft;
                    // Changed marks it Changed, becomes virtual when the diff has no right item,
                    // or is Accepted with MergeToLeft.
                    switch (diffState)
                    {
                        case DiffState.Deleted:
                            switch (acceptState)
                            {
                                case AcceptState.NotAccepted:
                                    sfcCell.Deleted = true;
                                    break;
                                case AcceptState.MergeToLeft:
                                    sfcCell.Accepted = true;
                                    break;
                                default:
                                    System.Diagnostics.Debug.Fail("Unexpected accept-state");
                                    return;
                            }
                            break;
                        case DiffState.Changed:
                            if (acceptState == AcceptState.NotAccepted)
                            {
                                if (diffItem.RightItem == null)
                                {
                                    virtualCell = ReplaceCellByVirtualCell(sfcCell);
                                }
                                else
                                {
                                    sfcCell.Changed = true;
                                }
                            }
                            else if (acceptState == AcceptState.MergeToLeft)
                            {
                                sfcCell.Accepted = true;
                            }
                            else
                            {
                                System.Diagnostics.Debug.Fail("Unexpected accept-state");
                                return;
                            }
                            break;
                        case DiffState.Added:
                            // An added element is always replaced by a virtual cell on the right;
                            // MergeToLeft also marks that placeholder accepted.
                            virtualCell = this.ReplaceCellByVirtualCell(sfcCell);
                            if (acceptState != AcceptState.NotAccepted)
                            {
                                if (acceptState == AcceptState.MergeToLeft)
                                {
                                    virtualCell.Accepted = true;
                                }
                                else
                                {
                                    System.Diagnostics.Debug.Fail("Unexpected accept-state");
                                    return;
                                }
                            }
                            break;
                        case DiffState.NotChanged:
                            break;
                        default:
                            throw new ApplicationException("Unexpected diff state for right item");
                    }
                }

                // Sets HeightInformation back to the value recorded for this flat index in the
                // first pass.
                HeightInfo heightInfo;
                if (_heightInfos.TryGetValue(nFlatIndex, out heightInfo))
                {
                    HeightInformation = heightInfo;
                }
            }
        }

        /// <summary>
        /// In the second pass, swaps the real cell for an SFCVirtualCell with the same bounds,
        /// selection rectangle, connection line and tag; keeping the tag lets GetId and navigation
        /// still work on the placeholder. In the first pass the original cell is returned
        /// unchanged.
        /// </summary>
        private SFCCell ReplaceCellByVirtualCell(SFCCell sfcCell)
        {
            if (!_bFirstPass)
            {
                object tag = sfcCell.Tag;

                Rectangle rect = sfcCell.BoundingBoxElement;
                Rectangle selRectWith = sfcCell.BoundingBoxWithSubelements;
                int nLineX = sfcCell.LineX;
                int nLineY = sfcCell.LineY;
                int nLineH = sfcCell.LineHeight;
                // The real cell is removed before the placeholder is added, so the adapter does
                // not hold both for the element.
                _adapter.RemoveCell(sfcCell);
                SFCVirtualCell virtualCell = new SFCVirtualCell(_adapter);
                virtualCell.ConnectionLine(nLineX, nLineY, nLineH);
                virtualCell.SetSelectionRectangle(selRectWith);
                virtualCell.Bounds = rect;
                virtualCell.Size = rect.Size;
                virtualCell.Tag = tag;
                _adapter.AddCell(virtualCell);
                return virtualCell;
            }

            return sfcCell;
        }

        #region ISFCElementVisitor Members

        /// <summary>
        /// Segments go straight to the base visit, with no height lookup or diff marking.
        /// </summary>
        void ISFCElementVisitor.VisitSegment(ISFCSegment sfcsegment)
        {
            this.VisitSegment(sfcsegment);
        }

        /// <summary>
        /// Every element visit below follows the same order: PreProcessElement sets the lowest
        /// point, the base visit places the element, and PostProcessElement records or applies the
        /// diff information.
        /// </summary>
        void ISFCElementVisitor.VisitTransition(ISFCTransition sfctrans)
        {
            this.PreProcessElement(sfctrans);
            this.VisitTransition(sfctrans);
            this.PostProcessElement(sfctrans);
        }

        void ISFCElementVisitor.VisitStep(ISFCStep sfcstep)
        {
            this.PreProcessElement(sfcstep);
            this.VisitStep(sfcstep);
            this.PostProcessElement(sfcstep);
        }

        void ISFCElementVisitor.VisitBranch(ISFCBranch sfcbranch)
        {
            this.PreProcessElement(sfcbranch);
            this.VisitBranch(sfcbranch);
            this.PostProcessElement(sfcbranch);
        }

        void ISFCElementVisitor.VisitJump(ISFCJump sfcjump)
        {
            this.PreProcessElement(sfcjump);
            this.VisitJump(sfcjump);
            this.PostProcessElement(sfcjump);
        }

        void ISFCElementVisitor.VisitMacro(ISFCMacro sfcmacro)
        {
            this.PreProcessElement(sfcmacro);
            this.VisitMacro(sfcmacro);
            this.PostProcessElement(sfcmacro);
        }

        void ISFCElementVisitor.VisitActionAssociation(ISFCActionAssociation sfcaa)
        {
            this.PreProcessElement(sfcaa);
            this.VisitActionAssociation(sfcaa);
            this.PostProcessElement(sfcaa);
        }

        #endregion

        /// <summary>
        /// The table built during a first pass, or the one passed to the constructor for a second
        /// pass.
        /// </summary>
        public LDictionary<int, HeightInfo> Heights
        {
            get
            {
                return this._heightInfos;
            }
        }
    }

    /// <summary>
    /// Toolbox category for SFC elements, shared through one static instance; name and description
    /// are looked up by resource key on each read.
    /// </summary>
    internal class SFCToolBoxCategory : IToolBoxCategory
    {
        internal static readonly SFCToolBoxCategory Singleton = new SFCToolBoxCategory();

        #region IToolBoxCategory Members

        public string Description
        {
            get { return Strings.GetString("SFCToolBoxCategory_Description"); }
        }

        public string Text
        {
            get { return Strings.GetString("SFCToolBoxCategory_Name"); }
        }

        #endregion
    }
}
