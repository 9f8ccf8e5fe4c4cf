namespace Peldatro.DeviceSettings.WinForms
{
    partial class MotionDetectionSettingsForm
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MotionDetectionSettingsForm));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.weeklyGroupBox = new System.Windows.Forms.GroupBox();
            this.dTPEnd_7 = new System.Windows.Forms.DateTimePicker();
            this.dTPBeg_7 = new System.Windows.Forms.DateTimePicker();
            this.checkBox_7 = new System.Windows.Forms.CheckBox();
            this.dTPEnd_6 = new System.Windows.Forms.DateTimePicker();
            this.dTPBeg_6 = new System.Windows.Forms.DateTimePicker();
            this.checkBox_6 = new System.Windows.Forms.CheckBox();
            this.dTPEnd_5 = new System.Windows.Forms.DateTimePicker();
            this.dTPBeg_5 = new System.Windows.Forms.DateTimePicker();
            this.checkBox_5 = new System.Windows.Forms.CheckBox();
            this.dTPEnd_3 = new System.Windows.Forms.DateTimePicker();
            this.dTPBeg_3 = new System.Windows.Forms.DateTimePicker();
            this.checkBox_3 = new System.Windows.Forms.CheckBox();
            this.dTPEnd_2 = new System.Windows.Forms.DateTimePicker();
            this.dTPBeg_2 = new System.Windows.Forms.DateTimePicker();
            this.checkBox_2 = new System.Windows.Forms.CheckBox();
            this.dTPEnd_1 = new System.Windows.Forms.DateTimePicker();
            this.dTPBeg_1 = new System.Windows.Forms.DateTimePicker();
            this.checkBox_1 = new System.Windows.Forms.CheckBox();
            this.dTPEnd_4 = new System.Windows.Forms.DateTimePicker();
            this.dTPBeg_4 = new System.Windows.Forms.DateTimePicker();
            this.checkBox_4 = new System.Windows.Forms.CheckBox();
            this.dTPEnd_0 = new System.Windows.Forms.DateTimePicker();
            this.dTPBeg_0 = new System.Windows.Forms.DateTimePicker();
            this.checkBox_0 = new System.Windows.Forms.CheckBox();
            this.sharedToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panelAreas = new System.Windows.Forms.Panel();
            this.PlayPanel = new VisualComponents.VideoPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.basePanel = new System.Windows.Forms.Panel();
            this.backgroundPanel = new System.Windows.Forms.Panel();
            this.comonPanel = new System.Windows.Forms.Panel();
            this.detectorState1 = new DetectorState();
            this.weeklyGroupBox.SuspendLayout();
            this.basePanel.SuspendLayout();
            this.backgroundPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.sharedToolTip.SetToolTip(this.btnCancel, resources.GetString("btnCancel.ToolTip"));
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.sharedToolTip.SetToolTip(this.btnOK, resources.GetString("btnOK.ToolTip"));
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // weeklyGroupBox
            // 
            resources.ApplyResources(this.weeklyGroupBox, "weeklyGroupBox");
            this.weeklyGroupBox.Controls.Add(this.dTPEnd_7);
            this.weeklyGroupBox.Controls.Add(this.dTPBeg_7);
            this.weeklyGroupBox.Controls.Add(this.checkBox_7);
            this.weeklyGroupBox.Controls.Add(this.dTPEnd_6);
            this.weeklyGroupBox.Controls.Add(this.dTPBeg_6);
            this.weeklyGroupBox.Controls.Add(this.checkBox_6);
            this.weeklyGroupBox.Controls.Add(this.dTPEnd_5);
            this.weeklyGroupBox.Controls.Add(this.dTPBeg_5);
            this.weeklyGroupBox.Controls.Add(this.checkBox_5);
            this.weeklyGroupBox.Controls.Add(this.dTPEnd_3);
            this.weeklyGroupBox.Controls.Add(this.dTPBeg_3);
            this.weeklyGroupBox.Controls.Add(this.checkBox_3);
            this.weeklyGroupBox.Controls.Add(this.dTPEnd_2);
            this.weeklyGroupBox.Controls.Add(this.dTPBeg_2);
            this.weeklyGroupBox.Controls.Add(this.checkBox_2);
            this.weeklyGroupBox.Controls.Add(this.dTPEnd_1);
            this.weeklyGroupBox.Controls.Add(this.dTPBeg_1);
            this.weeklyGroupBox.Controls.Add(this.checkBox_1);
            this.weeklyGroupBox.Controls.Add(this.dTPEnd_4);
            this.weeklyGroupBox.Controls.Add(this.dTPBeg_4);
            this.weeklyGroupBox.Controls.Add(this.checkBox_4);
            this.weeklyGroupBox.Controls.Add(this.dTPEnd_0);
            this.weeklyGroupBox.Controls.Add(this.dTPBeg_0);
            this.weeklyGroupBox.Controls.Add(this.checkBox_0);
            this.weeklyGroupBox.Name = "weeklyGroupBox";
            this.weeklyGroupBox.TabStop = false;
            this.sharedToolTip.SetToolTip(this.weeklyGroupBox, resources.GetString("weeklyGroupBox.ToolTip"));
            // 
            // dTPEnd_7
            // 
            resources.ApplyResources(this.dTPEnd_7, "dTPEnd_7");
            this.dTPEnd_7.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dTPEnd_7.Name = "dTPEnd_7";
            this.dTPEnd_7.ShowUpDown = true;
            this.sharedToolTip.SetToolTip(this.dTPEnd_7, resources.GetString("dTPEnd_7.ToolTip"));
            this.dTPEnd_7.ValueChanged += new System.EventHandler(this.scheduleBegEnd_ValueChanged);
            // 
            // dTPBeg_7
            // 
            resources.ApplyResources(this.dTPBeg_7, "dTPBeg_7");
            this.dTPBeg_7.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dTPBeg_7.Name = "dTPBeg_7";
            this.dTPBeg_7.ShowUpDown = true;
            this.sharedToolTip.SetToolTip(this.dTPBeg_7, resources.GetString("dTPBeg_7.ToolTip"));
            this.dTPBeg_7.ValueChanged += new System.EventHandler(this.scheduleBegEnd_ValueChanged);
            // 
            // checkBox_7
            // 
            resources.ApplyResources(this.checkBox_7, "checkBox_7");
            this.checkBox_7.Name = "checkBox_7";
            this.sharedToolTip.SetToolTip(this.checkBox_7, resources.GetString("checkBox_7.ToolTip"));
            this.checkBox_7.UseVisualStyleBackColor = true;
            this.checkBox_7.CheckedChanged += new System.EventHandler(this.checkBoxDay_CheckedChanged);
            // 
            // dTPEnd_6
            // 
            resources.ApplyResources(this.dTPEnd_6, "dTPEnd_6");
            this.dTPEnd_6.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dTPEnd_6.Name = "dTPEnd_6";
            this.dTPEnd_6.ShowUpDown = true;
            this.sharedToolTip.SetToolTip(this.dTPEnd_6, resources.GetString("dTPEnd_6.ToolTip"));
            this.dTPEnd_6.ValueChanged += new System.EventHandler(this.scheduleBegEnd_ValueChanged);
            // 
            // dTPBeg_6
            // 
            resources.ApplyResources(this.dTPBeg_6, "dTPBeg_6");
            this.dTPBeg_6.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dTPBeg_6.Name = "dTPBeg_6";
            this.dTPBeg_6.ShowUpDown = true;
            this.sharedToolTip.SetToolTip(this.dTPBeg_6, resources.GetString("dTPBeg_6.ToolTip"));
            this.dTPBeg_6.ValueChanged += new System.EventHandler(this.scheduleBegEnd_ValueChanged);
            // 
            // checkBox_6
            // 
            resources.ApplyResources(this.checkBox_6, "checkBox_6");
            this.checkBox_6.Name = "checkBox_6";
            this.sharedToolTip.SetToolTip(this.checkBox_6, resources.GetString("checkBox_6.ToolTip"));
            this.checkBox_6.UseVisualStyleBackColor = true;
            this.checkBox_6.CheckedChanged += new System.EventHandler(this.checkBoxDay_CheckedChanged);
            // 
            // dTPEnd_5
            // 
            resources.ApplyResources(this.dTPEnd_5, "dTPEnd_5");
            this.dTPEnd_5.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dTPEnd_5.Name = "dTPEnd_5";
            this.dTPEnd_5.ShowUpDown = true;
            this.sharedToolTip.SetToolTip(this.dTPEnd_5, resources.GetString("dTPEnd_5.ToolTip"));
            this.dTPEnd_5.ValueChanged += new System.EventHandler(this.scheduleBegEnd_ValueChanged);
            // 
            // dTPBeg_5
            // 
            resources.ApplyResources(this.dTPBeg_5, "dTPBeg_5");
            this.dTPBeg_5.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dTPBeg_5.Name = "dTPBeg_5";
            this.dTPBeg_5.ShowUpDown = true;
            this.sharedToolTip.SetToolTip(this.dTPBeg_5, resources.GetString("dTPBeg_5.ToolTip"));
            this.dTPBeg_5.ValueChanged += new System.EventHandler(this.scheduleBegEnd_ValueChanged);
            // 
            // checkBox_5
            // 
            resources.ApplyResources(this.checkBox_5, "checkBox_5");
            this.checkBox_5.Name = "checkBox_5";
            this.sharedToolTip.SetToolTip(this.checkBox_5, resources.GetString("checkBox_5.ToolTip"));
            this.checkBox_5.UseVisualStyleBackColor = true;
            this.checkBox_5.CheckedChanged += new System.EventHandler(this.checkBoxDay_CheckedChanged);
            // 
            // dTPEnd_3
            // 
            resources.ApplyResources(this.dTPEnd_3, "dTPEnd_3");
            this.dTPEnd_3.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dTPEnd_3.Name = "dTPEnd_3";
            this.dTPEnd_3.ShowUpDown = true;
            this.sharedToolTip.SetToolTip(this.dTPEnd_3, resources.GetString("dTPEnd_3.ToolTip"));
            this.dTPEnd_3.ValueChanged += new System.EventHandler(this.scheduleBegEnd_ValueChanged);
            // 
            // dTPBeg_3
            // 
            resources.ApplyResources(this.dTPBeg_3, "dTPBeg_3");
            this.dTPBeg_3.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dTPBeg_3.Name = "dTPBeg_3";
            this.dTPBeg_3.ShowUpDown = true;
            this.sharedToolTip.SetToolTip(this.dTPBeg_3, resources.GetString("dTPBeg_3.ToolTip"));
            this.dTPBeg_3.ValueChanged += new System.EventHandler(this.scheduleBegEnd_ValueChanged);
            // 
            // checkBox_3
            // 
            resources.ApplyResources(this.checkBox_3, "checkBox_3");
            this.checkBox_3.Name = "checkBox_3";
            this.sharedToolTip.SetToolTip(this.checkBox_3, resources.GetString("checkBox_3.ToolTip"));
            this.checkBox_3.UseVisualStyleBackColor = true;
            this.checkBox_3.CheckedChanged += new System.EventHandler(this.checkBoxDay_CheckedChanged);
            // 
            // dTPEnd_2
            // 
            resources.ApplyResources(this.dTPEnd_2, "dTPEnd_2");
            this.dTPEnd_2.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dTPEnd_2.Name = "dTPEnd_2";
            this.dTPEnd_2.ShowUpDown = true;
            this.sharedToolTip.SetToolTip(this.dTPEnd_2, resources.GetString("dTPEnd_2.ToolTip"));
            this.dTPEnd_2.ValueChanged += new System.EventHandler(this.scheduleBegEnd_ValueChanged);
            // 
            // dTPBeg_2
            // 
            resources.ApplyResources(this.dTPBeg_2, "dTPBeg_2");
            this.dTPBeg_2.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dTPBeg_2.Name = "dTPBeg_2";
            this.dTPBeg_2.ShowUpDown = true;
            this.sharedToolTip.SetToolTip(this.dTPBeg_2, resources.GetString("dTPBeg_2.ToolTip"));
            this.dTPBeg_2.ValueChanged += new System.EventHandler(this.scheduleBegEnd_ValueChanged);
            // 
            // checkBox_2
            // 
            resources.ApplyResources(this.checkBox_2, "checkBox_2");
            this.checkBox_2.Name = "checkBox_2";
            this.sharedToolTip.SetToolTip(this.checkBox_2, resources.GetString("checkBox_2.ToolTip"));
            this.checkBox_2.UseVisualStyleBackColor = true;
            this.checkBox_2.CheckedChanged += new System.EventHandler(this.checkBoxDay_CheckedChanged);
            // 
            // dTPEnd_1
            // 
            resources.ApplyResources(this.dTPEnd_1, "dTPEnd_1");
            this.dTPEnd_1.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dTPEnd_1.Name = "dTPEnd_1";
            this.dTPEnd_1.ShowUpDown = true;
            this.sharedToolTip.SetToolTip(this.dTPEnd_1, resources.GetString("dTPEnd_1.ToolTip"));
            this.dTPEnd_1.ValueChanged += new System.EventHandler(this.scheduleBegEnd_ValueChanged);
            // 
            // dTPBeg_1
            // 
            resources.ApplyResources(this.dTPBeg_1, "dTPBeg_1");
            this.dTPBeg_1.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dTPBeg_1.Name = "dTPBeg_1";
            this.dTPBeg_1.ShowUpDown = true;
            this.sharedToolTip.SetToolTip(this.dTPBeg_1, resources.GetString("dTPBeg_1.ToolTip"));
            this.dTPBeg_1.ValueChanged += new System.EventHandler(this.scheduleBegEnd_ValueChanged);
            // 
            // checkBox_1
            // 
            resources.ApplyResources(this.checkBox_1, "checkBox_1");
            this.checkBox_1.Name = "checkBox_1";
            this.sharedToolTip.SetToolTip(this.checkBox_1, resources.GetString("checkBox_1.ToolTip"));
            this.checkBox_1.UseVisualStyleBackColor = true;
            this.checkBox_1.CheckedChanged += new System.EventHandler(this.checkBoxDay_CheckedChanged);
            // 
            // dTPEnd_4
            // 
            resources.ApplyResources(this.dTPEnd_4, "dTPEnd_4");
            this.dTPEnd_4.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dTPEnd_4.Name = "dTPEnd_4";
            this.dTPEnd_4.ShowUpDown = true;
            this.sharedToolTip.SetToolTip(this.dTPEnd_4, resources.GetString("dTPEnd_4.ToolTip"));
            this.dTPEnd_4.ValueChanged += new System.EventHandler(this.scheduleBegEnd_ValueChanged);
            // 
            // dTPBeg_4
            // 
            resources.ApplyResources(this.dTPBeg_4, "dTPBeg_4");
            this.dTPBeg_4.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dTPBeg_4.Name = "dTPBeg_4";
            this.dTPBeg_4.ShowUpDown = true;
            this.sharedToolTip.SetToolTip(this.dTPBeg_4, resources.GetString("dTPBeg_4.ToolTip"));
            this.dTPBeg_4.ValueChanged += new System.EventHandler(this.scheduleBegEnd_ValueChanged);
            // 
            // checkBox_4
            // 
            resources.ApplyResources(this.checkBox_4, "checkBox_4");
            this.checkBox_4.Name = "checkBox_4";
            this.sharedToolTip.SetToolTip(this.checkBox_4, resources.GetString("checkBox_4.ToolTip"));
            this.checkBox_4.UseVisualStyleBackColor = true;
            this.checkBox_4.CheckedChanged += new System.EventHandler(this.checkBoxDay_CheckedChanged);
            // 
            // dTPEnd_0
            // 
            resources.ApplyResources(this.dTPEnd_0, "dTPEnd_0");
            this.dTPEnd_0.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dTPEnd_0.Name = "dTPEnd_0";
            this.dTPEnd_0.ShowUpDown = true;
            this.sharedToolTip.SetToolTip(this.dTPEnd_0, resources.GetString("dTPEnd_0.ToolTip"));
            this.dTPEnd_0.ValueChanged += new System.EventHandler(this.scheduleBegEnd_ValueChanged);
            // 
            // dTPBeg_0
            // 
            resources.ApplyResources(this.dTPBeg_0, "dTPBeg_0");
            this.dTPBeg_0.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dTPBeg_0.Name = "dTPBeg_0";
            this.dTPBeg_0.ShowUpDown = true;
            this.sharedToolTip.SetToolTip(this.dTPBeg_0, resources.GetString("dTPBeg_0.ToolTip"));
            this.dTPBeg_0.ValueChanged += new System.EventHandler(this.scheduleBegEnd_ValueChanged);
            // 
            // checkBox_0
            // 
            resources.ApplyResources(this.checkBox_0, "checkBox_0");
            this.checkBox_0.Name = "checkBox_0";
            this.sharedToolTip.SetToolTip(this.checkBox_0, resources.GetString("checkBox_0.ToolTip"));
            this.checkBox_0.UseVisualStyleBackColor = true;
            this.checkBox_0.CheckedChanged += new System.EventHandler(this.checkBoxDay_CheckedChanged);
            // 
            // sharedToolTip
            // 
            this.sharedToolTip.AutoPopDelay = 5000;
            this.sharedToolTip.InitialDelay = 500;
            this.sharedToolTip.ReshowDelay = 100;
            // 
            // panelAreas
            // 
            resources.ApplyResources(this.panelAreas, "panelAreas");
            this.panelAreas.Name = "panelAreas";
            this.sharedToolTip.SetToolTip(this.panelAreas, resources.GetString("panelAreas.ToolTip"));
            // 
            // PlayPanel
            // 
            resources.ApplyResources(this.PlayPanel, "PlayPanel");
            this.PlayPanel.AlarmBorderColor = System.Drawing.Color.Red;
            this.PlayPanel.AlarmBorderWidth = 0;
            this.PlayPanel.AllowDrop = true;
            this.PlayPanel.BackColor = System.Drawing.Color.Black;
            this.PlayPanel.BorderColor = System.Drawing.Color.Gray;
            this.PlayPanel.BorderWidth = 0;
            this.PlayPanel.BottomStatusText = "";
            this.PlayPanel.Name = "PlayPanel";
            this.PlayPanel.statusText = "";
            this.PlayPanel.StringInPanel = false;
            this.PlayPanel.TextPanelLocation = VisualComponents.VideoPanel.TextPanelLocations.BottomRight;
            this.sharedToolTip.SetToolTip(this.PlayPanel, resources.GetString("PlayPanel.ToolTip"));
            this.PlayPanel.UseControlFontForStatusText = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.sharedToolTip.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
            // 
            // basePanel
            // 
            resources.ApplyResources(this.basePanel, "basePanel");
            this.basePanel.Controls.Add(this.backgroundPanel);
            this.basePanel.Name = "basePanel";
            this.sharedToolTip.SetToolTip(this.basePanel, resources.GetString("basePanel.ToolTip"));
            // 
            // backgroundPanel
            // 
            resources.ApplyResources(this.backgroundPanel, "backgroundPanel");
            this.backgroundPanel.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.backgroundPanel.Controls.Add(this.PlayPanel);
            this.backgroundPanel.Name = "backgroundPanel";
            this.sharedToolTip.SetToolTip(this.backgroundPanel, resources.GetString("backgroundPanel.ToolTip"));
            // 
            // comonPanel
            // 
            resources.ApplyResources(this.comonPanel, "comonPanel");
            this.comonPanel.Name = "comonPanel";
            this.sharedToolTip.SetToolTip(this.comonPanel, resources.GetString("comonPanel.ToolTip"));
            // 
            // detectorState1
            // 
            resources.ApplyResources(this.detectorState1, "detectorState1");
            this.detectorState1.CurrentState = Peldatro.MotionDetection.MotionDetectorState.Off;
            this.detectorState1.Name = "detectorState1";
            this.sharedToolTip.SetToolTip(this.detectorState1, resources.GetString("detectorState1.ToolTip"));
            this.detectorState1.MotionDetectorStateChange += new Peldatro.MotionDetection.MotionDetectorStateHandler(this.detectorState1_MotionDetectorStateChange);
            // 
            // ConfigForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.basePanel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.detectorState1);
            this.Controls.Add(this.panelAreas);
            this.Controls.Add(this.weeklyGroupBox);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.comonPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.sharedToolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.Load += new System.EventHandler(this.ConfigForm_Load);
            this.weeklyGroupBox.ResumeLayout(false);
            this.basePanel.ResumeLayout(false);
            this.backgroundPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private VisualComponents.VideoPanel PlayPanel;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.GroupBox weeklyGroupBox;
        private System.Windows.Forms.DateTimePicker dTPBeg_0;
        private System.Windows.Forms.CheckBox checkBox_0;
        private System.Windows.Forms.DateTimePicker dTPEnd_6;
        private System.Windows.Forms.DateTimePicker dTPBeg_6;
        private System.Windows.Forms.CheckBox checkBox_6;
        private System.Windows.Forms.DateTimePicker dTPEnd_5;
        private System.Windows.Forms.DateTimePicker dTPBeg_5;
        private System.Windows.Forms.CheckBox checkBox_5;
        private System.Windows.Forms.DateTimePicker dTPEnd_3;
        private System.Windows.Forms.DateTimePicker dTPBeg_3;
        private System.Windows.Forms.CheckBox checkBox_3;
        private System.Windows.Forms.DateTimePicker dTPEnd_2;
        private System.Windows.Forms.DateTimePicker dTPBeg_2;
        private System.Windows.Forms.CheckBox checkBox_2;
        private System.Windows.Forms.DateTimePicker dTPEnd_1;
        private System.Windows.Forms.DateTimePicker dTPBeg_1;
        private System.Windows.Forms.CheckBox checkBox_1;
        private System.Windows.Forms.DateTimePicker dTPEnd_4;
        private System.Windows.Forms.DateTimePicker dTPBeg_4;
        private System.Windows.Forms.CheckBox checkBox_4;
        private System.Windows.Forms.DateTimePicker dTPEnd_0;
        private System.Windows.Forms.DateTimePicker dTPEnd_7;
        private System.Windows.Forms.DateTimePicker dTPBeg_7;
        private System.Windows.Forms.CheckBox checkBox_7;
        private System.Windows.Forms.ToolTip sharedToolTip;
        private System.Windows.Forms.Panel panelAreas;
        private DetectorState detectorState1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel basePanel;
        private System.Windows.Forms.Panel comonPanel;
        private System.Windows.Forms.Panel backgroundPanel;
    }
}
