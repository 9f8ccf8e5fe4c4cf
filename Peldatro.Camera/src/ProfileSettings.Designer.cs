using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Peldatro.Camera
{
	partial class ProfileSettings
	{
		private IContainer components;


		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			var componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(ProfileSettings));
			gbProfile = new GroupBox();
			dgProfiles = new DataGridView();
			clName = new DataGridViewTextBoxColumn();
			clCodec = new DataGridViewTextBoxColumn();
			clCurrent = new DataGridViewCheckBoxColumn();
			btEdit = new Button();
			btDel = new Button();
			btAdd = new Button();
			gbProfile.SuspendLayout();
			((ISupportInitialize)dgProfiles).BeginInit();
			SuspendLayout();
			// 
			// gbProfile
			// 
			componentResourceManager.ApplyResources(gbProfile, "gbProfile");
			gbProfile.Controls.Add(dgProfiles);
			gbProfile.Controls.Add(btEdit);
			gbProfile.Controls.Add(btDel);
			gbProfile.Controls.Add(btAdd);
			gbProfile.Name = "gbProfile";
			gbProfile.TabStop = false;
			// 
			// dgProfiles
			// 
			componentResourceManager.ApplyResources(dgProfiles, "dgProfiles");
			dgProfiles.AllowUserToAddRows = false;
			dgProfiles.AllowUserToDeleteRows = false;
			dgProfiles.AllowUserToResizeColumns = false;
			dgProfiles.AllowUserToResizeRows = false;
			dgProfiles.BackgroundColor = SystemColors.Window;
			dgProfiles.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dgProfiles.Columns.AddRange(new DataGridViewColumn[] { clName, clCodec, clCurrent });
			dgProfiles.GridColor = SystemColors.Window;
			dgProfiles.Name = "dgProfiles";
			dgProfiles.ReadOnly = true;
			dgProfiles.RowHeadersVisible = false;
			dgProfiles.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			// 
			// clName
			// 
			clName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			clName.FillWeight = 113.2076f;
			componentResourceManager.ApplyResources(clName, "clName");
			clName.Name = "clName";
			clName.ReadOnly = true;
			clName.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// clCodec
			// 
			clCodec.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			clCodec.FillWeight = 86.79245f;
			componentResourceManager.ApplyResources(clCodec, "clCodec");
			clCodec.Name = "clCodec";
			clCodec.ReadOnly = true;
			clCodec.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// clCurrent
			// 
			clCurrent.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
			componentResourceManager.ApplyResources(clCurrent, "clCurrent");
			clCurrent.Name = "clCurrent";
			clCurrent.ReadOnly = true;
			clCurrent.Resizable = DataGridViewTriState.True;
			// 
			// btEdit
			// 
			componentResourceManager.ApplyResources(btEdit, "btEdit");
			btEdit.Name = "btEdit";
			btEdit.UseVisualStyleBackColor = true;
			btEdit.Click += BtEdit_Click;
			// 
			// btDel
			// 
			componentResourceManager.ApplyResources(btDel, "btDel");
			btDel.Name = "btDel";
			btDel.UseVisualStyleBackColor = true;
			btDel.Click += BtDel_Click;
			// 
			// btAdd
			// 
			componentResourceManager.ApplyResources(btAdd, "btAdd");
			btAdd.Name = "btAdd";
			btAdd.UseVisualStyleBackColor = true;
			btAdd.Click += BtAdd_Click;
			// 
			// ProfileSettings
			// 
			componentResourceManager.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(gbProfile);
			Name = "ProfileSettings";
			gbProfile.ResumeLayout(false);
			((ISupportInitialize)dgProfiles).EndInit();
			ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.GroupBox gbProfile;
		private System.Windows.Forms.Button btEdit;
		private System.Windows.Forms.Button btDel;
		private System.Windows.Forms.Button btAdd;
		private System.Windows.Forms.DataGridView dgProfiles;
		private System.Windows.Forms.DataGridViewTextBoxColumn clName;
		private System.Windows.Forms.DataGridViewTextBoxColumn clCodec;
		private System.Windows.Forms.DataGridViewCheckBoxColumn clCurrent;
	}
}
