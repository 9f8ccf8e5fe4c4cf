namespace Peldatro.BDSeries
{
    partial class VideoSetForm_bw20120628NSA
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( VideoSetForm_bw20120628NSA ) );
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
            this.cbFunction3DNR = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.cbFunctionWDR = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.cbFunctionIR = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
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
            this.lblExposAutoShutMinSpeed = new System.Windows.Forms.Label();
            this.trackExposAutoShutMinSpeed = new System.Windows.Forms.TrackBar();
            this.label4 = new System.Windows.Forms.Label();
            this.rbExposAutoShut = new System.Windows.Forms.RadioButton();
            this.lblExposAutoIrisMinSpeed = new System.Windows.Forms.Label();
            this.trackExposAutoIrisMinSpeed = new System.Windows.Forms.TrackBar();
            this.label13 = new System.Windows.Forms.Label();
            this.lblExposFixShut = new System.Windows.Forms.Label();
            this.lblExposShutPriority = new System.Windows.Forms.Label();
            this.trackExposFixShut = new System.Windows.Forms.TrackBar();
            this.trackExposShutPriority = new System.Windows.Forms.TrackBar();
            this.rbExposFixShut = new System.Windows.Forms.RadioButton();
            this.rbExposShutPriority = new System.Windows.Forms.RadioButton();
            this.rbExposAutoIris = new System.Windows.Forms.RadioButton();
            this.label8 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.cbImageRotate = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.btDefaultVideoSettings = new System.Windows.Forms.Button();
            this.tcVideoSettings.SuspendLayout();
            this.tpBaseVideo.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.gbScaleSettings.SuspendLayout();
            this.gbVideoStreamSettings.SuspendLayout();
            this.tpAdvanced.SuspendLayout();
            this.panel3.SuspendLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.trackBlueGain ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.trackRedGain ) ).BeginInit();
            this.panel4.SuspendLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.trackExposAutoShutMinSpeed ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.trackExposAutoIrisMinSpeed ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.trackExposFixShut ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.trackExposShutPriority ) ).BeginInit();
            this.SuspendLayout();
            // 
            // btOk
            // 
            resources.ApplyResources( this.btOk, "btOk" );
            this.btOk.Name = "btOk";
            this.btOk.UseVisualStyleBackColor = true;
            this.btOk.Click += new System.EventHandler( this.btOk_Click );
            // 
            // btCancel
            // 
            resources.ApplyResources( this.btCancel, "btCancel" );
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // tcVideoSettings
            // 
            resources.ApplyResources( this.tcVideoSettings, "tcVideoSettings" );
            this.tcVideoSettings.Controls.Add( this.tpBaseVideo );
            this.tcVideoSettings.Controls.Add( this.tpAdvanced );
            this.tcVideoSettings.Name = "tcVideoSettings";
            this.tcVideoSettings.SelectedIndex = 0;
            // 
            // tpBaseVideo
            // 
            this.tpBaseVideo.BackColor = System.Drawing.SystemColors.Control;
            this.tpBaseVideo.Controls.Add( this.groupBox2 );
            this.tpBaseVideo.Controls.Add( this.groupBox1 );
            this.tpBaseVideo.Controls.Add( this.profileSettings1 );
            this.tpBaseVideo.Controls.Add( this.gbScaleSettings );
            this.tpBaseVideo.Controls.Add( this.gbVideoStreamSettings );
            resources.ApplyResources( this.tpBaseVideo, "tpBaseVideo" );
            this.tpBaseVideo.Name = "tpBaseVideo";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add( this.rbRtspTcp );
            this.groupBox2.Controls.Add( this.rbRtspUdp );
            this.groupBox2.Controls.Add( this.rbHttp );
            resources.ApplyResources( this.groupBox2, "groupBox2" );
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // rbRtspTcp
            // 
            resources.ApplyResources( this.rbRtspTcp, "rbRtspTcp" );
            this.rbRtspTcp.Name = "rbRtspTcp";
            this.rbRtspTcp.TabStop = true;
            this.rbRtspTcp.UseVisualStyleBackColor = true;
            // 
            // rbRtspUdp
            // 
            resources.ApplyResources( this.rbRtspUdp, "rbRtspUdp" );
            this.rbRtspUdp.Name = "rbRtspUdp";
            this.rbRtspUdp.TabStop = true;
            this.rbRtspUdp.UseVisualStyleBackColor = true;
            // 
            // rbHttp
            // 
            resources.ApplyResources( this.rbHttp, "rbHttp" );
            this.rbHttp.Name = "rbHttp";
            this.rbHttp.TabStop = true;
            this.rbHttp.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add( this.audioSettings1 );
            resources.ApplyResources( this.groupBox1, "groupBox1" );
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // audioSettings1
            // 
            resources.ApplyResources( this.audioSettings1, "audioSettings1" );
            this.audioSettings1.Name = "audioSettings1";
            // 
            // profileSettings1
            // 
            resources.ApplyResources( this.profileSettings1, "profileSettings1" );
            this.profileSettings1.MaxActiveProfileCount = 0;
            ( (System.Windows.Forms.Control)this.profileSettings1 ).Name = "profileSettings1";
            this.profileSettings1.NeedPriviosProfileActivate = false;
            this.profileSettings1.NewCurrentProfile = null;
            // 
            // gbScaleSettings
            // 
            resources.ApplyResources( this.gbScaleSettings, "gbScaleSettings" );
            this.gbScaleSettings.Controls.Add( this.rbField );
            this.gbScaleSettings.Controls.Add( this.rbCrop );
            this.gbScaleSettings.Name = "gbScaleSettings";
            this.gbScaleSettings.TabStop = false;
            // 
            // rbField
            // 
            resources.ApplyResources( this.rbField, "rbField" );
            this.rbField.Name = "rbField";
            this.rbField.TabStop = true;
            this.rbField.UseVisualStyleBackColor = true;
            // 
            // rbCrop
            // 
            resources.ApplyResources( this.rbCrop, "rbCrop" );
            this.rbCrop.Name = "rbCrop";
            this.rbCrop.TabStop = true;
            this.rbCrop.UseVisualStyleBackColor = true;
            // 
            // gbVideoStreamSettings
            // 
            resources.ApplyResources( this.gbVideoStreamSettings, "gbVideoStreamSettings" );
            this.gbVideoStreamSettings.Controls.Add( this.rbVideoNotDisplay );
            this.gbVideoStreamSettings.Controls.Add( this.rbVideoAlwaysDisplay );
            this.gbVideoStreamSettings.Name = "gbVideoStreamSettings";
            this.gbVideoStreamSettings.TabStop = false;
            // 
            // rbVideoNotDisplay
            // 
            resources.ApplyResources( this.rbVideoNotDisplay, "rbVideoNotDisplay" );
            this.rbVideoNotDisplay.Name = "rbVideoNotDisplay";
            this.rbVideoNotDisplay.TabStop = true;
            this.rbVideoNotDisplay.UseVisualStyleBackColor = true;
            // 
            // rbVideoAlwaysDisplay
            // 
            resources.ApplyResources( this.rbVideoAlwaysDisplay, "rbVideoAlwaysDisplay" );
            this.rbVideoAlwaysDisplay.Name = "rbVideoAlwaysDisplay";
            this.rbVideoAlwaysDisplay.TabStop = true;
            this.rbVideoAlwaysDisplay.UseVisualStyleBackColor = true;
            // 
            // tpAdvanced
            // 
            this.tpAdvanced.BackColor = System.Drawing.SystemColors.Control;
            this.tpAdvanced.Controls.Add( this.checkBoxBLC );
            this.tpAdvanced.Controls.Add( this.label11 );
            this.tpAdvanced.Controls.Add( this.cbFunction3DNR );
            this.tpAdvanced.Controls.Add( this.label10 );
            this.tpAdvanced.Controls.Add( this.cbFunctionWDR );
            this.tpAdvanced.Controls.Add( this.label9 );
            this.tpAdvanced.Controls.Add( this.cbFunctionIR );
            this.tpAdvanced.Controls.Add( this.label7 );
            this.tpAdvanced.Controls.Add( this.panel3 );
            this.tpAdvanced.Controls.Add( this.panel4 );
            this.tpAdvanced.Controls.Add( this.label8 );
            this.tpAdvanced.Controls.Add( this.label6 );
            this.tpAdvanced.Controls.Add( this.cbImageRotate );
            this.tpAdvanced.Controls.Add( this.label5 );
            resources.ApplyResources( this.tpAdvanced, "tpAdvanced" );
            this.tpAdvanced.Name = "tpAdvanced";
            // 
            // checkBoxBLC
            // 
            resources.ApplyResources( this.checkBoxBLC, "checkBoxBLC" );
            this.checkBoxBLC.Name = "checkBoxBLC";
            this.checkBoxBLC.UseVisualStyleBackColor = true;
            // 
            // label11
            // 
            resources.ApplyResources( this.label11, "label11" );
            this.label11.Name = "label11";
            // 
            // cbFunction3DNR
            // 
            this.cbFunction3DNR.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFunction3DNR.FormattingEnabled = true;
            this.cbFunction3DNR.Items.AddRange( new object[] {
                resources.GetString( "cbFunction3DNR.Items" ),
                resources.GetString( "cbFunction3DNR.Items1" ),
                resources.GetString( "cbFunction3DNR.Items2" ),
                resources.GetString( "cbFunction3DNR.Items3" ),
                resources.GetString( "cbFunction3DNR.Items4" ),
                resources.GetString( "cbFunction3DNR.Items5" ),
                resources.GetString( "cbFunction3DNR.Items6" ),
                resources.GetString( "cbFunction3DNR.Items7" )} );
            resources.ApplyResources( this.cbFunction3DNR, "cbFunction3DNR" );
            this.cbFunction3DNR.Name = "cbFunction3DNR";
            // 
            // label10
            // 
            resources.ApplyResources( this.label10, "label10" );
            this.label10.Name = "label10";
            // 
            // cbFunctionWDR
            // 
            this.cbFunctionWDR.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFunctionWDR.FormattingEnabled = true;
            this.cbFunctionWDR.Items.AddRange( new object[] {
                resources.GetString( "cbFunctionWDR.Items" ),
                resources.GetString( "cbFunctionWDR.Items1" ),
                resources.GetString( "cbFunctionWDR.Items2" ),
                resources.GetString( "cbFunctionWDR.Items3" )} );
            resources.ApplyResources( this.cbFunctionWDR, "cbFunctionWDR" );
            this.cbFunctionWDR.Name = "cbFunctionWDR";
            // 
            // label9
            // 
            resources.ApplyResources( this.label9, "label9" );
            this.label9.Name = "label9";
            // 
            // cbFunctionIR
            // 
            this.cbFunctionIR.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFunctionIR.FormattingEnabled = true;
            resources.ApplyResources( this.cbFunctionIR, "cbFunctionIR" );
            this.cbFunctionIR.Name = "cbFunctionIR";
            // 
            // label7
            // 
            resources.ApplyResources( this.label7, "label7" );
            this.label7.Name = "label7";
            // 
            // panel3
            // 
            resources.ApplyResources( this.panel3, "panel3" );
            this.panel3.Controls.Add( this.lbWbRed );
            this.panel3.Controls.Add( this.lbBGainVal );
            this.panel3.Controls.Add( this.trackBlueGain );
            this.panel3.Controls.Add( this.lbWbBlue );
            this.panel3.Controls.Add( this.rbWhiteBalATW );
            this.panel3.Controls.Add( this.lbRGainVal );
            this.panel3.Controls.Add( this.trackRedGain );
            this.panel3.Controls.Add( this.rbWhiteBalManual );
            this.panel3.Controls.Add( this.rbWhiteBalAuto );
            this.panel3.Name = "panel3";
            // 
            // lbWbRed
            // 
            resources.ApplyResources( this.lbWbRed, "lbWbRed" );
            this.lbWbRed.Name = "lbWbRed";
            // 
            // lbBGainVal
            // 
            resources.ApplyResources( this.lbBGainVal, "lbBGainVal" );
            this.lbBGainVal.Name = "lbBGainVal";
            // 
            // trackBlueGain
            // 
            resources.ApplyResources( this.trackBlueGain, "trackBlueGain" );
            this.trackBlueGain.Name = "trackBlueGain";
            this.trackBlueGain.TabStop = false;
            this.trackBlueGain.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackBlueGain.ValueChanged += new System.EventHandler( this.trackBlueGain_ValueChanged );
            // 
            // lbWbBlue
            // 
            resources.ApplyResources( this.lbWbBlue, "lbWbBlue" );
            this.lbWbBlue.Name = "lbWbBlue";
            // 
            // rbWhiteBalATW
            // 
            resources.ApplyResources( this.rbWhiteBalATW, "rbWhiteBalATW" );
            this.rbWhiteBalATW.Name = "rbWhiteBalATW";
            this.rbWhiteBalATW.TabStop = true;
            this.rbWhiteBalATW.UseVisualStyleBackColor = true;
            this.rbWhiteBalATW.Click += new System.EventHandler( this.rbWhiteBalans_Click );
            // 
            // lbRGainVal
            // 
            resources.ApplyResources( this.lbRGainVal, "lbRGainVal" );
            this.lbRGainVal.Name = "lbRGainVal";
            // 
            // trackRedGain
            // 
            resources.ApplyResources( this.trackRedGain, "trackRedGain" );
            this.trackRedGain.BackColor = System.Drawing.SystemColors.Control;
            this.trackRedGain.Maximum = 11;
            this.trackRedGain.Minimum = 1;
            this.trackRedGain.Name = "trackRedGain";
            this.trackRedGain.TabStop = false;
            this.trackRedGain.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackRedGain.Value = 1;
            this.trackRedGain.ValueChanged += new System.EventHandler( this.trackRedGain_ValueChanged );
            // 
            // rbWhiteBalManual
            // 
            resources.ApplyResources( this.rbWhiteBalManual, "rbWhiteBalManual" );
            this.rbWhiteBalManual.Name = "rbWhiteBalManual";
            this.rbWhiteBalManual.TabStop = true;
            this.rbWhiteBalManual.UseVisualStyleBackColor = true;
            this.rbWhiteBalManual.Click += new System.EventHandler( this.rbWhiteBalans_Click );
            // 
            // rbWhiteBalAuto
            // 
            resources.ApplyResources( this.rbWhiteBalAuto, "rbWhiteBalAuto" );
            this.rbWhiteBalAuto.Name = "rbWhiteBalAuto";
            this.rbWhiteBalAuto.TabStop = true;
            this.rbWhiteBalAuto.UseVisualStyleBackColor = true;
            this.rbWhiteBalAuto.Click += new System.EventHandler( this.rbWhiteBalans_Click );
            // 
            // panel4
            // 
            resources.ApplyResources( this.panel4, "panel4" );
            this.panel4.Controls.Add( this.lblExposAutoShutMinSpeed );
            this.panel4.Controls.Add( this.trackExposAutoShutMinSpeed );
            this.panel4.Controls.Add( this.label4 );
            this.panel4.Controls.Add( this.rbExposAutoShut );
            this.panel4.Controls.Add( this.lblExposAutoIrisMinSpeed );
            this.panel4.Controls.Add( this.trackExposAutoIrisMinSpeed );
            this.panel4.Controls.Add( this.label13 );
            this.panel4.Controls.Add( this.lblExposFixShut );
            this.panel4.Controls.Add( this.lblExposShutPriority );
            this.panel4.Controls.Add( this.trackExposFixShut );
            this.panel4.Controls.Add( this.trackExposShutPriority );
            this.panel4.Controls.Add( this.rbExposFixShut );
            this.panel4.Controls.Add( this.rbExposShutPriority );
            this.panel4.Controls.Add( this.rbExposAutoIris );
            this.panel4.Name = "panel4";
            // 
            // lblExposAutoShutMinSpeed
            // 
            resources.ApplyResources( this.lblExposAutoShutMinSpeed, "lblExposAutoShutMinSpeed" );
            this.lblExposAutoShutMinSpeed.Name = "lblExposAutoShutMinSpeed";
            // 
            // trackExposAutoShutMinSpeed
            // 
            resources.ApplyResources( this.trackExposAutoShutMinSpeed, "trackExposAutoShutMinSpeed" );
            this.trackExposAutoShutMinSpeed.BackColor = System.Drawing.SystemColors.Control;
            this.trackExposAutoShutMinSpeed.LargeChange = 1;
            this.trackExposAutoShutMinSpeed.Maximum = 6;
            this.trackExposAutoShutMinSpeed.Minimum = 1;
            this.trackExposAutoShutMinSpeed.Name = "trackExposAutoShutMinSpeed";
            this.trackExposAutoShutMinSpeed.TabStop = false;
            this.trackExposAutoShutMinSpeed.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackExposAutoShutMinSpeed.Value = 1;
            this.trackExposAutoShutMinSpeed.ValueChanged += new System.EventHandler( this.trackExposAutoShutMinSpeed_ValueChanged );
            // 
            // label4
            // 
            resources.ApplyResources( this.label4, "label4" );
            this.label4.Name = "label4";
            // 
            // rbExposAutoShut
            // 
            resources.ApplyResources( this.rbExposAutoShut, "rbExposAutoShut" );
            this.rbExposAutoShut.Name = "rbExposAutoShut";
            this.rbExposAutoShut.TabStop = true;
            this.rbExposAutoShut.UseVisualStyleBackColor = true;
            this.rbExposAutoShut.Click += new System.EventHandler( this.rbExposuse_CheckedChanged );
            // 
            // lblExposAutoIrisMinSpeed
            // 
            resources.ApplyResources( this.lblExposAutoIrisMinSpeed, "lblExposAutoIrisMinSpeed" );
            this.lblExposAutoIrisMinSpeed.Name = "lblExposAutoIrisMinSpeed";
            // 
            // trackExposAutoIrisMinSpeed
            // 
            resources.ApplyResources( this.trackExposAutoIrisMinSpeed, "trackExposAutoIrisMinSpeed" );
            this.trackExposAutoIrisMinSpeed.BackColor = System.Drawing.SystemColors.Control;
            this.trackExposAutoIrisMinSpeed.LargeChange = 1;
            this.trackExposAutoIrisMinSpeed.Maximum = 6;
            this.trackExposAutoIrisMinSpeed.Minimum = 1;
            this.trackExposAutoIrisMinSpeed.Name = "trackExposAutoIrisMinSpeed";
            this.trackExposAutoIrisMinSpeed.TabStop = false;
            this.trackExposAutoIrisMinSpeed.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackExposAutoIrisMinSpeed.Value = 1;
            this.trackExposAutoIrisMinSpeed.ValueChanged += new System.EventHandler( this.trackExposAutoIrisMinSpeed_ValueChanged );
            // 
            // label13
            // 
            resources.ApplyResources( this.label13, "label13" );
            this.label13.Name = "label13";
            // 
            // lblExposFixShut
            // 
            resources.ApplyResources( this.lblExposFixShut, "lblExposFixShut" );
            this.lblExposFixShut.Name = "lblExposFixShut";
            // 
            // lblExposShutPriority
            // 
            resources.ApplyResources( this.lblExposShutPriority, "lblExposShutPriority" );
            this.lblExposShutPriority.Name = "lblExposShutPriority";
            // 
            // trackExposFixShut
            // 
            resources.ApplyResources( this.trackExposFixShut, "trackExposFixShut" );
            this.trackExposFixShut.BackColor = System.Drawing.SystemColors.Control;
            this.trackExposFixShut.LargeChange = 1;
            this.trackExposFixShut.Maximum = 16;
            this.trackExposFixShut.Minimum = 1;
            this.trackExposFixShut.Name = "trackExposFixShut";
            this.trackExposFixShut.TabStop = false;
            this.trackExposFixShut.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackExposFixShut.Value = 1;
            this.trackExposFixShut.ValueChanged += new System.EventHandler( this.trackExposFixShut_ValueChanged );
            // 
            // trackExposShutPriority
            // 
            resources.ApplyResources( this.trackExposShutPriority, "trackExposShutPriority" );
            this.trackExposShutPriority.BackColor = System.Drawing.SystemColors.Control;
            this.trackExposShutPriority.LargeChange = 1;
            this.trackExposShutPriority.Maximum = 15;
            this.trackExposShutPriority.Minimum = 1;
            this.trackExposShutPriority.Name = "trackExposShutPriority";
            this.trackExposShutPriority.TabStop = false;
            this.trackExposShutPriority.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackExposShutPriority.Value = 1;
            this.trackExposShutPriority.ValueChanged += new System.EventHandler( this.trackExposShutPriority_ValueChanged );
            // 
            // rbExposFixShut
            // 
            resources.ApplyResources( this.rbExposFixShut, "rbExposFixShut" );
            this.rbExposFixShut.Name = "rbExposFixShut";
            this.rbExposFixShut.TabStop = true;
            this.rbExposFixShut.UseVisualStyleBackColor = true;
            this.rbExposFixShut.Click += new System.EventHandler( this.rbExposuse_CheckedChanged );
            // 
            // rbExposShutPriority
            // 
            resources.ApplyResources( this.rbExposShutPriority, "rbExposShutPriority" );
            this.rbExposShutPriority.Name = "rbExposShutPriority";
            this.rbExposShutPriority.TabStop = true;
            this.rbExposShutPriority.UseVisualStyleBackColor = true;
            this.rbExposShutPriority.Click += new System.EventHandler( this.rbExposuse_CheckedChanged );
            // 
            // rbExposAutoIris
            // 
            resources.ApplyResources( this.rbExposAutoIris, "rbExposAutoIris" );
            this.rbExposAutoIris.Name = "rbExposAutoIris";
            this.rbExposAutoIris.TabStop = true;
            this.rbExposAutoIris.UseVisualStyleBackColor = true;
            this.rbExposAutoIris.Click += new System.EventHandler( this.rbExposuse_CheckedChanged );
            // 
            // label8
            // 
            resources.ApplyResources( this.label8, "label8" );
            this.label8.Name = "label8";
            // 
            // label6
            // 
            resources.ApplyResources( this.label6, "label6" );
            this.label6.Name = "label6";
            // 
            // cbImageRotate
            // 
            this.cbImageRotate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbImageRotate.FormattingEnabled = true;
            this.cbImageRotate.Items.AddRange( new object[] {
                resources.GetString( "cbImageRotate.Items" ),
                resources.GetString( "cbImageRotate.Items1" ),
                resources.GetString( "cbImageRotate.Items2" ),
                resources.GetString( "cbImageRotate.Items3" ),
                resources.GetString( "cbImageRotate.Items4" ),
                resources.GetString( "cbImageRotate.Items5" )} );
            resources.ApplyResources( this.cbImageRotate, "cbImageRotate" );
            this.cbImageRotate.Name = "cbImageRotate";
            this.cbImageRotate.SelectedIndexChanged += new System.EventHandler( this.cbImageRotate_SelectedIndexChanged );
            // 
            // label5
            // 
            resources.ApplyResources( this.label5, "label5" );
            this.label5.Name = "label5";
            // 
            // btDefaultVideoSettings
            // 
            resources.ApplyResources( this.btDefaultVideoSettings, "btDefaultVideoSettings" );
            this.btDefaultVideoSettings.Name = "btDefaultVideoSettings";
            this.btDefaultVideoSettings.UseVisualStyleBackColor = true;
            this.btDefaultVideoSettings.Click += new System.EventHandler( this.btDefaultVideoSettings_Click );
            // 
            // VideoSetForm_bw20120628NSA
            // 
            this.AcceptButton = this.btOk;
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add( this.tcVideoSettings );
            this.Controls.Add( this.btCancel );
            this.Controls.Add( this.btOk );
            this.Controls.Add( this.btDefaultVideoSettings );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VideoSetForm_bw20120628NSA";
            this.Load += new System.EventHandler( this.VideoSetForm_Load );
            this.tcVideoSettings.ResumeLayout( false );
            this.tpBaseVideo.ResumeLayout( false );
            this.groupBox2.ResumeLayout( false );
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout( false );
            this.gbScaleSettings.ResumeLayout( false );
            this.gbScaleSettings.PerformLayout();
            this.gbVideoStreamSettings.ResumeLayout( false );
            this.gbVideoStreamSettings.PerformLayout();
            this.tpAdvanced.ResumeLayout( false );
            this.tpAdvanced.PerformLayout();
            this.panel3.ResumeLayout( false );
            this.panel3.PerformLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.trackBlueGain ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.trackRedGain ) ).EndInit();
            this.panel4.ResumeLayout( false );
            this.panel4.PerformLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.trackExposAutoShutMinSpeed ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.trackExposAutoIrisMinSpeed ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.trackExposFixShut ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.trackExposShutPriority ) ).EndInit();
            this.ResumeLayout( false );
        }

        #endregion

        private System.Windows.Forms.Button btOk;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.TabControl tcVideoSettings;
        private System.Windows.Forms.TabPage tpAdvanced;
        private System.Windows.Forms.ComboBox cbImageRotate;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.RadioButton rbExposFixShut;
        private System.Windows.Forms.RadioButton rbExposShutPriority;
        private System.Windows.Forms.RadioButton rbExposAutoIris;
        private System.Windows.Forms.TrackBar trackExposShutPriority;
        private System.Windows.Forms.TrackBar trackExposFixShut;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.TrackBar trackRedGain;
        private System.Windows.Forms.RadioButton rbWhiteBalManual;
        private System.Windows.Forms.RadioButton rbWhiteBalAuto;
        private System.Windows.Forms.ComboBox cbFunctionIR;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox cbFunction3DNR;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ComboBox cbFunctionWDR;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label lblExposFixShut;
        private System.Windows.Forms.Label lblExposShutPriority;
        private System.Windows.Forms.CheckBox checkBoxBLC;
        private System.Windows.Forms.Label lbRGainVal;
        private System.Windows.Forms.RadioButton rbWhiteBalATW;
        private System.Windows.Forms.Label lbWbBlue;
        private System.Windows.Forms.TrackBar trackBlueGain;
        private System.Windows.Forms.Label lbBGainVal;
        private System.Windows.Forms.Label lbWbRed;
        private System.Windows.Forms.Label lblExposAutoIrisMinSpeed;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label lblExposAutoShutMinSpeed;
        private System.Windows.Forms.TrackBar trackExposAutoShutMinSpeed;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.RadioButton rbExposAutoShut;
        private System.Windows.Forms.TrackBar trackExposAutoIrisMinSpeed;
        private System.Windows.Forms.TabPage tpBaseVideo;
        private AudioSettings audioSettings1;
        private System.Windows.Forms.GroupBox gbScaleSettings;
        private System.Windows.Forms.RadioButton rbField;
        private System.Windows.Forms.RadioButton rbCrop;
        private System.Windows.Forms.GroupBox gbVideoStreamSettings;
        private System.Windows.Forms.RadioButton rbVideoNotDisplay;
        private System.Windows.Forms.RadioButton rbVideoAlwaysDisplay;
        private System.Windows.Forms.Button btDefaultVideoSettings;
        private Peldatro.Camera.ProfileSettings profileSettings1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rbRtspTcp;
        private System.Windows.Forms.RadioButton rbRtspUdp;
        private System.Windows.Forms.RadioButton rbHttp;
    }
}
