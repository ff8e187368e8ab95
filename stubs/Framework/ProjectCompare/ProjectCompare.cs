// Stand-in for the absent host framework: the project compare contracts.
using System;
using System.Collections;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.ProjectCompare
{
	/// <summary>
	/// How a row of a diff differs. Names that share a value mean the same: a row with only a left
	/// item is an addition of the left side (RightExclusive), a row with only a right item a
	/// deletion (LeftExclusive).
	/// </summary>
	[Flags]
	public enum DiffState
	{
		/// <summary>
		/// No difference.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Both items are equal.
		/// </summary>
		Unchanged = 0,
		/// <summary>
		/// Both items are equal.
		/// </summary>
		NotChanged = 0,
		/// <summary>
		/// Only the left item exists.
		/// </summary>
		Added = 1,
		/// <summary>
		/// Only the left item exists.
		/// </summary>
		RightExclusive = 1,
		/// <summary>
		/// Only the right item exists.
		/// </summary>
		Deleted = 2,
		/// <summary>
		/// Only the right item exists.
		/// </summary>
		LeftExclusive = 2,
		/// <summary>
		/// Both items exist and differ.
		/// </summary>
		Changed = 4,
		/// <summary>
		/// Both items exist and differ.
		/// </summary>
		Modified = 4,
		/// <summary>
		/// Every kind of difference (a mask).
		/// </summary>
		All = Added | Deleted | Changed,
	}

	/// <summary>
	/// Which side a row of a merge takes: the left (not accepted) or the right (accepted).
	/// </summary>
	public enum AcceptState
	{
		/// <summary>
		/// Not accepted: the left item stays.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Not accepted: the left item stays.
		/// </summary>
		LeftSource = 0,
		/// <summary>
		/// Not accepted: the left item stays.
		/// </summary>
		NotAccepted = 0,
		/// <summary>
		/// Accepted: the right item is merged into the left.
		/// </summary>
		Accept = 1,
		/// <summary>
		/// Accepted: the right item is merged into the left.
		/// </summary>
		RightSource = 1,
		/// <summary>
		/// Accepted: the right item is merged into the left.
		/// </summary>
		MergeToLeft = 1,
	}

	/// <summary>
	/// The panes a diff viewer shows.
	/// </summary>
	[Flags]
	public enum DiffDisplayMode
	{
		/// <summary>
		/// Both panes.
		/// </summary>
		Both = 1,
		/// <summary>
		/// The left pane only.
		/// </summary>
		LeftSide = 2,
	}

	/// <summary>
	/// One row of a diff: the left and the right item (either may be null) and how they differ.
	/// </summary>
	public interface IDiffItem
	{
		/// <summary>
		/// The left item, or null.
		/// </summary>
		object LeftItem { get; }

		/// <summary>
		/// The right item, or null.
		/// </summary>
		object RightItem { get; }

		/// <summary>
		/// How the items differ.
		/// </summary>
		DiffState DiffState { get; }
	}

	/// <summary>
	/// Tells the diff engine which items of two lists are equal, and which may be shown as one
	/// changed row.
	/// </summary>
	public interface IDiffComparer
	{
		/// <summary>
		/// True where the items are of one kind, so that a difference between them is a change.
		/// </summary>
		bool AreComparable(object left, object right);

		/// <summary>
		/// True where the items are equal under the given options.
		/// </summary>
		bool AreEqual(object left, object right, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreAllWhitespace);
	}

	/// <summary>
	/// Compares two lists of items.
	/// </summary>
	public interface IDiffEngine
	{
		/// <summary>
		/// The rows of the diff of the lists, in the order of both lists; never null. Equal items
		/// share an Unchanged row; with bOpposeChanges, comparable items between them share a
		/// Changed row; the rest get a row of their own.
		/// </summary>
		IDiffItem[] Compare(IList leftItems, IList rightItems, IDiffComparer comparer, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreAllWhitespace, bool bOpposeChanges);
	}

	/// <summary>
	/// A viewer that shows the difference of two objects, lets the user accept differences and
	/// writes the merge into the left object.
	/// </summary>
	public interface IEmbeddedDiffViewer
	{
		/// <summary>
		/// Computes the diff and shows it.
		/// </summary>
		void UpdateContents(bool bOpposeChanges);

		/// <summary>
		/// Ends the viewer; with bCommit the accepted differences are written into the left object.
		/// </summary>
		void Finish(bool bCommit);

		/// <summary>
		/// The control that shows the diff.
		/// </summary>
		Control EmbeddedControl { get; }

		/// <summary>
		/// The controls that show the left and the right side of the diff.
		/// </summary>
		Control[] Panes { get; }

		/// <summary>
		/// True where a difference follows the selection.
		/// </summary>
		bool CanNextDiff { get; }

		/// <summary>
		/// Selects the next difference.
		/// </summary>
		void NextDiff();

		/// <summary>
		/// True where a difference precedes the selection.
		/// </summary>
		bool CanPreviousDiff { get; }

		/// <summary>
		/// Selects the previous difference.
		/// </summary>
		void PreviousDiff();

		/// <summary>
		/// True where the selected difference can be accepted.
		/// </summary>
		bool CanAcceptSingle { get; }

		/// <summary>
		/// Accepts the selected difference, or takes the acceptance back.
		/// </summary>
		void AcceptSingle();

		/// <summary>
		/// The label of the left object.
		/// </summary>
		string LeftLabel { get; }

		/// <summary>
		/// The label of the right object.
		/// </summary>
		string RightLabel { get; }

		/// <summary>
		/// The number of additions.
		/// </summary>
		int AdditionsCount { get; }

		/// <summary>
		/// The number of deletions.
		/// </summary>
		int DeletionsCount { get; }

		/// <summary>
		/// The number of changes.
		/// </summary>
		int ChangesCount { get; }

		/// <summary>
		/// True where some difference is accepted.
		/// </summary>
		bool IsDirty();
	}

	/// <summary>
	/// A diff viewer that can accept all differences at once.
	/// </summary>
	public interface IEmbeddedDiffViewer2 : IEmbeddedDiffViewer
	{
		/// <summary>
		/// Gives every difference the accept state.
		/// </summary>
		void SetAllAcceptStates(AcceptState state);
	}

	/// <summary>
	/// Makes the diff viewer for a kind of object.
	/// </summary>
	public interface IEmbeddedDiffViewerFactory
	{
		/// <summary>
		/// True where the factory's viewer compares objects of the type with these embedded objects.
		/// </summary>
		bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes);

		/// <summary>
		/// A viewer of the two objects, not yet filled (see <see cref="IEmbeddedDiffViewer.UpdateContents"/>).
		/// </summary>
		IEmbeddedDiffViewer Create(int nLeftProjectHandle, Guid leftObjectGuid, int nRightProjectHandle, Guid rightObjectGuid, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties, string stLeftLabel, string stRightLabel);
	}
}
