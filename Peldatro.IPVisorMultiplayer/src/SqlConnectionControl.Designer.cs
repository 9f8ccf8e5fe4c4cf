using System.ComponentModel;
using System.Windows.Forms;

namespace Peldatro.IPVisorMultiplayer
{
    partial class SqlConnectionControl
    {
        private IContainer components = null;

        private RadioButton rbWindowsAuthorization;
        private RadioButton rbSqlAuthorization;
        private Label UserNameLabel;
        private Label PasswordLabel;
        private TextBox tbUserName;
        private TextBox tbPassword;
        private TextBox tbDatabase;
        private Label DatabaseLabel;
        private Label InstanceLabel;
        private GroupBox gbAuthorization;
        private Button btCheck;
        private Button btRefresh;
        private GroupBox gbConnect;
        private ComboBox cbInstance;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">Free <see langword="true"/> managed resource; otherwise, <see langword="false"/>.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SqlConnectionControl));
            this.rbWindowsAuthorization = new System.Windows.Forms.RadioButton();
            this.rbSqlAuthorization = new System.Windows.Forms.RadioButton();
            this.UserNameLabel = new System.Windows.Forms.Label();
            this.PasswordLabel = new System.Windows.Forms.Label();
            this.tbUserName = new System.Windows.Forms.TextBox();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.tbDatabase = new System.Windows.Forms.TextBox();
            this.DatabaseLabel = new System.Windows.Forms.Label();
            this.InstanceLabel = new System.Windows.Forms.Label();
            this.gbAuthorization = new System.Windows.Forms.GroupBox();
            this.btCheck = new System.Windows.Forms.Button();
            this.btRefresh = new System.Windows.Forms.Button();
            this.gbConnect = new System.Windows.Forms.GroupBox();
            this.cbInstance = new System.Windows.Forms.ComboBox();
            this.gbAuthorization.SuspendLayout();
            this.gbConnect.SuspendLayout();
            this.SuspendLayout();
            // 
            // rbWindowsAuthorization
            // 
            resources.ApplyResources(this.rbWindowsAuthorization, "rbWindowsAuthorization");
            this.rbWindowsAuthorization.Name = "rbWindowsAuthorization";
            this.rbWindowsAuthorization.UseVisualStyleBackColor = true;
            this.rbWindowsAuthorization.CheckedChanged += new System.EventHandler(this.rbWindowsAuthorization_CheckedChanged);
            // 
            // rbSqlAuthorization
            // 
            resources.ApplyResources(this.rbSqlAuthorization, "rbSqlAuthorization");
            this.rbSqlAuthorization.Checked = true;
            this.rbSqlAuthorization.Name = "rbSqlAuthorization";
            this.rbSqlAuthorization.TabStop = true;
            this.rbSqlAuthorization.UseVisualStyleBackColor = true;
            // 
            // UserNameLabel
            // 
            resources.ApplyResources(this.UserNameLabel, "UserNameLabel");
            this.UserNameLabel.Name = "UserNameLabel";
            // 
            // PasswordLabel
            // 
            resources.ApplyResources(this.PasswordLabel, "PasswordLabel");
            this.PasswordLabel.Name = "PasswordLabel";
            // 
            // tbUserName
            // 
            resources.ApplyResources(this.tbUserName, "tbUserName");
            this.tbUserName.Name = "tbUserName";
            // 
            // tbPassword
            // 
            resources.ApplyResources(this.tbPassword, "tbPassword");
            this.tbPassword.Name = "tbPassword";
            // 
            // tbDatabase
            // 
            resources.ApplyResources(this.tbDatabase, "tbDatabase");
            this.tbDatabase.Name = "tbDatabase";
            // 
            // DatabaseLabel
            // 
            resources.ApplyResources(this.DatabaseLabel, "DatabaseLabel");
            this.DatabaseLabel.Name = "DatabaseLabel";
            // 
            // InstanceLabel
            // 
            resources.ApplyResources(this.InstanceLabel, "InstanceLabel");
            this.InstanceLabel.Name = "InstanceLabel";
            // 
            // gbAuthorization
            // 
            this.gbAuthorization.Controls.Add(this.rbWindowsAuthorization);
            this.gbAuthorization.Controls.Add(this.rbSqlAuthorization);
            this.gbAuthorization.Controls.Add(this.UserNameLabel);
            this.gbAuthorization.Controls.Add(this.PasswordLabel);
            this.gbAuthorization.Controls.Add(this.tbUserName);
            this.gbAuthorization.Controls.Add(this.tbPassword);
            resources.ApplyResources(this.gbAuthorization, "gbAuthorization");
            this.gbAuthorization.Name = "gbAuthorization";
            this.gbAuthorization.TabStop = false;
            // 
            // btCheck
            // 
            resources.ApplyResources(this.btCheck, "btCheck");
            this.btCheck.Name = "btCheck";
            this.btCheck.UseVisualStyleBackColor = true;
            this.btCheck.Click += new System.EventHandler(this.btCheck_Click);
            // 
            // btRefresh
            // 
            resources.ApplyResources(this.btRefresh, "btRefresh");
            this.btRefresh.Name = "btRefresh";
            this.btRefresh.UseVisualStyleBackColor = true;
            this.btRefresh.Click += new System.EventHandler(this.btRefresh_Click);
            // 
            // gbConnect
            // 
            this.gbConnect.Controls.Add(this.cbInstance);
            this.gbConnect.Controls.Add(this.btRefresh);
            this.gbConnect.Controls.Add(this.DatabaseLabel);
            this.gbConnect.Controls.Add(this.btCheck);
            this.gbConnect.Controls.Add(this.tbDatabase);
            this.gbConnect.Controls.Add(this.InstanceLabel);
            resources.ApplyResources(this.gbConnect, "gbConnect");
            this.gbConnect.Name = "gbConnect";
            this.gbConnect.TabStop = false;
            // 
            // cbInstance
            // 
            this.cbInstance.FormattingEnabled = true;
            resources.ApplyResources(this.cbInstance, "cbInstance");
            this.cbInstance.Name = "cbInstance";
            // 
            // SqlConnectionControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbConnect);
            this.Controls.Add(this.gbAuthorization);
            this.Name = "SqlConnectionControl";
            this.Load += new System.EventHandler(this.SqlConnectionControl_Load);
            this.gbAuthorization.ResumeLayout(false);
            this.gbAuthorization.PerformLayout();
            this.gbConnect.ResumeLayout(false);
            this.gbConnect.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
