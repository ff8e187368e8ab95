namespace PELTELOR.ElreVia.SFCEditor
{
	/// <summary>
	/// How an entry or exit action is added to a step by default; the value is stored as an int
	/// by <see cref="OptionsHelper.StepActionsDefaultInsertionMethod"/>.
	/// </summary>
	internal enum StepActionsInsertionMethod
	{
		/// <summary>
		/// The step names an action object of the POU.
		/// </summary>
		Link,
		/// <summary>
		/// A new action object is embedded for the step.
		/// </summary>
		Embedd,
		/// <summary>
		/// The user chooses on each call, with linking preselected.
		/// </summary>
		InCallDefaultQualifier
	}
}
