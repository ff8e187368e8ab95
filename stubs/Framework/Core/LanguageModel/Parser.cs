// Stand-in for the absent host framework: the expression parser and the data types of the language model.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
	/// <summary>
	/// A data type with its kind.
	/// </summary>
	internal class CompiledType : ICompiledType
	{
		private static readonly HashSet<string> s_elementary = new HashSet<string>
		{
			"BOOL", "BIT", "BYTE", "WORD", "DWORD", "LWORD", "SINT", "USINT", "INT", "UINT", "DINT", "UDINT", "LINT", "ULINT",
			"REAL", "LREAL"
		};

		private static readonly HashSet<string> s_time = new HashSet<string>
		{
			"TIME", "LTIME", "DATE", "LDATE", "TIME_OF_DAY", "TOD", "LTOD", "DATE_AND_TIME", "DT", "LDT"
		};

		private string _stName;
		private TypeClass _class;

		/// <summary>
		/// Creates a type.
		/// </summary>
		private CompiledType(string stName, TypeClass typeClass)
		{
			_stName = stName;
			_class = typeClass;
		}

		/// <summary>
		/// Its kind.
		/// </summary>
		public TypeClass Class
		{
			get { return _class; }
		}

		/// <summary>
		/// Its name in upper case.
		/// </summary>
		public string Name
		{
			get { return _stName; }
		}

		/// <summary>
		/// The type of a declared type text ("INT", "STRING(80)", "ARRAY[1..2] OF BOOL", "TON");
		/// isFunctionBlock tells whether a name is a function block.
		/// </summary>
		public static CompiledType FromDeclaration(string stType, Func<string, bool> isFunctionBlock)
		{
			string stName = string.Join(" ", (stType ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).ToUpperInvariant();
			string stWord = new string(stName.TakeWhile(c => char.IsLetterOrDigit(c) || c == '_').ToArray());
			if (s_elementary.Contains(stName))
				return new CompiledType(stName, TypeClass.Elementary);
			if (s_time.Contains(stName))
				return new CompiledType(stName, TypeClass.Time);
			if (stWord == "STRING" || stWord == "WSTRING")
				return new CompiledType(stName, TypeClass.String);
			if (stWord == "ARRAY")
				return new CompiledType(stName, TypeClass.Array);
			if (stWord == "POINTER" || stWord == "REFERENCE")
				return new CompiledType(stName, TypeClass.Pointer);
			if (stWord == stName && isFunctionBlock(stName))
				return new CompiledType(stName, TypeClass.FunctionBlock);
			return new CompiledType(stName, TypeClass.Userdef);
		}

		/// <summary>
		/// The name.
		/// </summary>
		public override string ToString()
		{
			return _stName;
		}
	}

	/// <summary>
	/// A node of a parsed expression; ToString gives the normalised text. Only the expression of a
	/// variable reference knows its type.
	/// </summary>
	internal abstract class Expression : IExpression
	{
		/// <summary>
		/// Its type where known, else null.
		/// </summary>
		public ICompiledType Type { get; set; }
	}

	/// <summary>
	/// A literal, a name or a direct address.
	/// </summary>
	internal class AtomExpression : Expression
	{
		private string _stText;

		/// <summary>
		/// Creates the node of a literal or name.
		/// </summary>
		public AtomExpression(string stText, ICompiledType type)
		{
			_stText = stText;
			Type = type;
		}

		/// <summary>
		/// The text.
		/// </summary>
		public override string ToString()
		{
			return _stText;
		}
	}

	/// <summary>
	/// "a.b", "a[i, j]", "a^" and "f(x, y := 1)".
	/// </summary>
	internal class AccessExpression : Expression
	{
		private Expression _target;
		private string _stOpen;
		private string _stClose;
		private List<Expression> _arguments;

		/// <summary>
		/// Creates an access: stOpen is ".", "[", "(" or "^" (then arguments are null).
		/// </summary>
		public AccessExpression(Expression target, string stOpen, List<Expression> arguments)
		{
			_target = target;
			_stOpen = stOpen;
			_stClose = stOpen == "[" ? "]" : stOpen == "(" ? ")" : string.Empty;
			_arguments = arguments;
		}

		/// <summary>
		/// The normalised text.
		/// </summary>
		public override string ToString()
		{
			string stArgs = _arguments == null ? string.Empty : string.Join(_stOpen == "." ? "." : ", ", _arguments.Select(a => a.ToString()));
			return _target + _stOpen + stArgs + _stClose;
		}
	}

	/// <summary>
	/// "NOT a", "-a" and "(a)".
	/// </summary>
	internal class UnaryExpression : Expression
	{
		private string _stOperator;
		private Expression _operand;

		/// <summary>
		/// Creates a unary operation; the operator "(" stands for parentheses.
		/// </summary>
		public UnaryExpression(string stOperator, Expression operand)
		{
			_stOperator = stOperator;
			_operand = operand;
		}

		/// <summary>
		/// The normalised text.
		/// </summary>
		public override string ToString()
		{
			if (_stOperator == "(")
				return "(" + _operand + ")";
			return _stOperator == "NOT" ? "NOT " + _operand : _stOperator + _operand;
		}
	}

	/// <summary>
	/// "a AND b", "x := 1" (a call argument) and the other binary operations.
	/// </summary>
	internal class BinaryExpression : Expression
	{
		private string _stOperator;
		private Expression _left;
		private Expression _right;

		/// <summary>
		/// Creates a binary operation.
		/// </summary>
		public BinaryExpression(string stOperator, Expression left, Expression right)
		{
			_stOperator = stOperator;
			_left = left;
			_right = right;
		}

		/// <summary>
		/// The normalised text: the operands with one space around the operator.
		/// </summary>
		public override string ToString()
		{
			return _left + " " + _stOperator + " " + _right;
		}
	}

	/// <summary>
	/// Parses expressions of structured text from a scanner's tokens.
	/// </summary>
	internal class Parser : IParser2
	{
		private static readonly string[][] s_levels =
		{
			new[] { "OR" }, new[] { "XOR" }, new[] { "AND", "&" }, new[] { "=", "<>" },
			new[] { "<", ">", "<=", ">=" }, new[] { "+", "-" }, new[] { "*", "/", "MOD" }, new[] { "**" }
		};

		private Scanner _scanner;
		private Token _token;

		/// <summary>
		/// Creates a parser over the scanner.
		/// </summary>
		public Parser(Scanner scanner)
		{
			_scanner = scanner;
			_token = scanner.Next();
		}

		/// <summary>
		/// The expression that makes up the whole remaining text, or null where it is none.
		/// </summary>
		public IExpression ParseExpression()
		{
			try
			{
				Expression e = ParseLevel(0);
				return _token.Type == TokenType.EndOfText ? e : null;
			}
			catch (FormatException)
			{
				return null;
			}
		}

		private void Advance()
		{
			_token = _scanner.Next();
		}

		private void Expect(string st)
		{
			if (!_token.Is(st))
				throw new FormatException("'" + st + "' expected at " + _token.Offset);
			Advance();
		}

		private Expression ParseLevel(int nLevel)
		{
			if (nLevel == s_levels.Length)
				return ParseUnary();
			Expression left = ParseLevel(nLevel + 1);
			while (s_levels[nLevel].Any(op => _token.Is(op)))
			{
				string stOp = _token.Text.ToUpperInvariant();
				Advance();
				left = new BinaryExpression(stOp, left, ParseLevel(nLevel + 1));
			}
			return left;
		}

		private Expression ParseUnary()
		{
			if (_token.Is("NOT") || _token.Is("-") || _token.Is("+"))
			{
				string stOp = _token.Text.ToUpperInvariant();
				Advance();
				return new UnaryExpression(stOp, ParseUnary());
			}
			return ParsePostfix(ParsePrimary());
		}

		private Expression ParsePrimary()
		{
			Token token = _token;
			switch (token.Type)
			{
				case TokenType.Ident:
				case TokenType.DirectAddress:
				case TokenType.Integer:
				case TokenType.Real:
				case TokenType.String:
				case TokenType.TypedLiteral:
					Advance();
					return new AtomExpression(token.Text, null);
				case TokenType.Keyword:
					if (token.Is("TRUE") || token.Is("FALSE"))
					{
						Advance();
						return new AtomExpression(token.Text.ToUpperInvariant(), null);
					}
					break;
				case TokenType.Operator:
					if (token.Is("("))
					{
						Advance();
						Expression inner = ParseLevel(0);
						Expect(")");
						return new UnaryExpression("(", inner);
					}
					break;
			}
			throw new FormatException("Unexpected " + token + " at " + token.Offset);
		}

		private Expression ParsePostfix(Expression e)
		{
			while (true)
			{
				if (_token.Is("."))
				{
					Advance();
					if (_token.Type != TokenType.Ident && _token.Type != TokenType.Integer)
						throw new FormatException("Member expected at " + _token.Offset);
					Expression member = new AtomExpression(_token.Text, null);
					Advance();
					e = new AccessExpression(e, ".", new List<Expression> { member });
				}
				else if (_token.Is("^"))
				{
					Advance();
					e = new AccessExpression(e, "^", null);
				}
				else if (_token.Is("[") || _token.Is("("))
				{
					string stOpen = _token.Text;
					string stClose = stOpen == "[" ? "]" : ")";
					Advance();
					List<Expression> arguments = new List<Expression>();
					while (!_token.Is(stClose))
					{
						if (arguments.Count > 0)
							Expect(",");
						arguments.Add(stOpen == "(" ? ParseArgument() : ParseLevel(0));
					}
					Advance();
					e = new AccessExpression(e, stOpen, arguments);
				}
				else
					return e;
			}
		}

		/// <summary>
		/// A call argument: an expression, "name := expression" or "name => variable".
		/// </summary>
		private Expression ParseArgument()
		{
			Expression e = ParseLevel(0);
			if (_token.Is(":=") || _token.Is("=>"))
			{
				string stOp = _token.Text;
				Advance();
				e = new BinaryExpression(stOp, e, ParseLevel(0));
			}
			return e;
		}
	}
}
