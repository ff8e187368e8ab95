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
			if (value == null)
			{
				_writer.Write((byte)ArchiveTag.Null);
				return;
			}
			Type type = value.GetType();
			if (type.IsEnum)
			{
				_writer.Write((byte)ArchiveTag.Enum);
				ArchiveFormat.WriteType(_writer, type);
				_writer.Write(Enum.GetUnderlyingType(type) == typeof(ulong) ? unchecked((long)Convert.ToUInt64(value)) : Convert.ToInt64(value));
				return;
			}
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean: WriteTagged(ArchiveTag.Boolean); _writer.Write((bool)value); return;
				case TypeCode.Byte: WriteTagged(ArchiveTag.Byte); _writer.Write((byte)value); return;
				case TypeCode.SByte: WriteTagged(ArchiveTag.SByte); _writer.Write((sbyte)value); return;
				case TypeCode.Int16: WriteTagged(ArchiveTag.Int16); _writer.Write((short)value); return;
				case TypeCode.UInt16: WriteTagged(ArchiveTag.UInt16); _writer.Write((ushort)value); return;
				case TypeCode.Int32: WriteTagged(ArchiveTag.Int32); _writer.Write((int)value); return;
				case TypeCode.UInt32: WriteTagged(ArchiveTag.UInt32); _writer.Write((uint)value); return;
				case TypeCode.Int64: WriteTagged(ArchiveTag.Int64); _writer.Write((long)value); return;
				case TypeCode.UInt64: WriteTagged(ArchiveTag.UInt64); _writer.Write((ulong)value); return;
				case TypeCode.Single: WriteTagged(ArchiveTag.Single); _writer.Write((float)value); return;
				case TypeCode.Double: WriteTagged(ArchiveTag.Double); _writer.Write((double)value); return;
				case TypeCode.Decimal: WriteTagged(ArchiveTag.Decimal); _writer.Write((decimal)value); return;
				case TypeCode.Char: WriteTagged(ArchiveTag.Char); _writer.Write((ushort)(char)value); return;
				case TypeCode.String: WriteTagged(ArchiveTag.String); _writer.Write((string)value); return;
				case TypeCode.DateTime: WriteTagged(ArchiveTag.DateTime); _writer.Write(((DateTime)value).ToBinary()); return;
			}
			if (value is Guid)
			{
				WriteTagged(ArchiveTag.Guid);
				_writer.Write(((Guid)value).ToByteArray());
				return;
			}
			if (value is TimeSpan)
			{
				WriteTagged(ArchiveTag.TimeSpan);
				_writer.Write(((TimeSpan)value).Ticks);
				return;
			}
			int nIndex;
			if (_references.TryGetValue(value, out nIndex))
			{
				WriteTagged(ArchiveTag.Reference);
				_writer.Write(nIndex);
				return;
			}
			if (value is GenericObject2)
				WriteObject((GenericObject2)value);
			else if (value is Array)
				WriteArray((Array)value);
			else if (value is IList)
				WriteList((IList)value);
			else
				throw new NotSupportedException("The archive cannot hold a value of the type " + type.FullName + ".");
		}

		private void WriteTagged(ArchiveTag tag)
		{
			_writer.Write((byte)tag);
		}

		private void WriteObject(GenericObject2 obj)
		{
			Type type = obj.GetType();
			object[] attrs = type.GetCustomAttributes(typeof(TypeGuidAttribute), false);
			if (attrs.Length == 0)
				throw new InvalidOperationException("The class " + type.FullName + " has no type guid, so the archive cannot hold it.");
			_references.Add(obj, _references.Count);
			WriteTagged(ArchiveTag.Object);
			_writer.Write(((TypeGuidAttribute)attrs[0]).Guid.ToByteArray());
			FieldInfo[] fields = ArchiveFormat.GetFields(type);
			_writer.Write(fields.Length);
			foreach (FieldInfo field in fields)
			{
				_writer.Write(ArchiveFormat.GetName(field));
				WriteValue(field.GetValue(obj));
			}
		}

		private void WriteArray(Array array)
		{
			_references.Add(array, _references.Count);
			WriteTagged(ArchiveTag.Array);
			ArchiveFormat.WriteType(_writer, array.GetType().GetElementType());
			_writer.Write(array.Length);
			foreach (object item in array)
				WriteValue(item);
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
