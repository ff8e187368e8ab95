/*
 * Two adapters that return a project object's SFC implementation, one for POUs and one for
 * actions; factories pass one of them to the SFC editor or diff viewer.
 */
using System;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.POUObject;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.ActionObject;


namespace PELTELOR.ElreVia.SFCEditor
{
   internal class SFCPOUImplementationObjectProvider : ISFCImplementationObjectProvider
   {
      /// <summary>
      /// Throws ArgumentException both when the object is not a POU and when its implementation is
      /// not SFC.
      /// </summary>
      public ISFCImplementationObject GetSFCImplementationObject(IObject obj)
      {
         IPOUObject pouObject = obj as IPOUObject;
         if (pouObject != null)
         {
            ISFCImplementationObject implementationObject = pouObject.Implementation as ISFCImplementationObject;
            if (implementationObject != null)
               return implementationObject;
         }
         throw new ArgumentException("Wrong type.");
      }
   }
   internal class SFCActionImplementationObjectProvider : ISFCImplementationObjectProvider
   {
      /// <summary>
      /// Throws only when the object is not an action; an action whose implementation is not SFC
      /// yields null from the as-cast.
      /// </summary>
      public ISFCImplementationObject GetSFCImplementationObject(IObject obj)
      {
         IActionObject actionObject = obj as IActionObject;
         if (actionObject != null)
            return actionObject.Implementation as ISFCImplementationObject;
         throw new ArgumentException("Wrong type.");
      }
   }
}
