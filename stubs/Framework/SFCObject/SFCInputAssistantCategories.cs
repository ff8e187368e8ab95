// Stand-in for the absent host framework: the input assistant categories the chart's texts offer.
using System;
using PELTELOR.ElreVia.InputAssistant;

namespace PELTELOR.ElreVia.SFCObject
{
	/// <summary>
	/// Which names fit which text of a chart: a transition condition takes variables, transition objects and
	/// steps; an action association's action takes actions and variables (and its time variables); a step's
	/// main, entry and exit action take actions; a jump's target takes steps.
	/// </summary>
	internal static class SFCInputAssistantCategories
	{
		private static readonly IInputAssistantCategory VARIABLES = new VariablesInputAssistantCategory();
		private static readonly IInputAssistantCategory STEPS = new StepsInputAssistantCategory();
		private static readonly IInputAssistantCategory ACTIONS = new ActionsInputAssistantCategory();
		private static readonly IInputAssistantCategory TRANSITIONS = new TransitionsInputAssistantCategory();

		/// <summary>
		/// The categories for the attribute of the element, or null.
		/// </summary>
		internal static IInputAssistantCategory[] Get(SFCElement element, Guid attributeId)
		{
			if (element is SFCTransition && attributeId == SFCAttributeCatalog.NAME)
				return new[] { VARIABLES, TRANSITIONS, STEPS };
			if (element is SFCActionAssociation && attributeId == SFCAttributeCatalog.NAME)
				return new[] { ACTIONS, VARIABLES };
			if (element is SFCActionAssociation && attributeId == SFCAttributeCatalog.TIME)
				return new[] { VARIABLES };
			if (element is SFCStep && (attributeId == SFCAttributeCatalog.MAINACTION || attributeId == SFCAttributeCatalog.ENTRYACTION || attributeId == SFCAttributeCatalog.EXITACTION))
				return new[] { ACTIONS };
			if (element is SFCJump && attributeId == SFCAttributeCatalog.NAME)
				return new[] { STEPS };
			return null;
		}
	}
}
