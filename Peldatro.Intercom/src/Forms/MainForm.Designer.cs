namespace Peldatro.Intercom.Forms
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.pPanels = new System.Windows.Forms.Panel();
            this.pDown = new System.Windows.Forms.Panel();
            this.btDown = new XCtrls_i.BitmapButton();
            this.pUp = new System.Windows.Forms.Panel();
            this.btUp = new XCtrls_i.BitmapButton();
            this.header = new Peldatro.Intercom.Components.FormHeader();
            this.pDown.SuspendLayout();
            this.pUp.SuspendLayout();
            this.SuspendLayout();
            // 
            // pPanels
            // 
            resources.ApplyResources(this.pPanels, "pPanels");
            this.pPanels.AllowDrop = true;
            this.pPanels.Name = "pPanels";
            this.pPanels.DragDrop += new System.Windows.Forms.DragEventHandler(this.pPanels_DragDrop);
            this.pPanels.DragEnter += new System.Windows.Forms.DragEventHandler(this.pPanels_DragEnter);
            this.pPanels.DragOver += new System.Windows.Forms.DragEventHandler(this.pPanels_DragOver);
            this.pPanels.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.pPanels_GiveFeedback);
            // 
            // pDown
            // 
            resources.ApplyResources(this.pDown, "pDown");
            this.pDown.Controls.Add(this.btDown);
            this.pDown.Name = "pDown";
            this.pDown.Paint += new System.Windows.Forms.PaintEventHandler(this.pDown_Paint);
            // 
            // btDown
            // 
            resources.ApplyResources(this.btDown, "btDown");
            this.btDown.AllowDrop = true;
            this.btDown.AutoUnclampOnTimeout = true;
            this.btDown.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.btDown.BackgroundDisplayed = true;
            this.btDown.BorderColor = System.Drawing.Color.Transparent;
            this.btDown.BorderDisplayed = false;
            this.btDown.ClampDelay = 0;
            this.btDown.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.btDown.FlatAppearance.BorderSize = 0;
            this.btDown.FocusRectangleEnabled = false;
            this.btDown.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btDown.ImageBorderEnabled = false;
            this.btDown.ImageClampedMouseOver = null;
            this.btDown.ImageDropShadow = false;
            this.btDown.ImageFocused = null;
            this.btDown.ImageInactive = Peldatro.Intercom.Properties.Resources.ListDownInactive;
            this.btDown.ImageMouseOver = Peldatro.Intercom.Properties.Resources.ListDownOver;
            this.btDown.ImageNormal = Peldatro.Intercom.Properties.Resources.ListDownNormal;
            this.btDown.ImagePressed = Peldatro.Intercom.Properties.Resources.ListDownPressed;
            this.btDown.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btDown.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btDown.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btDown.InnerBorderEnabled = false;
            this.btDown.Name = "btDown";
            this.btDown.OffsetPressedContent = false;
            this.btDown.StretchImage = true;
            this.btDown.TextDropShadow = true;
            this.btDown.UseMnemonic = false;
            this.btDown.UseVisualStyleBackColor = false;
            this.btDown.Click += new System.EventHandler(this.btDown_Click);
            this.btDown.DragOver += new System.Windows.Forms.DragEventHandler(this.btDown_DragOver);
            // 
            // pUp
            // 
            resources.ApplyResources(this.pUp, "pUp");
            this.pUp.Controls.Add(this.btUp);
            this.pUp.Name = "pUp";
            this.pUp.Paint += new System.Windows.Forms.PaintEventHandler(this.pUp_Paint);
            // 
            // btUp
            // 
            resources.ApplyResources(this.btUp, "btUp");
            this.btUp.AllowDrop = true;
            this.btUp.AutoUnclampOnTimeout = true;
            this.btUp.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.btUp.BackgroundDisplayed = true;
            this.btUp.BorderColor = System.Drawing.Color.Transparent;
            this.btUp.BorderDisplayed = false;
            this.btUp.ClampDelay = 0;
            this.btUp.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.btUp.FlatAppearance.BorderSize = 0;
            this.btUp.FocusRectangleEnabled = false;
            this.btUp.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btUp.ImageBorderEnabled = false;
            this.btUp.ImageClampedMouseOver = null;
            this.btUp.ImageDropShadow = false;
            this.btUp.ImageFocused = null;
            this.btUp.ImageInactive = Peldatro.Intercom.Properties.Resources.ListUpInactive;
            this.btUp.ImageMouseOver = Peldatro.Intercom.Properties.Resources.ListUpOver;
            this.btUp.ImageNormal = Peldatro.Intercom.Properties.Resources.ListUpNormal;
            this.btUp.ImagePressed = Peldatro.Intercom.Properties.Resources.ListUpPressed;
            this.btUp.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btUp.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btUp.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btUp.InnerBorderEnabled = false;
            this.btUp.Name = "btUp";
            this.btUp.OffsetPressedContent = false;
            this.btUp.StretchImage = true;
            this.btUp.TextDropShadow = true;
            this.btUp.UseMnemonic = false;
            this.btUp.UseVisualStyleBackColor = false;
            this.btUp.Click += new System.EventHandler(this.btUp_Click);
            this.btUp.DragOver += new System.Windows.Forms.DragEventHandler(this.btUp_DragOver);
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
            this.header.HeaderIconClicked += new Peldatro.Intercom.Components.HeaderIconClickedHandler(this.header_HeaderIconClicked);
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.Controls.Add(this.pUp);
            this.Controls.Add(this.header);
            this.Controls.Add(this.pDown);
            this.Controls.Add(this.pPanels);
            this.DoubleBuffered = true;
            this.ForeColor = System.Drawing.SystemColors.Control;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "MainForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.VisibleChanged += new System.EventHandler(this.IntercomListForm_VisibleChanged);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.MainForm_Paint);
            this.pDown.ResumeLayout(false);
            this.pUp.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel pPanels;
        private System.Windows.Forms.Panel pDown;
        private XCtrls_i.BitmapButton btDown;
        private System.Windows.Forms.Panel pUp;
        private XCtrls_i.BitmapButton btUp;
        private Peldatro.Intercom.Components.FormHeader header;
    }
}
