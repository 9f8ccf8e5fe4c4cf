namespace Peldatro.BugReporter
{
    partial class ReporterProcess
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lbState;
        private System.Windows.Forms.ProgressBar pbSending;
        private System.Windows.Forms.Button btClose;
        private System.Windows.Forms.FlowLayoutPanel buttons;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReporterProcess));
            this.lbState = new System.Windows.Forms.Label();
            this.pbSending = new System.Windows.Forms.ProgressBar();
            this.btClose = new System.Windows.Forms.Button();
            this.buttons = new System.Windows.Forms.FlowLayoutPanel();
            this.buttons.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbState
            // 
            resources.ApplyResources(this.lbState, "lbState");
            this.lbState.Name = "lbState";
            // 
            // pbSending
            // 
            resources.ApplyResources(this.pbSending, "pbSending");
            this.pbSending.Name = "pbSending";
            this.pbSending.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 
            // btClose
            // 
            resources.ApplyResources(this.btClose, "btClose");
            this.btClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btClose.Enabled = false;
            this.btClose.Name = "btClose";
            this.btClose.UseVisualStyleBackColor = true;
            // 
            // buttons
            // 
            resources.ApplyResources(this.buttons, "buttons");
            this.buttons.Controls.Add(this.btClose);
            this.buttons.Name = "buttons";
            // 
            // ReporterProcess
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btClose;
            this.ControlBox = false;
            this.Controls.Add(this.lbState);
            this.Controls.Add(this.pbSending);
            this.Controls.Add(this.buttons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ReporterProcess";
            this.buttons.ResumeLayout(false);
            this.buttons.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
