/*
 * Flattens an SFC segment into one list by visiting its elements in index order. Each element's
 * Accept dispatches back into the matching Visit method, which appends that element to the shared
 * list.
 */
using System.Diagnostics;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.SFCEditor
{
	/// <summary>
	/// Collects incoming SFC elements into a single LList.
	/// </summary>
	public class SFCElementSeparator : ISFCElementVisitor
	{
		// Private Members
		private ISFCSegment _sfcSegment;
		private LList<ISFCElement> _list;

		public SFCElementSeparator(ISFCSegment sfcSegment)
		{
			_sfcSegment = sfcSegment;
			_list = new LList<ISFCElement>();
		}

		public LList<ISFCElement> Elements
		{
			get { return _list; }
		}

		internal void Process(ISFCElement sfcelement)
		{
			_list.Add(sfcelement);
		}

		#region ISFCElementVisitor Members

		public void VisitSegment(ISFCSegment sfcsegment)
		{
			// The segment itself is never added to the list; only its elements are, through their
			// own Visit methods.
			for (int i = 0; i < sfcsegment.ElementCount; i++)
			{
				ISFCElement element = sfcsegment.GetElement(i);
				element.Accept(this);
			}
		}

		public void VisitTransition(ISFCTransition sfctrans)
		{
			Process(sfctrans);
		}

		public void VisitStep(ISFCStep sfcstep)
		{
			// A step is appended before its action associations, so each association follows its
			// owning step in the list.
			Process(sfcstep);
			for (int i = 0; i < sfcstep.ActionCount; i++)
			{
				ISFCElement element = sfcstep.GetActionAssociation(i);
				element.Accept(this);
			}
		}

		public void VisitBranch(ISFCBranch sfcbranch)
		{
			// A branch becomes a single entry; nothing below it is visited here.
			Process(sfcbranch);
		}

		public void VisitJump(ISFCJump sfcjump)
		{
			Process(sfcjump);
		}

		public void VisitMacro(ISFCMacro sfcmacro)
		{
			Process(sfcmacro);
		}

		public void VisitActionAssociation(ISFCActionAssociation sfcaa)
		{
			Process(sfcaa);
		}

		#endregion
	}
}
