// Stand-in for the absent host framework: the action editor contracts.
using System;

namespace PELTELOR.ElreVia.ActionEditor
{
	/// <summary>
	/// IActionEditor.
	/// </summary>
	public interface IActionEditor
	{
	}

	/// <summary>
	/// IActionEmbeddedDiffViewer.
	/// </summary>
	public interface IActionEmbeddedDiffViewer
	{
	}
}
