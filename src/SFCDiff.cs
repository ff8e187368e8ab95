/*
 * Compares two SFC implementation objects into one flat list of virtual lines, each an IDiffItem
 * pairing a left and a right element. Calculate diffs the root segments with the APEnvironment
 * diff engine and expands each branch and macro into start/end tag lines around its diffed inner
 * segments. It must run first, since the other members index _diffItems and _acceptStates. After
 * the caller sets an accept state per line, CreateVirtualSFCImplObj or ResultingObject walk the
 * lines with a stack to rebuild a tree from clones, recording each new element's line and any
 * renumbered ids for the id lookups.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ProjectCompare;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.SFCEditor
{
	/// <summary>
	/// Diff-algorithm for comparison of SFC-pous.
	/// </summary>
	internal class SFCDiff
	{
		//--------------------------------------------------------------------------
		//----- Constrcutors / Destructors / Initialize
		//--------------------------------------------------------------------------
		#region Constrcutors / Destructors / Initialize
		// ===== Constructors / Destructors =====

		internal SFCDiff(ISFCImplementationObject implObjLeft, ISFCImplementationObject  implObjRight, bool bIgnoreWhitespace, bool bIgnoreComments, bool bOpposeChanges)
		{
			// Both sides are required because Calculate reads both Root segments and
			// CreateVirtualSFCImplObj clones either object; a null is rejected here rather than
			// failing later.
			if (null == implObjLeft)
			{
				throw new ArgumentNullException("implObjLeft");
			}
			if (null == implObjRight)
			{
				throw new ArgumentNullException("implObjRight");
			}
			// The ignore and oppose flags are kept as given and passed to every diff-engine call,
			// both for element lists and for attribute lists.
			_implObjLeft = implObjLeft;
			_implObjRight = implObjRight;
			_bIgnoreWhitespace = bIgnoreWhitespace;
			_bIgnoreComments = bIgnoreComments;
			_bOpposeChanges = bOpposeChanges;
			// The id-to-line maps start empty and are replaced each time a virtual or resulting
			// object is built, so they only describe the latest build of that side.
			_dictIdToIndexLeft = new LDictionary<long, int>();
			_dictIdToIndexRight = new LDictionary<long, int>();
		}

		#endregion Constrcutors / Destructors / Initialize

		//--------------------------------------------------------------------------
		//----- Properties / Events / Delegates
		//--------------------------------------------------------------------------
		#region Properties / Events / Delegates
		// ===== Variable Declarations =====

		private ISFCImplementationObject _implObjLeft;
		/// <summary>
		/// The right object is never modified: CreateVirtualSFCImplObj works on a clone of it, and
		/// ResultingObject writes into the object it is handed.
		/// </summary>
		private ISFCImplementationObject _implObjRight;

		/// <summary>
		/// The line number indexes _diffItems directly, so it must lie in 0 to
		/// GetVirtualElementsCount() - 1 and Calculate must have run.
		/// </summary>
		internal DiffState GetDiffState(int nVirtualLine)
		{
			return _diffItems[nVirtualLine].DiffState;
		}

		/// <summary>
		/// Accept states are parallel to _diffItems and are what the virtual-element getters and
		/// ResultingObject switch on to pick a side for each line.
		/// </summary>
		internal AcceptState GetAcceptState(int nVirtualLine)
		{
			return _acceptStates[nVirtualLine];
		}

		/// <summary>
		/// Nothing is rebuilt here; the new state only takes effect the next time
		/// CreateVirtualSFCImplObj, ResultingObject or a virtual-element getter reads that line.
		/// Calculate discards all states set before it.
		/// </summary>
		internal void SetAcceptState(int nVirtualLine, AcceptState acceptState)
		{
			_acceptStates[nVirtualLine] = acceptState;
		}
		// ===== Properties =====

		internal int AdditionsCount
		{
			// Filled by the counting loop at the end of Calculate from lines whose DiffState is
			// RightExclusive.
			get { return _nAdditionsCount; }
		}

		internal int DeletionsCount
		{
			// Filled by Calculate from lines whose DiffState is LeftExclusive.
			get { return _nDeletionsCount; }
		}

		internal int ChangesCount
		{
			// Filled by Calculate from lines whose DiffState is Changed.
			get { return _nChangesCount; }
		}

		#endregion Properties / Events / Delegates

		//--------------------------------------------------------------------------
		//----- Methods
		//--------------------------------------------------------------------------
		#region Methods
		// ===== Functions / Methods =====

		internal void Calculate()
		{
			// The counters are reset so that repeated calls report only the newest comparison.
			_nAdditionsCount = 0;
			_nDeletionsCount = 0;
			_nChangesCount = 0;
			int nIndex = 0;
			LList<IDiffItem> diffItems = new LList<IDiffItem>();

			// The top-level diff goes in at position 0. Branches and macros in it are still single
			// lines here and are expanded by the loop below.
			CompareSegments(_implObjLeft.Root, _implObjRight.Root, diffItems, 0);

			// The list grows while it is walked. Items inserted after nIndex, including the inner
			// segment diffs, are reached by later iterations, so branches and macros nested at any
			// depth are expanded too.
			while (nIndex < diffItems.Count)
			{
				IDiffItem diffItem = diffItems[nIndex];
				ISFCElement sfcElementLeft = diffItem.LeftItem as ISFCElement;
				ISFCElement sfcElementRight = diffItem.RightItem as ISFCElement;

				// A branch cannot be paired with a macro, so the line is split into a right-only
				// macro line and a left-only branch line. Because of the continue, nIndex is not
				// advanced, and the next passes expand both new lines through the one-sided cases
				// below.
				if (sfcElementLeft is ISFCBranch && sfcElementRight is ISFCMacro)
				{
					// replace diff-item, add extra diff-item for deletion of subelements of ISFCBranch-sfcElementLeft:
					IDiffItem diffItemReplace = new SFCDiffItem(null, sfcElementRight, DiffState.LeftExclusive);

					// A line with only a left element gets DiffState.RightExclusive, and one with
					// only a right element gets LeftExclusive. The counting loop maps these to
					// additions and deletions.
					IDiffItem diffItemLeft = new SFCDiffItem(sfcElementLeft, null, DiffState.RightExclusive);

					diffItems[nIndex] = diffItemReplace;
					diffItems.Insert(nIndex + 1, diffItemLeft);
					continue;
				}
				else if (sfcElementLeft is ISFCMacro && sfcElementRight is ISFCBranch)
				{
					// replace diff-item, add extra diff-item for deletion of subelements of ISFCMacro-sfcElementLeft:
					IDiffItem diffItemReplace = new SFCDiffItem(null, sfcElementRight, DiffState.LeftExclusive);

					// Same split as above with the roles swapped. The reprocessed (null, branch)
					// line then takes the one-sided branch case, and the (macro, null) line takes
					// the one-sided macro case.
					IDiffItem diffItemLeft = new SFCDiffItem(sfcElementLeft, null, DiffState.RightExclusive);

					diffItems[nIndex] = diffItemReplace;
					diffItems.Insert(nIndex + 1, diffItemLeft);
					continue;
				}
				else if (sfcElementLeft is ISFCBranch && sfcElementRight is ISFCBranch)
				{
					// add diff-items for the branch-tags, diff ISFCBranch-Segments
					int nInsertPos = nIndex;
					// Start and end tags of one branch share a Guid per side, so each pair of tags
					// can be matched.
					Guid guidLeftBranch = Guid.NewGuid();
					Guid guidRightBranch = Guid.NewGuid();

					SFCTag tagLeftBranchStart = new SFCTag(SFCTagType.BranchStart, guidLeftBranch, sfcElementLeft);
					SFCTag tagRightBranchStart = new SFCTag(SFCTagType.BranchStart, guidRightBranch, sfcElementRight);
					IDiffItem diffItemBranchStart = new SFCDiffItem(tagLeftBranchStart, tagRightBranchStart,
					                                                diffItem.DiffState);

					// The original branch line becomes the BranchStart line and keeps the diff
					// state the engine gave the branch itself.
					diffItems[nInsertPos] = diffItemBranchStart;

					int nLeftSegmentCount = (sfcElementLeft as ISFCBranch).SegmentCount;
					int nRightSegmentCount = (sfcElementRight as ISFCBranch).SegmentCount;
					// Segments are paired by position up to the larger count. For example, 3 left
					// and 2 right segments give a third pair whose right segment is null, marked
					// RightExclusive.
					int nSegmentCount = Math.Max(nLeftSegmentCount, nRightSegmentCount);

					for (int nSegmentIndex = 0; nSegmentIndex < nSegmentCount; nSegmentIndex++)
					{
						Guid guidLeftSegment = Guid.NewGuid();
						Guid guidRightSegment = Guid.NewGuid();

						// A missing segment stays null. CompareSegments turns a null segment into
						// an empty element list, so the existing side's elements are diffed
						// against nothing.
						ISFCSegment sfcLeftBranchSegment = (nSegmentIndex >= nLeftSegmentCount)
						                                   	? null
						                                   	: (sfcElementLeft as ISFCBranch).GetSegment(nSegmentIndex);
						ISFCSegment sfcRightBranchSegment = (nSegmentIndex >= nRightSegmentCount)
						                                    	? null
						                                    	: (sfcElementRight as ISFCBranch).GetSegment(nSegmentIndex);

						var tagLeftBranchSegmentStart = new SFCTag(SFCTagType.BranchSegmentStart, guidLeftSegment,
						                                                                   sfcLeftBranchSegment);
						var tagRightBranchSegmentStart = new SFCTag(SFCTagType.BranchSegmentStart, guidRightSegment,
						                                                                    sfcRightBranchSegment);
						// attention: look carefully which tag is index - it's the index of the segment in the branch.
						// you can see index of the ISFCelements of the segment in the navigator for example!
						tagLeftBranchSegmentStart.Index = tagRightBranchSegmentStart.Index = nSegmentIndex;

						var branchSegmentDiffState = DiffState.Unchanged;
						if (sfcLeftBranchSegment == null && sfcRightBranchSegment != null)
						{
							branchSegmentDiffState = DiffState.LeftExclusive;
						}
						else if (sfcLeftBranchSegment != null && sfcRightBranchSegment == null)
						{
							branchSegmentDiffState = DiffState.RightExclusive;
						}

						IDiffItem diffItemBranchSegmentStart = new SFCDiffItem(tagLeftBranchSegmentStart, tagRightBranchSegmentStart,
						                                                       branchSegmentDiffState);

						// The segment start goes right after the previous segment end (or after
						// the branch start), and its diffed elements follow at nInsertPos + 2.
						diffItems.Insert(nInsertPos + 1, diffItemBranchSegmentStart);

						int nDiffCount = CompareSegments(sfcLeftBranchSegment, sfcRightBranchSegment, diffItems, nInsertPos + 2);

						// Here nInsertPos moves to the slot for the segment end. Example: branch
						// start at 0 and a first segment with 1 diff item give start 1, item 2,
						// end 3; a second segment with 2 items gives start 4, items 5 and 6, end
						// 7.
						nInsertPos = nInsertPos + nDiffCount + 2;

						// segment-end-tag insertion:

						var tagLeftBranchSegmentEnd = new SFCTag(SFCTagType.BranchSegmentEnd, guidLeftSegment,
						                                                                 sfcLeftBranchSegment);
						var tagRightBranchSegmentEnd = new SFCTag(SFCTagType.BranchSegmentEnd, guidRightSegment,
						                                                                  sfcRightBranchSegment);

						IDiffItem diffItemBranchSegmentEnd = new SFCDiffItem(tagLeftBranchSegmentEnd, tagRightBranchSegmentEnd,
						                                                     branchSegmentDiffState);
						diffItems.Insert(nInsertPos, diffItemBranchSegmentEnd);
					}
					// Steps past the last segment end, so in the example above the branch end
					// lands at 8. With no segments it lands right after the branch start.
					nInsertPos++;

					SFCTag tagLeftBranchEnd = new SFCTag(SFCTagType.BranchEnd, guidLeftBranch, sfcElementLeft);
					SFCTag tagRightBranchEnd = new SFCTag(SFCTagType.BranchEnd, guidRightBranch, sfcElementRight);
					IDiffItem diffItemBranchEnd = new SFCDiffItem(tagLeftBranchEnd, tagRightBranchEnd, diffItem.DiffState);

					diffItems.Insert(nInsertPos, diffItemBranchEnd);
				}
				else if (sfcElementLeft is ISFCBranch && !(sfcElementRight is ISFCBranch))
				{
					// Here nInsertPos always marks the next free slot, unlike the case above where
					// it marks the last item written.
					int nInsertPos = nIndex;
					// replace diff-item with insert-diff-item for ISFCElement, add tags for segments with right-exclusive diff-state
					if (null != sfcElementRight)
					{
						// A non-branch right element survives as its own right-only line ahead of
						// the left-only branch block. If there is none, the line is dropped and
						// the block takes its place.
						IDiffItem diffItemInsert = new SFCDiffItem(null, sfcElementRight, DiffState.LeftExclusive);
						diffItems[nInsertPos] = diffItemInsert;
						nInsertPos++;
					}
					else
						diffItems.RemoveAt(nInsertPos);

					Guid guidLeftBranch = Guid.NewGuid();
					Guid guidRightBranch = Guid.NewGuid();

					SFCTag tagLeftBranchStart = new SFCTag(SFCTagType.BranchStart, guidLeftBranch, sfcElementLeft);
					// The right tags carry a null element, so every line of this block describes
					// only the left branch.
					SFCTag tagRightBranchStart = new SFCTag(SFCTagType.BranchStart, guidRightBranch, null);
					IDiffItem diffItemBranchStart = new SFCDiffItem(tagLeftBranchStart, tagRightBranchStart,
					                                                DiffState.RightExclusive);

					diffItems.Insert(nInsertPos, diffItemBranchStart);
					nInsertPos++;

					// All left segments are diffed against null, giving a one-sided diff. Nested
					// branches or macros in the inserted items are expanded when the outer loop
					// reaches them.
					for (int nSegmentIndex = 0; nSegmentIndex < ((sfcElementLeft as ISFCBranch).SegmentCount); nSegmentIndex++)
					{
						Guid guidLeftSegment = Guid.NewGuid();
						Guid guidRightSegment = Guid.NewGuid();
						ISFCSegment sfcLeftSegmentNext = (sfcElementLeft as ISFCBranch).GetSegment(nSegmentIndex);
						ISFCSegment sfcRightSegement = null;

						var tagLeftBranchSegmentStart = new SFCTag(SFCTagType.BranchSegmentStart, guidLeftSegment,
						                                                                   sfcLeftSegmentNext);
						var tagRightBranchSegmentStart = new SFCTag(SFCTagType.BranchSegmentStart, guidRightSegment, null);

						tagLeftBranchSegmentStart.Index = tagRightBranchSegmentStart.Index = nSegmentIndex;

						IDiffItem diffItemBranchSegmentStart = new SFCDiffItem(tagLeftBranchSegmentStart,
						                                                       tagRightBranchSegmentStart, DiffState.RightExclusive);

						diffItems.Insert(nInsertPos++, diffItemBranchSegmentStart);

						int nDiffNumber = CompareSegments(sfcLeftSegmentNext, sfcRightSegement, diffItems, nInsertPos);
						nInsertPos += nDiffNumber;

						var tagLeftBranchSegmentEnd = new SFCTag(SFCTagType.BranchSegmentEnd, guidLeftSegment, sfcLeftSegmentNext);
						var tagRightBranchSegmentEnd = new SFCTag(SFCTagType.BranchSegmentEnd, guidRightSegment, null);

						IDiffItem diffItemBranchSegmentEnd = new SFCDiffItem(tagLeftBranchSegmentEnd, tagRightBranchSegmentEnd,
						                                                     DiffState.RightExclusive);

						diffItems.Insert(nInsertPos, diffItemBranchSegmentEnd);

						nInsertPos++;
					}

					SFCTag tagLeftBranchEnd = new SFCTag(SFCTagType.BranchEnd, guidLeftBranch, sfcElementLeft);
					SFCTag tagRightBranchEnd = new SFCTag(SFCTagType.BranchEnd, guidRightBranch, null);
					IDiffItem diffItemBranchEnd = new SFCDiffItem(tagLeftBranchEnd, tagRightBranchEnd, DiffState.RightExclusive);

					diffItems.Insert(nInsertPos, diffItemBranchEnd);
				}
				else if (!(sfcElementLeft is ISFCBranch) && sfcElementRight is ISFCBranch)
				{
					// This mirrors the previous case for a branch that exists only on the right.
					int nInsertPos = nIndex;
					// replace diff-item with delete-diff-item for ISFCElement, add tags for segments with left-exclusive diff-state
					if (null != sfcElementLeft)
					{
						IDiffItem diffItemDelete = new SFCDiffItem(sfcElementLeft, null, DiffState.RightExclusive);
						diffItems[nInsertPos] = diffItemDelete;
						nInsertPos++;
					}
					else
						diffItems.RemoveAt(nInsertPos);

					Guid guidLeftBranch = Guid.NewGuid();
					Guid guidRightBranch = Guid.NewGuid();

					// Here the left tags carry a null element and every block line is
					// LeftExclusive.
					SFCTag tagLeftBranchStart = new SFCTag(SFCTagType.BranchStart, guidLeftBranch, null);
					SFCTag tagRightBranchStart = new SFCTag(SFCTagType.BranchStart, guidRightBranch, sfcElementRight);
					IDiffItem diffItemBranchStart = new SFCDiffItem(tagLeftBranchStart, tagRightBranchStart,
					                                                DiffState.LeftExclusive);

					diffItems.Insert(nInsertPos, diffItemBranchStart);
					nInsertPos++;
					for (int nSegmentIndex = 0; nSegmentIndex < ((sfcElementRight as ISFCBranch).SegmentCount); nSegmentIndex++)
					{
						Guid guidLeftSegment = Guid.NewGuid();
						Guid guidRightSegment = Guid.NewGuid();
						ISFCSegment sfcLeftSegement = null;
						ISFCSegment sfcRightSegmentNext = (sfcElementRight as ISFCBranch).GetSegment(nSegmentIndex);
						var tagLeftBranchSegmentStart = new SFCTag(SFCTagType.BranchSegmentStart, guidLeftSegment, null);
						var tagRightBranchSegmentStart = new SFCTag(SFCTagType.BranchSegmentStart, guidRightSegment,
						                                                                    sfcRightSegmentNext);

						tagLeftBranchSegmentStart.Index = tagRightBranchSegmentStart.Index = nSegmentIndex;

						IDiffItem diffItemBranchSegmentStart = new SFCDiffItem(tagLeftBranchSegmentStart,
						                                                       tagRightBranchSegmentStart, DiffState.LeftExclusive);

						diffItems.Insert(nInsertPos++, diffItemBranchSegmentStart);

						int nDiffNumber = CompareSegments(sfcLeftSegement, sfcRightSegmentNext, diffItems, nInsertPos);
						nInsertPos += nDiffNumber;

						var tagLeftBranchSegmentEnd = new SFCTag(SFCTagType.BranchSegmentEnd, guidLeftSegment, null);
						var tagRightBranchSegmentEnd = new SFCTag(SFCTagType.BranchSegmentEnd, guidRightSegment,
						                                                                  sfcRightSegmentNext);

						IDiffItem diffItemBranchSegmentEnd = new SFCDiffItem(tagLeftBranchSegmentEnd, tagRightBranchSegmentEnd,
						                                                     DiffState.LeftExclusive);

						diffItems.Insert(nInsertPos, diffItemBranchSegmentEnd);
						nInsertPos++;
					}
					// add end tags
					SFCTag tagLeftBranchEnd = new SFCTag(SFCTagType.BranchEnd, guidLeftBranch, null);
					SFCTag tagRightBranchEnd = new SFCTag(SFCTagType.BranchEnd, guidRightBranch, sfcElementRight);
					IDiffItem diffItemBranchEnd = new SFCDiffItem(tagLeftBranchEnd, tagRightBranchEnd, DiffState.LeftExclusive);

					diffItems.Insert(nInsertPos, diffItemBranchEnd);
				}
				else if (sfcElementLeft is ISFCMacro && !(sfcElementRight is ISFCMacro))
				{
					// replace diff-item with insert-diff-item for ISFCElement, add macro tags with right-exclusive diff-state
					if (null != sfcElementRight)
					{
						// The non-macro right element keeps its own right-only line. nIndex is
						// moved past it so the macro tags are inserted after it.
						IDiffItem diffItemInsert = new SFCDiffItem(null, sfcElementRight, DiffState.LeftExclusive);
						diffItems[nIndex] = diffItemInsert;
						nIndex++;
					}
					else
						diffItems.RemoveAt(nIndex);

					Guid guidLeftMacro = Guid.NewGuid();
					Guid guidRightMacro = Guid.NewGuid();

					SFCTag tagLeftMacroStart = new SFCTag(SFCTagType.MacroStart, guidLeftMacro, sfcElementLeft);
					SFCTag tagRightMacroStart = new SFCTag(SFCTagType.MacroStart, guidRightMacro, null);
					// The macro start and end are inserted next to each other first, and the
					// macro's inner segment diff is then inserted between them at nIndex + 1.
					IDiffItem diffItemMacroStart = new SFCDiffItem(tagLeftMacroStart, tagRightMacroStart, DiffState.RightExclusive);

					diffItems.Insert(nIndex, diffItemMacroStart);

					SFCTag tagLeftMacroEnd = new SFCTag(SFCTagType.MacroEnd, guidLeftMacro, sfcElementLeft);
					SFCTag tagRightMacroEnd = new SFCTag(SFCTagType.MacroEnd, guidRightMacro, null);
					IDiffItem diffItemMacroEnd = new SFCDiffItem(tagLeftMacroEnd, tagRightMacroEnd, DiffState.RightExclusive);

					diffItems.Insert(nIndex + 1, diffItemMacroEnd);

					// The macro's inner segment is diffed against null, so its content appears as
					// one-sided lines between the tags.
					ISFCSegment sfcSegment = (sfcElementLeft as ISFCMacro).GetSegment();
					CompareSegments(sfcSegment, null, diffItems, nIndex + 1);
				}
				else if (!(sfcElementLeft is ISFCMacro) && sfcElementRight is ISFCMacro)
				{
					// This mirrors the previous case for a macro that exists only on the right.
					if (null != sfcElementLeft)
					{
						IDiffItem diffItemDelete = new SFCDiffItem(sfcElementLeft, null, DiffState.RightExclusive);
						diffItems[nIndex] = diffItemDelete;
						nIndex++;
					}
					else
					{
						diffItems.RemoveAt(nIndex);
					}

					Guid guidLeftMacro = Guid.NewGuid();
					Guid guidRightMacro = Guid.NewGuid();

					SFCTag tagLeftMacroStart = new SFCTag(SFCTagType.MacroStart, guidLeftMacro, null);
					SFCTag tagRightMacroStart = new SFCTag(SFCTagType.MacroStart, guidRightMacro, sfcElementRight);
					IDiffItem diffItemMacroStart = new SFCDiffItem(tagLeftMacroStart, tagRightMacroStart, DiffState.LeftExclusive);

					diffItems.Insert(nIndex, diffItemMacroStart);

					SFCTag tagLeftMacroEnd = new SFCTag(SFCTagType.MacroEnd, guidLeftMacro, null);
					SFCTag tagRightMacroEnd = new SFCTag(SFCTagType.MacroEnd, guidRightMacro, sfcElementRight);
					IDiffItem diffItemMacroEnd = new SFCDiffItem(tagLeftMacroEnd, tagRightMacroEnd, DiffState.LeftExclusive);

					diffItems.Insert(nIndex + 1, diffItemMacroEnd);

					ISFCSegment sfcSegment = (sfcElementRight as ISFCMacro).GetSegment();
					CompareSegments(null, sfcSegment, diffItems, nIndex + 1);
				}
				else if (sfcElementLeft is ISFCMacro && sfcElementRight is ISFCMacro)
				{
					// add tags for macros
					Guid guidLeftMacro = Guid.NewGuid();
					Guid guidRightMacro = Guid.NewGuid();

					SFCTag tagLeftMacroStart = new SFCTag(SFCTagType.MacroStart, guidLeftMacro, sfcElementLeft);
					SFCTag tagRightMacroStart = new SFCTag(SFCTagType.MacroStart, guidRightMacro, sfcElementRight);
					IDiffItem diffItemMacroStart = new SFCDiffItem(tagLeftMacroStart, tagRightMacroStart, diffItem.DiffState);

					// Both macros become a start/end tag pair that keeps the macro line's diff
					// state, and their inner segments are diffed between the tags.
					diffItems[nIndex] = diffItemMacroStart;

					SFCTag tagLeftMacroEnd = new SFCTag(SFCTagType.MacroEnd, guidLeftMacro, sfcElementLeft);
					SFCTag tagRightMacroEnd = new SFCTag(SFCTagType.MacroEnd, guidRightMacro, sfcElementRight);

					IDiffItem diffItemMacroEnd = new SFCDiffItem(tagLeftMacroEnd, tagRightMacroEnd, diffItem.DiffState);

					diffItems.Insert(nIndex + 1, diffItemMacroEnd);

					CompareSegments((sfcElementLeft as ISFCMacro).GetSegment(), (sfcElementRight as ISFCMacro).GetSegment(),
									diffItems, nIndex + 1);
				}
				// For an expanded branch or macro this moves onto the first line inside it, so its
				// contents are examined next.
				nIndex++;
			}

			// Replaced on every calculation, also by an empty result, so no earlier lines stay.
			_diffItems = diffItems.ToArray();
			// Every line starts with default(AcceptState) until the caller sets it with
			// SetAcceptState.
			_acceptStates = new AcceptState[_diffItems.Length];

			// count left-exclusive, right exclusive and changes
			if (null != _diffItems)
			{
				for (int i = 0; i < _diffItems.Length; i++)
				{
					var diffItem = _diffItems[i];
					SFCTag tagLeft = diffItem.LeftItem as SFCTag;
					// Branch, segment and macro-end tag lines are not counted, but a MacroStart
					// line is. A macro is therefore counted once, in addition to the lines of its
					// contents. Tag lines always carry a tag on the left, even when its element is
					// null, so they are recognised here.
					if (null == tagLeft || tagLeft.TagType == SFCTagType.MacroStart)
					{
						switch (diffItem.DiffState)
						{
							case DiffState.RightExclusive:
								++_nAdditionsCount;
								break;
							case DiffState.LeftExclusive:
								++_nDeletionsCount;
								break;
							case DiffState.Changed:
								++_nChangesCount;
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Diffs the flattened element lists of two segments, inserts the resulting items at
		/// nInsertPos and returns how many were inserted. This count lets Calculate advance its
		/// insert positions. It returns 0 when the target list is null or the engine or comparer
		/// cannot be created.
		/// </summary>
		internal int CompareSegments(ISFCSegment sfcSegmentLeft, ISFCSegment sfcSegmentRight, LList<IDiffItem> diffItemsSegment, int nInsertPos)
		{
			if (null == diffItemsSegment)
			{
				return 0;
			}
			// cache the SFC-elements
			var sfcLeftElements = SeparateSFCElements(sfcSegmentLeft);
			var sfcRightElements = SeparateSFCElements(sfcSegmentRight);

			// A new engine and comparer are requested on every call, so the comparison keeps no
			// state between segments.
			IDiffEngine diffEngine = APEnvironment.CreateDiffEngine();
			IDiffComparer diffComparer = APEnvironment.CreateSFCElementsComparer();
			if (null != diffEngine && null != diffComparer)
			{
				IDiffItem[] diffItems = diffEngine.Compare(sfcLeftElements, sfcRightElements, diffComparer,
				                                           _bIgnoreWhitespace, _bIgnoreComments,
				                                           true, // ignore all white-space
				                                           _bOpposeChanges
						);

			    if (diffItems != null)
			        diffItemsSegment.InsertRange(nInsertPos, diffItems);

			    return diffItems.Length;
			}
			return 0;
		}

		/// <summary>
		/// Diffs the attribute lists of two elements with the attribute comparer. It returns an
		/// empty array rather than null when the engine or comparer is unavailable.
		/// </summary>
		internal IDiffItem[] CompareAttributes(ISFCElement sfcElementLeft, ISFCElement sfcElementRight)
		{
			// Both elements must implement ISFCAttributeContainer, because GetSFCAttributes casts
			// them directly and a non-container throws InvalidCastException.
			var sfcAttributesLeft = GetSFCAttributes(sfcElementLeft);
			var sfcAttributesRight = GetSFCAttributes(sfcElementRight);

			IDiffItem[] diffItems = new IDiffItem[0];

			IDiffEngine diffEngine = APEnvironment.CreateDiffEngine();
			IDiffComparer diffComparer = APEnvironment.CreateSFCAttributesComparer();
			if (null != diffEngine && null != diffComparer)
			{
				diffItems = diffEngine.Compare(sfcAttributesLeft, sfcAttributesRight, diffComparer, _bIgnoreWhitespace, _bIgnoreComments,
				                               true, // ignore all white-space
				                               _bOpposeChanges
						);
			}
			return diffItems;
		}

		/// <summary>
		/// Finds the virtual line of an element in the latest left-side build. With
		/// bChangesAllowed, an original id that was renumbered on append is first translated
		/// through _changedLeft. If the translated id has no line, the result is -1 without trying
		/// the original id. Without bChangesAllowed, only the id itself is looked up.
		/// </summary>
		internal int GetLeftDiffIndex(long id, bool bChangesAllowed)
		{
			int nIndex;
			long idChange;
			if (_changedLeft.TryGetValue(id, out idChange) && bChangesAllowed)
			{
				if (_dictIdToIndexLeft.TryGetValue(idChange, out nIndex))
				{
					return nIndex;
				}
			}
			else
			{
				if (_dictIdToIndexLeft.TryGetValue(id, out nIndex))
				{
					return nIndex;
				}
			}
			// -1 means the id is not an element of the latest left-side build.
			return -1;
		}

		/// <summary>
		/// Right-side counterpart of GetLeftDiffIndex, using _changedRight and _dictIdToIndexRight.
		/// </summary>
		internal int GetRightDiffIndex(long id, bool bChangesAllowed)
		{
			int nIndex;
			long idChange;
			if (_changedRight.TryGetValue(id, out idChange) && bChangesAllowed)
			{
				if (_dictIdToIndexRight.TryGetValue(idChange, out nIndex))
				{
					return nIndex;
				}
			}
			else
			{
				if (_dictIdToIndexRight.TryGetValue(id, out nIndex))
				{
					return nIndex;
				}
			}
			return -1;
		}

		/// <summary>
		/// A visitor walks the segment and collects its elements in visiting order, giving the flat
		/// list the diff engine compares. A null segment gives an empty list.
		/// </summary>
		private ReadOnlyCollection<ISFCElement> SeparateSFCElements(ISFCSegment sfcSegment)
		{
			LList<ISFCElement> elementList = new LList<ISFCElement>();
			if (null != sfcSegment)
			{
				SFCElementSeparator separator = new SFCElementSeparator(sfcSegment);
				sfcSegment.Accept(separator);
				elementList.AddRange(separator.Elements);
			}
			return elementList.AsReadOnly();
		}

		private ReadOnlyCollection<ISFCAttribute> GetSFCAttributes(ISFCElement sfcElement)
		{
			LList<ISFCAttribute> attributesList = new LList<ISFCAttribute>();
			attributesList.AddRange(((ISFCAttributeContainer) sfcElement).Attributes);
			return attributesList.AsReadOnly();
		}

		/// <summary>
		/// One virtual line exists per diff item, including every branch, segment and macro tag
		/// line.
		/// </summary>
		internal int GetVirtualElementsCount()
		{
			return _diffItems.Length;
		}

		/// <summary>
		/// Index 0 is removed until the count reaches zero, which relies on each removal shrinking
		/// ElementCount.
		/// </summary>
		internal void RemoveSegmentContent(ISFCSegment sfcSegment)
		{
			while (sfcSegment.ElementCount > 0)
			{
				sfcSegment.RemoveElement(0);
			}
		}

		/// <summary>
		/// Clones of steps are emptied this way, so their action associations come back only
		/// through their own diff lines.
		/// </summary>
		internal void RemoveActionAssociations(ISFCStep sfcStep)
		{
			while (sfcStep.ActionCount > 0)
			{
				sfcStep.RemoveActionAssociation(0);
			}
		}

		/// <summary>
		/// Clones of branches are emptied this way, so segments come back only through
		/// BranchSegmentStart lines.
		/// </summary>
		internal void RemoveSegments(ISFCBranch sfcBranch)
		{
			while (sfcBranch.SegmentCount > 0)
			{
				sfcBranch.RemoveSegment(0);
			}
		}

		/// <summary>
		/// Builds the tree one side shows: a clone of that side's object, emptied and refilled line
		/// by line, in which every virtual line adds one element or tag. This keeps both virtual
		/// objects aligned line for line. Only the chosen side's id maps are replaced.
		/// </summary>
		internal ISFCImplementationObject CreateVirtualSFCImplObj(bool bLeft)
		{
			ISFCImplementationObject sfcResult;
			LStack<ISFCElement> stackElements = new LStack<ISFCElement>();

			if (bLeft)
			{
				sfcResult = _implObjLeft.Clone() as ISFCImplementationObject;
				// The clone gets the source's owner object.
				sfcResult.OwnerObject = _implObjLeft.OwnerObject;
				_dictIdToIndexLeft = new LDictionary<long, int>();
				_changedLeft = new LDictionary<long, long>();
			}
			else
			{
				sfcResult = _implObjRight.Clone() as ISFCImplementationObject;
				sfcResult.OwnerObject = _implObjRight.OwnerObject;
				_dictIdToIndexRight = new LDictionary<long, int>();
				_changedRight = new LDictionary<long, long>();
			}

			// The cloned root is emptied so that every element in the result comes from a diff
			// line, in line order.
			RemoveSegmentContent(sfcResult.Root);

			int nIndex = 0;
			// The stack holds the current container: the root or a macro, segment or branch
			// segment for elements, or a branch for its segments. Tags push and pop it.
			stackElements.Push(sfcResult.Root);
			while (nIndex < _diffItems.Length)
			{
				ISFCElement sfcElement = null;
				ISFCElement sfcElementMinor = null;

				if (bLeft)
				{
					sfcElement = GetVirtualLeftSFCElement(nIndex);
					sfcElementMinor = GetVirtualRightSFCElement(nIndex);
				}
				else
				{
					sfcElement = GetVirtualRightSFCElement(nIndex);
					sfcElementMinor = GetVirtualLeftSFCElement(nIndex);
				}

				// When the chosen side has nothing on this line, the other side's element is used.
				// Lines exclusive to the other side still produce an element, and a tag with a
				// non-null element is picked.
				if (null == sfcElement)
				{
					sfcElement = sfcElementMinor;
				}
				Debug.Assert(null != sfcElement);

				if (null != sfcElement)
				{
					if (sfcElement is SFCTag)
					{
						SFCTag sfcTag = sfcElement as SFCTag;
						if (sfcTag.TagType == SFCTagType.MacroStart)
						{
							// The macro is cloned and emptied before it is appended. Its segment
							// is pushed so that the lines up to MacroEnd fill it.
							ISFCMacro sfcMacro = (sfcTag.Element as ISFCMacro).Clone() as ISFCMacro;
							ISFCSegment sfcChildSegment = sfcMacro.GetSegment();
							Debug.Assert(null != sfcChildSegment);
							RemoveSegmentContent(sfcChildSegment);
							AppendElement(stackElements.Peek() as ISFCSegment, sfcMacro, nIndex, bLeft);
							stackElements.Push(sfcChildSegment);
						}
						else if (sfcTag.TagType == SFCTagType.MacroEnd)
						{
							stackElements.Pop();
						}
						else if (sfcTag.TagType == SFCTagType.BranchStart)
						{
							// The branch clone loses its segments, which are then re-added from
							// BranchSegmentStart lines while the branch is on top of the stack.
							ISFCBranch sfcBranch = (sfcTag.Element as ISFCBranch).Clone() as ISFCBranch;
							RemoveSegments(sfcBranch);
							AppendElement(stackElements.Peek() as ISFCSegment, sfcBranch, nIndex, bLeft);
							stackElements.Push(sfcBranch);
						}
						else if (sfcTag.TagType == SFCTagType.BranchEnd)
						{
							Debug.Assert(stackElements.Peek() is ISFCBranch);
							stackElements.Pop();
						}
						else if (sfcTag.TagType == SFCTagType.BranchSegmentStart)
						{
							int nSegmentIndex = sfcTag.Index;
							Debug.Assert(stackElements.Peek() is ISFCBranch);

							// The segment is cloned, emptied and attached to the branch on top of
							// the stack, then becomes the container for the lines up to
							// BranchSegmentEnd.
							ISFCSegment sfcSegment = (sfcTag.Element as ISFCSegment).Clone() as ISFCSegment;
							RemoveSegmentContent(sfcSegment);
							AppendSegment(stackElements.Peek() as ISFCBranch, sfcSegment, nIndex, bLeft);
							stackElements.Push(sfcSegment);
						}
						else if (sfcTag.TagType == SFCTagType.BranchSegmentEnd)
						{
							stackElements.Pop();
						}
					}
					else if (sfcElement is ISFCStep)
					{
						// A step clone is stripped of its actions. The following association lines
						// attach them again to the step.
						ISFCStep sfcStep = sfcElement.Clone() as ISFCStep;
						RemoveActionAssociations(sfcStep);

						AppendElement(stackElements.Peek() as ISFCSegment, sfcStep, nIndex, bLeft);
					}
					else if (sfcElement is ISFCActionAssociation)
					{
						// An association line belongs to the step before it, so it is attached to
						// the last step in the current segment, searched from the end.
						ISFCSegment sfcSegment = stackElements.Peek() as ISFCSegment;

						ISFCStep sfcStep = GetLastStepOfSegment(sfcSegment);

						Debug.Assert(null != sfcStep);

						var sfcActionAssociation = sfcElement.Clone() as ISFCActionAssociation;

						AppendActionAssociation(sfcStep, sfcActionAssociation, nIndex, bLeft);
					}
					else
					{
						// Other elements are appended as segment elements to the container on top
						// of the stack.
						ISFCElement sfcElementClone = sfcElement.Clone() as ISFCElement;
						AppendElement(stackElements.Peek() as ISFCSegment, sfcElementClone as ISFCSegmentElement, nIndex, bLeft);
					}
				}
				nIndex++;
			}
			return sfcResult;
		}

		/// <summary>
		/// Scans backwards for the most recent step, skipping non-step elements. It returns null if
		/// the segment holds no step.
		/// </summary>
		private ISFCStep GetLastStepOfSegment(ISFCSegment sfcSegment)
		{
			Debug.Assert(null != sfcSegment);
			for (int nIndex = (sfcSegment.ElementCount - 1); nIndex >= 0; nIndex--)
			{
				ISFCStep sfcStepInSegment = sfcSegment.GetElement(nIndex) as ISFCStep;
				if (null != sfcStepInSegment)
				{
					return sfcStepInSegment;
				}
			}
			return null;
		}

		private void AppendElement(ISFCSegment sfcSegment, ISFCSegmentElement sfcElementToAppend, int nDiffLine, bool bLeft)
		{
			Debug.Assert(null != sfcSegment);
			Debug.Assert(null != sfcElementToAppend);

			// The id is read before appending because the segment can give the appended element a
			// different id. The last element after the append is taken as the one just added.
			long id = sfcElementToAppend.Id;
			sfcSegment.AppendElement(sfcElementToAppend);

			long idNew = sfcSegment.GetElement(sfcSegment.ElementCount - 1).Id;
			if (bLeft)
			{
				// The new id maps to its virtual line. If the id changed, the original id also
				// maps to the new one, so lookups by an id from the diff items can be translated.
				_dictIdToIndexLeft.Add(idNew, nDiffLine);

				if (idNew != id)
				{
					_changedLeft.Add(id, idNew);
				}
			}
			else
			{
				_dictIdToIndexRight.Add(idNew, nDiffLine);

				if (idNew != id)
				{
					_changedRight.Add(id, idNew);
				}
			}
		}

		/// <summary>
		/// Same id bookkeeping as AppendElement, but for a segment appended to a branch.
		/// </summary>
		private void AppendSegment(ISFCBranch sfcBranch, ISFCSegment sfcSegmentToAppend, int nDiffLine, bool bLeft)
		{
			Debug.Assert(null != sfcBranch);
			Debug.Assert(null != sfcSegmentToAppend);

			long id = sfcSegmentToAppend.Id;
			sfcBranch.AppendSegment(sfcSegmentToAppend);

			long idNew = sfcBranch.GetSegment(sfcBranch.SegmentCount - 1).Id;
			if (bLeft)
			{
				_dictIdToIndexLeft.Add(idNew, nDiffLine);

				if (idNew != id)
				{
					_changedLeft.Add(id, idNew);
				}
			}
			else
			{
				_dictIdToIndexRight.Add(idNew, nDiffLine);

				if (idNew != id)
				{
					_changedRight.Add(id, idNew);
				}
			}
		}

		/// <summary>
		/// Same id bookkeeping as AppendElement, but for an action association appended to a step.
		/// </summary>
		private void AppendActionAssociation(ISFCStep sfcStep, ISFCActionAssociation sfcActionAssociationToAppend,
		                                     int nDiffLine, bool bLeft)
		{
			Debug.Assert(null != sfcStep);
			Debug.Assert(null != sfcActionAssociationToAppend);

			long id = sfcActionAssociationToAppend.Id;
			sfcStep.AppendActionAssociation(sfcActionAssociationToAppend);

			long idNew = sfcStep.GetActionAssociation(sfcStep.ActionCount - 1).Id;
			if (bLeft)
			{
				_dictIdToIndexLeft.Add(idNew, nDiffLine);

				if (idNew != id)
				{
					_changedLeft.Add(id, idNew);
				}
			}
			else
			{
				_dictIdToIndexRight.Add(idNew, nDiffLine);

				if (idNew != id)
				{
					_changedRight.Add(id, idNew);
				}
			}
		}

		/// <summary>
		/// Chooses the element the left view shows for a line. Left-only lines keep their left
		/// element, right-only lines show the right element only under RightSource, Changed lines
		/// show the side named by the accept state, and Unchanged lines show the left element. Any
		/// other accept state asserts and yields null.
		/// </summary>
		internal ISFCElement GetVirtualLeftSFCElement(int nIndex)
		{
			IDiffItem diffItem = _diffItems[nIndex];
			DiffState diffState = diffItem.DiffState;

			switch (diffState)
			{
				case DiffState.RightExclusive:
					{
						AcceptState acceptState = _acceptStates[nIndex];
						switch (acceptState)
						{
							case AcceptState.LeftSource:
							case AcceptState.RightSource:
								{
									return diffItem.LeftItem as ISFCElement;
								}
							default:
								Debug.Fail("Unexpected accept-state");
								return null;
						}
					}
				case DiffState.Changed:
					{
						AcceptState acceptState = _acceptStates[nIndex];
						switch (acceptState)
						{
							case AcceptState.LeftSource:
								{
									if (null != diffItem.LeftItem)
									{
										return diffItem.LeftItem as ISFCElement;
									}
									return null;
								}
							case AcceptState.RightSource:
								{
									if (null != diffItem.RightItem)
									{
										return diffItem.RightItem as ISFCElement;
									}
									return null;
								}
							default:
								Debug.Fail("Unexpected accept-state");
								return null;
						}
					}
				case DiffState.LeftExclusive:
					{
						AcceptState acceptState = _acceptStates[nIndex];
						switch (acceptState)
						{
							case AcceptState.LeftSource:
								return null;
							case AcceptState.RightSource:
								return diffItem.RightItem as ISFCElement;
							default:
								Debug.Fail("Unexpected accept-state");
								return null;
						}
					}
				case DiffState.Unchanged:
					{
						return diffItem.LeftItem as ISFCElement;
					}
			}
			Debug.Fail("Unexpected diff-state");
			return null;
		}

		/// <summary>
		/// The right view shows the right item for every diff and accept state except left-only
		/// lines, which yield null; the accept state does not change the result. Only the left view
		/// reflects merge choices.
		/// </summary>
		internal ISFCElement GetVirtualRightSFCElement(int nIndex)
		{
			IDiffItem diffItem = _diffItems[nIndex];
			DiffState diffState = diffItem.DiffState;

			switch (diffState)
			{
				case DiffState.RightExclusive:
					{
						return null;
					}
				case DiffState.Changed:
					{
						AcceptState acceptState = _acceptStates[nIndex];
						switch (acceptState)
						{
							case AcceptState.LeftSource:
								{
									if (null != diffItem.RightItem)
									{
										return diffItem.RightItem as ISFCElement;
									}
									return null;
								}
							case AcceptState.RightSource:
								{
									if (null != diffItem.RightItem)
									{
										return diffItem.RightItem as ISFCElement;
									}
									return null;
								}
							default:
								Debug.Fail("Unexpected accept-state");
								return null;
						}
					}
				case DiffState.LeftExclusive:
					{
						if (null != diffItem.RightItem)
						{
							return diffItem.RightItem as ISFCElement;
						}
						return null;
					}
				case DiffState.Unchanged:
					{
						if (null == diffItem.RightItem)
						{
							return null;
						}
						return diffItem.RightItem as ISFCElement;
					}
			}
			Debug.Fail("Unexpected diff-state");
			return null;
		}

		internal IDiffItem[] DiffItems
		{
			get { return _diffItems; }
		}

		/// <summary>
		/// Indexes at or past the end give null instead of throwing.
		/// </summary>
		internal IDiffItem GetDiffItem(int nIndex)
		{
			if (nIndex < _diffItems.Length)
			{
				return _diffItems[nIndex];
			}
			return null;
		}

		/// <summary>
		/// The element must come from the latest built object of that side, because its id is
		/// looked up without translating renumbered ids.
		/// </summary>
		internal IDiffItem GetDiffItem(ISFCElement sfcElement, bool bLeft, out AcceptState acceptState, out int nIndex)
		{
			nIndex = -1;
			nIndex = bLeft ? GetLeftDiffIndex(sfcElement.Id, false) : GetRightDiffIndex(sfcElement.Id, false);
			Debug.Assert(-1 != nIndex);
			IDiffItem diffItem = _diffItems[nIndex];
			acceptState = _acceptStates[nIndex];

			// For a MacroStart line, a new item pairing the two macros themselves is returned
			// instead of their tags, keeping the line's diff state.
			if (diffItem.LeftItem is SFCTag && (diffItem.LeftItem as SFCTag).TagType == SFCTagType.MacroStart)
			{
				// external macros are handeled like tags!
				// return real difference items to display correctly in dialog:
				// in navigator there would be no difference ($DIFF), only in dialog window for merge/options

				SFCTag tagLeft = diffItem.LeftItem as SFCTag;
				SFCTag tagRight = diffItem.RightItem as SFCTag;

				Debug.Assert(null != tagRight);
				Debug.Assert(tagRight.TagType == SFCTagType.MacroStart);

				return new SFCDiffItem(tagLeft.Element, tagRight.Element, diffItem.DiffState);
			}

			return diffItem;
		}

		/// <summary>
		/// Writes the merged result into implObj, replacing its root content. Each line's accept
		/// state picks what is appended, and ids are recorded in the left-side maps.
		/// </summary>
		internal void ResultingObject(ISFCImplementationObject implObj)
		{
			LStack<ISFCElement> stackElements = new LStack<ISFCElement>();

			_dictIdToIndexLeft = new LDictionary<long, int>();
			_changedLeft = new LDictionary<long, long>();

			RemoveSegmentContent(implObj.Root);

			int nIndex = 0;
			stackElements.Push(implObj.Root);

			LList<long> externalMacrosToRemove = new LList<long>();
			while (nIndex < _diffItems.Length)
			{
				ISFCElement sfcToAdd = null;
				ISFCElement sfcProcessed = null;

				IDiffItem diffItem = _diffItems[nIndex];
				AcceptState acceptState = _acceptStates[nIndex];
			
				// By default the left item is taken. A line whose accept state is neither
				// LeftSource nor RightSource keeps this default, because the switch has no default
				// case.
				sfcToAdd = diffItem.LeftItem as ISFCElement;
				sfcProcessed = diffItem.RightItem as ISFCElement;

				switch (acceptState)
				{
						case AcceptState.LeftSource:
						// Under LeftSource, a right-only line adds nothing, except that its branch
						// and segment tags are taken from the right item.
						if (diffItem.DiffState == DiffState.LeftExclusive)
						{
							if (sfcToAdd is SFCTag &&
							    ((sfcToAdd as SFCTag).TagType == SFCTagType.BranchStart ||
							     (sfcToAdd as SFCTag).TagType == SFCTagType.BranchSegmentStart ||
							     (sfcToAdd as SFCTag).TagType == SFCTagType.BranchEnd ||
							     (sfcToAdd as SFCTag).TagType == SFCTagType.BranchSegmentEnd))
							{
								sfcToAdd = sfcProcessed;
							}
							else
							{
								sfcToAdd = null;
							}
						}
						break;
					case AcceptState.RightSource:
						// Under RightSource, a left-only line drops its elements but keeps its
						// branch and segment tags and its macro start and end tags. Kept macros
						// are noted for removal after the loop. Every other line under RightSource
						// takes its right item.
						if (diffItem.DiffState == DiffState.RightExclusive)
						{
							if (sfcToAdd is SFCTag &&
							    ((sfcToAdd as SFCTag).TagType == SFCTagType.BranchStart ||
							     (sfcToAdd as SFCTag).TagType == SFCTagType.BranchSegmentStart ||
							     (sfcToAdd as SFCTag).TagType == SFCTagType.BranchEnd ||
							     (sfcToAdd as SFCTag).TagType == SFCTagType.BranchSegmentEnd))
							{
							}
							else
							{
								if (sfcToAdd is SFCTag && (sfcToAdd as SFCTag).TagType == SFCTagType.MacroStart)
								{
									// The macro is still built so that its MacroEnd pop stays
									// paired with a push, and is removed after the loop.
									externalMacrosToRemove.Add((sfcToAdd as SFCTag).Element.Id);
								}
								else if (!(sfcToAdd is SFCTag && (sfcToAdd as SFCTag).TagType == SFCTagType.MacroEnd))
								{
									sfcToAdd = null;
								}
							}
						}
						else
						{
							sfcToAdd = sfcProcessed;
						}
						break;
				}

				if (null != sfcToAdd)
				{
					if (sfcToAdd is SFCTag)
					{
						SFCTag sfcTag = sfcToAdd as SFCTag;
						if (sfcTag.TagType == SFCTagType.MacroStart)
						{
							ISFCMacro sfcMacro = (sfcTag.Element as ISFCMacro).Clone() as ISFCMacro;
							ISFCSegment sfcChildSegment = sfcMacro.GetSegment();
							Debug.Assert(null != sfcChildSegment);
							RemoveSegmentContent(sfcChildSegment);
							AppendElement(stackElements.Peek() as ISFCSegment, sfcMacro, nIndex, true);
							stackElements.Push(sfcChildSegment);
						}
						else if (sfcTag.TagType == SFCTagType.MacroEnd)
						{
							stackElements.Pop();
						}
						else if (sfcTag.TagType == SFCTagType.BranchStart)
						{
							ISFCBranch sfcBranch = (sfcTag.Element as ISFCBranch).Clone() as ISFCBranch;
							RemoveSegments(sfcBranch);
							AppendElement(stackElements.Peek() as ISFCSegment, sfcBranch, nIndex, true);
							stackElements.Push(sfcBranch);
						}
						else if (sfcTag.TagType == SFCTagType.BranchEnd)
						{
							Debug.Assert(stackElements.Peek() is ISFCBranch);
							stackElements.Pop();
						}
						else if (sfcTag.TagType == SFCTagType.BranchSegmentStart)
						{
							int nSegmentIndex = sfcTag.Index;
							Debug.Assert(stackElements.Peek() is ISFCBranch);

							ISFCSegment sfcSegment = (sfcTag.Element as ISFCSegment).Clone() as ISFCSegment;
							RemoveSegmentContent(sfcSegment);
							AppendSegment(stackElements.Peek() as ISFCBranch, sfcSegment, nIndex, true);
							stackElements.Push(sfcSegment);
						}
						else if (sfcTag.TagType == SFCTagType.BranchSegmentEnd)
						{
							stackElements.Pop();
						}
					}
					else if (sfcToAdd is ISFCStep)
					{
						ISFCStep sfcStep = sfcToAdd.Clone() as ISFCStep;
						RemoveActionAssociations(sfcStep);

						AppendElement(stackElements.Peek() as ISFCSegment, sfcStep, nIndex, true);
					}
					else if (sfcToAdd is ISFCActionAssociation)
					{
						ISFCSegment sfcSegment = stackElements.Peek() as ISFCSegment;
						Debug.Assert(null != sfcSegment);
						// Unlike CreateVirtualSFCImplObj, the step must be the very last element
						// of the current segment.
						ISFCStep sfcStep = sfcSegment.GetElement(sfcSegment.ElementCount - 1) as ISFCStep;
						Debug.Assert(null != sfcStep);

						AppendActionAssociation(sfcStep, sfcToAdd.Clone() as ISFCActionAssociation, nIndex, true);
					}
					else
					{
						ISFCElement sfcElementClone = sfcToAdd.Clone() as ISFCElement;
						AppendElement(stackElements.Peek() as ISFCSegment, sfcElementClone as ISFCSegmentElement, nIndex, true);
					}
				}
				nIndex++;
			}
			// remove temporary inserted external macros:
			for (int i = externalMacrosToRemove.Count - 1; i >= 0; i--)
			{
				long id = externalMacrosToRemove[i];
				ISFCMacro sfcMacro = implObj.FindItem(id) as ISFCMacro;
				(implObj.FindItem(sfcMacro.IdParent) as ISFCSegment).Remove(sfcMacro);
			}

			// often sfc-elements with the segmentstart/segmentend tag flags are obsolete,
			// but can be important for handling in the diff-algorithm
			// (for example diff-items lower in the hierarchy (parent: SFCStep)
			SFCCleaner sfcCleaner = new SFCCleaner(null);
			implObj.Root.Accept(sfcCleaner);
		}

		/// <summary>
		/// Translates an original left-side id into the id it received in the latest left build.
		/// Ids that were not renumbered come back unchanged.
		/// </summary>
		internal long GetLeftElementId(long id)
		{
			long idElement;
			if (_changedLeft.TryGetValue(id, out idElement))
			{
				return idElement;
			}
			return id;
		}

		/// <summary>
		/// Right-side counterpart of GetLeftElementId, reading _changedRight, which only
		/// CreateVirtualSFCImplObj fills.
		/// </summary>
		internal long GetRightElementId(long id)
		{
			long idElement;
			if (_changedRight.TryGetValue(id, out idElement))
			{
				return idElement;
			}
			return id;
		}

		#endregion Methods

		//--------------------------------------------------------------------------
		//----- Local Variables
		//--------------------------------------------------------------------------
		#region Local Variables
		// ===== general members =====

		private IDiffItem[] _diffItems;
		/// <summary>
		/// One accept state per entry of _diffItems, at the same index and with the same length
		/// after each Calculate.
		/// </summary>
		private AcceptState[] _acceptStates;
		/// <summary>
		/// Maps an element id in the latest left build to the virtual line it came from.
		/// </summary>
		private LDictionary<long, int> _dictIdToIndexLeft;
		private LDictionary<long, int> _dictIdToIndexRight;

		// ===== fixed objects =====
		private bool _bIgnoreWhitespace;
		/// <summary>
		/// Passed unchanged to every diff-engine comparison together with the whitespace flag.
		/// </summary>
		private bool _bIgnoreComments;
		private bool _bOpposeChanges;

		// ===== variable ojects =====
		private LDictionary<long, long> _changedLeft;
		/// <summary>
		/// Maps original right-side ids to the ids they received when appended in the latest right
		/// build.
		/// </summary>
		private LDictionary<long, long> _changedRight;

		// ===== statistic =====
		private int _nAdditionsCount;
		/// <summary>
		/// Lines whose DiffState is LeftExclusive, counted under the same tag rules as the other
		/// two counters.
		/// </summary>
		private int _nDeletionsCount;
		private int _nChangesCount;
		#endregion Local Variables
	}
}
