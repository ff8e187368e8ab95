// Stand-in for the absent host framework: the language model utilities contracts.
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.TransitionObject;

namespace PELTELOR.ElreVia.LanguageModelUtilities
{
	/// <summary>
	/// Finds the project objects a chart refers to: the POU of an object, its action and transition sub-objects,
	/// whether they are embedded (duplicated deep), and the references of a whole chart.
	/// </summary>
	public interface ICommonHelper
	{
		/// <summary>
		/// The action sub-object of the POU of the object that the attribute names (its first identifier), or null.
		/// </summary>
		IMetaObjectStub GetActionSubObject(int nProjectHandle, Guid objectGuid, ISFCAttribute sfcActionAttribute);

		/// <summary>
		/// The transition sub-object of the POU of the object that the attribute names (its first identifier), or null.
		/// </summary>
		IMetaObjectStub GetTransitionSubObject(int nProjectHandle, Guid objectGuid, ISFCAttribute sfcTransitionNameAttribute);

		/// <summary>
		/// True where the action object's duplication-mode property says deep.
		/// </summary>
		bool IsActionObjectEmbedded(IMetaObjectStub mosAction);

		/// <summary>
		/// True where the transition object's duplication-mode property says deep.
		/// </summary>
		bool IsTransitionObjectEmbedded(IMetaObjectStub mosTransition);

		/// <summary>
		/// How the transition object is monitored: its variables where its body assigns (holds statements), else its result.
		/// </summary>
		TransitionMonitoringType TransitionMonitoringType(IMetaObjectStub mosTransition);

		/// <summary>
		/// The POU whose implementation (or whose action's implementation) the chart is, or null.
		/// </summary>
		IMetaObjectStub GetPOUObject(ISFCImplementationObject impl);

		/// <summary>
		/// The object itself where it is a POU, else the nearest POU above it, or null.
		/// </summary>
		IMetaObjectStub GetPOUObject(int nProjectHandle, Guid objectGuid);

		/// <summary>
		/// The sub-object of the POU with the given name (ignoring case), or null.
		/// </summary>
		IMetaObjectStub GetSubObjectOfPOU(IMetaObjectStub mosPOU, string stChild);

		/// <summary>
		/// The references of the chart of the object (a POU or an action) to action and transition objects.
		/// </summary>
		IEnumerable<ISFCObjectReference> FindActionAndTransitionReferences(int nProjectHandle, Guid objectGuid, ObjectsCollectorModes collectorMode);
	}
}
