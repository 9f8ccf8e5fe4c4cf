namespace ElbeTo {
    partial class UpdateFirmwareForm {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateFirmwareForm));
            this.btExit = new System.Windows.Forms.Button();
            this.btStart = new System.Windows.Forms.Button();
            this.pBar = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.tbLogin = new System.Windows.Forms.TextBox();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btFirmwareFileAdd = new System.Windows.Forms.Button();
            this.fileDialog = new System.Windows.Forms.OpenFileDialog();
            this.lblMessage = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.tbCurrentFirmware = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.cbIpHold = new System.Windows.Forms.CheckBox();
            this.lblErrorMessage = new System.Windows.Forms.Label();
            this.dgvFirmwareFiles = new System.Windows.Forms.DataGridView();
            this.colFirmwareFileName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btFirmwareFileRemove = new System.Windows.Forms.Button();
            this.btUp = new System.Windows.Forms.Button();
            this.btDown = new System.Windows.Forms.Button();
            this.btAuthenticationCheck = new System.Windows.Forms.Button();
            this.cbDefault = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.lbEnterLoginPassword = new System.Windows.Forms.Label();
            this.tmCheckBlink = new System.Windows.Forms.Timer(this.components);
            this.lbCheck = new System.Windows.Forms.Label();
            this.cbIPAddress = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dgvFirmwareFiles)).BeginInit();
            this.SuspendLayout();
            // 
            // btExit
            // 
            resources.ApplyResources(this.btExit, "btExit");
            this.btExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btExit.Name = "btExit";
            this.btExit.UseVisualStyleBackColor = true;
            this.btExit.Click += new System.EventHandler(this.btExit_Click);
            // 
            // btStart
            // 
            resources.ApplyResources(this.btStart, "btStart");
            this.btStart.Name = "btStart";
            this.btStart.UseVisualStyleBackColor = true;
            this.btStart.Click += new System.EventHandler(this.btStart_Click);
            // 
            // pBar
            // 
            resources.ApplyResources(this.pBar, "pBar");
            this.pBar.Name = "pBar";
            this.pBar.Step = 1;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tbLogin
            // 
            resources.ApplyResources(this.tbLogin, "tbLogin");
            this.tbLogin.Name = "tbLogin";
            this.tbLogin.EnabledChanged += new System.EventHandler(this.tbLogin_EnabledChanged);
            this.tbLogin.TextChanged += new System.EventHandler(this.tbLogin_TextChanged);
            // 
            // tbPassword
            // 
            resources.ApplyResources(this.tbPassword, "tbPassword");
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.TextChanged += new System.EventHandler(this.tbPassword_TextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // btFirmwareFileAdd
            // 
            resources.ApplyResources(this.btFirmwareFileAdd, "btFirmwareFileAdd");
            this.btFirmwareFileAdd.Name = "btFirmwareFileAdd";
            this.btFirmwareFileAdd.UseVisualStyleBackColor = true;
            this.btFirmwareFileAdd.Click += new System.EventHandler(this.btFirmwareFileAdd_Click);
            // 
            // fileDialog
            // 
            this.fileDialog.AddExtension = false;
            resources.ApplyResources(this.fileDialog, "fileDialog");
            this.fileDialog.Multiselect = true;
            // 
            // lblMessage
            // 
            resources.ApplyResources(this.lblMessage, "lblMessage");
            this.lblMessage.ForeColor = System.Drawing.Color.RoyalBlue;
            this.lblMessage.Name = "lblMessage";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // tbCurrentFirmware
            // 
            resources.ApplyResources(this.tbCurrentFirmware, "tbCurrentFirmware");
            this.tbCurrentFirmware.Name = "tbCurrentFirmware";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // cbIpHold
            // 
            resources.ApplyResources(this.cbIpHold, "cbIpHold");
            this.cbIpHold.Checked = true;
            this.cbIpHold.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbIpHold.Name = "cbIpHold";
            this.cbIpHold.UseVisualStyleBackColor = true;
            // 
            // lblErrorMessage
            // 
            resources.ApplyResources(this.lblErrorMessage, "lblErrorMessage");
            this.lblErrorMessage.ForeColor = System.Drawing.Color.Red;
            this.lblErrorMessage.Name = "lblErrorMessage";
            // 
            // dgvFirmwareFiles
            // 
            resources.ApplyResources(this.dgvFirmwareFiles, "dgvFirmwareFiles");
            this.dgvFirmwareFiles.AllowUserToAddRows = false;
            this.dgvFirmwareFiles.AllowUserToDeleteRows = false;
            this.dgvFirmwareFiles.AllowUserToResizeRows = false;
            this.dgvFirmwareFiles.BackgroundColor = System.Drawing.Color.White;
            this.dgvFirmwareFiles.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dgvFirmwareFiles.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgvFirmwareFiles.ColumnHeadersVisible = false;
            this.dgvFirmwareFiles.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colFirmwareFileName});
            this.dgvFirmwareFiles.EnableHeadersVisualStyles = false;
            this.dgvFirmwareFiles.MultiSelect = false;
            this.dgvFirmwareFiles.Name = "dgvFirmwareFiles";
            this.dgvFirmwareFiles.ReadOnly = true;
            this.dgvFirmwareFiles.RowHeadersVisible = false;
            this.dgvFirmwareFiles.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvFirmwareFiles.StandardTab = true;
            this.dgvFirmwareFiles.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dgvFirmwareFiles_CellFormatting);
            this.dgvFirmwareFiles.SelectionChanged += new System.EventHandler(this.dgvFirmwareFiles_SelectionChanged);
            // 
            // colFirmwareFileName
            // 
            this.colFirmwareFileName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.colFirmwareFileName, "colFirmwareFileName");
            this.colFirmwareFileName.Name = "colFirmwareFileName";
            this.colFirmwareFileName.ReadOnly = true;
            // 
            // btFirmwareFileRemove
            // 
            resources.ApplyResources(this.btFirmwareFileRemove, "btFirmwareFileRemove");
            this.btFirmwareFileRemove.Name = "btFirmwareFileRemove";
            this.btFirmwareFileRemove.UseVisualStyleBackColor = true;
            this.btFirmwareFileRemove.Click += new System.EventHandler(this.btFirmwareFileRemove_Click);
            // 
            // btUp
            // 
            resources.ApplyResources(this.btUp, "btUp");
            this.btUp.Name = "btUp";
            this.btUp.UseVisualStyleBackColor = true;
            this.btUp.Click += new System.EventHandler(this.btUp_Click);
            // 
            // btDown
            // 
            resources.ApplyResources(this.btDown, "btDown");
            this.btDown.Name = "btDown";
            this.btDown.UseVisualStyleBackColor = true;
            this.btDown.Click += new System.EventHandler(this.btDown_Click);
            // 
            // btAuthenticationCheck
            // 
            resources.ApplyResources(this.btAuthenticationCheck, "btAuthenticationCheck");
            this.btAuthenticationCheck.Name = "btAuthenticationCheck";
            this.btAuthenticationCheck.UseVisualStyleBackColor = true;
            this.btAuthenticationCheck.Click += new System.EventHandler(this.btAuthenticationCheck_Click);
            // 
            // cbDefault
            // 
            resources.ApplyResources(this.cbDefault, "cbDefault");
            this.cbDefault.Name = "cbDefault";
            this.cbDefault.UseVisualStyleBackColor = true;
            this.cbDefault.CheckedChanged += new System.EventHandler(this.cbDefault_CheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // lbEnterLoginPassword
            // 
            resources.ApplyResources(this.lbEnterLoginPassword, "lbEnterLoginPassword");
            this.lbEnterLoginPassword.ForeColor = System.Drawing.Color.Blue;
            this.lbEnterLoginPassword.Name = "lbEnterLoginPassword";
            // 
            // tmCheckBlink
            // 
            this.tmCheckBlink.Interval = 500;
            this.tmCheckBlink.Tick += new System.EventHandler(this.tmCheckBlink_Tick);
            // 
            // lbCheck
            // 
            resources.ApplyResources(this.lbCheck, "lbCheck");
            this.lbCheck.ForeColor = System.Drawing.Color.Blue;
            this.lbCheck.Name = "lbCheck";
            // 
            // cbIPAddress
            // 
            resources.ApplyResources(this.cbIPAddress, "cbIPAddress");
            this.cbIPAddress.FormattingEnabled = true;
            this.cbIPAddress.Name = "cbIPAddress";
            this.cbIPAddress.SelectedIndexChanged += new System.EventHandler(this.cbIPAddress_SelectedIndexChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // UpdateFirmwareForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btExit;
            this.Controls.Add(this.label4);
            this.Controls.Add(this.cbIPAddress);
            this.Controls.Add(this.lbCheck);
            this.Controls.Add(this.lbEnterLoginPassword);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cbDefault);
            this.Controls.Add(this.btAuthenticationCheck);
            this.Controls.Add(this.btDown);
            this.Controls.Add(this.btUp);
            this.Controls.Add(this.btFirmwareFileRemove);
            this.Controls.Add(this.dgvFirmwareFiles);
            this.Controls.Add(this.cbIpHold);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.tbCurrentFirmware);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.lblErrorMessage);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btFirmwareFileAdd);
            this.Controls.Add(this.tbPassword);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbLogin);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pBar);
            this.Controls.Add(this.btStart);
            this.Controls.Add(this.btExit);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateFirmwareForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UpdateFirmwareForm_FormClosing);
            this.Load += new System.EventHandler(this.UpdateFirmwareForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvFirmwareFiles)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button btExit;
        private System.Windows.Forms.Button btStart;
        private System.Windows.Forms.ProgressBar pBar;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbLogin;
        private System.Windows.Forms.TextBox tbPassword;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btFirmwareFileAdd;
        private System.Windows.Forms.OpenFileDialog fileDialog;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox tbCurrentFirmware;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.CheckBox cbIpHold;
        private System.Windows.Forms.Label lblErrorMessage;
        private System.Windows.Forms.DataGridView dgvFirmwareFiles;
        private System.Windows.Forms.DataGridViewTextBoxColumn colFirmwareFileName;
        private System.Windows.Forms.Button btFirmwareFileRemove;
        private System.Windows.Forms.Button btUp;
        private System.Windows.Forms.Button btDown;
        private System.Windows.Forms.Button btAuthenticationCheck;
        private System.Windows.Forms.CheckBox cbDefault;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lbEnterLoginPassword;
        private System.Windows.Forms.Timer tmCheckBlink;
        private System.Windows.Forms.Label lbCheck;
        private System.Windows.Forms.ComboBox cbIPAddress;
        private System.Windows.Forms.Label label4;
    }
}
