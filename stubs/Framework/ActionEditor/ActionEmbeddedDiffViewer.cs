// Stand-in for the absent host framework: the diff viewer of actions.
using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.ProjectCompare;

namespace PELTELOR.ElreVia.ActionEditor
{
	/// <summary>
	/// The diff viewer of two actions; the viewer of their implementations is embedded in it.
	/// </summary>
	public interface IActionEmbeddedDiffViewer : IEmbeddedDiffViewer2
	{
		/// <summary>
		/// Takes the actions to compare and the viewer of their implementations.
		/// </summary>
		void Initialize(int nLeftProjectHandle, Guid leftObjectGuid, int nRightProjectHandle, Guid rightObjectGuid, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties, string stLeftLabel, string stRightLabel, IEmbeddedDiffViewer embeddedImplementationViewer);
	}

	/// <summary>
	/// Shows the labels of both actions above the viewer of their implementations.
	/// </summary>
	[TypeGuid("{41E9A7C5-8D26-4B3F-B0E1-9F5A3C6D2E84}")]
	public class ActionEmbeddedDiffViewer : EmbeddedDiffViewerShell, IActionEmbeddedDiffViewer
	{
	}
}
