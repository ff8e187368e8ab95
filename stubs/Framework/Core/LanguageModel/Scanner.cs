// Stand-in for the absent host framework: the scanner of IEC 61131-3 texts.
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
	/// <summary>
	/// A token with its kind, text and offset.
	/// </summary>
	internal class Token : IToken
	{
		private TokenType _type;
		private string _stText;
		private int _nOffset;

		/// <summary>
		/// Creates a token.
		/// </summary>
		public Token(TokenType type, string stText, int nOffset)
		{
			_type = type;
			_stText = stText;
			_nOffset = nOffset;
		}

		/// <summary>
		/// Its kind.
		/// </summary>
		public TokenType Type
		{
			get { return _type; }
		}

		/// <summary>
		/// Its text as written.
		/// </summary>
		public string Text
		{
			get { return _stText; }
		}

		/// <summary>
		/// Its offset in the scanned text.
		/// </summary>
		public int Offset
		{
			get { return _nOffset; }
		}

		/// <summary>
		/// True for an operator or keyword with the given text (keywords ignoring case).
		/// </summary>
		public bool Is(string st)
		{
			return (_type == TokenType.Operator && _stText == st) || (_type == TokenType.Keyword && string.Equals(_stText, st, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// The text, for debugging.
		/// </summary>
		public override string ToString()
		{
			return _type + " '" + _stText + "'";
		}
	}

	/// <summary>
	/// Splits an IEC 61131-3 text into tokens: identifiers, keywords, numbers, typed and time
	/// literals (T#5s, 16#FF, DT#...), strings, direct addresses, operators, comments and pragmas.
	/// </summary>
	internal class Scanner : IScanner
	{
		private static readonly HashSet<string> s_keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"AND", "OR", "XOR", "NOT", "MOD", "TRUE", "FALSE",
			"IF", "THEN", "ELSIF", "ELSE", "END_IF", "CASE", "OF", "END_CASE", "FOR", "TO", "BY", "DO", "END_FOR",
			"WHILE", "END_WHILE", "REPEAT", "UNTIL", "END_REPEAT", "EXIT", "RETURN", "CONTINUE",
			"PROGRAM", "END_PROGRAM", "FUNCTION", "END_FUNCTION", "FUNCTION_BLOCK", "END_FUNCTION_BLOCK",
			"ACTION", "END_ACTION", "EXTENDS", "IMPLEMENTS",
			"VAR", "VAR_INPUT", "VAR_OUTPUT", "VAR_IN_OUT", "VAR_TEMP", "VAR_STAT", "VAR_GLOBAL", "VAR_EXTERNAL",
			"VAR_INST", "END_VAR", "CONSTANT", "RETAIN", "PERSISTENT", "AT",
			"ARRAY", "STRUCT", "END_STRUCT", "TYPE", "END_TYPE", "POINTER", "REFERENCE"
		};

		private static readonly string[] s_operators2 = { ":=", "=>", "<=", ">=", "<>", "**", ".." };
		private const string OPERATORS1 = "()[],;:.+-*/=<>^&#";

		private string _stText;
		private int _nPos;
		private bool _bWhitespaceTokens;
		private bool _bCommentTokens;
		private bool _bPragmaTokens;
		private bool _bNestedComments;

		/// <summary>
		/// Creates a scanner over the text (null reads as empty).
		/// </summary>
		public Scanner(string stText, bool bWhitespaceTokens, bool bCommentTokens, bool bPragmaTokens, bool bNestedComments)
		{
			_stText = stText ?? string.Empty;
			_bWhitespaceTokens = bWhitespaceTokens;
			_bCommentTokens = bCommentTokens;
			_bPragmaTokens = bPragmaTokens;
			_bNestedComments = bNestedComments;
		}

		/// <summary>
		/// True for a keyword of the language (ignoring case).
		/// </summary>
		public static bool IsKeyword(string st)
		{
			return s_keywords.Contains(st);
		}

		/// <summary>
		/// The next token; at the end a token of type <see cref="TokenType.EndOfText"/>.
		/// </summary>
		public void GetNext(out IToken token)
		{
			token = Next();
		}

		/// <summary>
		/// The identifier text of an identifier token; an empty string for other tokens.
		/// </summary>
		public string GetIdentifier(IToken token)
		{
			return token != null && token.Type == TokenType.Ident ? token.Text : string.Empty;
		}

		/// <summary>
		/// The next token that the flags do not skip.
		/// </summary>
		public Token Next()
		{
			while (true)
			{
				Token token = Read();
				if ((token.Type == TokenType.Whitespace && !_bWhitespaceTokens)
					|| (token.Type == TokenType.Comment && !_bCommentTokens)
					|| (token.Type == TokenType.Pragma && !_bPragmaTokens))
					continue;
				return token;
			}
		}

		private char Peek(int nAhead)
		{
			int n = _nPos + nAhead;
			return n < _stText.Length ? _stText[n] : '\0';
		}

		private Token Make(TokenType type, int nStart)
		{
			return new Token(type, _stText.Substring(nStart, _nPos - nStart), nStart);
		}

		private Token Read()
		{
			int nStart = _nPos;
			if (_nPos >= _stText.Length)
				return new Token(TokenType.EndOfText, string.Empty, _nPos);
			char c = _stText[_nPos];
			if (char.IsWhiteSpace(c))
			{
				while (_nPos < _stText.Length && char.IsWhiteSpace(_stText[_nPos]))
					_nPos++;
				return Make(TokenType.Whitespace, nStart);
			}
			if (c == '/' && Peek(1) == '/')
			{
				while (_nPos < _stText.Length && _stText[_nPos] != '\n' && _stText[_nPos] != '\r')
					_nPos++;
				return Make(TokenType.Comment, nStart);
			}
			if ((c == '(' || c == '/') && Peek(1) == '*')
				return ReadBlockComment(c, nStart);
			if (c == '{')
			{
				int nEnd = _stText.IndexOf('}', _nPos);
				_nPos = nEnd < 0 ? _stText.Length : nEnd + 1;
				return Make(nEnd < 0 ? TokenType.Error : TokenType.Pragma, nStart);
			}
			if (char.IsLetter(c) || c == '_')
			{
				ReadWord();
				if (Peek(0) == '#')
					return ReadTypedLiteral(nStart);
				Token word = Make(TokenType.Ident, nStart);
				return IsKeyword(word.Text) ? new Token(TokenType.Keyword, word.Text, nStart) : word;
			}
			if (char.IsDigit(c))
				return ReadNumber(nStart);
			if (c == '\'' || c == '"')
				return ReadString(nStart);
			if (c == '%' && char.IsLetter(Peek(1)))
			{
				_nPos++;
				while (_nPos < _stText.Length && (char.IsLetterOrDigit(_stText[_nPos]) || _stText[_nPos] == '.' || _stText[_nPos] == '*'))
					_nPos++;
				return Make(TokenType.DirectAddress, nStart);
			}
			foreach (string stOp in s_operators2)
			{
				if (string.CompareOrdinal(_stText, _nPos, stOp, 0, 2) == 0)
				{
					_nPos += 2;
					return Make(TokenType.Operator, nStart);
				}
			}
			_nPos++;
			return Make(OPERATORS1.IndexOf(c) >= 0 ? TokenType.Operator : TokenType.Error, nStart);
		}

		private void ReadWord()
		{
			while (_nPos < _stText.Length && (char.IsLetterOrDigit(_stText[_nPos]) || _stText[_nPos] == '_'))
				_nPos++;
		}

		private Token ReadBlockComment(char cOpen, int nStart)
		{
			char cClose = cOpen == '(' ? ')' : '/';
			int nDepth = 0;
			while (_nPos < _stText.Length)
			{
				if (Peek(0) == cOpen && Peek(1) == '*' && (nDepth == 0 || _bNestedComments))
				{
					nDepth++;
					_nPos += 2;
				}
				else if (Peek(0) == '*' && Peek(1) == cClose)
				{
					_nPos += 2;
					if (--nDepth == 0)
						return Make(TokenType.Comment, nStart);
				}
				else
					_nPos++;
			}
			return Make(TokenType.Error, nStart);
		}

		private Token ReadNumber(int nStart)
		{
			while (_nPos < _stText.Length && (char.IsDigit(_stText[_nPos]) || _stText[_nPos] == '_'))
				_nPos++;
			if (Peek(0) == '#')
				return ReadTypedLiteral(nStart);
			TokenType type = TokenType.Integer;
			if (Peek(0) == '.' && char.IsDigit(Peek(1)))
			{
				type = TokenType.Real;
				_nPos++;
				while (_nPos < _stText.Length && (char.IsDigit(_stText[_nPos]) || _stText[_nPos] == '_'))
					_nPos++;
			}
			if ((Peek(0) == 'e' || Peek(0) == 'E') && (char.IsDigit(Peek(1)) || ((Peek(1) == '+' || Peek(1) == '-') && char.IsDigit(Peek(2)))))
			{
				type = TokenType.Real;
				_nPos += 2;
				while (_nPos < _stText.Length && char.IsDigit(_stText[_nPos]))
					_nPos++;
			}
			return Make(type, nStart);
		}

		/// <summary>
		/// Reads the part after "prefix#": a string, a time (T#1h2m3s), a date/time of day with
		/// '-' and ':' (DT#2020-01-01-12:00), or a number/enumeration value (16#FF, INT#-3, E#Red).
		/// </summary>
		private Token ReadTypedLiteral(int nStart)
		{
			string stPrefix = _stText.Substring(nStart, _nPos - nStart).ToUpperInvariant();
			_nPos++;
			if (Peek(0) == '\'' || Peek(0) == '"')
			{
				Token str = ReadString(_nPos);
				return new Token(str.Type == TokenType.String ? TokenType.TypedLiteral : TokenType.Error, _stText.Substring(nStart, _nPos - nStart), nStart);
			}
			bool bDate = stPrefix == "D" || stPrefix == "DATE" || stPrefix == "DT" || stPrefix == "DATE_AND_TIME" || stPrefix == "TOD" || stPrefix == "TIME_OF_DAY"
				|| stPrefix == "LDATE" || stPrefix == "LDT" || stPrefix == "LTOD";
			int nBody = _nPos;
			if (Peek(0) == '-' || Peek(0) == '+')
				_nPos++;
			while (_nPos < _stText.Length)
			{
				char c = _stText[_nPos];
				if (char.IsLetterOrDigit(c) || c == '_' || c == '.' || (bDate && (c == '-' || c == ':')))
					_nPos++;
				else if ((c == '-' || c == '+') && (_stText[_nPos - 1] == 'e' || _stText[_nPos - 1] == 'E') && char.IsDigit(_stText[nBody]))
					_nPos++;
				else
					break;
			}
			if (_nPos == nBody)
				return Make(TokenType.Error, nStart);
			bool bBased = char.IsDigit(stPrefix[0]);
			return Make(bBased ? TokenType.Integer : TokenType.TypedLiteral, nStart);
		}

		private Token ReadString(int nStart)
		{
			char cQuote = _stText[_nPos];
			_nPos++;
			while (_nPos < _stText.Length)
			{
				char c = _stText[_nPos];
				if (c == '$')
				{
					_nPos += 2;
					continue;
				}
				_nPos++;
				if (c == cQuote)
					return Make(TokenType.String, nStart);
			}
			_nPos = _stText.Length;
			return Make(TokenType.Error, nStart);
		}
	}
}
