// Stand-in for the absent host framework: what the binary archive writer and reader share.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core
{
	/// <summary>
	/// The kinds of values in a binary archive; each value starts with one of them.
	/// </summary>
	internal enum ArchiveTag : byte
	{
		Null, Reference, Object, List, Boolean, Int64, String, Guid
	}

	/// <summary>
	/// The archive's header, its stored fields per class, and the type names of lists.
	/// </summary>
	internal static class ArchiveFormat
	{
		/// <summary>
		/// The first bytes of every archive.
		/// </summary>
		public const int MAGIC = 0x41564C45;

		/// <summary>
		/// The format version that follows the magic number.
		/// </summary>
		public const byte VERSION = 2;

		private static Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
		private static Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		/// <summary>
		/// The fields marked [DefaultSerialization] of a class and its base classes, base classes first.
		/// </summary>
		public static FieldInfo[] GetFields(Type type)
		{
			lock (s_fields)
			{
				FieldInfo[] fields;
				if (!s_fields.TryGetValue(type, out fields))
				{
					List<FieldInfo> list = new List<FieldInfo>();
					for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
					{
						List<FieldInfo> level = new List<FieldInfo>();
						foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						{
							if (field.IsDefined(typeof(DefaultSerializationAttribute), false))
								level.Add(field);
						}
						list.InsertRange(0, level);
					}
					fields = list.ToArray();
					s_fields[type] = fields;
				}
				return fields;
			}
		}

		/// <summary>
		/// The name under which a field is stored.
		/// </summary>
		public static string GetName(FieldInfo field)
		{
			return ((DefaultSerializationAttribute)field.GetCustomAttributes(typeof(DefaultSerializationAttribute), false)[0]).Name;
		}

		/// <summary>
		/// Writes a type: a generic type by its definition and arguments, any other by its full name.
		/// </summary>
		public static void WriteType(BinaryWriter writer, Type type)
		{
			Type[] args = type.IsGenericType ? type.GetGenericArguments() : Type.EmptyTypes;
			writer.Write((type.IsGenericType ? type.GetGenericTypeDefinition() : type).FullName);
			writer.Write((byte)args.Length);
			foreach (Type arg in args)
				WriteType(writer, arg);
		}

		/// <summary>
		/// Reads a type written by <see cref="WriteType"/>, looking it up in the loaded assemblies.
		/// </summary>
		public static Type ReadType(BinaryReader reader)
		{
			Type type = FindType(reader.ReadString());
			Type[] args = new Type[reader.ReadByte()];
			for (int i = 0; i < args.Length; i++)
				args[i] = ReadType(reader);
			return args.Length > 0 ? type.MakeGenericType(args) : type;
		}

		private static Type FindType(string stFullName)
		{
			lock (s_types)
			{
				Type type;
				if (!s_types.TryGetValue(stFullName, out type))
				{
					foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
					{
						type = assembly.GetType(stFullName, false);
						if (type != null)
							break;
					}
					if (type == null)
						throw new InvalidDataException("The archive names the unknown type " + stFullName + ".");
					s_types[stFullName] = type;
				}
				return type;
			}
		}
	}

	/// <summary>
	/// Compares objects by identity, so that the archive stores each object once.
	/// </summary>
	internal class ArchiveReferenceComparer : IEqualityComparer<object>
	{
		/// <summary>
		/// True where both are the same object.
		/// </summary>
		public new bool Equals(object x, object y)
		{
			return ReferenceEquals(x, y);
		}

		/// <summary>
		/// The object's identity hash code.
		/// </summary>
		public int GetHashCode(object obj)
		{
			return RuntimeHelpers.GetHashCode(obj);
		}
	}
}
