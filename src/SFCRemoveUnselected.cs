using System.Collections.Generic;

using PELTELOR.ElreVia;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.SFCEditor;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.SFCEditor
{	internal class SFCRemoveUnselected : ISFCElementVisitor
	{
		private SFCGfxAdapter _adapter;
		private ISFCContainer _parent;

		public SFCRemoveUnselected(SFCGfxAdapter adapter)
		{
			_adapter = adapter;
		}

		public void VisitSegment(ISFCSegment sfcsegment)
		{
			ISFCContainer parentTemp = _parent;			
			_parent = sfcsegment;
			for(int i = sfcsegment.ElementCount-1; i >= 0; i--)
				sfcsegment.GetElement(i).Accept(this);
			_parent = parentTemp;
		}

		/// <summary>
		/// A selected branch is kept whole, with all its children; an unselected one only keeps its
		/// selected descendants.
		/// </summary>
		public void VisitBranch(ISFCBranch sfcbranch)
		{
			ISFCContainer parentTemp = _parent;			
			_parent = sfcbranch;
			GfxCell cell = _adapter.GetCell(sfcbranch.Id, 0);
			if (cell == null || !cell.Selected)
			{				
				for(int i = sfcbranch.SegmentCount-1; i >= 0; i--)
					sfcbranch.GetSegment(i).Accept(this);
			}
			_parent = parentTemp;			
		}

		/// <summary>
		/// Elements with no cell count as unselected and are removed.
		/// </summary>
		public void VisitTransition(ISFCTransition sfctrans)
		{
			GfxCell cell = _adapter.GetCell(sfctrans.Id, 0);
			if (cell == null || !cell.Selected)
				if (_parent != null)
					_parent.Remove(sfctrans);			
		}

		public void VisitJump(ISFCJump sfcjump)
		{
			GfxCell cell = _adapter.GetCell(sfcjump.Id, 0);
			if (cell == null || !cell.Selected)
				if (_parent != null)
					_parent.Remove(sfcjump);
		}

		/// <summary>
		/// A kept step is entered as parent so that its unselected action associations are removed
		/// from it.
		/// </summary>
		public void VisitStep(ISFCStep sfcstep)
		{
			GfxCell cell = _adapter.GetCell(sfcstep.Id, 0);
			if (cell == null || !cell.Selected)
			{
				if (_parent != null)
					_parent.Remove(sfcstep);
			}
			else
			{
				ISFCContainer parentTemp = _parent;			
				_parent = sfcstep;
				for(int i = sfcstep.ActionCount-1; i >= 0; i--)
					sfcstep.GetActionAssociation(i).Accept(this);
				_parent = parentTemp;			
			}
		}

		public void VisitActionAssociation(ISFCActionAssociation sfcaa)
		{
			GfxCell cell = _adapter.GetCell(sfcaa.Id, 0);
			if (cell == null || !cell.Selected)
				if (_parent != null)
					_parent.Remove(sfcaa);
		}

		public void VisitMacro(ISFCMacro sfcmacro)
		{
			GfxCell cell = _adapter.GetCell(sfcmacro.Id, 0);
			if (cell == null || !cell.Selected)
				if (_parent != null)
					_parent.Remove(sfcmacro);
		}
	}
}
