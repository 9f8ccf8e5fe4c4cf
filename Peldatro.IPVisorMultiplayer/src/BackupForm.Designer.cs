namespace Peldatro.IPVisorMultiplayer
{
    partial class BackupForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupForm));
            this.label1 = new System.Windows.Forms.Label();
            this.cbDevice = new System.Windows.Forms.ComboBox();
            this.tvMainTree = new VisualComponents.TreeViewFixedCheck();
            this.label2 = new System.Windows.Forms.Label();
            this.tbDestinationFolder = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.btnRunBackup = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.lbIP = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.lbChannel = new System.Windows.Forms.Label();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.bgwBackup = new System.ComponentModel.BackgroundWorker();
            this.gbDataType = new System.Windows.Forms.GroupBox();
            this.rbSnapshot = new System.Windows.Forms.RadioButton();
            this.rbVideo = new System.Windows.Forms.RadioButton();
            this.gbDataType.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cbDevice
            // 
            this.cbDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDevice.FormattingEnabled = true;
            resources.ApplyResources(this.cbDevice, "cbDevice");
            this.cbDevice.Name = "cbDevice";
            this.cbDevice.DropDown += new System.EventHandler(this.cbDevice_DropDown);
            this.cbDevice.SelectedIndexChanged += new System.EventHandler(this.cbDevice_SelectedIndexChanged);
            // 
            // tvMainTree
            // 
            resources.ApplyResources(this.tvMainTree, "tvMainTree");
            this.tvMainTree.CheckBoxes = true;
            this.tvMainTree.Name = "tvMainTree";
            this.tvMainTree.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvMainTree_AfterCheck);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // tbDestinationFolder
            // 
            resources.ApplyResources(this.tbDestinationFolder, "tbDestinationFolder");
            this.tbDestinationFolder.Name = "tbDestinationFolder";
            this.tbDestinationFolder.TextChanged += new System.EventHandler(this.tbDestinationFolder_TextChanged);
            // 
            // btnBrowse
            // 
            resources.ApplyResources(this.btnBrowse, "btnBrowse");
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // btnRunBackup
            // 
            resources.ApplyResources(this.btnRunBackup, "btnRunBackup");
            this.btnRunBackup.Name = "btnRunBackup";
            this.btnRunBackup.UseVisualStyleBackColor = true;
            this.btnRunBackup.Click += new System.EventHandler(this.btnRunBackup_Click);
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.Name = "btnClose";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // lbIP
            // 
            resources.ApplyResources(this.lbIP, "lbIP");
            this.lbIP.Name = "lbIP";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // lbChannel
            // 
            resources.ApplyResources(this.lbChannel, "lbChannel");
            this.lbChannel.Name = "lbChannel";
            // 
            // bgwBackup
            // 
            this.bgwBackup.WorkerReportsProgress = true;
            this.bgwBackup.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwBackup_DoWork);
            this.bgwBackup.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgwBackup_ProgressChanged);
            this.bgwBackup.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwBackup_RunWorkerCompleted);
            // 
            // gbDataType
            // 
            this.gbDataType.Controls.Add(this.rbSnapshot);
            this.gbDataType.Controls.Add(this.rbVideo);
            resources.ApplyResources(this.gbDataType, "gbDataType");
            this.gbDataType.Name = "gbDataType";
            this.gbDataType.TabStop = false;
            // 
            // rbSnapshot
            // 
            resources.ApplyResources(this.rbSnapshot, "rbSnapshot");
            this.rbSnapshot.Name = "rbSnapshot";
            this.rbSnapshot.UseVisualStyleBackColor = true;
            this.rbSnapshot.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
            // 
            // rbVideo
            // 
            resources.ApplyResources(this.rbVideo, "rbVideo");
            this.rbVideo.Checked = true;
            this.rbVideo.Name = "rbVideo";
            this.rbVideo.TabStop = true;
            this.rbVideo.UseVisualStyleBackColor = true;
            this.rbVideo.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
            // 
            // BackupForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbDataType);
            this.Controls.Add(this.lbChannel);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.lbIP);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnRunBackup);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.tbDestinationFolder);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tvMainTree);
            this.Controls.Add(this.cbDevice);
            this.Controls.Add(this.label1);
            this.Name = "BackupForm";
            this.Shown += new System.EventHandler(this.BackupForm_Shown);
            this.gbDataType.ResumeLayout(false);
            this.gbDataType.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cbDevice;
        private VisualComponents.TreeViewFixedCheck tvMainTree;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbDestinationFolder;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.Button btnRunBackup;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lbIP;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label lbChannel;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.ComponentModel.BackgroundWorker bgwBackup;
        private System.Windows.Forms.GroupBox gbDataType;
        private System.Windows.Forms.RadioButton rbSnapshot;
        private System.Windows.Forms.RadioButton rbVideo;
    }
}
