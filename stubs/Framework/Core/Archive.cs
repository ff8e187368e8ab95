// Stand-in for the absent host framework: the archive writer and reader contracts.
using System;
using System.IO;

namespace PELTELOR.ElreVia.Core
{
	/// <summary>
	/// Writes a value to a stream: an object derived from
	/// <see cref="PELTELOR.ElreVia.Core.Components.GenericObject2"/> with its fields marked
	/// [DefaultSerialization], and the values of those fields (booleans, longs, strings, guids,
	/// null, such objects and lists of them).
	/// </summary>
	public interface IArchiveWriter
	{
		/// <summary>
		/// Writes the value, and all it holds, to the stream.
		/// </summary>
		void Write(Stream stream, object value);
	}

	/// <summary>
	/// Reads back a value written by an <see cref="IArchiveWriter"/>; objects are created
	/// through the component model from their type guids.
	/// </summary>
	public interface IArchiveReader
	{
		/// <summary>
		/// Reads one value from the stream.
		/// </summary>
		object Read(Stream stream);
	}
}
