// Stand-in for the absent host framework: the helper that finds the project objects a chart refers to.
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.ActionObject;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ImplementationObject;
using PELTELOR.ElreVia.POUObject;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.TransitionObject;

namespace PELTELOR.ElreVia.LanguageModelUtilities
{
	/// <summary>
	/// Finds the objects a chart refers to through the shared object manager.
	/// </summary>
	[TypeGuid("{5CDE1EED-90F3-4A89-A8B5-27F27FD5885B}")]
	public class CommonHelper : ICommonHelper
	{
		private static readonly Guid GUID_ACTION_DUPLICATION_MODE_PROPERTY = new Guid("{6A58C9AE-B0E2-4127-8D9C-CBFC36A09580}");
		private static readonly Guid GUID_TRANSITION_DUPLICATION_MODE_PROPERTY = new Guid("{B692D244-1E38-4327-8158-14155DCD4996}");

		/// <summary>
		/// The action sub-object named by the attribute, or null.
		/// </summary>
		public IMetaObjectStub GetActionSubObject(int nProjectHandle, Guid objectGuid, ISFCAttribute sfcActionAttribute)
		{
			return GetNamedSubObject(nProjectHandle, objectGuid, sfcActionAttribute, typeof(IActionObject));
		}

		/// <summary>
		/// The transition sub-object named by the attribute, or null.
		/// </summary>
		public IMetaObjectStub GetTransitionSubObject(int nProjectHandle, Guid objectGuid, ISFCAttribute sfcTransitionNameAttribute)
		{
			return GetNamedSubObject(nProjectHandle, objectGuid, sfcTransitionNameAttribute, typeof(ITransitionObject));
		}

		/// <summary>
		/// True where the action's duplication mode is deep.
		/// </summary>
		public bool IsActionObjectEmbedded(IMetaObjectStub mosAction)
		{
			IActionObjectDuplicationModeProperty property = mosAction != null ? mosAction.GetProperty(GUID_ACTION_DUPLICATION_MODE_PROPERTY) as IActionObjectDuplicationModeProperty : null;
			return property != null && property.Deep;
		}

		/// <summary>
		/// True where the transition's duplication mode is deep.
		/// </summary>
		public bool IsTransitionObjectEmbedded(IMetaObjectStub mosTransition)
		{
			ITransitionObjectDuplicationModeProperty property = mosTransition != null ? mosTransition.GetProperty(GUID_TRANSITION_DUPLICATION_MODE_PROPERTY) as ITransitionObjectDuplicationModeProperty : null;
			return property != null && property.Deep;
		}

		/// <summary>
		/// Variables where the transition's structured text assigns, else the result.
		/// </summary>
		public TransitionMonitoringType TransitionMonitoringType(IMetaObjectStub mosTransition)
		{
			if (mosTransition != null && typeof(ITransitionObject).IsAssignableFrom(mosTransition.ObjectType))
			{
				IMetaObject meta = ObjectManager.GetObjectToRead(mosTransition.ProjectHandle, mosTransition.ObjectGuid);
				ITransitionObject transition = meta != null ? meta.Object as ITransitionObject : null;
				STImplementationObject st = transition != null ? transition.Implementation as STImplementationObject : null;
				if (st != null && st.Text.Contains(":="))
					return PELTELOR.ElreVia.TransitionObject.TransitionMonitoringType.Variables;
			}
			return PELTELOR.ElreVia.TransitionObject.TransitionMonitoringType.Result;
		}

		/// <summary>
		/// The POU that holds the chart (as its implementation or an action's), found through the chart's identity.
		/// </summary>
		public IMetaObjectStub GetPOUObject(ISFCImplementationObject impl)
		{
			SFCImplementationObject chart = impl as SFCImplementationObject;
			if (chart == null)
				return null;
			IObjectManager objectManager = ObjectManager;
			foreach (int nProjectHandle in objectManager.ProjectHandles)
			{
				Stack<Guid> pending = new Stack<Guid>(objectManager.GetRootObjectGuids(nProjectHandle));
				while (pending.Count > 0)
				{
					IMetaObject meta = objectManager.GetObjectToRead(nProjectHandle, pending.Pop());
					foreach (Guid guid in meta.SubObjectGuids)
						pending.Push(guid);
					SFCImplementationObject other = GetChart(meta.Object) as SFCImplementationObject;
					if (other != null && other.ChartGuid == chart.ChartGuid)
						return GetPOUObject(nProjectHandle, meta.ObjectGuid);
				}
			}
			return null;
		}

