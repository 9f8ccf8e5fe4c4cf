namespace Peldatro.NSeries
{
    partial class ImageSettingsForm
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
            this.numSharpness = new System.Windows.Forms.NumericUpDown();
            this.trackSharpness = new System.Windows.Forms.TrackBar();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.numExpTarget = new System.Windows.Forms.NumericUpDown();
            this.trackExpTarget = new System.Windows.Forms.TrackBar();
            this.MainP = new System.Windows.Forms.FlowLayoutPanel();
            this.BrightnessP = new System.Windows.Forms.Panel();
            this.ContrastP = new System.Windows.Forms.Panel();
            this.SaturationP = new System.Windows.Forms.Panel();
            this.HueP = new System.Windows.Forms.Panel();
            this.SharpnessP = new System.Windows.Forms.Panel();
            this.expP = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.trackContrast)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBrightness)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackSaturation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackHue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numBrightnes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numContrast)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSaturation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numHue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSharpness)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackSharpness)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numExpTarget)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackExpTarget)).BeginInit();
            this.MainP.SuspendLayout();
            this.BrightnessP.SuspendLayout();
            this.ContrastP.SuspendLayout();
            this.SaturationP.SuspendLayout();
            this.HueP.SuspendLayout();
            this.SharpnessP.SuspendLayout();
            this.expP.SuspendLayout();
            this.SuspendLayout();
            // 
            // trackContrast
            // 
            resources.ApplyResources(this.trackContrast, "trackContrast");
            this.trackContrast.BackColor = System.Drawing.SystemColors.Control;
            this.trackContrast.Maximum = 100;
            this.trackContrast.Name = "trackContrast";
            this.trackContrast.TabStop = false;
            this.trackContrast.TickFrequency = 4;
            this.trackContrast.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackContrast.ValueChanged += new System.EventHandler(this.trackBar_ValueChanged);
            // 
            // trackBrightness
            // 
            resources.ApplyResources(this.trackBrightness, "trackBrightness");
            this.trackBrightness.BackColor = System.Drawing.SystemColors.Control;
            this.trackBrightness.Maximum = 100;
            this.trackBrightness.Name = "trackBrightness";
            this.trackBrightness.TabStop = false;
            this.trackBrightness.TickFrequency = 4;
            this.trackBrightness.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackBrightness.ValueChanged += new System.EventHandler(this.trackBar_ValueChanged);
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
            resources.ApplyResources(this.trackSaturation, "trackSaturation");
            this.trackSaturation.BackColor = System.Drawing.SystemColors.Control;
            this.trackSaturation.Maximum = 100;
            this.trackSaturation.Name = "trackSaturation";
            this.trackSaturation.TabStop = false;
            this.trackSaturation.TickFrequency = 4;
            this.trackSaturation.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackSaturation.ValueChanged += new System.EventHandler(this.trackBar_ValueChanged);
            // 
            // trackHue
            // 
            resources.ApplyResources(this.trackHue, "trackHue");
            this.trackHue.BackColor = System.Drawing.SystemColors.Control;
            this.trackHue.Maximum = 100;
            this.trackHue.Name = "trackHue";
            this.trackHue.TabStop = false;
            this.trackHue.TickFrequency = 4;
            this.trackHue.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackHue.ValueChanged += new System.EventHandler(this.trackBar_ValueChanged);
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
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // numBrightnes
            // 
            resources.ApplyResources(this.numBrightnes, "numBrightnes");
            this.numBrightnes.Name = "numBrightnes";
            this.numBrightnes.ValueChanged += new System.EventHandler(this.numUpDown_ValueChanged);
            // 
            // numContrast
            // 
            resources.ApplyResources(this.numContrast, "numContrast");
            this.numContrast.Name = "numContrast";
            this.numContrast.ValueChanged += new System.EventHandler(this.numUpDown_ValueChanged);
            // 
            // numSaturation
            // 
            resources.ApplyResources(this.numSaturation, "numSaturation");
            this.numSaturation.Name = "numSaturation";
            this.numSaturation.ValueChanged += new System.EventHandler(this.numUpDown_ValueChanged);
            // 
            // numHue
            // 
            resources.ApplyResources(this.numHue, "numHue");
            this.numHue.Name = "numHue";
            this.numHue.ValueChanged += new System.EventHandler(this.numUpDown_ValueChanged);
            // 
            // numSharpness
            // 
            resources.ApplyResources(this.numSharpness, "numSharpness");
            this.numSharpness.Name = "numSharpness";
            this.numSharpness.ValueChanged += new System.EventHandler(this.numUpDown_ValueChanged);
            // 
            // trackSharpness
            // 
            resources.ApplyResources(this.trackSharpness, "trackSharpness");
            this.trackSharpness.BackColor = System.Drawing.SystemColors.Control;
            this.trackSharpness.Maximum = 100;
            this.trackSharpness.Name = "trackSharpness";
            this.trackSharpness.TabStop = false;
            this.trackSharpness.TickFrequency = 4;
            this.trackSharpness.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackSharpness.ValueChanged += new System.EventHandler(this.trackBar_ValueChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // numExpTarget
            // 
            resources.ApplyResources(this.numExpTarget, "numExpTarget");
            this.numExpTarget.Name = "numExpTarget";
            this.numExpTarget.ValueChanged += new System.EventHandler(this.numUpDown_ValueChanged);
            // 
            // trackExpTarget
            // 
            resources.ApplyResources(this.trackExpTarget, "trackExpTarget");
            this.trackExpTarget.BackColor = System.Drawing.SystemColors.Control;
            this.trackExpTarget.Maximum = 100;
            this.trackExpTarget.Name = "trackExpTarget";
            this.trackExpTarget.TabStop = false;
            this.trackExpTarget.TickFrequency = 4;
            this.trackExpTarget.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackExpTarget.ValueChanged += new System.EventHandler(this.trackBar_ValueChanged);
            // 
            // MainP
            // 
            resources.ApplyResources(this.MainP, "MainP");
            this.MainP.Controls.Add(this.BrightnessP);
            this.MainP.Controls.Add(this.ContrastP);
            this.MainP.Controls.Add(this.SaturationP);
            this.MainP.Controls.Add(this.HueP);
            this.MainP.Controls.Add(this.SharpnessP);
            this.MainP.Controls.Add(this.expP);
            this.MainP.Name = "MainP";
            // 
            // BrightnessP
            // 
            resources.ApplyResources(this.BrightnessP, "BrightnessP");
            this.BrightnessP.Controls.Add(this.trackBrightness);
            this.BrightnessP.Controls.Add(this.label11);
            this.BrightnessP.Controls.Add(this.numBrightnes);
            this.BrightnessP.Name = "BrightnessP";
            // 
            // ContrastP
            // 
            resources.ApplyResources(this.ContrastP, "ContrastP");
            this.ContrastP.Controls.Add(this.label14);
            this.ContrastP.Controls.Add(this.trackContrast);
            this.ContrastP.Controls.Add(this.numContrast);
            this.ContrastP.Name = "ContrastP";
            // 
            // SaturationP
            // 
            resources.ApplyResources(this.SaturationP, "SaturationP");
            this.SaturationP.Controls.Add(this.label12);
            this.SaturationP.Controls.Add(this.trackSaturation);
            this.SaturationP.Controls.Add(this.numSaturation);
            this.SaturationP.Name = "SaturationP";
            // 
            // HueP
            // 
            resources.ApplyResources(this.HueP, "HueP");
            this.HueP.Controls.Add(this.trackHue);
            this.HueP.Controls.Add(this.label13);
            this.HueP.Controls.Add(this.numHue);
            this.HueP.Name = "HueP";
            // 
            // SharpnessP
            // 
            resources.ApplyResources(this.SharpnessP, "SharpnessP");
            this.SharpnessP.Controls.Add(this.trackSharpness);
            this.SharpnessP.Controls.Add(this.numSharpness);
            this.SharpnessP.Controls.Add(this.label1);
            this.SharpnessP.Name = "SharpnessP";
            // 
            // expP
            // 
            resources.ApplyResources(this.expP, "expP");
            this.expP.Controls.Add(this.label2);
            this.expP.Controls.Add(this.trackExpTarget);
            this.expP.Controls.Add(this.numExpTarget);
            this.expP.Name = "expP";
            // 
            // ImageSettingsForm
            // 
            this.AcceptButton = this.btOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.MainP);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOk);
            this.Controls.Add(this.btDefaultImageSet);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImageSettingsForm";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ImageSettingsMegapixelForm_FormClosing);
            this.Load += new System.EventHandler(this.ImageSettingsMegapixelForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.trackContrast)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBrightness)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackSaturation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackHue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numBrightnes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numContrast)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSaturation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numHue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSharpness)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackSharpness)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numExpTarget)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackExpTarget)).EndInit();
            this.MainP.ResumeLayout(false);
            this.MainP.PerformLayout();
            this.BrightnessP.ResumeLayout(false);
            this.BrightnessP.PerformLayout();
            this.ContrastP.ResumeLayout(false);
            this.ContrastP.PerformLayout();
            this.SaturationP.ResumeLayout(false);
            this.SaturationP.PerformLayout();
            this.HueP.ResumeLayout(false);
            this.HueP.PerformLayout();
            this.SharpnessP.ResumeLayout(false);
            this.SharpnessP.PerformLayout();
            this.expP.ResumeLayout(false);
            this.expP.PerformLayout();
            this.ResumeLayout(false);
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
        private System.Windows.Forms.NumericUpDown numSharpness;
        private System.Windows.Forms.TrackBar trackSharpness;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown numExpTarget;
        private System.Windows.Forms.TrackBar trackExpTarget;
        private System.Windows.Forms.FlowLayoutPanel MainP;
        private System.Windows.Forms.Panel BrightnessP;
        private System.Windows.Forms.Panel ContrastP;
        private System.Windows.Forms.Panel SaturationP;
        private System.Windows.Forms.Panel HueP;
        private System.Windows.Forms.Panel SharpnessP;
        private System.Windows.Forms.Panel expP;
    }
}
