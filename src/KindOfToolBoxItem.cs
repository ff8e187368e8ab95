namespace PELTELOR.ElreVia.SFCEditor
{
    /// <summary>
    /// An enumeration describing the item type
    /// </summary>
    public enum KindOfToolBoxItem
    {
        /// <summary>
        /// No known item type
        /// </summary>
        None,
        /// <summary>
        /// Step Box
        /// </summary>
        Step,
        /// <summary>
        /// Transition Box
        /// </summary>
        Transition,
        /// <summary>
        /// Action Box
        /// </summary>
        Action,
        /// <summary>
        /// Macro Box
        /// </summary>
        Macro,
        /// <summary>
        /// Jump Box
        /// </summary>
        Jump,
        /// <summary>
        /// Branch Box
        /// </summary>
        Branch,
        /// <summary>
        /// Nested Box
        /// </summary>
        Nested,
        /// <summary>
        /// Jump to return Box
        /// </summary>
        JumpToReturn,
        /// <summary>
        /// Step with transition Box
        /// </summary>
        StepTransition
    }
}
