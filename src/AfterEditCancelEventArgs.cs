using System;

namespace PELTELOR.ElreVia.SFCEditor
{
    /// <summary>
    /// Delegate called after the edit was cancled by ESC during inplace editing.
    /// </summary>
    /// <param name="sender">The SFCEditor.</param>
    /// <param name="e">The arguments event.</param>
    public delegate void AfterEditCancelEventHandler(Object sender, AfterEditCancelEventArgs e);

    /// <summary>
    /// Carries the text accepted by an in-place edit; a handler sets Cancel to reject it and keep
    /// the editor open.
    /// </summary>
    public class AfterEditCancelEventArgs : System.ComponentModel.CancelEventArgs
    {
        private string _stNewText;

        /// <summary>
        /// Creates the arguments for the accepted text.
        /// </summary>
        public AfterEditCancelEventArgs(string stNewText)
        {
            _stNewText = stNewText;
        }

        /// <summary>
        /// The accepted text.
        /// </summary>
        public string NewText
        {
            get { return _stNewText; }
        }
    }
}
