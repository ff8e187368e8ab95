// Stand-in for the absent host framework: the view contracts.
using System;
using System.Drawing;
using System.Windows.Forms;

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
	}

	/// <summary>
	/// An editor of an object.
	/// </summary>
	public interface IEditor
	{
		/// <summary>
		/// The project's handle.
		/// </summary>
		int ProjectHandle { get; }

		/// <summary>
		/// The edited object's guid.
		/// </summary>
		Guid ObjectGuid { get; }

		/// <summary>
		/// Stores what the editor holds in its object.
		/// </summary>
		void Save(bool bCommit);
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

		/// <summary>
		/// The name.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// The description.
		/// </summary>
		string Description { get; }
	}
}
