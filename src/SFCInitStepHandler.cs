/*
 * Walks an SFC in element order, going into branches and macros, and for each step reached either
 * rewrites or reads its init-step flag, depending on the mode. SetFirst makes the first step
 * visited the init step and clears the flag on every later one. Clear resets each set flag.
 * Contains only reports, through ContainsInit, whether a step other than the skipped one is marked
 * init. Flag changes go through the editor as ChangeAttributeAction calls, so SetFirst and Clear
 * need a non-null editor.
 */
using System;
using System.Diagnostics;

using PELTELOR.ElreVia;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.SFCEditor;

namespace PELTELOR.ElreVia.SFCEditor
{	internal class SFCInitStepHandler : ISFCElementVisitor
	{
		private SFCEditor _editor;
		private SFCInitStepMode _mode;
		/// <summary>
		/// True only until the first step has been visited; the end of VisitStep clears it in every
		/// mode.
		/// </summary>
		private bool _bFirstStep = true;
		private bool _bInitStep;
		private ISFCStep _sfcStepToSkip;

		public SFCInitStepHandler(SFCEditor editor, SFCInitStepMode mode, ISFCStep sfcStepToSkip = null)
		{
			_mode = mode;
			_editor = editor;
			_sfcStepToSkip = sfcStepToSkip;
		}

		public bool ContainsInit
		{
			get
			{
				return _bInitStep;
			}
		}

		public void VisitSegment(ISFCSegment sfcsegment)
		{
			for (int i = 0; i < sfcsegment.ElementCount; i++)
				sfcsegment.GetElement(i).Accept(this);			
		}


		public void VisitBranch(ISFCBranch sfcbranch)
		{			
			for (int i = 0; i < sfcbranch.SegmentCount; i++)
				sfcbranch.GetSegment(i).Accept(this);
		}

		public void VisitTransition(ISFCTransition sfctrans)
		{
		}

		public void VisitJump(ISFCJump sfcjump)
		{
		}

		public void VisitStep(ISFCStep sfcstep)
		{
			if (_mode == SFCInitStepMode.SetFirst)
			{
				// revise the flag in any case
				if (sfcstep.InitStep != _bFirstStep)
				{
					ISFCAttribute init = sfcstep.GetAttribute(Common.GUID_ATTRIBUTE_INITSTEP);
					Debug.Assert(init != null);			
					// The value is written as "TRUE" or "FALSE", from bool.ToString upper-cased.
					// Only steps whose flag differs from the wanted one get an action.
					_editor.PerformAction(new ChangeAttributeAction(_editor, init.Id, _bFirstStep.ToString().ToUpperInvariant(), false));					
				}
			}
			else if (_mode == SFCInitStepMode.Clear)
			{
				if (sfcstep.InitStep == true)
				{
					ISFCAttribute init = sfcstep.GetAttribute(Common.GUID_ATTRIBUTE_INITSTEP);
					Debug.Assert(init != null);			
					_editor.PerformAction(new ChangeAttributeAction(_editor, init.Id, false.ToString().ToUpperInvariant(), false));					
				}
			}
			else if (_mode == SFCInitStepMode.Contains)
			{
				if (!_bInitStep)
				{
					// Once a flag is found set, later steps are not read, so the first init step
					// found fixes the result.
					if (_sfcStepToSkip == null || _sfcStepToSkip.Id != sfcstep.Id)
						_bInitStep = sfcstep.InitStep;
				}
			}

			_bFirstStep = false;
		}

		public void VisitActionAssociation(ISFCActionAssociation sfcaa)
		{
			// nothing to do here
		}

		public void VisitMacro(ISFCMacro sfcmacro)
		{
			sfcmacro.GetSegment().Accept(this);
		}
	}
}
