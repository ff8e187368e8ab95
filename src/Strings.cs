using System.Drawing;
using PELTELOR.ElreVia.Core.Resources;

namespace PELTELOR.ElreVia.SFCEditor
{
   /// <summary>
   /// Retrieves and returns resource strings from the Resources folder.
   /// </summary>
   internal abstract class Strings
   {
      /// <summary>
      ///  Retrieves a string using the specified key.
      /// </summary>
      public static string GetString(string id)
      {
         return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), id);
      }

      /// <summary>
      ///  Retrieves a icon using the specified key.
      /// </summary>
      public static Icon GetIcon(string id)
      {
         // Icon ids are file names that gain the resource namespace prefix, so
         // "SFCActionSmall.ico" is looked up as
         // "PELTELOR.ElreVia.SFCEditor.Resources.SFCActionSmall.ico".
         return APEnvironment.Engine.ResourceManager.GetIcon(typeof(Strings), "PELTELOR.ElreVia.SFCEditor.Resources." + id);
      }
   }
}
