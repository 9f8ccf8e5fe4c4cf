namespace Peldatro.Security
{
    partial class IdentificationForm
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
            this.lbAdministrator = new System.Windows.Forms.Label();
            this.tbAdministrator = new System.Windows.Forms.TextBox();
            this.lbAdministratorConfirm = new System.Windows.Forms.Label();
            this.tbAdministratorConfirm = new System.Windows.Forms.TextBox();
            this.lbOperator = new System.Windows.Forms.Label();
            this.tbOperator = new System.Windows.Forms.TextBox();
            this.lbOperatorConfirm = new System.Windows.Forms.Label();
            this.tbOperatorConfirm = new System.Windows.Forms.TextBox();
            this.lbError = new System.Windows.Forms.Label();
            this.btOk = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbAdministrator
            // 
            this.lbAdministrator.AutoSize = true;
            this.lbAdministrator.Location = new System.Drawing.Point(12, 15);
            this.lbAdministrator.Name = "lbAdministrator";
            this.lbAdministrator.TabIndex = 0;
            // 
            // tbAdministrator
            // 
            this.tbAdministrator.Location = new System.Drawing.Point(150, 12);
            this.tbAdministrator.Name = "tbAdministrator";
            this.tbAdministrator.Size = new System.Drawing.Size(160, 20);
            this.tbAdministrator.TabIndex = 1;
            this.tbAdministrator.UseSystemPasswordChar = true;
            // 
            // lbAdministratorConfirm
            // 
            this.lbAdministratorConfirm.AutoSize = true;
            this.lbAdministratorConfirm.Location = new System.Drawing.Point(12, 41);
            this.lbAdministratorConfirm.Name = "lbAdministratorConfirm";
            this.lbAdministratorConfirm.TabIndex = 2;
            // 
            // tbAdministratorConfirm
            // 
            this.tbAdministratorConfirm.Location = new System.Drawing.Point(150, 38);
            this.tbAdministratorConfirm.Name = "tbAdministratorConfirm";
            this.tbAdministratorConfirm.Size = new System.Drawing.Size(160, 20);
            this.tbAdministratorConfirm.TabIndex = 3;
            this.tbAdministratorConfirm.UseSystemPasswordChar = true;
            // 
            // lbOperator
            // 
            this.lbOperator.AutoSize = true;
            this.lbOperator.Location = new System.Drawing.Point(12, 75);
            this.lbOperator.Name = "lbOperator";
            this.lbOperator.TabIndex = 4;
            // 
            // tbOperator
            // 
            this.tbOperator.Location = new System.Drawing.Point(150, 72);
            this.tbOperator.Name = "tbOperator";
            this.tbOperator.Size = new System.Drawing.Size(160, 20);
            this.tbOperator.TabIndex = 5;
            this.tbOperator.UseSystemPasswordChar = true;
            // 
            // lbOperatorConfirm
            // 
            this.lbOperatorConfirm.AutoSize = true;
            this.lbOperatorConfirm.Location = new System.Drawing.Point(12, 101);
            this.lbOperatorConfirm.Name = "lbOperatorConfirm";
            this.lbOperatorConfirm.TabIndex = 6;
            // 
            // tbOperatorConfirm
            // 
            this.tbOperatorConfirm.Location = new System.Drawing.Point(150, 98);
            this.tbOperatorConfirm.Name = "tbOperatorConfirm";
            this.tbOperatorConfirm.Size = new System.Drawing.Size(160, 20);
            this.tbOperatorConfirm.TabIndex = 7;
            this.tbOperatorConfirm.UseSystemPasswordChar = true;
            // 
            // lbError
            // 
            this.lbError.ForeColor = System.Drawing.Color.Red;
            this.lbError.Location = new System.Drawing.Point(12, 126);
            this.lbError.Name = "lbError";
            this.lbError.Size = new System.Drawing.Size(298, 18);
            this.lbError.TabIndex = 8;
            // 
            // btOk
            // 
            this.btOk.Location = new System.Drawing.Point(154, 150);
            this.btOk.Name = "btOk";
            this.btOk.Size = new System.Drawing.Size(75, 23);
            this.btOk.TabIndex = 9;
            this.btOk.UseVisualStyleBackColor = true;
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(235, 150);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 10;
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // IdentificationForm
            // 
            this.AcceptButton = this.btOk;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(324, 185);
            this.Controls.Add(this.lbAdministrator);
            this.Controls.Add(this.tbAdministrator);
            this.Controls.Add(this.lbAdministratorConfirm);
            this.Controls.Add(this.tbAdministratorConfirm);
            this.Controls.Add(this.lbOperator);
            this.Controls.Add(this.tbOperator);
            this.Controls.Add(this.lbOperatorConfirm);
            this.Controls.Add(this.tbOperatorConfirm);
            this.Controls.Add(this.lbError);
            this.Controls.Add(this.btOk);
            this.Controls.Add(this.btCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IdentificationForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Load += new System.EventHandler(this.IdentificationForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lbAdministrator;
        private System.Windows.Forms.TextBox tbAdministrator;
        private System.Windows.Forms.Label lbAdministratorConfirm;
        private System.Windows.Forms.TextBox tbAdministratorConfirm;
        private System.Windows.Forms.Label lbOperator;
        private System.Windows.Forms.TextBox tbOperator;
        private System.Windows.Forms.Label lbOperatorConfirm;
        private System.Windows.Forms.TextBox tbOperatorConfirm;
        private System.Windows.Forms.Label lbError;
        private System.Windows.Forms.Button btOk;
        private System.Windows.Forms.Button btCancel;
    }
}
