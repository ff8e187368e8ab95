// Stand-in for the absent host framework: the resource manager that reads the plug-ins' embedded strings and icons.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace PELTELOR.ElreVia.Core.Resources
{
	/// <summary>
	/// Reads the strings and icons embedded in an assembly.
	/// </summary>
	public interface IResourceManager
	{
		/// <summary>
		/// The string of the key from the string table beside the anchor type.
		/// </summary>
		string GetString(Type anchor, string stKey);

		/// <summary>
		/// The icon embedded under the manifest name in the anchor type's assembly.
		/// </summary>
		Icon GetIcon(Type anchor, string stManifestName);
	}

	/// <summary>
	/// Reads the string table "&lt;anchor's namespace&gt;.Resources.Strings" and the icons embedded
	/// in the anchor type's assembly.
	/// </summary>
	public class ResourceManager : IResourceManager
	{
		private Dictionary<string, System.Resources.ResourceManager> _tables = new Dictionary<string, System.Resources.ResourceManager>();
		private Dictionary<string, Icon> _icons = new Dictionary<string, Icon>();

		/// <summary>
		/// The string of the key, or the key itself where the table lacks it.
		/// </summary>
		public string GetString(Type anchor, string stKey)
		{
			string stTable = anchor.Namespace + ".Resources.Strings";
			System.Resources.ResourceManager table;
			lock (_tables)
			{
				if (!_tables.TryGetValue(stTable, out table))
				{
					table = new System.Resources.ResourceManager(stTable, anchor.Assembly);
					_tables[stTable] = table;
				}
			}
			string stValue = table.GetString(stKey);
			return stValue ?? stKey;
		}

		/// <summary>
		/// The icon; each is read once and then shared.
		/// </summary>
		public Icon GetIcon(Type anchor, string stManifestName)
		{
			lock (_icons)
			{
				Icon icon;
				if (!_icons.TryGetValue(stManifestName, out icon))
				{
					using (Stream stream = anchor.Assembly.GetManifestResourceStream(stManifestName))
					{
						if (stream == null)
							throw new ArgumentException("No such icon: " + stManifestName);
						icon = new Icon(stream);
					}
					_icons[stManifestName] = icon;
				}
				return icon;
			}
		}
	}
}
