/*
 * Lets the user tune brightness, contrast, saturation and hue of a connected camera. Load reads
 * the device values into initImageSettings and clones them into currentImageSettings, which the
 * paired sliders and numeric boxes edit. A 100 ms timer on the UI thread sends a clone through
 * OnSaveSettingsNeeded once slider movement has paused for 200 ms. OK sends the working copy and
 * closes, and any other close restores the loaded values if they differ. Settings that
 * OnSaveSettingsNeeded refuses are parked in waitingImageSettings for SaveSettingsFinish.
 */
using System;
using System.Windows.Forms;
using System.Timers;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Camera
{
	using VideoSource;

    public partial class ImageSettingsForm : BaseDeviceSettingsForm
    {
        /// <summary>
        /// Time of the last slider edit; MinValue lets the first tick pass the 200 ms pause check
        /// at once.
        /// </summary>
        private DateTime lastChangeTime = DateTime.MinValue;
        /// <summary>
        /// The instance is also the lock shared by the tick's restart and FormClosing.
        /// </summary>
        private System.Timers.Timer UpdateImageSettingsTimer = new System.Timers.Timer();

        /// <summary>
        /// True while code fills the controls, so the change handlers do not mark values as edited.
        /// </summary>
        private bool InitMode = false;
        /// <summary>
        /// Cleared when a save is accepted; a refused or failed timer save sets it again so the
        /// next tick retries.
        /// </summary>
        private bool ValuesChanged = false;
        /// <summary>
        /// Once FormClosing sets this, the timer is not restarted.
        /// </summary>
        private volatile bool closing = false;
        /// <summary>
        /// Stays Cancel unless OK is pressed, so any other close reverts the device in FormClosing.
        /// </summary>
        private DialogResult dr = DialogResult.Cancel;

        private IAMImageOptions initImageSettings;
        private IAMImageOptions currentImageSettings;
        /// <summary>
        /// Settings whose save was refused on OK or close; resent from SaveSettingsFinish.
        /// </summary>
        private IAMImageOptions waitingImageSettings;
        private IAMCamera camera;

        public ImageSettingsForm(IAMCamera cam)
        {
            InitializeComponent();
			Icon = OEMResources.Items.FormIcon;
			
            camera = cam;
        }

        #region UI
        /// <summary>
        /// Set while one control's handler updates its partner, so the partner's handler returns at
        /// once instead of echoing the value back.
        /// </summary>
        private bool trackValueSet = false;
        private bool numValueSet = false;

        /// <summary>
        /// Handles the four numeric boxes by control name, copying the value to the matching slider
        /// and into currentImageSettings. It does not touch lastChangeTime, so a typed value is not
        /// held back by the 200 ms pause.
        /// </summary>
        private void numBrightnes_ValueChanged(object sender, EventArgs e)
        {
            if (numValueSet) return;
            if (sender is NumericUpDown)
            {
                NumericUpDown nud = sender as NumericUpDown;
                if (!InitMode)
                {
                    ValuesChanged = true;
                }
                switch (nud.Name)
                {
                    case "numBrightnes":
                        trackValueSet = true;
                        trackBrightness.Value = (int)nud.Value;
                        currentImageSettings.Brightness = (Byte)nud.Value;
                        trackValueSet = false;
                        break;
                    case "numContrast":
                        trackValueSet = true;
                        trackContrast.Value = (int)nud.Value;
                        currentImageSettings.Contrast = (Byte)nud.Value;
                        trackValueSet = false;
                        break;
                    case "numSaturation":
                        trackValueSet = true;
                        trackSaturation.Value = (int)nud.Value;
                        currentImageSettings.Saturation = (Byte)nud.Value;
                        trackValueSet = false;
                        break;
                    case "numHue":
                        trackValueSet = true;
                        trackHue.Value = (int)nud.Value;
                        currentImageSettings.Hue = (Byte)nud.Value;
                        trackValueSet = false;
                        break;
                }
            }
        }
        /// <summary>
        /// Copies the slider value to the numeric box and currentImageSettings and stamps
        /// lastChangeTime, so dragging postpones the timer's save until the slider rests for 200
        /// ms.
        /// </summary>
        private void trackBrightness_ValueChanged(object sender, EventArgs e)
        {
            if (trackValueSet) return;
            if (sender is TrackBar)
            {
                TrackBar tb = sender as TrackBar;
                if (!InitMode)
                {
                    ValuesChanged = true;
                    lastChangeTime = System.DateTime.Now;
                }
                switch (tb.Name)
                {
                    case "trackBrightness":
                        numValueSet = true;
                        numBrightnes.Value = (Decimal)tb.Value;
                        currentImageSettings.Brightness = (Byte)tb.Value;
                        numValueSet = false;
                        break;
                    case "trackContrast":
                        numValueSet = true;
                        numContrast.Value = (Decimal)tb.Value;
                        currentImageSettings.Contrast = (Byte)tb.Value;
                        numValueSet = false;
                        break;
                    case "trackSaturation":
                        numValueSet = true;
                        numSaturation.Value = (Decimal)tb.Value;
                        currentImageSettings.Saturation = (Byte)tb.Value;
                        numValueSet = false;
                        break;
                    case "trackHue":
                        numValueSet = true;
                        numHue.Value = (Decimal)tb.Value;
                        currentImageSettings.Hue = (Byte)tb.Value;
                        numValueSet = false;
                        break;
                }
            }
        }

        #endregion

        /// <summary>
        /// Does nothing unless the camera is connected.
        /// </summary>
        private void ImageSettingsForm_Load(object sender, EventArgs e)
        {
            if (camera != null && camera.status == ConStatus.Connected)
            {
                #region Получаем параметры изображения
                try
                {

                    initImageSettings = camera.GetImageOptions();

                }
                catch (Exception Ex)
                {
                    // If reading fails, the form closes before the wrapped exception leaves Load.
                    Close();
                    throw new CameraParamsReceptionException(camera.conString,
                        "ImageSettings", Ex, String.Empty, Peldatro.DifferentPublishExceptions.PublishVariants.Publish);
                }
                #endregion

                #region Установим найденные параметры

                waitingImageSettings = null;

                if (initImageSettings != null)
                {
                    // Cloned so edits leave initImageSettings intact for the revert check in
                    // FormClosing.
                    currentImageSettings = (IAMImageOptions)initImageSettings.Clone();
                    InitMode = true;
                    numBrightnes.Value = initImageSettings.Brightness;
                    // Example: device contrast 130 is shown as 100, and ValuesChanged is forced
                    // because InitMode keeps the handler from setting it, so the timer sends the
                    // working copy.
                    if (initImageSettings.Contrast <= 100)
                    {
                        numContrast.Value = initImageSettings.Contrast;
                    }
                    else
                    {
                        numContrast.Value = 100;
                        ValuesChanged = true;
                    }
                    numHue.Value = initImageSettings.Hue;
                    numSaturation.Value = initImageSettings.Saturation;
                    InitMode = false;
                    DisableInput(true);
                }
                else
                {
                    // With no options, input is disabled and the timer never starts.
                    DisableInput(false);
                    throw new CameraParamsReceptionException(camera.conString, "ImageSettings", String.Empty);
                }
                #endregion

                UpdateImageSettingsTimer.Interval = 100;
                // Elapsed then runs on the UI thread and may touch controls and fields directly.
                UpdateImageSettingsTimer.SynchronizingObject = this;
                UpdateImageSettingsTimer.Elapsed += new ElapsedEventHandler(UpdateImageSettingsTimer_Elapsed);
                UpdateImageSettingsTimer.Start();
            }
        }

        private void UpdateImageSettingsTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // приостановим уведомление
            UpdateImageSettingsTimer.Stop();

            // An early return still reaches finally, so ticking continues; e.g. a slider moved 150
            // ms ago skips this tick, and a tick about 100 ms later sends.
            try
            {
                // проверим, идут ли изменения сейчас
                if (System.DateTime.Now - lastChangeTime < new TimeSpan(0, 0, 0, 0, 200))
                    return;

                if (ValuesChanged && !closing)
                {
                    ValuesChanged = false;
                    // A clone is passed so later edits cannot alter the object already handed
                    // over; false means it was not taken.
                    if (!OnSaveSettingsNeeded((IAMImageOptions)currentImageSettings.Clone(), SettingsCategory.ImageOptions, null, SaveSettingsFinish))
                    {
                        ValuesChanged = true;
                    }
                }
            }
            catch (Exception Ex)
            {
                // Published instead of thrown because this runs from the timer; the flag is
                // restored for a retry.
                ValuesChanged = true;
                ExceptionManager.Publish(new CameraParamsSetException(camera.conString,
                    "ImageSettings", Ex));
            }
            finally
            {
                // восстановим уведомление
                lock (UpdateImageSettingsTimer)
                {
                    // Checked under FormClosing's lock so a tick ending after close cannot restart
                    // the timer.
                    if (!closing)
                        UpdateImageSettingsTimer.Start();
                }
            }
        }

        /// <summary>
        /// Callback passed with timer saves; when invoked, it resends settings parked by OK or
        /// FormClosing.
        /// </summary>
        private void SaveSettingsFinish()
        {
            if (waitingImageSettings != null)
            {
                // сохраним настройки
                OnSaveSettingsNeeded(waitingImageSettings, SettingsCategory.ImageOptions, null, null);
            }
        }

        /// <summary>
        /// true enables and false disables all sliders, numeric boxes and the OK and default
        /// buttons.
        /// </summary>
        private void DisableInput(Boolean Enable)
        {
            trackBrightness.Enabled =
                trackContrast.Enabled =
                trackHue.Enabled =
                trackSaturation.Enabled =
                numBrightnes.Enabled =
                numContrast.Enabled =
                numSaturation.Enabled =
                numHue.Enabled =
                btOk.Enabled =
                btDefaultImageSet.Enabled = Enable;
        }

        /// <summary>
        /// Stopping the timer first keeps an automatic save from following the revert.
        /// </summary>
        private void ImageSettingsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            lock (UpdateImageSettingsTimer)
            {
                closing = true;
                UpdateImageSettingsTimer.Stop();
            }
            // Reverts only if a value differs from the loaded ones. A refused revert is parked,
            // and errors are published because the form is already closing.
            if (dr == DialogResult.Cancel)
            {
                try
                {
                    if (initImageSettings != null && currentImageSettings != null
                        && (
                            initImageSettings.Brightness != currentImageSettings.Brightness ||
                            initImageSettings.Contrast != currentImageSettings.Contrast ||

                            initImageSettings.Hue != currentImageSettings.Hue ||
                            initImageSettings.Saturation != currentImageSettings.Saturation
                            )
                        )
                    {
                        if (!OnSaveSettingsNeeded(initImageSettings, SettingsCategory.ImageOptions, null, null))
                        {
                            waitingImageSettings = initImageSettings;
                        }
                    }
                }
                catch (Exception Ex)
                {
                    ExceptionManager.Publish(new CameraParamsSetException(camera.conString,
                        "ImageSettings", Ex));
                }
            }
        }

        /// <summary>
        /// Sends the working copy only if something changed. dr is set before Close so FormClosing
        /// skips the revert, and a save exception propagates before both, leaving the form open.
        /// </summary>
        private void btOk_Click(object sender, EventArgs e)
        {
            UpdateImageSettingsTimer.Stop();

            try
            {
                if (ValuesChanged)
                {
                    if (!OnSaveSettingsNeeded(currentImageSettings, SettingsCategory.ImageOptions, null, null))
                    {
                        waitingImageSettings = currentImageSettings;
                    }


                }
            }
            catch (Exception Ex)
            {
                throw new CameraParamsSetException(camera.conString,
                    "ImageSettings", Ex);
            }

            dr = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            dr = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Replaces the working copy with camera.SetDefaultImageSet's result and fills the controls
        /// as Load does, capping contrast at 100. It then sets ValuesChanged so the timer sends
        /// them. A null result disables input and surfaces as CameraParamsSetException.
        /// </summary>
        private void btDefaultImageSet_Click(object sender, EventArgs e)
        {
            try
            {
                currentImageSettings = camera.SetDefaultImageSet();

                if (currentImageSettings != null)
                {
                    InitMode = true;
                    numBrightnes.Value = currentImageSettings.Brightness;
                    numContrast.Value = Math.Min((int)currentImageSettings.Contrast, 100);
                    numHue.Value = currentImageSettings.Hue;
                    numSaturation.Value = currentImageSettings.Saturation;
                    InitMode = false;
                    DisableInput(true);
                    ValuesChanged = true;
                }
                else
                {
                    DisableInput(false);
                    throw new Exception();
                }

            }
            catch (Exception Ex)
            {
                throw new CameraParamsSetException(camera.conString,
                    "ImageSettings", Ex);
            }
        }
    }
}
