namespace Peldatro.FilePlayer
{
    partial class ApplicationSettingsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApplicationSettingsForm));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.captureFrameFolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.settingsTabPage = new System.Windows.Forms.TabPage();
            this.gbSettings = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.rbOsdOn = new System.Windows.Forms.RadioButton();
            this.rbOsdOff = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.rbBtnPrinterSelect = new System.Windows.Forms.RadioButton();
            this.rbBtnPrinterDefault = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.btnCaptureFolderSelect = new System.Windows.Forms.Button();
            this.nUpDwMonitorNumber = new System.Windows.Forms.NumericUpDown();
            this.txtBxCaptureFrameFolder = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.storageTabPage = new System.Windows.Forms.TabPage();
            this.rbMySQL = new System.Windows.Forms.RadioButton();
            this.registrSQLRadioButton = new System.Windows.Forms.RadioButton();
            this.registrFileSystemRadioButton = new System.Windows.Forms.RadioButton();
            this.btnEdit = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.rootFolderList = new System.Windows.Forms.DataGridView();
            this.dir = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dirLogin = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dirPassword = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rootFoldersDataSet = new System.Data.DataSet();
            this.rootFolders = new System.Data.DataTable();
            this.dataColumn1 = new System.Data.DataColumn();
            this.dataColumn2 = new System.Data.DataColumn();
            this.dataColumn3 = new System.Data.DataColumn();
            this.dataColumn4 = new System.Data.DataColumn();
            this.dataColumn5 = new System.Data.DataColumn();
            this.gbDBServer = new System.Windows.Forms.GroupBox();
            this.label22 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.label26 = new System.Windows.Forms.Label();
            this.btnRefreshDBServers = new System.Windows.Forms.Button();
            this.txtBxDBPass = new System.Windows.Forms.TextBox();
            this.txtBxDBLogin = new System.Windows.Forms.TextBox();
            this.txtBxDBName = new System.Windows.Forms.TextBox();
            this.cmbDBServer = new System.Windows.Forms.ComboBox();
            this.aboutTabPage = new System.Windows.Forms.TabPage();
            this.developerMail = new System.Windows.Forms.LinkLabel();
            this.label20 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.tabControl.SuspendLayout();
            this.settingsTabPage.SuspendLayout();
            this.gbSettings.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nUpDwMonitorNumber)).BeginInit();
            this.storageTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rootFolderList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rootFoldersDataSet)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rootFolders)).BeginInit();
            this.gbDBServer.SuspendLayout();
            this.aboutTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnSave
            // 
            resources.ApplyResources(this.btnSave, "btnSave");
            this.btnSave.Name = "btnSave";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // captureFrameFolderBrowserDialog
            // 
            resources.ApplyResources(this.captureFrameFolderBrowserDialog, "captureFrameFolderBrowserDialog");
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.settingsTabPage);
            this.tabControl.Controls.Add(this.storageTabPage);
            this.tabControl.Controls.Add(this.aboutTabPage);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            // 
            // settingsTabPage
            // 
            this.settingsTabPage.Controls.Add(this.gbSettings);
            resources.ApplyResources(this.settingsTabPage, "settingsTabPage");
            this.settingsTabPage.Name = "settingsTabPage";
            this.settingsTabPage.UseVisualStyleBackColor = true;
            // 
            // gbSettings
            // 
            this.gbSettings.Controls.Add(this.label5);
            this.gbSettings.Controls.Add(this.panel3);
            this.gbSettings.Controls.Add(this.panel2);
            this.gbSettings.Controls.Add(this.panel1);
            this.gbSettings.Controls.Add(this.label1);
            this.gbSettings.Controls.Add(this.btnCaptureFolderSelect);
            this.gbSettings.Controls.Add(this.nUpDwMonitorNumber);
            this.gbSettings.Controls.Add(this.txtBxCaptureFrameFolder);
            this.gbSettings.Controls.Add(this.label4);
            this.gbSettings.Controls.Add(this.label3);
            this.gbSettings.Controls.Add(this.label2);
            resources.ApplyResources(this.gbSettings, "gbSettings");
            this.gbSettings.Name = "gbSettings";
            this.gbSettings.TabStop = false;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // panel3
            // 
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.rbOsdOn);
            this.panel2.Controls.Add(this.rbOsdOff);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // rbOsdOn
            // 
            resources.ApplyResources(this.rbOsdOn, "rbOsdOn");
            this.rbOsdOn.Name = "rbOsdOn";
            this.rbOsdOn.TabStop = true;
            this.rbOsdOn.UseVisualStyleBackColor = true;
            // 
            // rbOsdOff
            // 
            resources.ApplyResources(this.rbOsdOff, "rbOsdOff");
            this.rbOsdOff.Name = "rbOsdOff";
            this.rbOsdOff.TabStop = true;
            this.rbOsdOff.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.rbBtnPrinterSelect);
            this.panel1.Controls.Add(this.rbBtnPrinterDefault);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // rbBtnPrinterSelect
            // 
            resources.ApplyResources(this.rbBtnPrinterSelect, "rbBtnPrinterSelect");
            this.rbBtnPrinterSelect.Name = "rbBtnPrinterSelect";
            this.rbBtnPrinterSelect.TabStop = true;
            this.rbBtnPrinterSelect.UseVisualStyleBackColor = true;
            // 
            // rbBtnPrinterDefault
            // 
            resources.ApplyResources(this.rbBtnPrinterDefault, "rbBtnPrinterDefault");
            this.rbBtnPrinterDefault.Name = "rbBtnPrinterDefault";
            this.rbBtnPrinterDefault.TabStop = true;
            this.rbBtnPrinterDefault.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // btnCaptureFolderSelect
            // 
            resources.ApplyResources(this.btnCaptureFolderSelect, "btnCaptureFolderSelect");
            this.btnCaptureFolderSelect.Name = "btnCaptureFolderSelect";
            this.btnCaptureFolderSelect.UseVisualStyleBackColor = true;
            this.btnCaptureFolderSelect.Click += new System.EventHandler(this.btnCaptureFolderSelect_Click);
            // 
            // nUpDwMonitorNumber
            // 
            resources.ApplyResources(this.nUpDwMonitorNumber, "nUpDwMonitorNumber");
            this.nUpDwMonitorNumber.Maximum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.nUpDwMonitorNumber.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nUpDwMonitorNumber.Name = "nUpDwMonitorNumber";
            this.nUpDwMonitorNumber.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // txtBxCaptureFrameFolder
            // 
            resources.ApplyResources(this.txtBxCaptureFrameFolder, "txtBxCaptureFrameFolder");
            this.txtBxCaptureFrameFolder.Name = "txtBxCaptureFrameFolder";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // storageTabPage
            // 
            this.storageTabPage.Controls.Add(this.rbMySQL);
            this.storageTabPage.Controls.Add(this.registrSQLRadioButton);
            this.storageTabPage.Controls.Add(this.registrFileSystemRadioButton);
            this.storageTabPage.Controls.Add(this.btnEdit);
            this.storageTabPage.Controls.Add(this.btnRemove);
            this.storageTabPage.Controls.Add(this.btnAdd);
            this.storageTabPage.Controls.Add(this.rootFolderList);
            this.storageTabPage.Controls.Add(this.gbDBServer);
            resources.ApplyResources(this.storageTabPage, "storageTabPage");
            this.storageTabPage.Name = "storageTabPage";
            this.storageTabPage.UseVisualStyleBackColor = true;
            this.storageTabPage.Enter += new System.EventHandler(this.dataBasePage_Enter);
            // 
            // rbMySQL
            // 
            resources.ApplyResources(this.rbMySQL, "rbMySQL");
            this.rbMySQL.Name = "rbMySQL";
            this.rbMySQL.TabStop = true;
            this.rbMySQL.UseVisualStyleBackColor = true;
            this.rbMySQL.CheckedChanged += new System.EventHandler(this.rbMySQL_CheckedChanged);
            // 
            // registrSQLRadioButton
            // 
            resources.ApplyResources(this.registrSQLRadioButton, "registrSQLRadioButton");
            this.registrSQLRadioButton.Name = "registrSQLRadioButton";
            this.registrSQLRadioButton.TabStop = true;
            this.registrSQLRadioButton.UseVisualStyleBackColor = true;
            this.registrSQLRadioButton.CheckedChanged += new System.EventHandler(this.registrSQLRadioButton_CheckedChanged);
            // 
            // registrFileSystemRadioButton
            // 
            resources.ApplyResources(this.registrFileSystemRadioButton, "registrFileSystemRadioButton");
            this.registrFileSystemRadioButton.Name = "registrFileSystemRadioButton";
            this.registrFileSystemRadioButton.TabStop = true;
            this.registrFileSystemRadioButton.UseVisualStyleBackColor = true;
            this.registrFileSystemRadioButton.CheckedChanged += new System.EventHandler(this.registrFileSystemRadioButton_CheckedChanged);
            // 
            // btnEdit
            // 
            resources.ApplyResources(this.btnEdit, "btnEdit");
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.UseVisualStyleBackColor = true;
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // btnRemove
            // 
            resources.ApplyResources(this.btnRemove, "btnRemove");
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnAdd
            // 
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // rootFolderList
            // 
            this.rootFolderList.AllowUserToAddRows = false;
            this.rootFolderList.AllowUserToDeleteRows = false;
            this.rootFolderList.AllowUserToResizeColumns = false;
            this.rootFolderList.AllowUserToResizeRows = false;
            resources.ApplyResources(this.rootFolderList, "rootFolderList");
            this.rootFolderList.AutoGenerateColumns = false;
            this.rootFolderList.BackgroundColor = System.Drawing.Color.White;
            this.rootFolderList.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.rootFolderList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.rootFolderList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dir,
            this.dirLogin,
            this.dirPassword});
            this.rootFolderList.DataMember = "RootFolders";
            this.rootFolderList.DataSource = this.rootFoldersDataSet;
            this.rootFolderList.EnableHeadersVisualStyles = false;
            this.rootFolderList.MultiSelect = false;
            this.rootFolderList.Name = "rootFolderList";
            this.rootFolderList.ReadOnly = true;
            this.rootFolderList.RowHeadersVisible = false;
            this.rootFolderList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // dir
            // 
            this.dir.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dir.DataPropertyName = "dir";
            resources.ApplyResources(this.dir, "dir");
            this.dir.Name = "dir";
            this.dir.ReadOnly = true;
            // 
            // dirLogin
            // 
            this.dirLogin.DataPropertyName = "dir_login";
            resources.ApplyResources(this.dirLogin, "dirLogin");
            this.dirLogin.Name = "dirLogin";
            this.dirLogin.ReadOnly = true;
            // 
            // dirPassword
            // 
            this.dirPassword.DataPropertyName = "dir_pass";
            resources.ApplyResources(this.dirPassword, "dirPassword");
            this.dirPassword.Name = "dirPassword";
            this.dirPassword.ReadOnly = true;
            // 
            // rootFoldersDataSet
            // 
            this.rootFoldersDataSet.DataSetName = "RootFoldersDataSet";
            this.rootFoldersDataSet.Tables.AddRange(new System.Data.DataTable[] {
            this.rootFolders});
            // 
            // rootFolders
            // 
            this.rootFolders.Columns.AddRange(new System.Data.DataColumn[] {
            this.dataColumn1,
            this.dataColumn2,
            this.dataColumn3,
            this.dataColumn4,
            this.dataColumn5});
            this.rootFolders.TableName = "RootFolders";
            // 
            // dataColumn1
            // 
            this.dataColumn1.Caption = "Folder";
            this.dataColumn1.ColumnName = "dir";
            // 
            // dataColumn2
            // 
            this.dataColumn2.Caption = "Login";
            this.dataColumn2.ColumnName = "dir_login";
            // 
            // dataColumn3
            // 
            this.dataColumn3.Caption = "Password";
            this.dataColumn3.ColumnName = "dir_pass";
            // 
            // dataColumn4
            // 
            this.dataColumn4.Caption = "Autoclear type";
            this.dataColumn4.ColumnName = "auto_clear_type";
            // 
            // dataColumn5
            // 
            this.dataColumn5.Caption = "Free space limit";
            this.dataColumn5.ColumnName = "free_space_limit";
            this.dataColumn5.DataType = typeof(uint);
            this.dataColumn5.DefaultValue = 0u;
            // 
            // gbDBServer
            // 
            resources.ApplyResources(this.gbDBServer, "gbDBServer");
            this.gbDBServer.Controls.Add(this.label22);
            this.gbDBServer.Controls.Add(this.label24);
            this.gbDBServer.Controls.Add(this.label25);
            this.gbDBServer.Controls.Add(this.label26);
            this.gbDBServer.Controls.Add(this.btnRefreshDBServers);
            this.gbDBServer.Controls.Add(this.txtBxDBPass);
            this.gbDBServer.Controls.Add(this.txtBxDBLogin);
            this.gbDBServer.Controls.Add(this.txtBxDBName);
            this.gbDBServer.Controls.Add(this.cmbDBServer);
            this.gbDBServer.Name = "gbDBServer";
            this.gbDBServer.TabStop = false;
            // 
            // label22
            // 
            resources.ApplyResources(this.label22, "label22");
            this.label22.Name = "label22";
            // 
            // label24
            // 
            resources.ApplyResources(this.label24, "label24");
            this.label24.Name = "label24";
            // 
            // label25
            // 
            resources.ApplyResources(this.label25, "label25");
            this.label25.Name = "label25";
            // 
            // label26
            // 
            resources.ApplyResources(this.label26, "label26");
            this.label26.Name = "label26";
            // 
            // btnRefreshDBServers
            // 
            resources.ApplyResources(this.btnRefreshDBServers, "btnRefreshDBServers");
            this.btnRefreshDBServers.Name = "btnRefreshDBServers";
            this.btnRefreshDBServers.UseVisualStyleBackColor = true;
            this.btnRefreshDBServers.Click += new System.EventHandler(this.btnRefreshDBServers_Click);
            // 
            // txtBxDBPass
            // 
            resources.ApplyResources(this.txtBxDBPass, "txtBxDBPass");
            this.txtBxDBPass.Name = "txtBxDBPass";
            // 
            // txtBxDBLogin
            // 
            resources.ApplyResources(this.txtBxDBLogin, "txtBxDBLogin");
            this.txtBxDBLogin.Name = "txtBxDBLogin";
            // 
            // txtBxDBName
            // 
            resources.ApplyResources(this.txtBxDBName, "txtBxDBName");
            this.txtBxDBName.Name = "txtBxDBName";
            // 
            // cmbDBServer
            // 
            resources.ApplyResources(this.cmbDBServer, "cmbDBServer");
            this.cmbDBServer.FormattingEnabled = true;
            this.cmbDBServer.Name = "cmbDBServer";
            // 
            // aboutTabPage
            // 
            this.aboutTabPage.Controls.Add(this.developerMail);
            this.aboutTabPage.Controls.Add(this.label20);
            this.aboutTabPage.Controls.Add(this.label19);
            this.aboutTabPage.Controls.Add(this.label18);
            this.aboutTabPage.Controls.Add(this.label9);
            resources.ApplyResources(this.aboutTabPage, "aboutTabPage");
            this.aboutTabPage.Name = "aboutTabPage";
            this.aboutTabPage.UseVisualStyleBackColor = true;
            // 
            // developerMail
            // 
            resources.ApplyResources(this.developerMail, "developerMail");
            this.developerMail.Name = "developerMail";
            this.developerMail.TabStop = true;
            this.developerMail.VisitedLinkColor = System.Drawing.Color.Blue;
            this.developerMail.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.developerMail_LinkClicked);
            // 
            // label20
            // 
            resources.ApplyResources(this.label20, "label20");
            this.label20.Name = "label20";
            // 
            // label19
            // 
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            // 
            // label18
            // 
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // ApplicationSettingsForm
            // 
            this.AcceptButton = this.btnSave;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ApplicationSettingsForm";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.ApplicationSettingsForm_Load);
            this.tabControl.ResumeLayout(false);
            this.settingsTabPage.ResumeLayout(false);
            this.gbSettings.ResumeLayout(false);
            this.gbSettings.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nUpDwMonitorNumber)).EndInit();
            this.storageTabPage.ResumeLayout(false);
            this.storageTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rootFolderList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rootFoldersDataSet)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rootFolders)).EndInit();
            this.gbDBServer.ResumeLayout(false);
            this.gbDBServer.PerformLayout();
            this.aboutTabPage.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.FolderBrowserDialog captureFrameFolderBrowserDialog;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage settingsTabPage;
        private System.Windows.Forms.NumericUpDown nUpDwMonitorNumber;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnCaptureFolderSelect;
        private System.Windows.Forms.RadioButton rbBtnPrinterSelect;
        private System.Windows.Forms.RadioButton rbBtnPrinterDefault;
        private System.Windows.Forms.TextBox txtBxCaptureFrameFolder;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TabPage aboutTabPage;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.GroupBox gbSettings;
        private System.Windows.Forms.TabPage storageTabPage;
        private System.Windows.Forms.GroupBox gbDBServer;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Button btnRefreshDBServers;
        private System.Windows.Forms.TextBox txtBxDBPass;
        private System.Windows.Forms.TextBox txtBxDBLogin;
        private System.Windows.Forms.TextBox txtBxDBName;
        private System.Windows.Forms.ComboBox cmbDBServer;
        private System.Windows.Forms.DataGridView rootFolderList;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Button btnEdit;
        private System.Data.DataSet rootFoldersDataSet;
        private System.Data.DataTable rootFolders;
        private System.Windows.Forms.RadioButton registrSQLRadioButton;
        private System.Windows.Forms.RadioButton registrFileSystemRadioButton;
        private System.Data.DataColumn dataColumn1;
        private System.Data.DataColumn dataColumn2;
        private System.Data.DataColumn dataColumn3;
        private System.Data.DataColumn dataColumn4;
        private System.Data.DataColumn dataColumn5;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton rbOsdOff;
        private System.Windows.Forms.RadioButton rbOsdOn;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.DataGridViewTextBoxColumn dir;
        private System.Windows.Forms.DataGridViewTextBoxColumn dirLogin;
        private System.Windows.Forms.DataGridViewTextBoxColumn dirPassword;
        private System.Windows.Forms.RadioButton rbMySQL;
        private System.Windows.Forms.LinkLabel developerMail;
    }
}
