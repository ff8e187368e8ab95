/*
 * An undoable insertion of an SFC element into a container at a given index. The constructor keeps
 * a clone of the element plus the parent id and index. Redo inserts a fresh clone of that copy,
 * and Undo removes whatever sits at the index. Both return the ids to select afterwards and
 * refresh the editor's cells between BeginUpdate and EndUpdate.
 */
using System;
using System.Collections.Generic;

using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.SFCEditorControl;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.SFCEditor
{
    internal class InsertElementAction : AbstractAction
    {
        public InsertElementAction(SFCEditor editor, long idParent, int nPos, ISFCElement element, bool bSelection) 
            : base(editor, bSelection)
        {
            if (element != null)
            {
                _idParent = idParent;
                _element = (element as ICloneable).Clone() as ISFCElement;
                // _nPos is taken only when the parent id resolves to a container; otherwise it
                // stays -1, and Undo and Redo return an empty list without touching the tree.
                if (_element != null && GetElement(_idParent, false) is ISFCContainer)
                    _nPos = nPos;
            }
        }

        #region implemented abstract members of AbstractAction

        public override string Description
        {
            get { return string.Empty; }
        }

        public override LList<long> Undo(bool bUpdate)
        {
            LList<long> resultIds = new LList<long>();
            if (_nPos < 0 || _element == null)
                return resultIds;
            ISFCImplementationObject impl = _editor.GetImplementationObject(true);
            if (impl == null)
                return resultIds;
            ISFCContainer parent = GetElement(_idParent, true) as ISFCContainer;
            if (parent == null)
                return resultIds;
            // Removes by index, not by identity, so this relies on the container being unchanged
            // since Redo inserted at _nPos.
            parent.Remove(_nPos);
            // Selection
            if (_bSelection)
            {
                ISFCElement toSelect = parent;
                int nNewPos = _nPos;
                // Selection falls to the element now at the same index, or to the previous one if
                // the removed element was last; e.g. with three children and _nPos 2, Count drops
                // to 2, so index 1 is selected.
                if (nNewPos >= parent.Count)
                    nNewPos--;
                if ( nNewPos >= 0)
                    toSelect = parent.Get(nNewPos);
                else
                {
                    // Once the container is empty, a segment hands selection to its own parent,
                    // except when that parent is a macro, where the segment itself stays selected.
                    if (parent is ISFCSegment && parent.IdParent != parent.IDVOID)
                    {
                        toSelect = impl.GetElement(parent.IdParent);
                        if (toSelect is ISFCMacro)
                            toSelect = parent;
                    }
                }
                if (toSelect != null)
                    resultIds.Add(toSelect.Id);
            }

            // EndUpdate sits in finally so the update bracket is closed even if refreshing or
            // layout throws; layout runs only when the caller asks for it.
            try
            {
                _editor.BeginUpdate();
                _editor.UpdateCells(_element, true, false);
                if (bUpdate)
                    _editor.LayoutCells();
            }
            finally
            {
                _editor.EndUpdate();
            }

            return resultIds;
        }

        public override LList<long> Redo(bool bUpdate)
        {
            LList<long> resultIds = new LList<long>();
            if (_nPos < 0 || _element == null || _editor.GetImplementationObject(true) == null)
                return resultIds;
            ISFCContainer parent = GetElement(_idParent, true) as ISFCContainer;
            if (parent == null)
                return resultIds;
            // A fresh clone is inserted so the stored copy never becomes part of the tree; the
            // parent and element kinds must match one of three pairings, otherwise an
            // InvalidOperationException is thrown.
            ISFCElement element = (_element as ICloneable).Clone() as ISFCElement;
            if (parent is ISFCBranch && _element is ISFCSegment)
                (parent as ISFCBranch).InsertSegment(_nPos, element as ISFCSegment);
            else if (parent is ISFCSegment && _element is ISFCSegmentElement)
                (parent as ISFCSegment).InsertElement(_nPos, element as ISFCSegmentElement);
            else if (parent is ISFCStep && _element is ISFCActionAssociation)
                (parent as ISFCStep).InsertActionAssociation(_nPos, element as ISFCActionAssociation);
            else
                throw new InvalidOperationException("Undoaction does contain invalid information");
            // The stored copy and _id are refreshed from the element as inserted, so a later Undo
            // and the selected ids work from it.
            _element = (element as ICloneable).Clone() as ISFCElement;
            _id = _element.Id;

            try
            {
                _editor.BeginUpdate();
                _editor.UpdateCells(element, false, false);
                if (bUpdate)
                    _editor.LayoutCells();
            }
            finally
            {
                _editor.EndUpdate();
            }

            if (_bSelection)
            {
                SFCIdCollector elementCollector = new SFCIdCollector(true, false);
                _element.Accept(elementCollector);
                resultIds.AddRange(elementCollector.Ids);
            }

            return resultIds;
        }

        #endregion

        #region fields

        private ISFCElement _element;

        private long _idParent;

        private int _nPos = -1;

        #endregion
    }
}
