/*
 * Stores a zoom factor per editor object in the project-level options, under one subkey per object
 * GUID beneath a fixed key. Reads fall back to 1 when no float value is stored. RemoveObject
 * deletes an object's subkey, and GetAllEditorViews parses every subkey name back into a GUID.
 */
using System;
using PELTELOR.ElreVia.Core.Options;
using System.Linq;

namespace PELTELOR.ElreVia.SFCEditor
{
	#region class
	internal abstract class OptionsEditorView
	{
		// KeyName for SFC-Editor 
		public static readonly string SUB_KEY = "{6C1303D4-057D-44B9-A260-B46562675D4E}";

		// Subkeys
		private static readonly string ZOOM_FACTOR = "ZoomFactor";
		/// <summary>
		/// Resolved again on every access, under the project root rather than the engine root that
		/// OptionsHelper uses.
		/// </summary>
		private static IOptionKey OptionKey { get { return APEnvironment.OptionStorage.GetRootKey(OptionRoot.Project).CreateSubKey(SUB_KEY); } }

		private static IOptionKey GetOptionKeyObjectGuid(string stGuid)
		{
			return OptionKey.CreateSubKey(stGuid);
		}

		#region ZoomFactor
		public static float GetZoomFactor(Guid guid)
		{
			string stGuid = guid.ToString();

			const float fDefault = 1;  

			// The typed check guards the cast: a missing value, or one stored with another type,
			// reads as the default 1.
			if(GetOptionKeyObjectGuid(stGuid).HasValue(ZOOM_FACTOR, typeof(float)))
				return (float)GetOptionKeyObjectGuid(stGuid)[ZOOM_FACTOR];

			return fDefault;
		}

		public static void SetZoomFactor(Guid guid, float fZoomFactor)
		{
			string stGuid = guid.ToString(); 
			GetOptionKeyObjectGuid(stGuid)[ZOOM_FACTOR] = fZoomFactor;
		}

		public static void RemoveObject(Guid guid)
		{
			OptionKey.DeleteSubKey(guid.ToString());
		}

		public static Guid[] GetAllEditorViews
		{
			get
			{
				string[] guids = OptionKey.SubKeyNames;
				if (guids.Any())
					return guids.Select(stGuid => Guid.Parse(stGuid)).ToArray();

				return new Guid[0];
			}
		}

		#endregion
	}
	#endregion
}
