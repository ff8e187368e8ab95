/*
 * Prunes an SFC tree in place so that only elements whose ids are in the list remain. Segments,
 * branches and kept steps become the current parent while their children are visited from last to
 * first, so removing a child does not shift the indexes still to be visited. Unlisted transitions,
 * jumps, macros, action associations and steps are removed from that parent. Branches and segments
 * are not removed themselves; a listed branch is kept whole without visiting it, and an element
 * reached with no parent set stays in place.
 */
using System.Collections.Generic;

using PELTELOR.ElreVia;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.SFCEditor;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.SFCEditor
{	internal class SFCRemoveUnselected : ISFCElementVisitor
	{
		private LList<long> _llSelected;
		private ISFCContainer _parent;

		/// <summary>
		/// Keeps the elements of the ids given (those the editor's Delete counts as selected).
		/// </summary>
		public SFCRemoveUnselected(LList<long> llSelected)
		{
			_llSelected = llSelected;
		}

		public void VisitSegment(ISFCSegment sfcsegment)
		{
			ISFCContainer parentTemp = _parent;			
			_parent = sfcsegment;
			for(int i = sfcsegment.ElementCount-1; i >= 0; i--)
				sfcsegment.GetElement(i).Accept(this);
			_parent = parentTemp;
		}

		public void VisitBranch(ISFCBranch sfcbranch)
		{
			ISFCContainer parentTemp = _parent;			
			_parent = sfcbranch;
			if (!_llSelected.Contains(sfcbranch.Id))
			{				
				for(int i = sfcbranch.SegmentCount-1; i >= 0; i--)
					sfcbranch.GetSegment(i).Accept(this);
			}
			_parent = parentTemp;			
		}

		public void VisitTransition(ISFCTransition sfctrans)
		{
			if (!_llSelected.Contains(sfctrans.Id))
				if (_parent != null)
					_parent.Remove(sfctrans);			
		}

		public void VisitJump(ISFCJump sfcjump)
		{
			if (!_llSelected.Contains(sfcjump.Id))
				if (_parent != null)
					_parent.Remove(sfcjump);
		}

		public void VisitStep(ISFCStep sfcstep)
		{
			if (!_llSelected.Contains(sfcstep.Id))
			{
				if (_parent != null)
					_parent.Remove(sfcstep);
			}
			else
			{
				ISFCContainer parentTemp = _parent;			
				_parent = sfcstep;
				// A listed step keeps only those of its action associations that are listed as
				// well.
				for(int i = sfcstep.ActionCount-1; i >= 0; i--)
					sfcstep.GetActionAssociation(i).Accept(this);
				_parent = parentTemp;			
			}
		}

		public void VisitActionAssociation(ISFCActionAssociation sfcaa)
		{
			if (!_llSelected.Contains(sfcaa.Id))
				if (_parent != null)
					_parent.Remove(sfcaa);
		}

		public void VisitMacro(ISFCMacro sfcmacro)
		{
			if (!_llSelected.Contains(sfcmacro.Id))
				if (_parent != null)
					_parent.Remove(sfcmacro);
		}
	}
}
