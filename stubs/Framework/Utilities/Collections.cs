// Stand-in for the absent host framework: the framework's list, dictionary and stack types.
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Utilities
{
	/// <summary>
	/// A list with the members of <see cref="List{T}"/>.
	/// </summary>
	public class LList<T> : List<T>
	{
		/// <summary>
		/// Creates an empty list.
		/// </summary>
		public LList()
		{
		}

		/// <summary>
		/// Creates a list holding the given items.
		/// </summary>
		public LList(IEnumerable<T> items) : base(items)
		{
		}
	}

	/// <summary>
	/// A dictionary with the members of <see cref="Dictionary{TKey,TValue}"/>.
	/// </summary>
	public class LDictionary<TKey, TValue> : Dictionary<TKey, TValue>
	{
	}

	/// <summary>
	/// A stack with the members of <see cref="Stack{T}"/>.
	/// </summary>
	public class LStack<T> : Stack<T>
	{
	}
}
