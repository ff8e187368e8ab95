/*
 * Decides whether segments end only in jumps. A segment checks just its last element, and a branch
 * checks each of its segments. An empty segment, or a last element that is a step, transition,
 * macro or action association, clears IsJump.
 */
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.SFCEditor;

namespace PELTELOR.ElreVia.SFCEditor
{	internal class SFCVirtualJumpFinder : ISFCElementVisitor
	{
		/// <summary>
		/// Starts true and is only ever cleared, so a branch with no segments leaves it true and an
		/// instance serves one check.
		/// </summary>
		private bool _bJump = true;

		public bool IsJump
		{
			get
			{
				return _bJump;
			}
		}

		public void VisitSegment(ISFCSegment sfcsegment)
		{
			if (sfcsegment.Count > 0)
				sfcsegment.Get(sfcsegment.Count - 1).Accept(this);
			else
				_bJump = false;
		}

		public void VisitTransition(ISFCTransition sfctrans)
		{
			_bJump = false;
		}

		public void VisitStep(ISFCStep sfcstep)
		{
			_bJump = false;			
		}

		public void VisitBranch(ISFCBranch sfcbranch)
		{
			for (int i = 0; i < sfcbranch.SegmentCount; i++ )
				sfcbranch.GetSegment(i).Accept(this);
		}

		public void VisitJump(ISFCJump sfcjump)
		{
			// we're fine here
		}

		public void VisitMacro(ISFCMacro sfcmacro)
		{
			_bJump = false;			
		}

		public void VisitActionAssociation(ISFCActionAssociation sfcaa)
		{
			_bJump = false;			
		}
	}
}
