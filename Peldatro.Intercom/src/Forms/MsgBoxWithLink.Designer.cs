namespace Peldatro.Intercom.Forms
{
    partial class MsgBoxWithLink
    {
        private System.ComponentModel.IContainer components = null;
        private Peldatro.Intercom.Components.FormHeader msgbox_header;
        private System.Windows.Forms.TableLayoutPanel tlp;
        private System.Windows.Forms.LinkLabel link_lbl;
        private System.Windows.Forms.Label content_lbl;
        private XCtrls_i.BitmapButton btOk;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MsgBoxWithLink));
            this.tlp = new System.Windows.Forms.TableLayoutPanel();
            this.btOk = new XCtrls_i.BitmapButton();
            this.link_lbl = new System.Windows.Forms.LinkLabel();
            this.content_lbl = new System.Windows.Forms.Label();
            this.msgbox_header = new Peldatro.Intercom.Components.FormHeader();
            this.tlp.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlp
            // 
            resources.ApplyResources(this.tlp, "tlp");
            this.tlp.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.tlp.Controls.Add(this.btOk, 0, 2);
            this.tlp.Controls.Add(this.link_lbl, 0, 1);
            this.tlp.Controls.Add(this.content_lbl, 0, 0);
            this.tlp.Name = "tlp";
            this.tlp.Paint += new System.Windows.Forms.PaintEventHandler(this.tlp_Paint);
            // 
            // btOk
            // 
            this.btOk.AutoUnclampOnTimeout = true;
            this.btOk.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.btOk.BackgroundDisplayed = true;
            this.btOk.BorderColor = System.Drawing.Color.Transparent;
            this.btOk.BorderDisplayed = false;
            this.btOk.ClampDelay = 0;
            this.btOk.FlatAppearance.BorderSize = 0;
            this.btOk.FocusRectangleEnabled = false;
            resources.ApplyResources(this.btOk, "btOk");
            this.btOk.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.btOk.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btOk.ImageBorderEnabled = false;
            this.btOk.ImageClampedMouseOver = null;
            this.btOk.ImageDropShadow = false;
            this.btOk.ImageFocused = null;
            this.btOk.ImageInactive = null;
            this.btOk.ImageMouseOver = Peldatro.Intercom.Properties.Resources.FrameHorisontalOver;
            this.btOk.ImageNormal = Peldatro.Intercom.Properties.Resources.FrameHorisontalNormal;
            this.btOk.ImagePressed = Peldatro.Intercom.Properties.Resources.FrameHorisontalPressed;
            this.btOk.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btOk.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btOk.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btOk.InnerBorderEnabled = false;
            this.btOk.Name = "btOk";
            this.btOk.OffsetPressedContent = false;
            this.btOk.StretchImage = true;
            this.btOk.TextDropShadow = true;
            this.btOk.UseVisualStyleBackColor = false;
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // link_lbl
            // 
            resources.ApplyResources(this.link_lbl, "link_lbl");
            this.link_lbl.LinkColor = System.Drawing.Color.FromArgb(128, 128, 255);
            this.link_lbl.Name = "link_lbl";
            this.link_lbl.TabStop = true;
            this.link_lbl.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.link_lbl_LinkClicked);
            // 
            // content_lbl
            // 
            resources.ApplyResources(this.content_lbl, "content_lbl");
            this.content_lbl.ForeColor = System.Drawing.SystemColors.Control;
            this.content_lbl.Name = "content_lbl";
            // 
            // msgbox_header
            // 
            this.msgbox_header.BackColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.msgbox_header.BtCloseVisible = true;
            this.msgbox_header.BtMaximizeVisible = false;
            this.msgbox_header.BtMinimizeVisible = false;
            resources.ApplyResources(this.msgbox_header, "msgbox_header");
            this.msgbox_header.DisableMove = false;
            this.msgbox_header.IconMouseOver = null;
            this.msgbox_header.IconMousePressed = null;
            this.msgbox_header.IconNormal = null;
            this.msgbox_header.Name = "msgbox_header";
            this.msgbox_header.Parent = null;
            // 
            // MsgBoxWithLink
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(32, 32, 32);
            this.Controls.Add(this.tlp);
            this.Controls.Add(this.msgbox_header);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "MsgBoxWithLink";
            this.ShowInTaskbar = false;
            this.tlp.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
