// Stand-in for the absent host framework: the POU object.
using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.VarDeclObject;

namespace PELTELOR.ElreVia.POUObject
{
	/// <summary>
	/// A program organisation unit: a declaration object and an implementation object (e.g. a chart).
	/// </summary>
	public interface IPOUObject : IObject
	{
		/// <summary>
		/// The declaration object.
		/// </summary>
		IVarDeclObject Declaration { get; }

		/// <summary>
		/// The implementation object.
		/// </summary>
		IObject Implementation { get; }
	}

	/// <summary>
	/// A POU; a clone holds clones of its declaration and implementation.
	/// </summary>
	[TypeGuid("{8F994CAF-A2C1-48BA-B074-41040CF30697}")]
	public class DefaultPOUObject : GenericObject2, IPOUObject, IObjectWithEmbeddedObjects
	{
		[DefaultSerialization("Declaration"), DefaultDuplication(DuplicationMethod.Deep)]
		private IVarDeclObject _declaration;
		[DefaultSerialization("Implementation"), DefaultDuplication(DuplicationMethod.Deep)]
		private IObject _implementation;

		/// <summary>
		/// Creates an empty POU (for the archive).
		/// </summary>
		public DefaultPOUObject()
		{
		}

		/// <summary>
		/// Creates a POU of a declaration and an implementation.
		/// </summary>
		public DefaultPOUObject(IVarDeclObject declaration, IObject implementation)
		{
			_declaration = declaration;
			_implementation = implementation;
		}

		/// <summary>
		/// The declaration object.
		/// </summary>
		public IVarDeclObject Declaration
		{
			get { return _declaration; }
		}

		/// <summary>
		/// The implementation object.
		/// </summary>
		public IObject Implementation
		{
			get { return _implementation; }
		}

		IObject[] IObjectWithEmbeddedObjects.EmbeddedObjects
		{
			get { return new IObject[] { _declaration, _implementation }; }
		}
	}
}
