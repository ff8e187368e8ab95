namespace PELTELOR.ElreVia.SFCEditor
{
    partial class EmbeddedActionWizard
    {
        private System.Windows.Forms.ComboBox _languageComboBox;
        private System.Windows.Forms.Label _languageLabel;
        private System.ComponentModel.Container components = null;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmbeddedActionWizard));
            this._languageComboBox = new System.Windows.Forms.ComboBox();
            this._languageLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _languageComboBox
            // 
            this._languageComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this._languageComboBox, "_languageComboBox");
            this._languageComboBox.Name = "_languageComboBox";
            this._languageComboBox.Sorted = true;
            // 
            // _languageLabel
            // 
            resources.ApplyResources(this._languageLabel, "_languageLabel");
            this._languageLabel.Name = "_languageLabel";
            // 
            // EmbeddedActionWizard
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._languageComboBox);
            this.Controls.Add(this._languageLabel);
            this.Name = "EmbeddedActionWizard";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
