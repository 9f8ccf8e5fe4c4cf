namespace Peldatro.ViewManager
{
    partial class SecondMainForm
    {
        private System.ComponentModel.IContainer components;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SecondMainForm));
            this.ToolPanelBottom = new System.Windows.Forms.Panel();
            this.VT7x5Wide = new XCtrls.BitmapButton();
            this.VT6x4Wide = new XCtrls.BitmapButton();
            this.VT4in1c_6x4Wide = new XCtrls.BitmapButton();
            this.VT3x4in1_6x4Wide = new XCtrls.BitmapButton();
            this.VT2x9in1_6x4Wide = new XCtrls.BitmapButton();
            this.VT2c_6x4Wide = new XCtrls.BitmapButton();
            this.VT4x3Wide = new XCtrls.BitmapButton();
            this.VT16in1_6x4Wide = new XCtrls.BitmapButton();
            this.VT3x2Wide = new XCtrls.BitmapButton();
            this.VT4in1_3x2Wide = new XCtrls.BitmapButton();
            this.VT1x1Wide = new XCtrls.BitmapButton();
            this.btMin = new XCtrls.BitmapButton();
            this.btExit = new XCtrls.BitmapButton();
            this.FullScreen = new XCtrls.BitmapButton();
            this.btUserView = new XCtrls.BitmapButton();
            this.VT6x6 = new XCtrls.BitmapButton();
            this.VT5x5 = new XCtrls.BitmapButton();
            this.VT4x4 = new XCtrls.BitmapButton();
            this.VT2x4in1_4x4 = new XCtrls.BitmapButton();
            this.VT9in1_5x5c = new XCtrls.BitmapButton();
            this.VT4in1_4x4c = new XCtrls.BitmapButton();
            this.VT3x3 = new XCtrls.BitmapButton();
            this.VT4in1_3x3 = new XCtrls.BitmapButton();
            this.VT2x2 = new XCtrls.BitmapButton();
            this.VT1x1 = new XCtrls.BitmapButton();
            this.ToolPanelRight = new System.Windows.Forms.Panel();
            this.pLogo = new System.Windows.Forms.Panel();
            this.btPTZFocus = new XCtrls.BitmapButton();
            this.btPTZMinus = new XCtrls.BitmapButton();
            this.btPTZPlus = new XCtrls.BitmapButton();
            this.PTZ_down = new XCtrls.BitmapButton();
            this.PTZ_up = new XCtrls.BitmapButton();
            this.PTZ_right = new XCtrls.BitmapButton();
            this.PTZ_left = new XCtrls.BitmapButton();
            this.PTZSpeed = new System.Windows.Forms.TrackBar();
            this.mainVideoPanel = new System.Windows.Forms.Panel();
            this.notifyIconSMon = new System.Windows.Forms.NotifyIcon(this.components);
            this.FocusContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.AutoFocusMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FocusPlusMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FocusMinusMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolPanelBottom.SuspendLayout();
            this.ToolPanelRight.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PTZSpeed)).BeginInit();
            this.FocusContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // ToolPanelBottom
            // 
            this.ToolPanelBottom.BackColor = System.Drawing.Color.FromArgb(44, 44, 44);
            this.ToolPanelBottom.Controls.Add(this.VT7x5Wide);
            this.ToolPanelBottom.Controls.Add(this.VT6x4Wide);
            this.ToolPanelBottom.Controls.Add(this.VT4in1c_6x4Wide);
            this.ToolPanelBottom.Controls.Add(this.VT3x4in1_6x4Wide);
            this.ToolPanelBottom.Controls.Add(this.VT2x9in1_6x4Wide);
            this.ToolPanelBottom.Controls.Add(this.VT2c_6x4Wide);
            this.ToolPanelBottom.Controls.Add(this.VT4x3Wide);
            this.ToolPanelBottom.Controls.Add(this.VT16in1_6x4Wide);
            this.ToolPanelBottom.Controls.Add(this.VT3x2Wide);
            this.ToolPanelBottom.Controls.Add(this.VT4in1_3x2Wide);
            this.ToolPanelBottom.Controls.Add(this.VT1x1Wide);
            this.ToolPanelBottom.Controls.Add(this.btMin);
            this.ToolPanelBottom.Controls.Add(this.btExit);
            this.ToolPanelBottom.Controls.Add(this.FullScreen);
            this.ToolPanelBottom.Controls.Add(this.btUserView);
            this.ToolPanelBottom.Controls.Add(this.VT6x6);
            this.ToolPanelBottom.Controls.Add(this.VT5x5);
            this.ToolPanelBottom.Controls.Add(this.VT4x4);
            this.ToolPanelBottom.Controls.Add(this.VT2x4in1_4x4);
            this.ToolPanelBottom.Controls.Add(this.VT9in1_5x5c);
            this.ToolPanelBottom.Controls.Add(this.VT4in1_4x4c);
            this.ToolPanelBottom.Controls.Add(this.VT3x3);
            this.ToolPanelBottom.Controls.Add(this.VT4in1_3x3);
            this.ToolPanelBottom.Controls.Add(this.VT2x2);
            this.ToolPanelBottom.Controls.Add(this.VT1x1);
            resources.ApplyResources(this.ToolPanelBottom, "ToolPanelBottom");
            this.ToolPanelBottom.Name = "ToolPanelBottom";
            this.ToolPanelBottom.MouseEnter += new System.EventHandler(this.ActivateForm);
            // 
            // VT7x5Wide
            // 
            this.VT7x5Wide.BackgroundDisplayed = true;
            this.VT7x5Wide.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT7x5Wide.BorderDisplayed = false;
            this.VT7x5Wide.FlatAppearance.BorderSize = 0;
            this.VT7x5Wide.FocusRectangleEnabled = false;
            resources.ApplyResources(this.VT7x5Wide, "VT7x5Wide");
            this.VT7x5Wide.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT7x5Wide.ImageBorderEnabled = false;
            this.VT7x5Wide.ImageDropShadow = true;
            this.VT7x5Wide.ImageFocused = null;
            this.VT7x5Wide.ImageInactive = ((System.Drawing.Image)(resources.GetObject("VT7x5Wide.ImageInactive")));
            this.VT7x5Wide.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("VT7x5Wide.ImageMouseOver")));
            this.VT7x5Wide.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT7x5Wide.ImageNormal")));
            this.VT7x5Wide.ImagePressed = ((System.Drawing.Image)(resources.GetObject("VT7x5Wide.ImagePressed")));
            this.VT7x5Wide.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT7x5Wide.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT7x5Wide.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT7x5Wide.Name = "VT7x5Wide";
            this.VT7x5Wide.OffsetPressedContent = false;
            this.VT7x5Wide.StretchImage = true;
            this.VT7x5Wide.Tag = "AddEvent";
            this.VT7x5Wide.TextDropShadow = true;
            this.VT7x5Wide.UseVisualStyleBackColor = false;
            // 
            // VT6x4Wide
            // 
            this.VT6x4Wide.BackgroundDisplayed = true;
            this.VT6x4Wide.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT6x4Wide.BorderDisplayed = false;
            this.VT6x4Wide.FlatAppearance.BorderSize = 0;
            this.VT6x4Wide.FocusRectangleEnabled = false;
            resources.ApplyResources(this.VT6x4Wide, "VT6x4Wide");
            this.VT6x4Wide.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT6x4Wide.ImageBorderEnabled = false;
            this.VT6x4Wide.ImageDropShadow = true;
            this.VT6x4Wide.ImageFocused = null;
            this.VT6x4Wide.ImageInactive = ((System.Drawing.Image)(resources.GetObject("VT6x4Wide.ImageInactive")));
            this.VT6x4Wide.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("VT6x4Wide.ImageMouseOver")));
            this.VT6x4Wide.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT6x4Wide.ImageNormal")));
            this.VT6x4Wide.ImagePressed = ((System.Drawing.Image)(resources.GetObject("VT6x4Wide.ImagePressed")));
            this.VT6x4Wide.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT6x4Wide.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT6x4Wide.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT6x4Wide.Name = "VT6x4Wide";
            this.VT6x4Wide.OffsetPressedContent = false;
            this.VT6x4Wide.StretchImage = true;
            this.VT6x4Wide.Tag = "AddEvent";
            this.VT6x4Wide.TextDropShadow = true;
            this.VT6x4Wide.UseVisualStyleBackColor = false;
            // 
            // VT4in1c_6x4Wide
            // 
            this.VT4in1c_6x4Wide.BackgroundDisplayed = true;
            this.VT4in1c_6x4Wide.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4in1c_6x4Wide.BorderDisplayed = false;
            this.VT4in1c_6x4Wide.FlatAppearance.BorderSize = 0;
            this.VT4in1c_6x4Wide.FocusRectangleEnabled = false;
            resources.ApplyResources(this.VT4in1c_6x4Wide, "VT4in1c_6x4Wide");
            this.VT4in1c_6x4Wide.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4in1c_6x4Wide.ImageBorderEnabled = false;
            this.VT4in1c_6x4Wide.ImageDropShadow = true;
            this.VT4in1c_6x4Wide.ImageFocused = null;
            this.VT4in1c_6x4Wide.ImageInactive = ((System.Drawing.Image)(resources.GetObject("VT4in1c_6x4Wide.ImageInactive")));
            this.VT4in1c_6x4Wide.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("VT4in1c_6x4Wide.ImageMouseOver")));
            this.VT4in1c_6x4Wide.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT4in1c_6x4Wide.ImageNormal")));
            this.VT4in1c_6x4Wide.ImagePressed = ((System.Drawing.Image)(resources.GetObject("VT4in1c_6x4Wide.ImagePressed")));
            this.VT4in1c_6x4Wide.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4in1c_6x4Wide.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4in1c_6x4Wide.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4in1c_6x4Wide.Name = "VT4in1c_6x4Wide";
            this.VT4in1c_6x4Wide.OffsetPressedContent = false;
            this.VT4in1c_6x4Wide.StretchImage = true;
            this.VT4in1c_6x4Wide.Tag = "AddEvent";
            this.VT4in1c_6x4Wide.TextDropShadow = true;
            this.VT4in1c_6x4Wide.UseVisualStyleBackColor = false;
            // 
            // VT3x4in1_6x4Wide
            // 
            this.VT3x4in1_6x4Wide.BackgroundDisplayed = true;
            this.VT3x4in1_6x4Wide.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT3x4in1_6x4Wide.BorderDisplayed = false;
            this.VT3x4in1_6x4Wide.FlatAppearance.BorderSize = 0;
            this.VT3x4in1_6x4Wide.FocusRectangleEnabled = false;
            resources.ApplyResources(this.VT3x4in1_6x4Wide, "VT3x4in1_6x4Wide");
            this.VT3x4in1_6x4Wide.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT3x4in1_6x4Wide.ImageBorderEnabled = false;
            this.VT3x4in1_6x4Wide.ImageDropShadow = true;
            this.VT3x4in1_6x4Wide.ImageFocused = null;
            this.VT3x4in1_6x4Wide.ImageInactive = ((System.Drawing.Image)(resources.GetObject("VT3x4in1_6x4Wide.ImageInactive")));
            this.VT3x4in1_6x4Wide.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("VT3x4in1_6x4Wide.ImageMouseOver")));
            this.VT3x4in1_6x4Wide.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT3x4in1_6x4Wide.ImageNormal")));
            this.VT3x4in1_6x4Wide.ImagePressed = ((System.Drawing.Image)(resources.GetObject("VT3x4in1_6x4Wide.ImagePressed")));
            this.VT3x4in1_6x4Wide.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT3x4in1_6x4Wide.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT3x4in1_6x4Wide.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT3x4in1_6x4Wide.Name = "VT3x4in1_6x4Wide";
            this.VT3x4in1_6x4Wide.OffsetPressedContent = false;
            this.VT3x4in1_6x4Wide.StretchImage = true;
            this.VT3x4in1_6x4Wide.Tag = "AddEvent";
            this.VT3x4in1_6x4Wide.TextDropShadow = true;
            this.VT3x4in1_6x4Wide.UseVisualStyleBackColor = false;
            // 
            // VT2x9in1_6x4Wide
            // 
            this.VT2x9in1_6x4Wide.BackgroundDisplayed = true;
            this.VT2x9in1_6x4Wide.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT2x9in1_6x4Wide.BorderDisplayed = false;
            this.VT2x9in1_6x4Wide.FlatAppearance.BorderSize = 0;
            this.VT2x9in1_6x4Wide.FocusRectangleEnabled = false;
            resources.ApplyResources(this.VT2x9in1_6x4Wide, "VT2x9in1_6x4Wide");
            this.VT2x9in1_6x4Wide.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT2x9in1_6x4Wide.ImageBorderEnabled = false;
            this.VT2x9in1_6x4Wide.ImageDropShadow = true;
            this.VT2x9in1_6x4Wide.ImageFocused = null;
            this.VT2x9in1_6x4Wide.ImageInactive = ((System.Drawing.Image)(resources.GetObject("VT2x9in1_6x4Wide.ImageInactive")));
            this.VT2x9in1_6x4Wide.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("VT2x9in1_6x4Wide.ImageMouseOver")));
            this.VT2x9in1_6x4Wide.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT2x9in1_6x4Wide.ImageNormal")));
            this.VT2x9in1_6x4Wide.ImagePressed = ((System.Drawing.Image)(resources.GetObject("VT2x9in1_6x4Wide.ImagePressed")));
            this.VT2x9in1_6x4Wide.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT2x9in1_6x4Wide.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT2x9in1_6x4Wide.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT2x9in1_6x4Wide.Name = "VT2x9in1_6x4Wide";
            this.VT2x9in1_6x4Wide.OffsetPressedContent = false;
            this.VT2x9in1_6x4Wide.StretchImage = true;
            this.VT2x9in1_6x4Wide.Tag = "AddEvent";
            this.VT2x9in1_6x4Wide.TextDropShadow = true;
            this.VT2x9in1_6x4Wide.UseVisualStyleBackColor = false;
            // 
            // VT2c_6x4Wide
            // 
            this.VT2c_6x4Wide.BackgroundDisplayed = true;
            this.VT2c_6x4Wide.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT2c_6x4Wide.BorderDisplayed = false;
            this.VT2c_6x4Wide.FlatAppearance.BorderSize = 0;
            this.VT2c_6x4Wide.FocusRectangleEnabled = false;
            resources.ApplyResources(this.VT2c_6x4Wide, "VT2c_6x4Wide");
            this.VT2c_6x4Wide.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT2c_6x4Wide.ImageBorderEnabled = false;
            this.VT2c_6x4Wide.ImageDropShadow = true;
            this.VT2c_6x4Wide.ImageFocused = null;
            this.VT2c_6x4Wide.ImageInactive = ((System.Drawing.Image)(resources.GetObject("VT2c_6x4Wide.ImageInactive")));
            this.VT2c_6x4Wide.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("VT2c_6x4Wide.ImageMouseOver")));
            this.VT2c_6x4Wide.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT2c_6x4Wide.ImageNormal")));
            this.VT2c_6x4Wide.ImagePressed = ((System.Drawing.Image)(resources.GetObject("VT2c_6x4Wide.ImagePressed")));
            this.VT2c_6x4Wide.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT2c_6x4Wide.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT2c_6x4Wide.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT2c_6x4Wide.Name = "VT2c_6x4Wide";
            this.VT2c_6x4Wide.OffsetPressedContent = false;
            this.VT2c_6x4Wide.StretchImage = true;
            this.VT2c_6x4Wide.Tag = "AddEvent";
            this.VT2c_6x4Wide.TextDropShadow = true;
            this.VT2c_6x4Wide.UseVisualStyleBackColor = false;
            // 
            // VT4x3Wide
            // 
            this.VT4x3Wide.BackgroundDisplayed = true;
            this.VT4x3Wide.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4x3Wide.BorderDisplayed = false;
            this.VT4x3Wide.FlatAppearance.BorderSize = 0;
            this.VT4x3Wide.FocusRectangleEnabled = false;
            resources.ApplyResources(this.VT4x3Wide, "VT4x3Wide");
            this.VT4x3Wide.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4x3Wide.ImageBorderEnabled = false;
            this.VT4x3Wide.ImageDropShadow = true;
            this.VT4x3Wide.ImageFocused = null;
            this.VT4x3Wide.ImageInactive = ((System.Drawing.Image)(resources.GetObject("VT4x3Wide.ImageInactive")));
            this.VT4x3Wide.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("VT4x3Wide.ImageMouseOver")));
            this.VT4x3Wide.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT4x3Wide.ImageNormal")));
            this.VT4x3Wide.ImagePressed = ((System.Drawing.Image)(resources.GetObject("VT4x3Wide.ImagePressed")));
            this.VT4x3Wide.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4x3Wide.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4x3Wide.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4x3Wide.Name = "VT4x3Wide";
            this.VT4x3Wide.OffsetPressedContent = false;
            this.VT4x3Wide.StretchImage = true;
            this.VT4x3Wide.Tag = "AddEvent";
            this.VT4x3Wide.TextDropShadow = true;
            this.VT4x3Wide.UseVisualStyleBackColor = false;
            // 
            // VT16in1_6x4Wide
            // 
            this.VT16in1_6x4Wide.BackgroundDisplayed = true;
            this.VT16in1_6x4Wide.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT16in1_6x4Wide.BorderDisplayed = false;
            this.VT16in1_6x4Wide.FlatAppearance.BorderSize = 0;
            this.VT16in1_6x4Wide.FocusRectangleEnabled = false;
            resources.ApplyResources(this.VT16in1_6x4Wide, "VT16in1_6x4Wide");
            this.VT16in1_6x4Wide.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT16in1_6x4Wide.ImageBorderEnabled = false;
            this.VT16in1_6x4Wide.ImageDropShadow = true;
            this.VT16in1_6x4Wide.ImageFocused = null;
            this.VT16in1_6x4Wide.ImageInactive = ((System.Drawing.Image)(resources.GetObject("VT16in1_6x4Wide.ImageInactive")));
            this.VT16in1_6x4Wide.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("VT16in1_6x4Wide.ImageMouseOver")));
            this.VT16in1_6x4Wide.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT16in1_6x4Wide.ImageNormal")));
            this.VT16in1_6x4Wide.ImagePressed = ((System.Drawing.Image)(resources.GetObject("VT16in1_6x4Wide.ImagePressed")));
            this.VT16in1_6x4Wide.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT16in1_6x4Wide.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT16in1_6x4Wide.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT16in1_6x4Wide.Name = "VT16in1_6x4Wide";
            this.VT16in1_6x4Wide.OffsetPressedContent = false;
            this.VT16in1_6x4Wide.StretchImage = true;
            this.VT16in1_6x4Wide.Tag = "AddEvent";
            this.VT16in1_6x4Wide.TextDropShadow = true;
            this.VT16in1_6x4Wide.UseVisualStyleBackColor = false;
            // 
            // VT3x2Wide
            // 
            this.VT3x2Wide.BackgroundDisplayed = true;
            this.VT3x2Wide.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT3x2Wide.BorderDisplayed = false;
            this.VT3x2Wide.FlatAppearance.BorderSize = 0;
            this.VT3x2Wide.FocusRectangleEnabled = false;
            resources.ApplyResources(this.VT3x2Wide, "VT3x2Wide");
            this.VT3x2Wide.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT3x2Wide.ImageBorderEnabled = false;
            this.VT3x2Wide.ImageDropShadow = true;
            this.VT3x2Wide.ImageFocused = null;
            this.VT3x2Wide.ImageInactive = ((System.Drawing.Image)(resources.GetObject("VT3x2Wide.ImageInactive")));
            this.VT3x2Wide.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("VT3x2Wide.ImageMouseOver")));
            this.VT3x2Wide.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT3x2Wide.ImageNormal")));
            this.VT3x2Wide.ImagePressed = ((System.Drawing.Image)(resources.GetObject("VT3x2Wide.ImagePressed")));
            this.VT3x2Wide.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT3x2Wide.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT3x2Wide.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT3x2Wide.Name = "VT3x2Wide";
            this.VT3x2Wide.OffsetPressedContent = false;
            this.VT3x2Wide.StretchImage = true;
            this.VT3x2Wide.Tag = "AddEvent";
            this.VT3x2Wide.TextDropShadow = true;
            this.VT3x2Wide.UseVisualStyleBackColor = false;
            // 
            // VT4in1_3x2Wide
            // 
            this.VT4in1_3x2Wide.BackgroundDisplayed = true;
            this.VT4in1_3x2Wide.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4in1_3x2Wide.BorderDisplayed = false;
            this.VT4in1_3x2Wide.FlatAppearance.BorderSize = 0;
            this.VT4in1_3x2Wide.FocusRectangleEnabled = false;
            resources.ApplyResources(this.VT4in1_3x2Wide, "VT4in1_3x2Wide");
            this.VT4in1_3x2Wide.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4in1_3x2Wide.ImageBorderEnabled = false;
            this.VT4in1_3x2Wide.ImageDropShadow = true;
            this.VT4in1_3x2Wide.ImageFocused = null;
            this.VT4in1_3x2Wide.ImageInactive = ((System.Drawing.Image)(resources.GetObject("VT4in1_3x2Wide.ImageInactive")));
            this.VT4in1_3x2Wide.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("VT4in1_3x2Wide.ImageMouseOver")));
            this.VT4in1_3x2Wide.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT4in1_3x2Wide.ImageNormal")));
            this.VT4in1_3x2Wide.ImagePressed = ((System.Drawing.Image)(resources.GetObject("VT4in1_3x2Wide.ImagePressed")));
            this.VT4in1_3x2Wide.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4in1_3x2Wide.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4in1_3x2Wide.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4in1_3x2Wide.Name = "VT4in1_3x2Wide";
            this.VT4in1_3x2Wide.OffsetPressedContent = false;
            this.VT4in1_3x2Wide.StretchImage = true;
            this.VT4in1_3x2Wide.Tag = "AddEvent";
            this.VT4in1_3x2Wide.TextDropShadow = true;
            this.VT4in1_3x2Wide.UseVisualStyleBackColor = false;
            // 
            // VT1x1Wide
            // 
            this.VT1x1Wide.BackgroundDisplayed = true;
            this.VT1x1Wide.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT1x1Wide.BorderDisplayed = false;
            this.VT1x1Wide.FlatAppearance.BorderSize = 0;
            this.VT1x1Wide.FocusRectangleEnabled = false;
            resources.ApplyResources(this.VT1x1Wide, "VT1x1Wide");
            this.VT1x1Wide.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT1x1Wide.ImageBorderEnabled = false;
            this.VT1x1Wide.ImageDropShadow = true;
            this.VT1x1Wide.ImageFocused = null;
            this.VT1x1Wide.ImageInactive = ((System.Drawing.Image)(resources.GetObject("VT1x1Wide.ImageInactive")));
            this.VT1x1Wide.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("VT1x1Wide.ImageMouseOver")));
            this.VT1x1Wide.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT1x1Wide.ImageNormal")));
            this.VT1x1Wide.ImagePressed = ((System.Drawing.Image)(resources.GetObject("VT1x1Wide.ImagePressed")));
            this.VT1x1Wide.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT1x1Wide.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT1x1Wide.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT1x1Wide.Name = "VT1x1Wide";
            this.VT1x1Wide.OffsetPressedContent = false;
            this.VT1x1Wide.StretchImage = true;
            this.VT1x1Wide.Tag = "AddEvent";
            this.VT1x1Wide.TextDropShadow = true;
            this.VT1x1Wide.UseVisualStyleBackColor = false;
            // 
            // btMin
            // 
            this.btMin.BackgroundDisplayed = true;
            this.btMin.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btMin.BorderDisplayed = false;
            this.btMin.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btMin.FlatAppearance.BorderSize = 0;
            this.btMin.FocusRectangleEnabled = false;
            resources.ApplyResources(this.btMin, "btMin");
            this.btMin.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btMin.ImageBorderEnabled = false;
            this.btMin.ImageDropShadow = true;
            this.btMin.ImageFocused = null;
            this.btMin.ImageInactive = ((System.Drawing.Image)(resources.GetObject("btMin.ImageInactive")));
            this.btMin.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("btMin.ImageMouseOver")));
            this.btMin.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btMin.ImageNormal")));
            this.btMin.ImagePressed = ((System.Drawing.Image)(resources.GetObject("btMin.ImagePressed")));
            this.btMin.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btMin.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btMin.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btMin.Name = "btMin";
            this.btMin.OffsetPressedContent = false;
            this.btMin.StretchImage = true;
            this.btMin.TextDropShadow = true;
            this.btMin.UseVisualStyleBackColor = false;
            this.btMin.Click += new System.EventHandler(this.MinimizeToTray);
            // 
            // btExit
            // 
            this.btExit.BackgroundDisplayed = true;
            this.btExit.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btExit.BorderDisplayed = false;
            this.btExit.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btExit.FlatAppearance.BorderSize = 0;
            this.btExit.FocusRectangleEnabled = false;
            resources.ApplyResources(this.btExit, "btExit");
            this.btExit.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btExit.ImageBorderEnabled = false;
            this.btExit.ImageDropShadow = true;
            this.btExit.ImageFocused = null;
            this.btExit.ImageInactive = ((System.Drawing.Image)(resources.GetObject("btExit.ImageInactive")));
            this.btExit.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("btExit.ImageMouseOver")));
            this.btExit.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btExit.ImageNormal")));
            this.btExit.ImagePressed = ((System.Drawing.Image)(resources.GetObject("btExit.ImagePressed")));
            this.btExit.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btExit.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btExit.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btExit.Name = "btExit";
            this.btExit.OffsetPressedContent = false;
            this.btExit.StretchImage = true;
            this.btExit.TextDropShadow = true;
            this.btExit.UseVisualStyleBackColor = false;
            this.btExit.Click += new System.EventHandler(this.btExit_Click);
            // 
            // FullScreen
            // 
            this.FullScreen.BackgroundDisplayed = true;
            this.FullScreen.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.FullScreen.BorderDisplayed = false;
            this.FullScreen.FlatAppearance.BorderSize = 0;
            this.FullScreen.FocusRectangleEnabled = false;
            resources.ApplyResources(this.FullScreen, "FullScreen");
            this.FullScreen.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.FullScreen.ImageBorderEnabled = false;
            this.FullScreen.ImageDropShadow = true;
            this.FullScreen.ImageFocused = null;
            this.FullScreen.ImageInactive = ((System.Drawing.Image)(resources.GetObject("FullScreen.ImageInactive")));
            this.FullScreen.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("FullScreen.ImageMouseOver")));
            this.FullScreen.ImageNormal = ((System.Drawing.Image)(resources.GetObject("FullScreen.ImageNormal")));
            this.FullScreen.ImagePressed = ((System.Drawing.Image)(resources.GetObject("FullScreen.ImagePressed")));
            this.FullScreen.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.FullScreen.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.FullScreen.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.FullScreen.Name = "FullScreen";
            this.FullScreen.OffsetPressedContent = false;
            this.FullScreen.StretchImage = true;
            this.FullScreen.Tag = "AddEvent";
            this.FullScreen.TextDropShadow = true;
            this.FullScreen.UseVisualStyleBackColor = false;
            // 
            // btUserView
            // 
            this.btUserView.BackgroundDisplayed = true;
            this.btUserView.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btUserView.BorderDisplayed = false;
            this.btUserView.FlatAppearance.BorderSize = 0;
            this.btUserView.FocusRectangleEnabled = false;
            resources.ApplyResources(this.btUserView, "btUserView");
            this.btUserView.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btUserView.ImageBorderEnabled = false;
            this.btUserView.ImageDropShadow = true;
            this.btUserView.ImageFocused = null;
            this.btUserView.ImageInactive = ((System.Drawing.Image)(resources.GetObject("btUserView.ImageInactive")));
            this.btUserView.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("btUserView.ImageMouseOver")));
            this.btUserView.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btUserView.ImageNormal")));
            this.btUserView.ImagePressed = ((System.Drawing.Image)(resources.GetObject("btUserView.ImagePressed")));
            this.btUserView.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btUserView.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btUserView.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btUserView.Name = "btUserView";
            this.btUserView.OffsetPressedContent = false;
            this.btUserView.StretchImage = true;
            this.btUserView.Tag = "AddEvent";
            this.btUserView.TextDropShadow = true;
            this.btUserView.UseVisualStyleBackColor = false;
            // 
            // VT6x6
            // 
            this.VT6x6.BackgroundDisplayed = true;
            this.VT6x6.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT6x6.BorderDisplayed = false;
            this.VT6x6.FlatAppearance.BorderSize = 0;
            this.VT6x6.FocusRectangleEnabled = false;
            resources.ApplyResources(this.VT6x6, "VT6x6");
            this.VT6x6.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT6x6.ImageBorderEnabled = false;
            this.VT6x6.ImageDropShadow = true;
            this.VT6x6.ImageFocused = null;
            this.VT6x6.ImageInactive = ((System.Drawing.Image)(resources.GetObject("VT6x6.ImageInactive")));
            this.VT6x6.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("VT6x6.ImageMouseOver")));
            this.VT6x6.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT6x6.ImageNormal")));
            this.VT6x6.ImagePressed = ((System.Drawing.Image)(resources.GetObject("VT6x6.ImagePressed")));
            this.VT6x6.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT6x6.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT6x6.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT6x6.Name = "VT6x6";
            this.VT6x6.OffsetPressedContent = false;
            this.VT6x6.StretchImage = true;
            this.VT6x6.Tag = "AddEvent";
            this.VT6x6.TextDropShadow = true;
            this.VT6x6.UseVisualStyleBackColor = false;
            // 
            // VT5x5
            // 
            this.VT5x5.BackgroundDisplayed = true;
            this.VT5x5.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT5x5.BorderDisplayed = false;
            this.VT5x5.FlatAppearance.BorderSize = 0;
            this.VT5x5.FocusRectangleEnabled = false;
            resources.ApplyResources(this.VT5x5, "VT5x5");
            this.VT5x5.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT5x5.ImageBorderEnabled = false;
            this.VT5x5.ImageDropShadow = true;
            this.VT5x5.ImageFocused = null;
            this.VT5x5.ImageInactive = ((System.Drawing.Image)(resources.GetObject("VT5x5.ImageInactive")));
            this.VT5x5.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("VT5x5.ImageMouseOver")));
            this.VT5x5.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT5x5.ImageNormal")));
            this.VT5x5.ImagePressed = ((System.Drawing.Image)(resources.GetObject("VT5x5.ImagePressed")));
            this.VT5x5.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT5x5.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT5x5.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT5x5.Name = "VT5x5";
            this.VT5x5.OffsetPressedContent = false;
            this.VT5x5.StretchImage = true;
            this.VT5x5.Tag = "AddEvent";
            this.VT5x5.TextDropShadow = true;
            this.VT5x5.UseVisualStyleBackColor = false;
            // 
            // VT4x4
            // 
            this.VT4x4.BackgroundDisplayed = true;
            this.VT4x4.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4x4.BorderDisplayed = false;
            this.VT4x4.FlatAppearance.BorderSize = 0;
            this.VT4x4.FocusRectangleEnabled = false;
            resources.ApplyResources(this.VT4x4, "VT4x4");
            this.VT4x4.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4x4.ImageBorderEnabled = false;
            this.VT4x4.ImageDropShadow = true;
            this.VT4x4.ImageFocused = null;
            this.VT4x4.ImageInactive = ((System.Drawing.Image)(resources.GetObject("VT4x4.ImageInactive")));
            this.VT4x4.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("VT4x4.ImageMouseOver")));
            this.VT4x4.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT4x4.ImageNormal")));
            this.VT4x4.ImagePressed = ((System.Drawing.Image)(resources.GetObject("VT4x4.ImagePressed")));
            this.VT4x4.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4x4.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4x4.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4x4.Name = "VT4x4";
            this.VT4x4.OffsetPressedContent = false;
            this.VT4x4.StretchImage = true;
            this.VT4x4.Tag = "AddEvent";
            this.VT4x4.TextDropShadow = true;
            this.VT4x4.UseVisualStyleBackColor = false;
            // 
            // VT2x4in1_4x4
            // 
            this.VT2x4in1_4x4.BackgroundDisplayed = true;
            this.VT2x4in1_4x4.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT2x4in1_4x4.BorderDisplayed = false;
            this.VT2x4in1_4x4.FlatAppearance.BorderSize = 0;
            this.VT2x4in1_4x4.FocusRectangleEnabled = false;
            resources.ApplyResources(this.VT2x4in1_4x4, "VT2x4in1_4x4");
            this.VT2x4in1_4x4.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT2x4in1_4x4.ImageBorderEnabled = false;
            this.VT2x4in1_4x4.ImageDropShadow = true;
            this.VT2x4in1_4x4.ImageFocused = null;
            this.VT2x4in1_4x4.ImageInactive = ((System.Drawing.Image)(resources.GetObject("VT2x4in1_4x4.ImageInactive")));
            this.VT2x4in1_4x4.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("VT2x4in1_4x4.ImageMouseOver")));
            this.VT2x4in1_4x4.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT2x4in1_4x4.ImageNormal")));
            this.VT2x4in1_4x4.ImagePressed = ((System.Drawing.Image)(resources.GetObject("VT2x4in1_4x4.ImagePressed")));
            this.VT2x4in1_4x4.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT2x4in1_4x4.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT2x4in1_4x4.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT2x4in1_4x4.Name = "VT2x4in1_4x4";
            this.VT2x4in1_4x4.OffsetPressedContent = false;
            this.VT2x4in1_4x4.StretchImage = true;
            this.VT2x4in1_4x4.Tag = "AddEvent";
            this.VT2x4in1_4x4.TextDropShadow = true;
            this.VT2x4in1_4x4.UseVisualStyleBackColor = false;
            // 
            // VT9in1_5x5c
            // 
            this.VT9in1_5x5c.BackgroundDisplayed = true;
            this.VT9in1_5x5c.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT9in1_5x5c.BorderDisplayed = false;
            this.VT9in1_5x5c.FlatAppearance.BorderSize = 0;
            this.VT9in1_5x5c.FocusRectangleEnabled = false;
            resources.ApplyResources(this.VT9in1_5x5c, "VT9in1_5x5c");
            this.VT9in1_5x5c.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT9in1_5x5c.ImageBorderEnabled = false;
            this.VT9in1_5x5c.ImageDropShadow = true;
            this.VT9in1_5x5c.ImageFocused = null;
            this.VT9in1_5x5c.ImageInactive = ((System.Drawing.Image)(resources.GetObject("VT9in1_5x5c.ImageInactive")));
            this.VT9in1_5x5c.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("VT9in1_5x5c.ImageMouseOver")));
            this.VT9in1_5x5c.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT9in1_5x5c.ImageNormal")));
            this.VT9in1_5x5c.ImagePressed = ((System.Drawing.Image)(resources.GetObject("VT9in1_5x5c.ImagePressed")));
            this.VT9in1_5x5c.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT9in1_5x5c.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT9in1_5x5c.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT9in1_5x5c.Name = "VT9in1_5x5c";
            this.VT9in1_5x5c.OffsetPressedContent = false;
            this.VT9in1_5x5c.StretchImage = true;
            this.VT9in1_5x5c.Tag = "AddEvent";
            this.VT9in1_5x5c.TextDropShadow = true;
            this.VT9in1_5x5c.UseVisualStyleBackColor = false;
            // 
            // VT4in1_4x4c
            // 
            this.VT4in1_4x4c.BackgroundDisplayed = true;
            this.VT4in1_4x4c.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4in1_4x4c.BorderDisplayed = false;
            this.VT4in1_4x4c.FlatAppearance.BorderSize = 0;
            this.VT4in1_4x4c.FocusRectangleEnabled = false;
            resources.ApplyResources(this.VT4in1_4x4c, "VT4in1_4x4c");
            this.VT4in1_4x4c.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4in1_4x4c.ImageBorderEnabled = false;
            this.VT4in1_4x4c.ImageDropShadow = true;
            this.VT4in1_4x4c.ImageFocused = null;
            this.VT4in1_4x4c.ImageInactive = ((System.Drawing.Image)(resources.GetObject("VT4in1_4x4c.ImageInactive")));
            this.VT4in1_4x4c.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("VT4in1_4x4c.ImageMouseOver")));
            this.VT4in1_4x4c.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT4in1_4x4c.ImageNormal")));
            this.VT4in1_4x4c.ImagePressed = ((System.Drawing.Image)(resources.GetObject("VT4in1_4x4c.ImagePressed")));
            this.VT4in1_4x4c.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4in1_4x4c.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4in1_4x4c.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4in1_4x4c.Name = "VT4in1_4x4c";
            this.VT4in1_4x4c.OffsetPressedContent = false;
            this.VT4in1_4x4c.StretchImage = true;
            this.VT4in1_4x4c.Tag = "AddEvent";
            this.VT4in1_4x4c.TextDropShadow = true;
            this.VT4in1_4x4c.UseVisualStyleBackColor = false;
            // 
            // VT3x3
            // 
            this.VT3x3.BackgroundDisplayed = true;
            this.VT3x3.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT3x3.BorderDisplayed = false;
            this.VT3x3.FlatAppearance.BorderSize = 0;
            this.VT3x3.FocusRectangleEnabled = false;
            resources.ApplyResources(this.VT3x3, "VT3x3");
            this.VT3x3.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT3x3.ImageBorderEnabled = false;
            this.VT3x3.ImageDropShadow = true;
            this.VT3x3.ImageFocused = null;
            this.VT3x3.ImageInactive = ((System.Drawing.Image)(resources.GetObject("VT3x3.ImageInactive")));
            this.VT3x3.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("VT3x3.ImageMouseOver")));
            this.VT3x3.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT3x3.ImageNormal")));
            this.VT3x3.ImagePressed = ((System.Drawing.Image)(resources.GetObject("VT3x3.ImagePressed")));
            this.VT3x3.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT3x3.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT3x3.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT3x3.Name = "VT3x3";
            this.VT3x3.OffsetPressedContent = false;
            this.VT3x3.StretchImage = true;
            this.VT3x3.Tag = "AddEvent";
            this.VT3x3.TextDropShadow = true;
            this.VT3x3.UseVisualStyleBackColor = false;
            // 
            // VT4in1_3x3
            // 
            this.VT4in1_3x3.BackgroundDisplayed = true;
            this.VT4in1_3x3.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4in1_3x3.BorderDisplayed = false;
            this.VT4in1_3x3.FlatAppearance.BorderSize = 0;
            this.VT4in1_3x3.FocusRectangleEnabled = false;
            resources.ApplyResources(this.VT4in1_3x3, "VT4in1_3x3");
            this.VT4in1_3x3.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4in1_3x3.ImageBorderEnabled = false;
            this.VT4in1_3x3.ImageDropShadow = true;
            this.VT4in1_3x3.ImageFocused = null;
            this.VT4in1_3x3.ImageInactive = ((System.Drawing.Image)(resources.GetObject("VT4in1_3x3.ImageInactive")));
            this.VT4in1_3x3.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("VT4in1_3x3.ImageMouseOver")));
            this.VT4in1_3x3.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT4in1_3x3.ImageNormal")));
            this.VT4in1_3x3.ImagePressed = ((System.Drawing.Image)(resources.GetObject("VT4in1_3x3.ImagePressed")));
            this.VT4in1_3x3.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4in1_3x3.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4in1_3x3.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT4in1_3x3.Name = "VT4in1_3x3";
            this.VT4in1_3x3.OffsetPressedContent = false;
            this.VT4in1_3x3.StretchImage = true;
            this.VT4in1_3x3.Tag = "AddEvent";
            this.VT4in1_3x3.TextDropShadow = true;
            this.VT4in1_3x3.UseVisualStyleBackColor = false;
            // 
            // VT2x2
            // 
            this.VT2x2.BackgroundDisplayed = true;
            this.VT2x2.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT2x2.BorderDisplayed = false;
            this.VT2x2.FlatAppearance.BorderSize = 0;
            this.VT2x2.FocusRectangleEnabled = false;
            resources.ApplyResources(this.VT2x2, "VT2x2");
            this.VT2x2.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT2x2.ImageBorderEnabled = false;
            this.VT2x2.ImageDropShadow = true;
            this.VT2x2.ImageFocused = null;
            this.VT2x2.ImageInactive = ((System.Drawing.Image)(resources.GetObject("VT2x2.ImageInactive")));
            this.VT2x2.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("VT2x2.ImageMouseOver")));
            this.VT2x2.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT2x2.ImageNormal")));
            this.VT2x2.ImagePressed = ((System.Drawing.Image)(resources.GetObject("VT2x2.ImagePressed")));
            this.VT2x2.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT2x2.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT2x2.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT2x2.Name = "VT2x2";
            this.VT2x2.OffsetPressedContent = false;
            this.VT2x2.StretchImage = true;
            this.VT2x2.Tag = "AddEvent";
            this.VT2x2.TextDropShadow = true;
            this.VT2x2.UseVisualStyleBackColor = false;
            // 
            // VT1x1
            // 
            this.VT1x1.BackgroundDisplayed = true;
            this.VT1x1.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT1x1.BorderDisplayed = false;
            this.VT1x1.FlatAppearance.BorderSize = 0;
            this.VT1x1.FocusRectangleEnabled = false;
            resources.ApplyResources(this.VT1x1, "VT1x1");
            this.VT1x1.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT1x1.ImageBorderEnabled = false;
            this.VT1x1.ImageDropShadow = true;
            this.VT1x1.ImageFocused = null;
            this.VT1x1.ImageInactive = ((System.Drawing.Image)(resources.GetObject("VT1x1.ImageInactive")));
            this.VT1x1.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("VT1x1.ImageMouseOver")));
            this.VT1x1.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT1x1.ImageNormal")));
            this.VT1x1.ImagePressed = ((System.Drawing.Image)(resources.GetObject("VT1x1.ImagePressed")));
            this.VT1x1.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT1x1.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT1x1.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.VT1x1.Name = "VT1x1";
            this.VT1x1.OffsetPressedContent = false;
            this.VT1x1.StretchImage = true;
            this.VT1x1.Tag = "AddEvent";
            this.VT1x1.TextDropShadow = true;
            this.VT1x1.UseVisualStyleBackColor = false;
            // 
            // ToolPanelRight
            // 
            this.ToolPanelRight.BackColor = System.Drawing.Color.FromArgb(44, 44, 44);
            this.ToolPanelRight.Controls.Add(this.pLogo);
            this.ToolPanelRight.Controls.Add(this.btPTZFocus);
            this.ToolPanelRight.Controls.Add(this.btPTZMinus);
            this.ToolPanelRight.Controls.Add(this.btPTZPlus);
            this.ToolPanelRight.Controls.Add(this.PTZ_down);
            this.ToolPanelRight.Controls.Add(this.PTZ_up);
            this.ToolPanelRight.Controls.Add(this.PTZ_right);
            this.ToolPanelRight.Controls.Add(this.PTZ_left);
            this.ToolPanelRight.Controls.Add(this.PTZSpeed);
            resources.ApplyResources(this.ToolPanelRight, "ToolPanelRight");
            this.ToolPanelRight.Name = "ToolPanelRight";
            this.ToolPanelRight.MouseEnter += new System.EventHandler(this.ActivateForm);
            // 
            // pLogo
            // 
            resources.ApplyResources(this.pLogo, "pLogo");
            this.pLogo.Name = "pLogo";
            // 
            // btPTZFocus
            // 
            this.btPTZFocus.BackgroundDisplayed = true;
            this.btPTZFocus.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btPTZFocus.BorderDisplayed = false;
            this.btPTZFocus.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btPTZFocus.FlatAppearance.BorderSize = 0;
            this.btPTZFocus.FocusRectangleEnabled = false;
            this.btPTZFocus.ForeColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.btPTZFocus, "btPTZFocus");
            this.btPTZFocus.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btPTZFocus.ImageBorderEnabled = false;
            this.btPTZFocus.ImageDropShadow = true;
            this.btPTZFocus.ImageFocused = null;
            this.btPTZFocus.ImageInactive = ((System.Drawing.Image)(resources.GetObject("btPTZFocus.ImageInactive")));
            this.btPTZFocus.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("btPTZFocus.ImageMouseOver")));
            this.btPTZFocus.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btPTZFocus.ImageNormal")));
            this.btPTZFocus.ImagePressed = ((System.Drawing.Image)(resources.GetObject("btPTZFocus.ImagePressed")));
            this.btPTZFocus.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btPTZFocus.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btPTZFocus.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btPTZFocus.Name = "btPTZFocus";
            this.btPTZFocus.OffsetPressedContent = false;
            this.btPTZFocus.StretchImage = true;
            this.btPTZFocus.TextDropShadow = true;
            this.btPTZFocus.UseVisualStyleBackColor = false;
            this.btPTZFocus.Click += new System.EventHandler(this.btPTZFocus_Click);
            // 
            // btPTZMinus
            // 
            this.btPTZMinus.BackgroundDisplayed = true;
            this.btPTZMinus.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btPTZMinus.BorderDisplayed = false;
            this.btPTZMinus.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btPTZMinus.FlatAppearance.BorderSize = 0;
            this.btPTZMinus.FocusRectangleEnabled = false;
            this.btPTZMinus.ForeColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.btPTZMinus, "btPTZMinus");
            this.btPTZMinus.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btPTZMinus.ImageBorderEnabled = false;
            this.btPTZMinus.ImageDropShadow = true;
            this.btPTZMinus.ImageFocused = null;
            this.btPTZMinus.ImageInactive = ((System.Drawing.Image)(resources.GetObject("btPTZMinus.ImageInactive")));
            this.btPTZMinus.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("btPTZMinus.ImageMouseOver")));
            this.btPTZMinus.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btPTZMinus.ImageNormal")));
            this.btPTZMinus.ImagePressed = ((System.Drawing.Image)(resources.GetObject("btPTZMinus.ImagePressed")));
            this.btPTZMinus.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btPTZMinus.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btPTZMinus.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btPTZMinus.Name = "btPTZMinus";
            this.btPTZMinus.OffsetPressedContent = false;
            this.btPTZMinus.StretchImage = true;
            this.btPTZMinus.TextDropShadow = true;
            this.btPTZMinus.UseVisualStyleBackColor = false;
            this.btPTZMinus.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btPTZMinus_MouseDown);
            this.btPTZMinus.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btPTZMinus_MouseUp);
            // 
            // btPTZPlus
            // 
            this.btPTZPlus.BackgroundDisplayed = true;
            this.btPTZPlus.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btPTZPlus.BorderDisplayed = false;
            this.btPTZPlus.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btPTZPlus.FlatAppearance.BorderSize = 0;
            this.btPTZPlus.FocusRectangleEnabled = false;
            this.btPTZPlus.ForeColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.btPTZPlus, "btPTZPlus");
            this.btPTZPlus.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btPTZPlus.ImageBorderEnabled = false;
            this.btPTZPlus.ImageDropShadow = true;
            this.btPTZPlus.ImageFocused = null;
            this.btPTZPlus.ImageInactive = ((System.Drawing.Image)(resources.GetObject("btPTZPlus.ImageInactive")));
            this.btPTZPlus.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("btPTZPlus.ImageMouseOver")));
            this.btPTZPlus.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btPTZPlus.ImageNormal")));
            this.btPTZPlus.ImagePressed = ((System.Drawing.Image)(resources.GetObject("btPTZPlus.ImagePressed")));
            this.btPTZPlus.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btPTZPlus.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btPTZPlus.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.btPTZPlus.Name = "btPTZPlus";
            this.btPTZPlus.OffsetPressedContent = false;
            this.btPTZPlus.StretchImage = true;
            this.btPTZPlus.TextDropShadow = true;
            this.btPTZPlus.UseVisualStyleBackColor = false;
            this.btPTZPlus.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btPTZPlus_MouseDown);
            this.btPTZPlus.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btPTZPlus_MouseUp);
            // 
            // PTZ_down
            // 
            this.PTZ_down.BackgroundDisplayed = true;
            this.PTZ_down.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.PTZ_down.BorderDisplayed = false;
            this.PTZ_down.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.PTZ_down.FlatAppearance.BorderSize = 0;
            this.PTZ_down.FocusRectangleEnabled = false;
            resources.ApplyResources(this.PTZ_down, "PTZ_down");
            this.PTZ_down.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.PTZ_down.ImageBorderEnabled = false;
            this.PTZ_down.ImageDropShadow = true;
            this.PTZ_down.ImageFocused = null;
            this.PTZ_down.ImageInactive = ((System.Drawing.Image)(resources.GetObject("PTZ_down.ImageInactive")));
            this.PTZ_down.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("PTZ_down.ImageMouseOver")));
            this.PTZ_down.ImageNormal = ((System.Drawing.Image)(resources.GetObject("PTZ_down.ImageNormal")));
            this.PTZ_down.ImagePressed = ((System.Drawing.Image)(resources.GetObject("PTZ_down.ImagePressed")));
            this.PTZ_down.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.PTZ_down.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.PTZ_down.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.PTZ_down.Name = "PTZ_down";
            this.PTZ_down.OffsetPressedContent = false;
            this.PTZ_down.StretchImage = true;
            this.PTZ_down.TextDropShadow = true;
            this.PTZ_down.UseVisualStyleBackColor = false;
            this.PTZ_down.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PTZ_down_MouseDown);
            this.PTZ_down.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PTZ_down_MouseUp);
            // 
            // PTZ_up
            // 
            this.PTZ_up.BackgroundDisplayed = true;
            this.PTZ_up.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.PTZ_up.BorderDisplayed = false;
            this.PTZ_up.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.PTZ_up.FlatAppearance.BorderSize = 0;
            this.PTZ_up.FocusRectangleEnabled = false;
            resources.ApplyResources(this.PTZ_up, "PTZ_up");
            this.PTZ_up.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.PTZ_up.ImageBorderEnabled = false;
            this.PTZ_up.ImageDropShadow = true;
            this.PTZ_up.ImageFocused = null;
            this.PTZ_up.ImageInactive = ((System.Drawing.Image)(resources.GetObject("PTZ_up.ImageInactive")));
            this.PTZ_up.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("PTZ_up.ImageMouseOver")));
            this.PTZ_up.ImageNormal = ((System.Drawing.Image)(resources.GetObject("PTZ_up.ImageNormal")));
            this.PTZ_up.ImagePressed = ((System.Drawing.Image)(resources.GetObject("PTZ_up.ImagePressed")));
            this.PTZ_up.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.PTZ_up.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.PTZ_up.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.PTZ_up.Name = "PTZ_up";
            this.PTZ_up.OffsetPressedContent = false;
            this.PTZ_up.StretchImage = true;
            this.PTZ_up.TextDropShadow = true;
            this.PTZ_up.UseVisualStyleBackColor = false;
            this.PTZ_up.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PTZ_up_MouseDown);
            this.PTZ_up.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PTZ_up_MouseUp);
            // 
            // PTZ_right
            // 
            this.PTZ_right.BackgroundDisplayed = true;
            this.PTZ_right.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.PTZ_right.BorderDisplayed = false;
            this.PTZ_right.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.PTZ_right.FlatAppearance.BorderSize = 0;
            this.PTZ_right.FocusRectangleEnabled = false;
            resources.ApplyResources(this.PTZ_right, "PTZ_right");
            this.PTZ_right.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.PTZ_right.ImageBorderEnabled = false;
            this.PTZ_right.ImageDropShadow = true;
            this.PTZ_right.ImageFocused = null;
            this.PTZ_right.ImageInactive = ((System.Drawing.Image)(resources.GetObject("PTZ_right.ImageInactive")));
            this.PTZ_right.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("PTZ_right.ImageMouseOver")));
            this.PTZ_right.ImageNormal = ((System.Drawing.Image)(resources.GetObject("PTZ_right.ImageNormal")));
            this.PTZ_right.ImagePressed = ((System.Drawing.Image)(resources.GetObject("PTZ_right.ImagePressed")));
            this.PTZ_right.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.PTZ_right.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.PTZ_right.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.PTZ_right.Name = "PTZ_right";
            this.PTZ_right.OffsetPressedContent = false;
            this.PTZ_right.StretchImage = true;
            this.PTZ_right.TextDropShadow = true;
            this.PTZ_right.UseVisualStyleBackColor = false;
            this.PTZ_right.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PTZ_right_MouseDown);
            this.PTZ_right.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PTZ_right_MouseUp);
            // 
            // PTZ_left
            // 
            this.PTZ_left.BackgroundDisplayed = true;
            this.PTZ_left.BorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.PTZ_left.BorderDisplayed = false;
            this.PTZ_left.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.PTZ_left.FlatAppearance.BorderSize = 0;
            this.PTZ_left.FocusRectangleEnabled = false;
            resources.ApplyResources(this.PTZ_left, "PTZ_left");
            this.PTZ_left.ImageBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.PTZ_left.ImageBorderEnabled = false;
            this.PTZ_left.ImageDropShadow = true;
            this.PTZ_left.ImageFocused = null;
            this.PTZ_left.ImageInactive = ((System.Drawing.Image)(resources.GetObject("PTZ_left.ImageInactive")));
            this.PTZ_left.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("PTZ_left.ImageMouseOver")));
            this.PTZ_left.ImageNormal = ((System.Drawing.Image)(resources.GetObject("PTZ_left.ImageNormal")));
            this.PTZ_left.ImagePressed = ((System.Drawing.Image)(resources.GetObject("PTZ_left.ImagePressed")));
            this.PTZ_left.InnerBorderColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.PTZ_left.InnerBorderColor_Focus = System.Drawing.Color.FromArgb(120, 120, 120);
            this.PTZ_left.InnerBorderColor_MouseOver = System.Drawing.Color.FromArgb(120, 120, 120);
            this.PTZ_left.Name = "PTZ_left";
            this.PTZ_left.OffsetPressedContent = false;
            this.PTZ_left.StretchImage = true;
            this.PTZ_left.TextDropShadow = true;
            this.PTZ_left.UseVisualStyleBackColor = false;
            this.PTZ_left.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PTZ_left_MouseDown);
            this.PTZ_left.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PTZ_left_MouseUp);
            // 
            // PTZSpeed
            // 
            resources.ApplyResources(this.PTZSpeed, "PTZSpeed");
            this.PTZSpeed.Maximum = 100;
            this.PTZSpeed.Name = "PTZSpeed";
            this.PTZSpeed.TickFrequency = 10;
            this.PTZSpeed.Value = 50;
            // 
            // mainVideoPanel
            // 
            this.mainVideoPanel.BackColor = System.Drawing.Color.FromArgb(44, 44, 44);
            resources.ApplyResources(this.mainVideoPanel, "mainVideoPanel");
            this.mainVideoPanel.Name = "mainVideoPanel";
            // 
            // notifyIconSMon
            // 
            resources.ApplyResources(this.notifyIconSMon, "notifyIconSMon");
            this.notifyIconSMon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.RestoreFromTray);
            // 
            // FocusContextMenu
            // 
            this.FocusContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.AutoFocusMenuItem,
            this.FocusPlusMenuItem,
            this.FocusMinusMenuItem});
            this.FocusContextMenu.Name = "FocusContextMenu";
            resources.ApplyResources(this.FocusContextMenu, "FocusContextMenu");
            this.FocusContextMenu.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.FocusContextMenu_Closing);
            this.FocusContextMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.FocusContextMenu_ItemClicked);
            // 
            // AutoFocusMenuItem
            // 
            this.AutoFocusMenuItem.Name = "AutoFocusMenuItem";
            resources.ApplyResources(this.AutoFocusMenuItem, "AutoFocusMenuItem");
            this.AutoFocusMenuItem.Click += new System.EventHandler(this.AutoFocusMenuItem_Click);
            // 
            // FocusPlusMenuItem
            // 
            this.FocusPlusMenuItem.Name = "FocusPlusMenuItem";
            resources.ApplyResources(this.FocusPlusMenuItem, "FocusPlusMenuItem");
            this.FocusPlusMenuItem.Click += new System.EventHandler(this.FocusPlusMenuItem_Click);
            // 
            // FocusMinusMenuItem
            // 
            this.FocusMinusMenuItem.Name = "FocusMinusMenuItem";
            resources.ApplyResources(this.FocusMinusMenuItem, "FocusMinusMenuItem");
            this.FocusMinusMenuItem.Click += new System.EventHandler(this.FocusMinusMenuItem_Click);
            // 
            // SecondMainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mainVideoPanel);
            this.Controls.Add(this.ToolPanelRight);
            this.Controls.Add(this.ToolPanelBottom);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.IsMdiContainer = true;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SecondMainForm";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SecondMainForm_FormClosing);
            this.Load += new System.EventHandler(this.InitForm);
            this.EnabledChanged += new System.EventHandler(this.SecondMainForm_EnabledChanged);
            this.ToolPanelBottom.ResumeLayout(false);
            this.ToolPanelRight.ResumeLayout(false);
            this.ToolPanelRight.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PTZSpeed)).EndInit();
            this.FocusContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel ToolPanelBottom;
        private System.Windows.Forms.Panel ToolPanelRight;
        private System.Windows.Forms.Panel mainVideoPanel;
        private System.Windows.Forms.TrackBar PTZSpeed;
        private System.Windows.Forms.NotifyIcon notifyIconSMon;
        private XCtrls.BitmapButton FullScreen;
        private XCtrls.BitmapButton btUserView;
        private XCtrls.BitmapButton VT6x6;
        private XCtrls.BitmapButton VT5x5;
        private XCtrls.BitmapButton VT4x4;
        private XCtrls.BitmapButton VT2x4in1_4x4;
        private XCtrls.BitmapButton VT9in1_5x5c;
        private XCtrls.BitmapButton VT4in1_4x4c;
        private XCtrls.BitmapButton VT3x3;
        private XCtrls.BitmapButton VT4in1_3x3;
        private XCtrls.BitmapButton VT2x2;
        private XCtrls.BitmapButton VT1x1;
        private XCtrls.BitmapButton btExit;
        private XCtrls.BitmapButton PTZ_down;
        private XCtrls.BitmapButton PTZ_up;
        private XCtrls.BitmapButton PTZ_right;
        private XCtrls.BitmapButton PTZ_left;
        private XCtrls.BitmapButton btMin;
        private XCtrls.BitmapButton btPTZFocus;
        private XCtrls.BitmapButton btPTZMinus;
        private XCtrls.BitmapButton btPTZPlus;
        private System.Windows.Forms.ContextMenuStrip FocusContextMenu;
        private System.Windows.Forms.ToolStripMenuItem AutoFocusMenuItem;
        private System.Windows.Forms.ToolStripMenuItem FocusPlusMenuItem;
        private System.Windows.Forms.ToolStripMenuItem FocusMinusMenuItem;
        private XCtrls.BitmapButton VT6x4Wide;
        private XCtrls.BitmapButton VT4in1c_6x4Wide;
        private XCtrls.BitmapButton VT3x4in1_6x4Wide;
        private XCtrls.BitmapButton VT2x9in1_6x4Wide;
        private XCtrls.BitmapButton VT2c_6x4Wide;
        private XCtrls.BitmapButton VT4x3Wide;
        private XCtrls.BitmapButton VT16in1_6x4Wide;
        private XCtrls.BitmapButton VT3x2Wide;
        private XCtrls.BitmapButton VT4in1_3x2Wide;
        private XCtrls.BitmapButton VT1x1Wide;
        private XCtrls.BitmapButton VT7x5Wide;
        private System.Windows.Forms.Panel pLogo;
    }
}
