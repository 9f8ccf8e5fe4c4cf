namespace RenveBex
{
    partial class MainForm
    {
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.ToolPanelBottom = new System.Windows.Forms.Panel();
            this.ToolPanelRight = new System.Windows.Forms.Panel();
            this.mainVideoPanel = new System.Windows.Forms.Panel();
            this.pLogo = new System.Windows.Forms.Panel();
            this.clockPanel = new System.Windows.Forms.Panel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.PTZGroupLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.productionButtonsTLP = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.PresetLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.intercomButtonsTLP = new System.Windows.Forms.TableLayoutPanel();
            this.VT1x1 = new XCtrls.BitmapButton();
            this.VT2x2 = new XCtrls.BitmapButton();
            this.VT4in1_3x3 = new XCtrls.BitmapButton();
            this.VT3x3 = new XCtrls.BitmapButton();
            this.VT4in1_4x4c = new XCtrls.BitmapButton();
            this.VT9in1_5x5c = new XCtrls.BitmapButton();
            this.VT2x4in1_4x4 = new XCtrls.BitmapButton();
            this.VT4x4 = new XCtrls.BitmapButton();
            this.VT5x5 = new XCtrls.BitmapButton();
            this.VT6x6 = new XCtrls.BitmapButton();
            this.VT1x1Wide = new XCtrls.BitmapButton();
            this.VT4in1_3x2Wide = new XCtrls.BitmapButton();
            this.VT3x2Wide = new XCtrls.BitmapButton();
            this.VT2x9in1_6x4Wide = new XCtrls.BitmapButton();
            this.VT16in1_6x4Wide = new XCtrls.BitmapButton();
            this.VT4x3Wide = new XCtrls.BitmapButton();
            this.VT2c_6x4Wide = new XCtrls.BitmapButton();
            this.VT4in1c_6x4Wide = new XCtrls.BitmapButton();
            this.VT6x4Wide = new XCtrls.BitmapButton();
            this.VT7x5Wide = new XCtrls.BitmapButton();
            this.VT3x4in1_6x4Wide = new XCtrls.BitmapButton();
            this.btUserView = new XCtrls.BitmapButton();
            this.FullScreen = new XCtrls.BitmapButton();
            this.btMin = new XCtrls.BitmapButton();
            this.btExit = new XCtrls.BitmapButton();
            this.btAudio = new VisualComponents.BitmapButtonEx();
            this.btTalk = new VisualComponents.BitmapButtonEx();
            this.btOptions = new XCtrls.BitmapButton();
            this.btEvents = new XCtrls.BitmapButton();
            this.btLog = new XCtrls.BitmapButton();
            this.btPlayerStart = new XCtrls.BitmapButton();
            this.btSecure = new XCtrls.BitmapButton();
            this.btOutputContact1 = new VisualComponents.BitmapButtonEx();
            this.btOutputContact2 = new VisualComponents.BitmapButtonEx();
            this.btOutputContact3 = new VisualComponents.BitmapButtonEx();
            this.btIntercomTalk = new VisualComponents.BitmapButtonEx();
            this.PTZ_up = new XCtrls.BitmapButton();
            this.PTZ_down = new XCtrls.BitmapButton();
            this.PTZ_left = new XCtrls.BitmapButton();
            this.PTZ_right = new XCtrls.BitmapButton();
            this.btPTZHome = new XCtrls.BitmapButton();
            this.btPTZMinus = new XCtrls.BitmapButton();
            this.btPTZFocus = new XCtrls.BitmapButton();
            this.btPTZPlus = new XCtrls.BitmapButton();
            this.btTourStartStop = new XCtrls.BitmapButton();
            this.btTourGroupStartStop = new XCtrls.BitmapButton();
            this.btPresetOptions = new XCtrls.BitmapButton();
            this.btPTZBrushOn = new VisualComponents.PressableBitmapButton();
            this.btPTZlampOn = new VisualComponents.PressableBitmapButton();
            this.btStartWasher = new XCtrls.BitmapButton();
            this.btPositionHeader = new XCtrls.BitmapButton();
            this.btPosition1 = new XCtrls.BitmapButton();
            this.btPosition2 = new XCtrls.BitmapButton();
            this.btPosition3 = new XCtrls.BitmapButton();
            this.btPosition4 = new XCtrls.BitmapButton();
            this.btPosition5 = new XCtrls.BitmapButton();
            this.btPosition6 = new XCtrls.BitmapButton();
            this.btPosition7 = new XCtrls.BitmapButton();
            this.btPosition8 = new XCtrls.BitmapButton();
            this.btPosition9 = new XCtrls.BitmapButton();
            this.btnStartTestPTZ = new System.Windows.Forms.Button();
            this.btnStopTestPTZ = new System.Windows.Forms.Button();
            this.btnPeriscope = new System.Windows.Forms.Button();
            this.analogClock = new AnalogClockControl.AnalogClock();
            this.digitalClock = new DigitalClock.Clock();
            this.lbSelectedCamera = new System.Windows.Forms.Label();
            this.PTZSpeed = new System.Windows.Forms.TrackBar();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.FocusContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.AutoFocusMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FocusPlusMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FocusMinusMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TourContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.StartDefaultTourMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.StartTourMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolPanelBottom.SuspendLayout();
            this.ToolPanelRight.SuspendLayout();
            this.clockPanel.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.PTZGroupLayoutPanel5.SuspendLayout();
            this.productionButtonsTLP.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.PresetLayoutPanel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.intercomButtonsTLP.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PTZSpeed)).BeginInit();
            this.FocusContextMenu.SuspendLayout();
            this.TourContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // ToolPanelBottom
            // 
            this.ToolPanelBottom.BackColor = System.Drawing.Color.FromArgb(44, 44, 44);
            this.ToolPanelBottom.Controls.Add(this.btExit);
            this.ToolPanelBottom.Controls.Add(this.btMin);
            this.ToolPanelBottom.Controls.Add(this.intercomButtonsTLP);
            this.ToolPanelBottom.Controls.Add(this.btSecure);
            this.ToolPanelBottom.Controls.Add(this.btPlayerStart);
            this.ToolPanelBottom.Controls.Add(this.btLog);
            this.ToolPanelBottom.Controls.Add(this.btEvents);
            this.ToolPanelBottom.Controls.Add(this.btOptions);
            this.ToolPanelBottom.Controls.Add(this.btTalk);
            this.ToolPanelBottom.Controls.Add(this.btAudio);
            this.ToolPanelBottom.Controls.Add(this.FullScreen);
            this.ToolPanelBottom.Controls.Add(this.btUserView);
            this.ToolPanelBottom.Controls.Add(this.VT3x4in1_6x4Wide);
            this.ToolPanelBottom.Controls.Add(this.VT7x5Wide);
            this.ToolPanelBottom.Controls.Add(this.VT6x4Wide);
            this.ToolPanelBottom.Controls.Add(this.VT4in1c_6x4Wide);
            this.ToolPanelBottom.Controls.Add(this.VT2c_6x4Wide);
            this.ToolPanelBottom.Controls.Add(this.VT4x3Wide);
            this.ToolPanelBottom.Controls.Add(this.VT16in1_6x4Wide);
            this.ToolPanelBottom.Controls.Add(this.VT2x9in1_6x4Wide);
            this.ToolPanelBottom.Controls.Add(this.VT3x2Wide);
            this.ToolPanelBottom.Controls.Add(this.VT4in1_3x2Wide);
            this.ToolPanelBottom.Controls.Add(this.VT1x1Wide);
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
            // ToolPanelRight
            // 
            this.ToolPanelRight.BackColor = System.Drawing.Color.FromArgb(44, 44, 44);
            this.ToolPanelRight.ForeColor = System.Drawing.Color.White;
            this.ToolPanelRight.Controls.Add(this.PresetLayoutPanel);
            this.ToolPanelRight.Controls.Add(this.tableLayoutPanel2);
            this.ToolPanelRight.Controls.Add(this.PTZGroupLayoutPanel5);
            this.ToolPanelRight.Controls.Add(this.PTZSpeed);
            this.ToolPanelRight.Controls.Add(this.tableLayoutPanel4);
            this.ToolPanelRight.Controls.Add(this.tableLayoutPanel3);
            this.ToolPanelRight.Controls.Add(this.tableLayoutPanel1);
            this.ToolPanelRight.Controls.Add(this.clockPanel);
            this.ToolPanelRight.Controls.Add(this.pLogo);
            resources.ApplyResources(this.ToolPanelRight, "ToolPanelRight");
            this.ToolPanelRight.Name = "ToolPanelRight";
            this.ToolPanelRight.MouseEnter += new System.EventHandler(this.ActivateForm);
            this.ToolPanelRight.SizeChanged += new System.EventHandler(this.ToolPanelRight_SizeChanged);
            // 
            // mainVideoPanel
            // 
            this.mainVideoPanel.BackColor = System.Drawing.Color.FromArgb(44, 44, 44);
            resources.ApplyResources(this.mainVideoPanel, "mainVideoPanel");
            this.mainVideoPanel.Name = "mainVideoPanel";
            this.mainVideoPanel.MouseEnter += new System.EventHandler(this.ActivateForm);
            // 
            // pLogo
            // 
            resources.ApplyResources(this.pLogo, "pLogo");
            this.pLogo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pLogo.Name = "pLogo";
            // 
            // clockPanel
            // 
            this.clockPanel.Controls.Add(this.analogClock);
            this.clockPanel.Controls.Add(this.digitalClock);
            resources.ApplyResources(this.clockPanel, "clockPanel");
            this.clockPanel.Name = "clockPanel";
            // 
            // analogClock
            // 
            resources.ApplyResources(this.analogClock, "analogClock");
            this.analogClock.Name = "analogClock";
            // 
            // digitalClock
            // 
            resources.ApplyResources(this.digitalClock, "digitalClock");
            this.digitalClock.Name = "digitalClock";
            // 
            // lbSelectedCamera
            // 
            resources.ApplyResources(this.lbSelectedCamera, "lbSelectedCamera");
            this.lbSelectedCamera.Name = "lbSelectedCamera";
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 3;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            this.tableLayoutPanel3.Controls.Add(this.PTZ_up, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.PTZ_left, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.btPTZHome, 1, 1);
            this.tableLayoutPanel3.Controls.Add(this.PTZ_right, 2, 1);
            this.tableLayoutPanel3.Controls.Add(this.PTZ_down, 1, 2);
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 3;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.ColumnCount = 3;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            this.tableLayoutPanel4.Controls.Add(this.btPTZMinus, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.btPTZFocus, 1, 0);
            this.tableLayoutPanel4.Controls.Add(this.btPTZPlus, 2, 0);
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 1;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            // 
            // PTZGroupLayoutPanel5
            // 
            this.PTZGroupLayoutPanel5.ColumnCount = 3;
            this.PTZGroupLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            this.PTZGroupLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            this.PTZGroupLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            this.PTZGroupLayoutPanel5.Controls.Add(this.btTourStartStop, 0, 0);
            this.PTZGroupLayoutPanel5.Controls.Add(this.btTourGroupStartStop, 1, 0);
            this.PTZGroupLayoutPanel5.Controls.Add(this.btPresetOptions, 2, 0);
            this.PTZGroupLayoutPanel5.Controls.Add(this.btPTZBrushOn, 0, 1);
            this.PTZGroupLayoutPanel5.Controls.Add(this.btPTZlampOn, 1, 1);
            this.PTZGroupLayoutPanel5.Controls.Add(this.btStartWasher, 2, 1);
            this.PTZGroupLayoutPanel5.Controls.Add(this.productionButtonsTLP, 0, 2);
            resources.ApplyResources(this.PTZGroupLayoutPanel5, "PTZGroupLayoutPanel5");
            this.PTZGroupLayoutPanel5.Name = "PTZGroupLayoutPanel5";
            this.PTZGroupLayoutPanel5.RowCount = 3;
            this.PTZGroupLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            this.PTZGroupLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            this.PTZGroupLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            // 
            // productionButtonsTLP
            // 
            this.productionButtonsTLP.ColumnCount = 3;
            this.productionButtonsTLP.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            this.productionButtonsTLP.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            this.productionButtonsTLP.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            this.productionButtonsTLP.Controls.Add(this.btnStartTestPTZ, 0, 0);
            this.productionButtonsTLP.Controls.Add(this.btnStopTestPTZ, 1, 0);
            this.productionButtonsTLP.Controls.Add(this.btnPeriscope, 2, 0);
            resources.ApplyResources(this.productionButtonsTLP, "productionButtonsTLP");
            this.productionButtonsTLP.Name = "productionButtonsTLP";
            this.productionButtonsTLP.RowCount = 1;
            this.productionButtonsTLP.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.PTZGroupLayoutPanel5.SetColumnSpan(this.productionButtonsTLP, 3);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.btPositionHeader, 0, 0);
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            // 
            // PresetLayoutPanel
            // 
            this.PresetLayoutPanel.ColumnCount = 3;
            this.PresetLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            this.PresetLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            this.PresetLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            this.PresetLayoutPanel.Controls.Add(this.btPosition1, 0, 0);
            this.PresetLayoutPanel.Controls.Add(this.btPosition2, 1, 0);
            this.PresetLayoutPanel.Controls.Add(this.btPosition3, 2, 0);
            this.PresetLayoutPanel.Controls.Add(this.btPosition4, 0, 1);
            this.PresetLayoutPanel.Controls.Add(this.btPosition5, 1, 1);
            this.PresetLayoutPanel.Controls.Add(this.btPosition6, 2, 1);
            this.PresetLayoutPanel.Controls.Add(this.btPosition7, 0, 2);
            this.PresetLayoutPanel.Controls.Add(this.btPosition8, 1, 2);
            this.PresetLayoutPanel.Controls.Add(this.btPosition9, 2, 2);
            resources.ApplyResources(this.PresetLayoutPanel, "PresetLayoutPanel");
            this.PresetLayoutPanel.Name = "PresetLayoutPanel";
            this.PresetLayoutPanel.RowCount = 3;
            this.PresetLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            this.PresetLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            this.PresetLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.lbSelectedCamera, 0, 0);
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            // 
            // intercomButtonsTLP
            // 
            this.intercomButtonsTLP.ColumnCount = 4;
            this.intercomButtonsTLP.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.intercomButtonsTLP.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.intercomButtonsTLP.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.intercomButtonsTLP.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.intercomButtonsTLP.Controls.Add(this.btOutputContact1, 0, 0);
            this.intercomButtonsTLP.Controls.Add(this.btOutputContact2, 1, 0);
            this.intercomButtonsTLP.Controls.Add(this.btOutputContact3, 2, 0);
            this.intercomButtonsTLP.Controls.Add(this.btIntercomTalk, 3, 0);
            resources.ApplyResources(this.intercomButtonsTLP, "intercomButtonsTLP");
            this.intercomButtonsTLP.Name = "intercomButtonsTLP";
            this.intercomButtonsTLP.RowCount = 1;
            this.intercomButtonsTLP.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            // 
            // VT1x1
            // 
            resources.ApplyResources(this.VT1x1, "VT1x1");
            this.VT1x1.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT1x1.ImageNormal")));
            this.VT1x1.Name = "VT1x1";
            this.VT1x1.Tag = "AddEvent";
            // 
            // VT2x2
            // 
            resources.ApplyResources(this.VT2x2, "VT2x2");
            this.VT2x2.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT2x2.ImageNormal")));
            this.VT2x2.Name = "VT2x2";
            this.VT2x2.Tag = "AddEvent";
            // 
            // VT4in1_3x3
            // 
            resources.ApplyResources(this.VT4in1_3x3, "VT4in1_3x3");
            this.VT4in1_3x3.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT4in1_3x3.ImageNormal")));
            this.VT4in1_3x3.Name = "VT4in1_3x3";
            this.VT4in1_3x3.Tag = "AddEvent";
            // 
            // VT3x3
            // 
            resources.ApplyResources(this.VT3x3, "VT3x3");
            this.VT3x3.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT3x3.ImageNormal")));
            this.VT3x3.Name = "VT3x3";
            this.VT3x3.Tag = "AddEvent";
            // 
            // VT4in1_4x4c
            // 
            resources.ApplyResources(this.VT4in1_4x4c, "VT4in1_4x4c");
            this.VT4in1_4x4c.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT4in1_4x4c.ImageNormal")));
            this.VT4in1_4x4c.Name = "VT4in1_4x4c";
            this.VT4in1_4x4c.Tag = "AddEvent";
            // 
            // VT9in1_5x5c
            // 
            resources.ApplyResources(this.VT9in1_5x5c, "VT9in1_5x5c");
            this.VT9in1_5x5c.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT9in1_5x5c.ImageNormal")));
            this.VT9in1_5x5c.Name = "VT9in1_5x5c";
            this.VT9in1_5x5c.Tag = "AddEvent";
            // 
            // VT2x4in1_4x4
            // 
            resources.ApplyResources(this.VT2x4in1_4x4, "VT2x4in1_4x4");
            this.VT2x4in1_4x4.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT2x4in1_4x4.ImageNormal")));
            this.VT2x4in1_4x4.Name = "VT2x4in1_4x4";
            this.VT2x4in1_4x4.Tag = "AddEvent";
            // 
            // VT4x4
            // 
            resources.ApplyResources(this.VT4x4, "VT4x4");
            this.VT4x4.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT4x4.ImageNormal")));
            this.VT4x4.Name = "VT4x4";
            this.VT4x4.Tag = "AddEvent";
            // 
            // VT5x5
            // 
            resources.ApplyResources(this.VT5x5, "VT5x5");
            this.VT5x5.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT5x5.ImageNormal")));
            this.VT5x5.Name = "VT5x5";
            this.VT5x5.Tag = "AddEvent";
            // 
            // VT6x6
            // 
            resources.ApplyResources(this.VT6x6, "VT6x6");
            this.VT6x6.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT6x6.ImageNormal")));
            this.VT6x6.Name = "VT6x6";
            this.VT6x6.Tag = "AddEvent";
            // 
            // VT1x1Wide
            // 
            resources.ApplyResources(this.VT1x1Wide, "VT1x1Wide");
            this.VT1x1Wide.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT1x1Wide.ImageNormal")));
            this.VT1x1Wide.Name = "VT1x1Wide";
            this.VT1x1Wide.Tag = "AddEvent";
            // 
            // VT4in1_3x2Wide
            // 
            resources.ApplyResources(this.VT4in1_3x2Wide, "VT4in1_3x2Wide");
            this.VT4in1_3x2Wide.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT4in1_3x2Wide.ImageNormal")));
            this.VT4in1_3x2Wide.Name = "VT4in1_3x2Wide";
            this.VT4in1_3x2Wide.Tag = "AddEvent";
            // 
            // VT3x2Wide
            // 
            resources.ApplyResources(this.VT3x2Wide, "VT3x2Wide");
            this.VT3x2Wide.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT3x2Wide.ImageNormal")));
            this.VT3x2Wide.Name = "VT3x2Wide";
            this.VT3x2Wide.Tag = "AddEvent";
            // 
            // VT2x9in1_6x4Wide
            // 
            resources.ApplyResources(this.VT2x9in1_6x4Wide, "VT2x9in1_6x4Wide");
            this.VT2x9in1_6x4Wide.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT2x9in1_6x4Wide.ImageNormal")));
            this.VT2x9in1_6x4Wide.Name = "VT2x9in1_6x4Wide";
            this.VT2x9in1_6x4Wide.Tag = "AddEvent";
            // 
            // VT16in1_6x4Wide
            // 
            resources.ApplyResources(this.VT16in1_6x4Wide, "VT16in1_6x4Wide");
            this.VT16in1_6x4Wide.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT16in1_6x4Wide.ImageNormal")));
            this.VT16in1_6x4Wide.Name = "VT16in1_6x4Wide";
            this.VT16in1_6x4Wide.Tag = "AddEvent";
            // 
            // VT4x3Wide
            // 
            resources.ApplyResources(this.VT4x3Wide, "VT4x3Wide");
            this.VT4x3Wide.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT4x3Wide.ImageNormal")));
            this.VT4x3Wide.Name = "VT4x3Wide";
            this.VT4x3Wide.Tag = "AddEvent";
            // 
            // VT2c_6x4Wide
            // 
            resources.ApplyResources(this.VT2c_6x4Wide, "VT2c_6x4Wide");
            this.VT2c_6x4Wide.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT2c_6x4Wide.ImageNormal")));
            this.VT2c_6x4Wide.Name = "VT2c_6x4Wide";
            this.VT2c_6x4Wide.Tag = "AddEvent";
            // 
            // VT4in1c_6x4Wide
            // 
            resources.ApplyResources(this.VT4in1c_6x4Wide, "VT4in1c_6x4Wide");
            this.VT4in1c_6x4Wide.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT4in1c_6x4Wide.ImageNormal")));
            this.VT4in1c_6x4Wide.Name = "VT4in1c_6x4Wide";
            this.VT4in1c_6x4Wide.Tag = "AddEvent";
            // 
            // VT6x4Wide
            // 
            resources.ApplyResources(this.VT6x4Wide, "VT6x4Wide");
            this.VT6x4Wide.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT6x4Wide.ImageNormal")));
            this.VT6x4Wide.Name = "VT6x4Wide";
            this.VT6x4Wide.Tag = "AddEvent";
            // 
            // VT7x5Wide
            // 
            resources.ApplyResources(this.VT7x5Wide, "VT7x5Wide");
            this.VT7x5Wide.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT7x5Wide.ImageNormal")));
            this.VT7x5Wide.Name = "VT7x5Wide";
            this.VT7x5Wide.Tag = "AddEvent";
            // 
            // VT3x4in1_6x4Wide
            // 
            resources.ApplyResources(this.VT3x4in1_6x4Wide, "VT3x4in1_6x4Wide");
            this.VT3x4in1_6x4Wide.ImageNormal = ((System.Drawing.Image)(resources.GetObject("VT3x4in1_6x4Wide.ImageNormal")));
            this.VT3x4in1_6x4Wide.Name = "VT3x4in1_6x4Wide";
            this.VT3x4in1_6x4Wide.Tag = "AddEvent";
            // 
            // btUserView
            // 
            resources.ApplyResources(this.btUserView, "btUserView");
            this.btUserView.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btUserView.ImageNormal")));
            this.btUserView.Name = "btUserView";
            this.btUserView.Tag = "AddEvent";
            // 
            // FullScreen
            // 
            resources.ApplyResources(this.FullScreen, "FullScreen");
            this.FullScreen.ImageNormal = ((System.Drawing.Image)(resources.GetObject("FullScreen.ImageNormal")));
            this.FullScreen.Name = "FullScreen";
            this.FullScreen.Tag = "AddEvent";
            // 
            // btMin
            // 
            resources.ApplyResources(this.btMin, "btMin");
            this.btMin.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btMin.ImageNormal")));
            this.btMin.Name = "btMin";
            this.btMin.Click += new System.EventHandler(this.MinimizeToTray);
            // 
            // btExit
            // 
            resources.ApplyResources(this.btExit, "btExit");
            this.btExit.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btExit.ImageNormal")));
            this.btExit.Name = "btExit";
            this.btExit.Click += new System.EventHandler(this.btExit_Click);
            // 
            // btAudio
            // 
            resources.ApplyResources(this.btAudio, "btAudio");
            this.btAudio.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btAudio.ImageNormal")));
            this.btAudio.Name = "btAudio";
            this.btAudio.Click += new System.EventHandler(this.btAudio_Click);
            // 
            // btTalk
            // 
            resources.ApplyResources(this.btTalk, "btTalk");
            this.btTalk.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btTalk.ImageNormal")));
            this.btTalk.Name = "btTalk";
            this.btTalk.Click += new System.EventHandler(this.btOutAudio_Click);
            // 
            // btOptions
            // 
            resources.ApplyResources(this.btOptions, "btOptions");
            this.btOptions.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btOptions.ImageNormal")));
            this.btOptions.Name = "btOptions";
            this.btOptions.Click += new System.EventHandler(this.BtOptionsClick);
            // 
            // btEvents
            // 
            resources.ApplyResources(this.btEvents, "btEvents");
            this.btEvents.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btEvents.ImageNormal")));
            this.btEvents.Name = "btEvents";
            this.btEvents.Click += new System.EventHandler(this.btEvents_Click);
            // 
            // btLog
            // 
            resources.ApplyResources(this.btLog, "btLog");
            this.btLog.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btLog.ImageNormal")));
            this.btLog.Name = "btLog";
            this.btLog.Click += new System.EventHandler(this.btLog_Click);
            // 
            // btPlayerStart
            // 
            resources.ApplyResources(this.btPlayerStart, "btPlayerStart");
            this.btPlayerStart.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btPlayerStart.ImageNormal")));
            this.btPlayerStart.Name = "btPlayerStart";
            this.btPlayerStart.Click += new System.EventHandler(this.btPlayerStart_Click);
            // 
            // btSecure
            // 
            resources.ApplyResources(this.btSecure, "btSecure");
            this.btSecure.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btSecure.ImageNormal")));
            this.btSecure.Name = "btSecure";
            this.btSecure.Click += new System.EventHandler(this.btSecure_Click);
            // 
            // btOutputContact1
            // 
            resources.ApplyResources(this.btOutputContact1, "btOutputContact1");
            this.btOutputContact1.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btOutputContact1.ImageNormal")));
            this.btOutputContact1.Name = "btOutputContact1";
            this.btOutputContact1.Tag = "0";
            this.btOutputContact1.Click += new System.EventHandler(this.btOutputContact_Click);
            // 
            // btOutputContact2
            // 
            resources.ApplyResources(this.btOutputContact2, "btOutputContact2");
            this.btOutputContact2.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btOutputContact2.ImageNormal")));
            this.btOutputContact2.Name = "btOutputContact2";
            this.btOutputContact2.Tag = "1";
            this.btOutputContact2.Click += new System.EventHandler(this.btOutputContact_Click);
            // 
            // btOutputContact3
            // 
            resources.ApplyResources(this.btOutputContact3, "btOutputContact3");
            this.btOutputContact3.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btOutputContact3.ImageNormal")));
            this.btOutputContact3.Name = "btOutputContact3";
            this.btOutputContact3.Tag = "2";
            this.btOutputContact3.Click += new System.EventHandler(this.btOutputContact_Click);
            // 
            // btIntercomTalk
            // 
            resources.ApplyResources(this.btIntercomTalk, "btIntercomTalk");
            this.btIntercomTalk.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btIntercomTalk.ImageNormal")));
            this.btIntercomTalk.Name = "btIntercomTalk";
            this.btIntercomTalk.Click += new System.EventHandler(this.btOutAudio_Click);
            // 
            // PTZ_up
            // 
            resources.ApplyResources(this.PTZ_up, "PTZ_up");
            this.PTZ_up.ImageNormal = ((System.Drawing.Image)(resources.GetObject("PTZ_up.ImageNormal")));
            this.PTZ_up.Name = "PTZ_up";
            this.PTZ_up.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PTZ_up_MouseDown);
            this.PTZ_up.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PTZ_up_MouseUp);
            // 
            // PTZ_down
            // 
            resources.ApplyResources(this.PTZ_down, "PTZ_down");
            this.PTZ_down.ImageNormal = ((System.Drawing.Image)(resources.GetObject("PTZ_down.ImageNormal")));
            this.PTZ_down.Name = "PTZ_down";
            this.PTZ_down.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PTZ_down_MouseDown);
            this.PTZ_down.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PTZ_down_MouseUp);
            // 
            // PTZ_left
            // 
            resources.ApplyResources(this.PTZ_left, "PTZ_left");
            this.PTZ_left.ImageNormal = ((System.Drawing.Image)(resources.GetObject("PTZ_left.ImageNormal")));
            this.PTZ_left.Name = "PTZ_left";
            this.PTZ_left.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PTZ_left_MouseDown);
            this.PTZ_left.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PTZ_left_MouseUp);
            // 
            // PTZ_right
            // 
            resources.ApplyResources(this.PTZ_right, "PTZ_right");
            this.PTZ_right.ImageNormal = ((System.Drawing.Image)(resources.GetObject("PTZ_right.ImageNormal")));
            this.PTZ_right.Name = "PTZ_right";
            this.PTZ_right.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PTZ_right_MouseDown);
            this.PTZ_right.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PTZ_right_MouseUp);
            // 
            // btPTZHome
            // 
            resources.ApplyResources(this.btPTZHome, "btPTZHome");
            this.btPTZHome.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btPTZHome.ImageNormal")));
            this.btPTZHome.Name = "btPTZHome";
            this.btPTZHome.Click += new System.EventHandler(this.btPTZHome_Click);
            // 
            // btPTZMinus
            // 
            resources.ApplyResources(this.btPTZMinus, "btPTZMinus");
            this.btPTZMinus.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btPTZMinus.ImageNormal")));
            this.btPTZMinus.Name = "btPTZMinus";
            this.btPTZMinus.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btPTZMinus_MouseDown);
            this.btPTZMinus.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btPTZMinus_MouseUp);
            // 
            // btPTZFocus
            // 
            resources.ApplyResources(this.btPTZFocus, "btPTZFocus");
            this.btPTZFocus.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btPTZFocus.ImageNormal")));
            this.btPTZFocus.Name = "btPTZFocus";
            this.btPTZFocus.Click += new System.EventHandler(this.btPTZFocus_Click);
            // 
            // btPTZPlus
            // 
            resources.ApplyResources(this.btPTZPlus, "btPTZPlus");
            this.btPTZPlus.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btPTZPlus.ImageNormal")));
            this.btPTZPlus.Name = "btPTZPlus";
            this.btPTZPlus.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btPTZPlus_MouseDown);
            this.btPTZPlus.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btPTZPlus_MouseUp);
            // 
            // btTourStartStop
            // 
            resources.ApplyResources(this.btTourStartStop, "btTourStartStop");
            this.btTourStartStop.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btTourStartStop.ImageNormal")));
            this.btTourStartStop.Name = "btTourStartStop";
            this.btTourStartStop.Click += new System.EventHandler(this.btTourStartStop_Click);
            // 
            // btTourGroupStartStop
            // 
            resources.ApplyResources(this.btTourGroupStartStop, "btTourGroupStartStop");
            this.btTourGroupStartStop.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btTourGroupStartStop.ImageNormal")));
            this.btTourGroupStartStop.Name = "btTourGroupStartStop";
            this.btTourGroupStartStop.Click += new System.EventHandler(this.btTourGroupStartStop_Click);
            // 
            // btPresetOptions
            // 
            resources.ApplyResources(this.btPresetOptions, "btPresetOptions");
            this.btPresetOptions.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btPresetOptions.ImageNormal")));
            this.btPresetOptions.Name = "btPresetOptions";
            this.btPresetOptions.Click += new System.EventHandler(this.btPresetOptions_Click);
            // 
            // btPTZBrushOn
            // 
            resources.ApplyResources(this.btPTZBrushOn, "btPTZBrushOn");
            this.btPTZBrushOn.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btPTZBrushOn.ImageNormal")));
            this.btPTZBrushOn.Name = "btPTZBrushOn";
            this.btPTZBrushOn.Click += new System.EventHandler(this.btPTZBrushOn_Click);
            // 
            // btPTZlampOn
            // 
            resources.ApplyResources(this.btPTZlampOn, "btPTZlampOn");
            this.btPTZlampOn.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btPTZlampOn.ImageNormal")));
            this.btPTZlampOn.Name = "btPTZlampOn";
            this.btPTZlampOn.Click += new System.EventHandler(this.btPTZlampOn_Click);
            // 
            // btStartWasher
            // 
            resources.ApplyResources(this.btStartWasher, "btStartWasher");
            this.btStartWasher.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btStartWasher.ImageNormal")));
            this.btStartWasher.Name = "btStartWasher";
            this.btStartWasher.Click += new System.EventHandler(this.btStartWasher_Click);
            // 
            // btPositionHeader
            // 
            resources.ApplyResources(this.btPositionHeader, "btPositionHeader");
            this.btPositionHeader.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btPositionHeader.ImageNormal")));
            this.btPositionHeader.Name = "btPositionHeader";
            // 
            // btPosition1
            // 
            resources.ApplyResources(this.btPosition1, "btPosition1");
            this.btPosition1.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btPosition1.ImageNormal")));
            this.btPosition1.Name = "btPosition1";
            this.btPosition1.Click += new System.EventHandler(this.btPositionN_Click);
            // 
            // btPosition2
            // 
            resources.ApplyResources(this.btPosition2, "btPosition2");
            this.btPosition2.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btPosition2.ImageNormal")));
            this.btPosition2.Name = "btPosition2";
            this.btPosition2.Click += new System.EventHandler(this.btPositionN_Click);
            // 
            // btPosition3
            // 
            resources.ApplyResources(this.btPosition3, "btPosition3");
            this.btPosition3.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btPosition3.ImageNormal")));
            this.btPosition3.Name = "btPosition3";
            this.btPosition3.Click += new System.EventHandler(this.btPositionN_Click);
            // 
            // btPosition4
            // 
            resources.ApplyResources(this.btPosition4, "btPosition4");
            this.btPosition4.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btPosition4.ImageNormal")));
            this.btPosition4.Name = "btPosition4";
            this.btPosition4.Click += new System.EventHandler(this.btPositionN_Click);
            // 
            // btPosition5
            // 
            resources.ApplyResources(this.btPosition5, "btPosition5");
            this.btPosition5.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btPosition5.ImageNormal")));
            this.btPosition5.Name = "btPosition5";
            this.btPosition5.Click += new System.EventHandler(this.btPositionN_Click);
            // 
            // btPosition6
            // 
            resources.ApplyResources(this.btPosition6, "btPosition6");
            this.btPosition6.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btPosition6.ImageNormal")));
            this.btPosition6.Name = "btPosition6";
            this.btPosition6.Click += new System.EventHandler(this.btPositionN_Click);
            // 
            // btPosition7
            // 
            resources.ApplyResources(this.btPosition7, "btPosition7");
            this.btPosition7.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btPosition7.ImageNormal")));
            this.btPosition7.Name = "btPosition7";
            this.btPosition7.Click += new System.EventHandler(this.btPositionN_Click);
            // 
            // btPosition8
            // 
            resources.ApplyResources(this.btPosition8, "btPosition8");
            this.btPosition8.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btPosition8.ImageNormal")));
            this.btPosition8.Name = "btPosition8";
            this.btPosition8.Click += new System.EventHandler(this.btPositionN_Click);
            // 
            // btPosition9
            // 
            resources.ApplyResources(this.btPosition9, "btPosition9");
            this.btPosition9.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btPosition9.ImageNormal")));
            this.btPosition9.Name = "btPosition9";
            this.btPosition9.Click += new System.EventHandler(this.btPositionN_Click);
            // 
            // btnStartTestPTZ
            // 
            resources.ApplyResources(this.btnStartTestPTZ, "btnStartTestPTZ");
            this.btnStartTestPTZ.Name = "btnStartTestPTZ";
            this.btnStartTestPTZ.Click += new System.EventHandler(this.btnStartTestPTZ_Click);
            // 
            // btnStopTestPTZ
            // 
            resources.ApplyResources(this.btnStopTestPTZ, "btnStopTestPTZ");
            this.btnStopTestPTZ.Name = "btnStopTestPTZ";
            this.btnStopTestPTZ.Click += new System.EventHandler(this.btnStopTestPTZ_Click);
            // 
            // btnPeriscope
            // 
            resources.ApplyResources(this.btnPeriscope, "btnPeriscope");
            this.btnPeriscope.Name = "btnPeriscope";
            this.btnPeriscope.Click += new System.EventHandler(this.btnPeriscope_Click);
            // 
            // PTZSpeed
            // 
            resources.ApplyResources(this.PTZSpeed, "PTZSpeed");
            this.PTZSpeed.Maximum = 100;
            this.PTZSpeed.Name = "PTZSpeed";
            this.PTZSpeed.TickFrequency = 10;
            this.PTZSpeed.Value = 50;
            this.PTZSpeed.ValueChanged += new System.EventHandler(this.PTZSpeed_ValueChanged);
            // 
            // notifyIcon
            // 
            resources.ApplyResources(this.notifyIcon, "notifyIcon");
            this.notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.RestoreFromTray);
            // 
            // FocusContextMenu
            // 
            this.FocusContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.AutoFocusMenuItem,
            this.FocusPlusMenuItem,
            this.FocusMinusMenuItem});
            this.FocusContextMenu.Name = "FocusContextMenu";
            this.FocusContextMenu.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.FocusContextMenu_Closing);
            this.FocusContextMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.FocusContextMenu_ItemClicked);
            // 
            // AutoFocusMenuItem
            // 
            this.AutoFocusMenuItem.Name = "AutoFocusMenuItem";
            this.AutoFocusMenuItem.Click += new System.EventHandler(this.AutoFocusMenuItem_Click);
            // 
            // FocusPlusMenuItem
            // 
            this.FocusPlusMenuItem.Name = "FocusPlusMenuItem";
            this.FocusPlusMenuItem.Click += new System.EventHandler(this.FocusPlusMenuItem_Click);
            // 
            // FocusMinusMenuItem
            // 
            this.FocusMinusMenuItem.Name = "FocusMinusMenuItem";
            this.FocusMinusMenuItem.Click += new System.EventHandler(this.FocusMinusMenuItem_Click);
            // 
            // TourContextMenu
            // 
            this.TourContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.StartDefaultTourMenuItem,
            this.StartTourMenuItem});
            this.TourContextMenu.Name = "TourContextMenu";
            // 
            // StartDefaultTourMenuItem
            // 
            this.StartDefaultTourMenuItem.Name = "StartDefaultTourMenuItem";
            this.StartDefaultTourMenuItem.Click += new System.EventHandler(this.StartDefaultTourMenuItem_Click);
            // 
            // StartTourMenuItem
            // 
            this.StartTourMenuItem.Name = "StartTourMenuItem";
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(44, 44, 44);
            this.Controls.Add(this.mainVideoPanel);
            this.Controls.Add(this.ToolPanelRight);
            this.Controls.Add(this.ToolPanelBottom);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "MainForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.SizeChanged += new System.EventHandler(this.MainFormSizeChanged);
            this.FocusContextMenu.ResumeLayout(false);
            this.TourContextMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.PTZSpeed)).EndInit();
            this.ToolPanelBottom.ResumeLayout(false);
            this.ToolPanelRight.ResumeLayout(false);
            this.clockPanel.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.PTZGroupLayoutPanel5.ResumeLayout(false);
            this.productionButtonsTLP.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.PresetLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.intercomButtonsTLP.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
