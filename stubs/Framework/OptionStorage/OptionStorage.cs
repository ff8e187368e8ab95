// Stand-in for the absent host framework: the option storage, kept in a file in the user's home directory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Options;

namespace PELTELOR.ElreVia.OptionStorage
{
	/// <summary>
	/// Keeps the option tree of every root in one XML file and writes it on each change.
	/// </summary>
	[TypeGuid("{5B0C8E67-2D3A-4C0B-9C61-0E7F2A1D4B11}")]
	public class OptionStorage : IOptionStorage
	{
		private static string s_stFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".sfceditor-options.xml");
		private Dictionary<OptionRoot, OptionKey> _roots = new Dictionary<OptionRoot, OptionKey>();
		private string _stFilePath;

		/// <summary>
		/// Reads the option file, where there is one.
		/// </summary>
		public OptionStorage()
		{
			_stFilePath = s_stFilePath;
			XElement doc = null;
			if (File.Exists(_stFilePath))
				doc = XElement.Load(_stFilePath);
			foreach (OptionRoot root in Enum.GetValues(typeof(OptionRoot)))
			{
				XElement element = doc == null ? null : doc.Elements("Key").FirstOrDefault(e => (string)e.Attribute("Name") == root.ToString());
				_roots[root] = OptionKey.Read(this, element);
			}
		}

		/// <summary>
		/// The file the storages made from now on read and write.
		/// </summary>
		public static string FilePath
		{
			get { return s_stFilePath; }
			set { s_stFilePath = value; }
		}

		/// <summary>
		/// The key at the top of a root.
		/// </summary>
		public IOptionKey GetRootKey(OptionRoot root)
		{
			return _roots[root];
		}

		/// <summary>
		/// Writes the whole tree to the file.
		/// </summary>
		internal void Write()
		{
			XElement doc = new XElement("Options");
			foreach (KeyValuePair<OptionRoot, OptionKey> root in _roots)
				doc.Add(root.Value.ToXml(root.Key.ToString()));
			doc.Save(_stFilePath);
		}
	}

	/// <summary>
	/// A key of the tree: sub-keys and values of the types int, bool, float, double, long and string.
	/// </summary>
	internal class OptionKey : IOptionKey
	{
		private static readonly Type[] s_types = { typeof(int), typeof(bool), typeof(float), typeof(double), typeof(long), typeof(string) };
		private OptionStorage _storage;
		private SortedDictionary<string, OptionKey> _subKeys = new SortedDictionary<string, OptionKey>(StringComparer.Ordinal);
		private SortedDictionary<string, object> _values = new SortedDictionary<string, object>(StringComparer.Ordinal);

		private OptionKey(OptionStorage storage)
		{
			_storage = storage;
		}

		public IOptionKey CreateSubKey(string stName)
		{
			OptionKey key;
			if (!_subKeys.TryGetValue(stName, out key))
			{
				key = new OptionKey(_storage);
				_subKeys[stName] = key;
			}
			return key;
		}

		public IOptionKey OpenSubKey(string stName)
		{
			OptionKey key;
			return _subKeys.TryGetValue(stName, out key) ? key : null;
		}

		public void DeleteSubKey(string stName)
		{
			if (_subKeys.Remove(stName))
				_storage.Write();
		}

		public string[] SubKeyNames
		{
			get { return _subKeys.Keys.ToArray(); }
		}

		public bool HasValue(string stName, Type type)
		{
			object value;
			return _values.TryGetValue(stName, out value) && value.GetType() == type;
		}

		public object this[string stName]
		{
			get
			{
				object value;
				_values.TryGetValue(stName, out value);
				return value;
			}
			set
			{
				if (value == null)
					_values.Remove(stName);
				else if (Array.IndexOf(s_types, value.GetType()) < 0)
					throw new ArgumentException("Options cannot hold a " + value.GetType().Name + ".");
				else
					_values[stName] = value;
				_storage.Write();
			}
		}

		internal XElement ToXml(string stName)
		{
			XElement element = new XElement("Key", new XAttribute("Name", stName));
			foreach (KeyValuePair<string, object> value in _values)
				element.Add(new XElement("Value", new XAttribute("Name", value.Key), new XAttribute("Type", value.Value.GetType().Name), Convert.ToString(value.Value, CultureInfo.InvariantCulture)));
			foreach (KeyValuePair<string, OptionKey> subKey in _subKeys)
				element.Add(subKey.Value.ToXml(subKey.Key));
			return element;
		}

		internal static OptionKey Read(OptionStorage storage, XElement element)
		{
			OptionKey key = new OptionKey(storage);
			if (element == null)
				return key;
			foreach (XElement value in element.Elements("Value"))
			{
				Type type = s_types.First(t => t.Name == (string)value.Attribute("Type"));
				key._values[(string)value.Attribute("Name")] = Convert.ChangeType(value.Value, type, CultureInfo.InvariantCulture);
			}
			foreach (XElement subKey in element.Elements("Key"))
				key._subKeys[(string)subKey.Attribute("Name")] = Read(storage, subKey);
			return key;
		}
	}
}
