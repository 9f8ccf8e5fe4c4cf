namespace Peldatro.Intercom.Controls
{
	partial class IpDdnsPicker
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

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.tbIP = new System.Windows.Forms.TextBox();
			this.lbIP = new System.Windows.Forms.Label();
			this.cbIP = new CustomComboBox();
			this.SuspendLayout();
			// 
			// tbIP
			// 
			this.tbIP.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(81)))), ((int)(((byte)(81)))));
			this.tbIP.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbIP.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.tbIP.ForeColor = System.Drawing.Color.LightGray;
			this.tbIP.Location = new System.Drawing.Point(101, 1);
			this.tbIP.Name = "tbIP";
			this.tbIP.Size = new System.Drawing.Size(160, 25);
			this.tbIP.TabIndex = 0;
			this.tbIP.Text = "192.168.0.99";
			this.tbIP.TextChanged += new System.EventHandler(this.tbIP_TextChanged);
			// 
			// lbIP
			// 
			this.lbIP.AutoSize = true;
			this.lbIP.Font = new System.Drawing.Font("Segoe UI", 12F);
			this.lbIP.ForeColor = System.Drawing.Color.LightGray;
			this.lbIP.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lbIP.Location = new System.Drawing.Point(0, 0);
			this.lbIP.Name = "lbIP";
			this.lbIP.Size = new System.Drawing.Size(72, 21);
			this.lbIP.TabIndex = 2;
			this.lbIP.Text = "IP/DDNS";
			// 
			// cbIP
			// 
			this.cbIP.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(81)))), ((int)(((byte)(81)))));
			this.cbIP.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(100)))), ((int)(((byte)(100)))));
			this.cbIP.BorderStyle = System.Windows.Forms.ButtonBorderStyle.Solid;
			this.cbIP.ButtonColor = System.Drawing.Color.Gray;
			this.cbIP.ButtonGlyphColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
			this.cbIP.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.cbIP.Font = new System.Drawing.Font("Segoe UI", 9.75F);
			this.cbIP.ForeColor = System.Drawing.Color.LightGray;
			this.cbIP.FormattingEnabled = true;
			this.cbIP.Location = new System.Drawing.Point(101, 1);
			this.cbIP.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			this.cbIP.Name = "cbIP";
			this.cbIP.Size = new System.Drawing.Size(160, 25);
			this.cbIP.TabIndex = 1;
			this.cbIP.SelectedIndexChanged += new System.EventHandler(this.cbIP_SelectedIndexChanged);
			this.cbIP.TextChanged += new System.EventHandler(this.cbIP_TextChanged);
			// 
			// IpDdnsPicker
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
			this.Controls.Add(this.cbIP);
			this.Controls.Add(this.tbIP);
			this.Controls.Add(this.lbIP);
			this.Font = new System.Drawing.Font("Segoe UI", 8.25F);
			this.Name = "IpDdnsPicker";
			this.Size = new System.Drawing.Size(290, 27);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.TextBox tbIP;
		private System.Windows.Forms.Label lbIP;
		private CustomComboBox cbIP;
	}
}
