/*
 * Typed static accessors over the editor's engine-level option key. They cover box sizes, the
 * online step-time display, the step-action insertion method, embedded-object display, and
 * show-name/show-value flags per class and attribute. Each getter returns the stored value only
 * when it exists with the expected type, and otherwise a fixed default. Setters write without any
 * check, and the key is looked up again on every access.
 */
using PELTELOR.ElreVia.Core.Options;
using System;
using System.Linq;


namespace PELTELOR.ElreVia.SFCEditor
{
	#region class
	internal abstract class OptionsHelper
	{

		// KeyName for SFC-Editor 
		public static readonly string SUB_KEY        = "{9EECAD13-5008-41df-8D4B-C32990C15E8B}";

		// Subkeys
		private static readonly string STEP_HEIGHT       = "StepHeight";
		private static readonly string STEP_WIDTH        = "StepWidth";
		private static readonly string ACTION_WIDTH      = "ActionWidth";
		private static readonly string QUALIFIER_WIDTH   = "QualifierWidth";
		private static readonly string PROPERTY_WIDTH    = "PropertyWidth";
      /// <summary>
      /// {0} is the class text and {1} the attribute GUID. For example, class "X" gives
      /// "Show.X.&lt;guid&gt;.Name".
      /// </summary>
      private static readonly string SHOWPROPERTY_NAME = "Show.{0}.{1}.Name";
      private static readonly string SHOWPROPERTY_VALUE = "Show.{0}.{1}.Value";
		private static readonly string SHOW_ONLINE_STEPTIME = "Show.Online.StepTime";
		private static readonly string STEP_ACTION_DEFAULT_INSERTION = "ActionRefMethod";
		private static readonly string SHOW_EMBEDDED     = "ShowEmbeddedObjects";
		private static readonly string SHOW_EMBEDDED_IN_PROJECTCOMPARE= "ShowEmbeddedObjectsInProjectCompare";

		/// <summary>
		/// Engine root, so these settings are not kept per project the way OptionsEditorView's zoom
		/// factors are.
		/// </summary>
		private static IOptionKey OptionKey { get { return APEnvironment.OptionStorage.GetRootKey(OptionRoot.Engine).CreateSubKey(SUB_KEY); } }


		#region ShowBoxWidthHeight
		/// <summary>
		/// Defaults when nothing of type int is stored: height 2, step, action and property width
		/// 6, qualifier width 3.
		/// </summary>
		public static int StepHeight
		{ 
			get 
			{
				// The typed check prevents an invalid cast; a value of another type falls back to
				// the default.
				if (OptionKey.HasValue(STEP_HEIGHT, typeof(int)))
					return (int)OptionKey[STEP_HEIGHT];
				else
					return 2;
			}
			set 
			{ 
				// Any int is stored; no range check is made here.
				OptionKey[STEP_HEIGHT] = value; 
			} 
		}

		public static int StepWidth
		{   
			get 
			{
				if (OptionKey.HasValue(STEP_WIDTH, typeof(int)))
					return (int)OptionKey[STEP_WIDTH];
				else
					return 6;
			}
			set 
			{ 
				OptionKey[STEP_WIDTH] = value; 
			} 
		}

		public static int QualifierWidth
		{
			get 
			{
				if (OptionKey.HasValue(QUALIFIER_WIDTH, typeof(int)))
					return (int)OptionKey[QUALIFIER_WIDTH];
				else
					return 3;
			}
			set 
			{ 
				OptionKey[QUALIFIER_WIDTH] = value; 
			} 
		}

		public static int ActionWidth
		{
			get 
			{
				if (OptionKey.HasValue(ACTION_WIDTH, typeof(int)))
					return (int)OptionKey[ACTION_WIDTH];
				else
					return 6;
			}
			set 
			{ 
				OptionKey[ACTION_WIDTH] = value; 
			} 
		}

		public static int PropertyWidth
		{ 
			get 
			{
				if (OptionKey.HasValue(PROPERTY_WIDTH, typeof(int)))
					return (int)OptionKey[PROPERTY_WIDTH];
				else
					return 6;
			}
			set 
			{ 
				OptionKey[PROPERTY_WIDTH] = value; 
			} 
		}
		#endregion

