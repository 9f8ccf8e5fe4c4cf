namespace RenveBex
{
    partial class NetworkTimeoutsForm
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NetworkTimeoutsForm));
            this.sendICMPToTestCheckBox = new System.Windows.Forms.CheckBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.sendICMPToTestGroupBox = new System.Windows.Forms.GroupBox();
            this.msICMPLabel = new System.Windows.Forms.Label();
            this.timeoutICMPNUD = new System.Windows.Forms.NumericUpDown();
            this.timeoutICMPLabel = new System.Windows.Forms.Label();
            this.timeoutWANLabel = new System.Windows.Forms.Label();
            this.timeoutLANLabel = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.defaultButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.timeoutWANNUD = new System.Windows.Forms.NumericUpDown();
            this.timeoutLANNUD = new System.Windows.Forms.NumericUpDown();
            this.msWANLabel = new System.Windows.Forms.Label();
            this.msLANLabel = new System.Windows.Forms.Label();
            this.networkTimeoutsGroupBox = new System.Windows.Forms.GroupBox();
            this.sendICMPToTestGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.timeoutICMPNUD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.timeoutWANNUD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.timeoutLANNUD)).BeginInit();
            this.networkTimeoutsGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // sendICMPToTestCheckBox
            // 
            resources.ApplyResources(this.sendICMPToTestCheckBox, "sendICMPToTestCheckBox");
            this.sendICMPToTestCheckBox.Name = "sendICMPToTestCheckBox";
            this.toolTip.SetToolTip(this.sendICMPToTestCheckBox, resources.GetString("sendICMPToTestCheckBox.ToolTip"));
            this.sendICMPToTestCheckBox.UseVisualStyleBackColor = true;
            this.sendICMPToTestCheckBox.CheckedChanged += new System.EventHandler(this.sendICMPToTestCheckBox_CheckedChanged);
            // 
            // sendICMPToTestGroupBox
            // 
            this.sendICMPToTestGroupBox.Controls.Add(this.msICMPLabel);
            this.sendICMPToTestGroupBox.Controls.Add(this.timeoutICMPNUD);
            this.sendICMPToTestGroupBox.Controls.Add(this.timeoutICMPLabel);
            resources.ApplyResources(this.sendICMPToTestGroupBox, "sendICMPToTestGroupBox");
            this.sendICMPToTestGroupBox.Name = "sendICMPToTestGroupBox";
            this.sendICMPToTestGroupBox.TabStop = false;
            this.toolTip.SetToolTip(this.sendICMPToTestGroupBox, resources.GetString("sendICMPToTestGroupBox.ToolTip"));
            // 
            // msICMPLabel
            // 
            resources.ApplyResources(this.msICMPLabel, "msICMPLabel");
            this.msICMPLabel.Name = "msICMPLabel";
            // 
            // timeoutICMPNUD
            // 
            this.timeoutICMPNUD.Increment = new decimal(new int[] { 200, 0, 0, 0 });
            resources.ApplyResources(this.timeoutICMPNUD, "timeoutICMPNUD");
            this.timeoutICMPNUD.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.timeoutICMPNUD.Minimum = new decimal(new int[] { 100, 0, 0, 0 });
            this.timeoutICMPNUD.Name = "timeoutICMPNUD";
            this.timeoutICMPNUD.Value = new decimal(new int[] { 1000, 0, 0, 0 });
            this.timeoutICMPNUD.ValueChanged += new System.EventHandler(this.timeoutICMPNUD_ValueChanged);
            // 
            // timeoutICMPLabel
            // 
            resources.ApplyResources(this.timeoutICMPLabel, "timeoutICMPLabel");
            this.timeoutICMPLabel.Name = "timeoutICMPLabel";
            this.toolTip.SetToolTip(this.timeoutICMPLabel, resources.GetString("timeoutICMPLabel.ToolTip"));
            // 
            // timeoutWANLabel
            // 
            resources.ApplyResources(this.timeoutWANLabel, "timeoutWANLabel");
            this.timeoutWANLabel.Name = "timeoutWANLabel";
            this.toolTip.SetToolTip(this.timeoutWANLabel, resources.GetString("timeoutWANLabel.ToolTip"));
            // 
            // timeoutLANLabel
            // 
            resources.ApplyResources(this.timeoutLANLabel, "timeoutLANLabel");
            this.timeoutLANLabel.Name = "timeoutLANLabel";
            this.toolTip.SetToolTip(this.timeoutLANLabel, resources.GetString("timeoutLANLabel.ToolTip"));
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // defaultButton
            // 
            resources.ApplyResources(this.defaultButton, "defaultButton");
            this.defaultButton.Name = "defaultButton";
            this.defaultButton.UseVisualStyleBackColor = true;
            this.defaultButton.Click += new System.EventHandler(this.defaultButton_Click);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // timeoutWANNUD
            // 
            this.timeoutWANNUD.Increment = new decimal(new int[] { 200, 0, 0, 0 });
            resources.ApplyResources(this.timeoutWANNUD, "timeoutWANNUD");
            this.timeoutWANNUD.Maximum = new decimal(new int[] { 20000, 0, 0, 0 });
            this.timeoutWANNUD.Minimum = new decimal(new int[] { 500, 0, 0, 0 });
            this.timeoutWANNUD.Name = "timeoutWANNUD";
            this.timeoutWANNUD.Value = new decimal(new int[] { 5000, 0, 0, 0 });
            this.timeoutWANNUD.ValueChanged += new System.EventHandler(this.timeoutWANNUD_ValueChanged);
            // 
            // timeoutLANNUD
            // 
            this.timeoutLANNUD.Increment = new decimal(new int[] { 200, 0, 0, 0 });
            resources.ApplyResources(this.timeoutLANNUD, "timeoutLANNUD");
            this.timeoutLANNUD.Maximum = new decimal(new int[] { 20000, 0, 0, 0 });
            this.timeoutLANNUD.Minimum = new decimal(new int[] { 100, 0, 0, 0 });
            this.timeoutLANNUD.Name = "timeoutLANNUD";
            this.timeoutLANNUD.Value = new decimal(new int[] { 2000, 0, 0, 0 });
            this.timeoutLANNUD.ValueChanged += new System.EventHandler(this.timeoutLANNUD_ValueChanged);
            // 
            // msWANLabel
            // 
            resources.ApplyResources(this.msWANLabel, "msWANLabel");
            this.msWANLabel.Name = "msWANLabel";
            // 
            // msLANLabel
            // 
            resources.ApplyResources(this.msLANLabel, "msLANLabel");
            this.msLANLabel.Name = "msLANLabel";
            // 
            // networkTimeoutsGroupBox
            // 
            this.networkTimeoutsGroupBox.Controls.Add(this.sendICMPToTestCheckBox);
            this.networkTimeoutsGroupBox.Controls.Add(this.timeoutLANNUD);
            this.networkTimeoutsGroupBox.Controls.Add(this.msLANLabel);
            this.networkTimeoutsGroupBox.Controls.Add(this.timeoutWANNUD);
            this.networkTimeoutsGroupBox.Controls.Add(this.msWANLabel);
            this.networkTimeoutsGroupBox.Controls.Add(this.sendICMPToTestGroupBox);
            this.networkTimeoutsGroupBox.Controls.Add(this.timeoutWANLabel);
            this.networkTimeoutsGroupBox.Controls.Add(this.timeoutLANLabel);
            resources.ApplyResources(this.networkTimeoutsGroupBox, "networkTimeoutsGroupBox");
            this.networkTimeoutsGroupBox.Name = "networkTimeoutsGroupBox";
            this.networkTimeoutsGroupBox.TabStop = false;
            // 
            // NetworkTimeoutsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.networkTimeoutsGroupBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.defaultButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NetworkTimeoutsForm";
            this.sendICMPToTestGroupBox.ResumeLayout(false);
            this.sendICMPToTestGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.timeoutICMPNUD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.timeoutWANNUD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.timeoutLANNUD)).EndInit();
            this.networkTimeoutsGroupBox.ResumeLayout(false);
            this.networkTimeoutsGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.CheckBox sendICMPToTestCheckBox;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button defaultButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.NumericUpDown timeoutICMPNUD;
        private System.Windows.Forms.NumericUpDown timeoutWANNUD;
        private System.Windows.Forms.NumericUpDown timeoutLANNUD;
        private System.Windows.Forms.Label timeoutICMPLabel;
        private System.Windows.Forms.Label msICMPLabel;
        private System.Windows.Forms.Label timeoutWANLabel;
        private System.Windows.Forms.Label timeoutLANLabel;
        private System.Windows.Forms.Label msWANLabel;
        private System.Windows.Forms.Label msLANLabel;
        private System.Windows.Forms.GroupBox networkTimeoutsGroupBox;
        private System.Windows.Forms.GroupBox sendICMPToTestGroupBox;
    }
}
