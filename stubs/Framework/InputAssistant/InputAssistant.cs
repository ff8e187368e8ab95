// Stand-in for the absent host framework: the input assistant contracts.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.InputAssistant
{
	/// <summary>
	/// A group of names the input assistant and IntelliSense offer (variables, steps, actions, ...).
	/// </summary>
	public interface IInputAssistantCategory
	{
		/// <summary>
		/// The title shown in the input assistant.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// The items of the category for the object of the project whose names contain the filter
		/// (ignoring case; empty: all); never null.
		/// </summary>
		IInputAssistantItem[] GetItems(string stFilter, int nProjectHandle, Guid objectGuid);
	}

	/// <summary>
	/// A name offered by a category.
	/// </summary>
	public interface IInputAssistantItem
	{
		/// <summary>
		/// True where the item can be chosen (not a mere grouping).
		/// </summary>
		bool Selectable { get; }

		/// <summary>
		/// The name that is inserted.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// The small icon, or null.
		/// </summary>
		Icon Icon { get; }
	}

	/// <summary>
	/// An item with a comment.
	/// </summary>
	public interface IInputAssistantItem2 : IInputAssistantItem
	{
		/// <summary>
		/// The comment (a variable's declaration comment), or null.
		/// </summary>
		string Comment { get; }
	}

	/// <summary>
	/// Formats the argument list inserted with a call (of a function block, function, action,
	/// program or method).
	/// </summary>
	public interface IInputAssistantArgumentsFormatter
	{
	}

	/// <summary>
	/// The input assistant: a modal dialog listing the items of categories.
	/// </summary>
	public interface IInputAssistantService
	{
		/// <summary>
		/// Shows the dialog for the categories in the context of the object; the formatters may
		/// be null. Returns the chosen text, or null where the user cancelled.
		/// </summary>
		string Invoke(IInputAssistantCategory[] categories, IInputAssistantArgumentsFormatter functionBlockFormatter, IInputAssistantArgumentsFormatter functionFormatter,
			IInputAssistantArgumentsFormatter actionFormatter, IInputAssistantArgumentsFormatter programFormatter, IInputAssistantArgumentsFormatter methodFormatter,
			int nProjectHandle, Guid objectGuid, IWin32Window owner);
	}

	/// <summary>
	/// Gathers the IntelliSense items of categories.
	/// </summary>
	public interface IIntelliSenseBuilder
	{
		/// <summary>
		/// The categories asked; null for none.
		/// </summary>
		IInputAssistantCategory[] Categories { set; }

		/// <summary>
		/// The items of all categories whose names contain the filter, in category order; never
		/// null. Every item is an <see cref="IInputAssistantItem2"/>.
		/// </summary>
		IInputAssistantItem[] GetItems(string stFilter, int nProjectHandle, Guid objectGuid);
	}

	/// <summary>
	/// An editor that takes the input assistant's result.
	/// </summary>
	public interface IInputAssistantTarget
	{
		/// <summary>
		/// The formatter for function block calls, or null.
		/// </summary>
		IInputAssistantArgumentsFormatter FunctionBlockArgumentsFormatter { get; }

		/// <summary>
		/// The formatter for function calls, or null.
		/// </summary>
		IInputAssistantArgumentsFormatter FunctionArgumentsFormatter { get; }

		/// <summary>
		/// The formatter for action calls, or null.
		/// </summary>
		IInputAssistantArgumentsFormatter ActionArgumentsFormatter { get; }

		/// <summary>
		/// The formatter for program calls, or null.
		/// </summary>
		IInputAssistantArgumentsFormatter ProgramArgumentsFormatter { get; }

		/// <summary>
		/// The formatter for method calls, or null.
		/// </summary>
		IInputAssistantArgumentsFormatter MethodArgumentsFormatter { get; }

		/// <summary>
		/// True where the input assistant may be used now.
		/// </summary>
		bool IsEnabled { get; }

		/// <summary>
		/// The categories the target offers.
		/// </summary>
		IInputAssistantCategory[] GetInputAssistantCategories();

		/// <summary>
		/// Takes the text the user chose.
		/// </summary>
		void InputAssistantCompleted(string stText);
	}
}
