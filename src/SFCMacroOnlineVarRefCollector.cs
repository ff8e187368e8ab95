/*
 * Sets up online watches for the steps inside a macro so that the macro cell can show them.
 * Walking the macro's segment, its branches and nested macros, each step yields the variable
 * instancePath.<neutral step name>._x, which is resolved through the language model. If the
 * variable has address info and is not constant, it is watched. The watch is tagged with the macro
 * cell, stored in it, and hooked to the given change handler. Transitions, jumps and action
 * associations add nothing.
 */
using PELTELOR.ElreVia;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.SFCObject;

namespace PELTELOR.ElreVia.SFCEditor
{	internal class SFCMacroOnlineVarRefCollector : ISFCElementVisitor
	{
		private SFCMacroCell _macroCell;
		private string _stInstancePath;
		private OnlineVarRefEventHandler _ehVarRef;
		private SFCGfxAdapter _adapter;

		public SFCMacroOnlineVarRefCollector(SFCMacroCell macroCell, string stInstancePath, OnlineVarRefEventHandler ehVarRef, SFCGfxAdapter adapter)
		{
			_macroCell = macroCell;
			_stInstancePath = stInstancePath;
			_ehVarRef = ehVarRef;
			_adapter = adapter;
		}

		private void AddMonitoring(SFCMacroCell cell, string stVariable)
		{
			// A null instance path leaves nothing to resolve against, so no watch is made.
			if (_stInstancePath == null)
				return;

			// Example: path "PLC.Prg" and variable "S1._x" give "PLC.Prg.S1._x".
			string stName = _stInstancePath + "." + stVariable;

			IVarRef varRef = APEnvironment.LanguageModelMgr.GetVarReference(stName);

			if (varRef.AddressInfo == null || varRef.GetFlag(VarRefFlag.Constant))
				return;

			// A watch that is not an IOnlineVarRef2 is dropped.
			IOnlineVarRef2 ovr = APEnvironment.OnlineMgr.CreateWatch(varRef) as IOnlineVarRef2;
			if (ovr != null)
			{
				ovr.Tag = cell;
				cell.AddOnlineVarRef(ovr);
				if (_ehVarRef != null)
					ovr.Changed += _ehVarRef;
			}
		}

		public void VisitSegment(ISFCSegment sfcsegment)
		{
			for (int i = 0; i < sfcsegment.ElementCount; i++)
				sfcsegment.GetElement(i).Accept(this);
		}

		public void VisitBranch(ISFCBranch sfcbranch)
		{
			for (int i = 0; i < sfcbranch.Count; i++)
				sfcbranch.GetSegment(i).Accept(this);
		}

		public void VisitTransition(ISFCTransition sfctrans)
		{
			// no chance to watch a transition variable
		}

		public void VisitJump(ISFCJump sfcjump)
		{
			// no chance to watch a label variable
		}

		public void VisitStep(ISFCStep sfcstep)
		{
			AddMonitoring(_macroCell, _adapter.GetNeutralString(sfcstep, sfcstep.VariableName) + "._x");
		}

		public void VisitActionAssociation(ISFCActionAssociation sfcaa)
		{
		}

		public void VisitMacro(ISFCMacro sfcmacro)
		{
			sfcmacro.GetSegment().Accept(this);
		}
	}
}
