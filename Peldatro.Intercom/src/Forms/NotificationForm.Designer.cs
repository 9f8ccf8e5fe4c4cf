namespace Peldatro.Intercom.Forms
{
    partial class NotificationForm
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NotificationForm));
            this.vScroll = new System.Windows.Forms.VScrollBar();
            this.pClear = new System.Windows.Forms.Panel();
            this.btClear = new XCtrls_i.BitmapButton();
            this.header = new Peldatro.Intercom.Components.FormHeader();
            this.pClear.SuspendLayout();
            this.SuspendLayout();
            // 
            // vScroll
            // 
            resources.ApplyResources(this.vScroll, "vScroll");
            this.vScroll.Name = "vScroll";
            this.vScroll.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScroll_Scroll);
            // 
            // pClear
            // 
            resources.ApplyResources(this.pClear, "pClear");
            this.pClear.Controls.Add(this.btClear);
            this.pClear.Name = "pClear";
            this.pClear.Paint += new System.Windows.Forms.PaintEventHandler(this.pClear_Paint);
            // 
            // btClear
            // 
            resources.ApplyResources(this.btClear, "btClear");
            this.btClear.AutoUnclampOnTimeout = true;
            this.btClear.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.btClear.BackgroundDisplayed = true;
            this.btClear.BorderColor = System.Drawing.Color.Transparent;
            this.btClear.BorderDisplayed = false;
            this.btClear.ClampDelay = 0;
            this.btClear.FlatAppearance.BorderSize = 0;
            this.btClear.FocusRectangleEnabled = false;
            this.btClear.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.btClear.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btClear.ImageBorderEnabled = false;
            this.btClear.ImageClampedMouseOver = null;
            this.btClear.ImageDropShadow = false;
            this.btClear.ImageFocused = null;
            this.btClear.ImageInactive = null;
            this.btClear.ImageMouseOver = global::Peldatro.Intercom.Properties.Resources.FrameHorisontalOver;
            this.btClear.ImageNormal = global::Peldatro.Intercom.Properties.Resources.FrameHorisontalNormal;
            this.btClear.ImagePressed = global::Peldatro.Intercom.Properties.Resources.FrameHorisontalPressed;
            this.btClear.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btClear.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btClear.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btClear.InnerBorderEnabled = false;
            this.btClear.Name = "btClear";
            this.btClear.OffsetPressedContent = false;
            this.btClear.StretchImage = true;
            this.btClear.TextDropShadow = true;
            this.btClear.UseVisualStyleBackColor = false;
            this.btClear.Click += new System.EventHandler(this.btClear_Click);
            // 
            // header
            // 
            resources.ApplyResources(this.header, "header");
            this.header.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.header.BtCloseVisible = true;
            this.header.BtMaximizeVisible = false;
            this.header.BtMinimizeVisible = false;
            this.header.DisableMove = true;
            this.header.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.header.IconMouseOver = null;
            this.header.IconMousePressed = null;
            this.header.IconNormal = null;
            this.header.Name = "header";
            this.header.Parent = this;
            this.header.Paint += new System.Windows.Forms.PaintEventHandler(this.header_Paint);
            // 
            // NotificationForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.Controls.Add(this.pClear);
            this.Controls.Add(this.vScroll);
            this.Controls.Add(this.header);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "NotificationForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NotificationForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.NotificationForm_FormClosed);
            this.Load += new System.EventHandler(this.NotificationForm_Load);
            this.VisibleChanged += new System.EventHandler(this.NotificationForm_VisibleChanged);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.NotificationForm_Paint);
            this.pClear.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private Peldatro.Intercom.Components.FormHeader header;
        private System.Windows.Forms.VScrollBar vScroll;
        private System.Windows.Forms.Panel pClear;
        private XCtrls_i.BitmapButton btClear;
    }
}
