/*
 * Walks an SFC body after loading and turns each action or transition embedded in a step or
 * transition into a separate object under the parent POU. Segments, branches and macros only
 * recurse; steps and transitions do the actual work. Each embedded object goes through
 * ProcessObject, which gets a unique name from the object manager, creates the object through the
 * editor's PerformAction and returns the name so it can be written back into the SFC attribute.
 * The embedded object and its property list are then cleared, so a second walk finds nothing left
 * to create.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.POUEditor;
using PELTELOR.ElreVia.POUObject;
using PELTELOR.ElreVia.TransitionObject;

namespace PELTELOR.ElreVia.SFCEditor
{
    /// <summary>
    /// Deserializer that loads the embedded steps' actions and transitions' ST object instances after loading
    /// </summary>
    internal class SFCEmbeddedObjectsDeserializer : ISFCElementVisitor
    {
        int _nProjectHandle;
        Guid _guidParentPOU;
        Guid _guidNamespace;
        SFCEditor _editor;

        /// <summary>
        /// Construct this before calling Accept. The constructor reads the parent POU's meta object
        /// stub once to get the namespace that GetUniqueName needs.
        /// </summary>
        public SFCEmbeddedObjectsDeserializer(int nProjectHandle, Guid guidParentPOU, SFCEditor editor)
        {
            _nProjectHandle = nProjectHandle;
            _guidParentPOU = guidParentPOU;

            IMetaObjectStub mosParentPOU = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, guidParentPOU);
            this._guidNamespace = mosParentPOU.Namespace;

            _editor = editor;
        }

        #region ISFCElementVisitor Members

        public void VisitSegment(ISFCSegment sfcsegment)
        {
            for(int i=0; i<sfcsegment.ElementCount; ++i)
            {
                sfcsegment.GetElement(i).Accept(this);
            }
        }

        public void VisitTransition(ISFCTransition sfctrans)
        {
            ISFCTransition2 sfctrans2 = sfctrans as ISFCTransition2;
            if (sfctrans2 != null && sfctrans2.EmbeddedTransition != null)
            {
                // The transition's Name attribute supplies the base name. The unique name returned
                // can differ from it, so that name is written back into the SFC body.
                string sName = ProcessObject(sfctrans2.EmbeddedTransition, sfctrans2.EmbeddedTransitionProperties, sfctrans2.Name); // use Transition name here 
                sfctrans2.Name.Value.Value = sName;  // re-set transition name in SFC body
                sfctrans2.EmbeddedTransition = null;
                sfctrans2.EmbeddedTransitionProperties.Clear();
            }
        }

        private string GetReferencedObjectName(ISFCAttribute attributeAction)
        {
            string sReferencedName = Common.GetIdentifier(attributeAction);
            if (!string.IsNullOrWhiteSpace(sReferencedName))
            {
                return sReferencedName;
            }
            return null;
        }

        /// <summary>
        /// The attribute must carry a non-blank identifier. GetReferencedObjectName returns null
        /// for empty or whitespace names, and the assert catches that in debug builds.
        /// </summary>
        string ProcessObject(IObject obj, IList<IObjectProperty> objProps, ISFCAttribute sfcAttribute)
        {
            string sName = null;

            Guid uniqueGuid = Guid.Empty;
            string sReferencedName = GetReferencedObjectName(sfcAttribute);
            System.Diagnostics.Debug.Assert(sReferencedName != null);
            sName = APEnvironment.ObjectMgr.GetUniqueName(_nProjectHandle, _guidParentPOU, _guidNamespace, sReferencedName, out uniqueGuid);
            _editor.PerformAction(new CreateEmbeddedObjectAction(_editor, _nProjectHandle, _guidParentPOU, obj, objProps, sName, false));
            return sName;
        }

        private void ProcessStepAction(IObject obj, IList<IObjectProperty> objProps, ISFCStep2 step, ISFCAttribute sfcActionAttribute)
        {
            if (obj != null)
            {
                string sName = ProcessObject(obj, objProps, sfcActionAttribute);
                // Looks the attribute up again on the step by its id and stores the unique name
                // there.
                step.GetAttribute(sfcActionAttribute.AttributeId).Value.Value = sName;
            }
        }

        public void VisitStep(ISFCStep sfcstep)
        {
            ISFCStep2 sfcstep2 = sfcstep as ISFCStep2;
            if (sfcstep2 != null)    // may be null in case of whole SFC editor <-> Annotation
            {
                // Main, entry and exit actions are handled in that order. Each slot is cleared
                // even when it held no embedded action; in that case ProcessStepAction leaves the
                // attribute unchanged.
                ProcessStepAction(sfcstep2.EmbeddedMainAction, sfcstep2.EmbeddedMainActionProperties, sfcstep2, sfcstep2.MainAction);
                sfcstep2.EmbeddedMainAction = null;
                sfcstep2.EmbeddedMainActionProperties.Clear();

                ProcessStepAction(sfcstep2.EmbeddedEntryAction, sfcstep2.EmbeddedEntryActionProperties, sfcstep2, sfcstep2.EntryAction);
                sfcstep2.EmbeddedEntryAction = null;
                sfcstep2.EmbeddedEntryActionProperties.Clear();

                ProcessStepAction(sfcstep2.EmbeddedExitAction, sfcstep2.EmbeddedExitActionProperties, sfcstep2, sfcstep2.ExitAction);
                sfcstep2.EmbeddedExitAction = null;
                sfcstep2.EmbeddedExitActionProperties.Clear();
            }

        }

        public void VisitBranch(ISFCBranch sfcbranch)
        {
            for (int i = 0; i < sfcbranch.SegmentCount; ++i)
            {
                sfcbranch.GetSegment(i).Accept(this);
            }
        }

        /// <summary>
        /// Jumps and action associations hold no embedded objects here, so nothing is visited.
        /// </summary>
        public void VisitJump(ISFCJump sfcjump)
        {
            return;
        }

        public void VisitMacro(ISFCMacro sfcmacro)
        {
            sfcmacro.GetSegment().Accept(this);
        }

        public void VisitActionAssociation(ISFCActionAssociation sfcaa)
        {

        }
        #endregion

    }
}
