// Stand-in for the absent host framework: the declaration object of a POU.
using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.VarDeclObject
{
	/// <summary>
	/// The declaration part of a POU: its header and variable declarations as text.
	/// </summary>
	public interface IVarDeclObject : IObject
	{
		/// <summary>
		/// The declaration text, e.g. "PROGRAM PLC_PRG\nVAR\n\tx : BOOL;\nEND_VAR".
		/// </summary>
		string Text { get; set; }
	}

	/// <summary>
	/// A declaration object holding its text.
	/// </summary>
	[TypeGuid("{3DD80331-8FD1-46E4-8801-F3EF8CC3DB33}")]
	public class DefaultVarDeclObject : GenericObject2, IVarDeclObject
	{
		[DefaultSerialization("Text"), DefaultDuplication(DuplicationMethod.Shallow)]
		private string _stText = string.Empty;

		/// <summary>
		/// Creates an empty declaration.
		/// </summary>
		public DefaultVarDeclObject()
		{
		}

		/// <summary>
		/// Creates a declaration with the given text.
		/// </summary>
		public DefaultVarDeclObject(string stText)
		{
			_stText = stText;
		}

		/// <summary>
		/// The declaration text.
		/// </summary>
		public string Text
		{
			get { return _stText; }
			set { _stText = value; }
		}
	}
}
