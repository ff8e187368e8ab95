// Stand-in for the absent host framework: the language model contracts.
using System;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
	/// <summary>
	/// The language model: resolves names of a running application to variable references.
	/// </summary>
	public interface ILanguageModelManager
	{
		/// <summary>
		/// The reference to a variable given by its full name ("instance path.variable"); never
		/// null: an unresolved name gives a reference whose <see cref="IVarRef.AddressInfo"/> is null.
		/// </summary>
		IVarRef GetVarReference(string stFullName);
	}

	/// <summary>
	/// The language model: scanner, expression parser, signatures and variables of the POUs.
	/// </summary>
	public interface ILanguageModelManager9 : ILanguageModelManager
	{
		/// <summary>
		/// A scanner over the text; the flags make it return whitespace, comment and pragma
		/// tokens (which it otherwise skips) and accept nested comments.
		/// </summary>
		IScanner CreateScanner(string stText, bool bWhitespaceTokens, bool bCommentTokens, bool bPragmaTokens, bool bNestedComments);

		/// <summary>
		/// A parser reading the tokens of a scanner made by <see cref="CreateScanner"/>.
		/// </summary>
		IParser CreateParser(IScanner scanner);

		/// <summary>
		/// The signature of an object (POU, action, transition), or null; context receives the
		/// precompile context that holds it.
		/// </summary>
		ISignature FindSignature(Guid objectGuid, out IPreCompileContext context);

		/// <summary>
		/// The signatures of the project's POUs and standard function blocks with the given name
		/// (ignoring case); never null.
		/// </summary>
		ISignature[] FindSignaturesByName(int nProjectHandle, Guid callingObjectGuid, string stName);

		/// <summary>
		/// The variables of a signature: declared, implicit (chart elements) and sub-object ones.
		/// </summary>
		IVariable2[] GetAllVariables(ISignature2 signature);

		/// <summary>
		/// Builds the signatures of all objects not yet built; with bWait it also drops and
		/// rebuilds the ones built before.
		/// </summary>
		void ProcessQueuedLibraryPreCompileContexts(bool bWait);

		/// <summary>
		/// The precompile context of the project holding the object; <see cref="Guid.Empty"/> gives
		/// one that finds objects in all open projects.
		/// </summary>
		IPreCompileContext GetPrecompileContext(Guid objectGuid);
	}

	/// <summary>
	/// The compiled information of the objects of one project (or of all projects).
	/// </summary>
	public interface IPreCompileContext
	{
		/// <summary>
		/// The library the context belongs to; null for a project.
		/// </summary>
		string LibraryPath { get; }

		/// <summary>
		/// What a name means inside the signature's object: its variables, then those of the
		/// owning POU, then POUs and sub-objects; null where the name is unknown.
		/// </summary>
		IIdentifierInfo[] GetIdentifierInfo(Guid signatureGuid, string stName);

		/// <summary>
		/// The members of the access path ("fb1", "step1", "a.b") inside the object; null where
		/// the path does not resolve. bCompletelyResolved is true where every part of it resolved.
		/// </summary>
		IIdentifierInfo[] FindSubelements(Guid objectGuid, string stAccessPath, FindSubelementsFlags flags, out bool bCompletelyResolved);
	}

	/// <summary>
	/// How <see cref="IPreCompileContext.FindSubelements"/> searches.
	/// </summary>
	[Flags]
	public enum FindSubelementsFlags
	{
		/// <summary>
		/// Only the names visible inside the object.
		/// </summary>
		NoFlags = 0,
		/// <summary>
		/// Also the POUs of the project, so that "PROG.var" resolves.
		/// </summary>
		InFiles = 1
	}

	/// <summary>
	/// What an identifier stands for.
	/// </summary>
	public interface IIdentifierInfo
	{
		/// <summary>
		/// The identifier.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Its comment from the declaration, or null.
		/// </summary>
		string Comment { get; }

		/// <summary>
		/// Whether it is a variable, a signature or both.
		/// </summary>
		IdentifierInfoFlags Flags { get; }

		/// <summary>
		/// The variable, where <see cref="IdentifierInfoFlags.Var"/> is set.
		/// </summary>
		IVariable Variable { get; }

		/// <summary>
		/// For a variable the signature declaring it; else the signature the name stands for.
		/// </summary>
		ISignature Signature { get; }
	}

	/// <summary>
	/// The kinds of an identifier.
	/// </summary>
	[Flags]
	public enum IdentifierInfoFlags
	{
		/// <summary>
		/// Nothing known.
		/// </summary>
		None = 0,
		/// <summary>
		/// A variable.
		/// </summary>
		Var = 1,
		/// <summary>
		/// A POU, action or transition.
		/// </summary>
		Signature = 2
	}

	/// <summary>
	/// The interface of a POU, action or transition: its name and object.
	/// </summary>
	public interface ISignature
	{
		/// <summary>
		/// The name.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// The object it was built from; <see cref="Guid.Empty"/> for a standard function block.
		/// </summary>
		Guid ObjectGuid { get; }
	}

	/// <summary>
	/// A signature whose variables <see cref="ILanguageModelManager9.GetAllVariables"/> lists.
	/// </summary>
	public interface ISignature2 : ISignature
	{
		/// <summary>
		/// The declaring keyword: "PROGRAM", "FUNCTION_BLOCK", "FUNCTION", "ACTION" or "TRANSITION".
		/// </summary>
		string Kind { get; }
	}

	/// <summary>
	/// A declared or implicit variable.
	/// </summary>
	public interface IVariable
	{
		/// <summary>
		/// The name.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// The type as declared, e.g. "INT" or "ARRAY[1..3] OF BOOL".
		/// </summary>
		string Type { get; }

		/// <summary>
		/// True where the variable has the flag (its declaration block).
		/// </summary>
		bool GetFlag(VarFlag flag);

		/// <summary>
		/// True where an {attribute '...'} pragma or the language model gave it the attribute.
		/// </summary>
		bool HasAttribute(string stAttribute);
	}

	/// <summary>
	/// A variable with its comment.
	/// </summary>
	public interface IVariable2 : IVariable
	{
		/// <summary>
		/// The comment of the declaration, or null.
		/// </summary>
		string Comment { get; }
	}

	/// <summary>
	/// The kinds of a variable.
	/// </summary>
	public enum VarFlag
	{
		/// <summary>
		/// VAR_INPUT.
		/// </summary>
		Input,
		/// <summary>
		/// VAR_OUTPUT.
		/// </summary>
		Output,
		/// <summary>
		/// VAR_IN_OUT.
		/// </summary>
		InOut,
		/// <summary>
		/// VAR_STAT.
		/// </summary>
		Static,
		/// <summary>
		/// VAR_TEMP.
		/// </summary>
		Temp,
		/// <summary>
		/// A value of an enumeration declared with the variable.
		/// </summary>
		Enum,
		/// <summary>
		/// Declared in a CONSTANT block.
		/// </summary>
		Constant,
		/// <summary>
		/// VAR_GLOBAL or VAR_EXTERNAL.
		/// </summary>
		Global,
		/// <summary>
		/// Made by the language model (chart elements, sub-objects), not declared.
		/// </summary>
		Implicit
	}

	/// <summary>
	/// Names of attributes the language model gives to variables.
	/// </summary>
	public static class CompileAttributes
	{
		/// <summary>
		/// A variable standing for a property (or transition) sub-object of a POU.
		/// </summary>
		public const string ATTRIBUTE_PROPERTY = "property";

		/// <summary>
		/// A variable standing for a transition sub-object of a POU.
		/// </summary>
		public const string ATTRIBUTE_TRANSITION = "transition";
	}

	/// <summary>
	/// Reads tokens one by one.
	/// </summary>
	public interface IScanner
	{
		/// <summary>
		/// The next token; at the end a token of type <see cref="TokenType.EndOfText"/>.
		/// </summary>
		void GetNext(out IToken token);

		/// <summary>
		/// The identifier text of a token of type <see cref="TokenType.Ident"/>.
		/// </summary>
		string GetIdentifier(IToken token);
	}

	/// <summary>
	/// A token of a text.
	/// </summary>
	public interface IToken
	{
		/// <summary>
		/// Its kind.
		/// </summary>
		TokenType Type { get; }

		/// <summary>
		/// Its text as written.
		/// </summary>
		string Text { get; }

		/// <summary>
		/// Its offset in the scanned text.
		/// </summary>
		int Offset { get; }
	}

	/// <summary>
	/// The kinds of tokens.
	/// </summary>
	public enum TokenType
	{
		/// <summary>
		/// The end of the text.
		/// </summary>
		EndOfText,
		/// <summary>
		/// An identifier.
		/// </summary>
		Ident,
		/// <summary>
		/// A keyword or word operator (AND, TRUE, END_VAR, ...).
		/// </summary>
		Keyword,
		/// <summary>
		/// An integer, or a based integer like 16#FF.
		/// </summary>
		Integer,
		/// <summary>
		/// A real number.
		/// </summary>
		Real,
		/// <summary>
		/// A typed literal like T#5s, INT#3 or DT#2020-01-01-12:00.
		/// </summary>
		TypedLiteral,
		/// <summary>
		/// A string in single or double quotes.
		/// </summary>
		String,
		/// <summary>
		/// A direct address like %IX0.1.
		/// </summary>
		DirectAddress,
		/// <summary>
		/// An operator or separator.
		/// </summary>
		Operator,
		/// <summary>
		/// Spaces, tabs and line breaks.
		/// </summary>
		Whitespace,
		/// <summary>
		/// A comment (* ... *) or // ...
		/// </summary>
		Comment,
		/// <summary>
		/// A pragma { ... }.
		/// </summary>
		Pragma,
		/// <summary>
		/// A character or unclosed construct that starts no token.
		/// </summary>
		Error
	}

	/// <summary>
	/// A parser over a scanner's tokens.
	/// </summary>
	public interface IParser
	{
	}

	/// <summary>
	/// A parser that reads expressions.
	/// </summary>
	public interface IParser2 : IParser
	{
		/// <summary>
		/// The expression that makes up the whole remaining text, or null where it is none.
		/// </summary>
		IExpression ParseExpression();
	}

	/// <summary>
	/// A parsed expression; ToString gives its normalised text ("a AND b").
	/// </summary>
	public interface IExpression
	{
		/// <summary>
		/// Its type where known (literals, operators, resolved variables), else null.
		/// </summary>
		ICompiledType Type { get; }
	}

	/// <summary>
	/// A data type.
	/// </summary>
	public interface ICompiledType
	{
		/// <summary>
		/// Its kind.
		/// </summary>
		TypeClass Class { get; }

		/// <summary>
		/// Its name in upper case, e.g. "BOOL", "TIME", "TON".
		/// </summary>
		string Name { get; }
	}

	/// <summary>
	/// The kinds of data types.
	/// </summary>
	public enum TypeClass
	{
		/// <summary>
		/// BOOL, the integers, reals and bit strings.
		/// </summary>
		Elementary,
		/// <summary>
		/// TIME, LTIME, the dates and the times of day.
		/// </summary>
		Time,
		/// <summary>
		/// STRING and WSTRING.
		/// </summary>
		String,
		/// <summary>
		/// ARRAY[...] OF ...
		/// </summary>
		Array,
		/// <summary>
		/// POINTER TO ... and REFERENCE TO ...
		/// </summary>
		Pointer,
		/// <summary>
		/// A function block (standard or of the project) or a chart element's structure.
		/// </summary>
		FunctionBlock,
		/// <summary>
		/// A type the language model does not know.
		/// </summary>
		Userdef
	}

	/// <summary>
	/// A variable of a running application, named by its full path.
	/// </summary>
	public interface IVarRef
	{
		/// <summary>
		/// The full name asked for.
		/// </summary>
		string FullName { get; }

		/// <summary>
		/// The variable as an expression (its text and type); null where the name does not parse.
		/// </summary>
		IExpression Expression { get; }

		/// <summary>
		/// The variable's type, or null where it did not resolve.
		/// </summary>
		ICompiledType Type { get; }

		/// <summary>
		/// Where the variable is: its path from the POU as declared ("POU.step1.t"); null where
		/// the name does not resolve.
		/// </summary>
		object AddressInfo { get; }

		/// <summary>
		/// True where the reference has the flag.
		/// </summary>
		bool GetFlag(VarRefFlag flag);
	}

	/// <summary>
	/// The kinds of a variable reference.
	/// </summary>
	public enum VarRefFlag
	{
		/// <summary>
		/// Read once when the application starts (never set for POU variables).
		/// </summary>
		SampleOnStart,
		/// <summary>
		/// A constant, that cannot change online.
		/// </summary>
		Constant
	}
}