		#region Online
		/// <summary>
		/// Reads as true until a bool has been stored.
		/// </summary>
		public static bool ShowOnlineStepTime
		{
			get
			{
				if (OptionKey.HasValue(SHOW_ONLINE_STEPTIME, typeof(bool)))
					return (bool)OptionKey[SHOW_ONLINE_STEPTIME];
				else
					return true;
			}
			set 
			{ 
				OptionKey[SHOW_ONLINE_STEPTIME] = value; 
			} 
		}
		#endregion

		#region Refactor
		public static int StepActionsDefaultInsertionMethod
		{
			get
			{
				// A stored value larger than the InCallDefaultQualifier member reads back as that
				// member's value. Smaller values, negatives included, pass through unchanged.
				if (OptionKey.HasValue(STEP_ACTION_DEFAULT_INSERTION, typeof(int)))
               return Math.Min((int)OptionKey[STEP_ACTION_DEFAULT_INSERTION], (int)StepActionsInsertionMethod.InCallDefaultQualifier);
				else
					return (int)StepActionsInsertionMethod.InCallDefaultQualifier;
			}
			set
			{
				// Not clamped when written; the clamp applies only when reading.
				OptionKey[STEP_ACTION_DEFAULT_INSERTION] = value;
			}
		}
		#endregion

		#region Embedded
		/// <summary>
		/// Reads as true until a bool has been stored.
		/// </summary>
		public static bool ShowEmbeddedObjects
		{
			get
			{
				if (OptionKey.HasValue(SHOW_EMBEDDED, typeof(bool)))
					return (bool)OptionKey[SHOW_EMBEDDED];
				else
					return true;
			}
			set
			{
				OptionKey[SHOW_EMBEDDED] = value;
			}
		}

		#endregion

      #region Project comparison
      /// <summary>
      /// Reads as true until a bool has been stored, independent of ShowEmbeddedObjects.
      /// </summary>
      public static bool ShowEmbeddedObjectsInProjectCompare
      {
         get
         {
            if (OptionKey.HasValue(SHOW_EMBEDDED_IN_PROJECTCOMPARE, typeof(bool)))
               return (bool)OptionKey[SHOW_EMBEDDED_IN_PROJECTCOMPARE];
            else
               return true;
         }
         set
         {
            OptionKey[SHOW_EMBEDDED_IN_PROJECTCOMPARE] = value;
         }
      }
      #endregion


      #region Property
      /// <summary>
      /// Unset flags read false, so an attribute's name is hidden until it is enabled.
      /// </summary>
      public static bool GetShowPropertyName(string stClass, Guid attributeGuid)
      {
         string stKey = string.Format(SHOWPROPERTY_NAME, stClass, attributeGuid.ToString());
         if (OptionKey.HasValue(stKey, typeof(bool)))
            return (bool)OptionKey[stKey];
         else
            return false;
      }
      /// <summary>
      /// Unset flags read false, so an attribute's value is hidden until it is enabled.
      /// </summary>
      public static bool GetShowPropertyValue(string stClass, Guid attributeGuid)
      {
         string stKey = string.Format(SHOWPROPERTY_VALUE, stClass, attributeGuid.ToString());
         if (OptionKey.HasValue(stKey, typeof(bool)))
            return (bool)OptionKey[stKey];
         else
            return false;
      }
      public static void SetShowPropertyName(string stClass, Guid attributeGuid, bool bShow)
      {
         string stKey = string.Format(SHOWPROPERTY_NAME, stClass, attributeGuid.ToString());
         // Same key format as the getter, so a flag written here is read back by
         // GetShowPropertyName.
         OptionKey[stKey] = bShow;
      }
      public static void SetShowPropertyValue(string stClass, Guid attributeGuid, bool bShow)
      {
         string stKey = string.Format(SHOWPROPERTY_VALUE, stClass, attributeGuid.ToString());
         OptionKey[stKey] = bShow;
      }

      #endregion
   }
	#endregion
}
