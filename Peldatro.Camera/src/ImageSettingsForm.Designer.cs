namespace Peldatro.Camera
{
    partial class ImageSettingsForm
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageSettingsForm));
            this.trackContrast = new System.Windows.Forms.TrackBar();
            this.trackBrightness = new System.Windows.Forms.TrackBar();
            this.btDefaultImageSet = new System.Windows.Forms.Button();
            this.trackSaturation = new System.Windows.Forms.TrackBar();
            this.trackHue = new System.Windows.Forms.TrackBar();
            this.label14 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.btOk = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.numBrightnes = new System.Windows.Forms.NumericUpDown();
            this.numContrast = new System.Windows.Forms.NumericUpDown();
            this.numSaturation = new System.Windows.Forms.NumericUpDown();
            this.numHue = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.trackContrast)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBrightness)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackSaturation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackHue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numBrightnes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numContrast)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSaturation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numHue)).BeginInit();
            this.SuspendLayout();
            // 
            // trackContrast
            // 
            this.trackContrast.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.trackContrast, "trackContrast");
            this.trackContrast.Maximum = 100;
            this.trackContrast.Name = "trackContrast";
            this.trackContrast.TabStop = false;
            this.trackContrast.TickFrequency = 4;
            this.trackContrast.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackContrast.ValueChanged += new System.EventHandler(this.trackBrightness_ValueChanged);
            // 
            // trackBrightness
            // 
            this.trackBrightness.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.trackBrightness, "trackBrightness");
            this.trackBrightness.Maximum = 100;
            this.trackBrightness.Name = "trackBrightness";
            this.trackBrightness.TabStop = false;
            this.trackBrightness.TickFrequency = 4;
            this.trackBrightness.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackBrightness.ValueChanged += new System.EventHandler(this.trackBrightness_ValueChanged);
            // 
            // btDefaultImageSet
            // 
            resources.ApplyResources(this.btDefaultImageSet, "btDefaultImageSet");
            this.btDefaultImageSet.Name = "btDefaultImageSet";
            this.btDefaultImageSet.UseVisualStyleBackColor = true;
            this.btDefaultImageSet.Click += new System.EventHandler(this.btDefaultImageSet_Click);
            // 
            // trackSaturation
            // 
            this.trackSaturation.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.trackSaturation, "trackSaturation");
            this.trackSaturation.Maximum = 100;
            this.trackSaturation.Name = "trackSaturation";
            this.trackSaturation.TabStop = false;
            this.trackSaturation.TickFrequency = 4;
            this.trackSaturation.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackSaturation.ValueChanged += new System.EventHandler(this.trackBrightness_ValueChanged);
            // 
            // trackHue
            // 
            this.trackHue.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.trackHue, "trackHue");
            this.trackHue.Maximum = 100;
            this.trackHue.Name = "trackHue";
            this.trackHue.TabStop = false;
            this.trackHue.TickFrequency = 4;
            this.trackHue.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackHue.ValueChanged += new System.EventHandler(this.trackBrightness_ValueChanged);
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // btOk
            // 
            resources.ApplyResources(this.btOk, "btOk");
            this.btOk.Name = "btOk";
            this.btOk.UseVisualStyleBackColor = true;
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // numBrightnes
            // 
            resources.ApplyResources(this.numBrightnes, "numBrightnes");
            this.numBrightnes.Name = "numBrightnes";
            this.numBrightnes.ValueChanged += new System.EventHandler(this.numBrightnes_ValueChanged);
            // 
            // numContrast
            // 
            resources.ApplyResources(this.numContrast, "numContrast");
            this.numContrast.Name = "numContrast";
            this.numContrast.ValueChanged += new System.EventHandler(this.numBrightnes_ValueChanged);
            // 
            // numSaturation
            // 
            resources.ApplyResources(this.numSaturation, "numSaturation");
            this.numSaturation.Name = "numSaturation";
            this.numSaturation.ValueChanged += new System.EventHandler(this.numBrightnes_ValueChanged);
            // 
            // numHue
            // 
            resources.ApplyResources(this.numHue, "numHue");
            this.numHue.Name = "numHue";
            this.numHue.ValueChanged += new System.EventHandler(this.numBrightnes_ValueChanged);
            // 
            // ImageSettingsForm
            // 
            this.AcceptButton = this.btOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.numHue);
            this.Controls.Add(this.numSaturation);
            this.Controls.Add(this.numContrast);
            this.Controls.Add(this.numBrightnes);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOk);
            this.Controls.Add(this.btDefaultImageSet);
            this.Controls.Add(this.trackContrast);
            this.Controls.Add(this.trackSaturation);
            this.Controls.Add(this.trackHue);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.trackBrightness);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.label14);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImageSettingsForm";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ImageSettingsForm_FormClosing);
            this.Load += new System.EventHandler(this.ImageSettingsForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.trackContrast)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBrightness)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackSaturation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackHue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numBrightnes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numContrast)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSaturation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numHue)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TrackBar trackContrast;
        private System.Windows.Forms.TrackBar trackBrightness;
        private System.Windows.Forms.Button btDefaultImageSet;
        private System.Windows.Forms.TrackBar trackSaturation;
        private System.Windows.Forms.TrackBar trackHue;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Button btOk;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.NumericUpDown numBrightnes;
        private System.Windows.Forms.NumericUpDown numContrast;
        private System.Windows.Forms.NumericUpDown numSaturation;
        private System.Windows.Forms.NumericUpDown numHue;
    }
}
