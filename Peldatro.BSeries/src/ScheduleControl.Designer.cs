namespace Peldatro.BSeries
{
    partial class ScheduleControl
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScheduleControl));
            this.schedulePanel = new System.Windows.Forms.GroupBox();
            this.scheduleFLP = new System.Windows.Forms.FlowLayoutPanel();
            this.mondayPanel = new System.Windows.Forms.Panel();
            this.mondayEndDTP = new System.Windows.Forms.DateTimePicker();
            this.mondayStartDTP = new System.Windows.Forms.DateTimePicker();
            this.mondayCheckBox = new System.Windows.Forms.CheckBox();
            this.tuesdayPanel = new System.Windows.Forms.Panel();
            this.tuesdayEndDTP = new System.Windows.Forms.DateTimePicker();
            this.tuesdayStartDTP = new System.Windows.Forms.DateTimePicker();
            this.tuesdayCheckBox = new System.Windows.Forms.CheckBox();
            this.wednesdayPanel = new System.Windows.Forms.Panel();
            this.wednesdayEndDTP = new System.Windows.Forms.DateTimePicker();
            this.wednesdayStartDTP = new System.Windows.Forms.DateTimePicker();
            this.wednesdayCheckBox = new System.Windows.Forms.CheckBox();
            this.thursdayPanel = new System.Windows.Forms.Panel();
            this.thursdayEndDTP = new System.Windows.Forms.DateTimePicker();
            this.thursdayStartDTP = new System.Windows.Forms.DateTimePicker();
            this.thursdayCheckBox = new System.Windows.Forms.CheckBox();
            this.fridayPanel = new System.Windows.Forms.Panel();
            this.fridayEndDTP = new System.Windows.Forms.DateTimePicker();
            this.fridayStartDTP = new System.Windows.Forms.DateTimePicker();
            this.fridayCheckBox = new System.Windows.Forms.CheckBox();
            this.saturdayPanel = new System.Windows.Forms.Panel();
            this.saturdayEndDTP = new System.Windows.Forms.DateTimePicker();
            this.saturdayStartDTP = new System.Windows.Forms.DateTimePicker();
            this.saturdayCheckBox = new System.Windows.Forms.CheckBox();
            this.sundayPanel = new System.Windows.Forms.Panel();
            this.sundayEndDTP = new System.Windows.Forms.DateTimePicker();
            this.sundayStartDTP = new System.Windows.Forms.DateTimePicker();
            this.sundayCheckBox = new System.Windows.Forms.CheckBox();
            this.everydayPanel = new System.Windows.Forms.Panel();
            this.everydayEndDTP = new System.Windows.Forms.DateTimePicker();
            this.everydayStartDTP = new System.Windows.Forms.DateTimePicker();
            this.everydayCheckBox = new System.Windows.Forms.CheckBox();
            this.schedulePanel.SuspendLayout();
            this.scheduleFLP.SuspendLayout();
            this.mondayPanel.SuspendLayout();
            this.tuesdayPanel.SuspendLayout();
            this.wednesdayPanel.SuspendLayout();
            this.thursdayPanel.SuspendLayout();
            this.fridayPanel.SuspendLayout();
            this.saturdayPanel.SuspendLayout();
            this.sundayPanel.SuspendLayout();
            this.everydayPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // schedulePanel
            // 
            resources.ApplyResources(this.schedulePanel, "schedulePanel");
            this.schedulePanel.Controls.Add(this.scheduleFLP);
            this.schedulePanel.Name = "schedulePanel";
            this.schedulePanel.TabStop = false;
            // 
            // scheduleFLP
            // 
            resources.ApplyResources(this.scheduleFLP, "scheduleFLP");
            this.scheduleFLP.Controls.Add(this.mondayPanel);
            this.scheduleFLP.Controls.Add(this.tuesdayPanel);
            this.scheduleFLP.Controls.Add(this.wednesdayPanel);
            this.scheduleFLP.Controls.Add(this.thursdayPanel);
            this.scheduleFLP.Controls.Add(this.fridayPanel);
            this.scheduleFLP.Controls.Add(this.saturdayPanel);
            this.scheduleFLP.Controls.Add(this.sundayPanel);
            this.scheduleFLP.Controls.Add(this.everydayPanel);
            this.scheduleFLP.Name = "scheduleFLP";
            // 
            // mondayPanel
            // 
            resources.ApplyResources(this.mondayPanel, "mondayPanel");
            this.mondayPanel.Controls.Add(this.mondayEndDTP);
            this.mondayPanel.Controls.Add(this.mondayStartDTP);
            this.mondayPanel.Controls.Add(this.mondayCheckBox);
            this.mondayPanel.Name = "mondayPanel";
            this.mondayPanel.Tag = "1";
            // 
            // mondayEndDTP
            // 
            resources.ApplyResources(this.mondayEndDTP, "mondayEndDTP");
            this.mondayEndDTP.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.mondayEndDTP.Name = "mondayEndDTP";
            this.mondayEndDTP.ShowUpDown = true;
            this.mondayEndDTP.Tag = "1";
            this.mondayEndDTP.ValueChanged += new System.EventHandler(this.endDTP_ValueChanged);
            // 
            // mondayStartDTP
            // 
            resources.ApplyResources(this.mondayStartDTP, "mondayStartDTP");
            this.mondayStartDTP.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.mondayStartDTP.Name = "mondayStartDTP";
            this.mondayStartDTP.ShowUpDown = true;
            this.mondayStartDTP.Tag = "1";
            this.mondayStartDTP.ValueChanged += new System.EventHandler(this.startDTP_ValueChanged);
            // 
            // mondayCheckBox
            // 
            resources.ApplyResources(this.mondayCheckBox, "mondayCheckBox");
            this.mondayCheckBox.Name = "mondayCheckBox";
            this.mondayCheckBox.Tag = "1";
            this.mondayCheckBox.UseVisualStyleBackColor = true;
            this.mondayCheckBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // tuesdayPanel
            // 
            resources.ApplyResources(this.tuesdayPanel, "tuesdayPanel");
            this.tuesdayPanel.Controls.Add(this.tuesdayEndDTP);
            this.tuesdayPanel.Controls.Add(this.tuesdayStartDTP);
            this.tuesdayPanel.Controls.Add(this.tuesdayCheckBox);
            this.tuesdayPanel.Name = "tuesdayPanel";
            this.tuesdayPanel.Tag = "2";
            // 
            // tuesdayEndDTP
            // 
            resources.ApplyResources(this.tuesdayEndDTP, "tuesdayEndDTP");
            this.tuesdayEndDTP.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.tuesdayEndDTP.Name = "tuesdayEndDTP";
            this.tuesdayEndDTP.ShowUpDown = true;
            this.tuesdayEndDTP.Tag = "2";
            this.tuesdayEndDTP.ValueChanged += new System.EventHandler(this.endDTP_ValueChanged);
            // 
            // tuesdayStartDTP
            // 
            resources.ApplyResources(this.tuesdayStartDTP, "tuesdayStartDTP");
            this.tuesdayStartDTP.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.tuesdayStartDTP.Name = "tuesdayStartDTP";
            this.tuesdayStartDTP.ShowUpDown = true;
            this.tuesdayStartDTP.Tag = "2";
            this.tuesdayStartDTP.ValueChanged += new System.EventHandler(this.startDTP_ValueChanged);
            // 
            // tuesdayCheckBox
            // 
            resources.ApplyResources(this.tuesdayCheckBox, "tuesdayCheckBox");
            this.tuesdayCheckBox.Name = "tuesdayCheckBox";
            this.tuesdayCheckBox.Tag = "2";
            this.tuesdayCheckBox.UseVisualStyleBackColor = true;
            this.tuesdayCheckBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // wednesdayPanel
            // 
            resources.ApplyResources(this.wednesdayPanel, "wednesdayPanel");
            this.wednesdayPanel.Controls.Add(this.wednesdayEndDTP);
            this.wednesdayPanel.Controls.Add(this.wednesdayStartDTP);
            this.wednesdayPanel.Controls.Add(this.wednesdayCheckBox);
            this.wednesdayPanel.Name = "wednesdayPanel";
            this.wednesdayPanel.Tag = "3";
            // 
            // wednesdayEndDTP
            // 
            resources.ApplyResources(this.wednesdayEndDTP, "wednesdayEndDTP");
            this.wednesdayEndDTP.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.wednesdayEndDTP.Name = "wednesdayEndDTP";
            this.wednesdayEndDTP.ShowUpDown = true;
            this.wednesdayEndDTP.Tag = "3";
            this.wednesdayEndDTP.ValueChanged += new System.EventHandler(this.endDTP_ValueChanged);
            // 
            // wednesdayStartDTP
            // 
            resources.ApplyResources(this.wednesdayStartDTP, "wednesdayStartDTP");
            this.wednesdayStartDTP.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.wednesdayStartDTP.Name = "wednesdayStartDTP";
            this.wednesdayStartDTP.ShowUpDown = true;
            this.wednesdayStartDTP.Tag = "3";
            this.wednesdayStartDTP.ValueChanged += new System.EventHandler(this.startDTP_ValueChanged);
            // 
            // wednesdayCheckBox
            // 
            resources.ApplyResources(this.wednesdayCheckBox, "wednesdayCheckBox");
            this.wednesdayCheckBox.Name = "wednesdayCheckBox";
            this.wednesdayCheckBox.Tag = "3";
            this.wednesdayCheckBox.UseVisualStyleBackColor = true;
            this.wednesdayCheckBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // thursdayPanel
            // 
            resources.ApplyResources(this.thursdayPanel, "thursdayPanel");
            this.thursdayPanel.Controls.Add(this.thursdayEndDTP);
            this.thursdayPanel.Controls.Add(this.thursdayStartDTP);
            this.thursdayPanel.Controls.Add(this.thursdayCheckBox);
            this.thursdayPanel.Name = "thursdayPanel";
            this.thursdayPanel.Tag = "4";
            // 
            // thursdayEndDTP
            // 
            resources.ApplyResources(this.thursdayEndDTP, "thursdayEndDTP");
            this.thursdayEndDTP.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.thursdayEndDTP.Name = "thursdayEndDTP";
            this.thursdayEndDTP.ShowUpDown = true;
            this.thursdayEndDTP.Tag = "4";
            this.thursdayEndDTP.ValueChanged += new System.EventHandler(this.endDTP_ValueChanged);
            // 
            // thursdayStartDTP
            // 
            resources.ApplyResources(this.thursdayStartDTP, "thursdayStartDTP");
            this.thursdayStartDTP.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.thursdayStartDTP.Name = "thursdayStartDTP";
            this.thursdayStartDTP.ShowUpDown = true;
            this.thursdayStartDTP.Tag = "4";
            this.thursdayStartDTP.ValueChanged += new System.EventHandler(this.startDTP_ValueChanged);
            // 
            // thursdayCheckBox
            // 
            resources.ApplyResources(this.thursdayCheckBox, "thursdayCheckBox");
            this.thursdayCheckBox.Name = "thursdayCheckBox";
            this.thursdayCheckBox.Tag = "4";
            this.thursdayCheckBox.UseVisualStyleBackColor = true;
            this.thursdayCheckBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // fridayPanel
            // 
            resources.ApplyResources(this.fridayPanel, "fridayPanel");
            this.fridayPanel.Controls.Add(this.fridayEndDTP);
            this.fridayPanel.Controls.Add(this.fridayStartDTP);
            this.fridayPanel.Controls.Add(this.fridayCheckBox);
            this.fridayPanel.Name = "fridayPanel";
            this.fridayPanel.Tag = "5";
            // 
            // fridayEndDTP
            // 
            resources.ApplyResources(this.fridayEndDTP, "fridayEndDTP");
            this.fridayEndDTP.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.fridayEndDTP.Name = "fridayEndDTP";
            this.fridayEndDTP.ShowUpDown = true;
            this.fridayEndDTP.Tag = "5";
            this.fridayEndDTP.ValueChanged += new System.EventHandler(this.endDTP_ValueChanged);
            // 
            // fridayStartDTP
            // 
            resources.ApplyResources(this.fridayStartDTP, "fridayStartDTP");
            this.fridayStartDTP.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.fridayStartDTP.Name = "fridayStartDTP";
            this.fridayStartDTP.ShowUpDown = true;
            this.fridayStartDTP.Tag = "5";
            this.fridayStartDTP.ValueChanged += new System.EventHandler(this.startDTP_ValueChanged);
            // 
            // fridayCheckBox
            // 
            resources.ApplyResources(this.fridayCheckBox, "fridayCheckBox");
            this.fridayCheckBox.Name = "fridayCheckBox";
            this.fridayCheckBox.Tag = "5";
            this.fridayCheckBox.UseVisualStyleBackColor = true;
            this.fridayCheckBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // saturdayPanel
            // 
            resources.ApplyResources(this.saturdayPanel, "saturdayPanel");
            this.saturdayPanel.Controls.Add(this.saturdayEndDTP);
            this.saturdayPanel.Controls.Add(this.saturdayStartDTP);
            this.saturdayPanel.Controls.Add(this.saturdayCheckBox);
            this.saturdayPanel.Name = "saturdayPanel";
            this.saturdayPanel.Tag = "6";
            // 
            // saturdayEndDTP
            // 
            resources.ApplyResources(this.saturdayEndDTP, "saturdayEndDTP");
            this.saturdayEndDTP.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.saturdayEndDTP.Name = "saturdayEndDTP";
            this.saturdayEndDTP.ShowUpDown = true;
            this.saturdayEndDTP.Tag = "6";
            this.saturdayEndDTP.ValueChanged += new System.EventHandler(this.endDTP_ValueChanged);
            // 
            // saturdayStartDTP
            // 
            resources.ApplyResources(this.saturdayStartDTP, "saturdayStartDTP");
            this.saturdayStartDTP.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.saturdayStartDTP.Name = "saturdayStartDTP";
            this.saturdayStartDTP.ShowUpDown = true;
            this.saturdayStartDTP.Tag = "6";
            this.saturdayStartDTP.ValueChanged += new System.EventHandler(this.startDTP_ValueChanged);
            // 
            // saturdayCheckBox
            // 
            resources.ApplyResources(this.saturdayCheckBox, "saturdayCheckBox");
            this.saturdayCheckBox.Name = "saturdayCheckBox";
            this.saturdayCheckBox.Tag = "6";
            this.saturdayCheckBox.UseVisualStyleBackColor = true;
            this.saturdayCheckBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // sundayPanel
            // 
            resources.ApplyResources(this.sundayPanel, "sundayPanel");
            this.sundayPanel.Controls.Add(this.sundayEndDTP);
            this.sundayPanel.Controls.Add(this.sundayStartDTP);
            this.sundayPanel.Controls.Add(this.sundayCheckBox);
            this.sundayPanel.Name = "sundayPanel";
            this.sundayPanel.Tag = "7";
            // 
            // sundayEndDTP
            // 
            resources.ApplyResources(this.sundayEndDTP, "sundayEndDTP");
            this.sundayEndDTP.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.sundayEndDTP.Name = "sundayEndDTP";
            this.sundayEndDTP.ShowUpDown = true;
            this.sundayEndDTP.Tag = "7";
            this.sundayEndDTP.ValueChanged += new System.EventHandler(this.endDTP_ValueChanged);
            // 
            // sundayStartDTP
            // 
            resources.ApplyResources(this.sundayStartDTP, "sundayStartDTP");
            this.sundayStartDTP.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.sundayStartDTP.Name = "sundayStartDTP";
            this.sundayStartDTP.ShowUpDown = true;
            this.sundayStartDTP.Tag = "7";
            this.sundayStartDTP.ValueChanged += new System.EventHandler(this.startDTP_ValueChanged);
            // 
            // sundayCheckBox
            // 
            resources.ApplyResources(this.sundayCheckBox, "sundayCheckBox");
            this.sundayCheckBox.Name = "sundayCheckBox";
            this.sundayCheckBox.Tag = "7";
            this.sundayCheckBox.UseVisualStyleBackColor = true;
            this.sundayCheckBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // everydayPanel
            // 
            resources.ApplyResources(this.everydayPanel, "everydayPanel");
            this.everydayPanel.Controls.Add(this.everydayEndDTP);
            this.everydayPanel.Controls.Add(this.everydayStartDTP);
            this.everydayPanel.Controls.Add(this.everydayCheckBox);
            this.everydayPanel.Name = "everydayPanel";
            this.everydayPanel.Tag = "0";
            // 
            // everydayEndDTP
            // 
            resources.ApplyResources(this.everydayEndDTP, "everydayEndDTP");
            this.everydayEndDTP.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.everydayEndDTP.Name = "everydayEndDTP";
            this.everydayEndDTP.ShowUpDown = true;
            this.everydayEndDTP.Tag = "0";
            this.everydayEndDTP.ValueChanged += new System.EventHandler(this.endDTP_ValueChanged);
            // 
            // everydayStartDTP
            // 
            resources.ApplyResources(this.everydayStartDTP, "everydayStartDTP");
            this.everydayStartDTP.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.everydayStartDTP.Name = "everydayStartDTP";
            this.everydayStartDTP.ShowUpDown = true;
            this.everydayStartDTP.Tag = "0";
            this.everydayStartDTP.ValueChanged += new System.EventHandler(this.startDTP_ValueChanged);
            // 
            // everydayCheckBox
            // 
            resources.ApplyResources(this.everydayCheckBox, "everydayCheckBox");
            this.everydayCheckBox.Name = "everydayCheckBox";
            this.everydayCheckBox.Tag = "0";
            this.everydayCheckBox.UseVisualStyleBackColor = true;
            this.everydayCheckBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // ScheduleControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.schedulePanel);
            this.Name = "ScheduleControl";
            this.schedulePanel.ResumeLayout(false);
            this.scheduleFLP.ResumeLayout(false);
            this.scheduleFLP.PerformLayout();
            this.mondayPanel.ResumeLayout(false);
            this.tuesdayPanel.ResumeLayout(false);
            this.wednesdayPanel.ResumeLayout(false);
            this.thursdayPanel.ResumeLayout(false);
            this.fridayPanel.ResumeLayout(false);
            this.saturdayPanel.ResumeLayout(false);
            this.sundayPanel.ResumeLayout(false);
            this.everydayPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox schedulePanel;
        private System.Windows.Forms.Panel mondayPanel;
        private System.Windows.Forms.DateTimePicker mondayEndDTP;
        private System.Windows.Forms.DateTimePicker mondayStartDTP;
        private System.Windows.Forms.CheckBox mondayCheckBox;
        private System.Windows.Forms.Panel tuesdayPanel;
        private System.Windows.Forms.DateTimePicker tuesdayEndDTP;
        private System.Windows.Forms.DateTimePicker tuesdayStartDTP;
        private System.Windows.Forms.CheckBox tuesdayCheckBox;
        private System.Windows.Forms.FlowLayoutPanel scheduleFLP;
        private System.Windows.Forms.Panel wednesdayPanel;
        private System.Windows.Forms.DateTimePicker wednesdayEndDTP;
        private System.Windows.Forms.DateTimePicker wednesdayStartDTP;
        private System.Windows.Forms.CheckBox wednesdayCheckBox;
        private System.Windows.Forms.Panel thursdayPanel;
        private System.Windows.Forms.DateTimePicker thursdayEndDTP;
        private System.Windows.Forms.DateTimePicker thursdayStartDTP;
        private System.Windows.Forms.CheckBox thursdayCheckBox;
        private System.Windows.Forms.Panel fridayPanel;
        private System.Windows.Forms.DateTimePicker fridayEndDTP;
        private System.Windows.Forms.DateTimePicker fridayStartDTP;
        private System.Windows.Forms.CheckBox fridayCheckBox;
        private System.Windows.Forms.Panel saturdayPanel;
        private System.Windows.Forms.DateTimePicker saturdayEndDTP;
        private System.Windows.Forms.DateTimePicker saturdayStartDTP;
        private System.Windows.Forms.CheckBox saturdayCheckBox;
        private System.Windows.Forms.Panel sundayPanel;
        private System.Windows.Forms.DateTimePicker sundayEndDTP;
        private System.Windows.Forms.DateTimePicker sundayStartDTP;
        private System.Windows.Forms.CheckBox sundayCheckBox;
        private System.Windows.Forms.Panel everydayPanel;
        private System.Windows.Forms.DateTimePicker everydayEndDTP;
        private System.Windows.Forms.DateTimePicker everydayStartDTP;
        private System.Windows.Forms.CheckBox everydayCheckBox;
    }
}
