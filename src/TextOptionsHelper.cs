using PELTELOR.ElreVia.Core.Options;
using System.Drawing;


namespace PELTELOR.ElreVia.SFCEditor
{
	#region class
	/// <summary>
	/// The font of the chart texts, stored beside the other editor options under the engine root;
	/// each getter falls back to the system's default font when nothing of the expected type is stored.
	/// </summary>
	internal abstract class TextOptionsHelper
	{
		private static readonly string FONT      = "Font";
		private static readonly string FONT_SIZE = "FontSize";

		private static IOptionKey OptionKey { get { return APEnvironment.OptionStorage.GetRootKey(OptionRoot.Engine).CreateSubKey(OptionsHelper.SUB_KEY); } }

		/// <summary>
		/// The name of the font.
		/// </summary>
		public static string Font
		{
			get
			{
				if (OptionKey.HasValue(FONT, typeof(string)))
					return (string)OptionKey[FONT];
				else
					return SystemFonts.DefaultFont.Name;
			}
			set
			{
				OptionKey[FONT] = value;
			}
		}

		/// <summary>
		/// The size of the font in points.
		/// </summary>
		public static float FontSize
		{
			get
			{
				if (OptionKey.HasValue(FONT_SIZE, typeof(float)))
					return (float)OptionKey[FONT_SIZE];
				else
					return SystemFonts.DefaultFont.SizeInPoints;
			}
			set
			{
				OptionKey[FONT_SIZE] = value;
			}
		}
	}
	#endregion
}
