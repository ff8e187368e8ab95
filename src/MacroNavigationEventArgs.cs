using System;
using PELTELOR.ElreVia.SFCObject;

namespace PELTELOR.ElreVia.SFCEditor
{
    /// <summary>
    /// Delegate ref. Change Navigation Point
    /// </summary>
    /// <param name="sender">The SFCViewer.</param>
    /// <param name="e">The arguments event.</param>
    public delegate void MacroNavigationEventHandler(Object sender, MacroNavigationEventArgs e);
}
