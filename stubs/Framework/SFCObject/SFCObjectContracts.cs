// Stand-in for the absent host framework: the chart object contracts (implementation object, descriptions, factory, references).
using System;
using System.Collections.Generic;
using System.Drawing;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.SFCObject
{
	/// <summary>
	/// A chart: its root segment and the look-up of its items by id.
	/// </summary>
	public interface ISFCImplementation
	{
		/// <summary>
		/// The top-level segment.
		/// </summary>
		ISFCSegment Root { get; }

		/// <summary>
		/// The id that names no item (-1).
		/// </summary>
		long IDVOID { get; }

		/// <summary>
		/// The element with the id, or the element that holds the attribute with the id; null for an unknown id.
		/// </summary>
		ISFCElement GetElement(long lId);

		/// <summary>
		/// The element of the chart that has the item's id, or that holds the item (an attribute); null where none.
		/// </summary>
		ISFCElement GetElement(ISFCItem item);

		/// <summary>
		/// The element or attribute with the id, or null.
		/// </summary>
		ISFCItem FindItem(long lId);

		/// <summary>
		/// The description of the attribute with the given attribute id, or null.
		/// </summary>
		ISFCAttributeDescription GetAttributeDescription(Guid attributeId);

		/// <summary>
		/// The attribute category with the given id, or null (also for <see cref="Guid.Empty"/>, which names no category).
		/// </summary>
		ISFCAttributeCategory GetCategory(Guid categoryId);

		/// <summary>
		/// The names of the macros that enclose the element (and the element's own, if it is a macro), outermost first,
		/// after the prefix, joined by the separator.
		/// </summary>
		string GetElementPath(ISFCElement element, string stPrefix, string stSeparator);
	}

	/// <summary>
	/// A chart as the implementation of a POU or an action.
	/// </summary>
	public interface ISFCImplementationObject : ISFCImplementation, IObject
	{
		/// <summary>
		/// The object (POU or action) whose implementation this is, or null.
		/// </summary>
		IObject OwnerObject { get; set; }
	}

	/// <summary>
	/// A chart with its monitoring settings.
	/// </summary>
	public interface ISFCImplementationObject2 : ISFCImplementationObject
	{
		/// <summary>
		/// True where online only the transitions after active steps are evaluated.
		/// </summary>
		bool CalcActiveTransOnly { get; set; }
	}

	/// <summary>
	/// Gives the chart of an object.
	/// </summary>
	public interface ISFCImplementationObjectProvider
	{
		/// <summary>
		/// The chart that implements the object.
		/// </summary>
		ISFCImplementationObject GetSFCImplementationObject(IObject obj);
	}

	/// <summary>
	/// Describes an attribute: its title, category and how it is edited.
	/// </summary>
	public interface ISFCAttributeDescription
	{
		/// <summary>
		/// The title shown to the user.
		/// </summary>
		string Title { get; }

		/// <summary>
		/// True where the attribute is never shown to the user.
		/// </summary>
		bool Hidden { get; }

		/// <summary>
		/// The id of the category the attribute is listed under.
		/// </summary>
		Guid ParentCategory { get; }

		/// <summary>
		/// The values the attribute may take, or null where any text is allowed.
		/// </summary>
		string[] EnumValues { get; }
	}

	/// <summary>
	/// An attribute description that says whether the chart may show the attribute beside its element.
	/// </summary>
	public interface ISFCAttributeDescription2 : ISFCAttributeDescription
	{
		/// <summary>
		/// True where the attribute can be shown as a property beside its element.
		/// </summary>
		bool EditorVisibilityHint { get; }
	}

	/// <summary>
	/// An attribute description that says whether the value is edited on several lines.
	/// </summary>
	public interface ISFCAttributeDescription3 : ISFCAttributeDescription2
	{
		/// <summary>
		/// True where the value may span several lines.
		/// </summary>
		bool MultiLineEdit { get; }
	}

	/// <summary>
	/// A category of attributes.
	/// </summary>
	public interface ISFCAttributeCategory
	{
		/// <summary>
		/// The category's id.
		/// </summary>
		Guid Id { get; }

		/// <summary>
		/// The title shown to the user.
		/// </summary>
		string Title { get; }

		/// <summary>
		/// The id of the enclosing category, or <see cref="Guid.Empty"/> for a top-level one.
		/// </summary>
		Guid ParentCategory { get; }
	}

	/// <summary>
	/// Creates chart elements with their attributes (the new elements have void ids until put into a chart) and
	/// tells about the element classes.
	/// </summary>
	public interface ISFCElementFactory2
	{
		/// <summary>
		/// A new empty segment (an arm of a branch).
		/// </summary>
		ISFCSegment CreateSegment();

		/// <summary>
		/// A new step with the given name.
		/// </summary>
		ISFCStep CreateStep(string stName);

		/// <summary>
		/// A new transition with the given condition.
		/// </summary>
		ISFCTransition CreateTransition(string stCondition);

		/// <summary>
		/// A new branch without arms.
		/// </summary>
		ISFCBranch CreateBranch(bool bParallel);

		/// <summary>
		/// A new jump to the given step.
		/// </summary>
		ISFCJump CreateJump(string stTarget);

		/// <summary>
		/// A new macro with the given name and an empty body.
		/// </summary>
		ISFCMacro CreateMacro(string stName);

		/// <summary>
		/// A new action association with the given qualifier and action name.
		/// </summary>
		ISFCActionAssociation CreateActionAssociation(string stQualifier, string stActionName);

		/// <summary>
		/// One new element of each class (step, transition, action association, jump, macro, branch).
		/// </summary>
		ISFCElement[] ClassElements { get; }

		/// <summary>
		/// The name of the element's class shown to the user.
		/// </summary>
		string GetElementClassName(ISFCElement element);

		/// <summary>
		/// The key of the element's class under which its options are stored.
		/// </summary>
		string GetElementClassKey(ISFCElement element);

		/// <summary>
		/// The icon of the element's class (never null).
		/// </summary>
		Icon GetElementClassIcon(ISFCElement element);
	}

	/// <summary>
	/// Which kind of object a reference of a chart element names.
	/// </summary>
	public enum SFCReferencedObjectType
	{
		/// <summary>
		/// The main action of a step.
		/// </summary>
		Main,
		/// <summary>
		/// The entry action of a step.
		/// </summary>
		Entry,
		/// <summary>
		/// The exit action of a step.
		/// </summary>
		Exit,
		/// <summary>
		/// The transition object named by a transition's condition.
		/// </summary>
		Transition,
		/// <summary>
		/// The action named by an action association.
		/// </summary>
		Association
	}

	/// <summary>
	/// Which references a reference collector gathers.
	/// </summary>
	public enum ObjectsCollectorModes
	{
		/// <summary>
		/// Actions and transition objects.
		/// </summary>
		All,
		/// <summary>
		/// Only actions (of steps and action associations).
		/// </summary>
		Actions,
		/// <summary>
		/// Only transition objects.
		/// </summary>
		Transitions
	}

	/// <summary>
	/// A reference from a chart element to a project object (action or transition object).
	/// </summary>
	public interface ISFCObjectReference
	{
		/// <summary>
		/// The guid of the referenced object.
		/// </summary>
		Guid ObjectGuid { get; }

		/// <summary>
		/// The name of the referenced object.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// The kind of reference.
		/// </summary>
		SFCReferencedObjectType RefType { get; }

		/// <summary>
		/// The referring step (main, entry and exit actions), else null.
		/// </summary>
		ISFCStep Step { get; }

		/// <summary>
		/// The referring transition, else null.
		/// </summary>
		ISFCTransition Transition { get; }
	}

	/// <summary>
	/// A visitor that gathers the references of the elements it visits (descending into them) to action and transition
	/// objects of the POU.
	/// </summary>
	public interface IEmbeddedObjectsReferenceCollector : ISFCElementVisitor
	{
		/// <summary>
		/// Starts a collection for the chart of the given object: gathers the references the mode asks for; with
		/// bEmbeddedOnly only those to objects that are embedded (duplicated deep with their element).
		/// </summary>
		void Initialize(int nProjectHandle, Guid objectGuid, ObjectsCollectorModes mode, bool bEmbeddedOnly);

		/// <summary>
		/// The references gathered so far, in visiting order.
		/// </summary>
		IEnumerable<ISFCObjectReference> References { get; }
	}
}
