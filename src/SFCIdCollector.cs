/*
 * Collects the ids of an SFC subtree into Ids in depth-first order, with each parent before its
 * children. Branches, segments and steps recurse into their segments, elements and action
 * associations; macros, transitions and jumps do not recurse. Attribute ids are added only when
 * bWithAttributes is true and bElementsOnly is false.
 */
using PELTELOR.ElreVia;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.SFCEditor;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.SFCEditor
{	internal class SFCIdCollector : ISFCElementVisitor
	{
		/// <summary>
		/// Nothing in this class clears the list, so a second walk with the same collector appends
		/// to the first result.
		/// </summary>
		private LList<long> _alIds = new LList<long>();
		private bool _bWithAttributes;
		private bool _bElementsOnly;

		public SFCIdCollector(bool bElementsOnly, bool bWithAttributes)
		{
			_bWithAttributes = bWithAttributes;
			_bElementsOnly = bElementsOnly;
		}

		public LList<long> Ids
		{
			get
			{
				return _alIds;
			}
		}

		private void Process(ISFCItem sfcitem)
		{
			_alIds.Add(sfcitem.Id);
		}

		/// <summary>
		/// A null attribute array adds nothing.
		/// </summary>
		private void Process(ISFCAttribute[] attributes)
		{
			if (_bWithAttributes && attributes != null)
				foreach (ISFCAttribute attribute in attributes)
					Process(attribute);
		}

		public void VisitBranch(ISFCBranch sfcbranch)
		{
			Process(sfcbranch);
			if(!_bElementsOnly)
				Process(sfcbranch.Attributes);
		
			for(int i = 0; i < sfcbranch.SegmentCount; i++)
				sfcbranch.GetSegment(i).Accept(this);
		}

		public void VisitTransition(ISFCTransition sfctrans)
		{
			Process(sfctrans);
			if (!_bElementsOnly)
				Process(sfctrans.Attributes);
		}

		public void VisitSegment(ISFCSegment sfcsegment)
		{
			Process(sfcsegment);
			if (!_bElementsOnly)
				Process(sfcsegment.Attributes);
			for(int i = 0; i < sfcsegment.ElementCount; i++)
				sfcsegment.GetElement(i).Accept(this);
		}

		public void VisitStep(ISFCStep sfcstep)
		{
			Process(sfcstep);
			if (!_bElementsOnly)
				Process(sfcstep.Attributes);
			for(int i = 0; i < sfcstep.ActionCount; i++)
				sfcstep.GetActionAssociation(i).Accept(this);
		}

		public void VisitActionAssociation(ISFCActionAssociation sfcaa)
		{
			Process(sfcaa);
			if (!_bElementsOnly)
				Process(sfcaa.Attributes);
		}

		public void VisitJump(ISFCJump sfcjump)
		{
			Process(sfcjump);
			if (!_bElementsOnly)
				Process(sfcjump.Attributes);
		}

		public void VisitMacro(ISFCMacro sfcmacro)
		{
			Process(sfcmacro);
			if (!_bElementsOnly)
				Process(sfcmacro.Attributes);
		}
	}
}
