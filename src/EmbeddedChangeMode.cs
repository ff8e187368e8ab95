namespace PELTELOR.ElreVia.SFCEditor
{
    /// <summary>
    /// The change mode for <see cref="PELTELOR.ElreVia.SFCEditor.SFCEditor.ChangeSelectedEmbeddedStatus"/>
    /// </summary>
    internal enum EmbeddedChangeMode
    {
        /// <summary>
        /// Set the embedded state
        /// </summary>
        Set,
        /// <summary>
        /// Remove the embedded state
        /// </summary>
        Remove,
        /// <summary>
        /// Toggle the embedded state
        /// </summary>
        Toggle
    }
}
