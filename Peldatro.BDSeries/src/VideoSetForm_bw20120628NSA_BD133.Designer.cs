namespace Peldatro.BDSeries
{
    partial class VideoSetForm_bw20120628NSA_BD133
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VideoSetForm_bw20120628NSA_BD133));
            this.btDefaultVideoSettings = new System.Windows.Forms.Button();
            this.btOk = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.tcVideoSettings = new System.Windows.Forms.TabControl();
            this.tpBaseVideo = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rbRtspTcp = new System.Windows.Forms.RadioButton();
            this.rbRtspUdp = new System.Windows.Forms.RadioButton();
            this.rbHttp = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.audioSettings1 = new AudioSettings();
            this.profileSettings1 = new Peldatro.Camera.ProfileSettings();
            this.gbScaleSettings = new System.Windows.Forms.GroupBox();
            this.rbField = new System.Windows.Forms.RadioButton();
            this.rbCrop = new System.Windows.Forms.RadioButton();
            this.gbVideoStreamSettings = new System.Windows.Forms.GroupBox();
            this.rbVideoNotDisplay = new System.Windows.Forms.RadioButton();
            this.rbVideoAlwaysDisplay = new System.Windows.Forms.RadioButton();
            this.tpAdvanced = new System.Windows.Forms.TabPage();
            this.checkBoxBLC = new System.Windows.Forms.CheckBox();
            this.label11 = new System.Windows.Forms.Label();
            this.cbFunction2DNR = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.cbFunctionWDR = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.cbFunctionICR = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.rbWhiteBalOutdoor = new System.Windows.Forms.RadioButton();
            this.rbWhiteBalIndoor = new System.Windows.Forms.RadioButton();
            this.lbWbRed = new System.Windows.Forms.Label();
            this.lbBGainVal = new System.Windows.Forms.Label();
            this.trackBlueGain = new System.Windows.Forms.TrackBar();
            this.lbWbBlue = new System.Windows.Forms.Label();
            this.rbWhiteBalATW = new System.Windows.Forms.RadioButton();
            this.lbRGainVal = new System.Windows.Forms.Label();
            this.trackRedGain = new System.Windows.Forms.TrackBar();
            this.rbWhiteBalManual = new System.Windows.Forms.RadioButton();
            this.rbWhiteBalAuto = new System.Windows.Forms.RadioButton();
            this.panel4 = new System.Windows.Forms.Panel();
            this.lblExposPIris = new System.Windows.Forms.Label();
            this.trackExposPIris = new System.Windows.Forms.TrackBar();
            this.rbExposPIris = new System.Windows.Forms.RadioButton();
            this.label13 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.lblExposManualGain = new System.Windows.Forms.Label();
            this.trackExposManualGain = new System.Windows.Forms.TrackBar();
            this.lblExposManualIris = new System.Windows.Forms.Label();
            this.trackExposManualIris = new System.Windows.Forms.TrackBar();
            this.lblExposAutoMaxShutGain = new System.Windows.Forms.Label();
            this.trackExposAutoMaxShutGain = new System.Windows.Forms.TrackBar();
            this.label12 = new System.Windows.Forms.Label();
            this.lblExposIrisPriority = new System.Windows.Forms.Label();
            this.trackExposIrisPriority = new System.Windows.Forms.TrackBar();
            this.rbExposAuto = new System.Windows.Forms.RadioButton();
            this.lblExposManualShut = new System.Windows.Forms.Label();
            this.lblExposShutPriority = new System.Windows.Forms.Label();
            this.trackExposManualShut = new System.Windows.Forms.TrackBar();
            this.trackExposShutPriority = new System.Windows.Forms.TrackBar();
            this.rbExposManual = new System.Windows.Forms.RadioButton();
            this.rbExposShutPriority = new System.Windows.Forms.RadioButton();
            this.rbExposIrisPriority = new System.Windows.Forms.RadioButton();
            this.label8 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.tpWasher = new System.Windows.Forms.TabPage();
            this.tcVideoSettings.SuspendLayout();
            this.tpBaseVideo.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.gbScaleSettings.SuspendLayout();
            this.gbVideoStreamSettings.SuspendLayout();
            this.tpAdvanced.SuspendLayout();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBlueGain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackRedGain)).BeginInit();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackExposPIris)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackExposManualGain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackExposManualIris)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackExposAutoMaxShutGain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackExposIrisPriority)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackExposManualShut)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackExposShutPriority)).BeginInit();
            this.SuspendLayout();
            // 
            // btDefaultVideoSettings
            // 
            resources.ApplyResources(this.btDefaultVideoSettings, "btDefaultVideoSettings");
            this.btDefaultVideoSettings.Name = "btDefaultVideoSettings";
            this.btDefaultVideoSettings.UseVisualStyleBackColor = true;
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
            // tcVideoSettings
            // 
            resources.ApplyResources(this.tcVideoSettings, "tcVideoSettings");
            this.tcVideoSettings.Controls.Add(this.tpBaseVideo);
            this.tcVideoSettings.Controls.Add(this.tpAdvanced);
            this.tcVideoSettings.Controls.Add(this.tpWasher);
            this.tcVideoSettings.Name = "tcVideoSettings";
            this.tcVideoSettings.SelectedIndex = 0;
            // 
            // tpBaseVideo
            // 
            resources.ApplyResources(this.tpBaseVideo, "tpBaseVideo");
            this.tpBaseVideo.BackColor = System.Drawing.SystemColors.Control;
            this.tpBaseVideo.Controls.Add(this.groupBox2);
            this.tpBaseVideo.Controls.Add(this.groupBox1);
            this.tpBaseVideo.Controls.Add(this.profileSettings1);
            this.tpBaseVideo.Controls.Add(this.gbScaleSettings);
            this.tpBaseVideo.Controls.Add(this.gbVideoStreamSettings);
            this.tpBaseVideo.Name = "tpBaseVideo";
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.rbRtspTcp);
            this.groupBox2.Controls.Add(this.rbRtspUdp);
            this.groupBox2.Controls.Add(this.rbHttp);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // rbRtspTcp
            // 
            resources.ApplyResources(this.rbRtspTcp, "rbRtspTcp");
            this.rbRtspTcp.Name = "rbRtspTcp";
            this.rbRtspTcp.TabStop = true;
            this.rbRtspTcp.UseVisualStyleBackColor = true;
            // 
            // rbRtspUdp
            // 
            resources.ApplyResources(this.rbRtspUdp, "rbRtspUdp");
            this.rbRtspUdp.Name = "rbRtspUdp";
            this.rbRtspUdp.TabStop = true;
            this.rbRtspUdp.UseVisualStyleBackColor = true;
            // 
            // rbHttp
            // 
            resources.ApplyResources(this.rbHttp, "rbHttp");
            this.rbHttp.Name = "rbHttp";
            this.rbHttp.TabStop = true;
            this.rbHttp.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.audioSettings1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // audioSettings1
            // 
            resources.ApplyResources(this.audioSettings1, "audioSettings1");
            this.audioSettings1.Name = "audioSettings1";
            // 
            // profileSettings1
            // 
            resources.ApplyResources(this.profileSettings1, "profileSettings1");
            this.profileSettings1.IsAddButtonEnable = true;
            this.profileSettings1.IsDelButtonEnable = true;
            this.profileSettings1.IsEditEnable = true;
            this.profileSettings1.MaxActiveProfileCount = 0;
            this.profileSettings1.Name = "profileSettings1";
            this.profileSettings1.NeedPriviosProfileActivate = false;
            this.profileSettings1.NewCurrentProfile = null;
            // 
            // gbScaleSettings
            // 
            resources.ApplyResources(this.gbScaleSettings, "gbScaleSettings");
            this.gbScaleSettings.Controls.Add(this.rbField);
            this.gbScaleSettings.Controls.Add(this.rbCrop);
            this.gbScaleSettings.Name = "gbScaleSettings";
            this.gbScaleSettings.TabStop = false;
            // 
            // rbField
            // 
            resources.ApplyResources(this.rbField, "rbField");
            this.rbField.Name = "rbField";
            this.rbField.TabStop = true;
            this.rbField.UseVisualStyleBackColor = true;
            // 
            // rbCrop
            // 
            resources.ApplyResources(this.rbCrop, "rbCrop");
            this.rbCrop.Name = "rbCrop";
            this.rbCrop.TabStop = true;
            this.rbCrop.UseVisualStyleBackColor = true;
            // 
            // gbVideoStreamSettings
            // 
            resources.ApplyResources(this.gbVideoStreamSettings, "gbVideoStreamSettings");
            this.gbVideoStreamSettings.Controls.Add(this.rbVideoNotDisplay);
            this.gbVideoStreamSettings.Controls.Add(this.rbVideoAlwaysDisplay);
            this.gbVideoStreamSettings.Name = "gbVideoStreamSettings";
            this.gbVideoStreamSettings.TabStop = false;
            // 
            // rbVideoNotDisplay
            // 
            resources.ApplyResources(this.rbVideoNotDisplay, "rbVideoNotDisplay");
            this.rbVideoNotDisplay.Name = "rbVideoNotDisplay";
            this.rbVideoNotDisplay.TabStop = true;
            this.rbVideoNotDisplay.UseVisualStyleBackColor = true;
            // 
            // rbVideoAlwaysDisplay
            // 
            resources.ApplyResources(this.rbVideoAlwaysDisplay, "rbVideoAlwaysDisplay");
            this.rbVideoAlwaysDisplay.Name = "rbVideoAlwaysDisplay";
            this.rbVideoAlwaysDisplay.TabStop = true;
            this.rbVideoAlwaysDisplay.UseVisualStyleBackColor = true;
            // 
            // tpAdvanced
            // 
            resources.ApplyResources(this.tpAdvanced, "tpAdvanced");
            this.tpAdvanced.BackColor = System.Drawing.SystemColors.Control;
            this.tpAdvanced.Controls.Add(this.checkBoxBLC);
            this.tpAdvanced.Controls.Add(this.label11);
            this.tpAdvanced.Controls.Add(this.cbFunction2DNR);
            this.tpAdvanced.Controls.Add(this.label10);
            this.tpAdvanced.Controls.Add(this.cbFunctionWDR);
            this.tpAdvanced.Controls.Add(this.label9);
            this.tpAdvanced.Controls.Add(this.cbFunctionICR);
            this.tpAdvanced.Controls.Add(this.label7);
            this.tpAdvanced.Controls.Add(this.panel3);
            this.tpAdvanced.Controls.Add(this.panel4);
            this.tpAdvanced.Controls.Add(this.label8);
            this.tpAdvanced.Controls.Add(this.label6);
            this.tpAdvanced.Name = "tpAdvanced";
            // 
            // checkBoxBLC
            // 
            resources.ApplyResources(this.checkBoxBLC, "checkBoxBLC");
            this.checkBoxBLC.Name = "checkBoxBLC";
            this.checkBoxBLC.UseVisualStyleBackColor = true;
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // cbFunction2DNR
            // 
            resources.ApplyResources(this.cbFunction2DNR, "cbFunction2DNR");
            this.cbFunction2DNR.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFunction2DNR.FormattingEnabled = true;
            this.cbFunction2DNR.Name = "cbFunction2DNR";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // cbFunctionWDR
            // 
            resources.ApplyResources(this.cbFunctionWDR, "cbFunctionWDR");
            this.cbFunctionWDR.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFunctionWDR.FormattingEnabled = true;
            this.cbFunctionWDR.Name = "cbFunctionWDR";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // cbFunctionICR
            // 
            resources.ApplyResources(this.cbFunctionICR, "cbFunctionICR");
            this.cbFunctionICR.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFunctionICR.FormattingEnabled = true;
            this.cbFunctionICR.Name = "cbFunctionICR";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // panel3
            // 
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Controls.Add(this.rbWhiteBalOutdoor);
            this.panel3.Controls.Add(this.rbWhiteBalIndoor);
            this.panel3.Controls.Add(this.lbWbRed);
            this.panel3.Controls.Add(this.lbBGainVal);
            this.panel3.Controls.Add(this.trackBlueGain);
            this.panel3.Controls.Add(this.lbWbBlue);
            this.panel3.Controls.Add(this.rbWhiteBalATW);
            this.panel3.Controls.Add(this.lbRGainVal);
            this.panel3.Controls.Add(this.trackRedGain);
            this.panel3.Controls.Add(this.rbWhiteBalManual);
            this.panel3.Controls.Add(this.rbWhiteBalAuto);
            this.panel3.Name = "panel3";
            // 
            // rbWhiteBalOutdoor
            // 
            resources.ApplyResources(this.rbWhiteBalOutdoor, "rbWhiteBalOutdoor");
            this.rbWhiteBalOutdoor.Name = "rbWhiteBalOutdoor";
            this.rbWhiteBalOutdoor.TabStop = true;
            this.rbWhiteBalOutdoor.UseVisualStyleBackColor = true;
            // 
            // rbWhiteBalIndoor
            // 
            resources.ApplyResources(this.rbWhiteBalIndoor, "rbWhiteBalIndoor");
            this.rbWhiteBalIndoor.Name = "rbWhiteBalIndoor";
            this.rbWhiteBalIndoor.TabStop = true;
            this.rbWhiteBalIndoor.UseVisualStyleBackColor = true;
            // 
            // lbWbRed
            // 
            resources.ApplyResources(this.lbWbRed, "lbWbRed");
            this.lbWbRed.Name = "lbWbRed";
            // 
            // lbBGainVal
            // 
            resources.ApplyResources(this.lbBGainVal, "lbBGainVal");
            this.lbBGainVal.Name = "lbBGainVal";
            // 
            // trackBlueGain
            // 
            resources.ApplyResources(this.trackBlueGain, "trackBlueGain");
            this.trackBlueGain.LargeChange = 10;
            this.trackBlueGain.Maximum = 127;
            this.trackBlueGain.Name = "trackBlueGain";
            this.trackBlueGain.TabStop = false;
            this.trackBlueGain.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackBlueGain.ValueChanged += new System.EventHandler(this.trackBlueGain_ValueChanged);
            // 
            // lbWbBlue
            // 
            resources.ApplyResources(this.lbWbBlue, "lbWbBlue");
            this.lbWbBlue.Name = "lbWbBlue";
            // 
            // rbWhiteBalATW
            // 
            resources.ApplyResources(this.rbWhiteBalATW, "rbWhiteBalATW");
            this.rbWhiteBalATW.Name = "rbWhiteBalATW";
            this.rbWhiteBalATW.TabStop = true;
            this.rbWhiteBalATW.UseVisualStyleBackColor = true;
            this.rbWhiteBalATW.Click += new System.EventHandler(this.rbWhiteBalans_Click);
            // 
            // lbRGainVal
            // 
            resources.ApplyResources(this.lbRGainVal, "lbRGainVal");
            this.lbRGainVal.Name = "lbRGainVal";
            // 
            // trackRedGain
            // 
            resources.ApplyResources(this.trackRedGain, "trackRedGain");
            this.trackRedGain.BackColor = System.Drawing.SystemColors.Control;
            this.trackRedGain.LargeChange = 10;
            this.trackRedGain.Maximum = 127;
            this.trackRedGain.Name = "trackRedGain";
            this.trackRedGain.TabStop = false;
            this.trackRedGain.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackRedGain.Value = 1;
            this.trackRedGain.ValueChanged += new System.EventHandler(this.trackWhiteBalManual_ValueChanged);
            // 
            // rbWhiteBalManual
            // 
            resources.ApplyResources(this.rbWhiteBalManual, "rbWhiteBalManual");
            this.rbWhiteBalManual.Name = "rbWhiteBalManual";
            this.rbWhiteBalManual.TabStop = true;
            this.rbWhiteBalManual.UseVisualStyleBackColor = true;
            this.rbWhiteBalManual.Click += new System.EventHandler(this.rbWhiteBalans_Click);
            // 
            // rbWhiteBalAuto
            // 
            resources.ApplyResources(this.rbWhiteBalAuto, "rbWhiteBalAuto");
            this.rbWhiteBalAuto.Name = "rbWhiteBalAuto";
            this.rbWhiteBalAuto.TabStop = true;
            this.rbWhiteBalAuto.UseVisualStyleBackColor = true;
            this.rbWhiteBalAuto.Click += new System.EventHandler(this.rbWhiteBalans_Click);
            // 
            // panel4
            // 
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Controls.Add(this.lblExposPIris);
            this.panel4.Controls.Add(this.trackExposPIris);
            this.panel4.Controls.Add(this.rbExposPIris);
            this.panel4.Controls.Add(this.label13);
            this.panel4.Controls.Add(this.label4);
            this.panel4.Controls.Add(this.label5);
            this.panel4.Controls.Add(this.lblExposManualGain);
            this.panel4.Controls.Add(this.trackExposManualGain);
            this.panel4.Controls.Add(this.lblExposManualIris);
            this.panel4.Controls.Add(this.trackExposManualIris);
            this.panel4.Controls.Add(this.lblExposAutoMaxShutGain);
            this.panel4.Controls.Add(this.trackExposAutoMaxShutGain);
            this.panel4.Controls.Add(this.label12);
            this.panel4.Controls.Add(this.lblExposIrisPriority);
            this.panel4.Controls.Add(this.trackExposIrisPriority);
            this.panel4.Controls.Add(this.rbExposAuto);
            this.panel4.Controls.Add(this.lblExposManualShut);
            this.panel4.Controls.Add(this.lblExposShutPriority);
            this.panel4.Controls.Add(this.trackExposManualShut);
            this.panel4.Controls.Add(this.trackExposShutPriority);
            this.panel4.Controls.Add(this.rbExposManual);
            this.panel4.Controls.Add(this.rbExposShutPriority);
            this.panel4.Controls.Add(this.rbExposIrisPriority);
            this.panel4.Name = "panel4";
            // 
            // lblExposPIris
            // 
            resources.ApplyResources(this.lblExposPIris, "lblExposPIris");
            this.lblExposPIris.Name = "lblExposPIris";
            // 
            // trackExposPIris
            // 
            resources.ApplyResources(this.trackExposPIris, "trackExposPIris");
            this.trackExposPIris.BackColor = System.Drawing.SystemColors.Control;
            this.trackExposPIris.LargeChange = 1;
            this.trackExposPIris.Maximum = 15;
            this.trackExposPIris.Minimum = 1;
            this.trackExposPIris.Name = "trackExposPIris";
            this.trackExposPIris.TabStop = false;
            this.trackExposPIris.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackExposPIris.Value = 1;
            this.trackExposPIris.ValueChanged += new System.EventHandler(this.trackExposPIris_ValueChanged);
            // 
            // rbExposPIris
            // 
            resources.ApplyResources(this.rbExposPIris, "rbExposPIris");
            this.rbExposPIris.Name = "rbExposPIris";
            this.rbExposPIris.TabStop = true;
            this.rbExposPIris.UseVisualStyleBackColor = true;
            this.rbExposPIris.Click += new System.EventHandler(this.rbExposuse_CheckedChanged);
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // lblExposManualGain
            // 
            resources.ApplyResources(this.lblExposManualGain, "lblExposManualGain");
            this.lblExposManualGain.Name = "lblExposManualGain";
            // 
            // trackExposManualGain
            // 
            resources.ApplyResources(this.trackExposManualGain, "trackExposManualGain");
            this.trackExposManualGain.BackColor = System.Drawing.SystemColors.Control;
            this.trackExposManualGain.LargeChange = 1;
            this.trackExposManualGain.Maximum = 15;
            this.trackExposManualGain.Minimum = 1;
            this.trackExposManualGain.Name = "trackExposManualGain";
            this.trackExposManualGain.TabStop = false;
            this.trackExposManualGain.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackExposManualGain.Value = 1;
            this.trackExposManualGain.ValueChanged += new System.EventHandler(this.trackExposManualGain_ValueChanged);
            // 
            // lblExposManualIris
            // 
            resources.ApplyResources(this.lblExposManualIris, "lblExposManualIris");
            this.lblExposManualIris.Name = "lblExposManualIris";
            // 
            // trackExposManualIris
            // 
            resources.ApplyResources(this.trackExposManualIris, "trackExposManualIris");
            this.trackExposManualIris.BackColor = System.Drawing.SystemColors.Control;
            this.trackExposManualIris.LargeChange = 1;
            this.trackExposManualIris.Maximum = 16;
            this.trackExposManualIris.Minimum = 1;
            this.trackExposManualIris.Name = "trackExposManualIris";
            this.trackExposManualIris.TabStop = false;
            this.trackExposManualIris.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackExposManualIris.Value = 1;
            this.trackExposManualIris.ValueChanged += new System.EventHandler(this.trackExposManualIris_ValueChanged);
            // 
            // lblExposAutoMaxShutGain
            // 
            resources.ApplyResources(this.lblExposAutoMaxShutGain, "lblExposAutoMaxShutGain");
            this.lblExposAutoMaxShutGain.Name = "lblExposAutoMaxShutGain";
            // 
            // trackExposAutoMaxShutGain
            // 
            resources.ApplyResources(this.trackExposAutoMaxShutGain, "trackExposAutoMaxShutGain");
            this.trackExposAutoMaxShutGain.BackColor = System.Drawing.SystemColors.Control;
            this.trackExposAutoMaxShutGain.LargeChange = 1;
            this.trackExposAutoMaxShutGain.Maximum = 16;
            this.trackExposAutoMaxShutGain.Minimum = 1;
            this.trackExposAutoMaxShutGain.Name = "trackExposAutoMaxShutGain";
            this.trackExposAutoMaxShutGain.TabStop = false;
            this.trackExposAutoMaxShutGain.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackExposAutoMaxShutGain.Value = 1;
            this.trackExposAutoMaxShutGain.ValueChanged += new System.EventHandler(this.trackExposAutoMaxShutGain_ValueChanged);
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // lblExposIrisPriority
            // 
            resources.ApplyResources(this.lblExposIrisPriority, "lblExposIrisPriority");
            this.lblExposIrisPriority.Name = "lblExposIrisPriority";
            // 
            // trackExposIrisPriority
            // 
            resources.ApplyResources(this.trackExposIrisPriority, "trackExposIrisPriority");
            this.trackExposIrisPriority.BackColor = System.Drawing.SystemColors.Control;
            this.trackExposIrisPriority.LargeChange = 1;
            this.trackExposIrisPriority.Maximum = 6;
            this.trackExposIrisPriority.Minimum = 1;
            this.trackExposIrisPriority.Name = "trackExposIrisPriority";
            this.trackExposIrisPriority.TabStop = false;
            this.trackExposIrisPriority.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackExposIrisPriority.Value = 1;
            this.trackExposIrisPriority.ValueChanged += new System.EventHandler(this.trackExposIrisPriority_ValueChanged);
            // 
            // rbExposAuto
            // 
            resources.ApplyResources(this.rbExposAuto, "rbExposAuto");
            this.rbExposAuto.Name = "rbExposAuto";
            this.rbExposAuto.TabStop = true;
            this.rbExposAuto.UseVisualStyleBackColor = true;
            this.rbExposAuto.Click += new System.EventHandler(this.rbExposuse_CheckedChanged);
            // 
            // lblExposManualShut
            // 
            resources.ApplyResources(this.lblExposManualShut, "lblExposManualShut");
            this.lblExposManualShut.Name = "lblExposManualShut";
            // 
            // lblExposShutPriority
            // 
            resources.ApplyResources(this.lblExposShutPriority, "lblExposShutPriority");
            this.lblExposShutPriority.Name = "lblExposShutPriority";
            // 
            // trackExposManualShut
            // 
            resources.ApplyResources(this.trackExposManualShut, "trackExposManualShut");
            this.trackExposManualShut.BackColor = System.Drawing.SystemColors.Control;
            this.trackExposManualShut.LargeChange = 1;
            this.trackExposManualShut.Maximum = 16;
            this.trackExposManualShut.Minimum = 1;
            this.trackExposManualShut.Name = "trackExposManualShut";
            this.trackExposManualShut.TabStop = false;
            this.trackExposManualShut.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackExposManualShut.Value = 1;
            this.trackExposManualShut.ValueChanged += new System.EventHandler(this.trackExposManualShut_ValueChanged);
            // 
            // trackExposShutPriority
            // 
            resources.ApplyResources(this.trackExposShutPriority, "trackExposShutPriority");
            this.trackExposShutPriority.BackColor = System.Drawing.SystemColors.Control;
            this.trackExposShutPriority.LargeChange = 1;
            this.trackExposShutPriority.Maximum = 15;
            this.trackExposShutPriority.Minimum = 1;
            this.trackExposShutPriority.Name = "trackExposShutPriority";
            this.trackExposShutPriority.TabStop = false;
            this.trackExposShutPriority.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackExposShutPriority.Value = 1;
            this.trackExposShutPriority.ValueChanged += new System.EventHandler(this.trackExposShutPriority_ValueChanged);
            // 
            // rbExposManual
            // 
            resources.ApplyResources(this.rbExposManual, "rbExposManual");
            this.rbExposManual.Name = "rbExposManual";
            this.rbExposManual.TabStop = true;
            this.rbExposManual.UseVisualStyleBackColor = true;
            this.rbExposManual.Click += new System.EventHandler(this.rbExposuse_CheckedChanged);
            // 
            // rbExposShutPriority
            // 
            resources.ApplyResources(this.rbExposShutPriority, "rbExposShutPriority");
            this.rbExposShutPriority.Name = "rbExposShutPriority";
            this.rbExposShutPriority.TabStop = true;
            this.rbExposShutPriority.UseVisualStyleBackColor = true;
            this.rbExposShutPriority.Click += new System.EventHandler(this.rbExposuse_CheckedChanged);
            // 
            // rbExposIrisPriority
            // 
            resources.ApplyResources(this.rbExposIrisPriority, "rbExposIrisPriority");
            this.rbExposIrisPriority.Name = "rbExposIrisPriority";
            this.rbExposIrisPriority.TabStop = true;
            this.rbExposIrisPriority.UseVisualStyleBackColor = true;
            this.rbExposIrisPriority.Click += new System.EventHandler(this.rbExposuse_CheckedChanged);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // tpWasher
            // 
            resources.ApplyResources(this.tpWasher, "tpWasher");
            this.tpWasher.Name = "tpWasher";
            this.tpWasher.UseVisualStyleBackColor = true;
            // 
            // VideoSetForm_bw20120628NSA_BD133
            // 
            this.AcceptButton = this.btOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.tcVideoSettings);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOk);
            this.Controls.Add(this.btDefaultVideoSettings);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VideoSetForm_bw20120628NSA_BD133";
            this.Load += new System.EventHandler(this.VideoSetForm_Load);
            this.tcVideoSettings.ResumeLayout(false);
            this.tpBaseVideo.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.gbScaleSettings.ResumeLayout(false);
            this.gbScaleSettings.PerformLayout();
            this.gbVideoStreamSettings.ResumeLayout(false);
            this.gbVideoStreamSettings.PerformLayout();
            this.tpAdvanced.ResumeLayout(false);
            this.tpAdvanced.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBlueGain)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackRedGain)).EndInit();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackExposPIris)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackExposManualGain)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackExposManualIris)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackExposAutoMaxShutGain)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackExposIrisPriority)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackExposManualShut)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackExposShutPriority)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btDefaultVideoSettings;
        private System.Windows.Forms.Button btOk;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.TabControl tcVideoSettings;
        private System.Windows.Forms.TabPage tpBaseVideo;
        private System.Windows.Forms.TabPage tpAdvanced;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.RadioButton rbExposManual;
        private System.Windows.Forms.RadioButton rbExposShutPriority;
        private System.Windows.Forms.RadioButton rbExposIrisPriority;
        private System.Windows.Forms.TrackBar trackExposShutPriority;
        private System.Windows.Forms.TrackBar trackExposManualShut;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.TrackBar trackRedGain;
        private System.Windows.Forms.RadioButton rbWhiteBalManual;
        private System.Windows.Forms.RadioButton rbWhiteBalAuto;
        private System.Windows.Forms.ComboBox cbFunctionICR;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox cbFunction2DNR;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ComboBox cbFunctionWDR;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label lblExposManualShut;
        private System.Windows.Forms.Label lblExposShutPriority;
        private System.Windows.Forms.CheckBox checkBoxBLC;
        private System.Windows.Forms.Label lbRGainVal;
        private System.Windows.Forms.RadioButton rbWhiteBalATW;
        private System.Windows.Forms.GroupBox gbVideoStreamSettings;
        private System.Windows.Forms.RadioButton rbVideoNotDisplay;
        private System.Windows.Forms.RadioButton rbVideoAlwaysDisplay;
        private System.Windows.Forms.Label lbWbBlue;
        private System.Windows.Forms.TrackBar trackBlueGain;
        private System.Windows.Forms.Label lbBGainVal;
        private System.Windows.Forms.Label lbWbRed;
        private System.Windows.Forms.RadioButton rbField;
        private System.Windows.Forms.RadioButton rbCrop;
        private System.Windows.Forms.GroupBox gbScaleSettings;
        private System.Windows.Forms.Label lblExposIrisPriority;
        private System.Windows.Forms.TrackBar trackExposIrisPriority;
        private System.Windows.Forms.RadioButton rbExposAuto;
        private System.Windows.Forms.RadioButton rbWhiteBalOutdoor;
        private System.Windows.Forms.RadioButton rbWhiteBalIndoor;
        private System.Windows.Forms.Label lblExposAutoMaxShutGain;
        private System.Windows.Forms.TrackBar trackExposAutoMaxShutGain;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label lblExposManualGain;
        private System.Windows.Forms.TrackBar trackExposManualGain;
        private System.Windows.Forms.Label lblExposManualIris;
        private System.Windows.Forms.TrackBar trackExposManualIris;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label lblExposPIris;
        private System.Windows.Forms.TrackBar trackExposPIris;
        private System.Windows.Forms.RadioButton rbExposPIris;
        private Peldatro.Camera.ProfileSettings profileSettings1;
        private System.Windows.Forms.GroupBox groupBox1;
        private AudioSettings audioSettings1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton rbRtspTcp;
        private System.Windows.Forms.RadioButton rbRtspUdp;
        private System.Windows.Forms.RadioButton rbHttp;
        private System.Windows.Forms.TabPage tpWasher;
    }
}
