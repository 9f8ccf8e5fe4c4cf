namespace Peldatro.Intercom.Controls {
    partial class ExtraButtonPicker {
       
        private System.ComponentModel.IContainer components = null;

       
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

       
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExtraButtonPicker));
            this.cbEnable = new System.Windows.Forms.CheckBox();
            this.btDown = new XCtrls_i.BitmapButton();
            this.btUp = new XCtrls_i.BitmapButton();
            this.tbCaption = new System.Windows.Forms.TextBox();
            this.label = new System.Windows.Forms.Label();
            this.pb = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pb)).BeginInit();
            this.SuspendLayout();
            // 
            // cbEnable
            // 
            resources.ApplyResources(this.cbEnable, "cbEnable");
            this.cbEnable.Name = "cbEnable";
            this.cbEnable.UseVisualStyleBackColor = true;
            this.cbEnable.CheckedChanged += new System.EventHandler(this.cbEnable_CheckedChanged);
            // 
            // btDown
            // 
            resources.ApplyResources(this.btDown, "btDown");
            this.btDown.AllowDrop = true;
            this.btDown.AutoUnclampOnTimeout = true;
            this.btDown.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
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
            this.btDown.ImageInactive = global::Peldatro.Intercom.Properties.Resources.ListDownInactive;
            this.btDown.ImageMouseOver = global::Peldatro.Intercom.Properties.Resources.ListDownOver;
            this.btDown.ImageNormal = global::Peldatro.Intercom.Properties.Resources.ListDownNormal;
            this.btDown.ImagePressed = global::Peldatro.Intercom.Properties.Resources.ListDownPressed;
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
            // 
            // btUp
            // 
            resources.ApplyResources(this.btUp, "btUp");
            this.btUp.AllowDrop = true;
            this.btUp.AutoUnclampOnTimeout = true;
            this.btUp.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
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
            this.btUp.ImageInactive = global::Peldatro.Intercom.Properties.Resources.ListUpInactive;
            this.btUp.ImageMouseOver = global::Peldatro.Intercom.Properties.Resources.ListUpOver;
            this.btUp.ImageNormal = global::Peldatro.Intercom.Properties.Resources.ListUpNormal;
            this.btUp.ImagePressed = global::Peldatro.Intercom.Properties.Resources.ListUpPressed;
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
            // 
            // tbCaption
            // 
            resources.ApplyResources(this.tbCaption, "tbCaption");
            this.tbCaption.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(81)))), ((int)(((byte)(81)))));
            this.tbCaption.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbCaption.ForeColor = System.Drawing.Color.LightGray;
            this.tbCaption.Name = "tbCaption";
            this.tbCaption.TextChanged += new System.EventHandler(this.tbCaption_TextChanged);
            // 
            // label
            // 
            resources.ApplyResources(this.label, "label");
            this.label.Name = "label";
            // 
            // pb
            // 
            resources.ApplyResources(this.pb, "pb");
            this.pb.Image = global::Peldatro.Intercom.Properties.Resources.OpenNormal;
            this.pb.Name = "pb";
            this.pb.TabStop = false;
            // 
            // ExtraButtonPicker
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(45)))), ((int)(((byte)(45)))));
            this.Controls.Add(this.cbEnable);
            this.Controls.Add(this.btDown);
            this.Controls.Add(this.btUp);
            this.Controls.Add(this.tbCaption);
            this.Controls.Add(this.label);
            this.Controls.Add(this.pb);
            this.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.Name = "ExtraButtonPicker";
            ((System.ComponentModel.ISupportInitialize)(this.pb)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox cbEnable;
        private XCtrls_i.BitmapButton btDown;
        private XCtrls_i.BitmapButton btUp;
        private System.Windows.Forms.TextBox tbCaption;
        private System.Windows.Forms.Label label;
        private System.Windows.Forms.PictureBox pb;

    }
}
