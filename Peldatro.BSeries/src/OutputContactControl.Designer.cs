namespace Peldatro.BSeries
{
    partial class OutputContactControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OutputContactControl));
            this.typeContactTLP = new System.Windows.Forms.TableLayoutPanel();
            this.arrowUpBitmapButton = new VisualComponents.BitmapButtonEx();
            this.arrowDownBitmapButton = new VisualComponents.BitmapButtonEx();
            this.typePictuteBox = new System.Windows.Forms.PictureBox();
            this.titleTextBox = new System.Windows.Forms.TextBox();
            this.enabledCheckBox = new System.Windows.Forms.CheckBox();
            this.typeContactPanel = new System.Windows.Forms.Panel();
            this.mainTLP = new System.Windows.Forms.TableLayoutPanel();
            this.regulateTLP = new System.Windows.Forms.TableLayoutPanel();
            this.confirmClosureCheckBox = new System.Windows.Forms.CheckBox();
            this.titleAndEnabledTLP = new System.Windows.Forms.TableLayoutPanel();
            this.typeContactTLP.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.typePictuteBox)).BeginInit();
            this.typeContactPanel.SuspendLayout();
            this.mainTLP.SuspendLayout();
            this.regulateTLP.SuspendLayout();
            this.titleAndEnabledTLP.SuspendLayout();
            this.SuspendLayout();
            // 
            // typeContactTLP
            // 
            resources.ApplyResources(this.typeContactTLP, "typeContactTLP");
            this.typeContactTLP.Controls.Add(this.arrowUpBitmapButton, 1, 0);
            this.typeContactTLP.Controls.Add(this.arrowDownBitmapButton, 1, 4);
            this.typeContactTLP.Controls.Add(this.typePictuteBox, 1, 2);
            this.typeContactTLP.Name = "typeContactTLP";
            // 
            // arrowUpBitmapButton
            // 
            resources.ApplyResources(this.arrowUpBitmapButton, "arrowUpBitmapButton");
            this.arrowUpBitmapButton.BackColor = System.Drawing.Color.FromArgb(44, 44, 44);
            this.arrowUpBitmapButton.BackgroundDisplayed = false;
            this.arrowUpBitmapButton.BorderColor = System.Drawing.Color.FromArgb(44, 44, 44);
            this.arrowUpBitmapButton.BorderDisplayed = false;
            this.arrowUpBitmapButton.ClampDelay = 0;
            this.arrowUpBitmapButton.ClampEnabled = true;
            this.arrowUpBitmapButton.FocusRectangleEnabled = false;
            this.arrowUpBitmapButton.ImageBorderColor = System.Drawing.Color.Transparent;
            this.arrowUpBitmapButton.ImageBorderEnabled = false;
            this.arrowUpBitmapButton.ImageClampedMouseOver = null;
            this.arrowUpBitmapButton.ImageDropShadow = true;
            this.arrowUpBitmapButton.ImageFocused = null;
            this.arrowUpBitmapButton.ImageInactive = null;
            this.arrowUpBitmapButton.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("arrowUpBitmapButton.ImageMouseOver")));
            this.arrowUpBitmapButton.ImageNormal = ((System.Drawing.Image)(resources.GetObject("arrowUpBitmapButton.ImageNormal")));
            this.arrowUpBitmapButton.ImagePressed = ((System.Drawing.Image)(resources.GetObject("arrowUpBitmapButton.ImagePressed")));
            this.arrowUpBitmapButton.InnerBorderColor = System.Drawing.Color.LightGray;
            this.arrowUpBitmapButton.InnerBorderColor_Focus = System.Drawing.Color.LightBlue;
            this.arrowUpBitmapButton.InnerBorderColor_MouseOver = System.Drawing.Color.Gold;
            this.arrowUpBitmapButton.InnerBorderEnabled = false;
            this.arrowUpBitmapButton.Name = "arrowUpBitmapButton";
            this.arrowUpBitmapButton.OffsetPressedContent = true;
            this.arrowUpBitmapButton.StretchImage = true;
            this.arrowUpBitmapButton.TextDropShadow = true;
            this.arrowUpBitmapButton.UseVisualStyleBackColor = false;
            this.arrowUpBitmapButton.Click += new System.EventHandler(this.ArrowUpBitmapButton_Click);
            // 
            // arrowDownBitmapButton
            // 
            resources.ApplyResources(this.arrowDownBitmapButton, "arrowDownBitmapButton");
            this.arrowDownBitmapButton.BackColor = System.Drawing.Color.FromArgb(44, 44, 44);
            this.arrowDownBitmapButton.BackgroundDisplayed = false;
            this.arrowDownBitmapButton.BorderColor = System.Drawing.Color.FromArgb(44, 44, 44);
            this.arrowDownBitmapButton.BorderDisplayed = false;
            this.arrowDownBitmapButton.ClampDelay = 0;
            this.arrowDownBitmapButton.ClampEnabled = true;
            this.arrowDownBitmapButton.FocusRectangleEnabled = false;
            this.arrowDownBitmapButton.ImageBorderColor = System.Drawing.Color.Transparent;
            this.arrowDownBitmapButton.ImageBorderEnabled = false;
            this.arrowDownBitmapButton.ImageClampedMouseOver = null;
            this.arrowDownBitmapButton.ImageDropShadow = true;
            this.arrowDownBitmapButton.ImageFocused = null;
            this.arrowDownBitmapButton.ImageInactive = null;
            this.arrowDownBitmapButton.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("arrowDownBitmapButton.ImageMouseOver")));
            this.arrowDownBitmapButton.ImageNormal = ((System.Drawing.Image)(resources.GetObject("arrowDownBitmapButton.ImageNormal")));
            this.arrowDownBitmapButton.ImagePressed = ((System.Drawing.Image)(resources.GetObject("arrowDownBitmapButton.ImagePressed")));
            this.arrowDownBitmapButton.InnerBorderColor = System.Drawing.Color.LightGray;
            this.arrowDownBitmapButton.InnerBorderColor_Focus = System.Drawing.Color.LightBlue;
            this.arrowDownBitmapButton.InnerBorderColor_MouseOver = System.Drawing.Color.Gold;
            this.arrowDownBitmapButton.InnerBorderEnabled = false;
            this.arrowDownBitmapButton.Name = "arrowDownBitmapButton";
            this.arrowDownBitmapButton.OffsetPressedContent = true;
            this.arrowDownBitmapButton.StretchImage = true;
            this.arrowDownBitmapButton.TextDropShadow = true;
            this.arrowDownBitmapButton.UseVisualStyleBackColor = false;
            this.arrowDownBitmapButton.Click += new System.EventHandler(this.ArrowDownBitmapButton_Click);
            // 
            // typePictuteBox
            // 
            resources.ApplyResources(this.typePictuteBox, "typePictuteBox");
            this.typePictuteBox.Name = "typePictuteBox";
            this.typePictuteBox.TabStop = false;
            // 
            // titleTextBox
            // 
            resources.ApplyResources(this.titleTextBox, "titleTextBox");
            this.titleTextBox.Name = "titleTextBox";
            this.titleTextBox.TextChanged += new System.EventHandler(this.TitleTextBox_TextChanged);
            // 
            // enabledCheckBox
            // 
            resources.ApplyResources(this.enabledCheckBox, "enabledCheckBox");
            this.enabledCheckBox.Checked = true;
            this.enabledCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.enabledCheckBox.Name = "enabledCheckBox";
            this.enabledCheckBox.UseVisualStyleBackColor = true;
            this.enabledCheckBox.CheckedChanged += new System.EventHandler(this.EnabledCheckBox_CheckedChanged);
            // 
            // typeContactPanel
            // 
            resources.ApplyResources(this.typeContactPanel, "typeContactPanel");
            this.typeContactPanel.BackColor = System.Drawing.Color.FromArgb(44, 44, 44);
            this.typeContactPanel.Controls.Add(this.typeContactTLP);
            this.typeContactPanel.Name = "typeContactPanel";
            // 
            // mainTLP
            // 
            resources.ApplyResources(this.mainTLP, "mainTLP");
            this.mainTLP.Controls.Add(this.typeContactPanel, 0, 0);
            this.mainTLP.Controls.Add(this.regulateTLP, 1, 0);
            this.mainTLP.Name = "mainTLP";
            // 
            // regulateTLP
            // 
            resources.ApplyResources(this.regulateTLP, "regulateTLP");
            this.regulateTLP.Controls.Add(this.confirmClosureCheckBox, 0, 1);
            this.regulateTLP.Controls.Add(this.titleAndEnabledTLP, 0, 0);
            this.regulateTLP.Name = "regulateTLP";
            // 
            // confirmClosureCheckBox
            // 
            resources.ApplyResources(this.confirmClosureCheckBox, "confirmClosureCheckBox");
            this.confirmClosureCheckBox.Name = "confirmClosureCheckBox";
            this.confirmClosureCheckBox.UseVisualStyleBackColor = true;
            this.confirmClosureCheckBox.CheckedChanged += new System.EventHandler(this.ConfirmClosureCheckBox_CheckedChanged);
            // 
            // titleAndEnabledTLP
            // 
            resources.ApplyResources(this.titleAndEnabledTLP, "titleAndEnabledTLP");
            this.titleAndEnabledTLP.Controls.Add(this.enabledCheckBox, 1, 0);
            this.titleAndEnabledTLP.Controls.Add(this.titleTextBox, 0, 0);
            this.titleAndEnabledTLP.Name = "titleAndEnabledTLP";
            // 
            // OutputContactControl
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.mainTLP);
            this.MinimumSize = new System.Drawing.Size(150, 80);
            this.Name = "OutputContactControl";
            this.typeContactTLP.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.typePictuteBox)).EndInit();
            this.typeContactPanel.ResumeLayout(false);
            this.mainTLP.ResumeLayout(false);
            this.regulateTLP.ResumeLayout(false);
            this.titleAndEnabledTLP.ResumeLayout(false);
            this.titleAndEnabledTLP.PerformLayout();
            this.ResumeLayout(false);
        }

        private VisualComponents.BitmapButtonEx arrowDownBitmapButton;
        private System.Windows.Forms.PictureBox typePictuteBox;
        private System.Windows.Forms.TableLayoutPanel typeContactTLP;
        private System.Windows.Forms.TextBox titleTextBox;
        private System.Windows.Forms.CheckBox enabledCheckBox;
        private VisualComponents.BitmapButtonEx arrowUpBitmapButton;
        private System.Windows.Forms.Panel typeContactPanel;
        private System.Windows.Forms.TableLayoutPanel mainTLP;
        private System.Windows.Forms.TableLayoutPanel regulateTLP;
        private System.Windows.Forms.CheckBox confirmClosureCheckBox;
        private System.Windows.Forms.TableLayoutPanel titleAndEnabledTLP;
    }
}
