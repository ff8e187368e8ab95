// Stand-in for the absent host framework: the transition object and its duplication-mode property.
using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.TransitionObject
{
	/// <summary>
	/// A transition of a POU (a sub-object of it) whose implementation computes the condition.
	/// </summary>
	public interface ITransitionObject : IObject
	{
		/// <summary>
		/// The implementation object (e.g. structured text).
		/// </summary>
		IObject Implementation { get; set; }
	}

	/// <summary>
	/// The property telling whether a transition embedded in a chart is copied along with it (deep duplication).
	/// </summary>
	public interface ITransitionObjectDuplicationModeProperty : IObjectProperty
	{
		/// <summary>
		/// True where the transition is duplicated deep.
		/// </summary>
		bool Deep { get; set; }
	}

	/// <summary>
	/// What online monitoring shows for a transition object.
	/// </summary>
	public enum TransitionMonitoringType
	{
		/// <summary>
		/// The transition's resulting value.
		/// </summary>
		Result,
		/// <summary>
		/// The values of the variables in its implementation.
		/// </summary>
		Variables
	}

	/// <summary>
	/// A transition; a clone holds a clone of its implementation.
	/// </summary>
	[TypeGuid("{B8C6955B-47E3-4538-A91D-314AC539BF2C}")]
	public class DefaultTransitionObject : ImplementedObject, ITransitionObject
	{
		/// <summary>
		/// Creates a transition with no implementation yet.
		/// </summary>
		public DefaultTransitionObject()
		{
		}

		/// <summary>
		/// Creates a transition with the given implementation.
		/// </summary>
		public DefaultTransitionObject(IObject implementation)
		{
			Implementation = implementation;
		}
	}

	/// <summary>
	/// The duplication-mode property of a transition; its type guid is the property's guid.
	/// </summary>
	[TypeGuid("{B692D244-1E38-4327-8158-14155DCD4996}")]
	public class TransitionObjectDuplicationModeProperty : DuplicationModeProperty, ITransitionObjectDuplicationModeProperty
	{
	}
}
