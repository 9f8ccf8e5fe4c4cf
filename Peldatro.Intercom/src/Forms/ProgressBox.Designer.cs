namespace Peldatro.Intercom.Forms
{
    partial class ProgressBox
    {
        private System.ComponentModel.IContainer components = null;
        private Peldatro.Intercom.Components.FormHeader header;
        private System.Windows.Forms.Label content;
        private Peldatro.Intercom.Components.BusyStripe busyStripe;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressBox));
            this.content = new System.Windows.Forms.Label();
            this.btOk = new XCtrls_i.BitmapButton();
            this.busyStripe = new Peldatro.Intercom.Components.BusyStripe();
            this.header = new Peldatro.Intercom.Components.FormHeader();
            this.SuspendLayout();
            // 
            // content
            // 
            resources.ApplyResources(this.content, "content");
            this.content.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.content.ForeColor = System.Drawing.SystemColors.Control;
            this.content.Name = "content";
            // 
            // btOk
            // 
            this.btOk.AutoUnclampOnTimeout = true;
            this.btOk.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.btOk.BackgroundDisplayed = true;
            this.btOk.BorderColor = System.Drawing.Color.Transparent;
            this.btOk.BorderDisplayed = false;
            this.btOk.ClampDelay = 0;
            resources.ApplyResources(this.btOk, "btOk");
            this.btOk.FlatAppearance.BorderSize = 0;
            this.btOk.FocusRectangleEnabled = false;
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
            // busyStripe
            // 
            this.busyStripe.BackColor = System.Drawing.SystemColors.Control;
            this.busyStripe.ForeColor = System.Drawing.Color.FromArgb(90, 90, 90);
            resources.ApplyResources(this.busyStripe, "busyStripe");
            this.busyStripe.Name = "busyStripe";
            this.busyStripe.UpdatesPerSecond = 25;
            // 
            // header
            // 
            this.header.BackColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.header.BtCloseVisible = true;
            this.header.BtMaximizeVisible = false;
            this.header.BtMinimizeVisible = false;
            resources.ApplyResources(this.header, "header");
            this.header.DisableMove = false;
            this.header.IconMouseOver = null;
            this.header.IconMousePressed = null;
            this.header.IconNormal = null;
            this.header.Name = "header";
            this.header.Parent = null;
            this.header.Close += new System.EventHandler(this.header_Close);
            this.header.MouseDown += new System.Windows.Forms.MouseEventHandler(this.header_MouseDown);
            this.header.MouseUp += new System.Windows.Forms.MouseEventHandler(this.header_MouseUp);
            this.header.MouseMove += new System.Windows.Forms.MouseEventHandler(this.header_MouseMove);
            // 
            // ProgressBox
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.Controls.Add(this.btOk);
            this.Controls.Add(this.busyStripe);
            this.Controls.Add(this.content);
            this.Controls.Add(this.header);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ProgressBox";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.ProgressBox_Load);
            this.VisibleChanged += new System.EventHandler(this.ProgressBox_VisibleChanged);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
