// Stand-in for the absent host framework: loads images embedded in an assembly.
using System;
using System.Drawing;
using System.IO;

namespace PELTELOR.ElreVia.UtilitiesContrib
{
	/// <summary>
	/// Loads embedded bitmaps.
	/// </summary>
	public static class ResourceHelper
	{
		/// <summary>
		/// Loads the bitmap embedded under the manifest name in the assembly of the given type.
		/// </summary>
		public static Image LoadBitmap(Type typeInAssembly, string stManifestResourceName)
		{
			Stream stream = typeInAssembly.Assembly.GetManifestResourceStream(stManifestResourceName);
			if (stream == null)
				throw new ArgumentException("No such resource: " + stManifestResourceName);
			using (stream)
			{
				return new Bitmap(Image.FromStream(stream));
			}
		}
	}
}
