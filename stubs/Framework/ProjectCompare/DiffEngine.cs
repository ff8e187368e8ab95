// Stand-in for the absent host framework: the diff engine (a sequence diff of two lists).
using System;
using System.Collections;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.ProjectCompare
{
	/// <summary>
	/// One row of a diff.
	/// </summary>
	public class DiffItem : IDiffItem
	{
		private object _leftItem;
		private object _rightItem;
		private DiffState _diffState;

		/// <summary>
		/// Creates a row.
		/// </summary>
		public DiffItem(object leftItem, object rightItem, DiffState diffState)
		{
			_leftItem = leftItem;
			_rightItem = rightItem;
			_diffState = diffState;
		}

		/// <summary>
		/// The left item, or null.
		/// </summary>
		public object LeftItem
		{
			get { return _leftItem; }
		}

		/// <summary>
		/// The right item, or null.
		/// </summary>
		public object RightItem
		{
			get { return _rightItem; }
		}

		/// <summary>
		/// How the items differ.
		/// </summary>
		public DiffState DiffState
		{
			get { return _diffState; }
		}
	}

	/// <summary>
	/// Compares two lists by their longest common subsequence of equal items. Between two equal
	/// pairs, the items left over are paired as changes where they are comparable (again in the
	/// longest common order), and stand alone otherwise.
	/// </summary>
	[TypeGuid("{5E0B7C43-29A8-4F61-B1D7-3C8E2A94F0D6}")]
	public class DiffEngine : IDiffEngine
	{
		/// <summary>
		/// The rows of the diff of the lists, in the order of both lists; never null.
		/// </summary>
		public IDiffItem[] Compare(IList leftItems, IList rightItems, IDiffComparer comparer, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreAllWhitespace, bool bOpposeChanges)
		{
			if (comparer == null)
				throw new ArgumentNullException("comparer");
			object[] left = ToArray(leftItems);
			object[] right = ToArray(rightItems);
			List<IDiffItem> result = new List<IDiffItem>();
			List<object> gapLeft = new List<object>();
			List<object> gapRight = new List<object>();
			foreach (int[] pair in Match(left, right, (l, r) => comparer.AreEqual(l, r, bIgnoreWhitespace, bIgnoreComments, bIgnoreAllWhitespace)))
			{
				if (pair[1] < 0)
					gapLeft.Add(left[pair[0]]);
				else if (pair[0] < 0)
					gapRight.Add(right[pair[1]]);
				else
				{
					AddGap(result, gapLeft, gapRight, comparer, bOpposeChanges);
					result.Add(new DiffItem(left[pair[0]], right[pair[1]], DiffState.Unchanged));
				}
			}
			AddGap(result, gapLeft, gapRight, comparer, bOpposeChanges);
			return result.ToArray();
		}

		/// <summary>
		/// Adds the rows of the items between two equal pairs and empties the lists: comparable
		/// pairs as changes (with bOpposeChanges), each preceded by the single items before it,
		/// left ones first.
		/// </summary>
		private static void AddGap(List<IDiffItem> result, List<object> gapLeft, List<object> gapRight, IDiffComparer comparer, bool bOpposeChanges)
		{
			object[] left = gapLeft.ToArray();
			object[] right = gapRight.ToArray();
			gapLeft.Clear();
			gapRight.Clear();
			if (!bOpposeChanges)
			{
				AddSingles(result, left, right);
				return;
			}
			List<object> singlesLeft = new List<object>();
			List<object> singlesRight = new List<object>();
			foreach (int[] pair in Match(left, right, comparer.AreComparable))
			{
				if (pair[1] < 0)
					singlesLeft.Add(left[pair[0]]);
				else if (pair[0] < 0)
					singlesRight.Add(right[pair[1]]);
				else
				{
					AddSingles(result, singlesLeft.ToArray(), singlesRight.ToArray());
					singlesLeft.Clear();
					singlesRight.Clear();
					result.Add(new DiffItem(left[pair[0]], right[pair[1]], DiffState.Changed));
				}
			}
			AddSingles(result, singlesLeft.ToArray(), singlesRight.ToArray());
		}

		private static void AddSingles(List<IDiffItem> result, object[] left, object[] right)
		{
			foreach (object item in left)
				result.Add(new DiffItem(item, null, DiffState.RightExclusive));
			foreach (object item in right)
				result.Add(new DiffItem(null, item, DiffState.LeftExclusive));
		}

		/// <summary>
		/// Walks both lists along a longest common subsequence of matching items: yields
		/// {left index, right index} for a matching pair, {left index, -1} for a left item and
		/// {-1, right index} for a right item outside it.
		/// </summary>
		private static IEnumerable<int[]> Match(object[] left, object[] right, Func<object, object, bool> match)
		{
			int nLeft = left.Length;
			int nRight = right.Length;
			bool[,] abMatch = new bool[nLeft, nRight];
			int[,] anLength = new int[nLeft + 1, nRight + 1];
			for (int i = nLeft - 1; i >= 0; i--)
			{
				for (int j = nRight - 1; j >= 0; j--)
				{
					abMatch[i, j] = match(left[i], right[j]);
					anLength[i, j] = abMatch[i, j] ? anLength[i + 1, j + 1] + 1 : Math.Max(anLength[i + 1, j], anLength[i, j + 1]);
				}
			}
			int nL = 0;
			int nR = 0;
			while (nL < nLeft || nR < nRight)
			{
				if (nL < nLeft && nR < nRight && abMatch[nL, nR])
					yield return new int[] { nL++, nR++ };
				else if (nR >= nRight || (nL < nLeft && anLength[nL + 1, nR] >= anLength[nL, nR + 1]))
					yield return new int[] { nL++, -1 };
				else
					yield return new int[] { -1, nR++ };
			}
		}

		private static object[] ToArray(IList items)
		{
			object[] result = new object[items == null ? 0 : items.Count];
			if (items != null)
				items.CopyTo(result, 0);
			return result;
		}
	}
}
