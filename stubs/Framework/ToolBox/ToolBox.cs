// Stand-in for the absent host framework: the toolbox contracts.
using System.Drawing;

namespace PELTELOR.ElreVia.ToolBox
{
	/// <summary>
	/// An item of the toolbox that the user drags onto an editor.
	/// </summary>
	public interface IToolBoxItem
	{
		/// <summary>
		/// The group the item is shown in.
		/// </summary>
		IToolBoxCategory Category { get; }

		/// <summary>
		/// The name shown.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// The description.
		/// </summary>
		string Description { get; }

		/// <summary>
		/// The small icon.
		/// </summary>
		Icon SmallIcon { get; }

		/// <summary>
		/// True where the item can be dragged.
		/// </summary>
		bool Draggable { get; }

		/// <summary>
		/// True where the item can be used now.
		/// </summary>
		bool Enabled { get; }
	}

	/// <summary>
	/// A group of toolbox items.
	/// </summary>
	public interface IToolBoxCategory
	{
		/// <summary>
		/// The description.
		/// </summary>
		string Description { get; }

		/// <summary>
		/// The group's title.
		/// </summary>
		string Text { get; }
	}
}
