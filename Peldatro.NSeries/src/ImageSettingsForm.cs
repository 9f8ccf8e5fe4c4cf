/*
 * Dialog that edits a connected camera's image options (brightness, contrast, hue, saturation,
 * sharpness, exposure target) and applies them live while the user moves the controls. Load keeps
 * three copies: the original for reverting on Cancel, a working copy that every numeric box and
 * track bar writes to, and the values last handed to OnSaveSettingsNeeded. A 100 ms timer, running
 * on the form's thread, sends the working copy once edits have paused for 200 ms and it differs
 * from the last sent values. OK saves the working copy; Cancel writes the original back if
 * anything was sent. A write that OnSaveSettingsNeeded does not accept is parked and sent from the
 * save-finished callback.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.NSeries
{
    public partial class ImageSettingsForm : Peldatro.Camera.BaseDeviceSettingsForm
    {
        /// <summary>
        /// True while Load or the defaults button fills the controls, so the ValueChanged events
        /// this raises are not stamped as user edits and do not delay the next send.
        /// </summary>
        private bool isInitMode;

        private Peldatro.Camera.IAMCamera camera;

        /// <summary>
        /// Time of the last user edit; starts at MinValue so the first tick is never held back by
        /// the 200 ms pause.
        /// </summary>
        private DateTime lastChangeTime = DateTime.MinValue;

        /// <summary>
        /// Each ValueChanged handler sets the other control's flag while copying its value across,
        /// and the other handler returns at once, so a box and its track bar do not re-trigger each
        /// other.
        /// </summary>
        private bool trackValueSet;
        private bool numValueSet;

        System.Timers.Timer updateImageSettingsTimer = new System.Timers.Timer();

        /// <summary>
        /// Starts signalled; the timer handler takes it for up to one second before comparing and
        /// sending, and releases it in finally, so a send is skipped rather than overlapped while
        /// it is held.
        /// </summary>
        private AutoResetEvent setImageOccupied = new AutoResetEvent(true);

        /// <summary>
        /// Options read when the form loaded; compared against afterImageSettings on Cancel to
        /// decide whether the camera must be set back.
        /// </summary>
        private NSeriesImageOptions initImageSettings;

        // текущие параметры имиджа, после последнего обновления по таймеру
        // нужны,чтобы не посылать на камеру запрос обновления, если они не изменились
        private NSeriesImageOptions beforeImageSettings;

        // параметры после последнего обновления
        // нужны,чтобы не посылать на камеру запрос обновления, если они не изменились
        private NSeriesImageOptions afterImageSettings;

        // если после последнего обновления наступает закрытие окна,
        // то для подтверждения изменений параметров
        // производится запись waitingImageSettings на камеру
        private NSeriesImageOptions waitingImageSettings;

        /// <summary>
        /// Only stores the camera; reading its options waits until Load, which does nothing when
        /// the camera is null or not connected.
        /// </summary>
        public ImageSettingsForm(Peldatro.Camera.IAMCamera cam)
        {
            InitializeComponent();

            this.Icon = OEMResources.Items.FormIcon; 

            this.camera = cam;
        }

        private void ImageSettingsMegapixelForm_Load(object sender, EventArgs e)
        {
            if ((this.camera != null) && (this.camera.status == VideoSource.ConStatus.Connected))
            {
                try
                {
                    // Works on a Clone of the camera's options; if reading fails the form is
                    // closed and the error rethrown with the camera's connection data.
                    this.initImageSettings = (NSeriesImageOptions)this.camera.GetImageOptions().Clone();
                }
                catch (Exception ex)
                {
                    this.Close();
                    throw new Peldatro.Camera.CameraParamsReceptionException(this.camera.conString, "ImageSettings", ex);
                }

                this.waitingImageSettings = null;

                if (this.initImageSettings != null)
                {
                    // Working and last-sent copies start equal to the original, so the first timer
                    // tick finds nothing to send.
                    this.beforeImageSettings = (NSeriesImageOptions)this.initImageSettings.Clone();

                    this.afterImageSettings = (NSeriesImageOptions)this.initImageSettings.Clone();

                    // Each assignment below raises numUpDown_ValueChanged, which moves the
                    // matching track bar and writes the same value into beforeImageSettings; with
                    // isInitMode set it leaves lastChangeTime alone.
                    this.isInitMode = true;

                    try
                    {
                        if (this.beforeImageSettings.IsBrightnessSupported)
                        {
                            // NumericUpDown throws ArgumentOutOfRangeException when the camera
                            // value lies outside the box's range; the error is published and
                            // loading goes on with the next setting. Unsupported settings hide
                            // their panel instead.
                            this.numBrightnes.Value = Convert.ToDecimal(this.beforeImageSettings.Brightness);
                        }
                        else
                            this.BrightnessP.Visible = false;
                    }
                    catch (ArgumentOutOfRangeException exc)
                    {
                        ExceptionManager.Publish(new ImageSettingsOutOfRangeException(this.label11.Text, exc));
                    }

                    try
                    {
                        if (this.beforeImageSettings.IsContrastSupported)
                        {
                            this.numContrast.Value = Convert.ToDecimal(this.beforeImageSettings.Contrast);
                        }
                        else
                            this.ContrastP.Visible = false;
                    }
                    catch (ArgumentOutOfRangeException exc)
                    {
                        // Only contrast gets a fallback, 100, when the camera value is out of
                        // range; the other boxes keep their designer values.
                        this.numContrast.Value = 100;
                        ExceptionManager.Publish(new ImageSettingsOutOfRangeException(this.label14.Text, exc));
                    }

                    try
                    {
                        if (this.beforeImageSettings.IsHueSupported)
                        {
                            this.numHue.Value = Convert.ToDecimal(this.beforeImageSettings.Hue);
                        }
                        else
                            this.HueP.Visible = false;
                    }
                    catch (ArgumentOutOfRangeException exc)
                    {
                        ExceptionManager.Publish(new ImageSettingsOutOfRangeException(this.label13.Text, exc));
                    }

                    try
                    {
                        if (this.beforeImageSettings.IsSaturationSupported)
                        {
                            this.numSaturation.Value = Convert.ToDecimal(this.beforeImageSettings.Saturation);
                        }
                        else
                            this.SaturationP.Visible = false;
                    }
                    catch (ArgumentOutOfRangeException exc)
                    {
                        ExceptionManager.Publish(new ImageSettingsOutOfRangeException(this.label12.Text, exc));
                    }

                    try
                    {
                        if (this.beforeImageSettings.IsSharpnessSupported)
                        {
                            this.numSharpness.Value = Convert.ToDecimal(this.beforeImageSettings.Sharpness);
                        }
                        else
                            this.SharpnessP.Visible = false;
                    }
                    catch (ArgumentOutOfRangeException exc)
                    {
                        ExceptionManager.Publish(new ImageSettingsOutOfRangeException(this.label1.Text, exc));
                    }

                    try
                    {
                        if (this.beforeImageSettings.IsExpTargetSupported)
                        {
                            this.numExpTarget.Value = Convert.ToDecimal(this.beforeImageSettings.ExpTarget);
                        }
                        else
                            this.expP.Visible = false;
                    }
                    catch (ArgumentOutOfRangeException exc)
                    {
                        ExceptionManager.Publish(new ImageSettingsOutOfRangeException(this.label2.Text, exc));
                    }

                    this.isInitMode = false;

                    // Passing true shows the panel of each supported setting and enables the OK
                    // and defaults buttons.
                    this.DisableInput(true);
                }
                else
                {
                    this.DisableInput(false);
                    throw new Peldatro.Camera.CameraParamsReceptionException(this.camera.conString, "ImageSettings", "");
                }

                // подгоняем высоту формы под видимые контролы
                int controlsHeight = 0;
                // Example: three visible panels 40 px high with 3 px top and bottom margins sum to
                // 138, so MainP becomes 138 and the form 217 after adding the fixed 79.
                foreach (Control c in this.MainP.Controls)
                    if (c.Visible)
                        controlsHeight += c.Height + c.Margin.Top + c.Margin.Bottom;

                this.MainP.Height = controlsHeight;
                this.Height = controlsHeight + 79;

                // SynchronizingObject makes Elapsed run on the form's UI thread, so the handler
                // shares the controls' thread with the ValueChanged handlers.
                this.updateImageSettingsTimer.Interval = 100;
                this.updateImageSettingsTimer.SynchronizingObject = this;
                this.updateImageSettingsTimer.Elapsed += new ElapsedEventHandler(updateImageSettingsTimer_Elapsed);
                this.updateImageSettingsTimer.Start();
            }
        }

        // закрытие формы
        private void ImageSettingsMegapixelForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The timer is detached and stopped first so no tick can send the working copy after
            // the revert below.
            this.updateImageSettingsTimer.Elapsed -= new ElapsedEventHandler(updateImageSettingsTimer_Elapsed);
            this.updateImageSettingsTimer.Stop();

            // Only Cancel reverts; btOk sets OK before Close, so its save is not undone here. A
            // revert is needed only when some value in afterImageSettings, the values already
            // sent, differs from the original.
            if (this.DialogResult == DialogResult.Cancel && this.camera != null)
            {
                try
                {
                    if (this.initImageSettings.Brightness != this.afterImageSettings.Brightness ||
                        this.initImageSettings.Sharpness != this.afterImageSettings.Sharpness ||
                        this.initImageSettings.Contrast != this.afterImageSettings.Contrast ||
                        this.initImageSettings.Saturation != this.afterImageSettings.Saturation ||
                        this.initImageSettings.ExpTarget != this.afterImageSettings.ExpTarget ||
                        this.initImageSettings.Hue != this.afterImageSettings.Hue
                        )
                    {
                        // A revert not accepted now is parked in waitingImageSettings for
                        // SaveSettingsFinish; errors are published instead of thrown so the form
                        // still closes.
                        if (!OnSaveSettingsNeeded(this.initImageSettings, Peldatro.Camera.SettingsCategory.ImageOptions))
                            this.waitingImageSettings = this.initImageSettings;
                    }
                }
                catch (Exception exc)
                {
                    ExceptionManager.Publish(new Peldatro.Camera.CameraParamsSetException(camera.conString, "ImageSettings", exc));
                }
            }
        }

        /// <summary>
        /// Copies a numeric box's value to its track bar and into beforeImageSettings, choosing the
        /// pair by the control's Name. Example: typing 60 in numContrast sets trackContrast to 60,
        /// whose own ValueChanged returns at once because trackValueSet is true, and sets
        /// beforeImageSettings.Contrast to 60.
        /// </summary>
        private void numUpDown_ValueChanged(object sender, EventArgs e)
        {
            if (this.numValueSet)
                return;

            NumericUpDown numeric = sender as NumericUpDown;

            if (numeric != null)
            {
                // Changes made while isInitMode is set keep the old stamp, so they do not postpone
                // the next send.
                if (!this.isInitMode)
                    this.lastChangeTime = DateTime.Now;

                this.trackValueSet = true;
                switch (numeric.Name)
                {
                    case "numBrightnes":
                        this.trackBrightness.Value = (int)numeric.Value;
                        this.beforeImageSettings.Brightness = (byte)numeric.Value;
                        break;
                    case "numContrast":
                        this.trackContrast.Value = (int)numeric.Value;
                        this.beforeImageSettings.Contrast = (byte)numeric.Value;
                        break;
                    case "numSaturation":
                        this.trackSaturation.Value = (int)numeric.Value;
                        this.beforeImageSettings.Saturation = (byte)numeric.Value;
                        break;
                    case "numHue":
                        this.trackHue.Value = (int)numeric.Value;
                        this.beforeImageSettings.Hue = (byte)numeric.Value;
                        break;
                    case "numSharpness":
                        this.trackSharpness.Value = (int)numeric.Value;
                        this.beforeImageSettings.Sharpness = (byte)numeric.Value;
                        break;
                    case "numExpTarget":
                        this.trackExpTarget.Value = (int)numeric.Value;
                        this.beforeImageSettings.ExpTarget = (byte)numeric.Value;
                        break;
                }
                this.trackValueSet = false;
            }
        }

        /// <summary>
        /// Counterpart of numUpDown_ValueChanged for the track bars, guarded by numValueSet so the
        /// box update it causes is not handled back.
        /// </summary>
        private void trackBar_ValueChanged(object sender, EventArgs e)
        {
            if (this.trackValueSet)
                return;

            TrackBar track = sender as TrackBar;

            if (track != null)
            {
                if (!this.isInitMode)
                    this.lastChangeTime = DateTime.Now;

                this.numValueSet = true;
                switch (track.Name)
                {
                    case "trackBrightness":
                        this.numBrightnes.Value = track.Value;
                        this.beforeImageSettings.Brightness = (byte)track.Value;
                        break;

                    case "trackContrast":
                        this.numValueSet = true;
                        this.numContrast.Value = track.Value;
                        this.beforeImageSettings.Contrast = (byte)track.Value;
                        this.numValueSet = false;
                        break;
                    case "trackSaturation":
                        this.numSaturation.Value = track.Value;
                        this.beforeImageSettings.Saturation = (byte)track.Value;
                        break;
                    case "trackHue":
                        this.numHue.Value = track.Value;
                        this.beforeImageSettings.Hue = (byte)track.Value;
                        break;
                    case "trackSharpness":
                        this.numSharpness.Value = track.Value;
                        this.beforeImageSettings.Sharpness = (byte)track.Value;
                        break;
                    case "trackExpTarget":
                        this.numExpTarget.Value = track.Value;
                        this.beforeImageSettings.ExpTarget = (byte)track.Value;
                        break;
                }
                this.numValueSet = false;
            }
        }

        // таймерное обновление параметров образа
        private void updateImageSettingsTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopped while the handler runs and restarted in finally on every exit path, so a
            // slow save does not have further ticks fire behind it.
            this.updateImageSettingsTimer.Stop();

            // Example of the pause: an edit at t=0 is skipped by the tick near 100 ms and sent by
            // the first tick at 200 ms or later; each further edit pushes the send back again.
            try
            {
                // если после последней установки параматров прошло 200мс, то
                // установка параметров на камере:
                // записывает новые параметры, если они изменились
                if (DateTime.Now - this.lastChangeTime < new TimeSpan(0, 0, 0, 0, 200))
                    return;

                // If the lock is not free within one second this tick is dropped and the next one
                // tries again.
                if (!this.setImageOccupied.WaitOne(1000, false))
                    return;
                try
                {
                    // Only these six values are compared; a send happens when any of them differs
                    // from what was last sent.
                    if (this.beforeImageSettings.Brightness != this.afterImageSettings.Brightness ||
                        this.beforeImageSettings.Sharpness != this.afterImageSettings.Sharpness ||
                        this.beforeImageSettings.Contrast != this.afterImageSettings.Contrast ||
                        this.beforeImageSettings.Saturation != this.afterImageSettings.Saturation ||
                        this.beforeImageSettings.ExpTarget != this.afterImageSettings.ExpTarget ||
                        this.beforeImageSettings.Hue != this.afterImageSettings.Hue
                        )
                    {
                        // SaveSettingsFinish is handed over as the finish callback.
                        // afterImageSettings is updated only when the call returns true, so a
                        // refused write stays different and is tried again on the next tick.
                        if (OnSaveSettingsNeeded(this.beforeImageSettings, default(Peldatro.Camera.SettingsCategory), null, new Peldatro.Camera.SaveSettingsFinishCallBack(SaveSettingsFinish)))
                        {
                            this.afterImageSettings.Brightness = this.beforeImageSettings.Brightness;
                            this.afterImageSettings.Sharpness = this.beforeImageSettings.Sharpness;
                            this.afterImageSettings.Contrast = this.beforeImageSettings.Contrast;
                            this.afterImageSettings.Saturation = this.beforeImageSettings.Saturation;
                            this.afterImageSettings.Hue = this.beforeImageSettings.Hue;
                            this.afterImageSettings.ExpTarget = this.beforeImageSettings.ExpTarget;
                        }
                    }
                }
                finally
                {
                    this.setImageOccupied.Set();
                }

            }
            catch (Exception exc)
            {
                // Published rather than thrown so the timer keeps running.
                ExceptionManager.Publish(new Peldatro.Camera.CameraParamsSetException(camera.conString, "ImageSettings", exc));
            }
            finally
            {
                this.updateImageSettingsTimer.Start();
            }
        }

        /// <summary>
        /// Finish callback given with each timer save: if a write was parked in
        /// waitingImageSettings, it is sent now with the ImageOptions category.
        /// </summary>
        private void SaveSettingsFinish()
        {
            if (this.waitingImageSettings != null)
            {
                OnSaveSettingsNeeded(this.waitingImageSettings, Peldatro.Camera.SettingsCategory.ImageOptions);
            }
        }

        // заблокировать/разблокировать окно (при соединении/отсоединении к камере)
        private void DisableInput(bool enable)
        {
            // Passing true shows each supported setting's panel and enables the buttons; false
            // hides all panels and disables the buttons.
            this.BrightnessP.Visible = enable && this.beforeImageSettings.IsBrightnessSupported;
            this.ContrastP.Visible = enable && this.beforeImageSettings.IsContrastSupported;
            this.HueP.Visible = enable && this.beforeImageSettings.IsHueSupported;
            this.SaturationP.Visible = enable && this.beforeImageSettings.IsSaturationSupported;
            this.SharpnessP.Visible = enable && this.beforeImageSettings.IsSharpnessSupported;
            this.expP.Visible = enable && this.beforeImageSettings.IsExpTargetSupported;

            // For the two listed models the hue controls stay disabled even when hue is reported
            // as supported; nothing here enables them again.
            if ((this.camera != null) && this.camera.CamModel.In("N13102", "N13100"))
            {
                this.trackHue.Enabled = false;
                this.numHue.Enabled = false;
            }

            this.btOk.Enabled = this.btDefaultImageSet.Enabled = enable;
        }

        // OK: закрывается окно, запись образа на камеру (если изменился)
        private void btOk_Click(object sender, EventArgs e)
        {
            // The timer is stopped so no tick runs between this save and closing. If the save is
            // not accepted the settings are parked for SaveSettingsFinish, and setting OK before
            // Close keeps FormClosing from reverting.
            this.updateImageSettingsTimer.Stop();

            if (!OnSaveSettingsNeeded(this.beforeImageSettings, Peldatro.Camera.SettingsCategory.ImageOptions))
                this.waitingImageSettings = this.beforeImageSettings;

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        // восстановление начальных параметров
        private void btDefaultImageSet_Click(object sender, EventArgs e)
        {
            this.updateImageSettingsTimer.Stop();

            try
            {
                // The options returned by SetDefaultImageSet replace the working copy while
                // afterImageSettings is left as is, so if the defaults differ from the last sent
                // values the next tick sends them.
                this.beforeImageSettings = (NSeriesImageOptions)this.camera.SetDefaultImageSet();

                if (this.beforeImageSettings != null)
                {
                    // Panels are hidden while the boxes are refilled in init mode, then shown
                    // again; the track bars follow through numUpDown_ValueChanged.
                    this.DisableInput(false);

                    this.isInitMode = true;

                    if (this.beforeImageSettings.IsBrightnessSupported)
                    {
                        this.numBrightnes.Value = this.beforeImageSettings.Brightness;
                    }
                    if (this.beforeImageSettings.IsContrastSupported)
                    {
                        this.numContrast.Value = this.beforeImageSettings.Contrast;
                    }
                    if (this.beforeImageSettings.IsHueSupported)
                    {
                        this.numHue.Value = this.beforeImageSettings.Hue;
                    }
                    if (this.beforeImageSettings.IsSaturationSupported)
                    {
                        this.numSaturation.Value = this.beforeImageSettings.Saturation;
                    }
                    if (this.beforeImageSettings.IsSharpnessSupported)
                    {
                        this.numSharpness.Value = this.beforeImageSettings.Sharpness;
                    }
                    if (this.beforeImageSettings.IsExpTargetSupported)
                    {
                        this.numExpTarget.Value = this.beforeImageSettings.ExpTarget;
                    }

                    this.isInitMode = false;

                    this.DisableInput(true);
                }
                else
                    this.DisableInput(false);
            }
            catch (Exception exc)
            {
                // Unlike timer errors, a failure here is rethrown; the timer is still restarted in
                // finally.
                throw new Peldatro.Camera.CameraParamsSetException(this.camera.conString, "image Settings", exc);
            }
            finally
            {
                this.updateImageSettingsTimer.Start();
            }
        }
    }
}
