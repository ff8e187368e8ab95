// Stand-in for the absent host framework: the framework's string builder.
using System.Text;

namespace PELTELOR.ElreVia.Utilities
{
	/// <summary>
	/// Builds a string piece by piece.
	/// </summary>
	public class LStringBuilder
	{
		private StringBuilder _sb = new StringBuilder();

		/// <summary>
		/// Appends a character.
		/// </summary>
		public LStringBuilder Append(char c)
		{
			_sb.Append(c);
			return this;
		}

		/// <summary>
		/// The length of the text so far.
		/// </summary>
		public int Length
		{
			get { return _sb.Length; }
		}

		/// <summary>
		/// The character at the index.
		/// </summary>
		public char this[int nIndex]
		{
			get { return _sb[nIndex]; }
		}

		/// <summary>
		/// Inserts a text at the index.
		/// </summary>
		public LStringBuilder Insert(int nIndex, string st)
		{
			_sb.Insert(nIndex, st);
			return this;
		}

		/// <summary>
		/// The text built.
		/// </summary>
		public override string ToString()
		{
			return _sb.ToString();
		}
	}
}
