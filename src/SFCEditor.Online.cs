using System;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Printing;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.SFCObject;

namespace PELTELOR.ElreVia.SFCEditor
{
	/// <summary>
	/// The online part of the chart editor (the host switches it to and from online state, the
	/// active state of a step can be toggled) and its printing.
	/// </summary>
	public partial class SFCEditor : IOnlineStateEditor, IPrintableEditor
	{
		#region online

		/// <summary>
		/// The online state the host sets at login and logout: the cells are made and laid out
		/// again, online with watches of the instance's variables.
		/// </summary>
		OnlineState IOnlineStateEditor.OnlineState
		{
			get { return _onlineState; }
			set
			{
				_adapter.EndEdit(true);
				_onlineState = value ?? new OnlineState();
				if (_bObjectLoaded)
				{
					RefreshEditorContent(true);
				}
			}
		}

		/// <summary>
		/// True if one step is selected and its active flag can be written in the instance shown.
		/// </summary>
		public bool CanToggleSelectedStepActive()
		{
			IVarRef varRefActive;
			IVarRef varRefCycle;
			return GetSelectedStepFlags(out varRefActive, out varRefCycle);
		}

		/// <summary>
		/// Toggles the active state of the selected step: its flag (and the flag of the cycle
		/// before, which the chart shows) gets the opposite of the value shown.
		/// </summary>
		public void ToggleSelectedStepActive()
		{
			IVarRef varRefActive;
			IVarRef varRefCycle;
			if (!GetSelectedStepFlags(out varRefActive, out varRefCycle))
			{
				return;
			}
			IOnlineVarRef watch = APEnvironment.OnlineMgr.CreateWatch(varRefCycle);
			bool bActive = watch.State == VarRefState.OK && watch.Value is bool && (bool)watch.Value;
			APEnvironment.OnlineMgr.SetValue(varRefActive, !bActive);
			APEnvironment.OnlineMgr.SetValue(varRefCycle, !bActive);
		}

		/// <summary>
		/// The references of the active flags (".x" and "._x") of the one selected step in the
		/// instance shown; false offline, for no or several selected steps, or where they do not
		/// resolve.
		/// </summary>
		private bool GetSelectedStepFlags(out IVarRef varRefActive, out IVarRef varRefCycle)
		{
			varRefActive = null;
			varRefCycle = null;
			ISFCStep step = IsOnline() ? SelectedStep : null;
			if (step == null)
			{
				return false;
			}
			string stStep = _onlineState.InstancePath + "." + _adapter.GetNeutralString(step, step.VariableName);
			varRefActive = APEnvironment.LanguageModelMgr.GetVarReference(stStep + ".x");
			varRefCycle = APEnvironment.LanguageModelMgr.GetVarReference(stStep + "._x");
			return varRefActive.AddressInfo != null && varRefCycle.AddressInfo != null;
		}

		#endregion

		#region printing

		/// <summary>
		/// A painter of the whole chart, macro bodies expanded, on cells of its own: a print-mode
		/// adapter on a control of its own, so the screen's cells stay as they are.
		/// </summary>
		public IPrintPainterEx CreatePrintPainter()
		{
			SFCGfxAdapter printAdapter = new SFCGfxAdapter(new GfxEdControl(), true);
			printAdapter.SetObject(ProjectHandle, ObjectGuid, GetImplementationObject(false));
			return new SFCPrintPainter(printAdapter, this);
		}

		#endregion
	}
}
