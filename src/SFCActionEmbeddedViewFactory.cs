/*
 * Builds the compare viewer for actions with an SFC implementation by nesting an SFC diff viewer
 * inside an action diff viewer. Both get the same project handles, object guids, ignore options
 * and labels. The inner viewer also gets the action provider to reach each side's SFC
 * implementation, and the outer viewer gets the inner one.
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
   /// Implementation of the IEmbeddedDiffViewerFactory interface used to create SFC action compare editors.
   /// </summary>
   [TypeGuid("{7EBC796D-24D1-437a-8E9D-597F4CD95254}")]
   public class SFCActionEmbeddedViewFactory : IEmbeddedDiffViewerFactory
   {
      /// <summary>
      /// Shared by all viewers created here; it throws for objects that are not actions.
      /// </summary>
      private static readonly ISFCImplementationObjectProvider SFC_OBJECT_PROVIDER = new SFCActionImplementationObjectProvider();


      /// <summary>
      /// An action object with exactly one embedded type, which must be an SFC implementation; a
      /// null array or any other count gives false.
      /// </summary>
      public bool AcceptsObjectType(System.Type objectType, System.Type[] embeddedObjectTypes)
      {
         return
            typeof(IActionObject).IsAssignableFrom(objectType) &&
            embeddedObjectTypes != null &&
            embeddedObjectTypes.Length == 1 &&
            typeof(ISFCImplementationObject).IsAssignableFrom(embeddedObjectTypes[0]);
      }
      public IEmbeddedDiffViewer Create(int nLeftProjectHandle, Guid leftObjectGuid, int nRightProjectHandle, Guid rightObjectGuid, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties, string stLeftLabel, string stRightLabel)
      {
         IActionEmbeddedDiffViewer viewer = APEnvironment.CreateActionEmbeddedDiffViewer();
         Debug.Assert(viewer != null);

         ISFCEmbeddedDiffViewer sfcViewer = APEnvironment.CreateSFCEmbeddedDiffViewer();
         Debug.Assert(sfcViewer != null);

         // The SFC viewer is set up first and then passed as the last argument to the action
         // viewer, which is the one returned.
         sfcViewer.Initialize(nLeftProjectHandle, leftObjectGuid, nRightProjectHandle, rightObjectGuid, bIgnoreWhitespace, bIgnoreComments, bIgnoreProperties, stLeftLabel, stRightLabel, SFC_OBJECT_PROVIDER);
         viewer.Initialize(nLeftProjectHandle, leftObjectGuid, nRightProjectHandle, rightObjectGuid, bIgnoreWhitespace, bIgnoreComments, bIgnoreProperties, stLeftLabel, stRightLabel, sfcViewer);

         return viewer;
      }
   }
}
