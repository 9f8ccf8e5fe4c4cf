namespace Peldatro.Intercom.Forms {
	partial class NetworkSettingsForm {
		private System.ComponentModel.IContainer components = null;

		#region Windows Form Designer generated code

		private void InitializeComponent () {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (NetworkSettingsForm));
			this.btSave = new XCtrls_i.BitmapButton ();
			this.btDefault = new XCtrls_i.BitmapButton ();
			this.rtspPortTb = new System.Windows.Forms.TextBox ();
			this.dataPortTb = new System.Windows.Forms.TextBox ();
			this.httpPortTb = new System.Windows.Forms.TextBox ();
			this.alternativeDnsTb = new VisualComponents.IPTextBox ();
			this.preferredDnsTb = new VisualComponents.IPTextBox ();
			this.gateTb = new VisualComponents.IPTextBox ();
			this.maskTb = new VisualComponents.IPTextBox ();
			this.ipTb = new VisualComponents.IPTextBox ();
			this.lbIp = new System.Windows.Forms.Label ();
			this.lbMask = new System.Windows.Forms.Label ();
			this.lbGate = new System.Windows.Forms.Label ();
			this.lbPrefDns = new System.Windows.Forms.Label ();
			this.lbAltDns = new System.Windows.Forms.Label ();
			this.lbHttp = new System.Windows.Forms.Label ();
			this.lbData = new System.Windows.Forms.Label ();
			this.lbRtsp = new System.Windows.Forms.Label ();
			this.lblZenroRelWarning = new System.Windows.Forms.Label ();
			this.lblConnectionMethodWarning = new System.Windows.Forms.Label ();
			this.header = new Peldatro.Intercom.Components.FormHeader ();
			this.SuspendLayout ();
			// 
			// btSave
			// 
			resources.ApplyResources (this.btSave, "btSave");
			this.btSave.AutoUnclampOnTimeout = true;
			this.btSave.BackColor = System.Drawing.Color.FromArgb (45, 45, 45);
			this.btSave.BackgroundDisplayed = true;
			this.btSave.BorderColor = System.Drawing.Color.Transparent;
			this.btSave.BorderDisplayed = false;
			this.btSave.ClampDelay = 0;
			this.btSave.FlatAppearance.BorderSize = 0;
			this.btSave.FocusRectangleEnabled = false;
			this.btSave.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.btSave.ImageBorderColor = System.Drawing.Color.Transparent;
			this.btSave.ImageBorderEnabled = false;
			this.btSave.ImageClampedMouseOver = null;
			this.btSave.ImageDropShadow = false;
			this.btSave.ImageFocused = null;
			this.btSave.ImageInactive = null;
			this.btSave.ImageMouseOver = Peldatro.Intercom.Properties.Resources.FrameHorisontalOver;
			this.btSave.ImageNormal = Peldatro.Intercom.Properties.Resources.FrameHorisontalNormal;
			this.btSave.ImagePressed = Peldatro.Intercom.Properties.Resources.FrameHorisontalPressed;
			this.btSave.InnerBorderColor = System.Drawing.Color.Transparent;
			this.btSave.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
			this.btSave.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
			this.btSave.InnerBorderEnabled = false;
			this.btSave.Name = "btSave";
			this.btSave.OffsetPressedContent = false;
			this.btSave.StretchImage = true;
			this.btSave.TextDropShadow = true;
			this.btSave.UseVisualStyleBackColor = false;
			this.btSave.Click += new System.EventHandler (this.btSave_Click);
			// 
			// btDefault
			// 
			resources.ApplyResources (this.btDefault, "btDefault");
			this.btDefault.AutoUnclampOnTimeout = true;
			this.btDefault.BackColor = System.Drawing.Color.FromArgb (45, 45, 45);
			this.btDefault.BackgroundDisplayed = true;
			this.btDefault.BorderColor = System.Drawing.Color.Transparent;
			this.btDefault.BorderDisplayed = false;
			this.btDefault.ClampDelay = 0;
			this.btDefault.FlatAppearance.BorderSize = 0;
			this.btDefault.FocusRectangleEnabled = false;
			this.btDefault.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.btDefault.ImageBorderColor = System.Drawing.Color.Transparent;
			this.btDefault.ImageBorderEnabled = false;
			this.btDefault.ImageClampedMouseOver = null;
			this.btDefault.ImageDropShadow = false;
			this.btDefault.ImageFocused = null;
			this.btDefault.ImageInactive = null;
			this.btDefault.ImageMouseOver = Peldatro.Intercom.Properties.Resources.FrameHorisontalOver;
			this.btDefault.ImageNormal = Peldatro.Intercom.Properties.Resources.FrameHorisontalNormal;
			this.btDefault.ImagePressed = Peldatro.Intercom.Properties.Resources.FrameHorisontalPressed;
			this.btDefault.InnerBorderColor = System.Drawing.Color.Transparent;
			this.btDefault.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
			this.btDefault.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
			this.btDefault.InnerBorderEnabled = false;
			this.btDefault.Name = "btDefault";
			this.btDefault.OffsetPressedContent = false;
			this.btDefault.StretchImage = true;
			this.btDefault.TextDropShadow = true;
			this.btDefault.UseVisualStyleBackColor = false;
			this.btDefault.Click += new System.EventHandler (this.btDefault_Click);
			// 
			// rtspPortTb
			// 
			resources.ApplyResources (this.rtspPortTb, "rtspPortTb");
			this.rtspPortTb.BackColor = System.Drawing.Color.FromArgb (81, 81, 81);
			this.rtspPortTb.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.rtspPortTb.ForeColor = System.Drawing.SystemColors.Control;
			this.rtspPortTb.Name = "rtspPortTb";
			this.rtspPortTb.TextChanged += new System.EventHandler (this.rtspPortTb_TextChanged);
			// 
			// dataPortTb
			// 
			resources.ApplyResources (this.dataPortTb, "dataPortTb");
			this.dataPortTb.BackColor = System.Drawing.Color.FromArgb (81, 81, 81);
			this.dataPortTb.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.dataPortTb.ForeColor = System.Drawing.SystemColors.Control;
			this.dataPortTb.Name = "dataPortTb";
			this.dataPortTb.TextChanged += new System.EventHandler (this.dataPortTb_TextChanged);
			// 
			// httpPortTb
			// 
			resources.ApplyResources (this.httpPortTb, "httpPortTb");
			this.httpPortTb.BackColor = System.Drawing.Color.FromArgb (81, 81, 81);
			this.httpPortTb.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.httpPortTb.ForeColor = System.Drawing.SystemColors.Control;
			this.httpPortTb.Name = "httpPortTb";
			this.httpPortTb.TextChanged += new System.EventHandler (this.httpPortTb_TextChanged);
			// 
			// alternativeDnsTb
			// 
			resources.ApplyResources (this.alternativeDnsTb, "alternativeDnsTb");
			this.alternativeDnsTb.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.alternativeDnsTb.Maximum = "255.255.255.255";
			this.alternativeDnsTb.Minimum = "0.0.0.0";
			this.alternativeDnsTb.Name = "alternativeDnsTb";
			this.alternativeDnsTb.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.alternativeDnsTb.TextChanged += new System.EventHandler (this.alternativeDnsTb_TextChanged);
			// 
			// preferredDnsTb
			// 
			resources.ApplyResources (this.preferredDnsTb, "preferredDnsTb");
			this.preferredDnsTb.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.preferredDnsTb.Maximum = "255.255.255.255";
			this.preferredDnsTb.Minimum = "0.0.0.0";
			this.preferredDnsTb.Name = "preferredDnsTb";
			this.preferredDnsTb.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.preferredDnsTb.TextChanged += new System.EventHandler (this.preferredDnsTb_TextChanged);
			// 
			// gateTb
			// 
			resources.ApplyResources (this.gateTb, "gateTb");
			this.gateTb.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.gateTb.Maximum = "255.255.255.255";
			this.gateTb.Minimum = "0.0.0.0";
			this.gateTb.Name = "gateTb";
			this.gateTb.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.gateTb.TextChanged += new System.EventHandler (this.gateTb_TextChanged);
			// 
			// maskTb
			// 
			resources.ApplyResources (this.maskTb, "maskTb");
			this.maskTb.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.maskTb.Maximum = "255.255.255.255";
			this.maskTb.Minimum = "0.0.0.0";
			this.maskTb.Name = "maskTb";
			this.maskTb.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.maskTb.TextChanged += new System.EventHandler (this.maskTb_TextChanged);
			// 
			// ipTb
			// 
			resources.ApplyResources (this.ipTb, "ipTb");
			this.ipTb.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.ipTb.Maximum = "255.255.255.255";
			this.ipTb.Minimum = "0.0.0.0";
			this.ipTb.Name = "ipTb";
			this.ipTb.ReadOnlyColor = System.Drawing.SystemColors.Control;
			this.ipTb.TextChanged += new System.EventHandler (this.ipTb_TextChanged);
			// 
			// lbIp
			// 
			resources.ApplyResources (this.lbIp, "lbIp");
			this.lbIp.ForeColor = System.Drawing.SystemColors.Control;
			this.lbIp.Name = "lbIp";
			// 
			// lbMask
			// 
			resources.ApplyResources (this.lbMask, "lbMask");
			this.lbMask.ForeColor = System.Drawing.SystemColors.Control;
			this.lbMask.Name = "lbMask";
			// 
			// lbGate
			// 
			resources.ApplyResources (this.lbGate, "lbGate");
			this.lbGate.ForeColor = System.Drawing.SystemColors.Control;
			this.lbGate.Name = "lbGate";
			// 
			// lbPrefDns
			// 
			resources.ApplyResources (this.lbPrefDns, "lbPrefDns");
			this.lbPrefDns.ForeColor = System.Drawing.SystemColors.Control;
			this.lbPrefDns.Name = "lbPrefDns";
			// 
			// lbAltDns
			// 
			resources.ApplyResources (this.lbAltDns, "lbAltDns");
			this.lbAltDns.ForeColor = System.Drawing.SystemColors.Control;
			this.lbAltDns.Name = "lbAltDns";
			// 
			// lbHttp
			// 
			resources.ApplyResources (this.lbHttp, "lbHttp");
			this.lbHttp.BackColor = System.Drawing.Color.Transparent;
			this.lbHttp.ForeColor = System.Drawing.SystemColors.Control;
			this.lbHttp.Name = "lbHttp";
			// 
			// lbData
			// 
			resources.ApplyResources (this.lbData, "lbData");
			this.lbData.BackColor = System.Drawing.Color.Transparent;
			this.lbData.ForeColor = System.Drawing.SystemColors.Control;
			this.lbData.Name = "lbData";
			// 
			// lbRtsp
			// 
			resources.ApplyResources (this.lbRtsp, "lbRtsp");
			this.lbRtsp.BackColor = System.Drawing.Color.Transparent;
			this.lbRtsp.ForeColor = System.Drawing.SystemColors.Control;
			this.lbRtsp.Name = "lbRtsp";
			// 
			// lblZenroRelWarning
			// 
			resources.ApplyResources (this.lblZenroRelWarning, "lblZenroRelWarning");
			this.lblZenroRelWarning.ForeColor = System.Drawing.Color.White;
			this.lblZenroRelWarning.Name = "lblZenroRelWarning";
			// 
			// lblConnectionMethodWarning
			// 
			resources.ApplyResources (this.lblConnectionMethodWarning, "lblConnectionMethodWarning");
			this.lblConnectionMethodWarning.ForeColor = System.Drawing.Color.White;
			this.lblConnectionMethodWarning.Name = "lblConnectionMethodWarning";
			// 
			// header
			// 
			resources.ApplyResources (this.header, "header");
			this.header.BackColor = System.Drawing.Color.FromArgb (81, 81, 81);
			this.header.BtCloseVisible = true;
			this.header.BtMaximizeVisible = false;
			this.header.BtMinimizeVisible = false;
			this.header.DisableMove = false;
			this.header.IconMouseOver = null;
			this.header.IconMousePressed = null;
			this.header.IconNormal = Peldatro.Intercom.Properties.Resources.SettingsNormal;
			this.header.Name = "header";
			this.header.Parent = this;
			// 
			// NetworkSettingsForm
			// 
			resources.ApplyResources (this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb (45, 45, 45);
			this.Controls.Add (this.lblConnectionMethodWarning);
			this.Controls.Add (this.lblZenroRelWarning);
			this.Controls.Add (this.header);
			this.Controls.Add (this.btSave);
			this.Controls.Add (this.btDefault);
			this.Controls.Add (this.lbRtsp);
			this.Controls.Add (this.lbData);
			this.Controls.Add (this.lbHttp);
			this.Controls.Add (this.rtspPortTb);
			this.Controls.Add (this.dataPortTb);
			this.Controls.Add (this.httpPortTb);
			this.Controls.Add (this.alternativeDnsTb);
			this.Controls.Add (this.preferredDnsTb);
			this.Controls.Add (this.gateTb);
			this.Controls.Add (this.maskTb);
			this.Controls.Add (this.ipTb);
			this.Controls.Add (this.lbAltDns);
			this.Controls.Add (this.lbPrefDns);
			this.Controls.Add (this.lbGate);
			this.Controls.Add (this.lbMask);
			this.Controls.Add (this.lbIp);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "NetworkSettingsForm";
			this.Load += new System.EventHandler (this.NetworkSettingsForm_Load);
			this.Paint += new System.Windows.Forms.PaintEventHandler (this.NetworkSettingsForm_Paint);
			this.ResumeLayout (false);
			this.PerformLayout ();
		}

		#endregion

		private XCtrls_i.BitmapButton btSave;
		private XCtrls_i.BitmapButton btDefault;
		private System.Windows.Forms.TextBox rtspPortTb;
		private System.Windows.Forms.TextBox dataPortTb;
		private System.Windows.Forms.TextBox httpPortTb;
		public VisualComponents.IPTextBox alternativeDnsTb;
		public VisualComponents.IPTextBox preferredDnsTb;
		public VisualComponents.IPTextBox gateTb;
		public VisualComponents.IPTextBox maskTb;
		public VisualComponents.IPTextBox ipTb;
		private Peldatro.Intercom.Components.FormHeader header;
		private System.Windows.Forms.Label lbRtsp;
		private System.Windows.Forms.Label lbData;
		private System.Windows.Forms.Label lbHttp;
		private System.Windows.Forms.Label lbAltDns;
		private System.Windows.Forms.Label lbPrefDns;
		private System.Windows.Forms.Label lbGate;
		private System.Windows.Forms.Label lbMask;
		private System.Windows.Forms.Label lbIp;
		private System.Windows.Forms.Label lblZenroRelWarning;
		private System.Windows.Forms.Label lblConnectionMethodWarning;
	}
}
