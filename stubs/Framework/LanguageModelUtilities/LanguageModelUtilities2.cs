// Stand-in for the absent host framework: the language model utilities (identifier rules).
using System;
using System.Text;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.LanguageModelUtilities
{
	/// <summary>
	/// Helpers around the language model.
	/// </summary>
	public interface ILanguageModelUtilities2
	{
		/// <summary>
		/// The precompile helpers.
		/// </summary>
		IPreCompileUtilities9 PreCompileUtils { get; }
	}

	/// <summary>
	/// Precompile helpers that repair identifiers.
	/// </summary>
	public interface IPreCompileUtilities9
	{
		/// <summary>
		/// The text made an identifier: other characters (without bUnicode: non-ASCII letters too)
		/// become '_', runs of '_' one '_', a leading digit or a keyword gets a '_'; null stays null.
		/// </summary>
		string MakeValidIdentifier(string st, bool bUnicode);
	}

	/// <summary>
	/// The language model utilities.
	/// </summary>
	[TypeGuid("{D3E6A2C1-7F4B-4C8E-9B21-5A0F3E6C7D18}")]
	internal class LanguageModelUtilities : ILanguageModelUtilities2
	{
		private IPreCompileUtilities9 _preCompileUtils = new PreCompileUtilities();

		/// <summary>
		/// The precompile helpers.
		/// </summary>
		public IPreCompileUtilities9 PreCompileUtils
		{
			get { return _preCompileUtils; }
		}
	}

	/// <summary>
	/// The identifier rules of IEC 61131-3.
	/// </summary>
	internal class PreCompileUtilities : IPreCompileUtilities9
	{
		private static bool IsIdentifierChar(char c, bool bUnicode)
		{
			return c == '_' || (c < 128 ? char.IsLetterOrDigit(c) : bUnicode && char.IsLetterOrDigit(c));
		}

		/// <summary>
		/// The text made an identifier.
		/// </summary>
		public string MakeValidIdentifier(string st, bool bUnicode)
		{
			if (string.IsNullOrEmpty(st))
				return st;
			StringBuilder sb = new StringBuilder();
			foreach (char c in st)
			{
				char cOut = IsIdentifierChar(c, bUnicode) ? c : '_';
				if (cOut != '_' || sb.Length == 0 || sb[sb.Length - 1] != '_')
					sb.Append(cOut);
			}
			if (char.IsDigit(sb[0]))
				sb.Insert(0, '_');
			string stResult = sb.ToString();
			return Scanner.IsKeyword(stResult) ? stResult + "_" : stResult;
		}
	}
}
