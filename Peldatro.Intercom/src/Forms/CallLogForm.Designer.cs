namespace Peldatro.Intercom.Forms
{
    partial class CallLogForm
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CallLogForm));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.cbEnablePrebuffer = new System.Windows.Forms.CheckBox();
            this.tcCallLog = new Peldatro.Intercom.Components.TablessControl();
            this.tWatch = new System.Windows.Forms.TabPage();
            this.pnlVideo = new System.Windows.Forms.Panel();
            this.loadingAnimation = new System.Windows.Forms.PictureBox();
            this.tlpControl = new Peldatro.Intercom.Components.DBTableLayoutPanel(this.components);
            this.pnlAudio = new Peldatro.Intercom.Controls.DoubleBufferedPanel();
            this.pnlAudioOn = new System.Windows.Forms.Panel();
            this.volumeScale = new VisualComponents.VisualScale();
            this.lblPlaybackStat = new System.Windows.Forms.Label();
            this.timeScale = new VisualComponents.TimeScale();
            this.pnlControlButtons = new Peldatro.Intercom.Controls.PlaybackController();
            this.btOverview = new XCtrls_i.BitmapButton();
            this.recordList = new Peldatro.Intercom.Controls.RecordList();
            this.pnlFilters = new System.Windows.Forms.Panel();
            this.pnlLeftBottom = new System.Windows.Forms.Panel();
            this.clbRecordIntercoms = new System.Windows.Forms.CheckedListBox();
            this.cbAllIntercoms = new System.Windows.Forms.CheckBox();
            this.pnlDelim = new System.Windows.Forms.Panel();
            this.label9 = new System.Windows.Forms.Label();
            this.pnlLeftTop = new System.Windows.Forms.Panel();
            this.btLoadRemoteRecords = new XCtrls_i.BitmapButton();
            this.cbSDCard = new System.Windows.Forms.CheckBox();
            this.panel4 = new System.Windows.Forms.Panel();
            this.cbNewMissed = new System.Windows.Forms.CheckBox();
            this.pMyRecords = new System.Windows.Forms.Panel();
            this.pAnswered = new System.Windows.Forms.Panel();
            this.pMissed = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.calendarFilter = new Peldatro.Intercom.Controls.CalendarFilter();
            this.label7 = new System.Windows.Forms.Label();
            this.cbByUser = new System.Windows.Forms.CheckBox();
            this.cbMissed = new System.Windows.Forms.CheckBox();
            this.cbAnswered = new System.Windows.Forms.CheckBox();
            this.tCallLogSettings = new System.Windows.Forms.TabPage();
            this.pnlIntercomSettings = new System.Windows.Forms.Panel();
            this.clbLogIntercoms = new System.Windows.Forms.CheckedListBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.cbForAll = new System.Windows.Forms.CheckBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label16 = new System.Windows.Forms.Label();
            this.pnlAutocleanSettings = new System.Windows.Forms.Panel();
            this.nudDeleteMaxTime = new Peldatro.Intercom.Controls.ParanoidNumericUpDown();
            this.nudDeleteMaxSize = new Peldatro.Intercom.Controls.ParanoidNumericUpDown();
            this.flpDiskSpace = new System.Windows.Forms.FlowLayoutPanel();
            this.label8 = new System.Windows.Forms.Label();
            this.lblArchiveSpace = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.lblFreeDiskSpace = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.lblDeleteMaxTime = new System.Windows.Forms.Label();
            this.cbDeleteBySize = new System.Windows.Forms.CheckBox();
            this.lblDeleteMaxSize = new System.Windows.Forms.Label();
            this.cbDeleteByTime = new System.Windows.Forms.CheckBox();
            this.pnlLoggingSettings = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.nudVideoLength = new System.Windows.Forms.NumericUpDown();
            this.nudSnapshotCount = new Peldatro.Intercom.Controls.ParanoidNumericUpDown();
            this.lblPrebufferUnits = new System.Windows.Forms.Label();
            this.rbTakeSnapshots = new System.Windows.Forms.RadioButton();
            this.nudPrebufferLength = new Peldatro.Intercom.Controls.ParanoidNumericUpDown();
            this.nudSnapshotInterval = new Peldatro.Intercom.Controls.ParanoidNumericUpDown();
            this.rbRecordVideo = new System.Windows.Forms.RadioButton();
            this.lblInterval = new System.Windows.Forms.Label();
            this.lblVideoUnits = new System.Windows.Forms.Label();
            this.lblSnapshotUnits = new System.Windows.Forms.Label();
            this.lblIntervalUnits = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.cbMissedCalls = new System.Windows.Forms.CheckBox();
            this.btBrowseArchivePath = new XCtrls_i.BitmapButton();
            this.cbAnsweredCalls = new System.Windows.Forms.CheckBox();
            this.tbArchivePath = new System.Windows.Forms.TextBox();
            this.tlpSettingsButtons = new System.Windows.Forms.TableLayoutPanel();
            this.btDefaultSettings = new XCtrls_i.BitmapButton();
            this.btSaveSettings = new XCtrls_i.BitmapButton();
            this.header = new Peldatro.Intercom.Components.FormHeader();
            this.tcCallLog.SuspendLayout();
            this.tWatch.SuspendLayout();
            this.pnlVideo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.loadingAnimation)).BeginInit();
            this.tlpControl.SuspendLayout();
            this.pnlAudio.SuspendLayout();
            this.pnlFilters.SuspendLayout();
            this.pnlLeftBottom.SuspendLayout();
            this.pnlLeftTop.SuspendLayout();
            this.tCallLogSettings.SuspendLayout();
            this.pnlIntercomSettings.SuspendLayout();
            this.panel3.SuspendLayout();
            this.pnlAutocleanSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDeleteMaxTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudDeleteMaxSize)).BeginInit();
            this.flpDiskSpace.SuspendLayout();
            this.pnlLoggingSettings.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudVideoLength)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSnapshotCount)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudPrebufferLength)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSnapshotInterval)).BeginInit();
            this.tlpSettingsButtons.SuspendLayout();
            this.SuspendLayout();
            // cbEnablePrebuffer
            resources.ApplyResources(this.cbEnablePrebuffer, "cbEnablePrebuffer");
            this.cbEnablePrebuffer.Name = "cbEnablePrebuffer";
            this.toolTip.SetToolTip(this.cbEnablePrebuffer, resources.GetString("cbEnablePrebuffer.ToolTip"));
            this.cbEnablePrebuffer.UseVisualStyleBackColor = true;
            this.cbEnablePrebuffer.CheckedChanged += new System.EventHandler(this.cbEnablePrebuffer_CheckedChanged);
            // tcCallLog
            this.tcCallLog.Controls.Add(this.tWatch);
            this.tcCallLog.Controls.Add(this.tCallLogSettings);
            this.tcCallLog.DisableKbShortcuts = false;
            this.tcCallLog.DisableTabs = false;
            resources.ApplyResources(this.tcCallLog, "tcCallLog");
            this.tcCallLog.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
            this.tcCallLog.Multiline = true;
            this.tcCallLog.Name = "tcCallLog";
            this.tcCallLog.SelectedIndex = 0;
            this.tcCallLog.TabStop = false;
            this.tcCallLog.SelectedIndexChanged += new System.EventHandler(this.tcCallLog_SelectedIndexChanged);
            // tWatch
            this.tWatch.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.tWatch.Controls.Add(this.pnlVideo);
            this.tWatch.Controls.Add(this.tlpControl);
            this.tWatch.Controls.Add(this.recordList);
            this.tWatch.Controls.Add(this.pnlFilters);
            this.tWatch.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            resources.ApplyResources(this.tWatch, "tWatch");
            this.tWatch.Name = "tWatch";
            // pnlVideo
            resources.ApplyResources(this.pnlVideo, "pnlVideo");
            this.pnlVideo.Controls.Add(this.loadingAnimation);
            this.pnlVideo.Name = "pnlVideo";
            this.pnlVideo.EnabledChanged += new System.EventHandler(this.pnlVideo_EnabledChanged);
            this.pnlVideo.VisibleChanged += new System.EventHandler(this.pnlVideo_VisibleChanged);
            this.pnlVideo.MouseEnter += new System.EventHandler(this.pnlVideo_MouseEnter);
            this.pnlVideo.MouseLeave += new System.EventHandler(this.pnlVideo_MouseLeave);
            // loadingAnimation
            this.loadingAnimation.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.loadingAnimation.Image = global::Peldatro.Intercom.Properties.Resources.Loading;
            resources.ApplyResources(this.loadingAnimation, "loadingAnimation");
            this.loadingAnimation.Name = "loadingAnimation";
            this.loadingAnimation.TabStop = false;
            // tlpControl
            this.tlpControl.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            resources.ApplyResources(this.tlpControl, "tlpControl");
            this.tlpControl.Controls.Add(this.pnlAudio, 3, 1);
            this.tlpControl.Controls.Add(this.lblPlaybackStat, 1, 1);
            this.tlpControl.Controls.Add(this.timeScale, 1, 0);
            this.tlpControl.Controls.Add(this.pnlControlButtons, 2, 1);
            this.tlpControl.Controls.Add(this.btOverview, 0, 0);
            this.tlpControl.Name = "tlpControl";
            // pnlAudio
            resources.ApplyResources(this.pnlAudio, "pnlAudio");
            this.pnlAudio.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.pnlAudio.Controls.Add(this.pnlAudioOn);
            this.pnlAudio.Controls.Add(this.volumeScale);
            this.pnlAudio.Name = "pnlAudio";
            // pnlAudioOn
            resources.ApplyResources(this.pnlAudioOn, "pnlAudioOn");
            this.pnlAudioOn.Name = "pnlAudioOn";
            this.pnlAudioOn.Click += new System.EventHandler(this.pnlAudioOn_Click);
            // volumeScale
            this.volumeScale.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.volumeScale.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            resources.ApplyResources(this.volumeScale, "volumeScale");
            this.volumeScale.Maximum = 0D;
            this.volumeScale.Minimum = -10000D;
            this.volumeScale.Name = "volumeScale";
            this.volumeScale.ScaleBackColor = System.Drawing.Color.Red;
            this.volumeScale.ScaleBorderStyle = System.Windows.Forms.BorderStyle.None;
            this.volumeScale.ScaleForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.volumeScale.ShowToolTip = false;
            this.volumeScale.ShowValueWhileMove = false;
            this.volumeScale.Value = -10000D;
            this.volumeScale.FingerPositionChanged += new VisualComponents.VisualScale.FingerPositionChangedDelegate(this.volumeScale_FingerPositionChanged);
            // lblPlaybackStat
            resources.ApplyResources(this.lblPlaybackStat, "lblPlaybackStat");
            this.lblPlaybackStat.BackColor = System.Drawing.Color.Transparent;
            this.lblPlaybackStat.Name = "lblPlaybackStat";
            // timeScale
            this.timeScale.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.tlpControl.SetColumnSpan(this.timeScale, 3);
            this.timeScale.CurrentAbsoluteTime = new System.DateTime(0L);
            resources.ApplyResources(this.timeScale, "timeScale");
            this.timeScale.LeftTimeBound = new System.DateTime(0L);
            this.timeScale.Name = "timeScale";
            this.timeScale.RightTimeBound = new System.DateTime(9999, 12, 31, 23, 59, 59, 999);
            this.timeScale.ScaleBackColor = System.Drawing.Color.Red;
            this.timeScale.ScaleBorderStyle = System.Windows.Forms.BorderStyle.None;
            this.timeScale.ScaleForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.timeScale.ShowCentralLine = false;
            this.timeScale.ShowToolTip = false;
            this.timeScale.ShowValueWhileMove = false;
            this.timeScale.ToolTipDateFormat = "dd.MM.yyyy HH:mm:ss.fff";
            this.timeScale.CurrentTimeChanged += new VisualComponents.TimeScale.CurrentTimeChangedDelegate(this.timeScale_CurrentTimeChanged);
            this.timeScale.MouseDown += new System.Windows.Forms.MouseEventHandler(this.timeScale_MouseDown);
            this.timeScale.MouseUp += new System.Windows.Forms.MouseEventHandler(this.timeScale_MouseUp);
            // pnlControlButtons
            resources.ApplyResources(this.pnlControlButtons, "pnlControlButtons");
            this.pnlControlButtons.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.pnlControlButtons.Name = "pnlControlButtons";
            this.pnlControlButtons.ActionRequested += new Peldatro.Intercom.Controls.PlaybackControllerActionRequestedHandler(this.pnlControlButtons_ActionRequested);
            // btOverview
            this.btOverview.AutoUnclampOnTimeout = true;
            this.btOverview.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.btOverview.BackgroundDisplayed = false;
            this.btOverview.BorderColor = System.Drawing.Color.Transparent;
            this.btOverview.BorderDisplayed = false;
            this.btOverview.ClampDelay = -1;
            this.btOverview.Cursor = System.Windows.Forms.Cursors.Default;
            this.btOverview.FlatAppearance.BorderSize = 0;
            this.btOverview.FocusRectangleEnabled = false;
            this.btOverview.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            resources.ApplyResources(this.btOverview, "btOverview");
            this.btOverview.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btOverview.ImageBorderEnabled = false;
            this.btOverview.ImageClampedMouseOver = global::Peldatro.Intercom.Properties.Resources.OverviewPressedOver;
            this.btOverview.ImageDropShadow = false;
            this.btOverview.ImageFocused = null;
            this.btOverview.ImageInactive = global::Peldatro.Intercom.Properties.Resources.OverviewInactive;
            this.btOverview.ImageMouseOver = global::Peldatro.Intercom.Properties.Resources.OverviewOver;
            this.btOverview.ImageNormal = global::Peldatro.Intercom.Properties.Resources.OverviewNormal;
            this.btOverview.ImagePressed = global::Peldatro.Intercom.Properties.Resources.OverviewPressed;
            this.btOverview.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btOverview.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btOverview.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btOverview.InnerBorderEnabled = false;
            this.btOverview.Name = "btOverview";
            this.btOverview.OffsetPressedContent = true;
            this.tlpControl.SetRowSpan(this.btOverview, 2);
            this.btOverview.StretchImage = true;
            this.btOverview.TextDropShadow = true;
            this.btOverview.UseMnemonic = false;
            this.btOverview.UseVisualStyleBackColor = false;
            this.btOverview.Click += new System.EventHandler(this.btOverview_Click);
            // recordList
            this.recordList.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            resources.ApplyResources(this.recordList, "recordList");
            this.recordList.IsOverviewPaused = false;
            this.recordList.Name = "recordList";
            this.recordList.SelectedRecordChanged += new Peldatro.Intercom.Controls.SelectedRecordChangedHandler(this.recordList_SelectedRecordChanged);
            this.recordList.Scrolled += new Peldatro.Intercom.Controls.RecordListDisplayedRecordsChangedHandler(this.recordList_Scrolled);
            this.recordList.ViewChanged += new Peldatro.Intercom.Controls.RecordListDisplayedRecordsChangedHandler(this.recordList_ViewChanged);
            this.recordList.OverviewFinished += new System.Action(this.recordList_OverviewFinished);
            this.recordList.OverviewStarted += new System.Action(this.recordList_OverviewStarted);
            // pnlFilters
            this.pnlFilters.BackColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.pnlFilters.Controls.Add(this.pnlLeftBottom);
            this.pnlFilters.Controls.Add(this.pnlLeftTop);
            resources.ApplyResources(this.pnlFilters, "pnlFilters");
            this.pnlFilters.Name = "pnlFilters";
            // pnlLeftBottom
            this.pnlLeftBottom.Controls.Add(this.clbRecordIntercoms);
            this.pnlLeftBottom.Controls.Add(this.cbAllIntercoms);
            this.pnlLeftBottom.Controls.Add(this.pnlDelim);
            this.pnlLeftBottom.Controls.Add(this.label9);
            resources.ApplyResources(this.pnlLeftBottom, "pnlLeftBottom");
            this.pnlLeftBottom.Name = "pnlLeftBottom";
            // clbRecordIntercoms
            this.clbRecordIntercoms.BackColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.clbRecordIntercoms.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.clbRecordIntercoms.CheckOnClick = true;
            resources.ApplyResources(this.clbRecordIntercoms, "clbRecordIntercoms");
            this.clbRecordIntercoms.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.clbRecordIntercoms.FormattingEnabled = true;
            this.clbRecordIntercoms.Name = "clbRecordIntercoms";
            this.clbRecordIntercoms.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.clbRecordIntercoms.ThreeDCheckBoxes = true;
            this.clbRecordIntercoms.Click += new System.EventHandler(this.clbRecordIntercoms_Click);
            // cbAllIntercoms
            this.cbAllIntercoms.Checked = true;
            this.cbAllIntercoms.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.cbAllIntercoms, "cbAllIntercoms");
            this.cbAllIntercoms.Name = "cbAllIntercoms";
            this.cbAllIntercoms.UseVisualStyleBackColor = true;
            this.cbAllIntercoms.Click += new System.EventHandler(this.cbAllIntercoms_Click);
            // pnlDelim
            resources.ApplyResources(this.pnlDelim, "pnlDelim");
            this.pnlDelim.Name = "pnlDelim";
            // label9
            this.label9.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // pnlLeftTop
            this.pnlLeftTop.BackColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.pnlLeftTop.Controls.Add(this.btLoadRemoteRecords);
            this.pnlLeftTop.Controls.Add(this.cbSDCard);
            this.pnlLeftTop.Controls.Add(this.panel4);
            this.pnlLeftTop.Controls.Add(this.cbNewMissed);
            this.pnlLeftTop.Controls.Add(this.pMyRecords);
            this.pnlLeftTop.Controls.Add(this.pAnswered);
            this.pnlLeftTop.Controls.Add(this.pMissed);
            this.pnlLeftTop.Controls.Add(this.label1);
            this.pnlLeftTop.Controls.Add(this.calendarFilter);
            this.pnlLeftTop.Controls.Add(this.label7);
            this.pnlLeftTop.Controls.Add(this.cbByUser);
            this.pnlLeftTop.Controls.Add(this.cbMissed);
            this.pnlLeftTop.Controls.Add(this.cbAnswered);
            resources.ApplyResources(this.pnlLeftTop, "pnlLeftTop");
            this.pnlLeftTop.Name = "pnlLeftTop";
            // btLoadRemoteRecords
            this.btLoadRemoteRecords.AutoUnclampOnTimeout = true;
            this.btLoadRemoteRecords.BackColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.btLoadRemoteRecords.BackgroundDisplayed = false;
            this.btLoadRemoteRecords.BorderColor = System.Drawing.Color.Transparent;
            this.btLoadRemoteRecords.BorderDisplayed = false;
            this.btLoadRemoteRecords.ClampDelay = -1;
            this.btLoadRemoteRecords.Cursor = System.Windows.Forms.Cursors.Default;
            this.btLoadRemoteRecords.FlatAppearance.BorderSize = 0;
            this.btLoadRemoteRecords.FocusRectangleEnabled = false;
            this.btLoadRemoteRecords.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            resources.ApplyResources(this.btLoadRemoteRecords, "btLoadRemoteRecords");
            this.btLoadRemoteRecords.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btLoadRemoteRecords.ImageBorderEnabled = false;
            this.btLoadRemoteRecords.ImageClampedMouseOver = global::Peldatro.Intercom.Properties.Resources.SDLoadThumbsClampedOver;
            this.btLoadRemoteRecords.ImageDropShadow = false;
            this.btLoadRemoteRecords.ImageFocused = null;
            this.btLoadRemoteRecords.ImageInactive = null;
            this.btLoadRemoteRecords.ImageMouseOver = global::Peldatro.Intercom.Properties.Resources.SDLoadThumbsOver;
            this.btLoadRemoteRecords.ImageNormal = global::Peldatro.Intercom.Properties.Resources.SDLoadThumbsNormal;
            this.btLoadRemoteRecords.ImagePressed = global::Peldatro.Intercom.Properties.Resources.SDLoadThumbsClamped;
            this.btLoadRemoteRecords.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btLoadRemoteRecords.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btLoadRemoteRecords.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btLoadRemoteRecords.InnerBorderEnabled = false;
            this.btLoadRemoteRecords.Name = "btLoadRemoteRecords";
            this.btLoadRemoteRecords.OffsetPressedContent = true;
            this.btLoadRemoteRecords.StretchImage = true;
            this.btLoadRemoteRecords.TextDropShadow = true;
            this.btLoadRemoteRecords.UseMnemonic = false;
            this.btLoadRemoteRecords.UseVisualStyleBackColor = false;
            this.btLoadRemoteRecords.Click += new System.EventHandler(this.btLoadRemoteRecords_Click);
            // cbSDCard
            resources.ApplyResources(this.cbSDCard, "cbSDCard");
            this.cbSDCard.Name = "cbSDCard";
            this.cbSDCard.UseVisualStyleBackColor = true;
            this.cbSDCard.Click += new System.EventHandler(this.cbSDCard_Click);
            // panel4
            this.panel4.BackgroundImage = global::Peldatro.Intercom.Properties.Resources.SDCardNormal;
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Name = "panel4";
            // cbNewMissed
            resources.ApplyResources(this.cbNewMissed, "cbNewMissed");
            this.cbNewMissed.Name = "cbNewMissed";
            this.cbNewMissed.UseVisualStyleBackColor = true;
            this.cbNewMissed.CheckedChanged += new System.EventHandler(this.cbNewMissed_CheckedChanged);
            // pMyRecords
            resources.ApplyResources(this.pMyRecords, "pMyRecords");
            this.pMyRecords.Name = "pMyRecords";
            // pAnswered
            resources.ApplyResources(this.pAnswered, "pAnswered");
            this.pAnswered.Name = "pAnswered";
            // pMissed
            resources.ApplyResources(this.pMissed, "pMissed");
            this.pMissed.Name = "pMissed";
            // label1
            this.label1.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // calendarFilter
            this.calendarFilter.BackColor = System.Drawing.Color.FromArgb(81, 81, 81);
            resources.ApplyResources(this.calendarFilter, "calendarFilter");
            this.calendarFilter.ForeColor = System.Drawing.SystemColors.ControlText;
            this.calendarFilter.Name = "calendarFilter";
            this.calendarFilter.CalendarFilterChanged += new Peldatro.Intercom.Controls.CalendarFilterChangedHandler(this.calendarFilter_CalendarFilterChanged);
            // label7
            this.label7.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // cbByUser
            resources.ApplyResources(this.cbByUser, "cbByUser");
            this.cbByUser.Checked = true;
            this.cbByUser.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbByUser.Name = "cbByUser";
            this.cbByUser.UseVisualStyleBackColor = true;
            this.cbByUser.MouseClick += new System.Windows.Forms.MouseEventHandler(this.cbByUser_MouseClick);
            // cbMissed
            resources.ApplyResources(this.cbMissed, "cbMissed");
            this.cbMissed.Checked = true;
            this.cbMissed.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbMissed.Name = "cbMissed";
            this.cbMissed.UseVisualStyleBackColor = true;
            this.cbMissed.MouseClick += new System.Windows.Forms.MouseEventHandler(this.cbMissed_MouseClick);
            // cbAnswered
            resources.ApplyResources(this.cbAnswered, "cbAnswered");
            this.cbAnswered.Checked = true;
            this.cbAnswered.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbAnswered.Name = "cbAnswered";
            this.cbAnswered.UseVisualStyleBackColor = true;
            this.cbAnswered.MouseClick += new System.Windows.Forms.MouseEventHandler(this.cbAnswered_MouseClick);
            // tCallLogSettings
            this.tCallLogSettings.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.tCallLogSettings.Controls.Add(this.pnlIntercomSettings);
            this.tCallLogSettings.Controls.Add(this.pnlAutocleanSettings);
            this.tCallLogSettings.Controls.Add(this.pnlLoggingSettings);
            this.tCallLogSettings.Controls.Add(this.tlpSettingsButtons);
            this.tCallLogSettings.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            resources.ApplyResources(this.tCallLogSettings, "tCallLogSettings");
            this.tCallLogSettings.Name = "tCallLogSettings";
            // pnlIntercomSettings
            this.pnlIntercomSettings.Controls.Add(this.clbLogIntercoms);
            this.pnlIntercomSettings.Controls.Add(this.panel3);
            this.pnlIntercomSettings.Controls.Add(this.panel2);
            this.pnlIntercomSettings.Controls.Add(this.label16);
            resources.ApplyResources(this.pnlIntercomSettings, "pnlIntercomSettings");
            this.pnlIntercomSettings.Name = "pnlIntercomSettings";
            // clbLogIntercoms
            this.clbLogIntercoms.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.clbLogIntercoms.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.clbLogIntercoms.CheckOnClick = true;
            resources.ApplyResources(this.clbLogIntercoms, "clbLogIntercoms");
            this.clbLogIntercoms.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.clbLogIntercoms.FormattingEnabled = true;
            this.clbLogIntercoms.Name = "clbLogIntercoms";
            this.clbLogIntercoms.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.clbLogIntercoms.ThreeDCheckBoxes = true;
            this.clbLogIntercoms.Click += new System.EventHandler(this.clbIntercoms_Click);
            // panel3
            this.panel3.Controls.Add(this.cbForAll);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // cbForAll
            this.cbForAll.Checked = true;
            this.cbForAll.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.cbForAll, "cbForAll");
            this.cbForAll.Name = "cbForAll";
            this.cbForAll.UseVisualStyleBackColor = true;
            this.cbForAll.Click += new System.EventHandler(this.cbForAll_Click);
            // panel2
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // label16
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            // pnlAutocleanSettings
            this.pnlAutocleanSettings.Controls.Add(this.nudDeleteMaxTime);
            this.pnlAutocleanSettings.Controls.Add(this.nudDeleteMaxSize);
            this.pnlAutocleanSettings.Controls.Add(this.flpDiskSpace);
            this.pnlAutocleanSettings.Controls.Add(this.label15);
            this.pnlAutocleanSettings.Controls.Add(this.lblDeleteMaxTime);
            this.pnlAutocleanSettings.Controls.Add(this.cbDeleteBySize);
            this.pnlAutocleanSettings.Controls.Add(this.lblDeleteMaxSize);
            this.pnlAutocleanSettings.Controls.Add(this.cbDeleteByTime);
            resources.ApplyResources(this.pnlAutocleanSettings, "pnlAutocleanSettings");
            this.pnlAutocleanSettings.Name = "pnlAutocleanSettings";
            // nudDeleteMaxTime
            this.nudDeleteMaxTime.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.nudDeleteMaxTime, "nudDeleteMaxTime");
            this.nudDeleteMaxTime.Maximum = new decimal(new int[] { 52, 0, 0, 0 });
            this.nudDeleteMaxTime.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudDeleteMaxTime.Name = "nudDeleteMaxTime";
            this.nudDeleteMaxTime.Value = new decimal(new int[] { 2, 0, 0, 0 });
            this.nudDeleteMaxTime.ValueChanged += new System.EventHandler(this.nudDeleteMaxTime_ValueChanged);
            // nudDeleteMaxSize
            this.nudDeleteMaxSize.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.nudDeleteMaxSize, "nudDeleteMaxSize");
            this.nudDeleteMaxSize.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudDeleteMaxSize.Name = "nudDeleteMaxSize";
            this.nudDeleteMaxSize.Value = new decimal(new int[] { 3, 0, 0, 0 });
            this.nudDeleteMaxSize.ValueChanged += new System.EventHandler(this.nudDeleteMaxSize_ValueChanged);
            // flpDiskSpace
            this.flpDiskSpace.Controls.Add(this.label8);
            this.flpDiskSpace.Controls.Add(this.lblArchiveSpace);
            this.flpDiskSpace.Controls.Add(this.label10);
            this.flpDiskSpace.Controls.Add(this.lblFreeDiskSpace);
            resources.ApplyResources(this.flpDiskSpace, "flpDiskSpace");
            this.flpDiskSpace.Name = "flpDiskSpace";
            // label8
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // lblArchiveSpace
            resources.ApplyResources(this.lblArchiveSpace, "lblArchiveSpace");
            this.lblArchiveSpace.Name = "lblArchiveSpace";
            // label10
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // lblFreeDiskSpace
            resources.ApplyResources(this.lblFreeDiskSpace, "lblFreeDiskSpace");
            this.lblFreeDiskSpace.Name = "lblFreeDiskSpace";
            // label15
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // lblDeleteMaxTime
            resources.ApplyResources(this.lblDeleteMaxTime, "lblDeleteMaxTime");
            this.lblDeleteMaxTime.Name = "lblDeleteMaxTime";
            // cbDeleteBySize
            resources.ApplyResources(this.cbDeleteBySize, "cbDeleteBySize");
            this.cbDeleteBySize.Checked = true;
            this.cbDeleteBySize.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbDeleteBySize.Name = "cbDeleteBySize";
            this.cbDeleteBySize.UseVisualStyleBackColor = true;
            this.cbDeleteBySize.CheckedChanged += new System.EventHandler(this.cbDeleteBySize_CheckedChanged);
            // lblDeleteMaxSize
            resources.ApplyResources(this.lblDeleteMaxSize, "lblDeleteMaxSize");
            this.lblDeleteMaxSize.Name = "lblDeleteMaxSize";
            // cbDeleteByTime
            resources.ApplyResources(this.cbDeleteByTime, "cbDeleteByTime");
            this.cbDeleteByTime.Checked = true;
            this.cbDeleteByTime.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbDeleteByTime.Name = "cbDeleteByTime";
            this.cbDeleteByTime.UseVisualStyleBackColor = true;
            this.cbDeleteByTime.CheckedChanged += new System.EventHandler(this.cbDeleteByTime_CheckedChanged);
            // pnlLoggingSettings
            this.pnlLoggingSettings.Controls.Add(this.panel1);
            this.pnlLoggingSettings.Controls.Add(this.label5);
            this.pnlLoggingSettings.Controls.Add(this.label14);
            this.pnlLoggingSettings.Controls.Add(this.label6);
            this.pnlLoggingSettings.Controls.Add(this.label4);
            this.pnlLoggingSettings.Controls.Add(this.cbMissedCalls);
            this.pnlLoggingSettings.Controls.Add(this.btBrowseArchivePath);
            this.pnlLoggingSettings.Controls.Add(this.cbAnsweredCalls);
            this.pnlLoggingSettings.Controls.Add(this.tbArchivePath);
            resources.ApplyResources(this.pnlLoggingSettings, "pnlLoggingSettings");
            this.pnlLoggingSettings.Name = "pnlLoggingSettings";
            // panel1
            this.panel1.Controls.Add(this.nudVideoLength);
            this.panel1.Controls.Add(this.nudSnapshotCount);
            this.panel1.Controls.Add(this.lblPrebufferUnits);
            this.panel1.Controls.Add(this.rbTakeSnapshots);
            this.panel1.Controls.Add(this.nudPrebufferLength);
            this.panel1.Controls.Add(this.nudSnapshotInterval);
            this.panel1.Controls.Add(this.rbRecordVideo);
            this.panel1.Controls.Add(this.lblInterval);
            this.panel1.Controls.Add(this.lblVideoUnits);
            this.panel1.Controls.Add(this.cbEnablePrebuffer);
            this.panel1.Controls.Add(this.lblSnapshotUnits);
            this.panel1.Controls.Add(this.lblIntervalUnits);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // nudVideoLength
            this.nudVideoLength.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.nudVideoLength, "nudVideoLength");
            this.nudVideoLength.Maximum = new decimal(new int[] { 300, 0, 0, 0 });
            this.nudVideoLength.Minimum = new decimal(new int[] { 5, 0, 0, 0 });
            this.nudVideoLength.Name = "nudVideoLength";
            this.nudVideoLength.Value = new decimal(new int[] { 30, 0, 0, 0 });
            this.nudVideoLength.ValueChanged += new System.EventHandler(this.nudVideoLength_ValueChanged);
            // nudSnapshotCount
            this.nudSnapshotCount.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.nudSnapshotCount, "nudSnapshotCount");
            this.nudSnapshotCount.Maximum = new decimal(new int[] { 5, 0, 0, 0 });
            this.nudSnapshotCount.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudSnapshotCount.Name = "nudSnapshotCount";
            this.nudSnapshotCount.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudSnapshotCount.ValueChanged += new System.EventHandler(this.nudSnapshotCount_ValueChanged);
            // lblPrebufferUnits
            resources.ApplyResources(this.lblPrebufferUnits, "lblPrebufferUnits");
            this.lblPrebufferUnits.Name = "lblPrebufferUnits";
            // rbTakeSnapshots
            resources.ApplyResources(this.rbTakeSnapshots, "rbTakeSnapshots");
            this.rbTakeSnapshots.Checked = true;
            this.rbTakeSnapshots.Name = "rbTakeSnapshots";
            this.rbTakeSnapshots.TabStop = true;
            this.rbTakeSnapshots.UseVisualStyleBackColor = true;
            this.rbTakeSnapshots.CheckedChanged += new System.EventHandler(this.rbTakeSnapshots_CheckedChanged);
            // nudPrebufferLength
            this.nudPrebufferLength.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.nudPrebufferLength, "nudPrebufferLength");
            this.nudPrebufferLength.Maximum = new decimal(new int[] { 5, 0, 0, 0 });
            this.nudPrebufferLength.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudPrebufferLength.Name = "nudPrebufferLength";
            this.nudPrebufferLength.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudPrebufferLength.ValueChanged += new System.EventHandler(this.nudPrebufferLength_ValueChanged);
            // nudSnapshotInterval
            this.nudSnapshotInterval.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.nudSnapshotInterval, "nudSnapshotInterval");
            this.nudSnapshotInterval.Maximum = new decimal(new int[] { 5, 0, 0, 0 });
            this.nudSnapshotInterval.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudSnapshotInterval.Name = "nudSnapshotInterval";
            this.nudSnapshotInterval.Value = new decimal(new int[] { 2, 0, 0, 0 });
            this.nudSnapshotInterval.ValueChanged += new System.EventHandler(this.nudSnapshotInterval_ValueChanged);
            // rbRecordVideo
            resources.ApplyResources(this.rbRecordVideo, "rbRecordVideo");
            this.rbRecordVideo.Name = "rbRecordVideo";
            this.rbRecordVideo.TabStop = true;
            this.rbRecordVideo.UseVisualStyleBackColor = true;
            // lblInterval
            resources.ApplyResources(this.lblInterval, "lblInterval");
            this.lblInterval.Name = "lblInterval";
            // lblVideoUnits
            resources.ApplyResources(this.lblVideoUnits, "lblVideoUnits");
            this.lblVideoUnits.Name = "lblVideoUnits";
            // lblSnapshotUnits
            resources.ApplyResources(this.lblSnapshotUnits, "lblSnapshotUnits");
            this.lblSnapshotUnits.Name = "lblSnapshotUnits";
            // lblIntervalUnits
            resources.ApplyResources(this.lblIntervalUnits, "lblIntervalUnits");
            this.lblIntervalUnits.Name = "lblIntervalUnits";
            // label5
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // label14
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // label6
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // label4
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // cbMissedCalls
            resources.ApplyResources(this.cbMissedCalls, "cbMissedCalls");
            this.cbMissedCalls.Name = "cbMissedCalls";
            this.cbMissedCalls.UseVisualStyleBackColor = true;
            this.cbMissedCalls.CheckedChanged += new System.EventHandler(this.cbMissedCalls_CheckedChanged);
            // btBrowseArchivePath
            this.btBrowseArchivePath.AutoUnclampOnTimeout = true;
            this.btBrowseArchivePath.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.btBrowseArchivePath.BackgroundDisplayed = true;
            this.btBrowseArchivePath.BorderColor = System.Drawing.Color.Transparent;
            this.btBrowseArchivePath.BorderDisplayed = false;
            this.btBrowseArchivePath.ClampDelay = 0;
            this.btBrowseArchivePath.FlatAppearance.BorderSize = 0;
            this.btBrowseArchivePath.FocusRectangleEnabled = false;
            this.btBrowseArchivePath.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            resources.ApplyResources(this.btBrowseArchivePath, "btBrowseArchivePath");
            this.btBrowseArchivePath.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btBrowseArchivePath.ImageBorderEnabled = false;
            this.btBrowseArchivePath.ImageClampedMouseOver = null;
            this.btBrowseArchivePath.ImageDropShadow = false;
            this.btBrowseArchivePath.ImageFocused = null;
            this.btBrowseArchivePath.ImageInactive = null;
            this.btBrowseArchivePath.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("btBrowseArchivePath.ImageMouseOver")));
            this.btBrowseArchivePath.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btBrowseArchivePath.ImageNormal")));
            this.btBrowseArchivePath.ImagePressed = ((System.Drawing.Image)(resources.GetObject("btBrowseArchivePath.ImagePressed")));
            this.btBrowseArchivePath.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btBrowseArchivePath.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btBrowseArchivePath.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btBrowseArchivePath.InnerBorderEnabled = false;
            this.btBrowseArchivePath.Name = "btBrowseArchivePath";
            this.btBrowseArchivePath.OffsetPressedContent = false;
            this.btBrowseArchivePath.StretchImage = true;
            this.btBrowseArchivePath.TextDropShadow = true;
            this.btBrowseArchivePath.UseVisualStyleBackColor = false;
            this.btBrowseArchivePath.Click += new System.EventHandler(this.btBrowseArchivePath_Click);
            // cbAnsweredCalls
            resources.ApplyResources(this.cbAnsweredCalls, "cbAnsweredCalls");
            this.cbAnsweredCalls.Name = "cbAnsweredCalls";
            this.cbAnsweredCalls.UseVisualStyleBackColor = true;
            this.cbAnsweredCalls.CheckedChanged += new System.EventHandler(this.cbAnsweredCalls_CheckedChanged);
            // tbArchivePath
            this.tbArchivePath.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.tbArchivePath, "tbArchivePath");
            this.tbArchivePath.Name = "tbArchivePath";
            this.tbArchivePath.ReadOnly = true;
            // tlpSettingsButtons
            resources.ApplyResources(this.tlpSettingsButtons, "tlpSettingsButtons");
            this.tlpSettingsButtons.Controls.Add(this.btDefaultSettings, 0, 0);
            this.tlpSettingsButtons.Controls.Add(this.btSaveSettings, 1, 0);
            this.tlpSettingsButtons.Name = "tlpSettingsButtons";
            // btDefaultSettings
            resources.ApplyResources(this.btDefaultSettings, "btDefaultSettings");
            this.btDefaultSettings.AutoUnclampOnTimeout = true;
            this.btDefaultSettings.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.btDefaultSettings.BackgroundDisplayed = true;
            this.btDefaultSettings.BorderColor = System.Drawing.Color.Transparent;
            this.btDefaultSettings.BorderDisplayed = false;
            this.btDefaultSettings.ClampDelay = 0;
            this.btDefaultSettings.FlatAppearance.BorderSize = 0;
            this.btDefaultSettings.FocusRectangleEnabled = false;
            this.btDefaultSettings.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.btDefaultSettings.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btDefaultSettings.ImageBorderEnabled = false;
            this.btDefaultSettings.ImageClampedMouseOver = null;
            this.btDefaultSettings.ImageDropShadow = false;
            this.btDefaultSettings.ImageFocused = null;
            this.btDefaultSettings.ImageInactive = null;
            this.btDefaultSettings.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("btDefaultSettings.ImageMouseOver")));
            this.btDefaultSettings.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btDefaultSettings.ImageNormal")));
            this.btDefaultSettings.ImagePressed = ((System.Drawing.Image)(resources.GetObject("btDefaultSettings.ImagePressed")));
            this.btDefaultSettings.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btDefaultSettings.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btDefaultSettings.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btDefaultSettings.InnerBorderEnabled = false;
            this.btDefaultSettings.Name = "btDefaultSettings";
            this.btDefaultSettings.OffsetPressedContent = false;
            this.btDefaultSettings.StretchImage = true;
            this.btDefaultSettings.TextDropShadow = true;
            this.btDefaultSettings.UseVisualStyleBackColor = false;
            this.btDefaultSettings.Click += new System.EventHandler(this.btDefaultSettings_Click);
            // btSaveSettings
            resources.ApplyResources(this.btSaveSettings, "btSaveSettings");
            this.btSaveSettings.AutoUnclampOnTimeout = true;
            this.btSaveSettings.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.btSaveSettings.BackgroundDisplayed = true;
            this.btSaveSettings.BorderColor = System.Drawing.Color.Transparent;
            this.btSaveSettings.BorderDisplayed = false;
            this.btSaveSettings.ClampDelay = 0;
            this.btSaveSettings.FlatAppearance.BorderSize = 0;
            this.btSaveSettings.FocusRectangleEnabled = false;
            this.btSaveSettings.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.btSaveSettings.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btSaveSettings.ImageBorderEnabled = false;
            this.btSaveSettings.ImageClampedMouseOver = null;
            this.btSaveSettings.ImageDropShadow = false;
            this.btSaveSettings.ImageFocused = null;
            this.btSaveSettings.ImageInactive = null;
            this.btSaveSettings.ImageMouseOver = ((System.Drawing.Image)(resources.GetObject("btSaveSettings.ImageMouseOver")));
            this.btSaveSettings.ImageNormal = ((System.Drawing.Image)(resources.GetObject("btSaveSettings.ImageNormal")));
            this.btSaveSettings.ImagePressed = ((System.Drawing.Image)(resources.GetObject("btSaveSettings.ImagePressed")));
            this.btSaveSettings.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btSaveSettings.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btSaveSettings.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btSaveSettings.InnerBorderEnabled = false;
            this.btSaveSettings.Name = "btSaveSettings";
            this.btSaveSettings.OffsetPressedContent = false;
            this.btSaveSettings.StretchImage = true;
            this.btSaveSettings.TextDropShadow = true;
            this.btSaveSettings.UseVisualStyleBackColor = false;
            this.btSaveSettings.Click += new System.EventHandler(this.btSaveSettings_Click);
            // header
            this.header.BackColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.header.BtCloseVisible = true;
            this.header.BtMaximizeVisible = true;
            this.header.BtMinimizeVisible = true;
            resources.ApplyResources(this.header, "header");
            this.header.DisableMove = false;
            this.header.IconMouseOver = null;
            this.header.IconMousePressed = null;
            this.header.IconNormal = ((System.Drawing.Image)(resources.GetObject("header.IconNormal")));
            this.header.Name = "header";
            this.header.Parent = this;
            // CallLogForm
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.tcCallLog);
            this.Controls.Add(this.header);
            this.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "CallLogForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CallLogForm_FormClosing);
            this.Load += new System.EventHandler(this.CallLogForm_Load);
            this.Shown += new System.EventHandler(this.CallLogForm_Shown);
            this.ResizeBegin += new System.EventHandler(this.CallLogForm_ResizeBegin);
            this.ResizeEnd += new System.EventHandler(this.CallLogForm_ResizeEnd);
            this.VisibleChanged += new System.EventHandler(this.CallLogForm_VisibleChanged);
            this.tcCallLog.ResumeLayout(false);
            this.tWatch.ResumeLayout(false);
            this.pnlVideo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.loadingAnimation)).EndInit();
            this.tlpControl.ResumeLayout(false);
            this.tlpControl.PerformLayout();
            this.pnlAudio.ResumeLayout(false);
            this.pnlAudio.PerformLayout();
            this.pnlFilters.ResumeLayout(false);
            this.pnlLeftBottom.ResumeLayout(false);
            this.pnlLeftTop.ResumeLayout(false);
            this.pnlLeftTop.PerformLayout();
            this.tCallLogSettings.ResumeLayout(false);
            this.pnlIntercomSettings.ResumeLayout(false);
            this.pnlIntercomSettings.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.pnlAutocleanSettings.ResumeLayout(false);
            this.pnlAutocleanSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDeleteMaxTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudDeleteMaxSize)).EndInit();
            this.flpDiskSpace.ResumeLayout(false);
            this.flpDiskSpace.PerformLayout();
            this.pnlLoggingSettings.ResumeLayout(false);
            this.pnlLoggingSettings.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudVideoLength)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSnapshotCount)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudPrebufferLength)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSnapshotInterval)).EndInit();
            this.tlpSettingsButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private Peldatro.Intercom.Components.FormHeader header;
        private Peldatro.Intercom.Components.TablessControl tcCallLog;
        private System.Windows.Forms.TabPage tWatch;
        private System.Windows.Forms.TabPage tCallLogSettings;
        private System.Windows.Forms.Label lblIntervalUnits;
        private System.Windows.Forms.Label lblInterval;
        private System.Windows.Forms.Label lblSnapshotUnits;
        private System.Windows.Forms.TextBox tbArchivePath;
        private XCtrls_i.BitmapButton btBrowseArchivePath;
        private System.Windows.Forms.FlowLayoutPanel flpDiskSpace;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label lblArchiveSpace;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label lblFreeDiskSpace;
        private System.Windows.Forms.Label lblDeleteMaxTime;
        private System.Windows.Forms.Label lblDeleteMaxSize;
        private System.Windows.Forms.CheckBox cbDeleteByTime;
        private System.Windows.Forms.CheckBox cbDeleteBySize;
        private System.Windows.Forms.CheckedListBox clbLogIntercoms;
        private System.Windows.Forms.CheckBox cbForAll;
        private System.Windows.Forms.TableLayoutPanel tlpSettingsButtons;
        private XCtrls_i.BitmapButton btDefaultSettings;
        private XCtrls_i.BitmapButton btSaveSettings;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox cbAnsweredCalls;
        private System.Windows.Forms.CheckBox cbMissedCalls;
        private System.Windows.Forms.Panel pnlFilters;
        private Peldatro.Intercom.Controls.RecordList recordList;
        private Peldatro.Intercom.Controls.CalendarFilter calendarFilter;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.CheckBox cbByUser;
        private System.Windows.Forms.CheckBox cbAnswered;
        private System.Windows.Forms.CheckBox cbMissed;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel pnlLeftBottom;
        private System.Windows.Forms.CheckedListBox clbRecordIntercoms;
        private System.Windows.Forms.Panel pnlDelim;
        private System.Windows.Forms.CheckBox cbAllIntercoms;
        private System.Windows.Forms.Panel pnlLeftTop;
        private VisualComponents.VisualScale volumeScale;
        private VisualComponents.TimeScale timeScale;
        private System.Windows.Forms.Panel pMyRecords;
        private System.Windows.Forms.Panel pAnswered;
        private System.Windows.Forms.Panel pMissed;
        private System.Windows.Forms.Panel pnlLoggingSettings;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Panel pnlAutocleanSettings;
        private System.Windows.Forms.Panel pnlIntercomSettings;
        private System.Windows.Forms.Panel panel2;
        private Peldatro.Intercom.Components.DBTableLayoutPanel tlpControl;
        private Peldatro.Intercom.Controls.DoubleBufferedPanel pnlAudio;
        private System.Windows.Forms.CheckBox cbNewMissed;
        private Peldatro.Intercom.Controls.PlaybackController pnlControlButtons;
        private System.Windows.Forms.Panel pnlAudioOn;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.RadioButton rbTakeSnapshots;
        private System.Windows.Forms.RadioButton rbRecordVideo;
        private System.Windows.Forms.Label lblVideoUnits;
        private System.Windows.Forms.CheckBox cbEnablePrebuffer;
        private System.Windows.Forms.Label lblPrebufferUnits;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Panel panel3;
        private XCtrls_i.BitmapButton btOverview;
        private System.Windows.Forms.Label lblPlaybackStat;
        private System.Windows.Forms.Panel pnlVideo;
        private Peldatro.Intercom.Controls.ParanoidNumericUpDown nudSnapshotInterval;
        private Peldatro.Intercom.Controls.ParanoidNumericUpDown nudDeleteMaxTime;
        private Peldatro.Intercom.Controls.ParanoidNumericUpDown nudDeleteMaxSize;
        private Peldatro.Intercom.Controls.ParanoidNumericUpDown nudPrebufferLength;
        private Peldatro.Intercom.Controls.ParanoidNumericUpDown nudSnapshotCount;
        private System.Windows.Forms.NumericUpDown nudVideoLength;
        private System.Windows.Forms.CheckBox cbSDCard;
        private System.Windows.Forms.Panel panel4;
        private XCtrls_i.BitmapButton btLoadRemoteRecords;
        private System.Windows.Forms.PictureBox loadingAnimation;
    }
}
