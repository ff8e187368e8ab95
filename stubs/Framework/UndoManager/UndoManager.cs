// Stand-in for the absent host framework: the undo manager.
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.UndoManager
{
	/// <summary>
	/// An undo history of two stacks: actions done and actions undone.
	/// </summary>
	[TypeGuid("{22BD317D-1951-4C03-B97C-495A71D2D7A3}")]
	public class DefaultUndoManager : IUndoManager
	{
		private List<IUndoableAction> _undoActions = new List<IUndoableAction>();
		private List<IUndoableAction> _redoActions = new List<IUndoableAction>();

		/// <summary>
		/// True where there is an action to undo.
		/// </summary>
		public bool CanUndo
		{
			get { return _undoActions.Count > 0; }
		}

		/// <summary>
		/// True where there is an undone action to redo.
		/// </summary>
		public bool CanRedo
		{
			get { return _redoActions.Count > 0; }
		}

		/// <summary>
		/// Records an action already done, unless the last one merges it; the redo list is cleared.
		/// </summary>
		public void AddAction(IUndoableAction action)
		{
			if (action == null)
				throw new ArgumentNullException("action");
			_redoActions.Clear();
			if (_undoActions.Count > 0 && _undoActions[_undoActions.Count - 1].Merge(action))
				return;
			_undoActions.Add(action);
		}

		/// <summary>
		/// Undoes the last action done and returns its result; null where there is none.
		/// </summary>
		public object Undo()
		{
			return Move(_undoActions, _redoActions, true);
		}

		/// <summary>
		/// Redoes the last action undone and returns its result; null where there is none.
		/// </summary>
		public object Redo()
		{
			return Move(_redoActions, _undoActions, false);
		}

		/// <summary>
		/// Forgets all actions.
		/// </summary>
		public void Clear()
		{
			_undoActions.Clear();
			_redoActions.Clear();
		}

		/// <summary>
		/// Undoes or redoes the last action of one list and moves it to the other; null where the list is empty.
		/// </summary>
		private static object Move(List<IUndoableAction> from, List<IUndoableAction> to, bool bUndo)
		{
			if (from.Count == 0)
				return null;
			IUndoableAction action = from[from.Count - 1];
			object result = bUndo ? action.Undo() : action.Redo();
			from.RemoveAt(from.Count - 1);
			to.Add(action);
			return result;
		}
	}
}
