/*
 * Lets the user edit nine numeric image parameters of a camera, each shown as a paired track bar
 * and numeric box, and pushes edits to the device while the form is open. On load it reads the
 * device's options, keeps that snapshot plus a clone to edit, fills and sizes the controls, and
 * hides rows the device does not support. Either control of a pair copies its value to its partner
 * and into the edited clone, while two guard flags stop the copy from echoing back. A 200 ms timer
 * running on the form's thread sends the clone through OnSaveSettingsNeeded once track bar
 * movement has paused. Closing with OK sends any unsent edits, and any other close sends the
 * original snapshot back if it differs; a send that returns false is kept in waitingImageSettings
 * and re-sent from the save-finished callback.
 */
namespace Peldatro.BSeries
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    using Microsoft.ApplicationBlocks.ExceptionManagement;

    using Peldatro.Camera;
    using Peldatro.BSeries.Support;

    using TimeSpan = System.TimeSpan;
    using DateTime = System.DateTime;
    using Timer = System.Timers.Timer;

    using ElapsedEventHandler = System.Timers.ElapsedEventHandler;
    using ElapsedEventArgs = System.Timers.ElapsedEventArgs;

    /// <summary>
    /// Implements a form to represent image settings of a device.
    /// </summary>
    internal class BSeriesImageSettingsForm : BaseDeviceSettingsForm
    {
        #region Fields

        /// <summary>
        /// Used in milliseconds both as the timer period and as the quiet window a track bar must
        /// stay still before a save is attempted.
        /// </summary>
        private const Int32 timerInterval = 200;

        /// <summary>
        /// Only track bar moves update this. Starting at DateTime.MinValue makes the first
        /// quiet-window check pass at once.
        /// </summary>
        private DateTime lastChangeTime;
        /// <summary>
        /// Elapsed is marshalled onto the form's thread through SynchronizingObject, so its handler
        /// can touch controls and the settings objects directly.
        /// </summary>
        private Timer updateImageSettingsTimer;

        /// <summary>
        /// Upper bound applied to every track bar and numeric box in initControls. It replaces the
        /// designer's maximum of 255.
        /// </summary>
        private Int32 maxValueParam;
        private ImageOptionsStandart imageOptionsSupport;

        private IAMCamera camera;

        /// <summary>
        /// Snapshot read from the device on load. It is never edited, so a non-OK close can restore
        /// it.
        /// </summary>
        private BSeriesImageOptions initImageSettings;
        /// <summary>
        /// Clone of the snapshot (or the device defaults after the default button), edited in place
        /// by both value-changed handlers and sent by the timer.
        /// </summary>
        private BSeriesImageOptions currentImageSettings;

        /// <summary>
        /// Settings whose send returned false while closing. SaveSettingsFinish re-sends them when
        /// it is called.
        /// </summary>
        private BSeriesImageOptions waitingImageSettings;

        private Boolean initMode;
        private Boolean valuesChanged;

        /// <summary>
        /// Set while code writes track bar values, so track_ValueChanged ignores the resulting
        /// events instead of writing back into the numeric box.
        /// </summary>
        private Boolean trackValueSet;
        /// <summary>
        /// Set while code writes numeric box values, so num_ValueChanged ignores the resulting
        /// events.
        /// </summary>
        private Boolean numValueSet;

        private System.ComponentModel.IContainer components = null;
        private TrackBar acutanceTrackBar;
        private TrackBar brightnessTrackBar;
        private Button defaultButton;
        private TrackBar saturationTrackBar;
        private TrackBar wbRedTrackBar;

        private Label acutanceLabel;
        private Label brightnessLabel;
        private Label saturationLabel;
        private Label wbRedLabel;
        private Button okButton;
        private Button cancelButton;
        private NumericUpDown brightnessNUD;
        private NumericUpDown acutanceNUD;
        private NumericUpDown saturationNUD;
        private NumericUpDown wbRedNUD;
        private NumericUpDown wbBlueNUD;
        private TrackBar wbBlueTrackBar;
        private Label wbBlueLabel;
        private NumericUpDown contrastNUD;
        private TrackBar contrastTrackBar;
        private Label contrastLabel;
        private NumericUpDown gammaNUD;
        private TrackBar gammaTrackBar;
        private Label gammaLabel;
        private Label hueLabel;
        private TrackBar hueTrackBar;
        private NumericUpDown hueNUD;
        private NumericUpDown wbGreenNUD;
        private TrackBar wbGreenTrackBar;
        private Label wbGreenLabel;
        private FlowLayoutPanel imageSettingsFLP;
        private Panel brightnessPanel;
        private Panel contrastPanel;
        private Panel saturationPanel;
        private Panel acutancePanel;
        private Panel wbRedPanel;
        private Panel wbGreenPanel;
        private Panel wbBluePanel;
        private Panel gammaPanel;
        private Panel huePanel;
        private Panel buttonsPanel;

        #endregion // Fields

        #region .ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="BSeriesImageSettingsForm"/> class.
        /// </summary>
        /// <param name="camera">Device to editing.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="camera"/> is null.
        /// <paramref name="imageOptionsSupport"/> is null.
        /// </exception>
        public BSeriesImageSettingsForm(IAMCamera camera, ImageOptionsStandart imageOptionsSupport, Int32 maxValueParam = 100)
        {
            // Both dependencies are checked before InitializeComponent, so a bad argument fails
            // before any controls are created.
            if (camera == null)
            {
                throw new ArgumentNullException("camera");
            }
            if (imageOptionsSupport == null)
            {
                throw new ArgumentNullException("imageOptionsSupport");
            }

            InitializeComponent();

            Icon = OEMResources.Items.FormIcon;

            this.camera = camera;
            this.imageOptionsSupport = imageOptionsSupport;

            this.maxValueParam = maxValueParam;

            this.initMode = false;
            this.valuesChanged = false;

            this.trackValueSet = false;
            this.numValueSet = false;

            this.lastChangeTime = DateTime.MinValue;

            updateImageSettingsTimer = new Timer();
            updateImageSettingsTimer.Interval = timerInterval;
            updateImageSettingsTimer.Elapsed +=
                new ElapsedEventHandler(updateImageSettingsTimer_Elapsed);
            // Without this the timer would fire on a thread-pool thread, and the handler would
            // access WinForms controls from the wrong thread.
            updateImageSettingsTimer.SynchronizingObject = this;
        }

        #endregion // .ctor

        #region Methods

        /// <summary>
        /// Read-only mode disables every parameter row and the default button. buttonsPanel is left
        /// alone, so OK and Cancel stay usable.
        /// </summary>
        private void regulateReadOnlyControls()
        {
            brightnessPanel.Enabled = !this.ReadOnly;

            contrastPanel.Enabled = !this.ReadOnly;

            saturationPanel.Enabled = !this.ReadOnly;

            acutancePanel.Enabled = !this.ReadOnly;

            wbRedPanel.Enabled = !this.ReadOnly;

            wbGreenPanel.Enabled = !this.ReadOnly;

            wbBluePanel.Enabled = !this.ReadOnly;

            gammaPanel.Enabled = !this.ReadOnly;

            huePanel.Enabled = !this.ReadOnly;

            this.defaultButton.Enabled = !this.ReadOnly;
        }

        /// <summary>
        /// Initializes form controls.
        /// </summary>
        private void initControls()
        {
            // Both guards are raised for the whole fill, so the programmatic assignments below do
            // not mark values as changed or copy between controls.
            numValueSet = trackValueSet = true;

            // Each value is chained into the track bar first and then into the numeric box.
            // TrackBar.Value throws if the value is outside its current range, which is still the
            // designer's 0 to 255 at this point.
            brightnessNUD.Value = brightnessTrackBar.Value = currentImageSettings.Brightness;
            contrastNUD.Value = contrastTrackBar.Value = currentImageSettings.Contrast;
            saturationNUD.Value = saturationTrackBar.Value = currentImageSettings.Saturation;
            acutanceNUD.Value = acutanceTrackBar.Value = currentImageSettings.Acutance;
            wbRedNUD.Value = wbRedTrackBar.Value = currentImageSettings.WBRed;
            wbGreenNUD.Value = wbGreenTrackBar.Value = currentImageSettings.WBGreen;
            wbBlueNUD.Value = wbBlueTrackBar.Value = currentImageSettings.WBBlue;
            gammaNUD.Value = gammaTrackBar.Value = currentImageSettings.Gamma;
            hueNUD.Value = hueTrackBar.Value = currentImageSettings.Hue;

            // The ranges are narrowed only after the values are set, while both guards are still
            // raised. Any ValueChanged raised when a control adjusts to its new range is therefore
            // ignored by both handlers.
            brightnessNUD.Maximum =
                brightnessTrackBar.Maximum = this.maxValueParam;

            contrastNUD.Maximum =
                contrastTrackBar.Maximum = this.maxValueParam;

            saturationNUD.Maximum =
                saturationTrackBar.Maximum = this.maxValueParam;

            acutanceNUD.Maximum =
                acutanceTrackBar.Maximum = this.maxValueParam;

            wbRedNUD.Maximum =
                wbRedTrackBar.Maximum = this.maxValueParam;

            wbGreenNUD.Maximum =
                wbGreenTrackBar.Maximum = this.maxValueParam;

            wbBlueNUD.Maximum =
                wbBlueTrackBar.Maximum = this.maxValueParam;

            gammaNUD.Maximum =
                gammaTrackBar.Maximum = this.maxValueParam;

            hueNUD.Maximum =
                hueTrackBar.Maximum = this.maxValueParam;

            numValueSet = trackValueSet = false;
            
            // Visibility follows the device's capability flags, so unsupported parameters drop out
            // of the flow layout while their controls are still filled.
            this.brightnessPanel.Visible = imageOptionsSupport.BrightnessSupported;
            this.contrastPanel.Visible = imageOptionsSupport.ContrastSupported;
            this.saturationPanel.Visible = imageOptionsSupport.SaturationSupported;
            this.acutancePanel.Visible = imageOptionsSupport.AcutanceSupported;
            this.wbRedPanel.Visible = imageOptionsSupport.WBRedSupported;
            this.wbGreenPanel.Visible = imageOptionsSupport.WBGreenSupported;
            this.wbBluePanel.Visible = imageOptionsSupport.WBBlueSupported;
            this.gammaPanel.Visible = imageOptionsSupport.GammaSupported;
            this.huePanel.Visible = imageOptionsSupport.HueSupported;
        }

        /// <summary>
        /// Saves device image settings.
        /// </summary>
        private void saveImageOptions()
        {
            // In read-only mode nothing is sent on close, matching the timer, which is never
            // started in that mode.
            if (this.ReadOnly)
            {
                return;
            }

            // valuesChanged is still true only if edits happened after the timer's last successful
            // send. If the timer already pushed everything, OK sends nothing.
            if (valuesChanged)
            {
                // A false result queues the settings for SaveSettingsFinish instead of dropping
                // them.
                if (!OnSaveSettingsNeeded(currentImageSettings, SettingsCategory.ImageOptions))
                {
                    waitingImageSettings = currentImageSettings;
                }
            }
        }

        /// <summary>
        /// Restores device image settings.
        /// </summary>
        private void rollBackImageOptions()
        {
            if (this.ReadOnly)
            {
                return;
            }

            try
            {
                // All nine fields are compared one by one, so rollback is sent only when the
                // edited clone differs from the load-time snapshot. It is skipped entirely if
                // loading failed and either object is null.
                if (initImageSettings != null && currentImageSettings != null &&
                    (initImageSettings.Brightness != currentImageSettings.Brightness ||
                     initImageSettings.Contrast != currentImageSettings.Contrast ||
                     initImageSettings.Saturation != currentImageSettings.Saturation ||
                     initImageSettings.Acutance != currentImageSettings.Acutance ||
                     initImageSettings.WBRed != currentImageSettings.WBRed ||
                     initImageSettings.WBBlue != currentImageSettings.WBBlue ||
                     initImageSettings.WBGreen != currentImageSettings.WBGreen ||
                     initImageSettings.Gamma != currentImageSettings.Gamma ||
                     initImageSettings.Hue != currentImageSettings.Hue))
                {
                    if (!OnSaveSettingsNeeded(initImageSettings, SettingsCategory.ImageOptions))
                    {
                        waitingImageSettings = initImageSettings;
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are published instead of thrown, because this runs inside FormClosing
                // and must not stop the form from closing.
                ExceptionManager.Publish(new CameraParamsSetException(this.camera.conString, "ImageSettings", e));
            }
        }

        /// <summary>
        /// Sets device image settings to default.
        /// </summary>
        private void defaultImageOptions()
        {
            if (this.ReadOnly)
            {
                return;
            }

            try
            {                
                // The device returns its default set, which replaces the edited clone.
                // initImageSettings is kept, so a later Cancel still rolls back to the load-time
                // values.
                this.currentImageSettings = this.camera.SetDefaultImageSet() as BSeriesImageOptions;                
                if (this.currentImageSettings == null)
                {
                    // A null or differently typed result is turned into a reception exception so
                    // that the catch below publishes it.
                    throw new CameraParamsReceptionException(this.camera.conString, "ImageSettings", "");
                }

                // valuesChanged is not set here and initControls raises both guards, so the timer
                // does not re-send the defaults. The button is enabled again by the next user
                // edit.
                defaultButton.Enabled = false;
                
                this.initControls();
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(e);
            }
        }

        #endregion // Methods

        #region Events event handlers

        /// <summary>
        /// Any failure to read or clone the settings is published, and the form closes instead of
        /// showing empty controls.
        /// </summary>
        private void megapixelImageSettingsForm_Load(object sender, EventArgs e)
        {
            try
            {
                this.initImageSettings = camera.GetImageOptions() as BSeriesImageOptions;
                if (this.initImageSettings == null)
                {
                    throw new CameraParamsReceptionException(this.camera.conString, "ImageSettings", "");
                }

                // Editing a clone leaves initImageSettings untouched for rollback.
                this.currentImageSettings = (BSeriesImageOptions)this.initImageSettings.Clone();

                this.waitingImageSettings = null;

                // initControls must run before the timer starts, because it fills
                // currentImageSettings into the controls under the guard flags.
                initControls();

                this.regulateReadOnlyControls();

                if (!this.ReadOnly)
                {
                    // The timer runs only for editable forms, so read-only forms never send
                    // settings.
                    updateImageSettingsTimer.Start();
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);

                Close();
            }
        }

        /// <summary>
        /// Stopping the timer first keeps a tick from sending the clone between the close decision
        /// and the final save or rollback.
        /// </summary>
        private void megapixelImageSettingsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            updateImageSettingsTimer.Stop();

            // Only the OK button sets DialogResult.OK. Cancel, Escape (via CancelButton) or any
            // other close takes the rollback path.
            if (this.DialogResult == DialogResult.OK)
            {
                saveImageOptions();
            }
            else
            {
                rollBackImageOptions();
            }
        }

        /// <summary>
        /// Runs for the nine numeric boxes, matched by their Tag strings from the designer. A tag
        /// not in the switch changes nothing beyond the flags set above it.
        /// </summary>
        private void num_ValueChanged(object sender, EventArgs e)
        {
            if (numValueSet)
            {
                return;
            }

            NumericUpDown n = sender as NumericUpDown;
            if (n == null || n.Tag == null)
            {
                return;
            }

            // Edits from the numeric box mark the settings dirty but do not touch lastChangeTime.
            // The timer can therefore send them on its next tick, as long as no track bar moved
            // within the last 200 ms.
            if (!initMode)
            {
                defaultButton.Enabled = true;
                valuesChanged = true;
            }

            // Raised so the track bar assignment below does not re-enter track_ValueChanged.
            trackValueSet = true;
            
            switch (n.Tag.ToString())
            {
                case "brightness":
                    // The decimal value is within the shared maximum, so the int and byte casts
                    // keep the shown number, for example 57.0 becomes 57.
                    brightnessTrackBar.Value = (int)n.Value;
                    currentImageSettings.Brightness = (byte)n.Value;
                    break;
                case "contrast":
                    contrastTrackBar.Value = (int)n.Value;
                    currentImageSettings.Contrast = (byte)n.Value;
                    break;
                case "saturation":
                    saturationTrackBar.Value = (int)n.Value;
                    currentImageSettings.Saturation = (byte)n.Value;
                    break;
                case "acutance":
                    acutanceTrackBar.Value = (int)n.Value;
                    currentImageSettings.Acutance = (byte)n.Value;
                    break;
                case "wbRed":
                    wbRedTrackBar.Value = (int)n.Value;
                    currentImageSettings.WBRed = (byte)n.Value;
                    break;
                case "wbGreen":
                    wbGreenTrackBar.Value = (int)n.Value;
                    currentImageSettings.WBGreen = (byte)n.Value;
                    break;
                case "wbBlue":
                    wbBlueTrackBar.Value = (int)n.Value;
                    currentImageSettings.WBBlue = (byte)n.Value;
                    break;
                case "gamma":
                    gammaTrackBar.Value = (int)n.Value;
                    currentImageSettings.Gamma = (byte)n.Value;
                    break;
                case "hue":
                    hueTrackBar.Value = (int)n.Value;
                    currentImageSettings.Hue = (byte)n.Value;
                    break;
            }

            trackValueSet = false;
        }
        /// <summary>
        /// Runs for the nine track bars, mirroring num_ValueChanged, but it also restarts the quiet
        /// window used by the timer.
        /// </summary>
        private void track_ValueChanged(object sender, EventArgs e)
        {
            if (trackValueSet)
            {
                return;
            }

            TrackBar t = sender as TrackBar;
            if (t == null || t.Tag == null)
            {
                return;
            }

            if (!initMode)
            {
                defaultButton.Enabled = true;
                valuesChanged = true;
                // Each movement pushes the send back. During a continuous drag, the timer keeps
                // skipping until the bar has been still for at least 200 ms.
                lastChangeTime = DateTime.Now;
            }

            // Raised so the numeric box assignment below does not re-enter num_ValueChanged.
            numValueSet = true;
            
            switch (t.Tag.ToString())
            {
                case "brightness":
                    brightnessNUD.Value = t.Value;
                    currentImageSettings.Brightness = (byte)t.Value;
                    break;
                case "contrast":
                    contrastNUD.Value = t.Value;
                    currentImageSettings.Contrast = (byte)t.Value;
                    break;
                case "saturation":
                    saturationNUD.Value = t.Value;
                    currentImageSettings.Saturation = (byte)t.Value;
                    break;
                case "acutance":
                    acutanceNUD.Value = t.Value;
                    currentImageSettings.Acutance = (byte)t.Value;
                    break;
                case "wbRed":
                    wbRedNUD.Value = t.Value;
                    currentImageSettings.WBRed = (byte)t.Value;
                    break;
                case "wbGreen":
                    wbGreenNUD.Value = t.Value;
                    currentImageSettings.WBGreen = (byte)t.Value;
                    break;
                case "wbBlue":
                    wbBlueNUD.Value = t.Value;
                    currentImageSettings.WBBlue = (byte)t.Value;
                    break;
                case "gamma":
                    gammaNUD.Value = t.Value;
                    currentImageSettings.Gamma = (byte)t.Value;
                    break;
                case "hue":
                    hueNUD.Value = t.Value;
                    currentImageSettings.Hue = (byte)t.Value;
                    break;
            }

            numValueSet = false;
        }

		/// <summary>
		/// The timer signaling to save device image settings.
		/// </summary>
		private void updateImageSettingsTimer_Elapsed(Object sender, ElapsedEventArgs e)
		{
			// The timer is stopped while the handler runs and restarted in finally, so ticks do
			// not pile up behind a slow device call, and an exception does not end the polling.
			updateImageSettingsTimer.Stop();
			try
			{
				// Example: a track bar moved at 10:00:00.000. A tick at .150 sees 150 ms, which is
				// under 200 ms, and returns (the finally still restarts the timer). A tick at .350
				// or later proceeds to the send.
				if (DateTime.Now - lastChangeTime < new TimeSpan(0, 0, 0, 0, timerInterval))
				{
					return;
				}

				// SaveSettingsFinish is passed as a delegate argument. Only a true result clears
				// valuesChanged; false leaves it set, so the next tick tries again.
				if (valuesChanged && OnSaveSettingsNeeded(currentImageSettings, default(SettingsCategory), null, SaveSettingsFinish))
				{
					valuesChanged = false;
				}
			}
			catch (Exception exc)
			{
				ExceptionManager.Publish(
					new CameraParamsSetException(camera.conString, "ImageSettings", exc));
			}
			finally 
			{
				updateImageSettingsTimer.Start();
			}
		}

		/// <summary>
		/// The procedure need to notify about save settings finished.
		/// </summary>
		private void SaveSettingsFinish()
		{
			// Re-sends the settings that saveImageOptions or rollBackImageOptions kept when their
			// own send returned false.
			if (waitingImageSettings != null)
			{
				OnSaveSettingsNeeded(waitingImageSettings, SettingsCategory.ImageOptions);
			}
		}

		#endregion // Events event handlers

		/// <summary>
		/// In read-only mode defaultImageOptions returns at once, and the button is disabled
		/// anyway.
		/// </summary>
		private void defaultButton_Click(object sender, EventArgs e)
        {
            defaultImageOptions();
        }


        #region Windows

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only designer components are disposed here. The timer is created in the constructor
            // and is not added to components.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BSeriesImageSettingsForm));
            this.acutanceTrackBar = new System.Windows.Forms.TrackBar();
            this.brightnessTrackBar = new System.Windows.Forms.TrackBar();
            this.defaultButton = new System.Windows.Forms.Button();
            this.saturationTrackBar = new System.Windows.Forms.TrackBar();
            this.wbRedTrackBar = new System.Windows.Forms.TrackBar();
            this.acutanceLabel = new System.Windows.Forms.Label();
            this.brightnessLabel = new System.Windows.Forms.Label();
            this.saturationLabel = new System.Windows.Forms.Label();
            this.wbRedLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.brightnessNUD = new System.Windows.Forms.NumericUpDown();
            this.acutanceNUD = new System.Windows.Forms.NumericUpDown();
            this.saturationNUD = new System.Windows.Forms.NumericUpDown();
            this.wbRedNUD = new System.Windows.Forms.NumericUpDown();
            this.wbBlueNUD = new System.Windows.Forms.NumericUpDown();
            this.wbBlueTrackBar = new System.Windows.Forms.TrackBar();
            this.wbBlueLabel = new System.Windows.Forms.Label();
            this.contrastNUD = new System.Windows.Forms.NumericUpDown();
            this.contrastTrackBar = new System.Windows.Forms.TrackBar();
            this.contrastLabel = new System.Windows.Forms.Label();
            this.gammaNUD = new System.Windows.Forms.NumericUpDown();
            this.gammaTrackBar = new System.Windows.Forms.TrackBar();
            this.gammaLabel = new System.Windows.Forms.Label();
            this.hueLabel = new System.Windows.Forms.Label();
            this.hueTrackBar = new System.Windows.Forms.TrackBar();
            this.hueNUD = new System.Windows.Forms.NumericUpDown();
            this.wbGreenNUD = new System.Windows.Forms.NumericUpDown();
            this.wbGreenTrackBar = new System.Windows.Forms.TrackBar();
            this.wbGreenLabel = new System.Windows.Forms.Label();
            this.imageSettingsFLP = new System.Windows.Forms.FlowLayoutPanel();
            this.brightnessPanel = new System.Windows.Forms.Panel();
            this.contrastPanel = new System.Windows.Forms.Panel();
            this.saturationPanel = new System.Windows.Forms.Panel();
            this.acutancePanel = new System.Windows.Forms.Panel();
            this.wbRedPanel = new System.Windows.Forms.Panel();
            this.wbGreenPanel = new System.Windows.Forms.Panel();
            this.wbBluePanel = new System.Windows.Forms.Panel();
            this.gammaPanel = new System.Windows.Forms.Panel();
            this.huePanel = new System.Windows.Forms.Panel();
            this.buttonsPanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.acutanceTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.brightnessTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.saturationTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.wbRedTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.brightnessNUD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.acutanceNUD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.saturationNUD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.wbRedNUD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.wbBlueNUD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.wbBlueTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.contrastNUD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.contrastTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gammaNUD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gammaTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.hueTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.hueNUD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.wbGreenNUD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.wbGreenTrackBar)).BeginInit();
            this.imageSettingsFLP.SuspendLayout();
            this.brightnessPanel.SuspendLayout();
            this.contrastPanel.SuspendLayout();
            this.saturationPanel.SuspendLayout();
            this.acutancePanel.SuspendLayout();
            this.wbRedPanel.SuspendLayout();
            this.wbGreenPanel.SuspendLayout();
            this.wbBluePanel.SuspendLayout();
            this.gammaPanel.SuspendLayout();
            this.huePanel.SuspendLayout();
            this.buttonsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // acutanceTrackBar
            // 
            this.acutanceTrackBar.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.acutanceTrackBar, "acutanceTrackBar");
            this.acutanceTrackBar.Maximum = 255;
            this.acutanceTrackBar.Name = "acutanceTrackBar";
            this.acutanceTrackBar.TabStop = false;
            this.acutanceTrackBar.Tag = "acutance";
            this.acutanceTrackBar.TickFrequency = 4;
            this.acutanceTrackBar.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.acutanceTrackBar.ValueChanged += new System.EventHandler(this.track_ValueChanged);
            // 
            // brightnessTrackBar
            // 
            this.brightnessTrackBar.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.brightnessTrackBar, "brightnessTrackBar");
            this.brightnessTrackBar.Maximum = 255;
            this.brightnessTrackBar.Name = "brightnessTrackBar";
            this.brightnessTrackBar.TabStop = false;
            this.brightnessTrackBar.Tag = "brightness";
            this.brightnessTrackBar.TickFrequency = 4;
            this.brightnessTrackBar.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.brightnessTrackBar.ValueChanged += new System.EventHandler(this.track_ValueChanged);
            // 
            // defaultButton
            // 
            resources.ApplyResources(this.defaultButton, "defaultButton");
            this.defaultButton.Name = "defaultButton";
            this.defaultButton.UseVisualStyleBackColor = true;
            this.defaultButton.Click += new System.EventHandler(this.defaultButton_Click);
            // 
            // saturationTrackBar
            // 
            this.saturationTrackBar.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.saturationTrackBar, "saturationTrackBar");
            this.saturationTrackBar.Maximum = 255;
            this.saturationTrackBar.Name = "saturationTrackBar";
            this.saturationTrackBar.TabStop = false;
            this.saturationTrackBar.Tag = "saturation";
            this.saturationTrackBar.TickFrequency = 4;
            this.saturationTrackBar.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.saturationTrackBar.ValueChanged += new System.EventHandler(this.track_ValueChanged);
            // 
            // wbRedTrackBar
            // 
            this.wbRedTrackBar.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.wbRedTrackBar, "wbRedTrackBar");
            this.wbRedTrackBar.Maximum = 255;
            this.wbRedTrackBar.Name = "wbRedTrackBar";
            this.wbRedTrackBar.TabStop = false;
            this.wbRedTrackBar.Tag = "wbRed";
            this.wbRedTrackBar.TickFrequency = 4;
            this.wbRedTrackBar.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.wbRedTrackBar.ValueChanged += new System.EventHandler(this.track_ValueChanged);
            // 
            // acutanceLabel
            // 
            resources.ApplyResources(this.acutanceLabel, "acutanceLabel");
            this.acutanceLabel.Name = "acutanceLabel";
            // 
            // brightnessLabel
            // 
            resources.ApplyResources(this.brightnessLabel, "brightnessLabel");
            this.brightnessLabel.Name = "brightnessLabel";
            // 
            // saturationLabel
            // 
            resources.ApplyResources(this.saturationLabel, "saturationLabel");
            this.saturationLabel.Name = "saturationLabel";
            // 
            // wbRedLabel
            // 
            resources.ApplyResources(this.wbRedLabel, "wbRedLabel");
            this.wbRedLabel.Name = "wbRedLabel";
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // brightnessNUD
            // 
            resources.ApplyResources(this.brightnessNUD, "brightnessNUD");
            this.brightnessNUD.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.brightnessNUD.Name = "brightnessNUD";
            this.brightnessNUD.Tag = "brightness";
            this.brightnessNUD.ValueChanged += new System.EventHandler(this.num_ValueChanged);
            // 
            // acutanceNUD
            // 
            resources.ApplyResources(this.acutanceNUD, "acutanceNUD");
            this.acutanceNUD.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.acutanceNUD.Name = "acutanceNUD";
            this.acutanceNUD.Tag = "acutance";
            this.acutanceNUD.ValueChanged += new System.EventHandler(this.num_ValueChanged);
            // 
            // saturationNUD
            // 
            resources.ApplyResources(this.saturationNUD, "saturationNUD");
            this.saturationNUD.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.saturationNUD.Name = "saturationNUD";
            this.saturationNUD.Tag = "saturation";
            this.saturationNUD.ValueChanged += new System.EventHandler(this.num_ValueChanged);
            // 
            // wbRedNUD
            // 
            resources.ApplyResources(this.wbRedNUD, "wbRedNUD");
            this.wbRedNUD.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.wbRedNUD.Name = "wbRedNUD";
            this.wbRedNUD.Tag = "wbRed";
            this.wbRedNUD.ValueChanged += new System.EventHandler(this.num_ValueChanged);
            // 
            // wbBlueNUD
            // 
            resources.ApplyResources(this.wbBlueNUD, "wbBlueNUD");
            this.wbBlueNUD.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.wbBlueNUD.Name = "wbBlueNUD";
            this.wbBlueNUD.Tag = "wbBlue";
            this.wbBlueNUD.ValueChanged += new System.EventHandler(this.num_ValueChanged);
            // 
            // wbBlueTrackBar
            // 
            this.wbBlueTrackBar.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.wbBlueTrackBar, "wbBlueTrackBar");
            this.wbBlueTrackBar.Maximum = 255;
            this.wbBlueTrackBar.Name = "wbBlueTrackBar";
            this.wbBlueTrackBar.TabStop = false;
            this.wbBlueTrackBar.Tag = "wbBlue";
            this.wbBlueTrackBar.TickFrequency = 4;
            this.wbBlueTrackBar.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.wbBlueTrackBar.ValueChanged += new System.EventHandler(this.track_ValueChanged);
            // 
            // wbBlueLabel
            // 
            resources.ApplyResources(this.wbBlueLabel, "wbBlueLabel");
            this.wbBlueLabel.Name = "wbBlueLabel";
            // 
            // contrastNUD
            // 
            resources.ApplyResources(this.contrastNUD, "contrastNUD");
            this.contrastNUD.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.contrastNUD.Name = "contrastNUD";
            this.contrastNUD.Tag = "contrast";
            this.contrastNUD.ValueChanged += new System.EventHandler(this.num_ValueChanged);
            // 
            // contrastTrackBar
            // 
            this.contrastTrackBar.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.contrastTrackBar, "contrastTrackBar");
            this.contrastTrackBar.Maximum = 255;
            this.contrastTrackBar.Name = "contrastTrackBar";
            this.contrastTrackBar.TabStop = false;
            this.contrastTrackBar.Tag = "contrast";
            this.contrastTrackBar.TickFrequency = 4;
            this.contrastTrackBar.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.contrastTrackBar.ValueChanged += new System.EventHandler(this.track_ValueChanged);
            // 
            // contrastLabel
            // 
            resources.ApplyResources(this.contrastLabel, "contrastLabel");
            this.contrastLabel.Name = "contrastLabel";
            // 
            // gammaNUD
            // 
            resources.ApplyResources(this.gammaNUD, "gammaNUD");
            this.gammaNUD.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.gammaNUD.Name = "gammaNUD";
            this.gammaNUD.Tag = "gamma";
            this.gammaNUD.ValueChanged += new System.EventHandler(this.num_ValueChanged);
            // 
            // gammaTrackBar
            // 
            this.gammaTrackBar.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.gammaTrackBar, "gammaTrackBar");
            this.gammaTrackBar.Maximum = 255;
            this.gammaTrackBar.Name = "gammaTrackBar";
            this.gammaTrackBar.TabStop = false;
            this.gammaTrackBar.Tag = "gamma";
            this.gammaTrackBar.TickFrequency = 4;
            this.gammaTrackBar.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.gammaTrackBar.ValueChanged += new System.EventHandler(this.track_ValueChanged);
            // 
            // gammaLabel
            // 
            resources.ApplyResources(this.gammaLabel, "gammaLabel");
            this.gammaLabel.Name = "gammaLabel";
            // 
            // hueLabel
            // 
            resources.ApplyResources(this.hueLabel, "hueLabel");
            this.hueLabel.Name = "hueLabel";
            // 
            // hueTrackBar
            // 
            this.hueTrackBar.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.hueTrackBar, "hueTrackBar");
            this.hueTrackBar.Maximum = 255;
            this.hueTrackBar.Name = "hueTrackBar";
            this.hueTrackBar.TabStop = false;
            this.hueTrackBar.Tag = "hue";
            this.hueTrackBar.TickFrequency = 4;
            this.hueTrackBar.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.hueTrackBar.ValueChanged += new System.EventHandler(this.track_ValueChanged);
            // 
            // hueNUD
            // 
            resources.ApplyResources(this.hueNUD, "hueNUD");
            this.hueNUD.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.hueNUD.Name = "hueNUD";
            this.hueNUD.Tag = "hue";
            this.hueNUD.ValueChanged += new System.EventHandler(this.num_ValueChanged);
            // 
            // wbGreenNUD
            // 
            resources.ApplyResources(this.wbGreenNUD, "wbGreenNUD");
            this.wbGreenNUD.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.wbGreenNUD.Name = "wbGreenNUD";
            this.wbGreenNUD.Tag = "wbGreen";
            this.wbGreenNUD.ValueChanged += new System.EventHandler(this.num_ValueChanged);
            // 
            // wbGreenTrackBar
            // 
            this.wbGreenTrackBar.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.wbGreenTrackBar, "wbGreenTrackBar");
            this.wbGreenTrackBar.Maximum = 255;
            this.wbGreenTrackBar.Name = "wbGreenTrackBar";
            this.wbGreenTrackBar.TabStop = false;
            this.wbGreenTrackBar.Tag = "wbGreen";
            this.wbGreenTrackBar.TickFrequency = 4;
            this.wbGreenTrackBar.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.wbGreenTrackBar.ValueChanged += new System.EventHandler(this.track_ValueChanged);
            // 
            // wbGreenLabel
            // 
            resources.ApplyResources(this.wbGreenLabel, "wbGreenLabel");
            this.wbGreenLabel.Name = "wbGreenLabel";
            // 
            // imageSettingsFLP
            // 
            resources.ApplyResources(this.imageSettingsFLP, "imageSettingsFLP");
            this.imageSettingsFLP.Controls.Add(this.brightnessPanel);
            this.imageSettingsFLP.Controls.Add(this.contrastPanel);
            this.imageSettingsFLP.Controls.Add(this.saturationPanel);
            this.imageSettingsFLP.Controls.Add(this.acutancePanel);
            this.imageSettingsFLP.Controls.Add(this.wbRedPanel);
            this.imageSettingsFLP.Controls.Add(this.wbGreenPanel);
            this.imageSettingsFLP.Controls.Add(this.wbBluePanel);
            this.imageSettingsFLP.Controls.Add(this.gammaPanel);
            this.imageSettingsFLP.Controls.Add(this.huePanel);
            this.imageSettingsFLP.Controls.Add(this.buttonsPanel);
            this.imageSettingsFLP.Name = "imageSettingsFLP";
            // 
            // brightnessPanel
            // 
            resources.ApplyResources(this.brightnessPanel, "brightnessPanel");
            this.brightnessPanel.Controls.Add(this.brightnessLabel);
            this.brightnessPanel.Controls.Add(this.brightnessTrackBar);
            this.brightnessPanel.Controls.Add(this.brightnessNUD);
            this.brightnessPanel.Name = "brightnessPanel";
            // 
            // contrastPanel
            // 
            resources.ApplyResources(this.contrastPanel, "contrastPanel");
            this.contrastPanel.Controls.Add(this.contrastLabel);
            this.contrastPanel.Controls.Add(this.contrastTrackBar);
            this.contrastPanel.Controls.Add(this.contrastNUD);
            this.contrastPanel.Name = "contrastPanel";
            // 
            // saturationPanel
            // 
            resources.ApplyResources(this.saturationPanel, "saturationPanel");
            this.saturationPanel.Controls.Add(this.saturationLabel);
            this.saturationPanel.Controls.Add(this.saturationTrackBar);
            this.saturationPanel.Controls.Add(this.saturationNUD);
            this.saturationPanel.Name = "saturationPanel";
            // 
            // acutancePanel
            // 
            resources.ApplyResources(this.acutancePanel, "acutancePanel");
            this.acutancePanel.Controls.Add(this.acutanceLabel);
            this.acutancePanel.Controls.Add(this.acutanceTrackBar);
            this.acutancePanel.Controls.Add(this.acutanceNUD);
            this.acutancePanel.Name = "acutancePanel";
            // 
            // wbRedPanel
            // 
            resources.ApplyResources(this.wbRedPanel, "wbRedPanel");
            this.wbRedPanel.Controls.Add(this.wbRedLabel);
            this.wbRedPanel.Controls.Add(this.wbRedTrackBar);
            this.wbRedPanel.Controls.Add(this.wbRedNUD);
            this.wbRedPanel.Name = "wbRedPanel";
            // 
            // wbGreenPanel
            // 
            resources.ApplyResources(this.wbGreenPanel, "wbGreenPanel");
            this.wbGreenPanel.Controls.Add(this.wbGreenLabel);
            this.wbGreenPanel.Controls.Add(this.wbGreenTrackBar);
            this.wbGreenPanel.Controls.Add(this.wbGreenNUD);
            this.wbGreenPanel.Name = "wbGreenPanel";
            // 
            // wbBluePanel
            // 
            resources.ApplyResources(this.wbBluePanel, "wbBluePanel");
            this.wbBluePanel.Controls.Add(this.wbBlueLabel);
            this.wbBluePanel.Controls.Add(this.wbBlueTrackBar);
            this.wbBluePanel.Controls.Add(this.wbBlueNUD);
            this.wbBluePanel.Name = "wbBluePanel";
            // 
            // gammaPanel
            // 
            resources.ApplyResources(this.gammaPanel, "gammaPanel");
            this.gammaPanel.Controls.Add(this.gammaLabel);
            this.gammaPanel.Controls.Add(this.gammaTrackBar);
            this.gammaPanel.Controls.Add(this.gammaNUD);
            this.gammaPanel.Name = "gammaPanel";
            // 
            // huePanel
            // 
            resources.ApplyResources(this.huePanel, "huePanel");
            this.huePanel.Controls.Add(this.hueLabel);
            this.huePanel.Controls.Add(this.hueTrackBar);
            this.huePanel.Controls.Add(this.hueNUD);
            this.huePanel.Name = "huePanel";
            // 
            // buttonsPanel
            // 
            resources.ApplyResources(this.buttonsPanel, "buttonsPanel");
            this.buttonsPanel.Controls.Add(this.defaultButton);
            this.buttonsPanel.Controls.Add(this.okButton);
            this.buttonsPanel.Controls.Add(this.cancelButton);
            this.buttonsPanel.Name = "buttonsPanel";
            // 
            // BSeriesImageSettingsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.imageSettingsFLP);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BSeriesImageSettingsForm";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.megapixelImageSettingsForm_FormClosing);
            this.Load += new System.EventHandler(this.megapixelImageSettingsForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.acutanceTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.brightnessTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.saturationTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.wbRedTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.brightnessNUD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.acutanceNUD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.saturationNUD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.wbRedNUD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.wbBlueNUD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.wbBlueTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.contrastNUD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.contrastTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gammaNUD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gammaTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.hueTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.hueNUD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.wbGreenNUD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.wbGreenTrackBar)).EndInit();
            this.imageSettingsFLP.ResumeLayout(false);
            this.imageSettingsFLP.PerformLayout();
            this.brightnessPanel.ResumeLayout(false);
            this.brightnessPanel.PerformLayout();
            this.contrastPanel.ResumeLayout(false);
            this.contrastPanel.PerformLayout();
            this.saturationPanel.ResumeLayout(false);
            this.saturationPanel.PerformLayout();
            this.acutancePanel.ResumeLayout(false);
            this.acutancePanel.PerformLayout();
            this.wbRedPanel.ResumeLayout(false);
            this.wbRedPanel.PerformLayout();
            this.wbGreenPanel.ResumeLayout(false);
            this.wbGreenPanel.PerformLayout();
            this.wbBluePanel.ResumeLayout(false);
            this.wbBluePanel.PerformLayout();
            this.gammaPanel.ResumeLayout(false);
            this.gammaPanel.PerformLayout();
            this.huePanel.ResumeLayout(false);
            this.huePanel.PerformLayout();
            this.buttonsPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion // Windows Form Designer generated code

        #endregion // Windows
    }
}
