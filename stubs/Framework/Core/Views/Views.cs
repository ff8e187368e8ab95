// Stand-in for the absent host framework: the view contracts.
using System;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ToolBox;

namespace PELTELOR.ElreVia.Core.Views
{
	/// <summary>
	/// A view of the main window.
	/// </summary>
	public interface IView
	{
		/// <summary>
		/// The view's control.
		/// </summary>
		Control Control { get; }
	}

	/// <summary>
	/// A view that shows an editor.
	/// </summary>
	public interface IEditorView : IView
	{
		/// <summary>
		/// The editor the view shows.
		/// </summary>
		IEditor Editor { get; }

		/// <summary>
		/// True where the Edit menu command can run now in the part of the view that has the focus.
		/// </summary>
		bool CanExecuteEditCommand(EditCommand command);

		/// <summary>
		/// Runs an Edit menu command in the part of the view that has the focus.
		/// </summary>
		void ExecuteEditCommand(EditCommand command);

		/// <summary>
		/// The items the view offers in the toolbox while it is in front.
		/// </summary>
		IToolBoxItem[] ToolBoxItems { get; }
	}

	/// <summary>
	/// The commands of the Edit menu that the host hands to the editor view in front.
	/// </summary>
	public enum EditCommand
	{
		/// <summary>
		/// Takes the last change back.
		/// </summary>
		Undo,
		/// <summary>
		/// Makes the last change taken back again.
		/// </summary>
		Redo,
		/// <summary>
		/// Moves the selection to the clipboard.
		/// </summary>
		Cut,
		/// <summary>
		/// Copies the selection to the clipboard.
		/// </summary>
		Copy,
		/// <summary>
		/// Inserts the clipboard's content.
		/// </summary>
		Paste,
		/// <summary>
		/// Deletes the selection.
		/// </summary>
		Delete,
		/// <summary>
		/// Selects everything.
		/// </summary>
		SelectAll
	}

	/// <summary>
	/// Makes the views that edit objects of some types.
	/// </summary>
	public interface IModelessEditorViewFactory
	{
		/// <summary>
		/// A new editor view.
		/// </summary>
		IEditorView Create();

		/// <summary>
		/// True where the factory's views edit objects of the type with these embedded types.
		/// </summary>
		bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes);

		/// <summary>
		/// The large icon.
		/// </summary>
		Icon LargeIcon { get; }

		/// <summary>
		/// The small icon.
		/// </summary>
		Icon SmallIcon { get; }
	}
}
