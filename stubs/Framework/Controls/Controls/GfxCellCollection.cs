// Stand-in for the absent host framework: the child list of a graphical editor control or cell.
using System;
using System.Collections;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Controls.Controls
{
	/// <summary>
	/// The ordered cells of a <see cref="GfxEdControl"/> (top-level cells) or of a <see cref="GfxCell"/>
	/// (child cells). The order is the paint order: later cells are painted above earlier ones.
	/// </summary>
	public class GfxCellCollection : IEnumerable<GfxCell>
	{
		private readonly GfxEdControl _control;
		private readonly GfxCell _owner;
		private readonly List<GfxCell> _list = new List<GfxCell>();

		internal GfxCellCollection(GfxEdControl control, GfxCell owner)
		{
			_control = control;
			_owner = owner;
		}

		private GfxEdControl Control
		{
			get { return _owner != null ? _owner.Control : _control; }
		}

		/// <summary>
		/// Number of cells.
		/// </summary>
		public int Count
		{
			get { return _list.Count; }
		}

		/// <summary>
		/// The cell at the given index.
		/// </summary>
		public GfxCell this[int nIndex]
		{
			get { return _list[nIndex]; }
		}

		/// <summary>
		/// Appends a new cell (with its children).
		/// </summary>
		public void Add(GfxCell cell)
		{
			_list.Add(cell);
			GfxEdControl control = Control;
			cell.SetOwner(control, _owner);
			if (control != null)
			{
				control.OnCellAdded(cell);
			}
		}

		/// <summary>
		/// Removes a cell (with its children); does nothing if it is not in this list.
		/// </summary>
		public void Remove(GfxCell cell)
		{
			int nIndex = _list.IndexOf(cell);
			if (nIndex >= 0)
			{
				RemoveAt(nIndex);
			}
		}

		private void RemoveAt(int nIndex)
		{
			GfxCell cell = _list[nIndex];
			GfxEdControl control = Control;
			if (control != null)
			{
				control.OnCellRemoving(cell);
			}
			_list.RemoveAt(nIndex);
			cell.SetOwner(null, null);
			if (control != null)
			{
				control.OnCellRemoved(cell);
			}
		}

		/// <summary>
		/// Removes all cells.
		/// </summary>
		public void Clear()
		{
			for (int i = _list.Count - 1; i >= 0; i--)
			{
				RemoveAt(i);
			}
		}

		/// <summary>
		/// Enumerates the cells in paint order.
		/// </summary>
		public IEnumerator<GfxCell> GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}
	}
}
