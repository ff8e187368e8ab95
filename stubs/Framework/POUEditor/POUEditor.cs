// Stand-in for the absent host framework: the POU editor contracts.
using System;

namespace PELTELOR.ElreVia.POUEditor
{
	/// <summary>
	/// IPOUEditor.
	/// </summary>
	public interface IPOUEditor
	{
	}

	/// <summary>
	/// IPOUEmbeddedDiffViewer.
	/// </summary>
	public interface IPOUEmbeddedDiffViewer
	{
	}
}
