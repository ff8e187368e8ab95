namespace PELTELOR.ElreVia.SFCEditor
{
    /// <summary>
    /// Interface for a cell the may contain modifications.
    /// </summary>
    internal interface IModificationCell
    {
        /// <summary>
        /// Getter/setter for the added state.
        /// </summary>
        bool Added { get; set; }

        /// <summary>
        /// Getter/setter for the deleted state.
        /// </summary>
        bool Deleted { get; set; }

        /// <summary>
        /// Getter/setter for the changed state.
        /// </summary>
        bool Changed { get; set; }

        /// <summary>
        /// Getter/setter for the accepted state.
        /// </summary>
        bool Accepted { get; set; }

        /// <summary>
        /// Getter/setter for the embedded state.
        /// </summary>
        bool Embedded { get; set; }
    }
}
