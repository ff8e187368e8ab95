/*
 * Extends IEmbeddedDiffViewer2 with one setup call for comparing SFC objects: each side's project
 * handle, object GUID and label, three ignore flags, and an implementation object provider.
 */
using System;
using PELTELOR.ElreVia.UndoManager;
using PELTELOR.ElreVia.ProjectCompare;
using PELTELOR.ElreVia.SFCObject;

namespace PELTELOR.ElreVia.SFCEditor
{
    public interface ISFCEmbeddedDiffViewer: IEmbeddedDiffViewer2
    {
        void Initialize(Int32 nLeftProjectHandle, Guid leftObjectGuid, Int32 nRightProjectHandle, Guid rightObjectGuid, Boolean bIgnoreWhitespace, Boolean bIgnoreComments, Boolean bIgnoreProperties, string stLeftLabel, string stRightLabel, ISFCImplementationObjectProvider implObjProvider);
    }
}
