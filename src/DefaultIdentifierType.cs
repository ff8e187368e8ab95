namespace PELTELOR.ElreVia.SFCEditor
{
    /// <summary>
    /// An enumeration describing the AlternativeIdentifier type
    /// </summary>
    internal enum DefaultIdentifierType
    {
        /// <summary>
        /// Name for Parallel branch
        /// </summary>
        Branch,
        /// <summary>
        /// Name for macro
        /// </summary>
        Macro,
        /// <summary>
        /// Name for step
        /// </summary>
        Step,
        /// <summary>
        /// Name for Transitition
        /// </summary>
        Transition
    }
}
