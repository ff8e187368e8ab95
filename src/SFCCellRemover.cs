/*
 * Walks an SFC element tree and removes from the graphics adapter the cells drawn for each visited
 * element. Segments have no cell and only pass the visitor on to their elements. Branches remove
 * two cells and then visit their segments, and steps remove their cell and then visit their action
 * associations. Every other element removes just its own cell. Cells are found by element Id and
 * index; a missing cell, or one of another type, is skipped.
 */
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.SFCObject;

namespace PELTELOR.ElreVia.SFCEditor
{
    internal class SFCCellRemover : ISFCElementVisitor
    {
        /// <summary>
        /// Every cell lookup and removal goes through this adapter, keyed by element Id and a
        /// per-element index.
        /// </summary>
        private SFCGfxAdapter _adapter;
        public SFCCellRemover(SFCGfxAdapter adapter)
        {
            this._adapter = adapter;
        }

        #region ISFCElementVisitor Members

        public void VisitSegment(ISFCSegment sfcsegment)
        {
            // Elements are visited in index order, so nested branches and steps are reached from
            // here.
            for (int i = 0; i < sfcsegment.ElementCount; i++)
            {
                sfcsegment.GetElement(i).Accept(this);
            }
        }

        public void VisitBranch(ISFCBranch sfcbranch)
        {
            // A branch owns two cells, index 0 for its head and index 1 for its closing part; `as`
            // yields null when a cell is absent or of another type.
            SFCBranchCell branchcell = _adapter.GetCell(sfcbranch.Id, 0) as SFCBranchCell;
            SFCBranchPostCell branchpostcell = _adapter.GetCell(sfcbranch.Id, 1) as SFCBranchPostCell;
            if (null != branchcell)
            {
                _adapter.RemoveCell(branchcell);
            }
            if (null != branchpostcell)
            {
                _adapter.RemoveCell(branchpostcell);
            }

            for (int i = 0; i < sfcbranch.SegmentCount; i++)
            {
                sfcbranch.GetSegment(i).Accept(this);
            }
        }

        public void VisitTransition(ISFCTransition sfctrans)
        {
            SFCTransitionCell cell = _adapter.GetCell(sfctrans.Id, 0) as SFCTransitionCell;
            if (null != cell)
            {
                _adapter.RemoveCell(cell);
            }
        }

        public void VisitJump(ISFCJump sfcjump)
        {
            SFCJumpCell cell = _adapter.GetCell(sfcjump.Id, 0) as SFCJumpCell;
            if (null != cell)
            {
                _adapter.RemoveCell(cell);
            }
        }

        public void VisitStep(ISFCStep sfcstep)
        {
            SFCStepCell cell = _adapter.GetCell(sfcstep.Id, 0) as SFCStepCell;
            if (null != cell)
            {
                _adapter.RemoveCell(cell);
            }
            // Action associations have cells of their own, so they must be visited or their cells
            // would remain.
            for (int i = 0; i < sfcstep.ActionCount; i++)
            {
                sfcstep.GetActionAssociation(i).Accept(this);
            }
        }

        public void VisitActionAssociation(ISFCActionAssociation sfcaa)
        {
            SFCActionCell cell = _adapter.GetCell(sfcaa.Id, 0) as SFCActionCell;
            if (null != cell)
            {
                _adapter.RemoveCell(cell);
            }
        }

        /// <summary>
        /// Only the macro's own cell is removed; nothing inside the macro is visited.
        /// </summary>
        public void VisitMacro(ISFCMacro sfcmacro)
        {
            SFCMacroCell cell = _adapter.GetCell(sfcmacro.Id, 0) as SFCMacroCell;
            if (null != cell)
            {
                _adapter.RemoveCell(cell);
            }
        }

        #endregion
    }
}
