namespace PELTELOR.ElreVia.SFCEditor
{
  partial class OptionControl
  {
    // <summary>
    // Erforderliche Designervariable.
    // </summary>
    private System.ComponentModel.IContainer components = null;

    // <summary>
    // Alle verwendeten Ressourcen bereinigen.
    // </summary>
    // <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
    protected override void Dispose( bool disposing )
    {
      if ( disposing && ( components != null ) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    #region Vom Komponenten-Designer generierter Code

    // <summary>
    // Erforderliche Methode für die Designerunterstützung.
    // Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
    // </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionControl));
      this._layoutTabPage = new System.Windows.Forms.TabPage();
      this._groupBoxEmbedded = new System.Windows.Forms.GroupBox();
      this._cbShowEmbeddedObjects = new System.Windows.Forms.CheckBox();
      this._cbShowEmbeddedObjectsInProjectCompare = new System.Windows.Forms.CheckBox();
      this._stepActionGroupBox = new System.Windows.Forms.GroupBox();
      this._comboBoxDefaultInsertionMethod = new System.Windows.Forms.ComboBox();
      this._labelActionRefType = new System.Windows.Forms.Label();
      this._viewFontGroupBox = new System.Windows.Forms.GroupBox();
      this._fontButton = new System.Windows.Forms.Button();
      this._elementsGroupBox = new System.Windows.Forms.GroupBox();
      this._propertyWidthLabel = new System.Windows.Forms.Label();
      this._propertyWidthNumeric = new System.Windows.Forms.NumericUpDown();
      this._actionWidthLabel = new System.Windows.Forms.Label();
      this._stepWidthLabel = new System.Windows.Forms.Label();
      this._qualifierWidthLabel = new System.Windows.Forms.Label();
      this._stepWidthNumeric = new System.Windows.Forms.NumericUpDown();
      this._actionWidthNumeric = new System.Windows.Forms.NumericUpDown();
      this._stepHeightLabel = new System.Windows.Forms.Label();
      this._qualifierWidthNumeric = new System.Windows.Forms.NumericUpDown();
      this._stepHeightNumeric = new System.Windows.Forms.NumericUpDown();
      this.tabControl = new System.Windows.Forms.TabControl();
      this._viewTabPage = new System.Windows.Forms.TabPage();
      this._onlineGroupBox = new System.Windows.Forms.GroupBox();
      this._stepTimeCheckBox = new System.Windows.Forms.CheckBox();
      this._propertiesGroupBox = new System.Windows.Forms.GroupBox();
      this._showPropertiesTreeTableView = new PELTELOR.ElreVia.Controls.Controls.TreeTableView();
      this._fontDialog = new System.Windows.Forms.FontDialog();
      this._layoutTabPage.SuspendLayout();
      this._groupBoxEmbedded.SuspendLayout();
      this._stepActionGroupBox.SuspendLayout();
      this._viewFontGroupBox.SuspendLayout();
      this._elementsGroupBox.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this._propertyWidthNumeric)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._stepWidthNumeric)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._actionWidthNumeric)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._qualifierWidthNumeric)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._stepHeightNumeric)).BeginInit();
      this.tabControl.SuspendLayout();
      this._viewTabPage.SuspendLayout();
      this._onlineGroupBox.SuspendLayout();
      this._propertiesGroupBox.SuspendLayout();
      this.SuspendLayout();
      // 
      // _layoutTabPage
      // 
      this._layoutTabPage.Controls.Add(this._groupBoxEmbedded);
      this._layoutTabPage.Controls.Add(this._stepActionGroupBox);
      this._layoutTabPage.Controls.Add(this._viewFontGroupBox);
      this._layoutTabPage.Controls.Add(this._elementsGroupBox);
      resources.ApplyResources(this._layoutTabPage, "_layoutTabPage");
      this._layoutTabPage.Name = "_layoutTabPage";
      // 
      // _groupBoxEmbedded
      // 
      this._groupBoxEmbedded.Controls.Add(this._cbShowEmbeddedObjectsInProjectCompare);
      this._groupBoxEmbedded.Controls.Add(this._cbShowEmbeddedObjects);
      resources.ApplyResources(this._groupBoxEmbedded, "_groupBoxEmbedded");
      this._groupBoxEmbedded.Name = "_groupBoxEmbedded";
      this._groupBoxEmbedded.TabStop = false;
      // 
      // _cbShowEmbeddedObjects
      // 
      resources.ApplyResources(this._cbShowEmbeddedObjects, "_cbShowEmbeddedObjects");
      this._cbShowEmbeddedObjects.Name = "_cbShowEmbeddedObjects";
      this._cbShowEmbeddedObjects.UseVisualStyleBackColor = true;
      // 
      // _cbShowEmbeddedObjectsInProjectCompare
      // 
      resources.ApplyResources(this._cbShowEmbeddedObjectsInProjectCompare, "_cbShowEmbeddedObjectsInProjectCompare");
      this._cbShowEmbeddedObjectsInProjectCompare.Name = "_cbShowEmbeddedObjectsInProjectCompare";
      this._cbShowEmbeddedObjectsInProjectCompare.UseVisualStyleBackColor = true;
      // 
      // _stepActionGroupBox
      // 
      this._stepActionGroupBox.Controls.Add(this._comboBoxDefaultInsertionMethod);
      this._stepActionGroupBox.Controls.Add(this._labelActionRefType);
      resources.ApplyResources(this._stepActionGroupBox, "_stepActionGroupBox");
      this._stepActionGroupBox.Name = "_stepActionGroupBox";
      this._stepActionGroupBox.TabStop = false;
      // 
      // _comboBoxDefaultInsertionMethod
      // 
      this._comboBoxDefaultInsertionMethod.FormattingEnabled = true;
      this._comboBoxDefaultInsertionMethod.Items.AddRange(new object[] {
            resources.GetString("_comboBoxDefaultInsertionMethod.Items"),
            resources.GetString("_comboBoxDefaultInsertionMethod.Items1"),
            resources.GetString("_comboBoxDefaultInsertionMethod.Items2")});
      resources.ApplyResources(this._comboBoxDefaultInsertionMethod, "_comboBoxDefaultInsertionMethod");
      this._comboBoxDefaultInsertionMethod.Name = "_comboBoxDefaultInsertionMethod";
      // 
      // _labelActionRefType
      // 
      resources.ApplyResources(this._labelActionRefType, "_labelActionRefType");
      this._labelActionRefType.Name = "_labelActionRefType";
      // 
      // _viewFontGroupBox
      // 
      this._viewFontGroupBox.Controls.Add(this._fontButton);
      this._viewFontGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
      resources.ApplyResources(this._viewFontGroupBox, "_viewFontGroupBox");
      this._viewFontGroupBox.Name = "_viewFontGroupBox";
      this._viewFontGroupBox.TabStop = false;
      // 
      // _fontButton
      // 
      this._fontButton.BackColor = System.Drawing.Color.White;
      resources.ApplyResources(this._fontButton, "_fontButton");
      this._fontButton.ForeColor = System.Drawing.Color.Black;
      this._fontButton.Name = "_fontButton";
      this._fontButton.UseVisualStyleBackColor = false;
      this._fontButton.Click += new System.EventHandler(this._fontButton_Click);
      // 
      // _elementsGroupBox
      // 
      this._elementsGroupBox.Controls.Add(this._propertyWidthLabel);
      this._elementsGroupBox.Controls.Add(this._propertyWidthNumeric);
      this._elementsGroupBox.Controls.Add(this._actionWidthLabel);
      this._elementsGroupBox.Controls.Add(this._stepWidthLabel);
      this._elementsGroupBox.Controls.Add(this._qualifierWidthLabel);
      this._elementsGroupBox.Controls.Add(this._stepWidthNumeric);
      this._elementsGroupBox.Controls.Add(this._actionWidthNumeric);
      this._elementsGroupBox.Controls.Add(this._stepHeightLabel);
      this._elementsGroupBox.Controls.Add(this._qualifierWidthNumeric);
      this._elementsGroupBox.Controls.Add(this._stepHeightNumeric);
      this._elementsGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
      resources.ApplyResources(this._elementsGroupBox, "_elementsGroupBox");
      this._elementsGroupBox.Name = "_elementsGroupBox";
      this._elementsGroupBox.TabStop = false;
      // 
      // _propertyWidthLabel
      // 
      this._propertyWidthLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
      resources.ApplyResources(this._propertyWidthLabel, "_propertyWidthLabel");
      this._propertyWidthLabel.Name = "_propertyWidthLabel";
      // 
      // _propertyWidthNumeric
      // 
      resources.ApplyResources(this._propertyWidthNumeric, "_propertyWidthNumeric");
      this._propertyWidthNumeric.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
      this._propertyWidthNumeric.Name = "_propertyWidthNumeric";
      this._propertyWidthNumeric.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
      // 
      // _actionWidthLabel
      // 
      this._actionWidthLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
      resources.ApplyResources(this._actionWidthLabel, "_actionWidthLabel");
      this._actionWidthLabel.Name = "_actionWidthLabel";
      // 
      // _stepWidthLabel
      // 
      this._stepWidthLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
      resources.ApplyResources(this._stepWidthLabel, "_stepWidthLabel");
      this._stepWidthLabel.Name = "_stepWidthLabel";
      // 
      // _qualifierWidthLabel
      // 
      this._qualifierWidthLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
      resources.ApplyResources(this._qualifierWidthLabel, "_qualifierWidthLabel");
      this._qualifierWidthLabel.Name = "_qualifierWidthLabel";
      // 
      // _stepWidthNumeric
      // 
      resources.ApplyResources(this._stepWidthNumeric, "_stepWidthNumeric");
      this._stepWidthNumeric.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
      this._stepWidthNumeric.Name = "_stepWidthNumeric";
      this._stepWidthNumeric.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
      // 
      // _actionWidthNumeric
      // 
      resources.ApplyResources(this._actionWidthNumeric, "_actionWidthNumeric");
      this._actionWidthNumeric.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
      this._actionWidthNumeric.Name = "_actionWidthNumeric";
      this._actionWidthNumeric.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
      // 
      // _stepHeightLabel
      // 
      this._stepHeightLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
      resources.ApplyResources(this._stepHeightLabel, "_stepHeightLabel");
      this._stepHeightLabel.Name = "_stepHeightLabel";
      // 
      // _qualifierWidthNumeric
      // 
      resources.ApplyResources(this._qualifierWidthNumeric, "_qualifierWidthNumeric");
      this._qualifierWidthNumeric.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
      this._qualifierWidthNumeric.Name = "_qualifierWidthNumeric";
      this._qualifierWidthNumeric.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
      // 
      // _stepHeightNumeric
      // 
      resources.ApplyResources(this._stepHeightNumeric, "_stepHeightNumeric");
      this._stepHeightNumeric.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this._stepHeightNumeric.Name = "_stepHeightNumeric";
      this._stepHeightNumeric.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      // 
      // tabControl
      // 
      this.tabControl.Controls.Add(this._layoutTabPage);
      this.tabControl.Controls.Add(this._viewTabPage);
      resources.ApplyResources(this.tabControl, "tabControl");
      this.tabControl.Name = "tabControl";
      this.tabControl.SelectedIndex = 0;
      // 
      // _viewTabPage
      // 
      this._viewTabPage.Controls.Add(this._onlineGroupBox);
      this._viewTabPage.Controls.Add(this._propertiesGroupBox);
      resources.ApplyResources(this._viewTabPage, "_viewTabPage");
      this._viewTabPage.Name = "_viewTabPage";
      // 
      // _onlineGroupBox
      // 
      this._onlineGroupBox.Controls.Add(this._stepTimeCheckBox);
      this._onlineGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
      resources.ApplyResources(this._onlineGroupBox, "_onlineGroupBox");
      this._onlineGroupBox.Name = "_onlineGroupBox";
      this._onlineGroupBox.TabStop = false;
      // 
      // _stepTimeCheckBox
      // 
      resources.ApplyResources(this._stepTimeCheckBox, "_stepTimeCheckBox");
      this._stepTimeCheckBox.Name = "_stepTimeCheckBox";
      this._stepTimeCheckBox.UseVisualStyleBackColor = true;
      // 
      // _propertiesGroupBox
      // 
      this._propertiesGroupBox.Controls.Add(this._showPropertiesTreeTableView);
      this._propertiesGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
      resources.ApplyResources(this._propertiesGroupBox, "_propertiesGroupBox");
      this._propertiesGroupBox.Name = "_propertiesGroupBox";
      this._propertiesGroupBox.TabStop = false;
      // 
      // _showPropertiesTreeTableView
      // 
      this._showPropertiesTreeTableView.AllowColumnReorder = false;
      resources.ApplyResources(this._showPropertiesTreeTableView, "_showPropertiesTreeTableView");
      this._showPropertiesTreeTableView.AutoRestoreSelection = false;
      this._showPropertiesTreeTableView.BackColor = System.Drawing.SystemColors.Window;
      this._showPropertiesTreeTableView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this._showPropertiesTreeTableView.DoNotShrinkColumnsAutomatically = false;
      this._showPropertiesTreeTableView.ForceFocusOnClick = false;
      this._showPropertiesTreeTableView.GridLines = true;
      this._showPropertiesTreeTableView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
      this._showPropertiesTreeTableView.HideSelection = false;
      this._showPropertiesTreeTableView.ImmediateEdit = false;
      this._showPropertiesTreeTableView.Indent = 20;
      this._showPropertiesTreeTableView.KeepColumnWidthsAdjusted = false;
      this._showPropertiesTreeTableView.Model = null;
      this._showPropertiesTreeTableView.MultiSelect = false;
      this._showPropertiesTreeTableView.Name = "_showPropertiesTreeTableView";
      this._showPropertiesTreeTableView.NoSearchStrings = false;
      this._showPropertiesTreeTableView.OnlyWhenFocused = false;
      this._showPropertiesTreeTableView.OpenEditOnDblClk = true;
      this._showPropertiesTreeTableView.ReadOnly = false;
      this._showPropertiesTreeTableView.Scrollable = true;
      this._showPropertiesTreeTableView.ShowLines = true;
      this._showPropertiesTreeTableView.ShowPlusMinus = true;
      this._showPropertiesTreeTableView.ShowRootLines = true;
      this._showPropertiesTreeTableView.ToggleOnDblClk = false;
      // 
      // _fontDialog
      // 
      this._fontDialog.ShowColor = true;
      this._fontDialog.ShowEffects = false;
      // 
      // OptionControl
      // 
      this.Controls.Add(this.tabControl);
      resources.ApplyResources(this, "$this");
      this.Name = "OptionControl";
      this._layoutTabPage.ResumeLayout(false);
      this._groupBoxEmbedded.ResumeLayout(false);
      this._groupBoxEmbedded.PerformLayout();
      this._stepActionGroupBox.ResumeLayout(false);
      this._stepActionGroupBox.PerformLayout();
      this._viewFontGroupBox.ResumeLayout(false);
      this._elementsGroupBox.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this._propertyWidthNumeric)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._stepWidthNumeric)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._actionWidthNumeric)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._qualifierWidthNumeric)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._stepHeightNumeric)).EndInit();
      this.tabControl.ResumeLayout(false);
      this._viewTabPage.ResumeLayout(false);
      this._onlineGroupBox.ResumeLayout(false);
      this._onlineGroupBox.PerformLayout();
      this._propertiesGroupBox.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.NumericUpDown _stepHeightNumeric;
    private System.Windows.Forms.Label _stepWidthLabel;
    private System.Windows.Forms.Label _stepHeightLabel;
    private System.Windows.Forms.Label _actionWidthLabel;
    private System.Windows.Forms.NumericUpDown _stepWidthNumeric;
    private System.Windows.Forms.NumericUpDown _actionWidthNumeric;
    private System.Windows.Forms.TabControl tabControl;
    private System.Windows.Forms.Label _qualifierWidthLabel;
    private System.Windows.Forms.NumericUpDown _qualifierWidthNumeric;
    private System.Windows.Forms.TabPage _layoutTabPage;
    private System.Windows.Forms.TabPage _viewTabPage;
    private System.Windows.Forms.GroupBox _propertiesGroupBox;
    private PELTELOR.ElreVia.Controls.Controls.TreeTableView _showPropertiesTreeTableView;
    private System.Windows.Forms.GroupBox _elementsGroupBox;
    private System.Windows.Forms.Label _propertyWidthLabel;
    private System.Windows.Forms.NumericUpDown _propertyWidthNumeric;
    private System.Windows.Forms.GroupBox _onlineGroupBox;
    private System.Windows.Forms.CheckBox _stepTimeCheckBox;
    private System.Windows.Forms.GroupBox _viewFontGroupBox;
    private System.Windows.Forms.Button _fontButton;
    private System.Windows.Forms.FontDialog _fontDialog;
    private System.Windows.Forms.GroupBox _stepActionGroupBox;
    private System.Windows.Forms.ComboBox _comboBoxDefaultInsertionMethod;
    private System.Windows.Forms.Label _labelActionRefType;
    private System.Windows.Forms.GroupBox _groupBoxEmbedded;
    private System.Windows.Forms.CheckBox _cbShowEmbeddedObjects;
    private System.Windows.Forms.CheckBox _cbShowEmbeddedObjectsInProjectCompare;
  }
}
