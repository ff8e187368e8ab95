// Stand-in for the absent host framework: the binary archive writer.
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
	/// Writes a value to a stream in binary form: objects by their type guid and their
	/// [DefaultSerialization] fields by name, an object met again as a reference to the first.
	/// </summary>
	[TypeGuid("{3AFD7290-83ED-4CE7-B6EC-38790E626D75}")]
	public class BinaryArchiveWriter : IArchiveWriter
	{
		private BinaryWriter _writer;
		private Dictionary<object, int> _references;

		/// <summary>
		/// Writes the value, and all it holds, to the stream (which stays open).
		/// </summary>
		public void Write(Stream stream, object value)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			_references = new Dictionary<object, int>(new ArchiveReferenceComparer());
			using (_writer = new BinaryWriter(stream, Encoding.UTF8, true))
			{
				_writer.Write(ArchiveFormat.MAGIC);
				_writer.Write(ArchiveFormat.VERSION);
				WriteValue(value);
			}
			_writer = null;
			_references = null;
		}

		private void WriteValue(object value)
		{
			int nIndex;
			if (value == null)
				WriteTagged(ArchiveTag.Null);
			else if (value is bool)
			{
				WriteTagged(ArchiveTag.Boolean);
				_writer.Write((bool)value);
			}
			else if (value is long)
			{
				WriteTagged(ArchiveTag.Int64);
				_writer.Write((long)value);
			}
			else if (value is string)
			{
				WriteTagged(ArchiveTag.String);
				_writer.Write((string)value);
			}
			else if (value is Guid)
			{
				WriteTagged(ArchiveTag.Guid);
				_writer.Write(((Guid)value).ToByteArray());
			}
			else if (_references.TryGetValue(value, out nIndex))
			{
				WriteTagged(ArchiveTag.Reference);
				_writer.Write(nIndex);
			}
			else if (value is GenericObject2)
				WriteObject((GenericObject2)value);
			else if (value is IList)
				WriteList((IList)value);
			else
				throw new NotSupportedException("The archive cannot hold a value of the type " + value.GetType().FullName + ".");
		}

		private void WriteTagged(ArchiveTag tag)
		{
			_writer.Write((byte)tag);
		}

		private void WriteObject(GenericObject2 obj)
		{
			Type type = obj.GetType();
			TypeGuidAttribute typeGuid = TypeGuidAttribute.FromObject(obj);
			if (typeGuid == null)
				throw new InvalidOperationException("The class " + type.FullName + " has no type guid, so the archive cannot hold it.");
			_references.Add(obj, _references.Count);
			WriteTagged(ArchiveTag.Object);
			_writer.Write(typeGuid.Guid.ToByteArray());
			FieldInfo[] fields = ArchiveFormat.GetFields(type);
			_writer.Write(fields.Length);
			foreach (FieldInfo field in fields)
			{
				_writer.Write(ArchiveFormat.GetName(field));
				WriteValue(field.GetValue(obj));
			}
		}

		private void WriteList(IList list)
		{
			_references.Add(list, _references.Count);
			WriteTagged(ArchiveTag.List);
			ArchiveFormat.WriteType(_writer, list.GetType());
			_writer.Write(list.Count);
			foreach (object item in list)
				WriteValue(item);
		}
	}
}
