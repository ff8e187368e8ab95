namespace PELTELOR.ElreVia.SFCEditor
{
    partial class AddStepActionChoiceControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.RadioButton _radioButtonLink;
        private System.Windows.Forms.CheckBox _checkBoxSetDefault;
        private System.Windows.Forms.RadioButton _radioButtonEmbedd;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddStepActionChoiceControl));
            this._radioButtonLink = new System.Windows.Forms.RadioButton();
            this._checkBoxSetDefault = new System.Windows.Forms.CheckBox();
            this._radioButtonEmbedd = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // _radioButtonLink
            // 
            resources.ApplyResources(this._radioButtonLink, "_radioButtonLink");
            this._radioButtonLink.Checked = true;
            this._radioButtonLink.Name = "_radioButtonLink";
            this._radioButtonLink.TabStop = true;
            this._radioButtonLink.UseVisualStyleBackColor = true;
            // 
            // _checkBoxSetDefault
            // 
            resources.ApplyResources(this._checkBoxSetDefault, "_checkBoxSetDefault");
            this._checkBoxSetDefault.Name = "_checkBoxSetDefault";
            this._checkBoxSetDefault.UseVisualStyleBackColor = true;
            // 
            // _radioButtonEmbedd
            // 
            resources.ApplyResources(this._radioButtonEmbedd, "_radioButtonEmbedd");
            this._radioButtonEmbedd.Name = "_radioButtonEmbedd";
            this._radioButtonEmbedd.UseVisualStyleBackColor = true;
            // 
            // AddStepActionChoiceControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._radioButtonEmbedd);
            this.Controls.Add(this._checkBoxSetDefault);
            this.Controls.Add(this._radioButtonLink);
            this.Name = "AddStepActionChoiceControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
