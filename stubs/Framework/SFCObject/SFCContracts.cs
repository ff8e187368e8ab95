// Stand-in for the absent host framework: the chart model contracts (items, elements, containers, visitor).
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.InputAssistant;

namespace PELTELOR.ElreVia.SFCObject
{
	/// <summary>
	/// Called when an item of a chart gets a new id (the chart model raises it nowhere).
	/// </summary>
	public delegate void SFCItemIdChangedEventHandler(object sender, EventArgs e);

	/// <summary>
	/// Called when an attribute is added to an element (the chart model raises it nowhere).
	/// </summary>
	public delegate void SFCAttributeEventHandler(object sender, EventArgs e);

	/// <summary>
	/// Anything of a chart that has an id: elements and their attributes.
	/// </summary>
	public interface ISFCItem
	{
		/// <summary>
		/// The id, unique within the chart; <see cref="IDVOID"/> before the item is put into a chart.
		/// </summary>
		long Id { get; }

		/// <summary>
		/// The id of the containing element (segment, branch, step, macro), or <see cref="IDVOID"/> for the root.
		/// </summary>
		long IdParent { get; }

		/// <summary>
		/// The id that names no item.
		/// </summary>
		long IDVOID { get; }

		/// <summary>
		/// The input assistant categories that fit the item, or null for no restriction.
		/// </summary>
		IInputAssistantCategory[] InputAssistantCategories { get; }
	}

	/// <summary>
	/// The text value of an attribute.
	/// </summary>
	public interface ISFCAttributeValue
	{
		/// <summary>
		/// The stored text; never null.
		/// </summary>
		string Value { get; set; }

		/// <summary>
		/// The text as shown to the user.
		/// </summary>
		string SymbolicValue { get; }
	}

	/// <summary>
	/// A named value of an element (name, comment, initial step, qualifier, ...).
	/// </summary>
	public interface ISFCAttribute : ISFCItem
	{
		/// <summary>
		/// Which attribute this is; its description is found by this guid.
		/// </summary>
		Guid AttributeId { get; }

		/// <summary>
		/// The value.
		/// </summary>
		ISFCAttributeValue Value { get; }
	}

	/// <summary>
	/// Holds attributes.
	/// </summary>
	public interface ISFCAttributeContainer
	{
		/// <summary>
		/// The attributes in their order.
		/// </summary>
		ISFCAttribute[] Attributes { get; }

		/// <summary>
		/// The attribute with the given id, or null.
		/// </summary>
		ISFCAttribute GetAttribute(Guid attributeId);
	}

	/// <summary>
	/// An element of a chart; a clone is a deep copy with the same ids.
	/// </summary>
	public interface ISFCElement : ISFCItem, ISFCAttributeContainer, ICloneable
	{
		/// <summary>
		/// The name attribute (a transition: its condition; a jump: its target; an action association: the action), or null.
		/// </summary>
		ISFCAttribute Name { get; }

		/// <summary>
		/// Calls the visitor's method for this element (only; the visitor descends itself).
		/// </summary>
		void Accept(ISFCElementVisitor visitor);

		/// <summary>
		/// The name of the variable that holds the element's state at run time, or null.
		/// </summary>
		string VariableName { get; }

		/// <summary>
		/// The type of the variable named by <see cref="VariableName"/>, in the given namespace, or null.
		/// </summary>
		string GetVariableType(string stNamespace);
	}

	/// <summary>
	/// An element that gives input assistant categories per item.
	/// </summary>
	public interface ISFCElement2 : ISFCElement
	{
		/// <summary>
		/// The categories that fit the given item of this element, or null.
		/// </summary>
		IInputAssistantCategory[] GetInputAssistantCategories(ISFCItem item);
	}

	/// <summary>
	/// An element that holds other elements: a segment (its elements), a branch (its arms), a step (its action associations).
	/// </summary>
	public interface ISFCContainer : ISFCElement
	{
		/// <summary>
		/// The number of children.
		/// </summary>
		int Count { get; }

		/// <summary>
		/// The child at the index.
		/// </summary>
		ISFCElement Get(int nIndex);

		/// <summary>
		/// The index of the child (the same object, else the one with the same id), or -1.
		/// </summary>
		int Find(ISFCElement element);

		/// <summary>
		/// Takes the child at the index out.
		/// </summary>
		void Remove(int nIndex);

		/// <summary>
		/// Takes the child out, if it is one.
		/// </summary>
		void Remove(ISFCElement element);
	}

	/// <summary>
	/// An element that can stand in a segment.
	/// </summary>
	public interface ISFCSegmentElement : ISFCElement
	{
	}

	/// <summary>
	/// A sequence of segment elements: the chart's root, an arm of a branch, the body of a macro.
	/// </summary>
	public interface ISFCSegment : ISFCContainer
	{
		/// <summary>
		/// The number of elements.
		/// </summary>
		int ElementCount { get; }

		/// <summary>
		/// The element at the index.
		/// </summary>
		ISFCSegmentElement GetElement(int nIndex);

		/// <summary>
		/// Puts the element at the index; in a chart it gets fresh ids where its own are void or taken.
		/// </summary>
		void InsertElement(int nIndex, ISFCSegmentElement element);

		/// <summary>
		/// Puts the element at the end.
		/// </summary>
		void AppendElement(ISFCSegmentElement element);

		/// <summary>
		/// Takes the element at the index out.
		/// </summary>
		void RemoveElement(int nIndex);
	}

