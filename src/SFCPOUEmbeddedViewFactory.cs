/*
 * Builds the compare viewer for POUs written in SFC by nesting an SFC diff viewer, which uses the
 * POU provider, inside a POU diff viewer. Both receive identical project handles, object guids,
 * ignore options and labels, and only the outer POU viewer is returned.
 */
#region Using directives

using System;
using System.Diagnostics;

using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;

using PELTELOR.ElreVia.ActionObject;
using PELTELOR.ElreVia.ActionEditor;
using PELTELOR.ElreVia.POUEditor;
using PELTELOR.ElreVia.POUObject;
using PELTELOR.ElreVia.VarDeclObject;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.ProjectCompare;

#endregion

namespace PELTELOR.ElreVia.SFCEditor
{
   /// <summary>
   /// Implementation of the IEmbeddedDiffViewerFactory interface used to create SFC POU compare editors.
   /// </summary>
   [TypeGuid("{B9843FDB-6828-4152-AD02-6A62CED42950}")]
   public class SFCPOUEmbeddedViewFactory : IEmbeddedDiffViewerFactory
   {
      /// <summary>
      /// Shared by all viewers created here; it throws for objects that are not POUs or whose
      /// implementation is not SFC.
      /// </summary>
      private static readonly ISFCImplementationObjectProvider SFC_OBJECT_PROVIDER = new SFCPOUImplementationObjectProvider();


      /// <summary>
      /// Order matters: exactly two embedded types, declaration first and SFC implementation
      /// second, so swapped types or a third embedded type are rejected.
      /// </summary>
      public bool AcceptsObjectType(System.Type objectType, System.Type[] embeddedObjectTypes)
      {
         return
            typeof(IPOUObject).IsAssignableFrom(objectType) &&
            embeddedObjectTypes != null &&
            embeddedObjectTypes.Length == 2 &&
            typeof(IVarDeclObject).IsAssignableFrom(embeddedObjectTypes[0]) &&
            typeof(ISFCImplementationObject).IsAssignableFrom(embeddedObjectTypes[1]);
      }
      public IEmbeddedDiffViewer Create(int nLeftProjectHandle, Guid leftObjectGuid, int nRightProjectHandle, Guid rightObjectGuid, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties, string stLeftLabel, string stRightLabel)
      {
         IPOUEmbeddedDiffViewer viewer = APEnvironment.CreatePOUEmbeddedDiffViewer();
         Debug.Assert(viewer != null);

         ISFCEmbeddedDiffViewer sfcViewer = APEnvironment.CreateSFCEmbeddedDiffViewer();
         Debug.Assert(sfcViewer != null);

         // The SFC viewer is set up before it is passed as the POU viewer's last argument.
         sfcViewer.Initialize(nLeftProjectHandle, leftObjectGuid, nRightProjectHandle, rightObjectGuid, bIgnoreWhitespace, bIgnoreComments, bIgnoreProperties, stLeftLabel, stRightLabel, SFC_OBJECT_PROVIDER);
         viewer.Initialize(nLeftProjectHandle, leftObjectGuid, nRightProjectHandle, rightObjectGuid, bIgnoreWhitespace, bIgnoreComments, bIgnoreProperties, stLeftLabel, stRightLabel, sfcViewer);

         return viewer;
      }
   }
}
