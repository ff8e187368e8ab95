// Stand-in for the absent host framework: the binary archive reader.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core
{
	/// <summary>
	/// Reads back a value written by <see cref="BinaryArchiveWriter"/>. Objects are created through
	/// the component model from their type guids; stored fields the class no longer has are
	/// skipped, fields not stored keep the values the constructor gave them.
	/// </summary>
	[TypeGuid("{9E2316ED-A3F9-4602-8BB9-18917535396A}")]
	public class BinaryArchiveReader : IArchiveReader
	{
		private BinaryReader _reader;
		private List<object> _references;
		private Dictionary<Guid, Type> _types;

		/// <summary>
		/// Reads one value from the stream (which stays open).
		/// </summary>
		public object Read(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			_references = new List<object>();
			_types = new Dictionary<Guid, Type>();
			try
			{
				using (_reader = new BinaryReader(stream, Encoding.UTF8, true))
				{
					if (_reader.ReadInt32() != ArchiveFormat.MAGIC || _reader.ReadByte() != ArchiveFormat.VERSION)
						throw new InvalidDataException("The stream holds no archive of this version.");
					return ReadValue();
				}
			}
			finally
			{
				_reader = null;
				_references = null;
				_types = null;
			}
		}

		private object ReadValue()
		{
			ArchiveTag tag = (ArchiveTag)_reader.ReadByte();
			switch (tag)
			{
				case ArchiveTag.Null: return null;
				case ArchiveTag.Reference: return _references[_reader.ReadInt32()];
				case ArchiveTag.Object: return ReadObject();
				case ArchiveTag.List: return ReadList();
				case ArchiveTag.Boolean: return _reader.ReadBoolean();
				case ArchiveTag.Int64: return _reader.ReadInt64();
				case ArchiveTag.String: return _reader.ReadString();
				case ArchiveTag.Guid: return new Guid(_reader.ReadBytes(16));
			}
			throw new InvalidDataException("The archive holds an unknown value kind " + (byte)tag + ".");
		}

		private object ReadObject()
		{
			Guid guidType = new Guid(_reader.ReadBytes(16));
			Type type;
			if (!_types.TryGetValue(guidType, out type))
			{
				type = ComponentModel.ComponentModel.Singleton.GetComponentType(guidType);
				if (type == null)
					throw new InvalidDataException("No component has the type guid " + guidType + " that the archive names.");
				_types[guidType] = type;
			}
			object obj = ComponentModel.ComponentModel.Singleton.CreateInstance(type);
			_references.Add(obj);
			List<FieldInfo> fields = new List<FieldInfo>(ArchiveFormat.GetFields(type));
			int nCount = _reader.ReadInt32();
			for (int i = 0; i < nCount; i++)
			{
				string stName = _reader.ReadString();
				object value = ReadValue();
				FieldInfo field = fields.Find(f => ArchiveFormat.GetName(f) == stName);
				if (field != null)
				{
					field.SetValue(obj, value);
					fields.Remove(field);
				}
			}
			return obj;
		}

		private object ReadList()
		{
			IList list = (IList)Activator.CreateInstance(ArchiveFormat.ReadType(_reader), true);
			_references.Add(list);
			int nCount = _reader.ReadInt32();
			for (int i = 0; i < nCount; i++)
				list.Add(ReadValue());
			return list;
		}
	}
}
