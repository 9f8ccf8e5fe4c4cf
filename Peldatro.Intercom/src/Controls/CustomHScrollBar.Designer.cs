namespace Peldatro.Intercom.Controls
{
    partial class CustomHScrollBar
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btLeft = new XCtrls_i.BitmapButton();
            this.pMoveSpace = new System.Windows.Forms.Panel();
            this.pSlider = new System.Windows.Forms.Panel();
            this.btRight = new XCtrls_i.BitmapButton();
            this.pMoveSpace.SuspendLayout();
            this.SuspendLayout();
            // 
            // btLeft
            // 
            this.btLeft.AllowDrop = true;
            this.btLeft.AutoUnclampOnTimeout = true;
            this.btLeft.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(81)))), ((int)(((byte)(81)))));
            this.btLeft.BackgroundDisplayed = false;
            this.btLeft.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(81)))), ((int)(((byte)(81)))));
            this.btLeft.BorderDisplayed = false;
            this.btLeft.ClampDelay = 0;
            this.btLeft.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.btLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.btLeft.FlatAppearance.BorderSize = 0;
            this.btLeft.FocusRectangleEnabled = false;
            this.btLeft.Image = null;
            this.btLeft.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btLeft.ImageBorderEnabled = false;
            this.btLeft.ImageClampedMouseOver = null;
            this.btLeft.ImageDropShadow = false;
            this.btLeft.ImageFocused = null;
            this.btLeft.ImageInactive = null;
            this.btLeft.ImageMouseOver = global::Peldatro.Intercom.Properties.Resources.ScrollLeftOver;
            this.btLeft.ImageNormal = global::Peldatro.Intercom.Properties.Resources.ScrollLeftNormal;
            this.btLeft.ImagePressed = global::Peldatro.Intercom.Properties.Resources.ScrollLeftNormal;
            this.btLeft.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btLeft.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btLeft.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btLeft.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btLeft.InnerBorderEnabled = false;
            this.btLeft.Location = new System.Drawing.Point(0, 0);
            this.btLeft.Margin = new System.Windows.Forms.Padding(0);
            this.btLeft.MaximumSize = new System.Drawing.Size(20, 20);
            this.btLeft.Name = "btLeft";
            this.btLeft.OffsetPressedContent = false;
            this.btLeft.Size = new System.Drawing.Size(20, 20);
            this.btLeft.StretchImage = true;
            this.btLeft.TabIndex = 95;
            this.btLeft.TextDropShadow = true;
            this.btLeft.UseMnemonic = false;
            this.btLeft.UseVisualStyleBackColor = false;
            this.btLeft.Click += new System.EventHandler(this.btLeft_Click);
            this.btLeft.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btLeft_MouseDown);
            this.btLeft.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btLeft_MouseUp);
            // 
            // pMoveSpace
            // 
            this.pMoveSpace.AutoSize = true;
            this.pMoveSpace.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(81)))), ((int)(((byte)(81)))));
            this.pMoveSpace.Controls.Add(this.pSlider);
            this.pMoveSpace.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pMoveSpace.Location = new System.Drawing.Point(20, 0);
            this.pMoveSpace.Name = "pMoveSpace";
            this.pMoveSpace.Size = new System.Drawing.Size(160, 20);
            this.pMoveSpace.TabIndex = 98;
            this.pMoveSpace.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pMoveSpace_MouseClick);
            this.pMoveSpace.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.pMoveSpace_MouseDoubleClick);
            this.pMoveSpace.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pMoveSpace_MouseDown);
            this.pMoveSpace.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pMoveSpace_MouseMove);
            this.pMoveSpace.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pMoveSpace_MouseUp);
            // 
            // pSlider
            // 
            this.pSlider.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
            this.pSlider.Location = new System.Drawing.Point(1, 2);
            this.pSlider.Name = "pSlider";
            this.pSlider.Size = new System.Drawing.Size(100, 16);
            this.pSlider.TabIndex = 3;
            this.pSlider.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pSlider_MouseDown);
            this.pSlider.MouseLeave += new System.EventHandler(this.pSlider_MouseLeave);
            this.pSlider.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pSlider_MouseMove);
            // 
            // btRight
            // 
            this.btRight.AllowDrop = true;
            this.btRight.AutoUnclampOnTimeout = true;
            this.btRight.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(81)))), ((int)(((byte)(81)))));
            this.btRight.BackgroundDisplayed = false;
            this.btRight.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(81)))), ((int)(((byte)(81)))));
            this.btRight.BorderDisplayed = false;
            this.btRight.ClampDelay = 0;
            this.btRight.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.btRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.btRight.FlatAppearance.BorderSize = 0;
            this.btRight.FocusRectangleEnabled = false;
            this.btRight.Image = null;
            this.btRight.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btRight.ImageBorderEnabled = false;
            this.btRight.ImageClampedMouseOver = null;
            this.btRight.ImageDropShadow = false;
            this.btRight.ImageFocused = null;
            this.btRight.ImageInactive = null;
            this.btRight.ImageMouseOver = global::Peldatro.Intercom.Properties.Resources.ScrollRightOver;
            this.btRight.ImageNormal = global::Peldatro.Intercom.Properties.Resources.ScrollRightNormal;
            this.btRight.ImagePressed = global::Peldatro.Intercom.Properties.Resources.ScrollRightNormal;
            this.btRight.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btRight.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btRight.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btRight.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btRight.InnerBorderEnabled = false;
            this.btRight.Location = new System.Drawing.Point(180, 0);
            this.btRight.Margin = new System.Windows.Forms.Padding(0);
            this.btRight.MaximumSize = new System.Drawing.Size(20, 20);
            this.btRight.Name = "btRight";
            this.btRight.OffsetPressedContent = false;
            this.btRight.Size = new System.Drawing.Size(20, 20);
            this.btRight.StretchImage = true;
            this.btRight.TabIndex = 97;
            this.btRight.TextDropShadow = true;
            this.btRight.UseMnemonic = false;
            this.btRight.UseVisualStyleBackColor = false;
            this.btRight.Click += new System.EventHandler(this.btRight_Click);
            this.btRight.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btRight_MouseDown);
            this.btRight.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btRight_MouseUp);
            // 
            // CustomHScrollBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(81)))), ((int)(((byte)(81)))));
            this.Controls.Add(this.pMoveSpace);
            this.Controls.Add(this.btRight);
            this.Controls.Add(this.btLeft);
            this.MaximumSize = new System.Drawing.Size(0, 20);
            this.MinimumSize = new System.Drawing.Size(200, 20);
            this.Name = "CustomHScrollBar";
            this.Size = new System.Drawing.Size(200, 20);
            this.pMoveSpace.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private XCtrls_i.BitmapButton btLeft;
        private XCtrls_i.BitmapButton btRight;
        public System.Windows.Forms.Panel pMoveSpace;
        private System.Windows.Forms.Panel pSlider;

    }
}
