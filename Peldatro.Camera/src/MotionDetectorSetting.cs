/*
 * Opens a modal motion-detection settings dialog for a camera, connecting the camera first when
 * needed and disconnecting it again afterwards if this code made the connection. Show checks the
 * connection state and the resolution, then CreateConfigForm loads the camera's config list and
 * shows ConfigForm with a live player. That player is fed frame by frame through the camera's
 * FrameRecived event. On OK the edited list is written back on a BackgroundWorker while a modal
 * progress form blocks the UI. The session shares state through static fields that each call
 * overwrites, and FormClosing tears down the player and the frame subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Data.SqlClient;

using Peldatro.GeneralPurpose;
using Peldatro.Player;
using Peldatro.AudioVideoFormats;
using Peldatro.NetworkDeviceInfo;
using Peldatro.AppEnv.AudioVideoFormats;
using Peldatro.AppEnv.Config;
using Peldatro.AppEnv;
using PELDATRO.Player;

using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using VisualComponents;


using Peldatro.MotionDetection;

namespace Peldatro.Camera
{
    public class MotionDetectorSetting
    {
        /// <summary>
        /// Entry point for the dialog; it returns after the dialog and any save have finished,
        /// because both the config form and the progress form are shown modally.
        /// </summary>
        public static void Show(IAMCamera camera)
        {
            configCamera = camera;
            // Remembered so that every exit path can disconnect a camera that was disconnected on
            // entry and leave an already connected one alone.
            var beforeCameraStatus = camera.status;
            Cursor.Current = Cursors.WaitCursor;
            if (camera.status == ConStatus.Disconnected)
            {
                try
                {
                    // A non-success code and a thrown exception are both published as a config
                    // failure and end the call without showing any dialog.
                    HHERR_CODE err = camera.Connect();
                    if (err == HHERR_CODE.HHERR_NOERROR)
                    {
                        camera.GetVideoStream();
                    }
                    if (err != HHERR_CODE.HHERR_NOERROR)
                    {
                        ExceptionManager.Publish(new MotionDetectorConfigException(camera.conString));
                        return;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new MotionDetectorConfigException(camera.conString, ex));
                    return;
                }
            }

            if (camera.status == ConStatus.Connected)
            {
                // Only a few models can fail this check; for them, an editing session at a lower
                // streaming profile is refused.
                if (!IsMaxResolution(camera))
                {
                    MessageBox.Show(Messages.ChangeProfile, Messages.Waiting, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    if (beforeCameraStatus == ConStatus.Disconnected)
                    {
                        camera.Disconnect();
                    }
                    return;
                }

                CreateConfigForm(camera, beforeCameraStatus);
                return;
            }

            // Reached when the camera is neither connected nor disconnected, for example while a
            // connection is still in progress; a connection this call started is closed again.
            MessageBox.Show(Messages.CameraIsConnecting, Messages.Waiting, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            if (beforeCameraStatus == ConStatus.Disconnected)
            {
                camera.Disconnect();
            }
        }

        /// <summary>
        /// The finally block restores the entry connection state, including after the early returns
        /// for an empty list or an unsupported resolution.
        /// </summary>
        private static void CreateConfigForm(IAMCamera camera, ConStatus beforeCameraStatus)
        {
            try
            {
                DialogResult dlgRes = DialogResult.No;
                try
                {
                    List<MotionDetectorConfig> configList = null;

                    configList = camera.GetMotionDetectorConfigList();

                    Cursor.Current = Cursors.Default;

                    if (configList == null || configList.Count == 0)
                    {
                        return;
                    }

                    // For these models the camera's own IsMaxResolution flag must be set. This is
                    // separate from the profile check in Show, which only covers other models.
                    if (new[] { "BD3170", "BD3270", "BD3370", "BD3570", "BS1114", "BD3570RC" }.Contains(camera.CamModel) && !camera.IsMaxResolution)
                    {
                        MessageBox.Show(Messages.NeedMaxResolution, Messages.WarningTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }

                    // MD
                    form = new ConfigForm();
                    form.Text += " (" + camera.conString.ip + ")";
                    form.FormClosing += FormClosing;

                    form.AvailableStates = camera.AvailableStates;
                    form.ConfigList = configList;

                    configPlayer = camera.GetVideoPlayer();
                    configPlayer.SetPlayWnd(form.PlayControlHandle);
                    configPlayer.IsAudioOn = false;
                    configPlayer.IsImageCropEnabled = false;
                    configPlayer.IsZoomOn = false;
                    // Subscribed before the player starts so that the first decoded frames already
                    // reach the preview and the border sizing. The subscription is removed in
                    // FormClosing.
                    camera.FrameRecived += new FrameRecivedHandler(MotionDetectorSetting_PlayVideoFrame);
                    configPlayer.Start();

                    // Blocks until the form closes. FormClosing has already stopped the player by
                    // the time this returns.
                    dlgRes = form.ShowDialog();
                }
                catch (ThreadAbortException)
                { }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new MotionDetectorConfigException(camera.conString, ex));
                }

                if (dlgRes == DialogResult.OK)
                {
                    try
                    {
                        Background = new BackgroundWorker();
                        Background.DoWork += new DoWorkEventHandler(Background_DoWork);
                        Background.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Background_RunWorkerCompleted);
                        // The worker receives the camera as its argument, and the modal progress
                        // form then blocks until RunWorkerCompleted closes it.
                        Background.RunWorkerAsync(camera);
                        ShowProgressForm();
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new MotionDetectorSettingsSaveException(camera.conString, ex));
                    }
                }
            }
            finally
            {
                if (beforeCameraStatus == ConStatus.Disconnected)
                {
                    camera.Disconnect();
                }
            }
        }

        /// <summary>
        /// Raised on the UI thread when the worker was started from it, so the progress form can be
        /// closed directly.
        /// </summary>
        private static void Background_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            CloseProgressForm();
        }

        private static void Background_DoWork(object sender, DoWorkEventArgs e)
        {
            var camera = (IAMCamera)e.Argument;

            try
            {
                // Reads the list from the already closed form, so the edits made in the dialog are
                // what gets saved. A failure is published, and the completed handler still closes
                // the progress form.
                camera.SetMotionDetectorConfigList(form.ConfigList);
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(new MotionDetectorSettingsSaveException(configCamera.conString, exc));
            }
        }

        private static void FormClosing(object sender, FormClosingEventArgs e)
        {
            if (configCamera != null)
            {
                // Removing a new delegate instance works because delegates compare equal by target
                // and method.
                configCamera.FrameRecived -= new FrameRecivedHandler(MotionDetectorSetting_PlayVideoFrame);
            }
            // Reset so that the next session sizes the borders again on its first frame.
            isBordersUpdated = false;
            if (configPlayer != null)
            {
                configPlayer.Stop();
                configPlayer.Dispose();
                configPlayer = null;
            }
        }

        private static void MotionDetectorSetting_PlayVideoFrame(object sender, object frame)
        {
            if (configPlayer == null) return;
            configPlayer.PlayFrame(frame);
            // Stays true only while the player reports no overlay size or one equal to the form's
            // stored size. For example, if the form holds 1920x1080 and the overlay becomes
            // 1280x720, the flag turns false and the borders are recalculated below.
            isBordersUpdated &= configPlayer.OverlayResolution == null
                || (form.ResolutionWidth == configPlayer.OverlayResolution.Width && form.ResolutionHeight == configPlayer.OverlayResolution.Height);

            if (!isBordersUpdated)
            {
                // Borders are sized only once the player has a parent window. Until then the flag
                // stays false and each frame tries again.
                if (configPlayer.ParentWindowHandle != IntPtr.Zero)
                {
                    if (configPlayer.OverlayResolution != null)
                    {
                        form.ResolutionWidth = configPlayer.OverlayResolution.Width;
                        form.ResolutionHeight = configPlayer.OverlayResolution.Height;
                    }
                    else
                    {
                        // Without an overlay size, the camera's configured resolution is used as
                        // the frame size.
                        form.ResolutionWidth = configCamera.CamResolution.Width;
                        form.ResolutionHeight = configCamera.CamResolution.Height;
                    }
                    form.UpdateBorders();
                    isBordersUpdated = true;
                }
            }
        }

        /// <summary>
        /// For the three listed models, the first entry in the comma-separated PossibleResolution
        /// string is treated as the highest resolution, and it must equal the current resolution's
        /// representation. All other models always pass.
        /// </summary>
        private static bool IsMaxResolution(IAMCamera camera)
        {
            if (camera.CamModel == "N13200" || camera.CamModel == "N13201" || camera.CamModel == "N37210")
            {
                var possibleResolutions = camera.GetVideoConfig().PossibleResolution.Split(',').ToArray();
                if (possibleResolutions.Any() && (possibleResolutions.First() != camera.CamResolution.Representation))
                {
                    return false;
                }
            }

            return true;
        }


        private static void ShowProgressForm()
        {
            progressForm = new ProgressForm();
            progressForm.FormCaption = Messages.SavingDetectionSettings;
            progressForm.FormMessage = Messages.WaitPlsCompleteOperation;
            progressForm.CancelButtonVisible = false;
            // ProgramCloseFlag is false here and is set to true in CloseProgressForm just before
            // Close, so it separates the program's own close from other close attempts.
            progressForm.IsOnlyProgramClose = true;
            progressForm.TopMost = true;
            progressForm.StartPosition = FormStartPosition.CenterScreen;
            progressForm.ProgressStyle = System.Windows.Forms.ProgressBarStyle.Marquee;
            progressForm.ProgramCloseFlag = false;
            // Modal, so CreateConfigForm stays here until the worker completes.
            progressForm.ShowDialog();
        }

        private static void CloseProgressForm()
        {
            progressForm.DialogResult = System.Windows.Forms.DialogResult.OK;
            progressForm.ProgramCloseFlag = true;
            progressForm.Close();
        }

        /// <summary>
        /// Set by Show and read by the frame handler, FormClosing and the worker's error path.
        /// </summary>
        private static IAMCamera configCamera = null;

        private static IAMPlayer configPlayer = null;
        private static bool isBordersUpdated = false;

        private static ConfigForm form = null;
        private static List<MotionDetectorConfig> oldConfigList =
            new List<MotionDetectorConfig>();
        /// <summary>
        /// Replaced by a new instance in each ShowProgressForm call.
        /// </summary>
        private static ProgressForm progressForm = new ProgressForm();
        private static BackgroundWorker Background;
    }
}
