namespace Peldatro.Intercom.Components
{
    partial class FormHeader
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
            this.components = new System.ComponentModel.Container();
            this.lblCaption = new System.Windows.Forms.Label();
            this.btMinimize = new XCtrls_i.BitmapButton();
            this.btClose = new XCtrls_i.BitmapButton();
            this.btIcon = new XCtrls_i.BitmapButton();
            this.flpRight = new System.Windows.Forms.FlowLayoutPanel();
            this.btMaximize = new XCtrls_i.BitmapButton();
            this.tooltip = new System.Windows.Forms.ToolTip(this.components);
            this.flpRight.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblCaption
            // 
            this.lblCaption.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lblCaption.AutoSize = true;
            this.lblCaption.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Bold);
            this.lblCaption.ForeColor = System.Drawing.Color.FromArgb(25, 25, 25);
            this.lblCaption.Location = new System.Drawing.Point(34, 4);
            this.lblCaption.Margin = new System.Windows.Forms.Padding(3);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size(84, 20);
            this.lblCaption.TabIndex = 5;
            this.lblCaption.Text = "Заголовок";
            this.lblCaption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblCaption.DoubleClick += new System.EventHandler(this.FormHeader_DoubleClick);
            this.lblCaption.MouseDown += new System.Windows.Forms.MouseEventHandler(this.onMouseDown);
            this.lblCaption.MouseMove += new System.Windows.Forms.MouseEventHandler(this.onMouseMove);
            this.lblCaption.MouseUp += new System.Windows.Forms.MouseEventHandler(this.onMouseUp);
            // 
            // btMinimize
            // 
            this.btMinimize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btMinimize.AutoUnclampOnTimeout = true;
            this.btMinimize.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.btMinimize.BackgroundDisplayed = false;
            this.btMinimize.BorderColor = System.Drawing.Color.Transparent;
            this.btMinimize.BorderDisplayed = false;
            this.btMinimize.ClampDelay = 0;
            this.btMinimize.FlatAppearance.BorderSize = 0;
            this.btMinimize.FocusRectangleEnabled = false;
            this.btMinimize.Image = null;
            this.btMinimize.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btMinimize.ImageBorderEnabled = false;
            this.btMinimize.ImageClampedMouseOver = null;
            this.btMinimize.ImageDropShadow = false;
            this.btMinimize.ImageFocused = null;
            this.btMinimize.ImageInactive = null;
            this.btMinimize.ImageMouseOver = global::Peldatro.Intercom.Properties.Resources.MinimizeSmallOver;
            this.btMinimize.ImageNormal = global::Peldatro.Intercom.Properties.Resources.MinimizeSmallNormal;
            this.btMinimize.ImagePressed = global::Peldatro.Intercom.Properties.Resources.MinimizeSmallPressed;
            this.btMinimize.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btMinimize.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btMinimize.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btMinimize.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btMinimize.InnerBorderEnabled = false;
            this.btMinimize.Location = new System.Drawing.Point(2, 5);
            this.btMinimize.Margin = new System.Windows.Forms.Padding(0, 5, 4, 5);
            this.btMinimize.Name = "btMinimize";
            this.btMinimize.OffsetPressedContent = false;
            this.btMinimize.Size = new System.Drawing.Size(20, 20);
            this.btMinimize.StretchImage = true;
            this.btMinimize.TabIndex = 2;
            this.btMinimize.TextDropShadow = true;
            this.btMinimize.UseVisualStyleBackColor = false;
            this.btMinimize.Visible = false;
            this.btMinimize.Click += new System.EventHandler(this.btMinimize_Click);
            // 
            // btClose
            // 
            this.btClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btClose.AutoUnclampOnTimeout = true;
            this.btClose.BackColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.btClose.BackgroundDisplayed = false;
            this.btClose.BorderColor = System.Drawing.Color.Transparent;
            this.btClose.BorderDisplayed = false;
            this.btClose.ClampDelay = 0;
            this.btClose.FlatAppearance.BorderSize = 0;
            this.btClose.FocusRectangleEnabled = false;
            this.btClose.Image = null;
            this.btClose.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btClose.ImageBorderEnabled = false;
            this.btClose.ImageClampedMouseOver = null;
            this.btClose.ImageDropShadow = false;
            this.btClose.ImageFocused = null;
            this.btClose.ImageInactive = null;
            this.btClose.ImageMouseOver = global::Peldatro.Intercom.Properties.Resources.CloseOver;
            this.btClose.ImageNormal = global::Peldatro.Intercom.Properties.Resources.CloseNormal;
            this.btClose.ImagePressed = global::Peldatro.Intercom.Properties.Resources.ClosePressed;
            this.btClose.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btClose.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btClose.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btClose.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btClose.InnerBorderEnabled = false;
            this.btClose.Location = new System.Drawing.Point(50, 5);
            this.btClose.Margin = new System.Windows.Forms.Padding(0, 5, 4, 5);
            this.btClose.Name = "btClose";
            this.btClose.OffsetPressedContent = false;
            this.btClose.Size = new System.Drawing.Size(20, 20);
            this.btClose.StretchImage = true;
            this.btClose.TabIndex = 0;
            this.btClose.TextDropShadow = true;
            this.btClose.UseVisualStyleBackColor = false;
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            // 
            // btIcon
            // 
            this.btIcon.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btIcon.AutoUnclampOnTimeout = true;
            this.btIcon.BackColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.btIcon.BackgroundDisplayed = false;
            this.btIcon.BorderColor = System.Drawing.Color.Transparent;
            this.btIcon.BorderDisplayed = false;
            this.btIcon.ClampDelay = 0;
            this.btIcon.FlatAppearance.BorderSize = 0;
            this.btIcon.FocusRectangleEnabled = false;
            this.btIcon.Image = null;
            this.btIcon.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btIcon.ImageBorderEnabled = false;
            this.btIcon.ImageClampedMouseOver = null;
            this.btIcon.ImageDropShadow = false;
            this.btIcon.ImageFocused = null;
            this.btIcon.ImageInactive = null;
            this.btIcon.ImageMouseOver = null;
            this.btIcon.ImageNormal = null;
            this.btIcon.ImagePressed = null;
            this.btIcon.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btIcon.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btIcon.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btIcon.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btIcon.InnerBorderEnabled = false;
            this.btIcon.Location = new System.Drawing.Point(3, 3);
            this.btIcon.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btIcon.Name = "btIcon";
            this.btIcon.OffsetPressedContent = false;
            this.btIcon.Size = new System.Drawing.Size(24, 24);
            this.btIcon.StretchImage = true;
            this.btIcon.TabIndex = 4;
            this.btIcon.TextDropShadow = true;
            this.btIcon.UseVisualStyleBackColor = false;
            this.btIcon.Visible = false;
            this.btIcon.Click += new System.EventHandler(this.btIcon_Click);
            // 
            // flpRight
            // 
            this.flpRight.Controls.Add(this.btClose);
            this.flpRight.Controls.Add(this.btMaximize);
            this.flpRight.Controls.Add(this.btMinimize);
            this.flpRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.flpRight.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flpRight.Location = new System.Drawing.Point(522, 0);
            this.flpRight.Name = "flpRight";
            this.flpRight.Padding = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this.flpRight.Size = new System.Drawing.Size(78, 30);
            this.flpRight.TabIndex = 78;
            this.flpRight.MouseDown += new System.Windows.Forms.MouseEventHandler(this.onMouseDown);
            this.flpRight.MouseMove += new System.Windows.Forms.MouseEventHandler(this.onMouseMove);
            this.flpRight.MouseUp += new System.Windows.Forms.MouseEventHandler(this.onMouseUp);
            // 
            // btMaximize
            // 
            this.btMaximize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btMaximize.AutoUnclampOnTimeout = true;
            this.btMaximize.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.btMaximize.BackgroundDisplayed = false;
            this.btMaximize.BorderColor = System.Drawing.Color.Transparent;
            this.btMaximize.BorderDisplayed = false;
            this.btMaximize.ClampDelay = 0;
            this.btMaximize.FlatAppearance.BorderSize = 0;
            this.btMaximize.FocusRectangleEnabled = false;
            this.btMaximize.Image = null;
            this.btMaximize.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btMaximize.ImageBorderEnabled = false;
            this.btMaximize.ImageClampedMouseOver = null;
            this.btMaximize.ImageDropShadow = false;
            this.btMaximize.ImageFocused = null;
            this.btMaximize.ImageInactive = null;
            this.btMaximize.ImageMouseOver = global::Peldatro.Intercom.Properties.Resources.MaximizeSmallOver;
            this.btMaximize.ImageNormal = global::Peldatro.Intercom.Properties.Resources.MaximizeSmallNormal;
            this.btMaximize.ImagePressed = global::Peldatro.Intercom.Properties.Resources.MaximizeSmallOver;
            this.btMaximize.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btMaximize.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btMaximize.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btMaximize.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btMaximize.InnerBorderEnabled = false;
            this.btMaximize.Location = new System.Drawing.Point(26, 5);
            this.btMaximize.Margin = new System.Windows.Forms.Padding(0, 5, 4, 5);
            this.btMaximize.Name = "btMaximize";
            this.btMaximize.OffsetPressedContent = false;
            this.btMaximize.Size = new System.Drawing.Size(20, 20);
            this.btMaximize.StretchImage = true;
            this.btMaximize.TabIndex = 1;
            this.btMaximize.TextDropShadow = true;
            this.btMaximize.UseVisualStyleBackColor = false;
            this.btMaximize.Visible = false;
            this.btMaximize.Click += new System.EventHandler(this.btMaximize_Click);
            // 
            // FormHeader
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.Controls.Add(this.lblCaption);
            this.Controls.Add(this.btIcon);
            this.Controls.Add(this.flpRight);
            this.Name = "FormHeader";
            this.Size = new System.Drawing.Size(600, 30);
            this.VisibleChanged += new System.EventHandler(this.FormHeader_VisibleChanged);
            this.DoubleClick += new System.EventHandler(this.FormHeader_DoubleClick);
            this.flpRight.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblCaption;
        private XCtrls_i.BitmapButton btClose;
        private XCtrls_i.BitmapButton btMinimize;
        private XCtrls_i.BitmapButton btIcon;
        private System.Windows.Forms.FlowLayoutPanel flpRight;
        private XCtrls_i.BitmapButton btMaximize;
        private System.Windows.Forms.ToolTip tooltip;
    }
}
