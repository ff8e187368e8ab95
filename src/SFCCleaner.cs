using System.Collections.Generic;

using PELTELOR.ElreVia;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.SFCEditor;

namespace PELTELOR.ElreVia.SFCEditor
{	internal class SFCCleaner : ISFCElementVisitor
	{
		private SFCEditor _editor;
		private ISFCContainer _parent;

		public SFCCleaner(SFCEditor editor)
		{
			_editor = editor;
		}
		
		/// <summary>
		/// Children are visited from last to first so that removals do not shift the indices still
		/// to be visited.
		/// </summary>
		public void VisitSegment(ISFCSegment sfcsegment)
		{
			ISFCContainer parentTemp = _parent;			
			_parent = sfcsegment;
			for(int i = sfcsegment.ElementCount-1; i >= 0; i--)
				sfcsegment.GetElement(i).Accept(this);
			// The parent is restored before the checks below, which need the container that holds
			// this segment.
			_parent = parentTemp;

			// a segment containing at least one element will always valid, don't care 
			// a segment with no element is only removed by this visitor when it is part of a 
			// jumping branch
			if (sfcsegment.ElementCount > 0)
				return;
			if (!(_parent is ISFCBranch))
				return;
			ISFCBranch branch = (ISFCBranch)_parent;
			int iSegment = branch.Find(sfcsegment);
			if (iSegment < 0)
				return;

			if (_editor != null)
			{
				_editor.PerformAction(new RemoveElementAction(_editor, sfcsegment.Id, false));				
			}
			else
			{
				branch.RemoveSegment(iSegment);				
			}
		}

		/// <summary>
		/// Segments are cleaned first, so empty ones are already gone when the remaining count is
		/// checked.
		/// </summary>
		public void VisitBranch(ISFCBranch sfcbranch)
		{
			ISFCContainer parentTemp = _parent;			
			_parent = sfcbranch;
			for(int i = sfcbranch.SegmentCount-1; i >= 0; i--)
				sfcbranch.GetSegment(i).Accept(this);
			_parent = parentTemp;
			// we only clean mid, no transition is allowed	
			if (!(_parent is ISFCSegment))
				return;
			ISFCSegment segment = (ISFCSegment)_parent;
			int iBranch = _parent.Find(sfcbranch);
			if (iBranch < 0)
				return;
			// Branches with two or more segments are kept; only zero or one segment triggers the
			// collapse.
			if (sfcbranch.SegmentCount > 1)
				return;
			// if there is only one segment left, we put it on the top of the parent segment and 
			// remove the branch itself
			if (sfcbranch.SegmentCount > 0)
			{
				ISFCSegment child = sfcbranch.GetSegment(0);
				// Elements are moved from last to first, each into the same index iBranch, so
				// their original order is kept in front of the branch.
				for (int i = child.ElementCount-1; i >= 0; i--)
				{
					ISFCSegmentElement element = child.GetElement(i);										
					// With an editor, every change runs through actions so it can be undone;
					// without one, the model is changed directly.
					if (_editor != null)
					{
						_editor.PerformAction(new RemoveElementAction(_editor, element.Id, false));						
						_editor.PerformAction(new InsertElementAction(_editor, segment.Id, iBranch, element, false));
					}
					else
					{
						child.RemoveElement(i);
						segment.InsertElement(iBranch, element);
					}
				}						
			}			
			if (_editor != null)
			{
				_editor.PerformAction(new RemoveElementAction(_editor, sfcbranch.Id, false));
			}
			else
			{
				segment.Remove(sfcbranch);
			}
		}

		public void VisitTransition(ISFCTransition sfctrans)
		{
			// transitions are handled from the steps
		}

		public void VisitJump(ISFCJump sfcjump)
		{
			// jumps are handled from the branches
		}

		public void VisitStep(ISFCStep sfcstep)
		{
			// steps are handled from the branches
		}

		public void VisitActionAssociation(ISFCActionAssociation sfcaa)
		{
		}

		public void VisitMacro(ISFCMacro sfcmacro)
		{
			// macros are handled from the branches
		}
	}
}
