using System;

namespace PELTELOR.ElreVia.SFCEditor
{
    /// <summary>
    /// Delegate called after the edit was cancled by ESC during inplace editing.
    /// </summary>
    /// <param name="sender">The SFCEditor.</param>
    /// <param name="e">The arguments event.</param>
    public delegate void AfterEditCancelEventHandler(Object sender, AfterEditCancelEventArgs e);
}
