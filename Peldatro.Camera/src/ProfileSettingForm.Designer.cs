using System.ComponentModel;
using System.Windows.Forms;

namespace Peldatro.Camera
{
	partial class ProfileSettingForm
	{
		private IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			var componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(ProfileSettingForm));
			ProfileProperty = new System.Windows.Forms.PropertyGrid();
			btOk = new Button();
			button2 = new Button();
			SuspendLayout();
			// 
			// ProfileProperty
			// 
			componentResourceManager.ApplyResources(ProfileProperty, "ProfileProperty");
			this.ProfileProperty.Name = "ProfileProperty";
			this.ProfileProperty.ToolbarVisible = false;
			// 
			// btOk
			// 
			componentResourceManager.ApplyResources(btOk, "btOk");
			btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			btOk.Name = "btOk";
			btOk.UseVisualStyleBackColor = true;
			// 
			// button2
			// 
			componentResourceManager.ApplyResources(button2, "button2");
			button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			button2.Name = "button2";
			button2.UseVisualStyleBackColor = true;
			// 
			// ProfileSettingForm
			// 
			componentResourceManager.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(button2);
			Controls.Add(btOk);
			Controls.Add(ProfileProperty);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ProfileSettingForm";
			FormClosing += ProfileSettingForm_FormClosing;
			ResumeLayout(false);
		}

		#endregion
		private System.Windows.Forms.PropertyGrid ProfileProperty;
		private Button btOk;
		private Button button2;
	}
}
