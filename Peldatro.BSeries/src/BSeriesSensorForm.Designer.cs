namespace Peldatro.BSeries
{
    partial class BSeriesSensorForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BSeriesSensorForm));
            this.sensorParamsFLP = new System.Windows.Forms.FlowLayoutPanel();
            this.pSensorNum = new System.Windows.Forms.Panel();
            this.cbSensorNum = new System.Windows.Forms.ComboBox();
            this.lblSensorNum = new System.Windows.Forms.Label();
            this.sensorOnPanel = new System.Windows.Forms.Panel();
            this.sensorOnLabel = new System.Windows.Forms.Label();
            this.sensorOnCheckBox = new System.Windows.Forms.CheckBox();
            this.sensorTypePanel = new System.Windows.Forms.Panel();
            this.sensorTypeComboBox = new System.Windows.Forms.ComboBox();
            this.sensorTypeLabel = new System.Windows.Forms.Label();
            this.programSensorDelayPanel = new System.Windows.Forms.Panel();
            this.programSensorDelayNUD = new System.Windows.Forms.NumericUpDown();
            this.programSensorDelayLabel = new System.Windows.Forms.Label();
            this.scheduleGroupBox = new System.Windows.Forms.GroupBox();
            this.scheduleFLP = new System.Windows.Forms.FlowLayoutPanel();
            this.alarmActionsGroupBox = new System.Windows.Forms.GroupBox();
            this.otherParamsFLP = new System.Windows.Forms.FlowLayoutPanel();
            this.alarmOutputPanel = new System.Windows.Forms.Panel();
            this.alarmOutputOnLabel = new System.Windows.Forms.Label();
            this.alarmOutputDurationLabel = new System.Windows.Forms.Label();
            this.alarmOutputDurationNUD = new System.Windows.Forms.NumericUpDown();
            this.alarmOutputOnCheckBox = new System.Windows.Forms.CheckBox();
            this.buttonsPanel = new System.Windows.Forms.Panel();
            this.defaultButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.sensorParamsFLP.SuspendLayout();
            this.pSensorNum.SuspendLayout();
            this.sensorOnPanel.SuspendLayout();
            this.sensorTypePanel.SuspendLayout();
            this.programSensorDelayPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.programSensorDelayNUD)).BeginInit();
            this.scheduleGroupBox.SuspendLayout();
            this.alarmActionsGroupBox.SuspendLayout();
            this.otherParamsFLP.SuspendLayout();
            this.alarmOutputPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.alarmOutputDurationNUD)).BeginInit();
            this.buttonsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // sensorParamsFLP
            // 
            resources.ApplyResources(this.sensorParamsFLP, "sensorParamsFLP");
            this.sensorParamsFLP.Controls.Add(this.pSensorNum);
            this.sensorParamsFLP.Controls.Add(this.sensorOnPanel);
            this.sensorParamsFLP.Controls.Add(this.sensorTypePanel);
            this.sensorParamsFLP.Controls.Add(this.programSensorDelayPanel);
            this.sensorParamsFLP.Controls.Add(this.scheduleGroupBox);
            this.sensorParamsFLP.Controls.Add(this.alarmActionsGroupBox);
            this.sensorParamsFLP.Controls.Add(this.buttonsPanel);
            this.sensorParamsFLP.Name = "sensorParamsFLP";
            // 
            // pSensorNum
            // 
            resources.ApplyResources(this.pSensorNum, "pSensorNum");
            this.pSensorNum.Controls.Add(this.cbSensorNum);
            this.pSensorNum.Controls.Add(this.lblSensorNum);
            this.pSensorNum.Name = "pSensorNum";
            // 
            // cbSensorNum
            // 
            resources.ApplyResources(this.cbSensorNum, "cbSensorNum");
            this.cbSensorNum.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSensorNum.FormattingEnabled = true;
            this.cbSensorNum.Name = "cbSensorNum";
            this.cbSensorNum.SelectedIndexChanged += new System.EventHandler(this.cbSensorNum_SelectedIndexChanged);
            // 
            // lblSensorNum
            // 
            resources.ApplyResources(this.lblSensorNum, "lblSensorNum");
            this.lblSensorNum.Name = "lblSensorNum";
            // 
            // sensorOnPanel
            // 
            resources.ApplyResources(this.sensorOnPanel, "sensorOnPanel");
            this.sensorOnPanel.Controls.Add(this.sensorOnLabel);
            this.sensorOnPanel.Controls.Add(this.sensorOnCheckBox);
            this.sensorOnPanel.Name = "sensorOnPanel";
            // 
            // sensorOnLabel
            // 
            resources.ApplyResources(this.sensorOnLabel, "sensorOnLabel");
            this.sensorOnLabel.Name = "sensorOnLabel";
            // 
            // sensorOnCheckBox
            // 
            resources.ApplyResources(this.sensorOnCheckBox, "sensorOnCheckBox");
            this.sensorOnCheckBox.Name = "sensorOnCheckBox";
            this.sensorOnCheckBox.UseVisualStyleBackColor = true;
            this.sensorOnCheckBox.CheckedChanged += new System.EventHandler(this.sensorOnCheckBox_CheckedChanged);
            // 
            // sensorTypePanel
            // 
            resources.ApplyResources(this.sensorTypePanel, "sensorTypePanel");
            this.sensorTypePanel.Controls.Add(this.sensorTypeComboBox);
            this.sensorTypePanel.Controls.Add(this.sensorTypeLabel);
            this.sensorTypePanel.Name = "sensorTypePanel";
            // 
            // sensorTypeComboBox
            // 
            resources.ApplyResources(this.sensorTypeComboBox, "sensorTypeComboBox");
            this.sensorTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.sensorTypeComboBox.FormattingEnabled = true;
            this.sensorTypeComboBox.Name = "sensorTypeComboBox";
            this.sensorTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.sensorTypeComboBox_SelectedIndexChanged);
            // 
            // sensorTypeLabel
            // 
            resources.ApplyResources(this.sensorTypeLabel, "sensorTypeLabel");
            this.sensorTypeLabel.Name = "sensorTypeLabel";
            // 
            // programSensorDelayPanel
            // 
            resources.ApplyResources(this.programSensorDelayPanel, "programSensorDelayPanel");
            this.programSensorDelayPanel.Controls.Add(this.programSensorDelayNUD);
            this.programSensorDelayPanel.Controls.Add(this.programSensorDelayLabel);
            this.programSensorDelayPanel.Name = "programSensorDelayPanel";
            // 
            // programSensorDelayNUD
            // 
            resources.ApplyResources(this.programSensorDelayNUD, "programSensorDelayNUD");
            this.programSensorDelayNUD.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.programSensorDelayNUD.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.programSensorDelayNUD.Name = "programSensorDelayNUD";
            this.programSensorDelayNUD.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.programSensorDelayNUD.ValueChanged += new System.EventHandler(this.programSensorDelayNUD_ValueChanged);
            // 
            // programSensorDelayLabel
            // 
            resources.ApplyResources(this.programSensorDelayLabel, "programSensorDelayLabel");
            this.programSensorDelayLabel.Name = "programSensorDelayLabel";
            // 
            // scheduleGroupBox
            // 
            resources.ApplyResources(this.scheduleGroupBox, "scheduleGroupBox");
            this.scheduleGroupBox.Controls.Add(this.scheduleFLP);
            this.scheduleGroupBox.Name = "scheduleGroupBox";
            this.scheduleGroupBox.TabStop = false;
            // 
            // scheduleFLP
            // 
            resources.ApplyResources(this.scheduleFLP, "scheduleFLP");
            this.scheduleFLP.Name = "scheduleFLP";
            // 
            // alarmActionsGroupBox
            // 
            resources.ApplyResources(this.alarmActionsGroupBox, "alarmActionsGroupBox");
            this.alarmActionsGroupBox.Controls.Add(this.otherParamsFLP);
            this.alarmActionsGroupBox.Name = "alarmActionsGroupBox";
            this.alarmActionsGroupBox.TabStop = false;
            // 
            // otherParamsFLP
            // 
            resources.ApplyResources(this.otherParamsFLP, "otherParamsFLP");
            this.otherParamsFLP.Controls.Add(this.alarmOutputPanel);
            this.otherParamsFLP.Name = "otherParamsFLP";
            // 
            // alarmOutputPanel
            // 
            resources.ApplyResources(this.alarmOutputPanel, "alarmOutputPanel");
            this.alarmOutputPanel.Controls.Add(this.alarmOutputOnLabel);
            this.alarmOutputPanel.Controls.Add(this.alarmOutputDurationLabel);
            this.alarmOutputPanel.Controls.Add(this.alarmOutputDurationNUD);
            this.alarmOutputPanel.Controls.Add(this.alarmOutputOnCheckBox);
            this.alarmOutputPanel.Name = "alarmOutputPanel";
            // 
            // alarmOutputOnLabel
            // 
            resources.ApplyResources(this.alarmOutputOnLabel, "alarmOutputOnLabel");
            this.alarmOutputOnLabel.Name = "alarmOutputOnLabel";
            // 
            // alarmOutputDurationLabel
            // 
            resources.ApplyResources(this.alarmOutputDurationLabel, "alarmOutputDurationLabel");
            this.alarmOutputDurationLabel.Name = "alarmOutputDurationLabel";
            // 
            // alarmOutputDurationNUD
            // 
            resources.ApplyResources(this.alarmOutputDurationNUD, "alarmOutputDurationNUD");
            this.alarmOutputDurationNUD.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.alarmOutputDurationNUD.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.alarmOutputDurationNUD.Name = "alarmOutputDurationNUD";
            this.alarmOutputDurationNUD.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.alarmOutputDurationNUD.ValueChanged += new System.EventHandler(this.alarmOutputDurationNUD_ValueChanged);
            // 
            // alarmOutputOnCheckBox
            // 
            resources.ApplyResources(this.alarmOutputOnCheckBox, "alarmOutputOnCheckBox");
            this.alarmOutputOnCheckBox.Name = "alarmOutputOnCheckBox";
            this.alarmOutputOnCheckBox.UseVisualStyleBackColor = true;
            this.alarmOutputOnCheckBox.CheckedChanged += new System.EventHandler(this.alarmOutputOnCheckBox_CheckedChanged);
            // 
            // buttonsPanel
            // 
            resources.ApplyResources(this.buttonsPanel, "buttonsPanel");
            this.buttonsPanel.Controls.Add(this.defaultButton);
            this.buttonsPanel.Controls.Add(this.cancelButton);
            this.buttonsPanel.Controls.Add(this.okButton);
            this.buttonsPanel.Name = "buttonsPanel";
            // 
            // defaultButton
            // 
            resources.ApplyResources(this.defaultButton, "defaultButton");
            this.defaultButton.Name = "defaultButton";
            this.defaultButton.UseVisualStyleBackColor = true;
            this.defaultButton.Click += new System.EventHandler(this.defaultButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // BSeriesSensorForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.sensorParamsFLP);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BSeriesSensorForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.BSeriesSensorForm_FormClosed);
            this.Load += new System.EventHandler(this.BSeriesSensorForm_Load);
            this.sensorParamsFLP.ResumeLayout(false);
            this.sensorParamsFLP.PerformLayout();
            this.pSensorNum.ResumeLayout(false);
            this.pSensorNum.PerformLayout();
            this.sensorOnPanel.ResumeLayout(false);
            this.sensorOnPanel.PerformLayout();
            this.sensorTypePanel.ResumeLayout(false);
            this.sensorTypePanel.PerformLayout();
            this.programSensorDelayPanel.ResumeLayout(false);
            this.programSensorDelayPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.programSensorDelayNUD)).EndInit();
            this.scheduleGroupBox.ResumeLayout(false);
            this.scheduleGroupBox.PerformLayout();
            this.alarmActionsGroupBox.ResumeLayout(false);
            this.alarmActionsGroupBox.PerformLayout();
            this.otherParamsFLP.ResumeLayout(false);
            this.otherParamsFLP.PerformLayout();
            this.alarmOutputPanel.ResumeLayout(false);
            this.alarmOutputPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.alarmOutputDurationNUD)).EndInit();
            this.buttonsPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel sensorParamsFLP;
        private System.Windows.Forms.Panel sensorOnPanel;
        private System.Windows.Forms.Label sensorOnLabel;
        private System.Windows.Forms.CheckBox sensorOnCheckBox;
        private System.Windows.Forms.Panel sensorTypePanel;
        private System.Windows.Forms.ComboBox sensorTypeComboBox;
        private System.Windows.Forms.Label sensorTypeLabel;
        private System.Windows.Forms.GroupBox scheduleGroupBox;
        private System.Windows.Forms.FlowLayoutPanel scheduleFLP;
        private System.Windows.Forms.GroupBox alarmActionsGroupBox;
        private System.Windows.Forms.FlowLayoutPanel otherParamsFLP;
        private System.Windows.Forms.Panel alarmOutputPanel;
        private System.Windows.Forms.Label alarmOutputOnLabel;
        private System.Windows.Forms.Label alarmOutputDurationLabel;
        private System.Windows.Forms.NumericUpDown alarmOutputDurationNUD;
        private System.Windows.Forms.CheckBox alarmOutputOnCheckBox;
        private System.Windows.Forms.Panel buttonsPanel;
        private System.Windows.Forms.Button defaultButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Panel programSensorDelayPanel;
        private System.Windows.Forms.Label programSensorDelayLabel;
        private System.Windows.Forms.NumericUpDown programSensorDelayNUD;
        private System.Windows.Forms.ComboBox cbSensorNum;
        private System.Windows.Forms.Panel pSensorNum;
        private System.Windows.Forms.Label lblSensorNum;
    }
}
