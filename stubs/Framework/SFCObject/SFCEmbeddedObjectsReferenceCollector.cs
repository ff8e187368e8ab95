// Stand-in for the absent host framework: the collector of the references of chart elements to action and transition objects.
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.SFCObject
{
	/// <summary>
	/// A reference of a chart element to a project object.
	/// </summary>
	public class SFCObjectReference : ISFCObjectReference
	{
		private Guid _guidObject;
		private string _stName;
		private SFCReferencedObjectType _refType;
		private ISFCStep _step;
		private ISFCTransition _transition;

		/// <summary>
		/// Creates a reference.
		/// </summary>
		public SFCObjectReference(Guid guidObject, string stName, SFCReferencedObjectType refType, ISFCStep step, ISFCTransition transition)
		{
			_guidObject = guidObject;
			_stName = stName;
			_refType = refType;
			_step = step;
			_transition = transition;
		}

		/// <summary>
		/// The guid of the referenced object.
		/// </summary>
		public Guid ObjectGuid
		{
			get { return _guidObject; }
		}

		/// <summary>
		/// The name of the referenced object.
		/// </summary>
		public string Name
		{
			get { return _stName; }
		}

		/// <summary>
		/// The kind of reference.
		/// </summary>
		public SFCReferencedObjectType RefType
		{
			get { return _refType; }
		}

		/// <summary>
		/// The referring step, or null.
		/// </summary>
		public ISFCStep Step
		{
			get { return _step; }
		}

		/// <summary>
		/// The referring transition, or null.
		/// </summary>
		public ISFCTransition Transition
		{
			get { return _transition; }
		}
	}

	/// <summary>
	/// Descends into the elements it visits and gathers the action and transition sub-objects of the POU that steps
	/// (main, entry, exit action), action associations (action name) and transitions (condition) name.
	/// </summary>
	[TypeGuid("{DD6A3C53-1858-4851-A914-A627B437AB8B}")]
	public class SFCEmbeddedObjectsReferenceCollector : IEmbeddedObjectsReferenceCollector
	{
		private int _nProjectHandle;
		private Guid _guidObject;
		private ObjectsCollectorModes _mode;
		private bool _bEmbeddedOnly;
		private LList<ISFCObjectReference> _references = new LList<ISFCObjectReference>();
		private CommonHelper _helper = new CommonHelper();

		/// <summary>
		/// Starts a new collection for the chart of the object.
		/// </summary>
		public void Initialize(int nProjectHandle, Guid objectGuid, ObjectsCollectorModes mode, bool bEmbeddedOnly)
		{
			_nProjectHandle = nProjectHandle;
			_guidObject = objectGuid;
			_mode = mode;
			_bEmbeddedOnly = bEmbeddedOnly;
			_references.Clear();
		}

		/// <summary>
		/// The references gathered, in visiting order.
		/// </summary>
		public IEnumerable<ISFCObjectReference> References
		{
			get { return _references; }
		}

		/// <summary>
		/// Visits the segment's elements.
		/// </summary>
		public void VisitSegment(ISFCSegment sfcsegment)
		{
			for (int i = 0; i < sfcsegment.ElementCount; i++)
				sfcsegment.GetElement(i).Accept(this);
		}

		/// <summary>
		/// Visits the branch's arms.
		/// </summary>
		public void VisitBranch(ISFCBranch sfcbranch)
		{
			for (int i = 0; i < sfcbranch.SegmentCount; i++)
				sfcbranch.GetSegment(i).Accept(this);
		}

		/// <summary>
		/// Gathers the transition object the condition names.
		/// </summary>
		public void VisitTransition(ISFCTransition sfctrans)
		{
			if (_mode == ObjectsCollectorModes.Actions)
				return;
			IMetaObjectStub mos = _helper.GetTransitionSubObject(_nProjectHandle, _guidObject, sfctrans.Name);
			if (mos != null && (!_bEmbeddedOnly || _helper.IsTransitionObjectEmbedded(mos)))
				_references.Add(new SFCObjectReference(mos.ObjectGuid, mos.Name, SFCReferencedObjectType.Transition, null, sfctrans));
		}

		/// <summary>
		/// Jumps name no objects.
		/// </summary>
		public void VisitJump(ISFCJump sfcjump)
		{
		}

		/// <summary>
		/// Gathers the step's main, entry and exit actions, then visits its action associations.
		/// </summary>
		public void VisitStep(ISFCStep sfcstep)
		{
			if (_mode == ObjectsCollectorModes.Transitions)
				return;
			AddAction(sfcstep.MainAction, SFCReferencedObjectType.Main, sfcstep);
			AddAction(sfcstep.EntryAction, SFCReferencedObjectType.Entry, sfcstep);
			AddAction(sfcstep.ExitAction, SFCReferencedObjectType.Exit, sfcstep);
			for (int i = 0; i < sfcstep.ActionCount; i++)
				sfcstep.GetActionAssociation(i).Accept(this);
		}

		/// <summary>
		/// Gathers the associated action.
		/// </summary>
		public void VisitActionAssociation(ISFCActionAssociation sfcaa)
		{
			if (_mode != ObjectsCollectorModes.Transitions)
				AddAction(sfcaa.Name, SFCReferencedObjectType.Association, null);
		}

		/// <summary>
		/// Visits the macro's body.
		/// </summary>
		public void VisitMacro(ISFCMacro sfcmacro)
		{
			sfcmacro.GetSegment().Accept(this);
		}

		private void AddAction(ISFCAttribute attribute, SFCReferencedObjectType refType, ISFCStep step)
		{
			IMetaObjectStub mos = _helper.GetActionSubObject(_nProjectHandle, _guidObject, attribute);
			if (mos != null && (!_bEmbeddedOnly || _helper.IsActionObjectEmbedded(mos)))
				_references.Add(new SFCObjectReference(mos.ObjectGuid, mos.Name, refType, step, null));
		}
	}
}
