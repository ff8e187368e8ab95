// Stand-in for the absent host framework: the implementation object contracts.
using System;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ImplementationObject
{
	/// <summary>
	/// Creates implementation objects (the body of a POU, an action or a transition) of one language.
	/// </summary>
	public interface IImplementationObjectFactory
	{
		/// <summary>
		/// The language's name.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// A new implementation object of the language.
		/// </summary>
		IObject Create();
	}

	/// <summary>
	/// A factory of a language that may be unavailable (for example without a licence).
	/// </summary>
	public interface IImplementationObjectFactory2 : IImplementationObjectFactory
	{
		/// <summary>
		/// True where the language can be chosen.
		/// </summary>
		bool IsAvailable { get; }
	}

	/// <summary>
	/// Marks the factory of a language whose code keeps state between cycles; it cannot implement a transition.
	/// </summary>
	public interface IRequiresState
	{
	}
}
