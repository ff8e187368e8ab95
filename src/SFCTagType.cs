namespace PELTELOR.ElreVia.SFCEditor
{
    /// <summary>
    /// An enumeration describing the Tag type
    /// </summary>
    public enum SFCTagType
    {
        /// <summary>
        /// No tag. The remaining values come in start/end pairs for macros, parallel branches and
        /// branch segments.
        /// </summary>
        None,
        /// <summary>
        /// Start Tag of a macro
        /// </summary>
        MacroStart,
        /// <summary>
        /// End Tag of a macro
        /// </summary>
        MacroEnd,
        /// <summary>
        /// Start Tag of a parallel branch
        /// </summary>
        BranchStart,
        /// <summary>
        /// End Tag of a parallel branch
        /// </summary>
        BranchEnd,
        /// <summary>
        /// Start Tag of a branch segment
        /// </summary>
        BranchSegmentStart,
        /// <summary>
        /// End Tag of a branch segment
        /// </summary>
        BranchSegmentEnd,
    }
}
