namespace Peldatro.BSeries
{
    partial class BSeriesVideoSettingsForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BSeriesVideoSettingsForm));
            this.iFrameRateLabel = new System.Windows.Forms.Label();
            this.qualityLabel = new System.Windows.Forms.Label();
            this.bitrateLabel = new System.Windows.Forms.Label();
            this.frameRateLabel = new System.Windows.Forms.Label();
            this.rateControlComboBox = new System.Windows.Forms.ComboBox();
            this.rateControlLabel = new System.Windows.Forms.Label();
            this.defaultButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.videoSettingsTabControl = new System.Windows.Forms.TabControl();
            this.baseVideoTabPage = new System.Windows.Forms.TabPage();
            this.videoSettingsGroupBox = new System.Windows.Forms.GroupBox();
            this.videoSettingsFLP = new System.Windows.Forms.FlowLayoutPanel();
            this.videoFormatPanel = new System.Windows.Forms.Panel();
            this.videoFormatComboBox = new System.Windows.Forms.ComboBox();
            this.videoFormatLabel = new System.Windows.Forms.Label();
            this.h264ProfilePanel = new System.Windows.Forms.Panel();
            this.h264ProfileComboBox = new System.Windows.Forms.ComboBox();
            this.h264ProfileLabel = new System.Windows.Forms.Label();
            this.resolutionPanel = new System.Windows.Forms.Panel();
            this.resolutionComboBox = new System.Windows.Forms.ComboBox();
            this.resolutionLabel = new System.Windows.Forms.Label();
            this.frameRatePanel = new System.Windows.Forms.Panel();
            this.frameRateNUD = new System.Windows.Forms.NumericUpDown();
            this.iFrameRatePanel = new System.Windows.Forms.Panel();
            this.iFrameRateNUD = new System.Windows.Forms.NumericUpDown();
            this.rateControlPanel = new System.Windows.Forms.Panel();
            this.bitratePanel = new System.Windows.Forms.Panel();
            this.videoBitrateNUD = new System.Windows.Forms.NumericUpDown();
            this.qualityPanel = new System.Windows.Forms.Panel();
            this.qualityComboBox = new System.Windows.Forms.ComboBox();
            this.deviationPanel = new System.Windows.Forms.Panel();
            this.deviationComboBox = new System.Windows.Forms.ComboBox();
            this.deviationLabel = new System.Windows.Forms.Label();
            this.encoderModePanel = new System.Windows.Forms.Panel();
            this.encoderModeComboBox = new System.Windows.Forms.ComboBox();
            this.encoderModeLabel = new System.Windows.Forms.Label();
            this.profilePanel = new System.Windows.Forms.Panel();
            this.profileLabel = new System.Windows.Forms.Label();
            this.profileComboBox = new System.Windows.Forms.ComboBox();
            this.tvSystemPanel = new System.Windows.Forms.Panel();
            this.tvSystemLabel = new System.Windows.Forms.Label();
            this.tvSystemComboBox = new System.Windows.Forms.ComboBox();
            this.aditionalTabPage = new System.Windows.Forms.TabPage();
            this.audioSettingsGroupBox = new System.Windows.Forms.GroupBox();

            this.audioSettingsFLP = new System.Windows.Forms.FlowLayoutPanel();

            this.audioOnPanel = new System.Windows.Forms.Panel();
            this.audioOnLabel = new System.Windows.Forms.Label();
            this.audioOnCheckBox = new System.Windows.Forms.CheckBox();
            this.sourcePanel = new System.Windows.Forms.Panel();
            this.sourceComboBox = new System.Windows.Forms.ComboBox();
            this.sourceLabel = new System.Windows.Forms.Label();
            this.audioFormatPanel = new System.Windows.Forms.Panel();
            this.audioFormatComboBox = new System.Windows.Forms.ComboBox();
            this.audioFormatLabel = new System.Windows.Forms.Label();
            this.samplingRatePanel = new System.Windows.Forms.Panel();
            this.samplingRateComboBox = new System.Windows.Forms.ComboBox();
            this.samplingRateLabel = new System.Windows.Forms.Label();
            this.audioBitratePanel = new System.Windows.Forms.Panel();
            this.audioBitrateComboBox = new System.Windows.Forms.ComboBox();
            this.audioBitrateLabel = new System.Windows.Forms.Label();
            this.audioInVolumePanel = new System.Windows.Forms.Panel();
            this.audioInVolumeNUD = new System.Windows.Forms.NumericUpDown();
            this.audioInVolumeLabel = new System.Windows.Forms.Label();
            this.audioOutVolumePanel = new System.Windows.Forms.Panel();
            this.audioOutVolumeNUD = new System.Windows.Forms.NumericUpDown();
            this.audioOutVolumeLabel = new System.Windows.Forms.Label();
            this.talkInVolumePanel = new System.Windows.Forms.Panel();
            this.talkInVolumeNUD = new System.Windows.Forms.NumericUpDown();
            this.talkInVolumeLabel = new System.Windows.Forms.Label();
            this.talkOutVolumePanel = new System.Windows.Forms.Panel();
            this.talkOutVolumeNUD = new System.Windows.Forms.NumericUpDown();
            this.talkOutVolumeLabel = new System.Windows.Forms.Label();

            this.watcherTabPage = new System.Windows.Forms.TabPage();
            this.watcherTLP = new System.Windows.Forms.TableLayoutPanel();
            this.washerActiveComboBox = new System.Windows.Forms.CheckBox();
            this.washerOptionsPanel = new System.Windows.Forms.TableLayoutPanel();
            this.washerGroupBox = new System.Windows.Forms.GroupBox();
            this.washerTLP = new System.Windows.Forms.TableLayoutPanel();
            this.washerIntervalNUD = new System.Windows.Forms.NumericUpDown();
            this.washerNumberNUD = new System.Windows.Forms.NumericUpDown();
            this.washerDurationNUD = new System.Windows.Forms.NumericUpDown();
            this.washerDelayNUD = new System.Windows.Forms.NumericUpDown();
            this.washerDelayLabel = new System.Windows.Forms.Label();
            this.washerDurationLabel = new System.Windows.Forms.Label();
            this.washerNumberLabel = new System.Windows.Forms.Label();
            this.washerIntervalLabel = new System.Windows.Forms.Label();
            this.presetTLP = new System.Windows.Forms.TableLayoutPanel();
            this.presetComboBox = new System.Windows.Forms.ComboBox();
            this.presetLabel = new System.Windows.Forms.Label();
            this.wiperGroupBox = new System.Windows.Forms.GroupBox();
            this.wiperTLP = new System.Windows.Forms.TableLayoutPanel();
            this.wiperDurationLabel = new System.Windows.Forms.Label();
            this.wiperDurationNUD = new System.Windows.Forms.NumericUpDown();
            this.wiperDelayNUD = new System.Windows.Forms.NumericUpDown();
            this.wiperDelayLabel = new System.Windows.Forms.Label();
            this.outputContactsTabPage = new System.Windows.Forms.TabPage();
            this.outputContactThreeGroupBox = new System.Windows.Forms.GroupBox();
            this.outputContactThreeOCC = new Peldatro.BSeries.OutputContactControl();
            this.outputContactTwoGroupBox = new System.Windows.Forms.GroupBox();
            this.outputContactTwoOCC = new Peldatro.BSeries.OutputContactControl();
            this.outputContactOneGroupBox = new System.Windows.Forms.GroupBox();
            this.outputContactOneOCC = new Peldatro.BSeries.OutputContactControl();
            this.videoSettingsTabControl.SuspendLayout();
            this.baseVideoTabPage.SuspendLayout();
            this.videoSettingsGroupBox.SuspendLayout();
            this.videoSettingsFLP.SuspendLayout();
            this.videoFormatPanel.SuspendLayout();
            this.h264ProfilePanel.SuspendLayout();
            this.resolutionPanel.SuspendLayout();
            this.frameRatePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.frameRateNUD)).BeginInit();
            this.iFrameRatePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iFrameRateNUD)).BeginInit();
            this.rateControlPanel.SuspendLayout();
            this.bitratePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.videoBitrateNUD)).BeginInit();
            this.qualityPanel.SuspendLayout();
            this.deviationPanel.SuspendLayout();
            this.encoderModePanel.SuspendLayout();
            this.profilePanel.SuspendLayout();
            this.tvSystemPanel.SuspendLayout();
            this.aditionalTabPage.SuspendLayout();
            this.audioSettingsGroupBox.SuspendLayout();
            this.audioSettingsFLP.SuspendLayout();
            this.audioOnPanel.SuspendLayout();
            this.sourcePanel.SuspendLayout();
            this.audioFormatPanel.SuspendLayout();
            this.samplingRatePanel.SuspendLayout();
            this.audioBitratePanel.SuspendLayout();
            this.audioInVolumePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.audioInVolumeNUD)).BeginInit();
            this.audioOutVolumePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.audioOutVolumeNUD)).BeginInit();
            this.talkInVolumePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.talkInVolumeNUD)).BeginInit();
            this.talkOutVolumePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.talkOutVolumeNUD)).BeginInit();
            this.watcherTabPage.SuspendLayout();
            this.watcherTLP.SuspendLayout();
            this.washerOptionsPanel.SuspendLayout();
            this.washerGroupBox.SuspendLayout();
            this.washerTLP.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.washerIntervalNUD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.washerNumberNUD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.washerDurationNUD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.washerDelayNUD)).BeginInit();
            this.presetTLP.SuspendLayout();
            this.wiperGroupBox.SuspendLayout();
            this.wiperTLP.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.wiperDurationNUD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.wiperDelayNUD)).BeginInit();
            this.outputContactsTabPage.SuspendLayout();
            this.outputContactThreeGroupBox.SuspendLayout();
            this.outputContactTwoGroupBox.SuspendLayout();
            this.outputContactOneGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // iFrameRateLabel
            // 
            resources.ApplyResources(this.iFrameRateLabel, "iFrameRateLabel");
            this.iFrameRateLabel.Name = "iFrameRateLabel";
            // 
            // qualityLabel
            // 
            resources.ApplyResources(this.qualityLabel, "qualityLabel");
            this.qualityLabel.Name = "qualityLabel";
            // 
            // bitrateLabel
            // 
            resources.ApplyResources(this.bitrateLabel, "bitrateLabel");
            this.bitrateLabel.Name = "bitrateLabel";
            // 
            // frameRateLabel
            // 
            resources.ApplyResources(this.frameRateLabel, "frameRateLabel");
            this.frameRateLabel.Name = "frameRateLabel";
            // 
            // rateControlComboBox
            // 
            this.rateControlComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.rateControlComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.rateControlComboBox, "rateControlComboBox");
            this.rateControlComboBox.Name = "rateControlComboBox";
            this.rateControlComboBox.SelectedIndexChanged += new System.EventHandler(this.rateControlComboBox_SelectionChange);
            // 
            // rateControlLabel
            // 
            resources.ApplyResources(this.rateControlLabel, "rateControlLabel");
            this.rateControlLabel.Name = "rateControlLabel";
            // 
            // defaultButton
            // 
            resources.ApplyResources(this.defaultButton, "defaultButton");
            this.defaultButton.Name = "defaultButton";
            this.defaultButton.UseVisualStyleBackColor = true;
            this.defaultButton.Click += new System.EventHandler(this.defaultButton_Click);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // videoSettingsTabControl
            // 
            resources.ApplyResources(this.videoSettingsTabControl, "videoSettingsTabControl");
            this.videoSettingsTabControl.Controls.Add(this.baseVideoTabPage);
            this.videoSettingsTabControl.Controls.Add(this.aditionalTabPage);
            this.videoSettingsTabControl.Controls.Add(this.watcherTabPage);
            this.videoSettingsTabControl.Controls.Add(this.outputContactsTabPage);
            this.videoSettingsTabControl.Name = "videoSettingsTabControl";
            this.videoSettingsTabControl.SelectedIndex = 0;
            this.videoSettingsTabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.videoSettingsTabControl_Selected);
            this.videoSettingsTabControl.Deselected += new System.Windows.Forms.TabControlEventHandler(this.videoSettingsTabControl_Deselected);
            // 
            // baseVideoTabPage
            // 
            this.baseVideoTabPage.Controls.Add(this.videoSettingsGroupBox);
            this.baseVideoTabPage.Controls.Add(this.profilePanel);
            this.baseVideoTabPage.Controls.Add(this.tvSystemPanel);
            resources.ApplyResources(this.baseVideoTabPage, "baseVideoTabPage");
            this.baseVideoTabPage.Name = "baseVideoTabPage";
            this.baseVideoTabPage.UseVisualStyleBackColor = true;
            // 
            // videoSettingsGroupBox
            // 
            resources.ApplyResources(this.videoSettingsGroupBox, "videoSettingsGroupBox");
            this.videoSettingsGroupBox.Controls.Add(this.videoSettingsFLP);
            this.videoSettingsGroupBox.Name = "videoSettingsGroupBox";
            this.videoSettingsGroupBox.TabStop = false;
            // 
            // videoSettingsFLP
            // 
            resources.ApplyResources(this.videoSettingsFLP, "videoSettingsFLP");
            this.videoSettingsFLP.Controls.Add(this.videoFormatPanel);
            this.videoSettingsFLP.Controls.Add(this.h264ProfilePanel);
            this.videoSettingsFLP.Controls.Add(this.resolutionPanel);
            this.videoSettingsFLP.Controls.Add(this.frameRatePanel);
            this.videoSettingsFLP.Controls.Add(this.iFrameRatePanel);
            this.videoSettingsFLP.Controls.Add(this.rateControlPanel);
            this.videoSettingsFLP.Controls.Add(this.bitratePanel);
            this.videoSettingsFLP.Controls.Add(this.qualityPanel);
            this.videoSettingsFLP.Controls.Add(this.deviationPanel);
            this.videoSettingsFLP.Controls.Add(this.encoderModePanel);
            this.videoSettingsFLP.Name = "videoSettingsFLP";
            // 
            // videoFormatPanel
            // 
            resources.ApplyResources(this.videoFormatPanel, "videoFormatPanel");
            this.videoFormatPanel.Controls.Add(this.videoFormatComboBox);
            this.videoFormatPanel.Controls.Add(this.videoFormatLabel);
            this.videoFormatPanel.Name = "videoFormatPanel";
            // 
            // videoFormatComboBox
            // 
            this.videoFormatComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.videoFormatComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.videoFormatComboBox, "videoFormatComboBox");
            this.videoFormatComboBox.Name = "videoFormatComboBox";
            this.videoFormatComboBox.SelectedIndexChanged += new System.EventHandler(this.videoFormatComboBox_SelectionChange);
            // 
            // videoFormatLabel
            // 
            resources.ApplyResources(this.videoFormatLabel, "videoFormatLabel");
            this.videoFormatLabel.Name = "videoFormatLabel";
            // 
            // h264ProfilePanel
            // 
            resources.ApplyResources(this.h264ProfilePanel, "h264ProfilePanel");
            this.h264ProfilePanel.Controls.Add(this.h264ProfileComboBox);
            this.h264ProfilePanel.Controls.Add(this.h264ProfileLabel);
            this.h264ProfilePanel.Name = "h264ProfilePanel";
            // 
            // h264ProfileComboBox
            // 
            this.h264ProfileComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.h264ProfileComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.h264ProfileComboBox, "h264ProfileComboBox");
            this.h264ProfileComboBox.Name = "h264ProfileComboBox";
            // 
            // h264ProfileLabel
            // 
            resources.ApplyResources(this.h264ProfileLabel, "h264ProfileLabel");
            this.h264ProfileLabel.Name = "h264ProfileLabel";
            // 
            // resolutionPanel
            // 
            resources.ApplyResources(this.resolutionPanel, "resolutionPanel");
            this.resolutionPanel.Controls.Add(this.resolutionComboBox);
            this.resolutionPanel.Controls.Add(this.resolutionLabel);
            this.resolutionPanel.Name = "resolutionPanel";
            // 
            // resolutionComboBox
            // 
            this.resolutionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.resolutionComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.resolutionComboBox, "resolutionComboBox");
            this.resolutionComboBox.Name = "resolutionComboBox";
            this.resolutionComboBox.SelectedIndexChanged += new System.EventHandler(this.resolutionComboBox_SelectionChange);
            // 
            // resolutionLabel
            // 
            resources.ApplyResources(this.resolutionLabel, "resolutionLabel");
            this.resolutionLabel.Name = "resolutionLabel";
            // 
            // frameRatePanel
            // 
            resources.ApplyResources(this.frameRatePanel, "frameRatePanel");
            this.frameRatePanel.Controls.Add(this.frameRateNUD);
            this.frameRatePanel.Controls.Add(this.frameRateLabel);
            this.frameRatePanel.Name = "frameRatePanel";
            // 
            // frameRateNUD
            // 
            resources.ApplyResources(this.frameRateNUD, "frameRateNUD");
            this.frameRateNUD.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.frameRateNUD.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.frameRateNUD.Name = "frameRateNUD";
            this.frameRateNUD.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.frameRateNUD.ValueChanged += new System.EventHandler(this.frameRateNUD_ValueChanged);
            // 
            // iFrameRatePanel
            // 
            resources.ApplyResources(this.iFrameRatePanel, "iFrameRatePanel");
            this.iFrameRatePanel.Controls.Add(this.iFrameRateNUD);
            this.iFrameRatePanel.Controls.Add(this.iFrameRateLabel);
            this.iFrameRatePanel.Name = "iFrameRatePanel";
            // 
            // iFrameRateNUD
            // 
            resources.ApplyResources(this.iFrameRateNUD, "iFrameRateNUD");
            this.iFrameRateNUD.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.iFrameRateNUD.Name = "iFrameRateNUD";
            this.iFrameRateNUD.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.iFrameRateNUD.ValueChanged += new System.EventHandler(this.iFrameRateNUD_ValueChanged);
            // 
            // rateControlPanel
            // 
            resources.ApplyResources(this.rateControlPanel, "rateControlPanel");
            this.rateControlPanel.Controls.Add(this.rateControlComboBox);
            this.rateControlPanel.Controls.Add(this.rateControlLabel);
            this.rateControlPanel.Name = "rateControlPanel";
            // 
            // bitratePanel
            // 
            resources.ApplyResources(this.bitratePanel, "bitratePanel");
            this.bitratePanel.Controls.Add(this.videoBitrateNUD);
            this.bitratePanel.Controls.Add(this.bitrateLabel);
            this.bitratePanel.Name = "bitratePanel";
            // 
            // videoBitrateNUD
            // 
            resources.ApplyResources(this.videoBitrateNUD, "videoBitrateNUD");
            this.videoBitrateNUD.Maximum = new decimal(new int[] {
            163845,
            0,
            0,
            0});
            this.videoBitrateNUD.Minimum = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this.videoBitrateNUD.Name = "videoBitrateNUD";
            this.videoBitrateNUD.Value = new decimal(new int[] {
            32,
            0,
            0,
            0});
            this.videoBitrateNUD.ValueChanged += new System.EventHandler(this.videoBitrateNUD_ValueChanged);
            // 
            // qualityPanel
            // 
            resources.ApplyResources(this.qualityPanel, "qualityPanel");
            this.qualityPanel.Controls.Add(this.qualityComboBox);
            this.qualityPanel.Controls.Add(this.qualityLabel);
            this.qualityPanel.Name = "qualityPanel";
            // 
            // qualityComboBox
            // 
            this.qualityComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.qualityComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.qualityComboBox, "qualityComboBox");
            this.qualityComboBox.Name = "qualityComboBox";
            this.qualityComboBox.SelectedIndexChanged += new System.EventHandler(this.qualityComboBox_SelectionChange);
            // 
            // deviationPanel
            // 
            resources.ApplyResources(this.deviationPanel, "deviationPanel");
            this.deviationPanel.Controls.Add(this.deviationComboBox);
            this.deviationPanel.Controls.Add(this.deviationLabel);
            this.deviationPanel.Name = "deviationPanel";
            // 
            // deviationComboBox
            // 
            this.deviationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.deviationComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.deviationComboBox, "deviationComboBox");
            this.deviationComboBox.Name = "deviationComboBox";
            this.deviationComboBox.SelectedIndexChanged += new System.EventHandler(this.deviationComboBox_SelectionChange);
            // 
            // deviationLabel
            // 
            resources.ApplyResources(this.deviationLabel, "deviationLabel");
            this.deviationLabel.Name = "deviationLabel";
            // 
            // encoderModePanel
            // 
            resources.ApplyResources(this.encoderModePanel, "encoderModePanel");
            this.encoderModePanel.Controls.Add(this.encoderModeComboBox);
            this.encoderModePanel.Controls.Add(this.encoderModeLabel);
            this.encoderModePanel.Name = "encoderModePanel";
            // 
            // encoderModeComboBox
            // 
            this.encoderModeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.encoderModeComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.encoderModeComboBox, "encoderModeComboBox");
            this.encoderModeComboBox.Name = "encoderModeComboBox";
            this.encoderModeComboBox.SelectedIndexChanged += new System.EventHandler(this.encoderModeComboBox_SelectionChange);
            // 
            // encoderModeLabel
            // 
            resources.ApplyResources(this.encoderModeLabel, "encoderModeLabel");
            this.encoderModeLabel.Name = "encoderModeLabel";
            // 
            // profilePanel
            // 
            resources.ApplyResources(this.profilePanel, "profilePanel");
            this.profilePanel.Controls.Add(this.profileLabel);
            this.profilePanel.Controls.Add(this.profileComboBox);
            this.profilePanel.Name = "profilePanel";
            // 
            // profileLabel
            // 
            resources.ApplyResources(this.profileLabel, "profileLabel");
            this.profileLabel.Name = "profileLabel";
            // 
            // profileComboBox
            // 
            this.profileComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.profileComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.profileComboBox, "profileComboBox");
            this.profileComboBox.Name = "profileComboBox";
            this.profileComboBox.SelectedIndexChanged += new System.EventHandler(this.profileComboBox_SelectionChange);
            // 
            // tvSystemPanel
            // 
            resources.ApplyResources(this.tvSystemPanel, "tvSystemPanel");
            this.tvSystemPanel.Controls.Add(this.tvSystemLabel);
            this.tvSystemPanel.Controls.Add(this.tvSystemComboBox);
            this.tvSystemPanel.Name = "tvSystemPanel";
            // 
            // tvSystemLabel
            // 
            resources.ApplyResources(this.tvSystemLabel, "tvSystemLabel");
            this.tvSystemLabel.Name = "tvSystemLabel";
            // 
            // tvSystemComboBox
            // 
            this.tvSystemComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tvSystemComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.tvSystemComboBox, "tvSystemComboBox");
            this.tvSystemComboBox.Name = "tvSystemComboBox";
            this.tvSystemComboBox.SelectedIndexChanged += new System.EventHandler(this.tvSystemComboBox_SelectionChange);
            // 
            // aditionalTabPage
            // 
            this.aditionalTabPage.Controls.Add(this.audioSettingsGroupBox);
            resources.ApplyResources(this.aditionalTabPage, "aditionalTabPage");
            this.aditionalTabPage.Name = "aditionalTabPage";
            this.aditionalTabPage.UseVisualStyleBackColor = true;
            // 
            // audioSettingsGroupBox
            // 
            resources.ApplyResources(this.audioSettingsGroupBox, "audioSettingsGroupBox");
            this.audioSettingsGroupBox.Controls.Add(this.audioSettingsFLP);
            this.audioSettingsGroupBox.Name = "audioSettingsGroupBox";
            this.audioSettingsGroupBox.TabStop = false;
            // 
            // audioSettingsFLP
            // 
            resources.ApplyResources(this.audioSettingsFLP, "audioSettingsFLP");
            this.audioSettingsFLP.Controls.Add(this.audioOnPanel);
            this.audioSettingsFLP.Controls.Add(this.sourcePanel);
            this.audioSettingsFLP.Controls.Add(this.audioFormatPanel);
            this.audioSettingsFLP.Controls.Add(this.samplingRatePanel);
            this.audioSettingsFLP.Controls.Add(this.audioBitratePanel);
            this.audioSettingsFLP.Controls.Add(this.audioInVolumePanel);
            this.audioSettingsFLP.Controls.Add(this.audioOutVolumePanel);
            this.audioSettingsFLP.Controls.Add(this.talkInVolumePanel);
            this.audioSettingsFLP.Controls.Add(this.talkOutVolumePanel);
            this.audioSettingsFLP.Name = "audioSettingsFLP";
            // 
            // audioOnPanel
            // 
            resources.ApplyResources(this.audioOnPanel, "audioOnPanel");
            this.audioOnPanel.Controls.Add(this.audioOnLabel);
            this.audioOnPanel.Controls.Add(this.audioOnCheckBox);
            this.audioOnPanel.Name = "audioOnPanel";
            // 
            // audioOnLabel
            // 
            resources.ApplyResources(this.audioOnLabel, "audioOnLabel");
            this.audioOnLabel.Name = "audioOnLabel";
            // 
            // audioOnCheckBox
            // 
            resources.ApplyResources(this.audioOnCheckBox, "audioOnCheckBox");
            this.audioOnCheckBox.Name = "audioOnCheckBox";
            this.audioOnCheckBox.UseVisualStyleBackColor = true;
            this.audioOnCheckBox.CheckedChanged += new System.EventHandler(this.audioOnCheckBox_CheckedChanged);
            // 
            // sourcePanel
            // 
            resources.ApplyResources(this.sourcePanel, "sourcePanel");
            this.sourcePanel.Controls.Add(this.sourceComboBox);
            this.sourcePanel.Controls.Add(this.sourceLabel);
            this.sourcePanel.Name = "sourcePanel";
            // 
            // sourceComboBox
            // 
            this.sourceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.sourceComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.sourceComboBox, "sourceComboBox");
            this.sourceComboBox.Name = "sourceComboBox";
            this.sourceComboBox.SelectedIndexChanged += new System.EventHandler(this.sourceComboBox_SelectionChange);
            // 
            // sourceLabel
            // 
            resources.ApplyResources(this.sourceLabel, "sourceLabel");
            this.sourceLabel.Name = "sourceLabel";
            // 
            // audioFormatPanel
            // 
            resources.ApplyResources(this.audioFormatPanel, "audioFormatPanel");
            this.audioFormatPanel.Controls.Add(this.audioFormatComboBox);
            this.audioFormatPanel.Controls.Add(this.audioFormatLabel);
            this.audioFormatPanel.Name = "audioFormatPanel";
            // 
            // audioFormatComboBox
            // 
            this.audioFormatComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.audioFormatComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.audioFormatComboBox, "audioFormatComboBox");
            this.audioFormatComboBox.Name = "audioFormatComboBox";
            this.audioFormatComboBox.SelectedIndexChanged += new System.EventHandler(this.audioFormatComboBox_SelectionChange);
            // 
            // audioFormatLabel
            // 
            resources.ApplyResources(this.audioFormatLabel, "audioFormatLabel");
            this.audioFormatLabel.Name = "audioFormatLabel";
            // 
            // samplingRatePanel
            // 
            resources.ApplyResources(this.samplingRatePanel, "samplingRatePanel");
            this.samplingRatePanel.Controls.Add(this.samplingRateComboBox);
            this.samplingRatePanel.Controls.Add(this.samplingRateLabel);
            this.samplingRatePanel.Name = "samplingRatePanel";
            // 
            // samplingRateComboBox
            // 
            this.samplingRateComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.samplingRateComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.samplingRateComboBox, "samplingRateComboBox");
            this.samplingRateComboBox.Name = "samplingRateComboBox";
            this.samplingRateComboBox.SelectedIndexChanged += new System.EventHandler(this.samplingRateComboBox_SelectionChange);
            // 
            // samplingRateLabel
            // 
            resources.ApplyResources(this.samplingRateLabel, "samplingRateLabel");
            this.samplingRateLabel.Name = "samplingRateLabel";
            // 
            // audioBitratePanel
            // 
            resources.ApplyResources(this.audioBitratePanel, "audioBitratePanel");
            this.audioBitratePanel.Controls.Add(this.audioBitrateComboBox);
            this.audioBitratePanel.Controls.Add(this.audioBitrateLabel);
            this.audioBitratePanel.Name = "audioBitratePanel";
            // 
            // audioBitrateComboBox
            // 
            this.audioBitrateComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.audioBitrateComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.audioBitrateComboBox, "audioBitrateComboBox");
            this.audioBitrateComboBox.Name = "audioBitrateComboBox";
            this.audioBitrateComboBox.SelectedIndexChanged += new System.EventHandler(this.audioBitrateComboBox_SelectionChange);
            // 
            // audioBitrateLabel
            // 
            resources.ApplyResources(this.audioBitrateLabel, "audioBitrateLabel");
            this.audioBitrateLabel.Name = "audioBitrateLabel";
            // 
            // audioInVolumePanel
            // 
            resources.ApplyResources(this.audioInVolumePanel, "audioInVolumePanel");
            this.audioInVolumePanel.Controls.Add(this.audioInVolumeNUD);
            this.audioInVolumePanel.Controls.Add(this.audioInVolumeLabel);
            this.audioInVolumePanel.Name = "audioInVolumePanel";
            // 
            // audioInVolumeNUD
            // 
            resources.ApplyResources(this.audioInVolumeNUD, "audioInVolumeNUD");
            this.audioInVolumeNUD.Maximum = new decimal(new int[] {
            15,
            0,
            0,
            0});
            this.audioInVolumeNUD.Name = "audioInVolumeNUD";
            this.audioInVolumeNUD.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.audioInVolumeNUD.ValueChanged += new System.EventHandler(this.audioInVolumeNUD_ValueChanged);
            // 
            // audioInVolumeLabel
            // 
            resources.ApplyResources(this.audioInVolumeLabel, "audioInVolumeLabel");
            this.audioInVolumeLabel.Name = "audioInVolumeLabel";
            // 
            // audioOutVolumePanel
            // 
            resources.ApplyResources(this.audioOutVolumePanel, "audioOutVolumePanel");
            this.audioOutVolumePanel.Controls.Add(this.audioOutVolumeNUD);
            this.audioOutVolumePanel.Controls.Add(this.audioOutVolumeLabel);
            this.audioOutVolumePanel.Name = "audioOutVolumePanel";
            // 
            // audioOutVolumeNUD
            // 
            resources.ApplyResources(this.audioOutVolumeNUD, "audioOutVolumeNUD");
            this.audioOutVolumeNUD.Maximum = new decimal(new int[] {
            15,
            0,
            0,
            0});
            this.audioOutVolumeNUD.Name = "audioOutVolumeNUD";
            this.audioOutVolumeNUD.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.audioOutVolumeNUD.ValueChanged += new System.EventHandler(this.audioOutVolumeNUD_ValueChanged);
            // 
            // audioOutVolumeLabel
            // 
            resources.ApplyResources(this.audioOutVolumeLabel, "audioOutVolumeLabel");
            this.audioOutVolumeLabel.Name = "audioOutVolumeLabel";
            // 
            // talkInVolumePanel
            // 
            resources.ApplyResources(this.talkInVolumePanel, "talkInVolumePanel");
            this.talkInVolumePanel.Controls.Add(this.talkInVolumeNUD);
            this.talkInVolumePanel.Controls.Add(this.talkInVolumeLabel);
            this.talkInVolumePanel.Name = "talkInVolumePanel";
            // 
            // talkInVolumeNUD
            // 
            resources.ApplyResources(this.talkInVolumeNUD, "talkInVolumeNUD");
            this.talkInVolumeNUD.Maximum = new decimal(new int[] {
            15,
            0,
            0,
            0});
            this.talkInVolumeNUD.Name = "talkInVolumeNUD";
            this.talkInVolumeNUD.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.talkInVolumeNUD.ValueChanged += new System.EventHandler(this.talkInVolumeNUD_ValueChanged);
            // 
            // talkInVolumeLabel
            // 
            resources.ApplyResources(this.talkInVolumeLabel, "talkInVolumeLabel");
            this.talkInVolumeLabel.Name = "talkInVolumeLabel";
            // 
            // talkOutVolumePanel
            // 
            resources.ApplyResources(this.talkOutVolumePanel, "talkOutVolumePanel");
            this.talkOutVolumePanel.Controls.Add(this.talkOutVolumeNUD);
            this.talkOutVolumePanel.Controls.Add(this.talkOutVolumeLabel);
            this.talkOutVolumePanel.Name = "talkOutVolumePanel";
            // 
            // talkOutVolumeNUD
            // 
            resources.ApplyResources(this.talkOutVolumeNUD, "talkOutVolumeNUD");
            this.talkOutVolumeNUD.Maximum = new decimal(new int[] {
            15,
            0,
            0,
            0});
            this.talkOutVolumeNUD.Name = "talkOutVolumeNUD";
            this.talkOutVolumeNUD.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.talkOutVolumeNUD.ValueChanged += new System.EventHandler(this.talkOutVolumeNUD_ValueChanged);
            // 
            // talkOutVolumeLabel
            // 
            resources.ApplyResources(this.talkOutVolumeLabel, "talkOutVolumeLabel");
            this.talkOutVolumeLabel.Name = "talkOutVolumeLabel";
            // 
            // watcherTabPage
            // 
            this.watcherTabPage.Controls.Add(this.watcherTLP);
            resources.ApplyResources(this.watcherTabPage, "watcherTabPage");
            this.watcherTabPage.Name = "watcherTabPage";
            this.watcherTabPage.UseVisualStyleBackColor = true;
            // 
            // watcherTLP
            // 
            resources.ApplyResources(this.watcherTLP, "watcherTLP");
            this.watcherTLP.Controls.Add(this.washerActiveComboBox, 0, 0);
            this.watcherTLP.Controls.Add(this.washerOptionsPanel, 0, 1);
            this.watcherTLP.Name = "watcherTLP";
            // 
            // washerActiveComboBox
            // 
            resources.ApplyResources(this.washerActiveComboBox, "washerActiveComboBox");
            this.washerActiveComboBox.Name = "washerActiveComboBox";
            this.washerActiveComboBox.UseVisualStyleBackColor = true;
            this.washerActiveComboBox.CheckedChanged += new System.EventHandler(this.washerActiveComboBox_CheckedChanged);
            // 
            // washerOptionsPanel
            // 
            resources.ApplyResources(this.washerOptionsPanel, "washerOptionsPanel");
            this.washerOptionsPanel.Controls.Add(this.washerGroupBox, 0, 1);
            this.washerOptionsPanel.Controls.Add(this.presetTLP, 0, 0);
            this.washerOptionsPanel.Controls.Add(this.wiperGroupBox, 0, 2);
            this.washerOptionsPanel.Name = "washerOptionsPanel";
            // 
            // washerGroupBox
            // 
            this.washerGroupBox.Controls.Add(this.washerTLP);
            resources.ApplyResources(this.washerGroupBox, "washerGroupBox");
            this.washerGroupBox.Name = "washerGroupBox";
            this.washerGroupBox.TabStop = false;
            // 
            // washerTLP
            // 
            resources.ApplyResources(this.washerTLP, "washerTLP");
            this.washerTLP.Controls.Add(this.washerIntervalNUD, 1, 3);
            this.washerTLP.Controls.Add(this.washerNumberNUD, 1, 2);
            this.washerTLP.Controls.Add(this.washerDurationNUD, 1, 1);
            this.washerTLP.Controls.Add(this.washerDelayNUD, 1, 0);
            this.washerTLP.Controls.Add(this.washerDelayLabel, 0, 0);
            this.washerTLP.Controls.Add(this.washerDurationLabel, 0, 1);
            this.washerTLP.Controls.Add(this.washerNumberLabel, 0, 2);
            this.washerTLP.Controls.Add(this.washerIntervalLabel, 0, 3);
            this.washerTLP.Name = "washerTLP";
            // 
            // washerIntervalNUD
            // 
            resources.ApplyResources(this.washerIntervalNUD, "washerIntervalNUD");
            this.washerIntervalNUD.DecimalPlaces = 1;
            this.washerIntervalNUD.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.washerIntervalNUD.Maximum = new decimal(new int[] {
            60000,
            0,
            0,
            0});
            this.washerIntervalNUD.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.washerIntervalNUD.Name = "washerIntervalNUD";
            this.washerIntervalNUD.Tag = "washerInterval";
            this.washerIntervalNUD.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.washerIntervalNUD.ValueChanged += new System.EventHandler(this.washerOptionsNUD_ValueChanged);
            // 
            // washerNumberNUD
            // 
            resources.ApplyResources(this.washerNumberNUD, "washerNumberNUD");
            this.washerNumberNUD.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.washerNumberNUD.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.washerNumberNUD.Name = "washerNumberNUD";
            this.washerNumberNUD.Tag = "washerNumber";
            this.washerNumberNUD.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.washerNumberNUD.ValueChanged += new System.EventHandler(this.washerOptionsNUD_ValueChanged);
            // 
            // washerDurationNUD
            // 
            resources.ApplyResources(this.washerDurationNUD, "washerDurationNUD");
            this.washerDurationNUD.DecimalPlaces = 1;
            this.washerDurationNUD.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.washerDurationNUD.Maximum = new decimal(new int[] {
            600000,
            0,
            0,
            0});
            this.washerDurationNUD.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.washerDurationNUD.Name = "washerDurationNUD";
            this.washerDurationNUD.Tag = "washerDuration";
            this.washerDurationNUD.Value = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.washerDurationNUD.ValueChanged += new System.EventHandler(this.washerOptionsNUD_ValueChanged);
            // 
            // washerDelayNUD
            // 
            resources.ApplyResources(this.washerDelayNUD, "washerDelayNUD");
            this.washerDelayNUD.DecimalPlaces = 1;
            this.washerDelayNUD.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.washerDelayNUD.Maximum = new decimal(new int[] {
            600000,
            0,
            0,
            0});
            this.washerDelayNUD.Minimum = new decimal(new int[] {
            25,
            0,
            0,
            65536});
            this.washerDelayNUD.Name = "washerDelayNUD";
            this.washerDelayNUD.Tag = "washerDelay";
            this.washerDelayNUD.Value = new decimal(new int[] {
            25,
            0,
            0,
            65536});
            this.washerDelayNUD.ValueChanged += new System.EventHandler(this.washerOptionsNUD_ValueChanged);
            // 
            // washerDelayLabel
            // 
            resources.ApplyResources(this.washerDelayLabel, "washerDelayLabel");
            this.washerDelayLabel.Name = "washerDelayLabel";
            // 
            // washerDurationLabel
            // 
            resources.ApplyResources(this.washerDurationLabel, "washerDurationLabel");
            this.washerDurationLabel.Name = "washerDurationLabel";
            // 
            // washerNumberLabel
            // 
            resources.ApplyResources(this.washerNumberLabel, "washerNumberLabel");
            this.washerNumberLabel.Name = "washerNumberLabel";
            // 
            // washerIntervalLabel
            // 
            resources.ApplyResources(this.washerIntervalLabel, "washerIntervalLabel");
            this.washerIntervalLabel.Name = "washerIntervalLabel";
            // 
            // presetTLP
            // 
            resources.ApplyResources(this.presetTLP, "presetTLP");
            this.presetTLP.Controls.Add(this.presetComboBox, 1, 0);
            this.presetTLP.Controls.Add(this.presetLabel, 0, 0);
            this.presetTLP.Name = "presetTLP";
            // 
            // presetComboBox
            // 
            resources.ApplyResources(this.presetComboBox, "presetComboBox");
            this.presetComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.presetComboBox.FormattingEnabled = true;
            this.presetComboBox.Name = "presetComboBox";
            this.presetComboBox.SelectedIndexChanged += new System.EventHandler(this.presetComboBox_SelectionChange);
            // 
            // presetLabel
            // 
            resources.ApplyResources(this.presetLabel, "presetLabel");
            this.presetLabel.Name = "presetLabel";
            // 
            // wiperGroupBox
            // 
            resources.ApplyResources(this.wiperGroupBox, "wiperGroupBox");
            this.wiperGroupBox.Controls.Add(this.wiperTLP);
            this.wiperGroupBox.Name = "wiperGroupBox";
            this.wiperGroupBox.TabStop = false;
            // 
            // wiperTLP
            // 
            resources.ApplyResources(this.wiperTLP, "wiperTLP");
            this.wiperTLP.Controls.Add(this.wiperDurationLabel, 0, 1);
            this.wiperTLP.Controls.Add(this.wiperDurationNUD, 1, 1);
            this.wiperTLP.Controls.Add(this.wiperDelayNUD, 1, 0);
            this.wiperTLP.Controls.Add(this.wiperDelayLabel, 0, 0);
            this.wiperTLP.Name = "wiperTLP";
            // 
            // wiperDurationLabel
            // 
            resources.ApplyResources(this.wiperDurationLabel, "wiperDurationLabel");
            this.wiperDurationLabel.Name = "wiperDurationLabel";
            // 
            // wiperDurationNUD
            // 
            resources.ApplyResources(this.wiperDurationNUD, "wiperDurationNUD");
            this.wiperDurationNUD.DecimalPlaces = 1;
            this.wiperDurationNUD.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.wiperDurationNUD.Maximum = new decimal(new int[] {
            600000,
            0,
            0,
            0});
            this.wiperDurationNUD.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.wiperDurationNUD.Name = "wiperDurationNUD";
            this.wiperDurationNUD.Tag = "wiperDuration";
            this.wiperDurationNUD.Value = new decimal(new int[] {
            15,
            0,
            0,
            65536});
            this.wiperDurationNUD.ValueChanged += new System.EventHandler(this.washerOptionsNUD_ValueChanged);
            // 
            // wiperDelayNUD
            // 
            resources.ApplyResources(this.wiperDelayNUD, "wiperDelayNUD");
            this.wiperDelayNUD.DecimalPlaces = 1;
            this.wiperDelayNUD.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.wiperDelayNUD.Maximum = new decimal(new int[] {
            600000,
            0,
            0,
            0});
            this.wiperDelayNUD.Minimum = new decimal(new int[] {
            25,
            0,
            0,
            65536});
            this.wiperDelayNUD.Name = "wiperDelayNUD";
            this.wiperDelayNUD.Tag = "wiperDelay";
            this.wiperDelayNUD.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.wiperDelayNUD.ValueChanged += new System.EventHandler(this.washerOptionsNUD_ValueChanged);
            // 
            // wiperDelayLabel
            // 
            resources.ApplyResources(this.wiperDelayLabel, "wiperDelayLabel");
            this.wiperDelayLabel.Name = "wiperDelayLabel";
            // 
            // outputContactsTabPage
            // 
            this.outputContactsTabPage.Controls.Add(this.outputContactThreeGroupBox);
            this.outputContactsTabPage.Controls.Add(this.outputContactTwoGroupBox);
            this.outputContactsTabPage.Controls.Add(this.outputContactOneGroupBox);
            resources.ApplyResources(this.outputContactsTabPage, "outputContactsTabPage");
            this.outputContactsTabPage.Name = "outputContactsTabPage";
            this.outputContactsTabPage.UseVisualStyleBackColor = true;
            // 
            // outputContactThreeGroupBox
            // 
            this.outputContactThreeGroupBox.Controls.Add(this.outputContactThreeOCC);
            resources.ApplyResources(this.outputContactThreeGroupBox, "outputContactThreeGroupBox");
            this.outputContactThreeGroupBox.Name = "outputContactThreeGroupBox";
            this.outputContactThreeGroupBox.TabStop = false;
            // 
            // outputContactThreeOCC
            // 
            this.outputContactThreeOCC.ConfirmClosureContact = false;
            resources.ApplyResources(this.outputContactThreeOCC, "outputContactThreeOCC");
            this.outputContactThreeOCC.EnabledContact = false;
            this.outputContactThreeOCC.Name = "outputContactThreeOCC";
            this.outputContactThreeOCC.NumberContact = 2;
            this.outputContactThreeOCC.TitleContact = "Включить";
            this.outputContactThreeOCC.TypeContact = Peldatro.Camera.TypeContact.Lamp;
            this.outputContactThreeOCC.TypeContactChanged += new System.EventHandler<System.EventArgs>(this.outputContactControl_TypeContactChanged);
            this.outputContactThreeOCC.EnabledContactChanged += new System.EventHandler<System.EventArgs>(this.outputContactControl_EnabledContactChanged);
            this.outputContactThreeOCC.ConfirmClosureContactChanged += new System.EventHandler<System.EventArgs>(this.outputContactControl_ConfirmClosureContactChanged);
            this.outputContactThreeOCC.TitleContactChanged += new System.EventHandler<System.EventArgs>(this.outputContactControl_TitleContactChanged);
            // 
            // outputContactTwoGroupBox
            // 
            this.outputContactTwoGroupBox.Controls.Add(this.outputContactTwoOCC);
            resources.ApplyResources(this.outputContactTwoGroupBox, "outputContactTwoGroupBox");
            this.outputContactTwoGroupBox.Name = "outputContactTwoGroupBox";
            this.outputContactTwoGroupBox.TabStop = false;
            // 
            // outputContactTwoOCC
            // 
            this.outputContactTwoOCC.ConfirmClosureContact = false;
            resources.ApplyResources(this.outputContactTwoOCC, "outputContactTwoOCC");
            this.outputContactTwoOCC.EnabledContact = false;
            this.outputContactTwoOCC.Name = "outputContactTwoOCC";
            this.outputContactTwoOCC.TitleContact = "Открыть";
            this.outputContactTwoOCC.TypeContact = Peldatro.Camera.TypeContact.Gate;
            this.outputContactTwoOCC.TypeContactChanged += new System.EventHandler<System.EventArgs>(this.outputContactControl_TypeContactChanged);
            this.outputContactTwoOCC.EnabledContactChanged += new System.EventHandler<System.EventArgs>(this.outputContactControl_EnabledContactChanged);
            this.outputContactTwoOCC.ConfirmClosureContactChanged += new System.EventHandler<System.EventArgs>(this.outputContactControl_ConfirmClosureContactChanged);
            this.outputContactTwoOCC.TitleContactChanged += new System.EventHandler<System.EventArgs>(this.outputContactControl_TitleContactChanged);
            // 
            // outputContactOneGroupBox
            // 
            this.outputContactOneGroupBox.Controls.Add(this.outputContactOneOCC);
            resources.ApplyResources(this.outputContactOneGroupBox, "outputContactOneGroupBox");
            this.outputContactOneGroupBox.Name = "outputContactOneGroupBox";
            this.outputContactOneGroupBox.TabStop = false;
            // 
            // outputContactOneOCC
            // 
            this.outputContactOneOCC.ConfirmClosureContact = false;
            resources.ApplyResources(this.outputContactOneOCC, "outputContactOneOCC");
            this.outputContactOneOCC.Name = "outputContactOneOCC";
            this.outputContactOneOCC.NumberContact = 0;
            this.outputContactOneOCC.TitleContact = "Открыть";
            this.outputContactOneOCC.TypeContactChanged += new System.EventHandler<System.EventArgs>(this.outputContactControl_TypeContactChanged);
            this.outputContactOneOCC.EnabledContactChanged += new System.EventHandler<System.EventArgs>(this.outputContactControl_EnabledContactChanged);
            this.outputContactOneOCC.ConfirmClosureContactChanged += new System.EventHandler<System.EventArgs>(this.outputContactControl_ConfirmClosureContactChanged);
            this.outputContactOneOCC.TitleContactChanged += new System.EventHandler<System.EventArgs>(this.outputContactControl_TitleContactChanged);
            // 
            // BSeriesVideoSettingsForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.videoSettingsTabControl);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.defaultButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BSeriesVideoSettingsForm";
            this.Load += new System.EventHandler(this.videoSetForm_Load);
            this.videoSettingsTabControl.ResumeLayout(false);
            this.baseVideoTabPage.ResumeLayout(false);
            this.baseVideoTabPage.PerformLayout();
            this.videoSettingsGroupBox.ResumeLayout(false);
            this.videoSettingsGroupBox.PerformLayout();
            this.videoSettingsFLP.ResumeLayout(false);
            this.videoSettingsFLP.PerformLayout();
            this.videoFormatPanel.ResumeLayout(false);
            this.videoFormatPanel.PerformLayout();
            this.h264ProfilePanel.ResumeLayout(false);
            this.h264ProfilePanel.PerformLayout();
            this.resolutionPanel.ResumeLayout(false);
            this.resolutionPanel.PerformLayout();
            this.frameRatePanel.ResumeLayout(false);
            this.frameRatePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.frameRateNUD)).EndInit();
            this.iFrameRatePanel.ResumeLayout(false);
            this.iFrameRatePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iFrameRateNUD)).EndInit();
            this.rateControlPanel.ResumeLayout(false);
            this.rateControlPanel.PerformLayout();
            this.bitratePanel.ResumeLayout(false);
            this.bitratePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.videoBitrateNUD)).EndInit();
            this.qualityPanel.ResumeLayout(false);
            this.qualityPanel.PerformLayout();
            this.deviationPanel.ResumeLayout(false);
            this.deviationPanel.PerformLayout();
            this.encoderModePanel.ResumeLayout(false);
            this.encoderModePanel.PerformLayout();
            this.profilePanel.ResumeLayout(false);
            this.profilePanel.PerformLayout();
            this.tvSystemPanel.ResumeLayout(false);
            this.tvSystemPanel.PerformLayout();
            this.aditionalTabPage.ResumeLayout(false);
            this.aditionalTabPage.PerformLayout();
            this.audioSettingsGroupBox.ResumeLayout(false);
            this.audioSettingsGroupBox.PerformLayout();
            this.audioSettingsFLP.ResumeLayout(false);
            this.audioSettingsFLP.PerformLayout();
            this.audioOnPanel.ResumeLayout(false);
            this.audioOnPanel.PerformLayout();
            this.sourcePanel.ResumeLayout(false);
            this.sourcePanel.PerformLayout();
            this.audioFormatPanel.ResumeLayout(false);
            this.audioFormatPanel.PerformLayout();
            this.samplingRatePanel.ResumeLayout(false);
            this.samplingRatePanel.PerformLayout();
            this.audioBitratePanel.ResumeLayout(false);
            this.audioBitratePanel.PerformLayout();
            this.audioInVolumePanel.ResumeLayout(false);
            this.audioInVolumePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.audioInVolumeNUD)).EndInit();
            this.audioOutVolumePanel.ResumeLayout(false);
            this.audioOutVolumePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.audioOutVolumeNUD)).EndInit();
            this.talkInVolumePanel.ResumeLayout(false);
            this.talkInVolumePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.talkInVolumeNUD)).EndInit();
            this.talkOutVolumePanel.ResumeLayout(false);
            this.talkOutVolumePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.talkOutVolumeNUD)).EndInit();
            this.watcherTabPage.ResumeLayout(false);
            this.watcherTLP.ResumeLayout(false);
            this.watcherTLP.PerformLayout();
            this.washerOptionsPanel.ResumeLayout(false);
            this.washerOptionsPanel.PerformLayout();
            this.washerGroupBox.ResumeLayout(false);
            this.washerTLP.ResumeLayout(false);
            this.washerTLP.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.washerIntervalNUD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.washerNumberNUD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.washerDurationNUD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.washerDelayNUD)).EndInit();
            this.presetTLP.ResumeLayout(false);
            this.presetTLP.PerformLayout();
            this.wiperGroupBox.ResumeLayout(false);
            this.wiperTLP.ResumeLayout(false);
            this.wiperTLP.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.wiperDurationNUD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.wiperDelayNUD)).EndInit();
            this.outputContactsTabPage.ResumeLayout(false);
            this.outputContactThreeGroupBox.ResumeLayout(false);
            this.outputContactTwoGroupBox.ResumeLayout(false);
            this.outputContactOneGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label iFrameRateLabel;
        private System.Windows.Forms.Label qualityLabel;
        private System.Windows.Forms.Label bitrateLabel;
        private System.Windows.Forms.Label frameRateLabel;
        private System.Windows.Forms.ComboBox rateControlComboBox;
        private System.Windows.Forms.Label rateControlLabel;

        private System.Windows.Forms.Button defaultButton;

        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.TabControl videoSettingsTabControl;
        private System.Windows.Forms.TabPage baseVideoTabPage;
        private System.Windows.Forms.ComboBox resolutionComboBox;
        private System.Windows.Forms.Label resolutionLabel;
        private System.Windows.Forms.NumericUpDown iFrameRateNUD;
        private System.Windows.Forms.NumericUpDown videoBitrateNUD;
        private System.Windows.Forms.NumericUpDown frameRateNUD;
        private System.Windows.Forms.GroupBox videoSettingsGroupBox;
        private System.Windows.Forms.TabPage aditionalTabPage;
        private System.Windows.Forms.ComboBox videoFormatComboBox;
        private System.Windows.Forms.Label videoFormatLabel;
        private System.Windows.Forms.ComboBox qualityComboBox;
        private System.Windows.Forms.ComboBox encoderModeComboBox;
        private System.Windows.Forms.Label encoderModeLabel;

        private System.Windows.Forms.TabPage watcherTabPage;
        private System.Windows.Forms.TableLayoutPanel watcherTLP;
        private System.Windows.Forms.CheckBox washerActiveComboBox;
        private System.Windows.Forms.TableLayoutPanel washerOptionsPanel;
        private System.Windows.Forms.GroupBox washerGroupBox;
        private System.Windows.Forms.TableLayoutPanel washerTLP;
        private System.Windows.Forms.NumericUpDown washerIntervalNUD;
        private System.Windows.Forms.NumericUpDown washerNumberNUD;
        private System.Windows.Forms.NumericUpDown washerDurationNUD;
        private System.Windows.Forms.NumericUpDown washerDelayNUD;
        private System.Windows.Forms.Label washerDelayLabel;
        private System.Windows.Forms.Label washerDurationLabel;
        private System.Windows.Forms.Label washerNumberLabel;
        private System.Windows.Forms.Label washerIntervalLabel;
        private System.Windows.Forms.TableLayoutPanel presetTLP;
        private System.Windows.Forms.ComboBox presetComboBox;
        private System.Windows.Forms.Label presetLabel;
        private System.Windows.Forms.GroupBox wiperGroupBox;
        private System.Windows.Forms.TableLayoutPanel wiperTLP;
        private System.Windows.Forms.Label wiperDurationLabel;
        private System.Windows.Forms.NumericUpDown wiperDurationNUD;
        private System.Windows.Forms.NumericUpDown wiperDelayNUD;
        private System.Windows.Forms.Label wiperDelayLabel;

        private System.Windows.Forms.ComboBox h264ProfileComboBox;
        private System.Windows.Forms.Label h264ProfileLabel;
        private System.Windows.Forms.FlowLayoutPanel videoSettingsFLP;
        private System.Windows.Forms.Panel videoFormatPanel;
        private System.Windows.Forms.Panel h264ProfilePanel;
        private System.Windows.Forms.Panel resolutionPanel;
        private System.Windows.Forms.Panel frameRatePanel;
        private System.Windows.Forms.Panel iFrameRatePanel;
        private System.Windows.Forms.Panel rateControlPanel;
        private System.Windows.Forms.Panel bitratePanel;
        private System.Windows.Forms.Panel qualityPanel;
        private System.Windows.Forms.Panel encoderModePanel;
        private System.Windows.Forms.GroupBox audioSettingsGroupBox;
        private System.Windows.Forms.FlowLayoutPanel audioSettingsFLP;
        private System.Windows.Forms.Panel audioFormatPanel;
        private System.Windows.Forms.ComboBox audioFormatComboBox;
        private System.Windows.Forms.Label audioFormatLabel;
        private System.Windows.Forms.Panel samplingRatePanel;
        private System.Windows.Forms.ComboBox samplingRateComboBox;
        private System.Windows.Forms.Label samplingRateLabel;
        private System.Windows.Forms.Panel audioBitratePanel;
        private System.Windows.Forms.ComboBox audioBitrateComboBox;
        private System.Windows.Forms.Label audioBitrateLabel;
        private System.Windows.Forms.Panel sourcePanel;
        private System.Windows.Forms.ComboBox sourceComboBox;
        private System.Windows.Forms.Label sourceLabel;
        private System.Windows.Forms.Panel deviationPanel;
        private System.Windows.Forms.ComboBox deviationComboBox;
        private System.Windows.Forms.Label deviationLabel;
        private System.Windows.Forms.Panel audioInVolumePanel;
        private System.Windows.Forms.NumericUpDown audioInVolumeNUD;
        private System.Windows.Forms.Label audioInVolumeLabel;
        private System.Windows.Forms.Panel audioOutVolumePanel;
        private System.Windows.Forms.NumericUpDown audioOutVolumeNUD;
        private System.Windows.Forms.Label audioOutVolumeLabel;
        private System.Windows.Forms.Panel audioOnPanel;
        private System.Windows.Forms.Label audioOnLabel;
        private System.Windows.Forms.CheckBox audioOnCheckBox;
        private System.Windows.Forms.Panel tvSystemPanel;
        private System.Windows.Forms.Label tvSystemLabel;
        private System.Windows.Forms.ComboBox tvSystemComboBox;
        private System.Windows.Forms.TabPage outputContactsTabPage;
        private System.Windows.Forms.GroupBox outputContactThreeGroupBox;
        private OutputContactControl outputContactThreeOCC;
        private System.Windows.Forms.GroupBox outputContactTwoGroupBox;
        private OutputContactControl outputContactTwoOCC;
        private System.Windows.Forms.GroupBox outputContactOneGroupBox;
        private OutputContactControl outputContactOneOCC;
        private System.Windows.Forms.Panel profilePanel;
        private System.Windows.Forms.Label profileLabel;
        private System.Windows.Forms.ComboBox profileComboBox;
        private System.Windows.Forms.Panel talkInVolumePanel;
        private System.Windows.Forms.NumericUpDown talkInVolumeNUD;
        private System.Windows.Forms.Label talkInVolumeLabel;
        private System.Windows.Forms.Panel talkOutVolumePanel;
        private System.Windows.Forms.NumericUpDown talkOutVolumeNUD;
        private System.Windows.Forms.Label talkOutVolumeLabel;
    }
}
