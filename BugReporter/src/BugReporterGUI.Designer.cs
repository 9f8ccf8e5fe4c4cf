namespace Peldatro.BugReporter
{
    partial class BugReporterGUI
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lbText;
        private System.Windows.Forms.Button btSend;
        private System.Windows.Forms.Button btCancel;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BugReporterGUI));
            this.lbText = new System.Windows.Forms.Label();
            this.btSend = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.buttons = new System.Windows.Forms.FlowLayoutPanel();
            this.buttons.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbText
            // 
            resources.ApplyResources(this.lbText, "lbText");
            this.lbText.Name = "lbText";
            // 
            // btSend
            // 
            resources.ApplyResources(this.btSend, "btSend");
            this.btSend.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btSend.Name = "btSend";
            this.btSend.UseVisualStyleBackColor = true;
            // 
            // btCancel
            // 
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // buttons
            // 
            resources.ApplyResources(this.buttons, "buttons");
            this.buttons.Controls.Add(this.btCancel);
            this.buttons.Controls.Add(this.btSend);
            this.buttons.Name = "buttons";
            // 
            // BugReporterGUI
            // 
            this.AcceptButton = this.btSend;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.lbText);
            this.Controls.Add(this.buttons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BugReporterGUI";
            this.ActiveControl = this.btSend;
            this.buttons.ResumeLayout(false);
            this.buttons.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