	/// <summary>
	/// An alternative or parallel branch; its arms are segments.
	/// </summary>
	public interface ISFCBranch : ISFCSegmentElement, ISFCContainer
	{
		/// <summary>
		/// True for a parallel branch, false for an alternative one.
		/// </summary>
		bool Parallel { get; }

		/// <summary>
		/// The number of arms.
		/// </summary>
		int SegmentCount { get; }

		/// <summary>
		/// The arm at the index.
		/// </summary>
		ISFCSegment GetSegment(int nIndex);

		/// <summary>
		/// Puts the arm at the index.
		/// </summary>
		void InsertSegment(int nIndex, ISFCSegment segment);

		/// <summary>
		/// Puts the arm at the end.
		/// </summary>
		void AppendSegment(ISFCSegment segment);

		/// <summary>
		/// Takes the arm at the index out.
		/// </summary>
		void RemoveSegment(int nIndex);
	}

	/// <summary>
	/// A step; it holds its action associations.
	/// </summary>
	public interface ISFCStep : ISFCSegmentElement, ISFCContainer
	{
		/// <summary>
		/// True where the initial-step attribute says "TRUE".
		/// </summary>
		bool InitStep { get; }

		/// <summary>
		/// The attribute naming the action run while the step is active.
		/// </summary>
		ISFCAttribute MainAction { get; }

		/// <summary>
		/// The attribute naming the action run when the step becomes active.
		/// </summary>
		ISFCAttribute EntryAction { get; }

		/// <summary>
		/// The attribute naming the action run when the step is left.
		/// </summary>
		ISFCAttribute ExitAction { get; }

		/// <summary>
		/// The number of action associations.
		/// </summary>
		int ActionCount { get; }

		/// <summary>
		/// The action association at the index.
		/// </summary>
		ISFCActionAssociation GetActionAssociation(int nIndex);

		/// <summary>
		/// Puts the action association at the index.
		/// </summary>
		void InsertActionAssociation(int nIndex, ISFCActionAssociation association);

		/// <summary>
		/// Puts the action association at the end.
		/// </summary>
		void AppendActionAssociation(ISFCActionAssociation association);

		/// <summary>
		/// Takes the action association at the index out.
		/// </summary>
		void RemoveActionAssociation(int nIndex);
	}

	/// <summary>
	/// A step that carries copies of its action objects (on the clipboard).
	/// </summary>
	public interface ISFCStep2 : ISFCStep
	{
		/// <summary>
		/// The carried main action object, or null.
		/// </summary>
		IObject EmbeddedMainAction { get; set; }

		/// <summary>
		/// The properties of the carried main action object.
		/// </summary>
		IList<IObjectProperty> EmbeddedMainActionProperties { get; }

		/// <summary>
		/// The carried entry action object, or null.
		/// </summary>
		IObject EmbeddedEntryAction { get; set; }

		/// <summary>
		/// The properties of the carried entry action object.
		/// </summary>
		IList<IObjectProperty> EmbeddedEntryActionProperties { get; }

		/// <summary>
		/// The carried exit action object, or null.
		/// </summary>
		IObject EmbeddedExitAction { get; set; }

		/// <summary>
		/// The properties of the carried exit action object.
		/// </summary>
		IList<IObjectProperty> EmbeddedExitActionProperties { get; }
	}

	/// <summary>
	/// A transition; its name is its condition (an expression or the name of a transition object).
	/// </summary>
	public interface ISFCTransition : ISFCSegmentElement
	{
	}

	/// <summary>
	/// A transition that carries a copy of its transition object (on the clipboard).
	/// </summary>
	public interface ISFCTransition2 : ISFCTransition
	{
		/// <summary>
		/// The carried transition object, or null.
		/// </summary>
		IObject EmbeddedTransition { get; set; }

		/// <summary>
		/// The properties of the carried transition object.
		/// </summary>
		IList<IObjectProperty> EmbeddedTransitionProperties { get; }
	}

	/// <summary>
	/// A jump; its name is the target step.
	/// </summary>
	public interface ISFCJump : ISFCSegmentElement
	{
	}

	/// <summary>
	/// A macro: a named segment shown as one box.
	/// </summary>
	public interface ISFCMacro : ISFCSegmentElement
	{
		/// <summary>
		/// The macro's body.
		/// </summary>
		ISFCSegment GetSegment();
	}

	/// <summary>
	/// An action association of a step; its name is the action.
	/// </summary>
	public interface ISFCActionAssociation : ISFCElement
	{
		/// <summary>
		/// The qualifier attribute (N, S, R, L, D, P, ...).
		/// </summary>
		ISFCAttribute Qualifier { get; }
	}

	/// <summary>
	/// Visits the elements of a chart; an element's Accept calls the method for its kind.
	/// </summary>
	public interface ISFCElementVisitor
	{
		/// <summary>
		/// Visits a segment.
		/// </summary>
		void VisitSegment(ISFCSegment sfcsegment);

		/// <summary>
		/// Visits a branch.
		/// </summary>
		void VisitBranch(ISFCBranch sfcbranch);

		/// <summary>
		/// Visits a transition.
		/// </summary>
		void VisitTransition(ISFCTransition sfctrans);

		/// <summary>
		/// Visits a jump.
		/// </summary>
		void VisitJump(ISFCJump sfcjump);

		/// <summary>
		/// Visits a step.
		/// </summary>
		void VisitStep(ISFCStep sfcstep);

		/// <summary>
		/// Visits an action association.
		/// </summary>
		void VisitActionAssociation(ISFCActionAssociation sfcaa);

		/// <summary>
		/// Visits a macro.
		/// </summary>
		void VisitMacro(ISFCMacro sfcmacro);
	}
}
