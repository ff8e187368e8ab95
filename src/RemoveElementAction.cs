/*
 * An undoable removal of an SFC element, mirroring InsertElementAction with Undo and Redo swapped.
 * The constructor keeps a clone of the element and its index within its parent container. Redo
 * removes at that index, and Undo reinserts a fresh clone there. Both return the ids to select and
 * refresh the editor's cells between BeginUpdate and EndUpdate.
 */
using System;
using System.Collections.Generic;

using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.SFCEditorControl;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.SFCEditor
{
    internal class RemoveElementAction : AbstractAction
    {
        public RemoveElementAction(SFCEditor editor, long idItem, bool bSelection) 
            : base(editor, bSelection)
        {
            ISFCElement oldElement = GetElement(idItem, false);
            if (oldElement != null)
            {
                _oldelement = (oldElement as ICloneable).Clone() as ISFCElement;
                ISFCContainer parent = GetElement(oldElement.IdParent, false) as ISFCContainer;
                if (parent != null)
                {
                    // The index comes from Find on the parent as it stands when the action is
                    // built; if the element or its container is not found, _nPos stays -1 and Undo
                    // and Redo do nothing.
                    _nPos = parent.Find(oldElement);
                }
            }
            // _id is set from idItem even when no element was found.
            _id = idItem;
        }

        #region implemented abstract members of AbstractAction

        public override string Description
        {
            get { return string.Empty; }
        }

        public override LList<long> Undo(bool bUpdate)
        {
            LList<long> resultIds = new LList<long>();
            if (_nPos < 0 || _oldelement == null || _editor.GetImplementationObject(true) == null)
                return resultIds;
            // The parent is looked up through the id stored in the clone, so it must still exist
            // when undoing.
            ISFCContainer parent = GetElement(_oldelement.IdParent, true) as ISFCContainer;
            if (parent == null)
                return resultIds;
            // Each undo inserts a new clone, which keeps _oldelement outside the tree so it can be
            // reinserted on every later undo.
            ISFCElement element = (_oldelement as ICloneable).Clone() as ISFCElement;
            if (parent is ISFCBranch && _oldelement is ISFCSegment)
                (parent as ISFCBranch).InsertSegment(_nPos, element as ISFCSegment);
            else if (parent is ISFCSegment && _oldelement is ISFCSegmentElement)
                (parent as ISFCSegment).InsertElement(_nPos, element as ISFCSegmentElement);
            else if (parent is ISFCStep && _oldelement is ISFCActionAssociation)
                (parent as ISFCStep).InsertActionAssociation(_nPos, element as ISFCActionAssociation);
            else
                throw new InvalidOperationException("Undoaction does contain invalid information");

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
                // Ids are collected from the stored clone, not from the inserted element.
                SFCIdCollector elementCollector = new SFCIdCollector(true, false);
                _oldelement.Accept(elementCollector);
                resultIds.AddRange(elementCollector.Ids);
            }

            return resultIds;
        }

        public override LList<long> Redo(bool bUpdate)
        {
            LList<long> resultIds = new LList<long>();
            if (_nPos < 0 || _oldelement == null)
                return resultIds;
            ISFCImplementationObject impl = _editor.GetImplementationObject(true);
            if (impl == null)
                return resultIds;
            ISFCContainer parent = GetElement(_oldelement.IdParent, true) as ISFCContainer;
            if (parent == null)
                return resultIds;
            // Removes by index, so the container must hold the same children as at construction or
            // after the last Undo.
            parent.Remove(_nPos);
            // Selection
            if (_bSelection)
            {
                ISFCElement toSelect = parent;
                int nNewPos = _nPos;
                // If the removed element was last, the previous index is chosen; e.g. from two
                // children with _nPos 1, Count becomes 1 and index 0 is selected. An emptied
                // segment passes selection to its parent unless that parent is a macro.
                if (nNewPos >= parent.Count)
                    nNewPos--;
                if ( nNewPos >= 0 )
                    toSelect = parent.Get(nNewPos);
                else
                {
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

            try
            {
                _editor.BeginUpdate();
                // The second argument is true here, as in InsertElementAction.Undo, the other path
                // that takes an element out.
                _editor.UpdateCells(_oldelement, true, false);
                if (bUpdate)
                    _editor.LayoutCells();
            }
            finally
            {
                _editor.EndUpdate();
            }

            return resultIds;
        }

        #endregion

        private ISFCElement _oldelement;

        private int _nPos = -1;
    }
}
