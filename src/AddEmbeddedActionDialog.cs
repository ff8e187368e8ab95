using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.ImplementationObject;

namespace PELTELOR.ElreVia.SFCEditor
{
    public partial class AddEmbeddedActionDialog : Form
    {
        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="bTransition">AddEmbeddedAction should be configured for a transition and not for a step action.</param>
        public AddEmbeddedActionDialog(bool bTransition)
        {
            InitializeComponent();
            // The panel holds exactly this one wizard page. CreateBatchArguments reads it back as
            // Controls[0].
            _panelPage.Controls.Add(new EmbeddedActionWizard(bTransition));
        }

        /// <summary>
        /// Creates the Batch arguments for this wizard.
        /// </summary>
        /// <returns></returns>
        public string[] CreateBatchArguments()
        {
            System.Diagnostics.Debug.Assert(_panelPage.Controls.Count == 1);
            EmbeddedActionWizard wiz = _panelPage.Controls[0] as EmbeddedActionWizard;
            if (wiz != null)
            {
                // The single batch argument is the TypeGuid of the selected language's factory
                // type. Attributes inherited from a base class are not considered.
                object[] attrs = wiz.ImplementationObjectFactory.GetType().GetCustomAttributes(typeof(PELTELOR.ElreVia.Core.Components.TypeGuidAttribute), false);
                if (attrs.Length == 0)
                {
                    throw new ArgumentException("obj is no public type because there is no typeguid attribute", "obj");
                }
                // Runs after the attribute check, so the language option is stored only when an
                // argument can be built.
                wiz.MaybeUpdateLanguage();
                return new string[] { (attrs[0] as PELTELOR.ElreVia.Core.Components.TypeGuidAttribute).Guid.ToString() };
            }
            return null;
        }

        /// <summary>
        /// Initializes the dialog.
        /// </summary>
        /// <param name="stDialogTitle">Caption of the dialog.</param>
        public void Initialize(string stDialogTitle)
        {
            // A null title keeps the caption from the form resources.
            if (stDialogTitle != null)
            {
                this.Text = stDialogTitle;
            }
        }
    }

}
