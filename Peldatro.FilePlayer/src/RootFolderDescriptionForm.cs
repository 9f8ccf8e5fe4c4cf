/*
 * A modal dialog that collects a folder path, a user name and a password, each exposed as a string
 * property that reads and writes its text box directly. The path can be typed or picked with a
 * folder browser. When the dialog closes with OK and a non-blank path, one trailing backslash is
 * removed, so callers reading FolderName afterwards get the path without it.
 */
using System;
using System.Windows.Forms;

namespace Peldatro.FilePlayer
{
	/// <summary>
	/// Summary description for RootFolderDescriptionForm.
	/// </summary>
	public class RootFolderDescriptionForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.TextBox txtRootFolder;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnSelect;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox tbUserName;
		private System.Windows.Forms.TextBox tbPassword;

		public String FolderName
		{
			get { return txtRootFolder.Text; }
			set { txtRootFolder.Text = value; }
		}

		public String Username
		{
			get { return tbUserName.Text; }
			set { tbUserName.Text = value; }
		}

		public String Password
		{
			get { return tbPassword.Text; }
			set { tbPassword.Text = value; }
		}
		#region Methods

		#region Constructors
		public RootFolderDescriptionForm()
		{
			InitializeComponent();
			this.Icon = OEMResources.Items.FormIcon;
		} 
		#endregion

		#region Events handlers
		/// <summary>
		/// Only an accepted browser result with a non-empty path overwrites the text, so cancelling
		/// the browser keeps whatever was typed.
		/// </summary>
		private void btnSelect_Click(object sender, EventArgs e)
		{
			folderBrowserDialog.Description = Messages.FolderDescription;
			if ((folderBrowserDialog.ShowDialog(this) == DialogResult.OK) && (folderBrowserDialog.SelectedPath != ""))
			{
				txtRootFolder.Text = folderBrowserDialog.SelectedPath;
			}
		}

		/// <summary>
		/// FormClosed runs before the caller's ShowDialog returns, so FolderName already reflects
		/// this. Example: " C:\Media\ " trims to "C:\Media\" and is stored as "C:\Media".
		/// Surrounding spaces are dropped only when a backslash is removed; otherwise the text
		/// stays as typed.
		/// </summary>
		private void RootFolderDescriptionForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			// A Cancel result, or a blank path, leaves the text untouched.
			if(DialogResult == System.Windows.Forms.DialogResult.OK && txtRootFolder.Text.Trim().Length > 0)
			{
				string path = txtRootFolder.Text.Trim();
				if(path.Substring(path.Length - 1, 1) == @"\")
				{
					txtRootFolder.Text = path.Substring(0,path.Length - 1);
				}									
			}
		}
		#endregion

		#endregion

		#region IDisposable Members

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RootFolderDescriptionForm));
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.txtRootFolder = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnSelect = new System.Windows.Forms.Button();
			this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.tbUserName = new System.Windows.Forms.TextBox();
			this.tbPassword = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Name = "btnOK";
			this.btnOK.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// txtRootFolder
			// 
			resources.ApplyResources(this.txtRootFolder, "txtRootFolder");
			this.txtRootFolder.Name = "txtRootFolder";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// btnSelect
			// 
			resources.ApplyResources(this.btnSelect, "btnSelect");
			this.btnSelect.Name = "btnSelect";
			this.btnSelect.UseVisualStyleBackColor = true;
			this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
			// 
			// folderBrowserDialog
			// 
			this.folderBrowserDialog.ShowNewFolderButton = false;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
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
			this.tbPassword.UseSystemPasswordChar = true;
			// 
			// RootFolderDescriptionForm
			// 
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.tbPassword);
			this.Controls.Add(this.tbUserName);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.btnSelect);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.txtRootFolder);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RootFolderDescriptionForm";
			this.TopMost = true;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RootFolderDescriptionForm_FormClosed);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