		/// <summary>
		/// The object where it is a POU, else the nearest POU above it, or null.
		/// </summary>
		public IMetaObjectStub GetPOUObject(int nProjectHandle, Guid objectGuid)
		{
			IObjectManager objectManager = ObjectManager;
			Guid guid = objectGuid;
			while (guid != Guid.Empty)
			{
				IMetaObjectStub mos = objectManager.GetMetaObjectStub(nProjectHandle, guid);
				if (mos == null)
					return null;
				if (typeof(IPOUObject).IsAssignableFrom(mos.ObjectType))
					return mos;
				guid = mos.ParentObjectGuid;
			}
			return null;
		}

		/// <summary>
		/// The sub-object of the POU with the name (ignoring case), or null.
		/// </summary>
		public IMetaObjectStub GetSubObjectOfPOU(IMetaObjectStub mosPOU, string stChild)
		{
			if (mosPOU == null || string.IsNullOrEmpty(stChild))
				return null;
			foreach (Guid guid in mosPOU.SubObjectGuids)
			{
				IMetaObjectStub mos = ObjectManager.GetMetaObjectStub(mosPOU.ProjectHandle, guid);
				if (mos != null && string.Equals(mos.Name, stChild, StringComparison.OrdinalIgnoreCase))
					return mos;
			}
			return null;
		}

		/// <summary>
		/// The references of the object's chart to action and transition objects; empty where it has no chart.
		/// </summary>
		public IEnumerable<ISFCObjectReference> FindActionAndTransitionReferences(int nProjectHandle, Guid objectGuid, ObjectsCollectorModes collectorMode)
		{
			IMetaObject meta = ObjectManager.GetObjectToRead(nProjectHandle, objectGuid);
			ISFCImplementationObject chart = meta != null ? GetChart(meta.Object) : null;
			if (chart == null)
				return new ISFCObjectReference[0];
			SFCEmbeddedObjectsReferenceCollector collector = new SFCEmbeddedObjectsReferenceCollector();
			collector.Initialize(nProjectHandle, objectGuid, collectorMode, false);
			chart.Root.Accept(collector);
			return collector.References;
		}

		/// <summary>
		/// The chart of a POU or action content (or the chart itself), or null.
		/// </summary>
		internal static ISFCImplementationObject GetChart(IObject obj)
		{
			IPOUObject pou = obj as IPOUObject;
			if (pou != null)
				return pou.Implementation as ISFCImplementationObject;
			IActionObject action = obj as IActionObject;
			if (action != null)
				return action.Implementation as ISFCImplementationObject;
			return obj as ISFCImplementationObject;
		}

		/// <summary>
		/// The shared object manager.
		/// </summary>
		private static IObjectManager ObjectManager
		{
			get { return Core.ComponentModel.ComponentModel.Singleton.GetSharedInstance<IObjectManager>(null); }
		}

		/// <summary>
		/// The sub-object of the object's POU named by the attribute's first identifier, if it is of the given kind.
		/// </summary>
		private IMetaObjectStub GetNamedSubObject(int nProjectHandle, Guid objectGuid, ISFCAttribute attribute, Type kind)
		{
			string stName = attribute != null ? SFCItem.FirstIdentifier(attribute.Value.Value) : string.Empty;
			if (stName.Length == 0)
				return null;
			IMetaObjectStub mos = GetSubObjectOfPOU(GetPOUObject(nProjectHandle, objectGuid), stName);
			return mos != null && kind.IsAssignableFrom(mos.ObjectType) ? mos : null;
		}
	}
}
