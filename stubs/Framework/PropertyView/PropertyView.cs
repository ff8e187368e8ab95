// Stand-in for the absent host framework: the property view contracts.
using System;

namespace PELTELOR.ElreVia.PropertyView
{
	/// <summary>
	/// IPropertyView.
	/// </summary>
	public interface IPropertyView
	{
	}

	/// <summary>
	/// IPropertyViewEditor.
	/// </summary>
	public interface IPropertyViewEditor
	{
	}

	/// <summary>
	/// IPropertyViewNodeDescription.
	/// </summary>
	public interface IPropertyViewNodeDescription
	{
	}

	/// <summary>
	/// IPropertyViewNodeItemFactory.
	/// </summary>
	public interface IPropertyViewNodeItemFactory
	{
	}

	/// <summary>
	/// IPropertyViewObjectWrapper.
	/// </summary>
	public interface IPropertyViewObjectWrapper
	{
	}

	/// <summary>
	/// IPropertyViewRenderer.
	/// </summary>
	public interface IPropertyViewRenderer
	{
	}

	/// <summary>
	/// IPropertyViewRendererFactory.
	/// </summary>
	public interface IPropertyViewRendererFactory
	{
	}
}
