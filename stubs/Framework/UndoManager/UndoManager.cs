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
			if (_undoActions.Count == 0)
				return null;
			IUndoableAction action = _undoActions[_undoActions.Count - 1];
			object result = action.Undo();
			_undoActions.RemoveAt(_undoActions.Count - 1);
			_redoActions.Add(action);
			return result;
		}

		/// <summary>
		/// Redoes the last action undone and returns its result; null where there is none.
		/// </summary>
		public object Redo()
		{
			if (_redoActions.Count == 0)
				return null;
			IUndoableAction action = _redoActions[_redoActions.Count - 1];
			object result = action.Redo();
			_redoActions.RemoveAt(_redoActions.Count - 1);
			_undoActions.Add(action);
			return result;
		}

		/// <summary>
		/// Forgets all actions.
		/// </summary>
		public void Clear()
		{
			_undoActions.Clear();
			_redoActions.Clear();
		}
	}
}
