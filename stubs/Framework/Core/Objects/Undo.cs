// Stand-in for the absent host framework: the undo contracts.
using System;

namespace PELTELOR.ElreVia.Core.Objects
{
	/// <summary>
	/// An edit that can be taken back and done again.
	/// </summary>
	public interface IUndoableAction
	{
		/// <summary>
		/// Takes the edit back; returns what the editor is to show afterwards (e.g. the ids to select), or null.
		/// </summary>
		object Undo();

		/// <summary>
		/// Does the edit (again); returns what the editor is to show afterwards, or null.
		/// </summary>
		object Redo();

		/// <summary>
		/// Takes the following action into this one where it can; true where it did, so the
		/// following action is not recorded apart.
		/// </summary>
		bool Merge(IUndoableAction action);
	}

	/// <summary>
	/// The undo history of an editor: the actions done (whose first Redo the caller runs itself)
	/// and those undone, which a new action discards.
	/// </summary>
	public interface IUndoManager
	{
		/// <summary>
		/// True where there is an action to undo.
		/// </summary>
		bool CanUndo { get; }

		/// <summary>
		/// True where there is an undone action to redo.
		/// </summary>
		bool CanRedo { get; }

		/// <summary>
		/// Records an action already done; the redo list is cleared.
		/// </summary>
		void AddAction(IUndoableAction action);

		/// <summary>
		/// Undoes the last action done and returns its result; null where there is none.
		/// </summary>
		object Undo();

		/// <summary>
		/// Redoes the last action undone and returns its result; null where there is none.
		/// </summary>
		object Redo();

		/// <summary>
		/// Forgets all actions.
		/// </summary>
		void Clear();
	}
}
