using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.SFCEditor
{
    using System.Drawing;
    using PELTELOR.ElreVia.Core.Components;
    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.ProjectCompare;
    using PELTELOR.ElreVia.SFCObject;
    using PELTELOR.ElreVia.Utilities;

    /// <summary>
    /// This class implements a visual object comparison  for SFC-objects
    /// </summary>
    [TypeGuid("{D5CEA364-1748-4adb-A309-CC9322B01459}")]
    public class SFCEmbeddedDiffViewer : UserControl, ISFCEmbeddedDiffViewer, IEmbeddedDiffViewer2, IEmbeddedDiffViewer
    {
        #region Member variables

        #region About Objects

        /// <summary>
        /// Project handle of the left sfc object
        /// </summary>
        private int _nLeftProjectHandle;

        /// <summary>
        /// Guid of the left objecten
        /// </summary>
        private Guid _leftObjectGuid;

        /// <summary>
        /// Project handle of the right sfc object
        /// </summary>
        private int _nRightProjectHandle;

        /// <summary>
        /// Guid of the right objecten
        /// </summary>
        private Guid _rightObjectGuid;

        #endregion

        /// <summary>
        /// defines wether whitespace has to be ignored while calculating the diff
        /// </summary>
        private bool _bIgnoreWhitespace;

        /// <summary>
        /// defines wether comments have to be ignored while calculating the diff
        /// </summary>
        private bool _bIgnoreComments;

        /// <summary>
        /// Defines whether properties have to be ignored while calculating the diff.
        /// </summary>
        private bool _bIgnoreProperties;

        /// <summary>
        /// shows the left header
        /// </summary>
        private string _stLeftLabel;

        /// <summary>
        /// shows the right header
        /// </summary>
        private string _stRightLabel;

        /// <summary>
        /// implementationobject-provider
        /// </summary>
        private ISFCImplementationObjectProvider _implObjProvider;

        /// <summary>
        /// Calculator for diffs
        /// </summary>
        private SFCDiff _sfcDiff;

        #endregion

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private SplitContainer _splitContainerEditors;
        private SFCViewer _leftSFCViewer;
        private SFCViewer _rightSFCViewer;

        #region Constructor and destructor

        /// <summary>
        /// Constructor to create a SFCEmbeddedDiffViewer object
        /// </summary>
        public SFCEmbeddedDiffViewer()
        {
            this.InitializeComponent();
            // The viewers exist only after InitializeComponent, so they can be given their parent
            // only now.
            this._leftSFCViewer.SetParentViewer(this);
            this._rightSFCViewer.SetParentViewer(this);
        }

        #endregion

        
        /// <summary>
        /// Handlers are attached when the window handle is created rather than in the constructor.
        /// OnHandleDestroyed removes them again.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            _leftSFCViewer.MacroNavigation += new MacroNavigationEventHandler(this.OnMacroNavigation);
            _rightSFCViewer.MacroNavigation += new MacroNavigationEventHandler(this.OnMacroNavigation);
            _leftSFCViewer.VertScroll += OnScroll;
            _rightSFCViewer.VertScroll += OnScroll;
            _leftSFCViewer.Wheeled += OnWheeled;
            _rightSFCViewer.Wheeled += OnWheeled;
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
            this._leftSFCViewer.MacroNavigation -= new MacroNavigationEventHandler(this.OnMacroNavigation);
            this._rightSFCViewer.MacroNavigation -= new MacroNavigationEventHandler(this.OnMacroNavigation);
            _leftSFCViewer.VertScroll -= OnScroll;
            _rightSFCViewer.VertScroll -= OnScroll;
            _leftSFCViewer.Wheeled -= OnWheeled;
            _rightSFCViewer.Wheeled -= OnWheeled;

        }

        #region Implementation of interface IEmbeddedDiffViewer

        /// <summary>
        /// Initializes the embedded diff viewer. Arguments that can not be handled should be ignored as needed.
        /// </summary>
        /// <param name="nLeftProjectHandle">project handle of the lefthand object</param>
        /// <param name="leftObjectGuid">guid of the lefthand object</param>
        /// <param name="nRightProjectHandle">project handle of the righthand object</param>
        /// <param name="rightObjectGuid">guid of the righthand object</param>
        /// <param name="bIgnoreWhitespace">ignore whitespaces</param>
        /// <param name="bIgnoreComments">ignore comments</param>
        /// <param name="bIgnoreProperties">ignore properties</param>
        /// <param name="stLeftLabel">the left label</param>
        /// <param name="stRightLabel">the right label</param>
        /// <param name="implObjProvider">the sfc implementation object provider</param>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="implObjProvider"/> is <see langword="null"/>.</exception>
        public void Initialize(int nLeftProjectHandle, Guid leftObjectGuid, int nRightProjectHandle, Guid rightObjectGuid, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties, string stLeftLabel, string stRightLabel, ISFCImplementationObjectProvider implObjProvider)
        {
            // Initialize only stores the settings. The diff itself is computed in UpdateContents.
            if (implObjProvider == null)
            {
               throw new System.ArgumentNullException("SFCImplementationObjectProvider");
            }
            _nLeftProjectHandle = nLeftProjectHandle;
            _leftObjectGuid = leftObjectGuid;
            _nRightProjectHandle = nRightProjectHandle;
            _rightObjectGuid = rightObjectGuid;
            _bIgnoreWhitespace = bIgnoreWhitespace;
            _bIgnoreComments = bIgnoreComments;
            _bIgnoreProperties = bIgnoreProperties;
            _stLeftLabel = stLeftLabel;
            _stRightLabel = stRightLabel;
            _implObjProvider = implObjProvider;
        }

        
        private void Redraw()
        {
            _leftSFCViewer.UpdateContent(_sfcDiff);
            _rightSFCViewer.UpdateContent(_sfcDiff);

            // Both viewers lay out their own cells first. Their heights are then merged so that
            // each virtual element gets one common row, and both panes line up.
            LDictionary<int, HeightInfo> heightsleft = _leftSFCViewer.Heights;
            LDictionary<int, HeightInfo> heightsright = _rightSFCViewer.Heights;
            LDictionary<int, HeightInfo> heights = new LDictionary<int, HeightInfo>();

            Debug.Assert(heightsleft.Count == heightsright.Count);

            for (int i = 0; i < _sfcDiff.GetVirtualElementsCount(); i++)
            {
                HeightInfo heightLeft, heightright;
                bool bLeftKnows = heightsleft.TryGetValue(i, out heightLeft);
                bool bRightKnows = heightsright.TryGetValue(i, out heightright);
                
                // Only indices known to both viewers are aligned. Position X, location and width
                // come from the left cell; Y and height take the larger of the two sides. For
                // example, left height 40 and right height 60 give both cells a height of 60.
                if (bLeftKnows && bRightKnows)
                {
                    Point p = new Point(heightLeft.Point.X, Math.Max(heightLeft.Point.Y, heightright.Point.Y));
                    Rectangle r = new Rectangle(heightLeft.Rectangle.Location, new Size(heightLeft.Rectangle.Width, Math.Max(heightLeft.Rectangle.Height, heightright.Rectangle.Height)));
                    heights.Add(i, new HeightInfo(r, p));
                }
            }
            // Both viewers receive the same merged map, so a row's height is identical on both
            // sides.
            _leftSFCViewer.LayoutCells(heights);
            _rightSFCViewer.LayoutCells(heights);
        }

        
        /// <summary>
        /// Updates the contents of the currently displayed diff.
        /// <para>Evaluates the whitespace and comment settings given at initialization.</para>
        /// </summary>
        public void UpdateContents(bool bOpposeChanges)
        {
            // Both objects are opened only for reading here. Finish later reopens the left one for
            // modification, so the diff always writes into the left-hand object.
            var metaObjectLeft = APEnvironment.ObjectMgr.GetObjectToRead(_nLeftProjectHandle, _leftObjectGuid);
            var metaObjectRight = APEnvironment.ObjectMgr.GetObjectToRead(_nRightProjectHandle, _rightObjectGuid);
            ISFCImplementationObject sfcImplObjLeft = this._implObjProvider.GetSFCImplementationObject(metaObjectLeft.Object);
            ISFCImplementationObject sfcImplObjRight = this._implObjProvider.GetSFCImplementationObject(metaObjectRight.Object);

            // A new diff replaces any earlier one, which drops all accept states set so far.
            // Calculate must run before CreateVirtualSFCImplObj, because the virtual objects are
            // built from its result.
            this._sfcDiff = new SFCDiff(sfcImplObjLeft, sfcImplObjRight, this._bIgnoreWhitespace, this._bIgnoreComments, true);
            this._sfcDiff.Calculate();

            // The viewers keep the real project handle and guid but display the virtual objects,
            // which are aligned element by element with the diff's virtual indices.
            _leftSFCViewer.SetObject(_nLeftProjectHandle, _leftObjectGuid, _sfcDiff.CreateVirtualSFCImplObj(true));
            _rightSFCViewer.SetObject(_nRightProjectHandle, _rightObjectGuid, _sfcDiff.CreateVirtualSFCImplObj(false));

            // Redraw has to follow SetObject, since it reads the cell heights the viewers compute
            // from their new content.
            Redraw();
        }
        
        /// <summary>
        /// Finishes the viewer by performing final actions. <paramref name="bCommit"/> specifies whether to commit the changes. If comitting, this method is responsible for actually updating the corresponding objects where appropriate.
        /// </summary>
        /// <param name="bCommit">true, the left object should be set dirty</param>
        public void Finish(bool bCommit)
        {
            // Nothing is written unless the commit is requested and at least one element is in the
            // Accept state.
            if (bCommit && this.IsDirty())
            {
                IMetaObject metaObj = null;
                try
                {
                    metaObj = APEnvironment.ObjectMgr.GetObjectToModify(this._nLeftProjectHandle, this._leftObjectGuid);
                    Debug.Assert(metaObj != null);
                    ISFCImplementationObject sfcImplObj = this._implObjProvider.GetSFCImplementationObject(metaObj.Object);
                    Debug.Assert(sfcImplObj != null);
                    this._sfcDiff.ResultingObject(sfcImplObj);
                }
                finally
                {
                    if (metaObj != null)
                    {
                        APEnvironment.ObjectMgr.SetObject(metaObj, true, this); 
                    }
                }
            }
        }

        /// <summary>
        /// The Control used to display the diff
        /// </summary>
        public Control EmbeddedControl
        {
            get { return this; }
        }

        /// <summary>
        /// The internal controls used to display the diff (single item), must have the same orientation like the Control 
        /// associatedObject.EmbeddedControl, e.g. if <see cref="EmbeddedControl"/> is a SplitContainer with 
        /// SplitterOrientation = horizontal, the panes of this SplitContainer would be a left and right diff viewer.
        /// </summary>
        public Control[] Panes
        {
            get { return new Control[] { this._leftSFCViewer, this._rightSFCViewer }; }
        }

        /// <summary>
        /// Determines whether the diff viewer can display the next diff.
        /// </summary>
        public bool CanNextDiff
        {
            get
            {
                int startVirtualElement, anchorVirtualElement, endVirtualElement;
                int i;
                // Searching starts after the current range and skips elements without a diff, as
                // well as items excluded by IgnoreItem.
                if (GetSelectedDiffRange(false, out startVirtualElement, out anchorVirtualElement, out endVirtualElement))
                {
                    i = endVirtualElement + 1;
                }
                else
                {
                    i = SelectedVirtualElement + 1;
                }
                for (; i < _sfcDiff.GetVirtualElementsCount(); i++)
                {
                    if ((_sfcDiff.GetDiffState(i) == DiffState.Unknown) 
                        || IgnoreItem(i)
                        )
                    {
                        continue;
                    }
                    else
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Jumps to the next diff.
        /// </summary>
        public void NextDiff()
        {
            int startVirtualElement, anchorVirtualElement, endVirtualElement;

            int i;
            if (GetSelectedDiffRange(false, out startVirtualElement, out anchorVirtualElement, out endVirtualElement))
            {
                i = endVirtualElement + 1;
            }
            else
            {
                i = SelectedVirtualElement + 1;
            }
            for (; i < _sfcDiff.GetVirtualElementsCount(); i++)
            {
                if ((_sfcDiff.GetDiffState(i) == DiffState.Unknown) 
                    || IgnoreItem(i)
                    )
                {
                    continue;
                }
                else
                {
                    // The first element found is selected. Inside a run of differences, this moves
                    // one element at a time.
                    this.SelectedVirtualElement = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Determines whether the diff viewer can display the previous diff.
        /// </summary>
        public bool CanPreviousDiff
        {
            get
            {
                int startVirtualElement, anchorVirtualElement, endVirtualElement;
                int i;
                if (GetSelectedDiffRange(false, out startVirtualElement, out anchorVirtualElement, out endVirtualElement))
                {
                    i = startVirtualElement - 1;
                }
                else
                {
                    i = SelectedVirtualElement - 1;
                }

                for (; i >= 0; i--)
                {
                    if ((_sfcDiff.GetDiffState(i) == DiffState.Unknown) ||
                       IgnoreItem(i))
                    {
                        continue;
                    }
                    else
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Jumps to the previous diff.
        /// </summary>
        public void PreviousDiff()
        {
            int startVirtualElement, anchorVirtualElement, endVirtualElement;
            int i;
            if (GetSelectedDiffRange(false, out startVirtualElement, out anchorVirtualElement, out endVirtualElement))
            {
                i = startVirtualElement - 1;
            }
            else
            {
                i = SelectedVirtualElement - 1;
            }
            for (; i >= 0; i--)
            {
                if ((_sfcDiff.GetDiffState(i) == DiffState.Unknown) || IgnoreItem(i))
                {
                    continue;
                }
                else
                {
                    // Once a difference is found going backwards, the search continues back to the
                    // start of its contiguous run, and that start is selected. For example, with
                    // states known at 3..5 and Unknown at 2, going back from 8 selects 3. An
                    // ignored item ends the run as well.
                    while (i >= 0)
                    {
                        if (_sfcDiff.GetDiffState(i) == DiffState.Unknown || IgnoreItem(i))
                        {
                            break;
                        }
                        else
                        {
                            i--;
                        }
                    }
                    this.SelectedVirtualElement = i + 1;
                    return;
                }
            }
        }

        /// <summary>
        /// Determines whether the diff viewer can display the next block diff. Same as <see cref="CanNextDiff"/> if diffviewer does not support block diffs.
        /// </summary>
        public bool CanAcceptBlock
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Jumps to the next block diff. Same as <see cref="NextDiff"/> if diffviewer does not support block diffs.
        /// </summary>
        public void AcceptBlock()
        {
        }

        /// <summary>
        /// Determines whether the diff viewer can accept the currently selected diff.
        /// </summary>
        public bool CanAcceptSingle
        {
            // Depends only on the diff state of the selection, so it is true for items that
            // IgnoreItem skips as well.
            get { return this.SelectedDiffState != DiffState.Unknown; }
        }

        /// <summary>
        /// Accepts the currently selected diff.
        /// </summary>
        public void AcceptSingle()
        {
            int startVirtualElement, anchorVirtualElement, endVirtualElement;
            if (!this.GetSelectedDiffRange(false, out startVirtualElement, out anchorVirtualElement, out endVirtualElement))
            {
                return;
            }

            // Single accept toggles the anchor's state: Unknown becomes Accept, anything else
            // becomes Unknown. The same state is then applied to the whole range. Both states
            // cascade to a deleted element's children and go up to the parents; only Accept
            // cascades to an added element's children.
            AcceptState state = (_sfcDiff.GetAcceptState(anchorVirtualElement) == AcceptState.Unknown) ? AcceptState.Accept : AcceptState.Unknown;

            for (int i = startVirtualElement; i <= endVirtualElement; i++)
            {
                this.SetAcceptState(i, state, false);
            }
            
            // Both panes are regenerated from the updated diff, and Redraw re-aligns them.
            // Selection is set again afterwards, on the first element of the range.
            _leftSFCViewer.SetObject(_nLeftProjectHandle, _leftObjectGuid, _sfcDiff.CreateVirtualSFCImplObj(true));
            _rightSFCViewer.SetObject(_nRightProjectHandle, _rightObjectGuid, _sfcDiff.CreateVirtualSFCImplObj(false));
            
            this.Redraw();
            this._leftSFCViewer.SelectedElement = startVirtualElement;
            this._rightSFCViewer.SelectedElement = startVirtualElement;
        }

        /// <summary>
        /// Determines whether the diff viewer can accept only properties.
        /// </summary>
        public bool CanAcceptProperties
        {
            get { return false; }
        }

        /// <summary>
        /// Accepts properties.
        /// </summary>
        public void AcceptProperties()
        {
        }

        /// <summary>
        /// Determines whether this diff viewer supports commands for opposing changes.
        /// </summary>
        public bool CanOpposeChanges
        {
            get { return true; }
        }

        /// <summary>
        /// Determines the label associated with the lefthand object, e.g. "Object in database".
        /// </summary>
        public string LeftLabel
        {
            get { return this._stLeftLabel; }
        }

        /// <summary>
        /// Determines the label associated with the righthand object, e.g. "Object in file"
        /// </summary>
        public string RightLabel
        {
            get { return this._stRightLabel; }
        }

        /// <summary>
        /// Determines whether the diff viewer is able to ignore whitespace when calculating the diff.
        /// </summary>
        public bool CanHandleIgnoreWhitespace
        {
            get { return false; }
        }

        /// <summary>
        /// Determines whether the diff viewer is able to ignore comments when calculating the diff.
        /// </summary>
        public bool CanHandleIgnoreComments
        {
            get { return false; }
        }

        /// <summary>
        /// Determines whether the diff viewer is able to ignore properties when calculating the diff.
        /// </summary>
        public bool CanHandleIgnoreProperties
        {
            get { return false; }
        }

        /// <summary>
        /// Number of additions in the diff of the diff viewer.
        /// </summary>
        public int AdditionsCount
        {
            get
            {
                // All counts are 0 until UpdateContents has created the diff.
                if (this._sfcDiff == null)
                {
                    return 0;
                }
                return this._sfcDiff.AdditionsCount;
            }
        }

        /// <summary>
        /// Number of deletions in the diff of the diff viewer.
        /// </summary>
        public int DeletionsCount
        {
            get
            {
                if (this._sfcDiff == null)
                {
                    return 0;
                }
                return this._sfcDiff.DeletionsCount;
            }
        }

        /// <summary>
        /// Number of changes in the diff of the diff viewer.
        /// </summary>
        public int ChangesCount
        {
            get
            {
                if (this._sfcDiff == null)
                {
                    return 0;
                }
                return this._sfcDiff.ChangesCount;
            }
        }

        /// <summary>
        /// Determines whether the object in the diff contains accepted changes. Used to set the dirty flag. (may return false, if not supported)
        /// </summary>
        public bool IsDirty()
        {
            // Returns false before UpdateContents has created the diff.
            if (this._sfcDiff != null) // no known SFC-Diff?
            {
                for (int i = 0; i < this._sfcDiff.GetVirtualElementsCount(); i++)
                {
                    if (_sfcDiff.GetAcceptState(i) == AcceptState.Accept)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A macro zoom in one pane is mirrored in the other, so both show the same level. Redraw
        /// then re-aligns the rows.
        /// </summary>
        private void OnMacroNavigation(object sender, MacroNavigationEventArgs e)
        {
            if (sender == _leftSFCViewer)
            {
                _rightSFCViewer.ZoomMacro(e.Id, e.Out);
            }
            else if (sender == _rightSFCViewer)
            {
                _leftSFCViewer.ZoomMacro(e.Id, e.Out);
            }
            // Redraw rebuilds the cells; the macro selected on the way out is selected again.
            int nSelected = e.Out ? (sender as SFCViewer).SelectedElement : -1;
            this.Redraw();
            if (nSelected != -1)
            {
                _leftSFCViewer.SelectedElement = nSelected;
                _rightSFCViewer.SelectedElement = nSelected;
            }
        }


        /// <summary>
        /// calculate the selectet virtual element depending on the focus
        /// </summary>
        private int SelectedVirtualElement
        {
            get 
            {
                if (_leftSFCViewer.ContainsFocus)
                {
                    return _leftSFCViewer.SelectedElement;
                }
                if (_rightSFCViewer.ContainsFocus)
                {
                    return _rightSFCViewer.SelectedElement;
                }
                return -1;
            }
            set 
            { 
                _leftSFCViewer.SelectedElement = value;
                _rightSFCViewer.SelectedElement = value;
                // The selection may have shown another macro level, which is only measured; it is
                // aligned and marked anew, and that rebuilds the cells, so the selection is made again.
                this.Redraw();
                _leftSFCViewer.SelectedElement = value;
                _rightSFCViewer.SelectedElement = value;
            }
        }

        /// <summary>
        /// Determines the range of virtual elements associated to the current selection.
        /// </summary>
        /// <param name="bBlock">Determines whether the range should include all adjacent diff blocks (<see langword="true"/>) or just the currently selected diff (<see langword="false"/>).</param>
        /// <param name="nStartVirtualElement">The index of the first virtual element of the selected range (if this method returns <see langword="true"/>), or unchanged (otherwise).</param>
        /// <param name="nAnchorVirtualElement">The index of the virtual element currently selected.</param>
        /// <param name="nEndVirtualElement">The index of the last virtual element of the selected range (if this method returns <see langword="true"/>), or unchanged (otherwise).</param>
        /// <returns><see langword="true"/>, if the selected range is associated to a block of diffs, which can be modified, e.g. if the selection is within a diff currently shown (even if dummy diffs are shown), <see langword="false"/> otherwise.</returns>
        private bool GetSelectedDiffRange(bool bBlock, out int nStartVirtualElement, out int nAnchorVirtualElement, out int nEndVirtualElement)
        {
            // With bBlock false the range is just the selected element. The method returns true
            // only if that element has a known diff state.
            nStartVirtualElement = nAnchorVirtualElement = nEndVirtualElement = SelectedVirtualElement;
            if (nAnchorVirtualElement < 0)
                return false; // nothing selected

            var anchorDiffState = (this._sfcDiff != null && nAnchorVirtualElement >= 0 && nAnchorVirtualElement < _sfcDiff.GetVirtualElementsCount()) 
                          ? this._sfcDiff.GetDiffState(nAnchorVirtualElement) 
                          : DiffState.Unknown;

            // With bBlock set, the range grows in both directions over neighbouring elements until
            // a state of Unknown is reached.
            if (bBlock && (anchorDiffState != DiffState.Unknown))
            {
                for (int i = nStartVirtualElement; i >= 0; --i)
                {
                    if (this._sfcDiff.GetDiffState(i) == DiffState.Unknown)
                    {
                        break;
                    }
                    else
                    {
                        nStartVirtualElement = i;
                    }
                }
                
                for (int i = nEndVirtualElement; i < this._sfcDiff.GetVirtualElementsCount(); ++i)
                {
                    if (this._sfcDiff.GetDiffState(i) == DiffState.Unknown)
                    {
                        break;
                    }
                    else
                    {
                        nEndVirtualElement = i;
                    }
                }
            }
            return (anchorDiffState != DiffState.Unknown);
        }

        /// <summary>
        /// The diff state for the current selection.
        /// </summary>
        private DiffState SelectedDiffState
        {
            get
            {
                int nVirtualElement = this.SelectedVirtualElement;
                if (this._sfcDiff != null && nVirtualElement >= 0 && nVirtualElement < _sfcDiff.GetVirtualElementsCount())
                {
                    return this._sfcDiff.GetDiffState(nVirtualElement);
                }
                return DiffState.Unknown;
            }
        }
        
        /// <summary>
        /// Sets the accept state for a virtual element.
        /// </summary>
        /// <param name="nVirtualElement">the virtual element</param>
        /// <param name="acceptState">the accepstate which has to be applied</param>
        private void SetAcceptState(int nVirtualElement, AcceptState acceptState)
        {
            this._sfcDiff.SetAcceptState(nVirtualElement, acceptState);
        }

        /// <summary>
        /// Sets the accept state for a virtual element, all subelements will also be set. If this item has a
        /// different state like the parent the parent will also set.
        /// </summary>
        /// <param name="nVirtualElement">the virtual element</param>
        /// <param name="acceptState">the accepstate which has to be applied</param>
        /// <param name="bRecursive">do not set parents and subelements</param>
        private void SetAcceptState(int nVirtualElement, AcceptState acceptState, bool bRecursive)
        {
            // The right viewer holds the virtual right object; parents of deleted elements are
            // looked up there.
            var rightViewerObj = _rightSFCViewer.SFCImplementationObject;
            this._sfcDiff.SetAcceptState(nVirtualElement, acceptState);
            IDiffItem item = this._sfcDiff.GetDiffItem(nVirtualElement);
            if (item != null)
            {
                ISFCElement sfcElementLeft = item.LeftItem as ISFCElement;
                ISFCElement sfcElementRight = item.RightItem as ISFCElement;
                // Branch start and end tags wrap the real element. Both sides are unwrapped so
                // that the type checks below see the branch itself.
                if (sfcElementLeft is SFCTag)
                {
                    Debug.Assert(sfcElementRight is SFCTag);
                    sfcElementLeft = (sfcElementLeft as SFCTag).Element;
                    sfcElementRight = (sfcElementRight as SFCTag).Element;
                }

                DiffState evState = item.DiffState;

                // A deleted element (one only the right side holds) does two things: it gives its
                // children its state (unless bRecursive is set), and it walks up to the
                // enclosing element and gives that its state too if it is itself Deleted. The
                // recursive call passes bRecursive = true, so ancestors are set without their other
                // children. The walk ends at a segment whose parent is IDVOID, the top level.
                if (evState == DiffState.Deleted)
                {
                    if (!bRecursive)
                    {
                        if (sfcElementRight is ISFCBranch || sfcElementRight is ISFCMacro)
                        {
                            this.ApplyAcceptForSubelements(sfcElementRight, evState, acceptState);
                        }
                    }
                    else if (sfcElementRight is ISFCMacro)
                    {
                        // The merge opens the macro at its start row and closes it at its end row,
                        // so both take one state: accepted while any row inside is accepted.
                        int nEndIndex = nVirtualElement;
                        while ((this._sfcDiff.GetDiffItem(++nEndIndex).RightItem as SFCTag)?.Element != sfcElementRight)
                        {
                            if (this._sfcDiff.GetAcceptState(nEndIndex) == AcceptState.Accept)
                            {
                                acceptState = AcceptState.Accept;
                            }
                        }
                        this._sfcDiff.SetAcceptState(nVirtualElement, acceptState);
                        this._sfcDiff.SetAcceptState(nEndIndex, acceptState);
                    }
                    ISFCElement parent = rightViewerObj.GetElement(sfcElementRight.IdParent);
                    // A segment is not a diff item of its own. The walk continues with the element
                    // that owns it when that owner is a macro; otherwise the segment itself is
                    // used.
                    if (parent is ISFCSegment)
                    {
                        if ((parent as ISFCSegment).IdParent == rightViewerObj.IDVOID)
                        {
                            return;
                        }
                        ISFCElement parentMacro = rightViewerObj.GetElement((parent as ISFCSegment).IdParent);
                        if (parentMacro is ISFCMacro)
                        {
                            parent = parentMacro;
                        }
                    }

                    Debug.Assert(parent != null);

                    int nParentDiffIndex = this._sfcDiff.GetRightDiffIndex(parent.Id, true);
                    Debug.Assert(nParentDiffIndex != -1);
                    if (this._sfcDiff.GetDiffItem(nParentDiffIndex).DiffState == DiffState.Deleted)
                    {
                        SetAcceptState(nParentDiffIndex, acceptState, true);
                    }
                }
                else if ((evState == DiffState.Added) && (acceptState == AcceptState.Accept))
                {
                    if (!bRecursive)
                    {
                        if (sfcElementLeft is ISFCBranch || sfcElementLeft is ISFCMacro)
                        {
                            this.ApplyAcceptForSubelements(sfcElementLeft, evState, acceptState);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the accept state to the subelements.
        /// </summary>
        /// <param name="sfcElement">sfc-element for which the subelement had to be set</param>
        /// <param name="diffState">the diff-state of the item which is requestet to be accepted</param>
        /// <param name="acceptState">the accept state which has to be applied</param>
        private int ApplyAcceptForSubelements(ISFCElement sfcElement, DiffState diffState, AcceptState acceptState)
        {
            if (sfcElement == null)
            {
                return 0;
            }

            int iRefIndex = -1;
            int iLastIndex = 0;
            if (sfcElement is ISFCStep)
            {
                ISFCStep sfcStep = sfcElement as ISFCStep;
                if (diffState == DiffState.Added)
                {
                    iRefIndex = this._sfcDiff.GetLeftDiffIndex(sfcStep.Id, true);
                }
                else
                {
                    iRefIndex = this._sfcDiff.GetRightDiffIndex(sfcStep.Id, true);
                }
                Debug.Assert(iRefIndex != -1);
                this.SetAcceptState(iRefIndex, acceptState);
                iLastIndex = iRefIndex;
                for (int i = 0; i < sfcStep.ActionCount; i++)
                {
                    iLastIndex = this.ApplyAcceptForSubelements(sfcStep.GetActionAssociation(i), diffState, acceptState);
                }
            }
            else if (sfcElement is ISFCMacro)
            {
                ISFCMacro sfcMacro = sfcElement as ISFCMacro;
                if (diffState == DiffState.Added)
                {
                    iRefIndex = this._sfcDiff.GetLeftDiffIndex(sfcMacro.Id, true);
                }
                else
                {
                    iRefIndex = this._sfcDiff.GetRightDiffIndex(sfcMacro.Id, true);
                }
                Debug.Assert(iRefIndex != -1);
                this.SetAcceptState(iRefIndex, acceptState);
                iLastIndex = this.ApplyAcceptForSubelements(sfcMacro.GetSegment(), diffState, acceptState);
                // An empty macro records no inner index, so the closing element follows the macro
                // itself. For example, a macro at 10 with inner elements at 11 and 12 returns 12
                // and accepts 13. An empty macro at 10 accepts 11.
                if (iLastIndex == 0)
                {
                    iLastIndex = iRefIndex;
                }

                this.SetAcceptState(++iLastIndex, acceptState);
            }
            else if (sfcElement is ISFCBranch)
            {
                ISFCBranch sfcBranch = sfcElement as ISFCBranch;
                if (diffState == DiffState.Added)
                {
                    iRefIndex = this._sfcDiff.GetLeftDiffIndex(sfcBranch.Id, true);
                }
                else
                {
                    iRefIndex = this._sfcDiff.GetRightDiffIndex(sfcBranch.Id, true);
                }
                Debug.Assert(iRefIndex != -1);
                this.SetAcceptState(iRefIndex, acceptState);
                iLastIndex = iRefIndex;
                for (int i = 0; i < sfcBranch.Count; i++)
                {
                    // Each segment's elements lie between its start and end tag rows, which are
                    // accepted with them; an empty segment records no inner index.
                    this.SetAcceptState(++iLastIndex, acceptState);
                    int iSegmentLastIndex = this.ApplyAcceptForSubelements(sfcBranch.GetSegment(i), diffState, acceptState);
                    iLastIndex = (iSegmentLastIndex == 0) ? iLastIndex : iSegmentLastIndex;
                    this.SetAcceptState(++iLastIndex, acceptState);
                }
                // The element after the last segment's end tag closes the branch and is accepted
                // with it.
                this.SetAcceptState(++iLastIndex, acceptState);
            }
            else if (sfcElement is ISFCSegment)
            {
                ISFCSegment sfcSegment = sfcElement as ISFCSegment;
                for (int i = 0; i < sfcSegment.ElementCount; i++)
                {
                    iLastIndex = this.ApplyAcceptForSubelements(sfcSegment.GetElement(i), diffState, acceptState);
                }
            }
            else // transition or paralle connection
            {
                if (diffState == DiffState.Added)
                {
                    iRefIndex = this._sfcDiff.GetLeftDiffIndex(sfcElement.Id, true);
                }
                else
                {
                    iRefIndex = this._sfcDiff.GetRightDiffIndex(sfcElement.Id, true);
                }
                Debug.Assert(iRefIndex != -1);
                this.SetAcceptState(iRefIndex, acceptState);
                // calculate the right index to set correctly the focus to the next cell
                iLastIndex = iRefIndex;
            }
            return iLastIndex;
        }

        /// <summary>
        /// Opens the properties compare view.
        /// </summary>
        /// <param name="sfcElement">The SFC element.</param>
        /// <param name="bLeft">if set to <c>true</c> then left element pressed.</param>
        internal void OpenPropertiesCompareView(ISFCElement sfcElement, bool bLeft)
        {
            //Get an IDiffItem, this is needed for the PropertiesCompare view, to calculate the changes of the attribute lists.
            AcceptState tempAcceptState;
            int nVirtElementIndex;
            // The diff item is found from the clicked element and its side. Its left and right
            // elements are then compared attribute by attribute.
            IDiffItem aDiffItem = this._sfcDiff.GetDiffItem(sfcElement, bLeft, out tempAcceptState, out nVirtElementIndex);
            IDiffItem[] attributes = this._sfcDiff.CompareAttributes(aDiffItem.LeftItem as ISFCElement, aDiffItem.RightItem as ISFCElement);

            //create a new properties compare view for current element
            if (attributes != null && attributes.Length > 0)
            {
                using (PropertiesComparisonView propCompView = new PropertiesComparisonView())
                {
                    propCompView.Initialize(attributes, this._leftSFCViewer.SFCImplementationObject, this._rightSFCViewer.SFCImplementationObject, this._stLeftLabel, this._stRightLabel);
                    propCompView.ShowDialog();
                }
            }
        }


        private void OnScroll(object sender, ScrollEventArgs e)
        {
            // Only vertical scrolling is mirrored. Each pane keeps its own horizontal position.
            if (e.ScrollOrientation == ScrollOrientation.VerticalScroll)
            {
                var oldValue1 = _leftSFCViewer.ScrollPosition;
                var oldValue2 = _rightSFCViewer.ScrollPosition;

                if (sender == _leftSFCViewer)
                {
                    _rightSFCViewer.ScrollPosition = new Point(oldValue2.X, e.NewValue);
                } else if (sender == _rightSFCViewer)
                {
                    _leftSFCViewer.ScrollPosition = new Point(oldValue1.X, e.NewValue);
                }
            }
        }

        private void OnWheeled(object sender, MouseEventArgs e)
        {
            var oldValue1 = _leftSFCViewer.ScrollPosition;
            var oldValue2 = _rightSFCViewer.ScrollPosition;

            // The position read from the source pane is negated before it is applied to the other
            // pane. Any sender other than the left viewer is treated as the right one.
            if (sender == _leftSFCViewer)
            {
                _rightSFCViewer.ScrollPosition = new Point(oldValue2.X, -oldValue1.Y);
            } else
            {
                _leftSFCViewer.ScrollPosition = new Point(oldValue1.X, -oldValue2.Y);
            }
        }
        #endregion


        #region Implementation of IDiffView2

        /// <summary>
        /// Only elements that have a diff get the state, and without cascading to children or
        /// parents. The panes are then regenerated and re-aligned.
        /// </summary>
        public void SetAllAcceptStates(AcceptState state)
        {
            if (_sfcDiff != null)
            {
                for (int n = 0; n < this._sfcDiff.GetVirtualElementsCount(); ++n)
                {
                    if (this._sfcDiff.GetDiffState(n) != DiffState.Unknown)
                    {
                        SetAcceptState(n, state);
                    }
                }
            }
            _leftSFCViewer.SetObject(_nLeftProjectHandle, _leftObjectGuid, _sfcDiff.CreateVirtualSFCImplObj(true));
            _rightSFCViewer.SetObject(_nRightProjectHandle, _rightObjectGuid, _sfcDiff.CreateVirtualSFCImplObj(false));
                        
            this.Redraw();
        }

        public void SetBlockAcceptState(AcceptState state)
        {
            // no effect
        }

        public void SetSingleAcceptState(AcceptState state)
        {
            // Only Accept or Unknown are allowed. The range is set without cascading, and the
            // panes are not regenerated here.
            if ((state != AcceptState.Accept) && (state != AcceptState.Unknown))
            {
                throw new ArgumentException("value");
            }
            int startVirtualElement, endVirtualElement, anchorVirtualElement;
            if (!GetSelectedDiffRange(false, out startVirtualElement, out anchorVirtualElement, out endVirtualElement))
            {
                return;
            }
            for (int i = startVirtualElement; i <= endVirtualElement; i++)
            {
                this.SetAcceptState(i, state);
            }
        }

        public DiffDisplayMode CurrentDisplayMode 
        {
            get
            {
                return this._splitContainerEditors.Panel2Collapsed ? DiffDisplayMode.LeftSide : DiffDisplayMode.Both;
            } 
        }

        public DiffDisplayMode SupportedDisplayModes
        {
            get { return DiffDisplayMode.Both | DiffDisplayMode.LeftSide; }
        }

        public void SetDisplayMode(DiffDisplayMode mode)
        {
            // The right pane collapses whenever LeftSide is set, including when Both is set as
            // well.
            this._splitContainerEditors.Panel2Collapsed = mode.HasFlag(DiffDisplayMode.LeftSide);
        }

        public AcceptState? CurrentAcceptState
        {
            get 
            {
                var virtElem = this.SelectedVirtualElement;
                if (this._sfcDiff != null && virtElem >= 0 && virtElem < _sfcDiff.GetVirtualElementsCount())
                {
                    return _sfcDiff.GetAcceptState(virtElem);
                }
                return null;
            }

            // A null value is ignored. Otherwise only the selected element is set, with no
            // cascading.
            set 
            {
                var virtElem = this.SelectedVirtualElement;
                if (!value.HasValue)
                {
                    return;
                }
                if (this._sfcDiff != null && virtElem >= 0 && virtElem < _sfcDiff.GetVirtualElementsCount())
                {
                    _sfcDiff.SetAcceptState(virtElem, value.Value);
                }
            }
        }

        public DiffState? CurrentDiffState
        {
            get
            {
                var virtElem = this.SelectedVirtualElement;
                if (this._sfcDiff != null && virtElem >= 0 && virtElem < _sfcDiff.GetVirtualElementsCount())
                {
                    return _sfcDiff.GetDiffState(virtElem);
                }
                return null;
            }
        }

        /// <summary>
        /// state is used as a flag mask. The default All counts every element that has a diff and
        /// has any accept state other than Unknown. The result is never null.
        /// </summary>
        public int? GetAcceptionCount(DiffState state = DiffState.All)
        {
            int count = 0;
            if (_sfcDiff != null)
            {
                for (int i = 0; i < _sfcDiff.GetVirtualElementsCount(); i++)
                {
                    if ((this._sfcDiff.GetDiffState(i) & state) != DiffState.Unknown && this._sfcDiff.GetAcceptState(i) != AcceptState.Unknown)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Also true when no diff exists or nothing differs.
        /// </summary>
        public bool IsEverythingAccepted()
        {
            if (_sfcDiff != null)
            {
                for (int i = 0; i < _sfcDiff.GetVirtualElementsCount(); i++)
                {
                    // Exclude unknown state from check
                    if (_sfcDiff.GetDiffState(i) != DiffState.Unknown && _sfcDiff.GetAcceptState(i) == AcceptState.Unknown)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        #region private function
        /// <summary>
        /// Checks wether an item should be ignored or not.
        /// </summary>
        /// <param name="i">index for the item which has been checked</param>
        private bool IgnoreItem(int i)
        {
            if (_sfcDiff != null && i < _sfcDiff.GetVirtualElementsCount())
            {
                DiffState dfState = _sfcDiff.GetDiffState(i);
                if (dfState != DiffState.Unknown)
                {
                    IDiffItem diffItem = _sfcDiff.DiffItems[i];
                    // End and segment tags have no cell of their own to select.
                    if (diffItem.LeftItem is SFCTag && ((SFCTag)diffItem.LeftItem).TagType != SFCTagType.MacroStart
                        && ((SFCTag)diffItem.LeftItem).TagType != SFCTagType.BranchStart)
                    {
                        return true;
                    }
                    if (dfState == DiffState.Changed &&
                        diffItem.LeftItem is SFCTag)
                    {
                        if (((SFCTag)diffItem.LeftItem).TagType == SFCTagType.BranchStart
                            || ((SFCTag)diffItem.LeftItem).TagType == SFCTagType.BranchEnd)
                        {
                            if (diffItem.RightItem is SFCTag)
                            {
                                if (((SFCTag)diffItem.RightItem).TagType == SFCTagType.BranchStart
                                    || ((SFCTag)diffItem.RightItem).TagType == SFCTagType.BranchEnd)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
        #endregion

        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
         if( disposing )
         {
            if(components != null)
            {
               components.Dispose();
            }
         }
         base.Dispose( disposing );
        }

        #region Initialize Form

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SFCEmbeddedDiffViewer));
            this._splitContainerEditors = new System.Windows.Forms.SplitContainer();
            this._leftSFCViewer = new PELTELOR.ElreVia.SFCEditor.SFCViewer();
            this._rightSFCViewer = new PELTELOR.ElreVia.SFCEditor.SFCViewer();
            ((System.ComponentModel.ISupportInitialize)(this._splitContainerEditors)).BeginInit();
            this._splitContainerEditors.Panel1.SuspendLayout();
            this._splitContainerEditors.Panel2.SuspendLayout();
            this._splitContainerEditors.SuspendLayout();
            this.SuspendLayout();
            // 
            // _splitContainerEditors
            // 
            resources.ApplyResources(this._splitContainerEditors, "_splitContainerEditors");
            this._splitContainerEditors.Name = "_splitContainerEditors";
            // 
            // _splitContainerEditors.Panel1
            // 
            this._splitContainerEditors.Panel1.Controls.Add(this._leftSFCViewer);
            // 
            // _splitContainerEditors.Panel2
            // 
            this._splitContainerEditors.Panel2.Controls.Add(this._rightSFCViewer);
            // 
            // _leftSFCViewer
            // 
            resources.ApplyResources(this._leftSFCViewer, "_leftSFCViewer");
            this._leftSFCViewer.LeftViewer = true;
            this._leftSFCViewer.Name = "_leftSFCViewer";
            // 
            // _rightSFCViewer
            // 
            resources.ApplyResources(this._rightSFCViewer, "_rightSFCViewer");
            this._rightSFCViewer.LeftViewer = false;
            this._rightSFCViewer.Name = "_rightSFCViewer";
            // 
            // SFCEmbeddedDiffViewer
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._splitContainerEditors);
            this.Name = "SFCEmbeddedDiffViewer";
            this._splitContainerEditors.Panel1.ResumeLayout(false);
            this._splitContainerEditors.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._splitContainerEditors)).EndInit();
            this._splitContainerEditors.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
