// Stand-in for the absent host framework: the chart elements (segment, branch, macro, step, action association, transition, jump).
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.SFCObject
{
	/// <summary>
	/// A sequence of segment elements.
	/// </summary>
	[TypeGuid("{24AE5DD2-1EE1-4E47-AE6C-AE840F52008E}")]
	public class SFCSegment : SFCContainer, ISFCSegment
	{
		/// <summary>
		/// The number of elements.
		/// </summary>
		public int ElementCount
		{
			get { return Count; }
		}

		/// <summary>
		/// The element at the index.
		/// </summary>
		public ISFCSegmentElement GetElement(int nIndex)
		{
			return GetChild<ISFCSegmentElement>(nIndex);
		}

		/// <summary>
		/// Puts the element at the index.
		/// </summary>
		public void InsertElement(int nIndex, ISFCSegmentElement element)
		{
			InsertChild(nIndex, ToModel<SFCElement>(element));
		}

		/// <summary>
		/// Puts the element at the end.
		/// </summary>
		public void AppendElement(ISFCSegmentElement element)
		{
			InsertChild(-1, ToModel<SFCElement>(element));
		}

		/// <summary>
		/// Takes the element at the index out.
		/// </summary>
		public void RemoveElement(int nIndex)
		{
			Remove(nIndex);
		}

		/// <summary>
		/// Calls <see cref="ISFCElementVisitor.VisitSegment"/>.
		/// </summary>
		public override void Accept(ISFCElementVisitor visitor)
		{
			visitor.VisitSegment(this);
		}
	}

	/// <summary>
	/// An alternative or parallel branch whose arms are segments.
	/// </summary>
	[TypeGuid("{3C5D6751-2FC3-42C7-96D6-77E6772DAADF}")]
	public class SFCBranch : SFCContainer, ISFCBranch
	{
		/// <summary>
		/// True where the parallel attribute says "TRUE".
		/// </summary>
		public bool Parallel
		{
			get { return SFCAttributeCatalog.IsTrue(GetAttributeText(SFCAttributeCatalog.PARALLEL)); }
		}

		/// <summary>
		/// The number of arms.
		/// </summary>
		public int SegmentCount
		{
			get { return Count; }
		}

		/// <summary>
		/// The arm at the index.
		/// </summary>
		public ISFCSegment GetSegment(int nIndex)
		{
			return GetChild<ISFCSegment>(nIndex);
		}

		/// <summary>
		/// Puts the arm at the index.
		/// </summary>
		public void InsertSegment(int nIndex, ISFCSegment segment)
		{
			InsertChild(nIndex, ToModel<SFCSegment>(segment));
		}

		/// <summary>
		/// Puts the arm at the end.
		/// </summary>
		public void AppendSegment(ISFCSegment segment)
		{
			InsertChild(-1, ToModel<SFCSegment>(segment));
		}

		/// <summary>
		/// Takes the arm at the index out.
		/// </summary>
		public void RemoveSegment(int nIndex)
		{
			Remove(nIndex);
		}

		/// <summary>
		/// Calls <see cref="ISFCElementVisitor.VisitBranch"/>.
		/// </summary>
		public override void Accept(ISFCElementVisitor visitor)
		{
			visitor.VisitBranch(this);
		}
	}

	/// <summary>
	/// A macro: a named segment.
	/// </summary>
	[TypeGuid("{73DC2F8E-36E0-4CF7-A84E-9270F8F9BE3E}")]
	public class SFCMacro : SFCElement, ISFCMacro
	{
		[DefaultSerialization("Segment"), DefaultDuplication(DuplicationMethod.Deep)]
		private SFCSegment _segment = new SFCSegment();

		/// <summary>
		/// The body.
		/// </summary>
		public ISFCSegment GetSegment()
		{
			return _segment;
		}

		/// <summary>
		/// The body.
		/// </summary>
		internal override IEnumerable<SFCElement> Children
		{
			get { return new SFCElement[] { _segment }; }
		}

		/// <summary>
		/// Calls <see cref="ISFCElementVisitor.VisitMacro"/>.
		/// </summary>
		public override void Accept(ISFCElementVisitor visitor)
		{
			visitor.VisitMacro(this);
		}
	}

	/// <summary>
	/// A step with its action associations, action attributes and, on the clipboard, copies of its action objects.
	/// </summary>
	[TypeGuid("{7386B4EB-E9B6-4430-9F8C-1C413E34C335}")]
	public class SFCStep : SFCContainer, ISFCStep2
	{
		[DefaultSerialization("EmbeddedMainAction"), DefaultDuplication(DuplicationMethod.Deep)]
		private IObject _embeddedMainAction;

		[DefaultSerialization("EmbeddedMainActionProperties"), DefaultDuplication(DuplicationMethod.Deep)]
		private LList<IObjectProperty> _embeddedMainActionProperties = new LList<IObjectProperty>();

		[DefaultSerialization("EmbeddedEntryAction"), DefaultDuplication(DuplicationMethod.Deep)]
		private IObject _embeddedEntryAction;

		[DefaultSerialization("EmbeddedEntryActionProperties"), DefaultDuplication(DuplicationMethod.Deep)]
		private LList<IObjectProperty> _embeddedEntryActionProperties = new LList<IObjectProperty>();

		[DefaultSerialization("EmbeddedExitAction"), DefaultDuplication(DuplicationMethod.Deep)]
		private IObject _embeddedExitAction;

		[DefaultSerialization("EmbeddedExitActionProperties"), DefaultDuplication(DuplicationMethod.Deep)]
		private LList<IObjectProperty> _embeddedExitActionProperties = new LList<IObjectProperty>();

		/// <summary>
		/// True where the initial-step attribute says "TRUE".
		/// </summary>
		public bool InitStep
		{
			get { return SFCAttributeCatalog.IsTrue(GetAttributeText(SFCAttributeCatalog.INITSTEP)); }
		}

		/// <summary>
		/// The main action attribute.
		/// </summary>
		public ISFCAttribute MainAction
		{
			get { return GetAttribute(SFCAttributeCatalog.MAINACTION); }
		}

		/// <summary>
		/// The entry action attribute.
		/// </summary>
		public ISFCAttribute EntryAction
		{
			get { return GetAttribute(SFCAttributeCatalog.ENTRYACTION); }
		}

		/// <summary>
		/// The exit action attribute.
		/// </summary>
		public ISFCAttribute ExitAction
		{
			get { return GetAttribute(SFCAttributeCatalog.EXITACTION); }
		}

		/// <summary>
		/// The number of action associations.
		/// </summary>
		public int ActionCount
		{
			get { return Count; }
		}

		/// <summary>
		/// The action association at the index.
		/// </summary>
		public ISFCActionAssociation GetActionAssociation(int nIndex)
		{
			return GetChild<ISFCActionAssociation>(nIndex);
		}

		/// <summary>
		/// Puts the action association at the index.
		/// </summary>
		public void InsertActionAssociation(int nIndex, ISFCActionAssociation association)
		{
			InsertChild(nIndex, ToModel<SFCActionAssociation>(association));
		}

		/// <summary>
		/// Puts the action association at the end.
		/// </summary>
		public void AppendActionAssociation(ISFCActionAssociation association)
		{
			InsertChild(-1, ToModel<SFCActionAssociation>(association));
		}

		/// <summary>
		/// Takes the action association at the index out.
		/// </summary>
		public void RemoveActionAssociation(int nIndex)
		{
			Remove(nIndex);
		}

		/// <summary>
		/// The carried main action object, or null.
		/// </summary>
		public IObject EmbeddedMainAction
		{
			get { return _embeddedMainAction; }
			set { _embeddedMainAction = value; }
		}

		/// <summary>
		/// The properties of the carried main action object.
		/// </summary>
		public IList<IObjectProperty> EmbeddedMainActionProperties
		{
			get { return _embeddedMainActionProperties; }
		}

		/// <summary>
		/// The carried entry action object, or null.
		/// </summary>
		public IObject EmbeddedEntryAction
		{
			get { return _embeddedEntryAction; }
			set { _embeddedEntryAction = value; }
		}

		/// <summary>
		/// The properties of the carried entry action object.
		/// </summary>
		public IList<IObjectProperty> EmbeddedEntryActionProperties
		{
			get { return _embeddedEntryActionProperties; }
		}

		/// <summary>
		/// The carried exit action object, or null.
		/// </summary>
		public IObject EmbeddedExitAction
		{
			get { return _embeddedExitAction; }
			set { _embeddedExitAction = value; }
		}

		/// <summary>
		/// The properties of the carried exit action object.
		/// </summary>
		public IList<IObjectProperty> EmbeddedExitActionProperties
		{
			get { return _embeddedExitActionProperties; }
		}

		/// <summary>
		/// The step's variable: its name.
		/// </summary>
		public override string VariableName
		{
			get { return GetAttributeText(SFCAttributeCatalog.NAME).Trim(); }
		}

		/// <summary>
		/// The step variable's type.
		/// </summary>
		public override string GetVariableType(string stNamespace)
		{
			return SFCAttributeCatalog.QualifyType(stNamespace, "SFCStepType");
		}

		/// <summary>
		/// Calls <see cref="ISFCElementVisitor.VisitStep"/>.
		/// </summary>
		public override void Accept(ISFCElementVisitor visitor)
		{
			visitor.VisitStep(this);
		}
	}

	/// <summary>
	/// An action association of a step.
	/// </summary>
	[TypeGuid("{A2D23CC8-0B59-4834-A272-5DC211FFA90C}")]
	public class SFCActionAssociation : SFCElement, ISFCActionAssociation
	{
		/// <summary>
		/// The qualifier attribute.
		/// </summary>
		public ISFCAttribute Qualifier
		{
			get { return GetAttribute(SFCAttributeCatalog.QUALIFIER); }
		}

		/// <summary>
		/// The associated action's variable: the action name.
		/// </summary>
		public override string VariableName
		{
			get { return FirstIdentifier(GetAttributeText(SFCAttributeCatalog.NAME)); }
		}

		/// <summary>
		/// The action variable's type.
		/// </summary>
		public override string GetVariableType(string stNamespace)
		{
			return SFCAttributeCatalog.QualifyType(stNamespace, "SFCActionType");
		}

		/// <summary>
		/// Calls <see cref="ISFCElementVisitor.VisitActionAssociation"/>.
		/// </summary>
		public override void Accept(ISFCElementVisitor visitor)
		{
			visitor.VisitActionAssociation(this);
		}
	}

	/// <summary>
	/// A transition with its condition and, on the clipboard, a copy of its transition object.
	/// </summary>
	[TypeGuid("{171BA078-1F5C-42DF-9FF3-29DBD656377C}")]
	public class SFCTransition : SFCElement, ISFCTransition2
	{
		[DefaultSerialization("EmbeddedTransition"), DefaultDuplication(DuplicationMethod.Deep)]
		private IObject _embeddedTransition;

		[DefaultSerialization("EmbeddedTransitionProperties"), DefaultDuplication(DuplicationMethod.Deep)]
		private LList<IObjectProperty> _embeddedTransitionProperties = new LList<IObjectProperty>();

		/// <summary>
		/// The carried transition object, or null.
		/// </summary>
		public IObject EmbeddedTransition
		{
			get { return _embeddedTransition; }
			set { _embeddedTransition = value; }
		}

		/// <summary>
		/// The properties of the carried transition object.
		/// </summary>
		public IList<IObjectProperty> EmbeddedTransitionProperties
		{
			get { return _embeddedTransitionProperties; }
		}

		/// <summary>
		/// The condition where it is one identifier (a variable or transition object), else null.
		/// </summary>
		public override string VariableName
		{
			get
			{
				string stCondition = GetAttributeText(SFCAttributeCatalog.NAME).Trim();
				if (stCondition.Length == 0 || stCondition != FirstIdentifier(stCondition)
					|| SFCAttributeCatalog.IsTrue(stCondition) || string.Equals(stCondition, "FALSE", StringComparison.OrdinalIgnoreCase))
					return null;
				return stCondition;
			}
		}

		/// <summary>
		/// BOOL where the transition has a variable.
		/// </summary>
		public override string GetVariableType(string stNamespace)
		{
			return VariableName != null ? "BOOL" : null;
		}

		/// <summary>
		/// Calls <see cref="ISFCElementVisitor.VisitTransition"/>.
		/// </summary>
		public override void Accept(ISFCElementVisitor visitor)
		{
			visitor.VisitTransition(this);
		}
	}

	/// <summary>
	/// A jump to a step.
	/// </summary>
	[TypeGuid("{E0C6DC54-4181-4B89-ACCB-AD7875A16502}")]
	public class SFCJump : SFCElement, ISFCJump
	{
		/// <summary>
		/// Calls <see cref="ISFCElementVisitor.VisitJump"/>.
		/// </summary>
		public override void Accept(ISFCElementVisitor visitor)
		{
			visitor.VisitJump(this);
		}
	}
}
