// Stand-in for the absent host framework: the action object and its duplication-mode property.
using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ActionObject
{
	/// <summary>
	/// An action of a POU (a sub-object of it) with its implementation object.
	/// </summary>
	public interface IActionObject : IObject
	{
		/// <summary>
		/// The implementation object (e.g. a chart).
		/// </summary>
		IObject Implementation { get; }
	}

	/// <summary>
	/// An action object whose implementation can be set.
	/// </summary>
	public interface IActionObject2 : IActionObject
	{
		/// <summary>
		/// The implementation object (e.g. a chart).
		/// </summary>
		new IObject Implementation { get; set; }
	}

	/// <summary>
	/// The property telling whether an action embedded in a chart is copied along with it (deep duplication).
	/// </summary>
	public interface IActionObjectDuplicationModeProperty : IObjectProperty
	{
		/// <summary>
		/// True where the action is duplicated deep.
		/// </summary>
		bool Deep { get; set; }
	}

	/// <summary>
	/// An action; a clone holds a clone of its implementation.
	/// </summary>
	[TypeGuid("{6BA90C47-2278-498F-B452-300876F73D5B}")]
	public class DefaultActionObject : ImplementedObject, IActionObject2
	{
		/// <summary>
		/// Creates an action with no implementation yet.
		/// </summary>
		public DefaultActionObject()
		{
		}

		/// <summary>
		/// Creates an action with the given implementation.
		/// </summary>
		public DefaultActionObject(IObject implementation)
		{
			Implementation = implementation;
		}
	}

	/// <summary>
	/// The duplication-mode property of an action; its type guid is the property's guid.
	/// </summary>
	[TypeGuid("{6A58C9AE-B0E2-4127-8D9C-CBFC36A09580}")]
	public class ActionObjectDuplicationModeProperty : DuplicationModeProperty, IActionObjectDuplicationModeProperty
	{
	}
}
