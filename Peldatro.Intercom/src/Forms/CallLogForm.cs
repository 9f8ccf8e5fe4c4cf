/*
 * Shows recorded intercom calls and lets the user play them back and edit call-logging settings,
 * all in one form that is hidden and shown again. Record sets are built on thread-pool threads
 * (ShowUp → SetRecordsAsync → SetRecords_worker). ApplyFilters then filters them on the UI thread
 * using the type checkboxes, the calendar and the intercom list, and hands the result to
 * recordList. Selecting a record routes StartPlaying, ResumePlaying and ShowOneFrame through one
 * background worker, which runs only the latest requested operation against the shared
 * FramePresentController. The settings tab edits a copy of the application settings plus a
 * per-intercom enabled list, and writes both only on save. UI updates from other threads go
 * through the SynchronizationContext captured in the constructor, or through Invoke.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

using Peldatro.Camera;
using Peldatro.RecordFileStream;
using Peldatro.RecordFileStreamBase;
using Peldatro.Intercom.Settings;
using Peldatro.Intercom.Recording;
using Peldatro.Intercom.Components;
using Peldatro.ApplicationEnviroment;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Intercom.Forms
{
    using Controls;
    using log4net;
    using VideoSource;
    using Messages = Peldatro.Intercom.Messages;

    public partial class CallLogForm : Form
    {
        /// <summary>
        /// Singleton backing field. ShowUp replaces it with a fresh form once the old one is
        /// disposed; otherwise the same form is hidden and shown again.
        /// </summary>
        private static CallLogForm instance;
        ILog _log = LogManager.GetLogger(typeof(CallLogForm));
        /// <summary>
        /// Captured on the constructing thread. Every Post and Send below relies on this being the
        /// UI thread's context, so the form must be created on the UI thread.
        /// </summary>
        SynchronizationContext _syncContext;
        /// <summary>
        /// Editable copy of the main settings. The settings handlers write into it, and its
        /// IsWriteNeeded decides whether Save is enabled; it is rebuilt by PrepareSettingsTab and
        /// after each save.
        /// </summary>
        AppSettings _newAppSettings;
        /// <summary>
        /// Per-intercom logging flags as last saved, index-aligned with GetIntercomNames. They are
        /// compared element by element with _newCallLogEnabledStates to detect unsaved changes.
        /// </summary>
        List<bool> _initialCallLogEnabledStates;
        List<bool> _newCallLogEnabledStates;
        /// <summary>
        /// Archive, in-progress and SD-card records. It is null until the first SetRecords_worker
        /// run finishes, and ApplyFilters treats null as "not loaded yet".
        /// </summary>
        RecordSetInfo _allRecords;
        /// <summary>
        /// Records shown in new-missed mode, rebuilt each time that mode is entered.
        /// </summary>
        RecordSetInfo _missedRecords;
        /// <summary>
        /// Day ranges chosen in the calendar. An empty list means ApplyFilters applies no date
        /// restriction.
        /// </summary>
        List<TimeSpanBound> _selectedIntervals = new List<TimeSpanBound>();
        /// <summary>
        /// Last window state other than Minimized, which ShowUp restores.
        /// </summary>
        FormWindowState _windowStateBeforeMinimize;
        BaseRecord _selectedRecord;
        /// <summary>
        /// Record whose files are loaded into the player. LoadRecord skips reloading when asked for
        /// this same record.
        /// </summary>
        BaseRecord _recordToPlay;
        /// <summary>
        /// Set by ApplyFilters when it runs before _allRecords exists, so that SetRecords_worker
        /// filters again once loading completes.
        /// </summary>
        bool _needRecordUpdateWhenLoaded;
        /// <summary>
        /// Makes cbNewMissed_CheckedChanged skip its own filtering while SetRecords_worker sets
        /// checkboxes.
        /// </summary>
        bool _suppressFilteringWhileSettingRecords;
        Peldatro.FilePlayerEx.FramePresentController _presenterController;
        SourceStreamCollection _sourceStreams;
        BackgroundWorker _asyncPresentationWorker;
        ManualResetEvent _asyncPresentationEvent;
        /// <summary>
        /// Holds only the latest requested presentation operation. A newer request overwrites an
        /// unprocessed older one, so rapid requests collapse into one.
        /// </summary>
        AsyncPresentationContext _lastAsyncPresentationOperation;
        /// <summary>
        /// True only after Close(true); otherwise closing just hides the form.
        /// </summary>
        bool _closeFormOnClose;
        /// <summary>
        /// True while the mouse button is down on the time scale, so the timer does not move the
        /// scale under the user's drag.
        /// </summary>
        bool _isTimeScaleMoved;
        /// <summary>
        /// Delayed repaints on size changes are allowed only after Shown and outside an interactive
        /// resize.
        /// </summary>
        bool _needPaintCurrentOnClientSizeChanged;
        System.Windows.Forms.Timer _updateTimeScaleTimer;
        /// <summary>
        /// Written by the frame callback on the player's thread and copied to the UI on every timer
        /// tick, together with the statistics text.
        /// </summary>
        DateTime _lastPresentedFrameTime;
        string _lastPresentedFrameStat;
        /// <summary>
        /// Maps a file name to the time its last error message was shown, so each file produces at
        /// most one message per second.
        /// </summary>
        Dictionary<string, DateTime> _reportedFrameStreamPreloadErrors = new Dictionary<string, DateTime>();
        /// <summary>
        /// Time of the Shown event; it stays DateTime.MinValue until then. Several handlers treat
        /// the first second after it specially.
        /// </summary>
        DateTime _shownTime;
        bool isMuted = false;
        /// <summary>
        /// Set when btOverview itself stops the overview, so recordList_OverviewFinished leaves the
        /// button's clamp state alone.
        /// </summary>
        bool btOverviewClicked;

        /// <summary>
        /// Reports audio as on only when the user has not muted and a player exists. The setter
        /// forces audio off while muted, whatever value is passed.
        /// </summary>
        public bool IsAudioOn
        {
            get => !isMuted && _presenterController?.IsAudioOn == true;
            set
            {
                if (_presenterController != null) _presenterController.IsAudioOn = isMuted ? false : value;
            }
        }

        /// <summary>
        /// Creates the form on first access; callers then use ShowUp to display it.
        /// </summary>
        public static CallLogForm Instance
        {
            get
            {
                if (instance == null) instance = new CallLogForm();
                return instance;
            }
        }

        public static void CreateCallLog()
        {
            if (instance == null) instance = new CallLogForm();
        }

        /// <summary>
        /// Private, so instances come only from Instance, CreateCallLog or ShowUp.
        /// </summary>
        CallLogForm()
        {
            InitializeComponent();            

            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw, true);

            Icon = Icon.FromHandle(global::Peldatro.Intercom.Properties.Resources.IconWindowJournal.GetHicon());

            _syncContext = SynchronizationContext.Current;

            // The 50 ms timer pulls the last presented frame time and statistics onto the time
            // scale and label. It is enabled only while the form is visible.
            _updateTimeScaleTimer = new System.Windows.Forms.Timer() { Interval = 50 };
            _updateTimeScaleTimer.Tick += _updateTimeScaleTimer_Tick;

            // The presentation worker starts here and loops until FormClosing cancels it. It
            // therefore lives as long as the form, across every hide and show.
            _asyncPresentationWorker = new BackgroundWorker() { WorkerSupportsCancellation = true };
            _asyncPresentationWorker.DoWork += asyncPresentationWorker_DoWork;
            _asyncPresentationEvent = new ManualResetEvent(false);
            _asyncPresentationWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Lets the borderless form grow up to the largest screen. MaximumSize becomes the
        /// per-dimension maximum of the current size and every screen's bounds: with a 1920x1080
        /// and a 1280x1440 screen it becomes at least 1920x1440.
        /// </summary>
        private void CallLogForm_Load(object sender, EventArgs e)
        {
            MaximumSize = Size;
            foreach(var scr in Screen.AllScreens)
            {
                MaximumSize = new Size(Math.Max(MaximumSize.Width, scr.Bounds.Width), Math.Max(MaximumSize.Height, scr.Bounds.Height));
            }
            Activated += CallLogForm_Activated;
        }

        /// <summary>
        /// Each activation sets the player's audio from the user's mute choice and mutes the
        /// intercom manager.
        /// </summary>
        private void CallLogForm_Activated(object sender, EventArgs e)
        {
            if (_presenterController != null) _presenterController.IsAudioOn = !isMuted;
            IntercomManager.Instance.IsMute = true;
        }

        private void CallLogForm_Shown(object sender, EventArgs e)
        {
            _needPaintCurrentOnClientSizeChanged = true;
            _shownTime = DateTime.Now;
        }

        /// <summary>
        /// Creates the player only when none exists or the old one was disposed (FormClosing nulls
        /// it), so ShowUp can call this on every display. The player renders into pnlVideo's window
        /// handle and starts paused. Failures are published rather than thrown and leave
        /// _presenterController null, which every playback method checks.
        /// </summary>
        private void InitPresenterController()
        {
            try
            {
                if (_presenterController == null || _presenterController.IsDisposed)
                {
                    if (pnlVideo == null || pnlVideo.IsDisposed) pnlVideo = new Panel();

                    _presenterController = new Peldatro.FilePlayerEx.FramePresentController(pnlVideo.Handle, 0);

                    _presenterController.BeforeNextFramePresented += _presenterController_BeforeNextFramePresented;
                    _presenterController.HighBoundAutoPresentReached += _presenterController_HighBoundAutoPresentReached;

                    _presenterController.Pause();

                    _presenterController.IsOsdOn = false;
                    _presenterController.ParentFormAutoShow = false;
                    _presenterController.IsCyclicPresentation = false;
                    _presenterController.IsStatisticFormDisplayingEnabled = false;
                    _presenterController.PlayRate = 1.0;

                    // The volume range comes from the player, and the initial value sits two
                    // thirds of the way up. For a range of -10000 to 0 that is -10000 + 10000 / 3
                    // * 2 ≈ -3333.
                    volumeScale.Minimum = _presenterController.VolumeMin;
                    volumeScale.Maximum = _presenterController.VolumeMax;
                    volumeScale.Value = (volumeScale.Minimum + (volumeScale.Maximum - volumeScale.Minimum) / 3 * 2);
                    _presenterController.IsAudioOn = !isMuted;
                    _presenterController.Volume = (int)volumeScale.Value;

                    _presenterController.Visible = true;
                    // Each new player gets a new stream collection. Its load events drive the
                    // remote-records button animation, and its pool errors produce user messages.
                    _sourceStreams = new SourceStreamCollection();
                    _sourceStreams.LoadStarted += _sourceStreams_LoadStarted;
                    _sourceStreams.LoadEnded += _sourceStreams_LoadEnded;
                    _sourceStreams.PoolError += sourceStreams_PoolError;
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.InitPresenterControllerError, ex));
            }
        }

        public void Close(bool exitApp)
        {
            _closeFormOnClose = exitApp;
            Close();
        }

        /// <summary>
        /// Tears down playback on every close, whether the form is going away or only hiding.
        /// Handlers are detached and the fields nulled on the UI thread first, so later callbacks
        /// find no player. The slow Clear and Dispose calls then run on a thread-pool thread,
        /// working from local copies.
        /// </summary>
        private void CallLogForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (recordList.IsOverviewOn) recordList.StopOverview();
                recordList.SetRecords(new List<BaseRecord>());
                Peldatro.FilePlayerEx.FramePresentController tmpPresentController = null;
                if (_presenterController != null)
                {
                    PausePlaying();

                    _presenterController.BeforeNextFramePresented -= _presenterController_BeforeNextFramePresented;
                    _presenterController.HighBoundAutoPresentReached -= _presenterController_HighBoundAutoPresentReached;
                    _sourceStreams.LoadStarted -= _sourceStreams_LoadStarted;
                    _sourceStreams.LoadEnded -= _sourceStreams_LoadEnded;
                    _sourceStreams.PoolError -= sourceStreams_PoolError;

                    tmpPresentController = _presenterController;
                    _presenterController = null;
                }

                var tmpMissedRecords = _missedRecords;
                var tmpAllRecords = _allRecords;
                var tmpStreams = _sourceStreams;
                _missedRecords = null;
                _allRecords = null;
                _sourceStreams = null;
                ThreadPool.QueueUserWorkItem(obj =>
                {
                    try
                    {
                        if (tmpMissedRecords != null)
                        {
                            tmpMissedRecords.Clear();
                        }
                        if (tmpAllRecords != null)
                        {
                            tmpAllRecords.Clear();
                        }
                        if (tmpPresentController != null) tmpPresentController.Dispose();
                        if (tmpStreams != null)
                        {
                            tmpStreams.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new Exception(ErrorMessages.CallLogFormClosingError, ex));
                    }
                }
                );

                // Only a real exit stops the timer and the worker. CancelAsync flags the
                // cancellation, and Set wakes the worker's wait so its loop ends at once rather
                // than after its one-second timeout. Otherwise the close is cancelled and the form
                // hidden, which keeps the singleton alive for ShowUp.
                if (_closeFormOnClose)
                {
                    recordList.CancelThumbnailPreparationAndOverview();
                    _updateTimeScaleTimer.Stop();
                    _updateTimeScaleTimer.Dispose();
                    _asyncPresentationWorker.CancelAsync();
                    _asyncPresentationEvent.Set();
                }
                else
                {
                    Hide();
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.CallLogFormClosingError, ex));
            }
        }

        /// <summary>
        /// Displays the singleton, optionally with a list of missed-call records for new-missed
        /// mode; when records is null only the archive is loaded. A call on a stale instance is
        /// forwarded to the current one. A hidden form has its SD-card state reset and settings
        /// refreshed, then is shown and loaded. A minimized form is refreshed, loaded and restored
        /// to its saved state. A visible, enabled form is reloaded and brought to front. A disabled
        /// form, as during an SD search, is left untouched.
        /// </summary>
        public void ShowUp(List<BaseRecord> records = null, string interName = null)
        {
            if (instance.IsDisposed) instance = new CallLogForm();
            if (instance != this)
            {
                instance.ShowUp(records, interName);
                return;
            }
            if (!instance.Visible)
            {
                cbSDCard.Checked = btLoadRemoteRecords.Visible = false;
                PrepareSettingsTab();
                instance.Show();
                instance.SetRecordsAsync(records, interName);
            }
            else if (instance.WindowState == FormWindowState.Minimized)
            {
                PrepareSettingsTab();
                instance.SetRecordsAsync(records, interName);
                instance.WindowState = _windowStateBeforeMinimize;
            }
            else
                if (instance.Enabled)
            {
                instance.SetRecordsAsync(records, interName);
                instance.BringToFront();
                instance.Activate();
            }
            // TopMost follows full-screen mode or the ShowTopMost setting. In full-screen mode the
            // display manager's active form becomes the owner. The player is recreated if closing
            // disposed it, and the record tab is selected.
            if (instance.Enabled)
            {
                if (DisplayManager.Instance.IsFullscreenMode || MainSettingsForm.Instance.AppSettings.ShowTopMost)
                    instance.TopMost = true;
                else
                    instance.TopMost = false;
                if (DisplayManager.Instance.IsFullscreenMode)
                    instance.Owner = (Form)DisplayManager.Instance.ActiveForm;
                else
                    instance.Owner = null;
                this.InitPresenterController();
                tcCallLog.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Resets the settings tab from the saved state. It takes a fresh copy of the settings and
        /// two separately fetched state lists, one kept as the baseline and one for editing, so
        /// edits never touch the baseline. The archive folder is created if missing before disk
        /// statistics are read from it.
        /// </summary>
        private void PrepareSettingsTab()
        {
            _newAppSettings = new AppSettings(MainSettingsForm.Instance.AppSettings);
            _initialCallLogEnabledStates = IntercomManager.Instance.GetCallLogEnabledStates();
            _newCallLogEnabledStates = IntercomManager.Instance.GetCallLogEnabledStates();

            if (!Directory.Exists(_newAppSettings.CallLogArchivePath))
                Directory.CreateDirectory(_newAppSettings.CallLogArchivePath);
            DiskAndArchiveStatToFormAsync();
            AppSettingsToForm(_newAppSettings);
            IntercomSettingsToForm(_initialCallLogEnabledStates);
            nudDeleteMaxTime.Enabled = lblDeleteMaxTime.Enabled = cbDeleteByTime.Checked;
            nudDeleteMaxSize.Enabled = lblDeleteMaxSize.Enabled = cbDeleteBySize.Checked;
        }

        /// <summary>
        /// Fills the controls from the settings. Both the snapshot and the video controls get
        /// values: the active action's come from the settings, the other's from its type's
        /// defaults. A prebuffer length of zero or less means off, and the box then shows 1.
        /// Assigning values raises the controls' change handlers, which write the values back into
        /// _newAppSettings.
        /// </summary>
        private void AppSettingsToForm(AppSettings settings)
        {
            cbMissedCalls.Checked = settings.CallLogRecordMissedCalls;
            cbAnsweredCalls.Checked = settings.CallLogRecordAnsweredCalls;
            if (settings.CallLogActionSettings is CallLogSnapshotSettings)
            {
                CallLogSnapshotSettings snapshotSettings = settings.CallLogActionSettings as CallLogSnapshotSettings;
                nudSnapshotCount.Value = snapshotSettings.SnapshotNum;
                nudSnapshotInterval.Value = snapshotSettings.SnapshotInterval;
                CallLogVideoSettings defaultVideoSettings = new CallLogVideoSettings();
                nudVideoLength.Value = defaultVideoSettings.VideoLength;
                cbEnablePrebuffer.Checked = defaultVideoSettings.PrebufferLength > 0;
                nudPrebufferLength.Value = defaultVideoSettings.PrebufferLength > 0 ? defaultVideoSettings.PrebufferLength : 1;
                rbTakeSnapshots.Checked = true;
            }
            else if (settings.CallLogActionSettings is CallLogVideoSettings)
            {
                CallLogSnapshotSettings defaultSnapshotSettings = new CallLogSnapshotSettings();
                nudSnapshotCount.Value = defaultSnapshotSettings.SnapshotNum;
                nudSnapshotInterval.Value = defaultSnapshotSettings.SnapshotInterval;
                CallLogVideoSettings videoSettings = settings.CallLogActionSettings as CallLogVideoSettings;
                nudVideoLength.Value = videoSettings.VideoLength;
                cbEnablePrebuffer.Checked = videoSettings.PrebufferLength > 0;
                nudPrebufferLength.Value = videoSettings.PrebufferLength > 0 ? videoSettings.PrebufferLength : 1;
                rbRecordVideo.Checked = true;
            }
            SwitchCallLogAction();
            tbArchivePath.Text = settings.CallLogArchivePath;
            // Autoclean limits are stored with a sign: positive means enabled, negative means
            // disabled but keeping the number. A stored -3 gives an unchecked box showing 3, and 3
            // gives a checked box showing 3.
            if (settings.CallLogAutocleanMaxSize > 0)
            {
                cbDeleteBySize.Checked = true;
                nudDeleteMaxSize.Value = settings.CallLogAutocleanMaxSize;
            }
            else
            {
                cbDeleteBySize.Checked = false;
                nudDeleteMaxSize.Value = -settings.CallLogAutocleanMaxSize;
            }
            if (settings.CallLogAutocleanMaxTime > 0)
            {
                cbDeleteByTime.Checked = true;
                nudDeleteMaxTime.Value = settings.CallLogAutocleanMaxTime;
            }
            else
            {
                cbDeleteByTime.Checked = false;
                nudDeleteMaxTime.Value = -settings.CallLogAutocleanMaxTime;
            }
        }

        /// <summary>
        /// The interval controls are enabled only when snapshots are chosen and the count exceeds
        /// 1. The prebuffer length needs both video mode and the prebuffer box.
        /// </summary>
        private void SwitchCallLogAction()
        {
            nudSnapshotCount.Enabled = lblSnapshotUnits.Enabled = rbTakeSnapshots.Checked;
            lblInterval.Enabled = lblIntervalUnits.Enabled = nudSnapshotInterval.Enabled = rbTakeSnapshots.Checked && nudSnapshotCount.Value > 1;
            nudVideoLength.Enabled = lblVideoUnits.Enabled = cbEnablePrebuffer.Enabled = rbRecordVideo.Checked;
            nudPrebufferLength.Enabled = lblPrebufferUnits.Enabled = rbRecordVideo.Checked && cbEnablePrebuffer.Checked;
        }

        /// <summary>
        /// Rebuilds the logging list, giving item i the state checkedStates[i]. The states must
        /// therefore be index-aligned with GetIntercomNames and at least as long. The "for all" box
        /// then shows whether every item is checked.
        /// </summary>
        private void IntercomSettingsToForm(List<bool> checkedStates)
        {
            clbLogIntercoms.Items.Clear();
            int i = 0;
            foreach (var name in IntercomManager.Instance.GetIntercomNames())
            {
                clbLogIntercoms.Items.Add(name, checkedStates[i]);
                i++;
            }
            SetAllCbCheckedState(cbForAll, clbLogIntercoms);
        }

        /// <summary>
        /// Reads archive size and free space off the UI thread and posts the text back. The path is
        /// passed as the work item's state, so the folder read is the one current when queued, even
        /// if another is picked before it runs. The worker takes the application culture so the
        /// "F2" numbers and unit text match the UI. For example, 12.3456 becomes "12.35", then the
        /// gigabyte label, then trailing spaces before the free-space label.
        /// </summary>
        private void DiskAndArchiveStatToFormAsync()
        {
            ThreadPool.QueueUserWorkItem(path =>
            {
                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                try
                {
                    string arc = ArchiveRecordManager.GetArchiveSize((string)path).ToString("F2") + " " + Messages.Gigabyte + "   ";
                    string disc = ArchiveRecordManager.GetFreeDiscSpace((string)path).ToString("F2") + " " + Messages.Gigabyte;
                    _syncContext.Post(obj2 =>
                        {
                            lblArchiveSpace.Text = arc;
                            lblFreeDiskSpace.Text = disc;
                        }, null);
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new Exception(ErrorMessages.CallLogArchiveStatToFormError, ex));
                }
            }, _newAppSettings.CallLogArchivePath);
        }

        /// <summary>
        /// Shows the wait cursor and leaves loading to a thread-pool thread. SetRecords_worker, or
        /// ApplyFilters in new-missed mode, restores the cursor.
        /// </summary>
        private void SetRecordsAsync(List<BaseRecord> records, string interName)
        {
            Cursor = Cursors.WaitCursor;
            ThreadPool.QueueUserWorkItem(SetRecords_worker, new object[] { records, interName });
        }

        /// <summary>
        /// Runs on a thread-pool thread and reaches controls only through ResetFiltersUI and
        /// _syncContext.Send, both of which block until the UI thread has done the work. With
        /// missed records it first shows them in new-missed mode and starts the overview. It then
        /// always loads the archive into _allRecords. The list is refreshed from the archive when
        /// there were no missed records, or when an earlier filter pass ran before loading
        /// finished.
        /// </summary>
        private void SetRecords_worker(object parameters)
        {
            try
            {
                List<DateTime> dates;
                List<string> names;
                object[] param = (object[])parameters;
                var missedRecords = param[0] as List<BaseRecord>;
                var interName = param[1] as string;
                // Keeps cbNewMissed_CheckedChanged from filtering while ResetFiltersUI sets
                // checkboxes; the finally block clears the flag.
                _suppressFilteringWhileSettingRecords = true;
                if (missedRecords != null)
                {
                    GetMissedCallsDatesAndInterNames(missedRecords, out dates, out names);
                    ResetFiltersUI(_missedRecords = new RecordSetInfo(missedRecords, dates, names, interName), false, true);
                    _syncContext.Send(obj =>
                    {
                        recordList.SetRecords(ApplyFilters());
                        Cursor = Cursors.Default;
                    }, null);
                    // Holds the overview back relative to Shown. Before Shown the wait is 999 +
                    // 100 ms; if Shown was 300 ms ago it is 300 + 100 = 400 ms; from 1000 ms on
                    // there is no wait.
                    int delayTime = _shownTime == DateTime.MinValue ? 999 : (int)DateTime.Now.Subtract(_shownTime).TotalMilliseconds;
                    if (delayTime < 1000) Thread.Sleep(delayTime + 100);
                    btOverview.SimulateClick();
                    recordList.StartOverview();
                }

                // storage records loaded separately
                var fileRecords = ArchiveRecordManager.GetArchiveRecords(out dates, out names);
                // Every configured intercom is added to the names even without archived records,
                // so each one appears in the intercom filter.
                List<string> intercomNames = IntercomManager.Instance.GetIntercomNames();
                foreach (var name in intercomNames)
                {
                    if (!names.Contains(name))
                    {
                        names.Add(name);
                    }
                }
                // The first load builds the set; later loads merge in only records not yet
                // present.
                if (_allRecords == null) _allRecords = new RecordSetInfo(fileRecords, dates, names);
                else _allRecords.AddUniqueFromRange(fileRecords, dates, names);
                // Each record the recording manager currently holds is passed to Replace on the
                // set.
                var cachedRecords = RecordingManager.Instance.GetCurrentRecords();
                foreach(var rec in cachedRecords)
                {
                    _allRecords.Replace(rec);
                }

                // Default filters are applied only for a plain archive load. After a deferred
                // filter pass, the user's current choices are kept. Either way the calendar is set
                // to today before filtering.
                if (missedRecords == null || _needRecordUpdateWhenLoaded)
                {
                    ResetFiltersUI(_allRecords, !_needRecordUpdateWhenLoaded);
                    _syncContext.Send(obj =>
                    {
                        calendarFilter.SelectDays(new List<DateTime>() { DateTime.Now });
                        recordList.SetRecords(ApplyFilters());
                        Cursor = Cursors.Default;
                    }, null);
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.CallLogSetRecordsError, ex));
            }
            finally
            {
                _needRecordUpdateWhenLoaded = false;
                _suppressFilteringWhileSettingRecords = false;
            }
        }

        /// <summary>
        /// Called when a new record appears, and all its work is posted to the UI thread. A record
        /// that PrependRecord accepts goes into _allRecords, and into _missedRecords too in
        /// new-missed mode. The filters are then rebuilt keeping the chosen days. Only the new
        /// record is filtered and prepended, not the whole set.
        /// </summary>
        public void AddRecordToBegin(BaseRecord rec)
        {
            _syncContext.Post(obj =>
            {
                string recName = "(not defined)";
                try
                {
                    if (rec != null) recName = rec.ToString();
                    // Only a missed-call record enables the new-missed box.
                    cbNewMissed.Enabled = rec.Attribute == RecordAttributes.MissedCall;
                    if (_allRecords.PrependRecord(rec))
                    {
                        if (cbNewMissed.Checked) _missedRecords.PrependRecord(rec);
                        ResetFiltersUI(cbNewMissed.Checked ? _missedRecords : _allRecords, false, cbNewMissed.Checked, true);
                        recordList.PrependRecords(ApplyFilters(rec));
                    }
                    btOverview.Enabled = recordList.RecordCount > 1;
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new Exception(String.Format(ErrorMessages.CallLogAddRecordToBeginError, recName), ex));
                }
            }
            , null);
        }

        /// <summary>
        /// Collects the distinct calendar days and intercom names of the missed records, in
        /// first-seen order. Dates are cut to the day, so two calls on one day count once.
        /// </summary>
        private void GetMissedCallsDatesAndInterNames(List<BaseRecord> missedRecords, out List<DateTime> dates, out List<string> names)
        {
            dates = new List<DateTime>();
            names = new List<string>();
            foreach (var rec in missedRecords)
            {
                if (!dates.Contains(rec.BeginDate.Date)) dates.Add(rec.BeginDate.Date);
                if (!names.Contains(rec.Source.Settings.Name)) names.Add(rec.Source.Settings.Name);
            }
        }

        /// <summary>
        /// Rebuilds the filter controls on the UI thread, blocking the caller until done.
        /// setDefault turns on the three type filters and leaves new-missed mode. Otherwise
        /// newMissed switches into new-missed mode, turning off the answered, user and SD-card
        /// filters and hiding the remote-records button. The intercom list is refilled from the
        /// set's filter table in enumeration order, which cbAllIntercoms_Click relies on. The
        /// calendar highlights follow the set's dates.
        /// </summary>
        private void ResetFiltersUI(RecordSetInfo recordsInfo, bool setDefault, bool newMissed = false, bool preserveSelectedDays = false)
        {
            _syncContext.Send(obj =>
            {
                if (setDefault)
                {
                    cbMissed.Checked = cbAnswered.Checked = cbByUser.Checked = true;
                    cbNewMissed.Enabled = EventManagement.EventManager.HasMissedCallsRecords;
                    cbNewMissed.Checked = false;
                }
                else
                    if (newMissed)
                {
                    cbMissed.Checked = true;
                    cbNewMissed.Checked = newMissed;
                    cbSDCard.Checked = cbAnswered.Checked = cbByUser.Checked = !newMissed;
                    btLoadRemoteRecords.Visible = false;
                }
                clbRecordIntercoms.Items.Clear();
                if (recordsInfo != null)
                foreach (var item in recordsInfo.IntercomFilterTable)
                {
                    clbRecordIntercoms.Items.Add(item.Key, item.Value);
                }
                // With no intercom names the "all" box is disabled and keeps its state.
                cbAllIntercoms.Enabled = recordsInfo != null && recordsInfo.IntercomNames.Count > 0;
                if (cbAllIntercoms.Enabled) SetAllCbCheckedState(cbAllIntercoms, clbRecordIntercoms);
                calendarFilter.HighlightDates(recordsInfo == null ? new List<DateTime>() : recordsInfo.Dates, preserveSelectedDays);
            }
            , null);
        }

        /// <summary>
        /// True when any intercom's edited logging flag differs from its baseline. Only the
        /// baseline's count is iterated, so both lists must have the same length.
        /// </summary>
        private bool IsCallLogEnabledStatesWriteNeeded()
        {
            for (int i = 0; i < _initialCallLogEnabledStates.Count; i++)
            {
                if (_initialCallLogEnabledStates[i] != _newCallLogEnabledStates[i])
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Draws the border of the borderless form. First comes a 4-pixel grey frame centred on a
        /// rectangle inset by 2, covering roughly the outer 4 pixels; then a 1-pixel dark outline
        /// on the outermost edge. Paint errors are swallowed.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                Rectangle r1 = new Rectangle(2, 2, this.Width - 4, this.Height - 4);
                Graphics g = e.Graphics;
                using (Pen p2 = new Pen(Color.FromArgb(81, 81, 81), 4))
                {
                    g.DrawRectangle(p2, r1);
                }
                Rectangle r2 = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
                using (Pen p1 = new Pen(Color.FromArgb(32, 32, 32)))
                {
                    g.DrawRectangle(p1, r2);
                }
            }
            catch { }
        }

        /// <summary>
        /// Escape goes through the normal close path, which hides the form unless Close(true) was
        /// called. F1 opens the PDF documentation. The key is still passed on to the base handler.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape) base.Close();
            if (keyData == Keys.F1) FileAssoc.OpenPdfDoc(this);
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Nine resize zones laid out as a 3x3 grid over the client area: corners R1, R3, R7 and
        /// R9, edges R2, R4, R6 and R8, and the interior R5.
        /// </summary>
        private Rectangle R1, R2, R3, R4, R5, R6, R7, R8, R9;

        /// <summary>
        /// Rebuilt on every resize. For an 800x600 client area with sideSize 8, the zones are R1
        /// (0,0,8,8), R2 (8,0,784,8), R3 (792,0,8,8), R4 (0,8,8,584), R6 (792,8,8,584), R7
        /// (0,592,8,8), R8 (8,592,784,8) and R9 (792,592,8,8).
        /// </summary>
        private void CalculateBounds()
        {
            int sideSize = 8, delta = 0;
            try
            {
                R1 = new Rectangle(new Point(ClientRectangle.X + delta, ClientRectangle.Y + delta), new Size(sideSize, sideSize));
                R2 = new Rectangle(new Point(ClientRectangle.X + R1.Width, ClientRectangle.Y + delta), new Size(ClientRectangle.Width - (R1.Width + delta) * 2, R1.Height));
                R3 = new Rectangle(new Point(ClientRectangle.X + R1.Width + R2.Width, ClientRectangle.Y + delta), new Size(sideSize, sideSize));

                R4 = new Rectangle(new Point(ClientRectangle.X + delta, ClientRectangle.Y + R1.Height + delta), new Size(R1.Width, ClientRectangle.Height - (R1.Height + delta) * 2));
                R5 = new Rectangle(new Point(ClientRectangle.X + R4.Width + delta, ClientRectangle.Y + R1.Height + delta), new Size(R2.Width, R4.Height));
                R6 = new Rectangle(new Point(ClientRectangle.X + R4.Width + R5.Width + delta, ClientRectangle.Y + R1.Height + delta), new Size(R3.Height, R4.Height));

                R7 = new Rectangle(new Point(ClientRectangle.X + delta, ClientRectangle.Y + R1.Height + R4.Height + delta), new Size(sideSize, sideSize));
                R8 = new Rectangle(new Point(ClientRectangle.X + R7.Width + delta, ClientRectangle.Y + R1.Height + R4.Height + delta), new Size(ClientRectangle.Width - (R7.Width + delta) * 2, R7.Height));
                R9 = new Rectangle(new Point(ClientRectangle.X + R7.Width + R8.Width + delta, ClientRectangle.Y + R1.Height + R4.Height + delta), new Size(sideSize, sideSize));
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.ResizeRegionsRecalcError, ex));
            }
        }

        /// <summary>
        /// Besides rebuilding the zones, keeps the loading animation centred in the video panel.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            CalculateBounds();
            loadingAnimation.Location =
                new Point((pnlVideo.Width - loadingAnimation.Width) / 2, (pnlVideo.Height - loadingAnimation.Height) / 2);
        }

        /// <summary>
        /// When a drag-resize ends, delayed repaints on size changes are allowed again and the
        /// current frame is repainted once.
        /// </summary>
        private void CallLogForm_ResizeEnd(object sender, EventArgs e)
        {
            _needPaintCurrentOnClientSizeChanged = true;
            if (_presenterController != null) _presenterController.PresentCurrent();
        }

        /// <summary>
        /// Suppresses the delayed repaint for each size step during a drag.
        /// </summary>
        private void CallLogForm_ResizeBegin(object sender, EventArgs e)
        {
            _needPaintCurrentOnClientSizeChanged = false;
        }

        /// <summary>
        /// A zero-width panel is not laid out yet. Otherwise the current frame is redrawn half a
        /// second after the panel becomes visible.
        /// </summary>
        private void pnlVideo_VisibleChanged(object sender, EventArgs e)
        {
            if (pnlVideo.ClientSize.Width == 0) return;
            if (pnlVideo.Visible) PresentCurrentFrameDelayed(500);
        }

        /// <summary>
        /// Remembers the window state to restore after minimizing: any change to Normal or
        /// Maximized is recorded. Minimizing stops the overview and pauses playback. Otherwise,
        /// when the player is not playing and repaints are allowed, the still frame is redrawn
        /// after 500 ms.
        /// </summary>
        protected override void OnClientSizeChanged(EventArgs e)
        {
            if (WindowState != _windowStateBeforeMinimize && WindowState != FormWindowState.Minimized)
                _windowStateBeforeMinimize = WindowState;

            base.OnClientSizeChanged(e);
            if (WindowState == FormWindowState.Minimized)
            {
                if (recordList.IsOverviewOn) recordList.StopOverview();
                PausePlaying();
                return;
            }
            if (_needPaintCurrentOnClientSizeChanged && _presenterController != null && _presenterController.PlayerStatus != PlayerStatus.Play)
            {
                PresentCurrentFrameDelayed(500);
            }
        }

        /// <summary>
        /// Redraws a still frame. With delayMs below 1 it draws _recordToPlay at the present time
        /// right away. Otherwise it waits on a thread-pool thread, then prefers _recordToPlay and
        /// falls back to the selection. If the player has presented nothing yet (PresentTime is
        /// DateTime.MinValue), it uses the record's display start. ShowOneFrame then runs directly
        /// on that background thread.
        /// </summary>
        private void PresentCurrentFrameDelayed(int delayMs)
        {
            if (_presenterController != null)
            {
                if (delayMs < 1)
                {
                    ShowOneFrame(_recordToPlay, _presenterController.PresentTime);
                    return;
                }
                ThreadPool.QueueUserWorkItem(obj =>
                {
                    Thread.Sleep(delayMs);
                    BaseRecord presentedRecord = _recordToPlay == null ? _selectedRecord : _recordToPlay;
                    DateTime presentedTime =
                        _presenterController.PresentTime == DateTime.MinValue && presentedRecord != null ? presentedRecord.DisplayBeginDate : _presenterController.PresentTime;
                    ShowOneFrame(presentedRecord, presentedTime);
                }
                );
            }
        }

        /// <summary>
        /// Cleared by every SetLoadingAnimationVisibleState call, which cancels a delayed show.
        /// </summary>
        private bool _showLoadingAnimationPending;
        /// <summary>
        /// Shows the loading animation only if nothing changed its state during the delay. With 250
        /// ms, a first frame that arrives within 250 ms hides the animation and clears the flag, so
        /// the animation never appears. Otherwise the previous frame is cleared and the animation
        /// is shown, provided a record is selected.
        /// </summary>
        private void ShowLoadingAnimationDelayed(int delayMs)
        {
            _showLoadingAnimationPending = true;
            if (delayMs < 1)
            {
                SetLoadingAnimationVisibleState(_selectedRecord != null);
                return;
            }
            ThreadPool.QueueUserWorkItem(obj =>
            {
                Thread.Sleep(delayMs);
                if (_showLoadingAnimationPending)
                {
                    // clear previous video frame
                    if (_presenterController != null) _presenterController.ClearDisplay();

                    // show animation
                    SetLoadingAnimationVisibleState(_selectedRecord != null);
                }
            }
            );
        }

        private void HideLoadingAnimation()
        {
            SetLoadingAnimationVisibleState(false);
        }

        /// <summary>
        /// Can be called from any thread. It marshals to the control's thread and does nothing when
        /// the visibility already matches.
        /// </summary>
        private void SetLoadingAnimationVisibleState(bool state)
        {
            _showLoadingAnimationPending = false;
            if (loadingAnimation.Visible != state)
            {
                if (loadingAnimation.InvokeRequired)
                {
                    loadingAnimation.Invoke(new MethodInvoker(() =>
                        {
                            loadingAnimation.Visible = state;
                        }
                    ));
                    return;
                }
                loadingAnimation.Visible = state;
            }
        }

        /// <summary>
        /// Switching tabs stops the overview and pauses playback. Entering the settings tab reloads
        /// it from the saved state, dropping unsaved edits.
        /// </summary>
        private void tcCallLog_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (recordList.IsOverviewOn) recordList.StopOverview();
            PausePlaying();
            if (tcCallLog.SelectedTab == tCallLogSettings) PrepareSettingsTab();
        }

        /// <summary>
        /// Gives the borderless form resize edges by answering WM_NCHITTEST (0x0084) while in
        /// Normal state. LParam holds the screen x in its low 16 bits and y in its high 16 bits.
        /// Both are cast to short so negative coordinates on monitors left of or above the primary
        /// stay negative. A point in a zone returns that zone's border code; everything else, and
        /// any maximized window, goes to the base handler.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 0x0084 && WindowState == FormWindowState.Normal)
            {
                // hit test
                Point pos = new Point((short)(m.LParam.ToInt32() & 0xffff), (short)((m.LParam.ToInt32() >> 16) & 0xffff));
                pos = PointToClient(pos);

                if (R9.Contains(pos))
                {
                    m.Result = (IntPtr)17; // HTBOTTOMRIGHT;
                    return;
                }
                else if (R8.Contains(pos))
                {
                    m.Result = (IntPtr)15; // HTBOTTOM;
                    return;
                }
                else if (R6.Contains(pos))
                {
                    m.Result = (IntPtr)11; // HTRIGHT;
                    return;
                }
                else if (R7.Contains(pos))
                {
                    m.Result = (IntPtr)16; // HTBOTTOMLEFT;
                    return;
                }
                else if (R3.Contains(pos))
                {
                    m.Result = (IntPtr)14; //  HTTOPRIGHT;
                    return;
                }
                else if (R4.Contains(pos))
                {
                    m.Result = (IntPtr)10; //  HTLEFT;
                    return;
                }
                else if (R2.Contains(pos))
                {
                    m.Result = (IntPtr)12; //  HTTOP;
                    return;
                }
                else if (R1.Contains(pos))
                {
                    m.Result = (IntPtr)13; //  HTTOPLEFT;
                    return;
                }
            }
            // Not hit test
            base.WndProc(ref m);
        }

        #region tcCallLog events
        /// <summary>
        /// Like every settings handler below, writes the control's value into _newAppSettings. Save
        /// is then enabled only while the copy differs from the saved settings or any intercom flag
        /// differs from its baseline.
        /// </summary>
        private void cbMissedCalls_CheckedChanged(object sender, EventArgs e)
        {
            _newAppSettings.CallLogRecordMissedCalls = cbMissedCalls.Checked;
            btSaveSettings.Enabled = _newAppSettings.IsWriteNeeded || IsCallLogEnabledStatesWriteNeeded();
        }

        private void cbAnsweredCalls_CheckedChanged(object sender, EventArgs e)
        {
            _newAppSettings.CallLogRecordAnsweredCalls = cbAnsweredCalls.Checked;
            btSaveSettings.Enabled = _newAppSettings.IsWriteNeeded || IsCallLogEnabledStatesWriteNeeded();
        }

        /// <summary>
        /// The interval controls follow the count even before settings exist. The count is written
        /// as the action's Param1 string, but only while the snapshot action is active, so video
        /// settings are never overwritten.
        /// </summary>
        private void nudSnapshotCount_ValueChanged(object sender, EventArgs e)
        {
            lblInterval.Enabled = lblIntervalUnits.Enabled = nudSnapshotInterval.Enabled = nudSnapshotCount.Value > 1;
            if (_newAppSettings != null && _newAppSettings.CallLogActionSettings is CallLogSnapshotSettings)
            {
                _newAppSettings.CallLogActionSettings.Param1 = ((int)nudSnapshotCount.Value).ToString();
                btSaveSettings.Enabled = _newAppSettings.IsWriteNeeded || IsCallLogEnabledStatesWriteNeeded();
            }
        }

        /// <summary>
        /// The interval is the snapshot action's Param2, again written only in snapshot mode.
        /// </summary>
        private void nudSnapshotInterval_ValueChanged(object sender, EventArgs e)
        {
            if (_newAppSettings != null && _newAppSettings.CallLogActionSettings is CallLogSnapshotSettings)
            {
                _newAppSettings.CallLogActionSettings.Param2 = ((int)nudSnapshotInterval.Value).ToString();
                btSaveSettings.Enabled = _newAppSettings.IsWriteNeeded || IsCallLogEnabledStatesWriteNeeded();
            }
        }

        /// <summary>
        /// Applies the "all" box to every intercom, in both the list and the edited flags.
        /// </summary>
        private void cbForAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < clbLogIntercoms.Items.Count; i++)
            {
                clbLogIntercoms.SetItemChecked(i, cbForAll.Checked);
                _newCallLogEnabledStates[i] = cbForAll.Checked;
            }
            btSaveSettings.Enabled = _newAppSettings.IsWriteNeeded || IsCallLogEnabledStatesWriteNeeded();
        }

        /// <summary>
        /// The index comes from the click position; a click below the last item gives a negative
        /// index and is ignored. The item is toggled by hand, the "all" box recomputed and the
        /// edited flag at the same index updated.
        /// </summary>
        private void clbIntercoms_Click(object sender, EventArgs e)
        {
            int itemIndex = clbLogIntercoms.IndexFromPoint(((MouseEventArgs)e).Location);
            if (itemIndex < 0) return;
            bool isChecked = clbLogIntercoms.GetItemChecked(itemIndex);
            clbLogIntercoms.SetItemChecked(itemIndex, !isChecked);
            SetAllCbCheckedState(cbForAll, clbLogIntercoms);
            _newCallLogEnabledStates[itemIndex] = !isChecked;
            btSaveSettings.Enabled = _newAppSettings.IsWriteNeeded || IsCallLogEnabledStatesWriteNeeded();
        }

        /// <summary>
        /// A chosen folder updates the setting, the read-only text box and the disk statistics;
        /// cancelling changes nothing.
        /// </summary>
        private void btBrowseArchivePath_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.ShowNewFolderButton = true;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                _newAppSettings.CallLogArchivePath = tbArchivePath.Text = dlg.SelectedPath;
                DiskAndArchiveStatToFormAsync();
                btSaveSettings.Enabled = _newAppSettings.IsWriteNeeded || IsCallLogEnabledStatesWriteNeeded();
            }
        }

        /// <summary>
        /// Flips the sign of the stored size limit to match the box, keeping its magnitude.
        /// Checking the box with -3 stored gives 3; unchecking it with 3 stored gives -3. A limit
        /// whose sign already matches the box is left alone.
        /// </summary>
        private void cbDeleteBySize_CheckedChanged(object sender, EventArgs e)
        {
            nudDeleteMaxSize.Enabled = lblDeleteMaxSize.Enabled = cbDeleteBySize.Checked;
            if (cbDeleteBySize.Checked && _newAppSettings.CallLogAutocleanMaxSize < 0 ||
                !cbDeleteBySize.Checked && _newAppSettings.CallLogAutocleanMaxSize > 0)
            {
                _newAppSettings.CallLogAutocleanMaxSize *= -1;
            }
            btSaveSettings.Enabled = _newAppSettings.IsWriteNeeded || IsCallLogEnabledStatesWriteNeeded();
        }

        /// <summary>
        /// The age limit follows the same sign convention as the size limit.
        /// </summary>
        private void cbDeleteByTime_CheckedChanged(object sender, EventArgs e)
        {
            nudDeleteMaxTime.Enabled = lblDeleteMaxTime.Enabled = cbDeleteByTime.Checked;
            if (cbDeleteByTime.Checked && _newAppSettings.CallLogAutocleanMaxTime < 0 ||
                !cbDeleteByTime.Checked && _newAppSettings.CallLogAutocleanMaxTime > 0)
            {
                _newAppSettings.CallLogAutocleanMaxTime *= -1;
            }
            btSaveSettings.Enabled = _newAppSettings.IsWriteNeeded || IsCallLogEnabledStatesWriteNeeded();
        }

        /// <summary>
        /// Stores the number with the box's sign, so 5 with the box unchecked is stored as -5.
        /// </summary>
        private void nudDeleteMaxSize_ValueChanged(object sender, EventArgs e)
        {
            if (_newAppSettings != null)
            {
                _newAppSettings.CallLogAutocleanMaxSize = cbDeleteBySize.Checked ? (int)nudDeleteMaxSize.Value : -(int)nudDeleteMaxSize.Value;
                btSaveSettings.Enabled = _newAppSettings.IsWriteNeeded || IsCallLogEnabledStatesWriteNeeded();
            }
        }

        /// <summary>
        /// The age limit is stored the same way, signed by its box.
        /// </summary>
        private void nudDeleteMaxTime_ValueChanged(object sender, EventArgs e)
        {
            if (_newAppSettings != null)
            {
                _newAppSettings.CallLogAutocleanMaxTime = cbDeleteByTime.Checked ? (int)nudDeleteMaxTime.Value : -(int)nudDeleteMaxTime.Value;
                btSaveSettings.Enabled = _newAppSettings.IsWriteNeeded || IsCallLogEnabledStatesWriteNeeded();
            }
        }

        /// <summary>
        /// Writes only what changed. The settings fields are copied into the main settings, with
        /// the action settings cloned so later edits to the copy cannot reach them. The copy is
        /// then rebuilt from the result, so IsWriteNeeded turns false. Each intercom's flag is
        /// written and copied into the baseline, so the list difference becomes empty too. A
        /// changed archive folder reloads the records, and the recording manager is reinitialized
        /// in every case.
        /// </summary>
        private void btSaveSettings_Click(object sender, EventArgs e)
        {
            try
            {
                bool archiveFilesRequeryNeeded = false;
                if (_newAppSettings.IsWriteNeeded)
                {
                    MainSettingsForm.Instance.AppSettings.CallLogActionSettings = _newAppSettings.CallLogActionSettings.Clone();
                    archiveFilesRequeryNeeded = MainSettingsForm.Instance.AppSettings.CallLogArchivePath != _newAppSettings.CallLogArchivePath;
                    MainSettingsForm.Instance.AppSettings.CallLogArchivePath = _newAppSettings.CallLogArchivePath;
                    MainSettingsForm.Instance.AppSettings.CallLogAutocleanMaxSize = _newAppSettings.CallLogAutocleanMaxSize;
                    MainSettingsForm.Instance.AppSettings.CallLogAutocleanMaxTime = _newAppSettings.CallLogAutocleanMaxTime;
                    MainSettingsForm.Instance.AppSettings.CallLogRecordMissedCalls = _newAppSettings.CallLogRecordMissedCalls;
                    MainSettingsForm.Instance.AppSettings.CallLogRecordAnsweredCalls = _newAppSettings.CallLogRecordAnsweredCalls;
                    MainSettingsForm.Instance.AppSettings.Write();
                    _newAppSettings = new AppSettings(MainSettingsForm.Instance.AppSettings);
                }
                List<IntercomSettings> intercomSettings = IntercomManager.Instance.GetIntercomSettings();
                // The intercom settings list must be index-aligned with the two state lists.
                for (int i = 0; i < _newCallLogEnabledStates.Count; i++)
                {
                    intercomSettings[i].IsCallLogEnabled = _initialCallLogEnabledStates[i] = _newCallLogEnabledStates[i];
                    if (intercomSettings[i].IsWriteNeeded) intercomSettings[i].Write();
                }
                btSaveSettings.Enabled = false;
                if (archiveFilesRequeryNeeded) SetRecordsAsync(null, null);

                RecordingManager.Instance.Reinitialize();
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.CallLogSaveSettingsError, ex));
            }
        }

        /// <summary>
        /// Loads the defaults into the copy only; nothing is written until Save. Every intercom is
        /// enabled, the default folder created if missing, and the form refilled. Refilling runs
        /// the control handlers again before Save's state is recomputed.
        /// </summary>
        private void btDefaultSettings_Click(object sender, EventArgs e)
        {
            AppSettings defaultSettings = AppSettings.Default;
            _newAppSettings.CallLogActionSettings = defaultSettings.CallLogActionSettings;
            _newAppSettings.CallLogArchivePath = defaultSettings.CallLogArchivePath;
            _newAppSettings.CallLogAutocleanMaxSize = defaultSettings.CallLogAutocleanMaxSize;
            _newAppSettings.CallLogAutocleanMaxTime = defaultSettings.CallLogAutocleanMaxTime;
            _newAppSettings.CallLogRecordMissedCalls = defaultSettings.CallLogRecordMissedCalls;
            _newAppSettings.CallLogRecordAnsweredCalls = defaultSettings.CallLogRecordAnsweredCalls;
            _newCallLogEnabledStates = new List<bool>(_initialCallLogEnabledStates.Count);
            for (int i = 0; i < _initialCallLogEnabledStates.Count; i++)
                _newCallLogEnabledStates.Add(true);

            cbForAll.Checked = true;
            if (!Directory.Exists(_newAppSettings.CallLogArchivePath))
                Directory.CreateDirectory(_newAppSettings.CallLogArchivePath);
            AppSettingsToForm(_newAppSettings);
            IntercomSettingsToForm(_newCallLogEnabledStates);
            btSaveSettings.Enabled = _newAppSettings.IsWriteNeeded || IsCallLogEnabledStatesWriteNeeded();
        }
        #endregion tcCallLog events

        #region tCallLog events
        /// <summary>
        /// Returns the records that pass three tests in turn. First, the type checkbox for the
        /// record's attribute must be on; attributes not listed here are dropped. Second, the
        /// record must fall inside a selected day range. Third, its intercom must have an enabled
        /// entry in the filter table; unknown names are dropped. With newRec, only that record is
        /// tested, for prepending. The source is _missedRecords in new-missed mode and _allRecords
        /// otherwise.
        /// </summary>
        private List<BaseRecord> ApplyFilters(BaseRecord newRec = null)
        {
            bool missed = cbMissed.Checked;
            bool answered = cbAnswered.Checked;
            bool byUser = cbByUser.Checked;
            bool fromSDCard = cbSDCard.Checked;
            List<BaseRecord> filtered = new List<BaseRecord>();
            var complete = cbNewMissed.Checked ? _missedRecords : _allRecords;
            // The archive has not loaded yet, so a later refilter is flagged and the wait cursor
            // kept until it runs.
            if (complete == null)
            {
                if (!cbNewMissed.Checked)
                {
                    _needRecordUpdateWhenLoaded = true;
                    Cursor = Cursors.WaitCursor;
                }
                return filtered;
            }
            var srcRecords = newRec == null ? complete.Records : new List<BaseRecord>() { newRec };
            foreach (var rec in srcRecords)
            {
                bool good = false;

                switch (rec.Attribute)
                {
                    case RecordAttributes.MissedCall:
                        {
                            if (missed)
                                good = true;
                            break;
                        }
                    case RecordAttributes.AnsweredCall:
                        {
                            if (answered)
                                good = true;
                            break;
                        }
                    case RecordAttributes.ByUser:
                        {
                            if (byUser)
                                good = true;
                            break;
                        }
                    case RecordAttributes.SDCard:
                        {
                            if (fromSDCard)
                                good = true;
                            break;
                        }
                }

                if (good)
                {
                    // With no ranges selected every date passes. Each range is half-open: lowBound
                    // ≤ BeginDate < highBound.
                    bool intersect = (_selectedIntervals.Count == 0);
                    for (int i = 0; i < _selectedIntervals.Count; i++)
                    {
                        if (rec.BeginDate >= _selectedIntervals[i].lowBound && rec.BeginDate < _selectedIntervals[i].highBound)
                        {
                            intersect = true;
                            break;
                        }
                    }
                    good = intersect;
                }

                if (good)
                {
                    if (complete.IntercomFilterTable.ContainsKey(rec.Source.Settings.Name))
                        good = complete.IntercomFilterTable[rec.Source.Settings.Name];
                    else
                        good = false;
                }

                if (good)
                {
                    filtered.Add(rec);
                }
            }
            // These control updates are posted and happen after the caller already has the list.
            // An empty result from a full refilter hides the playback controls. Overview needs
            // more than one record. When prepending, the list's current count plus the new match
            // is used, so 1 + 1 = 2 enables it. An empty result clears the display only after the
            // first second since Shown.
            _syncContext.Post(obj =>
                {
                    if (newRec == null && filtered.Count == 0)
                    {
                        lblPlaybackStat.Visible = false;
                        pnlControlButtons.Visible = timeScale.Visible = pnlAudio.Visible = false;
                    }
                    btOverview.Enabled = (newRec != null ? recordList.RecordCount : 0) + filtered.Count > 1;
                    if (filtered.Count == 0 && _presenterController != null)
                    {
                        if (DateTime.Now.Subtract(_shownTime).TotalMilliseconds > 1000)
                            _presenterController.ClearDisplay();
                    }
                }, null);
            return filtered;
        }

        /// <summary>
        /// Describes a record's files as a table in the column layout that the player's
        /// LoadFileList takes, together with the matching frame streams. A snapshot record gives
        /// one row for its first file. A video record gives one row per child file, timestamped
        /// from the frame stream at the same index, so GetFrameStreams must return one stream per
        /// child file in the same order. Other record types give an empty table and no streams.
        /// </summary>
        public DataTable GetRecordAsTable(BaseRecord rec, out List<FrameStream> frameStreams)
        {
            var res = new DataTable();
            res.Columns.Add("TIMETAG");
            res.Columns.Add("DESTINATION");
            res.Columns.Add("FILENAME");
            res.Columns.Add("FILESIZE");
            res.Columns.Add("DEVICEIP");
            res.Columns.Add("DEVICETYPE");
            res.Columns.Add("MOTIONDETECTION");
            res.Columns.Add("CLOSE_TIMETAG");
            res.Columns.Add("CHANNEL");

            frameStreams = new List<FrameStream>();

            if (rec is SnapshotRecord)
            {
                res.Rows.Add(
                    rec.BeginDate,
                    Path.GetDirectoryName(rec.FirstFileFullName),
                    Path.GetFileName(rec.FirstFileFullName),
                    rec.GetSizeInArchive(),
                    rec.Source.Settings.HttpHost,
                    "",
                    0,
                    rec.DisplayEndDate,
                    0
                );
                frameStreams.AddRange(rec.GetFrameStreams());
            }
            else if (rec is VideoRecord)
            {
                frameStreams.AddRange(rec.GetFrameStreams());
                for (int i = 0; i < rec.ChildFilePaths.Count; i++)
                {
                    FileInfo finfo = new System.IO.FileInfo(rec.ChildFilePaths[i]);
                    res.Rows.Add(
                        frameStreams[i].FirstFrameTime,
                        finfo.DirectoryName,
                        finfo.Name,
                        finfo.Length,
                        rec.Source.Settings.HttpHost,
                        "",
                        0,
                        rec.DisplayEndDate,
                        0
                    );
                }
            }

            return res;
        }

        #region calendarfilter events

        /// <summary>
        /// Turns the selected days into merged day ranges and refilters. It searches SD cards again
        /// when the SD filter is on and a new range appeared. Consecutive days merge: days D, D+1
        /// and D+4 give [D, D+1 + 86399 s] and [D+4, D+4 + 86399 s], which end at 23:59:59 when
        /// days arrive at midnight. Nothing happens before the archive has loaded.
        /// </summary>
        private void calendarFilter_CalendarFilterChanged(List<DateTime> selectedDates)
        {
            if (_allRecords == null) return;

            Cursor = Cursors.WaitCursor;
            List<TimeSpanBound> intervals = new List<TimeSpanBound>();
            TimeSpanBound intv=null;
            if (selectedDates != null)
            {
                selectedDates.Sort();
                if(selectedDates.Count>0)
                {
                    intv = new TimeSpanBound();
                    intv.lowBound = selectedDates[0];
                }
                // A single day never enters the loop below, so its range is closed here.
                if (selectedDates.Count == 1)
                {
                    intv.highBound = intv.lowBound.AddSeconds(86399);
                    intervals.Add(intv);
                }
                for (int i = 1; i < selectedDates.Count; ++i)
                {
                    DateTime cur = selectedDates[i];
                    // A gap of more than one day closes the current range at the previous day and
                    // opens a new one.
                    if ((cur.Date - selectedDates[i - 1].Date).TotalDays > 1)
                    {
                        intv.highBound = selectedDates[i - 1].AddSeconds(86399);
                        intervals.Add(intv);
                        intv = new TimeSpanBound();
                        intv.lowBound = selectedDates[i];
                    }
                    if (i == selectedDates.Count - 1)
                    {
                        intv.highBound = selectedDates[i].AddSeconds(86399);
                        intervals.Add(intv);
                    }
                }
            }

            // Only additions count. A range not found in the previous list by TimeSpanBound's
            // equality triggers a reload, while removing ranges does not. Going from no ranges to
            // some also counts.
            bool intervalsToLoadChanged = false;

            if (_selectedIntervals.Count > 0)
            {
                foreach (var intv2 in intervals)
                {
                    if (!_selectedIntervals.Contains(intv2))
                    {
                        intervalsToLoadChanged = true;
                        break;
                    }
                }
            }
            else
                if (intervals.Count > 0)
                {
                    intervalsToLoadChanged = true;
                }

            _selectedIntervals = intervals;
            recordList.SetRecords(ApplyFilters());

            if (cbSDCard.Checked &&
                intervalsToLoadChanged)
            {
                LoadSDCardRecordsAsync();
            }

            Cursor = Cursors.Default;
        }
        #endregion calendarfilter events

        #region recordIntercoms events
        /// <summary>
        /// Sets the "all" box to whether every item is checked; an empty list gives true.
        /// </summary>
        private void SetAllCbCheckedState(CheckBox cb, CheckedListBox clb)
        {
            bool allChecked = true;
            for (int i = 0; i < clb.Items.Count; i++)
            {
                if (!clb.GetItemChecked(i))
                {
                    allChecked = false;
                    break;
                }
            }
            cb.Checked = allChecked;
        }

        /// <summary>
        /// Toggles the clicked intercom, stores its new state in the active set's filter table
        /// under the item text, and refilters. With the SD filter active, turning an intercom on
        /// also starts a new SD search when the name matches a known intercom.
        /// </summary>
        private void clbRecordIntercoms_Click(object sender, EventArgs e)
        {
            int itemIndex = clbRecordIntercoms.IndexFromPoint(((MouseEventArgs)e).Location);
            if (itemIndex < 0) return;
            bool isChecked = clbRecordIntercoms.GetItemChecked(itemIndex);
            clbRecordIntercoms.SetItemChecked(itemIndex, !isChecked);
            RecordSetInfo complete = cbNewMissed.Checked ? _missedRecords : _allRecords;
            complete.IntercomFilterTable[(string)clbRecordIntercoms.Items[itemIndex]] = !isChecked;
            SetAllCbCheckedState(cbAllIntercoms, clbRecordIntercoms);

            if (_allRecords == null) return;

            Cursor = Cursors.WaitCursor;
            recordList.SetRecords(ApplyFilters());

            var selected = IntercomManager.Instance.GetByName((string)clbRecordIntercoms.Items[itemIndex]);

            if (cbSDCard.Checked
                && isChecked == false
                && selected != null)
            {
                LoadSDCardRecordsAsync();
            }

            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Applies the "all" box to every intercom. Keys are copied out first because the loop
        /// writes to the dictionary. Key i is paired with list item i, which holds because
        /// ResetFiltersUI filled the list by enumerating this same table. SD cards are searched
        /// again only when all are turned on.
        /// </summary>
        private void cbAllIntercoms_Click(object sender, EventArgs e)
        {
            RecordSetInfo complete = cbNewMissed.Checked ? _missedRecords : _allRecords;
            string[] names = new string[complete.IntercomFilterTable.Count];
            complete.IntercomFilterTable.Keys.CopyTo(names, 0);
            for (int i = 0; i < names.Length && i < clbRecordIntercoms.Items.Count; i++)
            {
                complete.IntercomFilterTable[names[i]] = cbAllIntercoms.Checked;
                clbRecordIntercoms.SetItemChecked(i, cbAllIntercoms.Checked);
            }

            Cursor = Cursors.WaitCursor;
            recordList.SetRecords(ApplyFilters());

            if (cbSDCard.Checked
                && cbAllIntercoms.Checked)
            {
                LoadSDCardRecordsAsync();
            }

            Cursor = Cursors.Default;
        }
        #endregion recordIntercoms events

        /// <summary>
        /// Entering new-missed mode turns off the SD, answered and user filters and reloads the
        /// missed calls from the event manager. Leaving it selects today in the calendar instead of
        /// filtering here. The box stays enabled only while missed-call records exist.
        /// </summary>
        private void cbNewMissed_CheckedChanged(object sender, EventArgs e)
        {
            cbNewMissed.Enabled = EventManagement.EventManager.HasMissedCallsRecords;
            if (cbNewMissed.Checked)
            {
                cbSDCard.Checked = btLoadRemoteRecords.Visible = cbAnswered.Checked = cbByUser.Checked = false;
            }


            // #49298. Eliminate posterior filtering after filter settings or set records.
            if (_suppressFilteringWhileSettingRecords) return;


            RecordSetInfo toFilter;

            if (cbNewMissed.Checked)
            {
                var missedRecords = EventManagement.EventManager.GetMissedCallsRecords();
                List<DateTime> dates;
                List<string> names;
                GetMissedCallsDatesAndInterNames(missedRecords, out dates, out names);
                toFilter = _missedRecords = new RecordSetInfo(missedRecords, dates, names);
            }
            else toFilter = _allRecords;

            ResetFiltersUI(toFilter, false, cbNewMissed.Checked, true);

            if (!cbNewMissed.Checked)
            {
                calendarFilter.SelectDays(new List<DateTime>() { DateTime.Now });
            }
            else
            {
                recordList.SetRecords(ApplyFilters());
            }
        }

        #region filter checkboxes events
        /// <summary>
        /// Any click on the missed filter leaves new-missed mode. Clicks on the answered and user
        /// filters leave it only when they turn the filter on, since new-missed mode keeps those
        /// filters off.
        /// </summary>
        private void cbMissed_MouseClick(object sender, MouseEventArgs e)
        {
            cbNewMissed.Checked = false;
            Cursor = Cursors.WaitCursor;
            recordList.SetRecords(ApplyFilters());
            Cursor = Cursors.Default;
        }

        private void cbAnswered_MouseClick(object sender, MouseEventArgs e)
        {
            if (cbAnswered.Checked)
                cbNewMissed.Checked = false;
            Cursor = Cursors.WaitCursor;
            recordList.SetRecords(ApplyFilters());
            Cursor = Cursors.Default;
        }

        private void cbByUser_MouseClick(object sender, MouseEventArgs e)
        {
            if (cbByUser.Checked)
                cbNewMissed.Checked = false;
            Cursor = Cursors.WaitCursor;
            recordList.SetRecords(ApplyFilters());
            Cursor = Cursors.Default;
        }
        #endregion filter checkboxes events

        #region SD Card search

        /// <summary>
        /// Turning SD on starts a search. Turning it off stops thumbnail loading, hides the button
        /// and refilters, which drops SD-card records from the list.
        /// </summary>
        private void cbSDCard_Click(object sender, EventArgs e)
        {
            cbNewMissed.Checked = false;
            if (cbSDCard.Checked)
            {
                LoadSDCardRecordsAsync();
                return;
            }
            Cursor = System.Windows.Forms.Cursors.WaitCursor;
            _sourceStreams.PauseLoadingThumbnails();
            btLoadRemoteRecords.Visible = false;
            recordList.SetRecords(ApplyFilters());
            Cursor = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Searches intercom SD cards for every intercom enabled in _allRecords' filter table. It
        /// covers the selected ranges, or today from 00:00:00 to 23:59:59 when none are selected.
        /// The search runs in a modal progress dialog with the form disabled, and the finally block
        /// re-enables the form even on failure. Found streams are wrapped as remote records, merged
        /// into _allRecords, handed to the stream collection and shown. Thumbnail loading then
        /// starts if the list shows anything.
        /// </summary>
        private void LoadSDCardRecordsAsync()
        {
            try
            {
                List<TimeSpanBound> intervals;
                if (_selectedIntervals.Count == 0) intervals = new List<TimeSpanBound>() { new TimeSpanBound(DateTime.Now.Date, DateTime.Now.AddDays(1).Date.AddSeconds(-1)) };
                else intervals = _selectedIntervals;

                if (intervals.Count == 0) return;

                List<string> intercoms = new List<string>();
                foreach (var item in _allRecords.IntercomFilterTable)
                {
                    if (item.Value) intercoms.Add(item.Key);
                }

                Dictionary<Camera.IAMCamera, DateTime> lastSDFoundRecordEndTime;
                List<IPVisorMultiplayer.SearchRecordRequest> srchRequests = IntercomManager.Instance.GetSDCardRecordSearchRequests(intervals, intercoms, out lastSDFoundRecordEndTime);
                // With no searchable devices, only a message is shown.
                if (srchRequests == null || srchRequests.Count == 0)
                {
                    MsgBox.Show(this, Messages.IntercomSearchRemoteRecordsNoDevices);
                    return;
                }

                try
                {
                    DisableControls();

                    var loader = new AsyncFileLoaderProgressForm(srchRequests);
                    loader.ShowDialog(this);

                    List<RemoteRecord> nonRepeatingNewRecords = new List<RemoteRecord>();

                    foreach (Peldatro.IPVisorMultiplayer.CameraRecordList cameraRecordList in loader.FoundRecords)
                    {
                        _log.DebugFormat(LogMessages.SDCardSearchResults, cameraRecordList?.Camera.conString.HttpHost);
                        if (cameraRecordList != null &&
                            cameraRecordList.Streams != null)
                            foreach (FrameStream newRecord in cameraRecordList.Streams)
                            {

                                // A stream is kept only if it ends before the end time that
                                // GetSDCardRecordSearchRequests returned for its camera; every
                                // other stream is disposed at once. The dictionary must hold every
                                // camera that returned results.
                                if (newRecord.LastFrameTime < lastSDFoundRecordEndTime[cameraRecordList.Camera])
                                {
                                    nonRepeatingNewRecords.Add(new RemoteRecord(
                                        newRecord.FirstFrameTime,
                                        newRecord.LastFrameTime,
                                        IntercomManager.Instance.GetByCamera(cameraRecordList.Camera),
                                        newRecord as FrameStreamNetwork));
                                    _log.DebugFormat("{0} rec created", newRecord.FileFullName);
                                }
                                else
                                {
                                    newRecord.Dispose();
                                    _log.DebugFormat("{0} rec not created", newRecord.FileFullName);
                                }
                            }
                    }

                    // Whatever stays in the list after the merge is disposed; only the returned
                    // records are used further.
                    var newUniqueRecords = _allRecords.AddUniqueFromRange(ref nonRepeatingNewRecords);
                    foreach (var tmpRec in nonRepeatingNewRecords)
                    {
                        tmpRec.Dispose();
                    }
                    nonRepeatingNewRecords.Clear();
                    _sourceStreams.DistributeRecords(newUniqueRecords);
                    recordList.SetRecords(ApplyFilters());
                }
                finally
                {
                    EnableControls();
                }

                if (recordList.LeftmostVisibleRecord != null)
                {
                    _sourceStreams.StartLoadingThumbnails(1000);

                    // Posted, so the button's visible and clamped state are applied on a later
                    // pass of the message loop, after the list update.
                    _syncContext.Post(obj => // delay to create animation
                        {
                            btLoadRemoteRecords.Visible = true;
                            toolTip.SetToolTip(btLoadRemoteRecords, Messages.StopLoadingThumbsToolTip);
                            btLoadRemoteRecords.MakeClamped();
                            
                        }, null);
                }
                else
                {
                    btLoadRemoteRecords.Visible = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.CallLogLoadSDCardRecords, ex));
            }
        }

        #endregion SD Card search

        #region buttons play pause
        /// <summary>
        /// Toggles audio and the volume slider together and records the choice in isMuted, which
        /// Activated and IsAudioOn then respect.
        /// </summary>
        private void pnlAudioOn_Click(object sender, EventArgs e)
        {
            if (_presenterController == null) return;
            if (!_presenterController.IsAudioOn)
            {
                _presenterController.IsAudioOn = volumeScale.Enabled = true;
                pnlAudioOn.BackgroundImage = global::Peldatro.Intercom.Properties.Resources.audio_volume_high2;
            }
            else
            {
                _presenterController.IsAudioOn = volumeScale.Enabled = false;
                pnlAudioOn.BackgroundImage = global::Peldatro.Intercom.Properties.Resources.audio_volume_muted2;
            }
            isMuted = !_presenterController.IsAudioOn;
        }

        /// <summary>
        /// Reacts to a new selection. During the first second after Shown the record is only
        /// stored. Otherwise a delete event unpublishes the record, playback pauses and the
        /// controls are updated. With startPlaying the record plays, falling back to its first
        /// frame if StartPlaying reports failure. A null selection clears the display after 100 ms.
        /// </summary>
        private void recordList_SelectedRecordChanged(BaseRecord selectedRec, bool deleteEvent, bool startPlaying)
        {
            if (DateTime.Now.Subtract(_shownTime).TotalMilliseconds < 1000)
            {
                _selectedRecord = selectedRec;
                return;
            }
            if (deleteEvent && selectedRec != null)
            {
                EventManagement.EventManager.Unpublish(selectedRec);
            }
            if (_presenterController != null && _presenterController.PlayerStatus == PlayerStatus.Play) PausePlaying();
            _selectedRecord = selectedRec;
            if (_selectedRecord == null)
            {
                _recordToPlay = null;
                Thread.Sleep(100);
                if (_presenterController != null) _presenterController.ClearDisplay();
                return;
            }
            // Control updates are marshalled because this handler may run off the UI thread.
            if (InvokeRequired)
                Invoke(new MethodInvoker(() =>
                {
                    cbNewMissed.Enabled = EventManagement.EventManager.HasMissedCallsRecords;
                    ShowControlsForRecord(_selectedRecord);
                }));
            else
            {
                cbNewMissed.Enabled = EventManagement.EventManager.HasMissedCallsRecords;
                ShowControlsForRecord(_selectedRecord);
            }
            if (!startPlaying)
            {
                ShowOneFrame(_selectedRecord, _selectedRecord.DisplayBeginDate);
                return;
            }
            if (!StartPlaying(_selectedRecord))
            {
                ShowOneFrame(_selectedRecord, _selectedRecord.DisplayBeginDate);
            }
        }

        /// <summary>
        /// Shows the playback controls that fit a finished record. Snapshot records get no audio
        /// and show the time scale and buttons only with more than one snapshot. Video records get
        /// all controls. Remote records shorter than 0.1 ms are treated as a single image.
        /// Unfinished records hide every control. The loading animation is scheduled 250 ms ahead.
        /// </summary>
        private void ShowControlsForRecord(BaseRecord rec)
        {
            if (rec.Status == RecordStatus.WriteFinished)
            {
                lblPlaybackStat.Visible = true;
                lblPlaybackStat.Text = GetPlaybackStat(rec, true);
                if (rec is SnapshotRecord)
                {
                    var snapRec = rec as SnapshotRecord;
                    pnlAudio.Visible = false;
                    if (snapRec.SnapshotTotalCount == 1)
                    {
                        timeScale.Visible = false;
                        pnlControlButtons.Visible = false;
                    }
                    else
                    {
                        timeScale.Visible = true;
                        pnlControlButtons.Visible = true;
                    }
                }
                else if (rec is VideoRecord)
                {
                    pnlAudio.Visible = true;
                    timeScale.Visible = true;
                    pnlControlButtons.Visible = true;
                }
                else if (rec is RemoteRecord)
                {
                    var remRec = rec as RemoteRecord;
                    if (remRec.TotalDuration.TotalMilliseconds < 0.1)
                    {
                        pnlAudio.Visible = false;
                        timeScale.Visible = false;
                        pnlControlButtons.Visible = false;
                    }
                    else
                    {
                        pnlAudio.Visible = true;
                        timeScale.Visible = true;
                        pnlControlButtons.Visible = true;
                    }
                }
            }
            else
            {
                lblPlaybackStat.Visible = pnlControlButtons.Visible = timeScale.Visible = pnlAudio.Visible = false;
            }
            timeScale.CurrentAbsoluteTime = rec.DisplayBeginDate;
            ShowLoadingAnimationDelayed(250);
        }

        /// <summary>
        /// Toggles the overview. btOverviewClicked marks a stop that came from this button.
        /// </summary>
        private void btOverview_Click(object sender, EventArgs e)
        {
            if (_presenterController != null && _presenterController.PlayerStatus == PlayerStatus.Play) PausePlaying();
            if (recordList.IsOverviewOn)
            {
                btOverviewClicked = true;
                recordList.StopOverview();
            }
            else
                recordList.StartOverview();
        }

        /// <summary>
        /// During the overview, streams load one at a time and thumbnail loading is paused on the
        /// UI thread. Parallel loading is switched back on when the overview finishes.
        /// </summary>
        private void recordList_OverviewStarted()
        {
            _sourceStreams.IsParallelLoadSupported = false;
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { _sourceStreams.PauseLoadingThumbnails(); }));
                return;
            }
            _sourceStreams.PauseLoadingThumbnails();
        }

        private void recordList_OverviewFinished()
        {
            _sourceStreams.IsParallelLoadSupported = true;
            if (!btOverviewClicked) btOverview.MakeUnclamped();
            btOverviewClicked = false;
        }

        /// <summary>
        /// Scrolling loads thumbnails for the visible records only while the remote-records button
        /// is clamped and no overview runs. ViewChanged below also loads them when the button is
        /// disabled.
        /// </summary>
        private void recordList_Scrolled(List<BaseRecord> displayedRecords)
        {
            if (displayedRecords != null && _sourceStreams != null && btLoadRemoteRecords.IsClamped && !recordList.IsOverviewOn)
            {
                _sourceStreams.SetRecordsToLoadThumbs(displayedRecords);
            }
        }

        private void recordList_ViewChanged(List<BaseRecord> displayedRecords)
        {
            if (displayedRecords != null && _sourceStreams != null)
            {
                if (btLoadRemoteRecords.IsClamped || !btLoadRemoteRecords.Enabled)
                {
                    if (!recordList.IsOverviewOn)
                    {
                        _sourceStreams.SetRecordsToLoadThumbs(displayedRecords);
                    }
                }
            }
        }

        /// <summary>
        /// Any playback button stops the overview, and nothing else happens until a record is
        /// loaded. Play unpublishes the record's event before resuming. Frame steps pause first and
        /// stay within the record's display range.
        /// </summary>
        private void pnlControlButtons_ActionRequested(PlaybackControllerAction action)
        {
            if (recordList.IsOverviewOn) recordList.StopOverview();
            if (_recordToPlay == null) return;
            switch (action)
            {
                case PlaybackControllerAction.PlayPause:
                    {
                        if (_presenterController != null && _presenterController.PlayerStatus != PlayerStatus.Play)
                        {
                            EventManagement.EventManager.Unpublish(_recordToPlay);
                            ResumePlaying(_recordToPlay);
                        }
                        else PausePlaying();
                        break;
                    }
                case PlaybackControllerAction.NextFrame:
                    {
                        if (_presenterController != null && _presenterController.PlayerStatus == PlayerStatus.Play) PausePlaying();
                        if (_presenterController != null && _presenterController.PresentTime < _recordToPlay.DisplayEndDate) _presenterController.PresentNext();
                        break;
                    }
                case PlaybackControllerAction.PrevFrame:
                    {
                        if (_presenterController != null && _presenterController.PlayerStatus == PlayerStatus.Play) PausePlaying();
                        if (_presenterController != null && _presenterController.PresentTime > _recordToPlay.DisplayBeginDate) _presenterController.PresentPrevious();
                        break;
                    }
            }
        }

        /// <summary>
        /// Runs on the player's thread for each frame. Video frames inside the selected record's
        /// display range are recorded for the timer and hide the loading animation; frames outside
        /// that range are cancelled.
        /// </summary>
        private void _presenterController_BeforeNextFramePresented(object sender, Peldatro.FilePlayerEx.BeforeNextFramePresentedArgs args)
        {
            if (args.Frame.IsVideo)
            {
                _lastPresentedFrameTime = args.Frame.FrameTime;
                _lastPresentedFrameStat = GetPlaybackStat(_selectedRecord);
                if (_selectedRecord != null && _lastPresentedFrameTime >= _selectedRecord.DisplayBeginDate && _lastPresentedFrameTime <= _selectedRecord.DisplayEndDate) HideLoadingAnimation();
                else
                    args.Cancel = true;
            }
        }

        private void CallLogForm_VisibleChanged(object sender, EventArgs e)
        {
            _updateTimeScaleTimer.Enabled = Visible;
        }

        /// <summary>
        /// Copies the last frame's time to the time scale unless the user is dragging it, and the
        /// last statistics text to the label.
        /// </summary>
        void _updateTimeScaleTimer_Tick(object sender, EventArgs e)
        {
            if (_updateTimeScaleTimer.Enabled && !_isTimeScaleMoved)
            {
                timeScale.CurrentAbsoluteTime = _lastPresentedFrameTime;
            }

            lblPlaybackStat.Text = _lastPresentedFrameStat;
        }

        /// <summary>
        /// At the end of a record outside the overview, playback pauses and true is returned;
        /// during the overview false is returned.
        /// </summary>
        bool _presenterController_HighBoundAutoPresentReached()
        {
            if (!recordList.IsOverviewOn)
            {
                PausePlaying();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the position text. For snapshots the number is elapsed ms /
        /// SnapshotRecord.DisplayIntervalMs + 1; with an interval of 1000 ms and 2500 ms elapsed,
        /// that is snapshot 3 of N. Video and longer remote records show elapsed and total time as
        /// hh:mm:ss, while remote records shorter than 0.1 ms show 1 of 1. starting forces the
        /// first position, and the result is empty without a player or record.
        /// </summary>
        private string GetPlaybackStat(BaseRecord rec, bool starting = false)
        {
            string res = "";
            if (_presenterController != null && rec != null)
            {
                if (rec is SnapshotRecord)
                {
                    var snapRec = rec as SnapshotRecord;
                    int pressVal = starting ? 0 : (int)(_presenterController.PresentTime.Subtract(snapRec.DisplayBeginDate).TotalMilliseconds / SnapshotRecord.DisplayIntervalMs);
                    int snapNum = pressVal + 1;
                    res = string.Format(Messages.SnapshotNumOf, snapNum, snapRec.SnapshotTotalCount);
                }
                else if (rec is VideoRecord)
                {
                    var videoRec = rec as VideoRecord;
                    TimeSpan playTime = starting ? new TimeSpan(0) : _presenterController.PresentTime.Subtract(videoRec.DisplayBeginDate);
                    res = string.Format("{0} / {1}", playTime.ToString(@"hh\:mm\:ss"), videoRec.TotalDuration.ToString(@"hh\:mm\:ss"));
                }
                else if (rec is RemoteRecord)
                {
                    var remRec = rec as RemoteRecord;
                    var recDurMs = remRec.TotalDuration.TotalMilliseconds;
                    if (recDurMs < 0.1)
                    {
                        res = string.Format(Messages.SnapshotNumOf, 1, 1);
                    }
                    else
                    {
                        TimeSpan playTime = starting ? new TimeSpan(0) : _presenterController.PresentTime.Subtract(remRec.DisplayBeginDate);
                        res = string.Format("{0} / {1}", playTime.ToString(@"hh\:mm\:ss"), remRec.TotalDuration.ToString(@"hh\:mm\:ss"));
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Loads a record into the player and returns whether it can be played. A record still
        /// being written only paints its first file, either at once if the file exists or on the
        /// record's next thumbnail update, and returns false. A record already loaded returns true
        /// without reloading. Loading builds the file table, gets the stream for the selected
        /// record, moves the player to the record's start and sets the time scale to its range.
        /// Errors are published and clear _recordToPlay.
        /// </summary>
        private bool LoadRecord(BaseRecord rec)
        {
            if (rec == null) return false;

            // Sets the application culture on the calling thread, often the presentation worker,
            // for the formatted messages.
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;

            string recName = "(not defined)";
            if (rec != null) recName = rec.ToString();

            // Relies on the order of RecordStatus: any status below WriteFinished counts as
            // unfinished.
            if (rec.Status < RecordStatus.WriteFinished)
            {
                if (_presenterController != null) _presenterController.ClearDisplay();
                if (rec.Status == RecordStatus.WriteStarted)
                {
                    if (File.Exists(rec.FirstFileFullName))
                    {
                        PresentRecordFirstFile(rec);
                    }
                    else
                    {
                        rec.ThumbnailUpdated += WritingRecord_ThumbnailUpdated;
                    }
                }
                _recordToPlay = null;
                return false;
            }
            if (rec != _recordToPlay)
            {
                try
                {
                    if (_presenterController == null) return false;
                    if (_presenterController.PlayerStatus != PlayerStatus.Pause) PausePlaying();

                    List<FrameStream> fsTemp = null;
                    DataTable dt = GetRecordAsTable(_selectedRecord, out fsTemp);
                    _presenterController.SourceStream = _sourceStreams.GetSourceStream(_selectedRecord);
                    _presenterController.SourceStream.LoadFileList(dt, fsTemp);

                    TimeSpanBound intv = new TimeSpanBound(rec.DisplayBeginDate, rec.DisplayEndDate);
                    _presenterController.SetPresentTime(intv.lowBound, intv, false);
                    if (timeScale.InvokeRequired)
                        timeScale.Invoke(new MethodInvoker(() =>
                            {
                                if (_selectedRecord != null)
                                {
                                    timeScale.Fill(new List<TimeSpanBound>() { new TimeSpanBound(_selectedRecord.DisplayBeginDate, _selectedRecord.DisplayEndDate) });
                                    timeScale.SetTimeBounds(_selectedRecord.DisplayBeginDate, _selectedRecord.DisplayEndDate);
                                }
                            }));
                    else
                    {
                        timeScale.Fill(new List<TimeSpanBound>() { new TimeSpanBound(_selectedRecord.DisplayBeginDate, _selectedRecord.DisplayEndDate) });
                        timeScale.SetTimeBounds(_selectedRecord.DisplayBeginDate, _selectedRecord.DisplayEndDate);
                    }
                    _recordToPlay = rec;
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new Exception(String.Format(ErrorMessages.CallLogLoadRecordError, recName), ex));
                    _recordToPlay = null;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// From the UI thread this only queues the request for the worker and returns true. The
        /// actual load and start happen when the worker calls back here on a background thread.
        /// Returns false without a player or when the record cannot be loaded.
        /// </summary>
        private bool StartPlaying(BaseRecord rec)
        {
            if (_presenterController == null) return false;

            // The UI thread is a foreground thread, while BackgroundWorker and thread-pool threads
            // are background threads, so this test separates a UI call from a worker call.
            if (!Thread.CurrentThread.IsBackground)
            {
                _lastAsyncPresentationOperation = new AsyncPresentationContext(rec, AsyncOperationType.StartPlaying);
                _asyncPresentationEvent.Set();
                return true;
            }

            string recName = "(not defined)";
            if (rec != null) recName = rec.ToString();
            try
            {
                if (LoadRecord(rec))
                {
                    TimeSpanBound intv = new TimeSpanBound(_recordToPlay.DisplayBeginDate, _recordToPlay.DisplayEndDate);
                    pnlControlButtons.Set_IsPlaying(true);
                    _presenterController.SetPresentTime(intv.lowBound, intv, false); _presenterController.Start();
                    return true;
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(String.Format(ErrorMessages.CallLogStartPlayingRecordError, recName), ex));
            }
            return false;
        }

        /// <summary>
        /// Shows the single frame at queryTime. Like StartPlaying, it is queued to the worker when
        /// called from the UI thread.
        /// </summary>
        private void ShowOneFrame(BaseRecord rec, DateTime queryTime)
        {
            if (_presenterController == null) return;

            if (!Thread.CurrentThread.IsBackground)
            {
                _lastAsyncPresentationOperation = new AsyncPresentationContext(rec, AsyncOperationType.ShowOneFrame, queryTime);
                _asyncPresentationEvent.Set();
                return;
            }

            string recName = "(not defined)";
            if (rec != null) recName = rec.ToString();
            try
            {
                if (LoadRecord(rec))
                {
                    _presenterController.SetPresentTimeWithPaint(queryTime);
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(String.Format(ErrorMessages.CallLogShowOneRecordFrameError, queryTime, recName), ex));
            }
        }

        /// <summary>
        /// Does nothing when there is no player or it is already paused.
        /// </summary>
        private void PausePlaying()
        {
            if (_presenterController == null) return;
            if (_presenterController.PlayerStatus != PlayerStatus.Pause)
            {
                pnlControlButtons.Set_IsPlaying(false);
                _presenterController.Pause();
            }
        }

        /// <summary>
        /// Continues playback from the current position. It restarts at the record's start when the
        /// player is within 50 ms of the end or its bounds belong to another record. So 30 ms
        /// before the end restarts, while 200 ms before the end continues.
        /// </summary>
        private void ResumePlaying(BaseRecord rec)
        {
            if (_presenterController == null) return;

            if (!Thread.CurrentThread.IsBackground)
            {
                _lastAsyncPresentationOperation = new AsyncPresentationContext(rec, AsyncOperationType.ResumePlaying);
                _asyncPresentationEvent.Set();
                return;
            }

            string recName = "(not defined)";
            if (rec != null) recName = rec.ToString();
            try
            {
                if (LoadRecord(rec))
                {
                    TimeSpanBound intv = new TimeSpanBound(rec.DisplayBeginDate, rec.DisplayEndDate);
                    if (Math.Abs(rec.DisplayEndDate.Subtract(_presenterController.PresentTime).TotalMilliseconds) < 50
                        || _presenterController.LowBoundPresentTime != intv.lowBound
                        || _presenterController.HighBoundPresentTime != intv.highBound)
                        _presenterController.SetPresentTime(intv.lowBound, intv, false);
                    _presenterController.Start();
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(String.Format(ErrorMessages.CallLogResumePlayingRecordError, recName), ex));
            }
        }

        /// <summary>
        /// Worker loop for the life of the form. It wakes on the event or after one second, takes
        /// and clears the pending operation, and runs it on this background thread, so Start,
        /// Resume and ShowOneFrame act directly. Requests made while one runs replace each other,
        /// and the last one wins. The event is closed when cancellation ends the loop.
        /// </summary>
        private void asyncPresentationWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            while (!_asyncPresentationWorker.CancellationPending)
            {
                _asyncPresentationEvent.WaitOne(1000);
                if (_lastAsyncPresentationOperation != null)
                {
                    var opCtx = _lastAsyncPresentationOperation;
                    _lastAsyncPresentationOperation = null;
                    switch (opCtx.OperationType)
                    {
                        case AsyncOperationType.StartPlaying:
                            {
                                StartPlaying(opCtx.Record);
                                break;
                            }
                        case AsyncOperationType.ResumePlaying:
                            {
                                ResumePlaying(opCtx.Record);
                                break;
                            }
                        case AsyncOperationType.ShowOneFrame:
                            {
                                ShowOneFrame(opCtx.Record, opCtx.QueryTime);
                                break;
                            }
                    }
                }
                // Reset comes after the work, so a Set that arrives during an operation is lost.
                // Its request still stays in _lastAsyncPresentationOperation and runs after the
                // next one-second timeout.
                _asyncPresentationEvent.Reset();
            }
            _asyncPresentationEvent.Close();
        }

        /// <summary>
        /// Paints a record's first image straight onto the video panel on the UI thread, scaled to
        /// fit with its aspect ratio kept, and centred. For a 1280x720 image in a 640x480 panel:
        /// width is min(480 * 1.78 ≈ 853, 640) = 640, height is min(640 / 1.78 = 360, 480) = 360,
        /// and the offset is (0, 60).
        /// </summary>
        private void PresentRecordFirstFile(BaseRecord rec)
        {
            pnlVideo.Invoke(new MethodInvoker(() =>
                {
                    string recName = "(not defined)";
                    try
                    {
                        HideLoadingAnimation();
                        if (rec != null) recName = rec.ToString();
                        using (Graphics g = Graphics.FromHwnd(pnlVideo.Handle))
                        using (Bitmap image = new Bitmap(rec.FirstFileFullName))
                        {
                            double imgAspect = (double)image.Width / (double)image.Height;
                            int imgDisplayWidth = Math.Min((int)(pnlVideo.Height * imgAspect), pnlVideo.Width);
                            int imgDisplayHeight = Math.Min((int)(pnlVideo.Width / imgAspect), pnlVideo.Height);
                            int imgDisplayX = (pnlVideo.Width - imgDisplayWidth) / 2;
                            int imgDisplayY = (pnlVideo.Height - imgDisplayHeight) / 2;
                            Rectangle displayRect = new Rectangle(imgDisplayX, imgDisplayY, imgDisplayWidth, imgDisplayHeight);
                            g.DrawImage(image, displayRect);
                            image.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new Exception(String.Format(ErrorMessages.CallLogLoadRecordError, recName), ex));
                    }
                }
                ));
        }

        /// <summary>
        /// Unsubscribes first, so each subscription paints the first file only once.
        /// </summary>
        private void WritingRecord_ThumbnailUpdated(object sender, EventArgs e)
        {
            var rec = (BaseRecord)sender;
            rec.ThumbnailUpdated -= WritingRecord_ThumbnailUpdated;
            PresentRecordFirstFile(rec);
        }

        /// <summary>
        /// Moving the time scale stops the overview and shows the frame at the new time, unless
        /// that time is already shown.
        /// </summary>
        private void timeScale_CurrentTimeChanged(object scale, DateTime currentTime)
        {
            if (_presenterController == null) return;
            if (recordList.IsOverviewOn) recordList.StopOverview();
            if (currentTime != DateTime.MinValue)
                if (currentTime != _presenterController.PresentTime)
                    ShowOneFrame(_selectedRecord, currentTime);
        }

        private void timeScale_MouseDown(object sender, MouseEventArgs e)
        {
            _isTimeScaleMoved = true;
        }

        /// <summary>
        /// On release, the scale snaps back to the player's actual time.
        /// </summary>
        private void timeScale_MouseUp(object sender, MouseEventArgs e)
        {
            _isTimeScaleMoved = false;

            if (_presenterController == null) return;
            timeScale.CurrentAbsoluteTime = _presenterController.PresentTime;
        }

        /// <summary>
        /// During the overview, hovering over the video pauses the overview and plays the selected
        /// record; leaving resumes it. The cursor check ignores enter and leave events raised while
        /// the pointer stays inside the panel, such as crossing onto the loading animation.
        /// </summary>
        private void pnlVideo_MouseEnter(object sender, EventArgs e)
        {
            if (recordList.IsOverviewOn)
            {
                if (pnlVideo.ClientRectangle.Contains(pnlVideo.PointToClient(Cursor.Position)))
                {
                    recordList.PauseOverview();
                    StartPlaying(_selectedRecord);
                }
            }
        }

        private void pnlVideo_MouseLeave(object sender, EventArgs e)
        {
            if (recordList.IsOverviewOn)
            {
                if (!pnlVideo.ClientRectangle.Contains(pnlVideo.PointToClient(Cursor.Position)))
                {
                    recordList.ResumeOverview();
                    PausePlaying();
                }
            }
        }
        #endregion buttons play pause
        #endregion tCallLog events

        /// <summary>
        /// The prebuffer length is stored as -1 while off. Turning it on restores the box value
        /// only when the stored length is negative.
        /// </summary>
        private void cbEnablePrebuffer_CheckedChanged(object sender, EventArgs e)
        {
            nudPrebufferLength.Enabled = lblPrebufferUnits.Enabled = cbEnablePrebuffer.Checked;
            CallLogVideoSettings videoSettings = _newAppSettings.CallLogActionSettings as CallLogVideoSettings;
            if (videoSettings != null)
            {
                if (cbEnablePrebuffer.Checked && videoSettings.PrebufferLength < 0)
                {
                    videoSettings.PrebufferLength = (int)nudPrebufferLength.Value;
                }
                else if (!cbEnablePrebuffer.Checked)
                {
                    videoSettings.PrebufferLength = -1;
                }
                btSaveSettings.Enabled = _newAppSettings.IsWriteNeeded || IsCallLogEnabledStatesWriteNeeded();
            }
        }

        /// <summary>
        /// Raised when either radio changes, since they share a group. The action settings object
        /// is replaced with one built from the current boxes: for example snapshots with count 3
        /// and interval 2, or video length 30 with prebuffer -1 when off.
        /// </summary>
        private void rbTakeSnapshots_CheckedChanged(object sender, EventArgs e)
        {
            SwitchCallLogAction();
            if (rbTakeSnapshots.Checked)
            {
                _newAppSettings.CallLogActionSettings = new CallLogSnapshotSettings((int)nudSnapshotCount.Value, (int)nudSnapshotInterval.Value);
            }
            else
            {
                _newAppSettings.CallLogActionSettings = new CallLogVideoSettings((int)nudVideoLength.Value, cbEnablePrebuffer.Checked ? (int)nudPrebufferLength.Value : -1);
            }
            btSaveSettings.Enabled = _newAppSettings.IsWriteNeeded || IsCallLogEnabledStatesWriteNeeded();
        }

        /// <summary>
        /// Video length is the video action's Param1; prebuffer is its Param2, which is -1 when
        /// off.
        /// </summary>
        private void nudVideoLength_ValueChanged(object sender, EventArgs e)
        {
            if (_newAppSettings != null && _newAppSettings.CallLogActionSettings is CallLogVideoSettings)
            {
                _newAppSettings.CallLogActionSettings.Param1 = ((int)nudVideoLength.Value).ToString();
                btSaveSettings.Enabled = _newAppSettings.IsWriteNeeded || IsCallLogEnabledStatesWriteNeeded();
            }
        }

        private void nudPrebufferLength_ValueChanged(object sender, EventArgs e)
        {
            if (_newAppSettings != null && _newAppSettings.CallLogActionSettings is CallLogVideoSettings)
            {
                _newAppSettings.CallLogActionSettings.Param2 = (cbEnablePrebuffer.Checked ? (int)nudPrebufferLength.Value : -1).ToString();
                btSaveSettings.Enabled = _newAppSettings.IsWriteNeeded || IsCallLogEnabledStatesWriteNeeded();
            }
        }

        private void volumeScale_FingerPositionChanged(object scale, double value)
        {
            if (_presenterController == null) return;
            _presenterController.Volume = (int)value;
        }

        /// <summary>
        /// Brackets the SD search. The player stops, the remote-records button's visibility and
        /// clamp state are saved, the button is hidden and the form disabled; EnableControls
        /// restores them.
        /// </summary>
        internal void DisableControls()
        {
            if (_presenterController != null) _presenterController.Stop();
            this._showLoadBtn = btLoadRemoteRecords.Visible;
            this._clampLoadBtn = btLoadRemoteRecords.Visible && btLoadRemoteRecords.IsClamped;
            btLoadRemoteRecords.Visible = false;
            this.Enabled = false;
        }

        internal void EnableControls()
        {
            this.Enabled = true;
            if (this._showLoadBtn) btLoadRemoteRecords.Visible = true;
            if (this._clampLoadBtn) btLoadRemoteRecords.MakeClamped();
        }

        /// <summary>
        /// The video panel clears while disabled and redraws its frame 250 ms after it is enabled
        /// again.
        /// </summary>
        private void pnlVideo_EnabledChanged(object sender, EventArgs e)
        {
            if (pnlVideo.Enabled)
            {
                PresentCurrentFrameDelayed(250);

            }
            else
            {
                if (_presenterController != null) _presenterController.ClearDisplay();
            }
        }

        private bool _showLoadBtn;
        private bool _clampLoadBtn;

        /// <summary>
        /// A clamped button stops the animation and pauses thumbnail loading. Otherwise the button
        /// animates while remote data downloads, and thumbnails are queued for the records in view.
        /// </summary>
        private void btLoadRemoteRecords_Click(object sender, EventArgs e)
        {
            if (_sourceStreams == null) return;
            if (btLoadRemoteRecords.IsClamped)
            {
                toolTip.SetToolTip(btLoadRemoteRecords, Messages.StartLoadingThumbsToolTip);
                btLoadRemoteRecords_StopAnimation();
                _sourceStreams.PauseLoadingThumbnails();
            }
            else
            {
                toolTip.SetToolTip(btLoadRemoteRecords, Messages.StopLoadingThumbsToolTip);
                if (_sourceStreams.IsDownloadingRemoteData) btLoadRemoteRecords_StartAnimation();

                if (recordList.LeftmostVisibleRecord != null)
                    _sourceStreams.SetRecordsToLoadThumbs(recordList.GetDisplayedRecords());
            }
        }

        /// <summary>
        /// Animates the pressed image only when it is an animated image; its frames are then
        /// advanced by FrameChanged.
        /// </summary>
        private void btLoadRemoteRecords_StartAnimation()
        {
            if (ImageAnimator.CanAnimate(btLoadRemoteRecords.ImagePressed))
                ImageAnimator.Animate(btLoadRemoteRecords.ImagePressed, btLoadRemoteRecords_FrameChanged);
        }

        private void btLoadRemoteRecords_StopAnimation()
        {
            ImageAnimator.StopAnimate(btLoadRemoteRecords.ImagePressed, btLoadRemoteRecords_FrameChanged);
        }

        /// <summary>
        /// Frames advance only while the button is visible.
        /// </summary>
        private void btLoadRemoteRecords_FrameChanged(object sender, EventArgs args)
        {
            if (btLoadRemoteRecords.Visible)
            {
                ImageAnimator.UpdateFrames(btLoadRemoteRecords.ImagePressed);
                btLoadRemoteRecords.Invalidate();
            }
        }

        /// <summary>
        /// The stream collection's events may come from other threads, hence the marshalling. While
        /// the button is clamped, a starting load shows the button and starts its animation.
        /// </summary>
        private void _sourceStreams_LoadStarted(object sender, EventArgs e)
        {
            if (btLoadRemoteRecords.IsClamped)
            {
                if (btLoadRemoteRecords.InvokeRequired)
                {
                    btLoadRemoteRecords.Invoke(new MethodInvoker(() =>
                    {
                        btLoadRemoteRecords.Visible = true;
                        btLoadRemoteRecords_StartAnimation();
                    }));
                }
                else
                {
                    btLoadRemoteRecords.Visible = true;
                    btLoadRemoteRecords_StartAnimation();
                }
            }
        }

        private void _sourceStreams_LoadEnded(object sender, EventArgs e)
        {
            if (btLoadRemoteRecords.IsClamped)
            {
                if (btLoadRemoteRecords.InvokeRequired)
                {
                    btLoadRemoteRecords.Invoke(new MethodInvoker(() =>
                    {
                        btLoadRemoteRecords_StopAnimation();
                    }));
                }
                else btLoadRemoteRecords_StopAnimation();
            }
        }

        /// <summary>
        /// Turns stream errors into messages, at most one per file per second and only for the
        /// selected record's first file. Error history older than a second is pruned first. Only
        /// FileOpeningException errors produce a message. If any message in the inner-exception
        /// chain contains "HHERR_USER_FULL", a busy warning is shown; otherwise an error naming the
        /// file. Owned forms are closed and the loading animation hidden before the message
        /// appears.
        /// </summary>
        private void sourceStreams_PoolError(object sender, FrameStreamPreloadedPool.ErrorArgs e)
        {
            var now = DateTime.Now;
            // clear history of read errors older than 1 second
            var outdatedReadErrorsHistory = _reportedFrameStreamPreloadErrors.Where(v => now.Subtract(v.Value).TotalSeconds > 1).ToList();
            foreach (var val in outdatedReadErrorsHistory)
            {
                _reportedFrameStreamPreloadErrors.Remove(val.Key);
            }

            if (_selectedRecord != null)
                if (!_reportedFrameStreamPreloadErrors.ContainsKey(e.ErrorSource.FileFullName))
                    if (_selectedRecord.FirstFileFullName == e.ErrorSource.FileFullName)
                    {
                        _reportedFrameStreamPreloadErrors.Add(e.ErrorSource.FileFullName, now);
                        Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                        bool isBusy = false;
                        var errorArgs = e.InnerErrorArgs as FrameStreamErrorArgs;
                        if (errorArgs != null && errorArgs.Error is FileOpeningException)
                        {
                            for (Exception ex = errorArgs.Error; ex != null; ex = ex.InnerException)
                            {
                                if (ex.Message.Contains("HHERR_USER_FULL"))
                                {
                                    isBusy = true;
                                    break;
                                }
                            }
                            _syncContext.Post(obj =>
                                {
                                    foreach (var frm in OwnedForms) frm.Close();
                                    HideLoadingAnimation();
                                    if (isBusy)
                                        MsgBox.Show(this, Messages.IntercomBusyTryLater, MsgBoxLevel.Warning);
                                    else
                                        MsgBox.Show(this, string.Format(Messages.LoadRemoteRecordFailure, e.ErrorSource.FileFullName), MsgBoxLevel.Error, null, MessageBoxButtons.OK, errorArgs.Error);
                                }, null);
                        }
                    }
        }
    }
}
