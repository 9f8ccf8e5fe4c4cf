/*
 * Lets the user check cameras, pick an interval and a record source, then plays the found records
 * side by side with a common clock. A load click validates the input and calls LoadRecords.
 * LoadRecords disposes the previous pool, gets device records through a modal progress dialog or
 * falls back to the program storage, builds a grid of video panels and creates one pool player per
 * panel. It then seeks every player to the earliest record. Playback buttons, the rate list, the
 * tray and the timer act on the current pool through RunPlayersOperation, which ignores them while
 * no pool exists. The pool, the lazily created storage, Players and StartTime are shared by all
 * handlers and released once, on closing or on disposal.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Camera;
using Peldatro.FilePlayerEx;
using Peldatro.RecordFileStreamBase;
using Peldatro.RecordStorage;
using Peldatro.WaveWrapper;
using VideoSource;

namespace Peldatro.IPVisorMultiplayer
{
    /// <summary>
    /// Многоканальный плеер архива: записи выбранных камер за заданный интервал воспроизводятся
    /// рядом, синхронно, плеерами пула FramePresentControllerPool. Записи берутся из папок записей
    /// программы (хранилище файлового воспроизведения) или с карты памяти устройств (AsyncFileLoader).
    /// </summary>
    public class MultiPlayerForm : Form
    {
        /// <summary>
        /// Used only for the debug message written after players are created.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(MultiPlayerForm));

        /// <summary>Скорости воспроизведения списка cbRate</summary>
        private static readonly double[] playRates = { 0.25, 0.5, 1, 2, 4, 8 };

        /// <summary>
        /// Index-aligned with the clbCameras items: item i of the list box is camera i here, which
        /// GetCheckedCameras relies on; never null after the constructor.
        /// </summary>
        private readonly List<IAMCamera> cameras;
        /// <summary>
        /// Null until the first successful load and after RemovePlayers; every handler that touches
        /// it checks for null first.
        /// </summary>
        private FramePresentControllerPool playerPool;
        /// <summary>Хранилище записей программы: создается по сохраненным настройкам при первой загрузке</summary>
        private Peldatro.RecordStorage.RecordStorage recordStorage;
        /// <summary>
        /// Kept separately so that a pool created by a later load starts with the same device.
        /// </summary>
        private AudioDeviceInfo audioRenderDevice;
        /// <summary>
        /// Changed only by the settings dialog; copied into each new pool and into the current one.
        /// </summary>
        private bool isOsdOn;
        /// <summary>
        /// Set by the first FormClosing so that a repeated closing event does not release players
        /// again.
        /// </summary>
        private bool isFormClosingPending;

        /// <summary>Плееры пула: идентификатор -> камера, записи которой он воспроизводит</summary>
        internal readonly Dictionary<int, IAMCamera> Players = new Dictionary<int, IAMCamera>();
        /// <summary>Время начала воспроизведения загруженных записей (первая запись интервала)</summary>
        internal DateTime StartTime { get; private set; }

        /// <summary>
        /// Устройство вывода звука плееров
        /// </summary>
        public AudioDeviceInfo AudioRenderDevice
        {
            get { return audioRenderDevice; }
            set
            {
                // Stored even without a pool, so the value survives until the next LoadRecords.
                audioRenderDevice = value;
                if (playerPool != null)
                    playerPool.AudioRenderDevice = value;
            }
        }

        /// <summary>
        /// Доступна ли кнопка сворачивания в трей
        /// </summary>
        public bool IsMinimizeEnabled
        {
            get { return btnMinimize.Enabled; }
            set { btnMinimize.Enabled = value; }
        }

        /// <summary>
        /// Доступна ли кнопка настроек
        /// </summary>
        public bool IsSettingsEnable
        {
            get { return btnSettings.Enabled; }
            set { btnSettings.Enabled = value; }
        }

        /// <summary>
        /// Источник записей, выбранный на форме
        /// </summary>
        internal StorageType RecordsSource
        {
            get
            {
                // Device video is checked first, then snapshots; any other state, including none
                // checked, reads as Archive.
                if (rbDeviceVideo.Checked)
                    return StorageType.SDCard;
                if (rbDeviceSnapshot.Checked)
                    return StorageType.StorageOnDeviceSnapShot;
                return StorageType.Archive;
            }
            set
            {
                rbDeviceVideo.Checked = value == StorageType.SDCard;
                rbDeviceSnapshot.Checked = value == StorageType.StorageOnDeviceSnapShot;
                // Mirrors the getter: every value other than the two device kinds checks the
                // archive button, so exactly one button ends up checked.
                rbArchive.Checked = value != StorageType.SDCard && value != StorageType.StorageOnDeviceSnapShot;
            }
        }

        /// <summary>
        /// Интервал поиска записей, выбранный на форме
        /// </summary>
        internal TimeSpanBound SearchInterval
        {
            // A new bound is built on each read and is not validated here; btnLoad_Click rejects
            // intervals with low >= high.
            get { return new TimeSpanBound(dtpFrom.Value, dtpTo.Value); }
            set
            {
                dtpFrom.Value = value.lowBound;
                dtpTo.Value = value.highBound;
            }
        }

        /// <param name="cameras">Камеры, записи которых можно воспроизвести</param>
        public MultiPlayerForm(List<IAMCamera> cameras)
        {
            // Controls must exist before the culture, icons and list items below are set.
            InitializeComponent();
            try
            {
                // Failures in culture or resources are published and the constructor carries on
                // with the default icons and texts.
                Thread.CurrentThread.CurrentUICulture =
                    Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                this.Icon = OEMResources.Items.FormIcon;
                this.notifyIcon.Icon = OEMResources.Items.PlayerIcon;
                this.notifyIcon.Text = Messages.PlayerFormTitle;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }

            // A null argument becomes an empty list, so later index lookups never see null.
            this.cameras = cameras ?? new List<IAMCamera>();
            foreach (IAMCamera camera in this.cameras)
            {
                // Every camera starts checked.
                clbCameras.Items.Add(GetCameraTitle(camera), true);
            }

            // По умолчанию - записи текущих суток
            dtpTo.Value = DateTime.Now;
            // Default interval: from midnight today to the current moment.
            dtpFrom.Value = DateTime.Today;

            foreach (double rate in playRates)
                cbRate.Items.Add("x" + rate);
            // playRates holds 1.0 at index 2, so "x1" is selected; the SelectedIndexChanged this
            // raises is ignored because no pool exists yet.
            cbRate.SelectedIndex = Array.IndexOf(playRates, 1.0);
        }

        /// <summary>
        /// Системное имя камеры: различает камеры и каналы одного устройства
        /// (ключ строки в таблице хода поиска записей)
        /// </summary>
        public static string CreateDeviceNameByCamera(IAMCamera camera)
        {
            return camera.conString.CreateDeviceKey(true);
        }

        /// <summary>
        /// Channel name first, then device name; if both are empty or reading them throws (the
        /// exception is published), the system name is used so the title is never empty.
        /// </summary>
        private static string GetCameraTitle(IAMCamera camera)
        {
            string name = null;
            try
            {
                name = !string.IsNullOrEmpty(camera.ChannelName) ? camera.ChannelName : camera.DeviceName;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
            return string.IsNullOrEmpty(name) ? CreateDeviceNameByCamera(camera) : name;
        }

        private List<IAMCamera> GetCheckedCameras()
        {
            List<IAMCamera> result = new List<IAMCamera>();
            // CheckedIndices are positions in the list box, valid here only because the items were
            // added in the same order as cameras.
            foreach (int index in clbCameras.CheckedIndices)
                result.Add(cameras[index]);
            return result;
        }

        #region Загрузка записей

        private void btnLoad_Click(object sender, EventArgs e)
        {
            List<IAMCamera> selected = GetCheckedCameras();
            // Nothing checked: warn and leave the current players untouched.
            if (selected.Count == 0)
            {
                MessageBox.Show(this, Messages.MSG_NotDeviceSelect, Messages.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            TimeSpanBound interval = SearchInterval;
            // Equal bounds are rejected too, so the interval always has a positive length.
            if (interval.lowBound >= interval.highBound)
            {
                MessageBox.Show(this, Messages.MSG_InvalidInterval, Messages.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The cursor is restored in finally even when LoadRecords throws; the exception is
            // only published.
            Cursor oldCursor = Cursor;
            try
            {
                Cursor = Cursors.WaitCursor;
                LoadRecords(selected, interval, RecordsSource);
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
            finally
            {
                Cursor = oldCursor;
            }
        }

        /// <summary>
        /// Создает по плееру на каждую камеру, у которой в интервале есть записи указанного
        /// источника, и показывает в каждом плеере первый кадр интервала.
        /// </summary>
        internal void LoadRecords(List<IAMCamera> selected, TimeSpanBound interval, StorageType source)
        {
            // The old players and panels go first, so if the device search below returns null the
            // grid stays empty.
            RemovePlayers();

            List<CameraRecordList> deviceRecords = null;
            // Device sources need a per-camera search in the progress dialog; a null result ends
            // the load without creating a pool.
            if (source != StorageType.Archive)
            {
                deviceRecords = SearchDeviceRecords(selected, interval, source);
                if (deviceRecords == null)
                    return;
            }
            else if (recordStorage == null)
            {
                // Archive storage is created once with default settings and reused by later loads.
                recordStorage = new Peldatro.RecordStorage.RecordStorage(new RecordStorageSettings());
            }

            playerPool = new FramePresentControllerPool();
            playerPool.AudioRenderDevice = audioRenderDevice;
            playerPool.IsOsdOn = isOsdOn;
            // Math.Max maps an unselected list (-1) to index 0, i.e. x0.25.
            playerPool.PlayRate = playRates[Math.Max(cbRate.SelectedIndex, 0)];
            // The pool clock is set to the interval start before any player is created.
            playerPool.SetPresentTime(interval.lowBound);

            List<KeyValuePair<IAMCamera, CameraRecordList>> sources = new List<KeyValuePair<IAMCamera, CameraRecordList>>();
            // Archive: every selected camera gets a source with null records, and its player reads
            // the interval from recordStorage.
            if (deviceRecords == null)
            {
                foreach (IAMCamera camera in selected)
                    sources.Add(new KeyValuePair<IAMCamera, CameraRecordList>(camera, null));
            }
            else
            {
                foreach (CameraRecordList records in deviceRecords)
                {
                    // Cameras whose search failed or found no streams or no description get no
                    // panel and no player.
                    if (records.SearchException != null || records.Streams == null || records.Streams.Count == 0 || records.Description == null)
                        continue;
                    sources.Add(new KeyValuePair<IAMCamera, CameraRecordList>(records.Camera, records));
                }
                // Every device result was skipped: warn and return, leaving the new pool without
                // players.
                if (sources.Count == 0)
                {
                    MessageBox.Show(this, Messages.ErrorGettingFileList, Messages.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            // Panels are returned in the same order as sources, so panel i belongs to sources[i].
            List<Panel> videoPanels = CreateVideoPanels(sources);
            for (int i = 0; i < sources.Count; i++)
            {
                IAMCamera camera = sources[i].Key;
                CameraRecordList records = sources[i].Value;
                // A player that cannot be created is published and skipped; its panel stays black
                // and its camera has no entry in Players.
                try
                {
                    // Null records selects the storage overload for the interval; otherwise the
                    // player opens the streams found on the device.
                    int playerId = records == null
                        ? playerPool.CreatePlayer(camera.conString, videoPanels[i].Handle, recordStorage, interval)
                        : playerPool.CreatePlayer(camera.conString, videoPanels[i].Handle, records.Description, records.Streams);
                    Players.Add(playerId, camera);
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(ex);
                }
            }

            log.Debug(Messages.Log_MainFormAllPlayersWaiting);
            // Воспроизведение начинается с первой записи интервала
            DateTime firstRecord = playerPool.GetPlayersMinLowTimeBound(interval.lowBound);
            StartTime = firstRecord > interval.lowBound && firstRecord < interval.highBound ? firstRecord : interval.lowBound;
            // Paints the first frame in every player; Stop later returns to this same StartTime.
            playerPool.SetPresentTimeWithPaint(StartTime);
            UpdateCurrentTime();
        }

        /// <summary>
        /// Поиск записей на устройствах в окне хода поиска. null - поиск не дал результатов.
        /// </summary>
        private List<CameraRecordList> SearchDeviceRecords(List<IAMCamera> selected, TimeSpanBound interval, StorageType source)
        {
            List<SearchRecordRequest> requests = new List<SearchRecordRequest>();
            foreach (IAMCamera camera in selected)
            {
                // Each request carries a label such as a camera title followed by the device video
                // or snapshot caption in parentheses.
                requests.Add(new SearchRecordRequest(camera, interval, source, GetCameraTitle(camera) + " (" +
                    (source == StorageType.StorageOnDeviceSnapShot ? Messages.DeviceSnapShot : Messages.DeviceVideo) + ")"));
            }

            // The dialog is modal; FoundRecords is read after it closes and before using disposes
            // it.
            using (AsyncFileLoaderProgressForm loadForm = new AsyncFileLoaderProgressForm(requests))
            {
                loadForm.StartPosition = FormStartPosition.CenterParent;
                loadForm.ShowDialog(this);
                return loadForm.FoundRecords;
            }
        }

        /// <summary>
        /// Окна плееров рядом друг с другом: сетка, близкая к квадратной, с подписью камеры над каждым
        /// </summary>
        private List<Panel> CreateVideoPanels(List<KeyValuePair<IAMCamera, CameraRecordList>> sources)
        {
            List<Panel> result = new List<Panel>();
            tlpPlayers.SuspendLayout();
            tlpPlayers.Controls.Clear();
            tlpPlayers.ColumnStyles.Clear();
            tlpPlayers.RowStyles.Clear();

            // Example: 5 sources give ceil(sqrt 5) = 3 columns and (5 + 2) / 3 = 2 rows; 4 give 2
            // x 2; 0 give a single 1 x 1 cell.
            int columns = Math.Max(1, (int)Math.Ceiling(Math.Sqrt(sources.Count)));
            int rows = Math.Max(1, (sources.Count + columns - 1) / columns);
            tlpPlayers.ColumnCount = columns;
            tlpPlayers.RowCount = rows;
            for (int i = 0; i < columns; i++)
                tlpPlayers.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / columns));
            for (int i = 0; i < rows; i++)
                tlpPlayers.RowStyles.Add(new RowStyle(SizeType.Percent, 100f / rows));

            for (int i = 0; i < sources.Count; i++)
            {
                Panel cell = new Panel { Dock = DockStyle.Fill, Margin = new Padding(1), BackColor = Color.Black };
                Panel videoPanel = new Panel { Dock = DockStyle.Fill, BackColor = Color.Black };
                Label caption = new Label
                {
                    Dock = DockStyle.Top,
                    Height = 18,
                    ForeColor = Color.White,
                    Text = GetCameraTitle(sources[i].Key)
                };
                // The video panel is added before the caption so the top-docked caption takes its
                // strip first and the filled panel gets the rest.
                cell.Controls.Add(videoPanel);
                cell.Controls.Add(caption);
                // Cells fill row by row: source i goes to column i % columns, row i / columns.
                tlpPlayers.Controls.Add(cell, i % columns, i / columns);
                // The inner panel, not the captioned cell, is returned because its window handle
                // is what the player draws into.
                result.Add(videoPanel);
            }
            tlpPlayers.ResumeLayout(true);
            return result;
        }

        /// <summary>
        /// Удаляет плееры вместе с пулом (записи устройств, открытые для них, закрываются пулом)
        /// </summary>
        private void RemovePlayers()
        {
            // The pool is set to null in finally even if Dispose throws, so later handlers treat
            // the form as empty.
            Players.Clear();
            if (playerPool != null)
            {
                try
                {
                    playerPool.Dispose();
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(ex);
                }
                finally
                {
                    playerPool = null;
                }
            }
            foreach (Control cell in tlpPlayers.Controls)
                cell.Dispose();
            tlpPlayers.Controls.Clear();
        }

        #endregion

        #region Управление воспроизведением

        private void btnPlay_Click(object sender, EventArgs e)
        {
            RunPlayersOperation(() => playerPool.StartPlayers());
        }

        private void btnPause_Click(object sender, EventArgs e)
        {
            RunPlayersOperation(() => playerPool.PausePlayers());
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            // After stopping, the players are moved back to StartTime and that frame is repainted.
            RunPlayersOperation(() =>
            {
                playerPool.StopPlayers();
                playerPool.SetPresentTimeWithPaint(StartTime);
            });
        }

        private void btnStepForward_Click(object sender, EventArgs e)
        {
            // One frame forward; the backward button passes -1.
            RunPlayersOperation(() => playerPool.FrameStep(1));
        }

        private void btnStepBackward_Click(object sender, EventArgs e)
        {
            RunPlayersOperation(() => playerPool.FrameStep(-1));
        }

        private void cbRate_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An index of -1 is ignored; otherwise the new rate is applied to the running pool at
            // once.
            if (cbRate.SelectedIndex >= 0)
                RunPlayersOperation(() => playerPool.PlayRate = playRates[cbRate.SelectedIndex]);
        }

        /// <summary>
        /// Ignores the request when no records are loaded, publishes any exception, and refreshes
        /// the time label in both cases.
        /// </summary>
        private void RunPlayersOperation(Action operation)
        {
            if (playerPool == null)
                return;
            try
            {
                operation();
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
            UpdateCurrentTime();
        }

        /// <summary>
        /// Ticks every 500 ms, from creation until FormClosing stops the timer.
        /// </summary>
        private void presentTimeTimer_Tick(object sender, EventArgs e)
        {
            UpdateCurrentTime();
        }

        private void UpdateCurrentTime()
        {
            // Blank when there is no pool or the pool clock is still DateTime.MinValue; otherwise
            // year-month-day with a 24-hour time.
            lblCurrentTime.Text = playerPool == null || playerPool.PresentTime == DateTime.MinValue
                ? ""
                : playerPool.PresentTime.ToString("yyyy-MM-dd HH:mm:ss");
        }

        #endregion

        #region Трей, настройки, закрытие

        private void btnMinimize_Click(object sender, EventArgs e)
        {
            // Players are paused before the window is hidden, so nothing plays while it sits in
            // the tray.
            RunPlayersOperation(() => playerPool.PausePlayers());
            notifyIcon.Visible = true;
            Hide();
        }

        private void notifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            RestoreFromTray(sender, e);
        }

        /// <summary>
        /// Восстановление окна плеера из трея
        /// </summary>
        public void RestoreFromTray(object sender, MouseEventArgs e)
        {
            notifyIcon.Visible = false;
            // Кратковременный TopMost выводит окно поверх остальных
            TopMost = true;
            Show();
            Activate();
            TopMost = false;
            // The frame at the current time is repainted once the window is visible again.
            RunPlayersOperation(() => playerPool.PresentCurrentFrame());
        }

        private void btnSettings_Click(object sender, EventArgs e)
        {
            try
            {
                // The dialog edits recordStorage.Settings, so the storage has to exist even before
                // any archive load.
                if (recordStorage == null)
                    recordStorage = new Peldatro.RecordStorage.RecordStorage(new RecordStorageSettings());

                Peldatro.FilePlayer.ApplicationSettingsForm form = new Peldatro.FilePlayer.ApplicationSettingsForm(false);
                form.isOsdOn = isOsdOn;
                form.recordStorageSettings = recordStorage.Settings;
                form.culture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    // OSD takes effect on the current pool at once, without reloading.
                    isOsdOn = form.isOsdOn;
                    if (playerPool != null)
                        playerPool.IsOsdOn = isOsdOn;

                    // Папки записей изменены: хранилище пересоздается с новыми настройками
                    if (form.recordStorageSettings.IsRegFilesSettingsChanged)
                    {
                        // New folder settings are saved, and the old storage is disposed only
                        // after its settings are written out.
                        form.recordStorageSettings.WriteSettings();
                        recordStorage.Dispose();
                        recordStorage = new Peldatro.RecordStorage.RecordStorage(form.recordStorageSettings);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void MultiPlayerForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only the first closing event releases resources.
            if (isFormClosingPending)
                return;
            isFormClosingPending = true;

            // Stops the time refresh before the pool is released.
            presentTimeTimer.Stop();
            notifyIcon.Visible = false;
            ReleasePlayers();
        }

        /// <summary>
        /// Плееры (и поток времени пула) и хранилище освобождаются при закрытии, а если форма
        /// уничтожается, не будучи закрытой, - при её уничтожении
        /// </summary>
        private void ReleasePlayers()
        {
            // Players go before the storage they may have been created from.
            RemovePlayers();
            if (recordStorage != null)
            {
                try
                {
                    recordStorage.Dispose();
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(ex);
                }
                // Nulled so that a later Dispose after closing finds nothing left to release.
                recordStorage = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Repeating the release after FormClosing does nothing, because RemovePlayers and
                // the storage check both rely on fields that are already null.
                ReleasePlayers();
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region --=== WinForm Component Design Editor Properties ====--

        /// <summary>
        /// Owns notifyIcon and presentTimeTimer; disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Panel panLeft;
        private Label lblCameras;
        private CheckedListBox clbCameras;
        private Panel panSearch;
        private GroupBox gbSource;
        private RadioButton rbArchive;
        private RadioButton rbDeviceVideo;
        private RadioButton rbDeviceSnapshot;
        private Label lblFrom;
        private DateTimePicker dtpFrom;
        private Label lblTo;
        private DateTimePicker dtpTo;
        private Button btnLoad;
        private Panel panControls;
        private Button btnPlay;
        private Button btnPause;
        private Button btnStop;
        private Button btnStepBackward;
        private Button btnStepForward;
        private ComboBox cbRate;
        private Label lblCurrentTime;
        private Button btnSettings;
        private Button btnMinimize;
        private Button btnExit;
        private TableLayoutPanel tlpPlayers;
        private NotifyIcon notifyIcon;
        private System.Windows.Forms.Timer presentTimeTimer;

        /// <summary>
        /// tlpPlayers is added before the bottom and left panels, so those dock first and the
        /// player grid fills the remaining space; the timer is enabled here and starts ticking as
        /// soon as the form exists.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MultiPlayerForm));
            this.panLeft = new Panel();
            this.lblCameras = new Label();
            this.clbCameras = new CheckedListBox();
            this.panSearch = new Panel();
            this.gbSource = new GroupBox();
            this.rbArchive = new RadioButton();
            this.rbDeviceVideo = new RadioButton();
            this.rbDeviceSnapshot = new RadioButton();
            this.lblFrom = new Label();
            this.dtpFrom = new DateTimePicker();
            this.lblTo = new Label();
            this.dtpTo = new DateTimePicker();
            this.btnLoad = new Button();
            this.panControls = new Panel();
            this.btnPlay = new Button();
            this.btnPause = new Button();
            this.btnStop = new Button();
            this.btnStepBackward = new Button();
            this.btnStepForward = new Button();
            this.cbRate = new ComboBox();
            this.lblCurrentTime = new Label();
            this.btnSettings = new Button();
            this.btnMinimize = new Button();
            this.btnExit = new Button();
            this.tlpPlayers = new TableLayoutPanel();
            this.notifyIcon = new NotifyIcon(this.components);
            this.presentTimeTimer = new System.Windows.Forms.Timer(this.components);
            this.panLeft.SuspendLayout();
            this.panSearch.SuspendLayout();
            this.gbSource.SuspendLayout();
            this.panControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // panLeft
            // 
            this.panLeft.Controls.Add(this.clbCameras);
            this.panLeft.Controls.Add(this.lblCameras);
            this.panLeft.Controls.Add(this.panSearch);
            this.panLeft.Dock = DockStyle.Left;
            this.panLeft.Name = "panLeft";
            this.panLeft.Padding = new Padding(4);
            this.panLeft.Width = 230;
            // 
            // lblCameras
            // 
            resources.ApplyResources(this.lblCameras, "lblCameras");
            this.lblCameras.Dock = DockStyle.Top;
            this.lblCameras.Name = "lblCameras";
            // 
            // clbCameras
            // 
            this.clbCameras.CheckOnClick = true;
            this.clbCameras.Dock = DockStyle.Fill;
            this.clbCameras.Name = "clbCameras";
            // 
            // panSearch
            // 
            this.panSearch.Controls.Add(this.gbSource);
            this.panSearch.Controls.Add(this.lblFrom);
            this.panSearch.Controls.Add(this.dtpFrom);
            this.panSearch.Controls.Add(this.lblTo);
            this.panSearch.Controls.Add(this.dtpTo);
            this.panSearch.Controls.Add(this.btnLoad);
            this.panSearch.Dock = DockStyle.Bottom;
            this.panSearch.Height = 220;
            this.panSearch.Name = "panSearch";
            // 
            // gbSource
            // 
            this.gbSource.Controls.Add(this.rbArchive);
            this.gbSource.Controls.Add(this.rbDeviceVideo);
            this.gbSource.Controls.Add(this.rbDeviceSnapshot);
            resources.ApplyResources(this.gbSource, "gbSource");
            this.gbSource.Name = "gbSource";
            this.gbSource.TabStop = false;
            // 
            // rbArchive
            // 
            resources.ApplyResources(this.rbArchive, "rbArchive");
            this.rbArchive.Checked = true;
            this.rbArchive.Name = "rbArchive";
            this.rbArchive.TabStop = true;
            // 
            // rbDeviceVideo
            // 
            resources.ApplyResources(this.rbDeviceVideo, "rbDeviceVideo");
            this.rbDeviceVideo.Name = "rbDeviceVideo";
            // 
            // rbDeviceSnapshot
            // 
            resources.ApplyResources(this.rbDeviceSnapshot, "rbDeviceSnapshot");
            this.rbDeviceSnapshot.Name = "rbDeviceSnapshot";
            // 
            // lblFrom
            // 
            resources.ApplyResources(this.lblFrom, "lblFrom");
            this.lblFrom.Name = "lblFrom";
            // 
            // dtpFrom
            // 
            resources.ApplyResources(this.dtpFrom, "dtpFrom");
            this.dtpFrom.Format = DateTimePickerFormat.Custom;
            this.dtpFrom.Name = "dtpFrom";
            // 
            // lblTo
            // 
            resources.ApplyResources(this.lblTo, "lblTo");
            this.lblTo.Name = "lblTo";
            // 
            // dtpTo
            // 
            resources.ApplyResources(this.dtpTo, "dtpTo");
            this.dtpTo.Format = DateTimePickerFormat.Custom;
            this.dtpTo.Name = "dtpTo";
            // 
            // btnLoad
            // 
            resources.ApplyResources(this.btnLoad, "btnLoad");
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.UseVisualStyleBackColor = true;
            this.btnLoad.Click += new EventHandler(this.btnLoad_Click);
            // 
            // panControls
            // 
            this.panControls.Controls.Add(this.btnPlay);
            this.panControls.Controls.Add(this.btnPause);
            this.panControls.Controls.Add(this.btnStop);
            this.panControls.Controls.Add(this.btnStepBackward);
            this.panControls.Controls.Add(this.btnStepForward);
            this.panControls.Controls.Add(this.cbRate);
            this.panControls.Controls.Add(this.lblCurrentTime);
            this.panControls.Controls.Add(this.btnSettings);
            this.panControls.Controls.Add(this.btnMinimize);
            this.panControls.Controls.Add(this.btnExit);
            this.panControls.Dock = DockStyle.Bottom;
            this.panControls.Height = 40;
            this.panControls.Name = "panControls";
            // 
            // btnPlay
            // 
            resources.ApplyResources(this.btnPlay, "btnPlay");
            this.btnPlay.Name = "btnPlay";
            this.btnPlay.UseVisualStyleBackColor = true;
            this.btnPlay.Click += new EventHandler(this.btnPlay_Click);
            // 
            // btnPause
            // 
            resources.ApplyResources(this.btnPause, "btnPause");
            this.btnPause.Name = "btnPause";
            this.btnPause.UseVisualStyleBackColor = true;
            this.btnPause.Click += new EventHandler(this.btnPause_Click);
            // 
            // btnStop
            // 
            resources.ApplyResources(this.btnStop, "btnStop");
            this.btnStop.Name = "btnStop";
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new EventHandler(this.btnStop_Click);
            // 
            // btnStepBackward
            // 
            resources.ApplyResources(this.btnStepBackward, "btnStepBackward");
            this.btnStepBackward.Name = "btnStepBackward";
            this.btnStepBackward.UseVisualStyleBackColor = true;
            this.btnStepBackward.Click += new EventHandler(this.btnStepBackward_Click);
            // 
            // btnStepForward
            // 
            resources.ApplyResources(this.btnStepForward, "btnStepForward");
            this.btnStepForward.Name = "btnStepForward";
            this.btnStepForward.UseVisualStyleBackColor = true;
            this.btnStepForward.Click += new EventHandler(this.btnStepForward_Click);
            // 
            // cbRate
            // 
            resources.ApplyResources(this.cbRate, "cbRate");
            this.cbRate.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbRate.Name = "cbRate";
            this.cbRate.SelectedIndexChanged += new EventHandler(this.cbRate_SelectedIndexChanged);
            // 
            // lblCurrentTime
            // 
            resources.ApplyResources(this.lblCurrentTime, "lblCurrentTime");
            this.lblCurrentTime.Name = "lblCurrentTime";
            // 
            // btnSettings
            // 
            resources.ApplyResources(this.btnSettings, "btnSettings");
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.UseVisualStyleBackColor = true;
            this.btnSettings.Click += new EventHandler(this.btnSettings_Click);
            // 
            // btnMinimize
            // 
            resources.ApplyResources(this.btnMinimize, "btnMinimize");
            this.btnMinimize.Name = "btnMinimize";
            this.btnMinimize.UseVisualStyleBackColor = true;
            this.btnMinimize.Click += new EventHandler(this.btnMinimize_Click);
            // 
            // btnExit
            // 
            resources.ApplyResources(this.btnExit, "btnExit");
            this.btnExit.Name = "btnExit";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new EventHandler(this.btnExit_Click);
            // 
            // tlpPlayers
            // 
            this.tlpPlayers.BackColor = Color.FromArgb(32, 32, 32);
            this.tlpPlayers.Dock = DockStyle.Fill;
            this.tlpPlayers.Name = "tlpPlayers";
            // 
            // notifyIcon
            // 
            this.notifyIcon.MouseClick += new MouseEventHandler(this.notifyIcon_MouseClick);
            // 
            // presentTimeTimer
            // 
            this.presentTimeTimer.Enabled = true;
            this.presentTimeTimer.Interval = 500;
            this.presentTimeTimer.Tick += new EventHandler(this.presentTimeTimer_Tick);
            // 
            // MultiPlayerForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tlpPlayers);
            this.Controls.Add(this.panControls);
            this.Controls.Add(this.panLeft);
            this.Name = "MultiPlayerForm";
            this.FormClosing += new FormClosingEventHandler(this.MultiPlayerForm_FormClosing);
            this.gbSource.ResumeLayout(false);
            this.panSearch.ResumeLayout(false);
            this.panLeft.ResumeLayout(false);
            this.panControls.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
