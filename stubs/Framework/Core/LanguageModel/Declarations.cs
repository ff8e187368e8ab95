// Stand-in for the absent host framework: the variables and signatures read from declaration texts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
	/// <summary>
	/// A declared or implicit variable.
	/// </summary>
	internal class Variable : IVariable2
	{
		private HashSet<VarFlag> _flags = new HashSet<VarFlag>();
		private HashSet<string> _attributes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Creates a variable.
		/// </summary>
		public Variable(string stName, string stType)
		{
			Name = stName;
			Type = stType;
		}

		/// <summary>
		/// The name.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// The type as declared.
		/// </summary>
		public string Type { get; private set; }

		/// <summary>
		/// The comment, or null.
		/// </summary>
		public string Comment { get; set; }

		/// <summary>
		/// The flags.
		/// </summary>
		public ICollection<VarFlag> Flags
		{
			get { return _flags; }
		}

		/// <summary>
		/// The attributes.
		/// </summary>
		public ICollection<string> Attributes
		{
			get { return _attributes; }
		}

		/// <summary>
		/// True where the variable has the flag.
		/// </summary>
		public bool GetFlag(VarFlag flag)
		{
			return _flags.Contains(flag);
		}

		/// <summary>
		/// True where the variable has the attribute.
		/// </summary>
		public bool HasAttribute(string stAttribute)
		{
			return _attributes.Contains(stAttribute);
		}
	}

	/// <summary>
	/// The signature of a POU, action, transition or standard function block, with its variables.
	/// </summary>
	internal class Signature : ISignature2
	{
		private List<Variable> _variables = new List<Variable>();

		/// <summary>
		/// Creates an empty signature.
		/// </summary>
		public Signature(string stKind, string stName, Guid objectGuid)
		{
			Kind = stKind;
			Name = stName;
			ObjectGuid = objectGuid;
		}

		/// <summary>
		/// "PROGRAM", "FUNCTION_BLOCK", "FUNCTION", "ACTION" or "TRANSITION".
		/// </summary>
		public string Kind { get; set; }

		/// <summary>
		/// The name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// The object, or <see cref="Guid.Empty"/>.
		/// </summary>
		public Guid ObjectGuid { get; private set; }

		/// <summary>
		/// The project holding the object, or -1.
		/// </summary>
		public int ProjectHandle { get; set; } = -1;

		/// <summary>
		/// The signature of the POU owning an action or transition, else null.
		/// </summary>
		public Signature Parent { get; set; }

		/// <summary>
		/// The variables in their order.
		/// </summary>
		public List<Variable> Variables
		{
			get { return _variables; }
		}

		/// <summary>
		/// The variable with the name (ignoring case), or null.
		/// </summary>
		public Variable FindVariable(string stName)
		{
			return _variables.FirstOrDefault(v => string.Equals(v.Name, stName, StringComparison.OrdinalIgnoreCase));
		}
	}

	/// <summary>
	/// Reads declaration texts: "PROGRAM name VAR x : BOOL; a, b : INT := 5; END_VAR" with the
	/// block kinds, CONSTANT, AT addresses, {attribute '...'} pragmas and the comments of each line.
	/// </summary>
	internal static class DeclarationParser
	{
		private static readonly Regex s_attribute = new Regex(@"^\{\s*attribute\s+'([^']*)'", RegexOptions.IgnoreCase);

		/// <summary>
		/// Built-in function blocks and the structures of chart elements.
		/// </summary>
		private static readonly string[] s_builtins =
		{
			"FUNCTION_BLOCK TON VAR_INPUT IN : BOOL; (* starts the delay *) PT : TIME; (* on-delay *) END_VAR VAR_OUTPUT Q : BOOL; (* IN delayed by PT *) ET : TIME; (* elapsed time *) END_VAR",
			"FUNCTION_BLOCK TOF VAR_INPUT IN : BOOL; (* falling edge starts the delay *) PT : TIME; (* off-delay *) END_VAR VAR_OUTPUT Q : BOOL; (* IN held for PT *) ET : TIME; (* elapsed time *) END_VAR",
			"FUNCTION_BLOCK TP VAR_INPUT IN : BOOL; (* rising edge starts the pulse *) PT : TIME; (* pulse length *) END_VAR VAR_OUTPUT Q : BOOL; (* the pulse *) ET : TIME; (* elapsed time *) END_VAR",
			"FUNCTION_BLOCK R_TRIG VAR_INPUT CLK : BOOL; END_VAR VAR_OUTPUT Q : BOOL; (* rising edge of CLK *) END_VAR",
			"FUNCTION_BLOCK F_TRIG VAR_INPUT CLK : BOOL; END_VAR VAR_OUTPUT Q : BOOL; (* falling edge of CLK *) END_VAR",
			"FUNCTION_BLOCK CTU VAR_INPUT CU : BOOL; RESET : BOOL; PV : WORD; END_VAR VAR_OUTPUT Q : BOOL; CV : WORD; END_VAR",
			"FUNCTION_BLOCK CTD VAR_INPUT CD : BOOL; LOAD : BOOL; PV : WORD; END_VAR VAR_OUTPUT Q : BOOL; CV : WORD; END_VAR",
			"FUNCTION_BLOCK CTUD VAR_INPUT CU : BOOL; CD : BOOL; RESET : BOOL; LOAD : BOOL; PV : WORD; END_VAR VAR_OUTPUT QU : BOOL; QD : BOOL; CV : WORD; END_VAR",
			"FUNCTION_BLOCK SR VAR_INPUT SET1 : BOOL; RESET : BOOL; END_VAR VAR_OUTPUT Q1 : BOOL; END_VAR",
			"FUNCTION_BLOCK RS VAR_INPUT SET : BOOL; RESET1 : BOOL; END_VAR VAR_OUTPUT Q1 : BOOL; END_VAR",
			"FUNCTION_BLOCK SFCStepType VAR x : BOOL; (* step active *) _x : BOOL; (* step active in the cycle before *) t : TIME; (* time since activation *) _t : TIME; (* time in the cycle before *) END_VAR",
			"FUNCTION_BLOCK SFCActionType VAR x : BOOL; (* action active *) _x : BOOL; (* action active in the cycle before *) END_VAR"
		};

		private static readonly Dictionary<string, Signature> s_builtinSignatures = s_builtins.Select(st => Parse(st, Guid.Empty)).ToDictionary(s => s.Name, StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// The built-in function block or chart element structure with the name (a prefix up to the
		/// last '.' is ignored), or null.
		/// </summary>
		public static Signature GetBuiltin(string stName)
		{
			if (stName == null)
				return null;
			Signature signature;
			s_builtinSignatures.TryGetValue(stName.Substring(stName.LastIndexOf('.') + 1), out signature);
			return signature;
		}

		/// <summary>
		/// Reads a declaration text into a signature (kind and name from the header, "PROGRAM" and
		/// an empty name where it has none).
		/// </summary>
		public static Signature Parse(string stText, Guid objectGuid)
		{
			stText = stText ?? string.Empty;
			Signature signature = new Signature("PROGRAM", string.Empty, objectGuid);
			List<Token> tokens = new List<Token>();
			Scanner scanner = new Scanner(stText, false, true, true, false);
			for (Token t = scanner.Next(); t.Type != TokenType.EndOfText; t = scanner.Next())
				tokens.Add(t);

			HashSet<VarFlag> blockFlags = null;
			List<string> pendingAttributes = new List<string>();
			string stPendingComment = null;
			List<Variable> lastDeclared = new List<Variable>();
			int nLastEnd = -1;
			int i = 0;
			while (i < tokens.Count)
			{
				Token token = tokens[i];
				if (token.Type == TokenType.Comment)
				{
					string stComment = CommentText(token.Text);
					// A comment on the line of the last declaration belongs to it; others to the next.
					if (lastDeclared.Count > 0 && stText.IndexOf('\n', nLastEnd, token.Offset - nLastEnd) < 0)
					{
						lastDeclared.ForEach(v => v.Comment = stComment);
						lastDeclared.Clear();
					}
					else
						stPendingComment = stPendingComment == null ? stComment : stPendingComment + " " + stComment;
					i++;
					continue;
				}
				if (token.Type == TokenType.Pragma)
				{
					Match match = s_attribute.Match(token.Text);
					if (match.Success)
						pendingAttributes.Add(match.Groups[1].Value.Trim());
					i++;
					continue;
				}
				lastDeclared.Clear();
				string stWord = token.Type == TokenType.Keyword ? token.Text.ToUpperInvariant() : null;
				if (blockFlags == null && (stWord == "PROGRAM" || stWord == "FUNCTION_BLOCK" || stWord == "FUNCTION" || stWord == "ACTION"))
				{
					signature.Kind = stWord;
					if (i + 1 < tokens.Count && tokens[i + 1].Type == TokenType.Ident)
						signature.Name = tokens[++i].Text;
					i++;
				}
				else if (stWord != null && stWord.StartsWith("VAR", StringComparison.Ordinal))
				{
					blockFlags = BlockFlags(stWord);
					i++;
					while (i < tokens.Count && (tokens[i].Is("CONSTANT") || tokens[i].Is("RETAIN") || tokens[i].Is("PERSISTENT")))
					{
						if (tokens[i].Is("CONSTANT"))
							blockFlags.Add(VarFlag.Constant);
						i++;
					}
				}
				else if (stWord == "END_VAR")
				{
					blockFlags = null;
					i++;
				}
				else if (blockFlags != null && token.Type == TokenType.Ident)
				{
					i = ParseDeclaration(stText, tokens, i, blockFlags, lastDeclared);
					foreach (Variable v in lastDeclared)
					{
						v.Comment = stPendingComment;
						pendingAttributes.ForEach(a => v.Attributes.Add(a));
						signature.Variables.Add(v);
					}
					nLastEnd = tokens[i - 1].Offset + tokens[i - 1].Text.Length;
					pendingAttributes.Clear();
					stPendingComment = null;
				}
				else
				{
					i++;
					stPendingComment = null;
				}
			}
			return signature;
		}

		private static HashSet<VarFlag> BlockFlags(string stBlock)
		{
			HashSet<VarFlag> flags = new HashSet<VarFlag>();
			switch (stBlock)
			{
				case "VAR_INPUT": flags.Add(VarFlag.Input); break;
				case "VAR_OUTPUT": flags.Add(VarFlag.Output); break;
				case "VAR_IN_OUT": flags.Add(VarFlag.InOut); break;
				case "VAR_STAT": flags.Add(VarFlag.Static); break;
				case "VAR_TEMP": flags.Add(VarFlag.Temp); break;
				case "VAR_GLOBAL": case "VAR_EXTERNAL": flags.Add(VarFlag.Global); break;
			}
			return flags;
		}

		/// <summary>
		/// Reads "a, b AT %IX0.0 : TYPE := init;" from the index of its first name; returns the index
		/// after it. A declaration broken off (no ':' or no ';') still yields its names.
		/// </summary>
		private static int ParseDeclaration(string stText, List<Token> tokens, int i, HashSet<VarFlag> blockFlags, List<Variable> declared)
		{
			List<string> names = new List<string>();
			while (i < tokens.Count && tokens[i].Type == TokenType.Ident)
			{
				names.Add(tokens[i++].Text);
				if (i < tokens.Count && tokens[i].Is(","))
					i++;
				else
					break;
			}
			if (i + 1 < tokens.Count && tokens[i].Is("AT"))
				i += 2;
			string stType = string.Empty;
			if (i < tokens.Count && tokens[i].Is(":"))
			{
				i++;
				stType = ReadUntil(stText, tokens, ref i, ":=");
				if (i < tokens.Count && tokens[i].Is(":="))
				{
					i++;
					ReadUntil(stText, tokens, ref i, null);
				}
			}
			if (i < tokens.Count && tokens[i].Is(";"))
				i++;
			foreach (string stName in names)
			{
				Variable v = new Variable(stName, stType);
				foreach (VarFlag flag in blockFlags)
					v.Flags.Add(flag);
				declared.Add(v);
			}
			return i;
		}

		/// <summary>
		/// The source text from token i up to ';', END_VAR or the stop operator outside brackets,
		/// with whitespace collapsed and comments left out.
		/// </summary>
		private static string ReadUntil(string stText, List<Token> tokens, ref int i, string stStop)
		{
			int nDepth = 0;
			List<string> parts = new List<string>();
			int nStart = -1, nEnd = -1;
			for (; i < tokens.Count; i++)
			{
				Token t = tokens[i];
				if (nDepth == 0 && (t.Is(";") || t.Is("END_VAR") || (stStop != null && t.Is(stStop))))
					break;
				if (t.Is("(") || t.Is("["))
					nDepth++;
				else if (t.Is(")") || t.Is("]"))
					nDepth--;
				if (t.Type == TokenType.Comment || t.Type == TokenType.Pragma)
				{
					if (nStart >= 0)
						parts.Add(stText.Substring(nStart, nEnd - nStart));
					nStart = -1;
					continue;
				}
				if (nStart < 0)
					nStart = t.Offset;
				nEnd = t.Offset + t.Text.Length;
			}
			if (nStart >= 0)
				parts.Add(stText.Substring(nStart, nEnd - nStart));
			return string.Join(" ", string.Join(" ", parts).Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
		}

		private static string CommentText(string stComment)
		{
			if (stComment.StartsWith("//", StringComparison.Ordinal))
				return stComment.Substring(2).Trim();
			if (stComment.Length >= 4)
				return stComment.Substring(2, stComment.Length - 4).Trim();
			return stComment;
		}
	}
}
