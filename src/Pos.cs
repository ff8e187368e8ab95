using System;

namespace PELTELOR.ElreVia.SFCEditor
{
    /// <summary>
    /// The position possibilities for a <see cref="PELTELOR.ElreVia.SFCEditor.SFCEditor"/>.
    /// </summary>
    [Flags]
    public enum Pos
    {
        /// <summary>
        /// Invalid position
        /// </summary>
        None = 0,
        /// <summary>
        /// Step active or not active position
        /// </summary>
        StepEntry = 1,
        /// <summary>
        /// Exit position of a step
        /// </summary>
        StepExit = 2,
        /// <summary>
        /// Active position of a step.
        /// </summary>
        StepActive = 4,
        /// <summary>
        /// The empty action block position of a step.
        /// </summary>
        StepEmptyActionBlock = 8,
        /// <summary>
        /// Position before an action block
        /// </summary>
        ActionBlockBefore = 16,
        /// <summary>
        /// Position after an action block
        /// </summary>
        ActionBlockAfter = 32,
        /// <summary>
        /// Position before an action association.
        /// </summary>
        ActionAssociationBefore = 64,
        /// <summary>
        /// Branch left position
        /// </summary>
        BranchLeft = 128,
        /// <summary>
        /// Branch right position
        /// </summary>
        BranchRight = 256,
        /// <summary>
        /// Before element position
        /// </summary>
        BeforeElement = 512,
        /// <summary>
        /// After element position
        /// </summary>
        AfterElement = 1024,
    }
}
