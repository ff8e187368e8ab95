// Stand-in for the absent host framework: the project compare contracts.
using System;

namespace PELTELOR.ElreVia.ProjectCompare
{
	/// <summary>
	/// IDiffComparer.
	/// </summary>
	public interface IDiffComparer
	{
	}

	/// <summary>
	/// IDiffEngine.
	/// </summary>
	public interface IDiffEngine
	{
	}

	/// <summary>
	/// IDiffItem.
	/// </summary>
	public interface IDiffItem
	{
	}

	/// <summary>
	/// DiffState.
	/// </summary>
	public enum DiffState
	{
	}

	/// <summary>
	/// AcceptState.
	/// </summary>
	public enum AcceptState
	{
	}

	/// <summary>
	/// DiffDisplayMode.
	/// </summary>
	public enum DiffDisplayMode
	{
	}

	/// <summary>
	/// IEmbeddedDiffViewer.
	/// </summary>
	public interface IEmbeddedDiffViewer
	{
	}

	/// <summary>
	/// IEmbeddedDiffViewer2.
	/// </summary>
	public interface IEmbeddedDiffViewer2
	{
	}

	/// <summary>
	/// IEmbeddedDiffViewerFactory.
	/// </summary>
	public interface IEmbeddedDiffViewerFactory
	{
	}
}
