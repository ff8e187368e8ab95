namespace PELTELOR.ElreVia.SFCEditor
{
    /// <summary>
    /// An enumeration describing the Initializing modes for <see cref="PELTELOR.ElreVia.SFCEditor.SFCEditor.InitSteps"/>
    /// </summary>
    internal enum SFCInitStepMode
    {
        /// <summary>
        /// All initial steps will be reseted.
        /// </summary>
        Clear,
        /// <summary>
        /// The first element will be initialized as initial step if no initial step exists.
        /// </summary>
        SetFirst,
        /// <summary>
        /// The given element will be set as initial step if it is not already initialized.
        /// </summary>
        Contains
    }
}
