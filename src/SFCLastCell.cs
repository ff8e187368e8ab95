using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.SFCObject;

namespace PELTELOR.ElreVia.SFCEditor
{
	/// <summary>
	/// ISFCElementVisitor that determines the last cell in an SFC chart
	/// </summary>
	internal class SFCLastCell : ISFCElementVisitor
	{
		#region Fields
		private GfxCell _cell;
		private SFCGfxAdapter _adapter;
		#endregion

		#region Construction
		/// <summary>
		/// Initializes an instance of SFCLastCell
		/// </summary>
		/// <param name="adapter">The underlying gfx adapter</param>
		public SFCLastCell (SFCGfxAdapter adapter)
		{
			_adapter = adapter;
		}
		#endregion

		#region Accessors
		/// <summary>
		/// The last cell, i.e. the one cell in the chart with the maximum bottom
		/// </summary>
		public GfxCell Cell
		{
			get
			{
				return _cell;
			}
		}
		#endregion

		#region Processing
		/// <summary>
		/// A null cell is ignored, so elements without a drawn cell never become the last cell; on
		/// ties the first cell visited is kept.
		/// </summary>
		private void Process (GfxCell cell)
		{
			if (cell != null)
			{
				if (_cell == null || cell.AbsoluteBounds.Bottom > _cell.AbsoluteBounds.Bottom)
					_cell = cell;
			}
		}
		#endregion

		#region ISFCElementVisitor Members

		/// <summary>
		/// The branch cell is weighed before its segments, so elements lower down in any segment
		/// can still replace it.
		/// </summary>
		public void VisitBranch (ISFCBranch sfcbranch)
		{
			Process (_adapter.GetCell (sfcbranch.Id, 0));
			for (int i = 0; i < sfcbranch.SegmentCount; i++)
				sfcbranch.GetSegment (i).Accept (this);
		}

		public void VisitTransition (ISFCTransition sfctrans)
		{
			Process (_adapter.GetCell (sfctrans.Id, 0));
		}

		public void VisitSegment (ISFCSegment sfcsegment)
		{
			for (int i = 0; i < sfcsegment.ElementCount; i++)
				sfcsegment.GetElement (i).Accept (this);
		}

		/// <summary>
		/// Action associations are visited as well, since a step's actions can be drawn below the
		/// step itself.
		/// </summary>
		public void VisitStep (ISFCStep sfcstep)
		{
			Process (_adapter.GetCell (sfcstep.Id, 0));
			for (int i = 0; i < sfcstep.ActionCount; i++)
				sfcstep.GetActionAssociation (i).Accept (this);
		}

		public void VisitActionAssociation (ISFCActionAssociation sfcaa)
		{
			Process (_adapter.GetCell (sfcaa.Id, 0));
		}

		public void VisitJump (ISFCJump sfcjump)
		{
			Process (_adapter.GetCell (sfcjump.Id, 0));
		}

		/// <summary>
		/// Only the macro cell is weighed; elements inside the macro are not visited here.
		/// </summary>
		public void VisitMacro (ISFCMacro sfcmacro)
		{
			Process (_adapter.GetCell (sfcmacro.Id, 0));
		}
		#endregion
	}
}
