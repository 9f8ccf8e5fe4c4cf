/*
 * Opens a modal motion detector settings dialog for a camera, showing live video, and saves the
 * edited configs on a background worker. Show connects a camera whose status is Undefined, checks
 * its resolution and hands off to CreateConfigForm. CreateConfigForm feeds camera frames to a
 * player inside the form, then saves the configs while a modal progress form is up. Static fields
 * carry the camera, player, form and border flag between the dialog, the frame handler and
 * FormClosing. A camera is disconnected at the end only if this code connected it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.MotionDetection;
using Peldatro.Player;
using VisualComponents;
using VideoSource;

namespace Peldatro.DeviceSettings.WinForms
{
    public class MotionDetectorSetting {

        private static BackgroundWorker Background;
        /// <summary>
        /// Set by Show and read by the frame handler, FormClosing and the save error path.
        /// </summary>
        private static IAMCamera configCamera = null;
        private static IAMPlayer configPlayer = null;
        /// <summary>
        /// True while the form's borders match the resolution last used to draw them; FormClosing
        /// resets it so the next dialog redraws.
        /// </summary>
        private static bool isBordersUpdated = false;
        private static MotionDetectionSettingsForm form = null;
        private static List<MotionDetectorConfig> oldConfigList = new List<MotionDetectorConfig>();
        private static ProgressForm progressForm = new ProgressForm();

        public static void Show(IAMCamera camera) {
            configCamera = camera;

            // Captured before connecting, so later steps disconnect only a camera this call
            // connected.
            ConStatus beforeCameraStatus = camera.status;

            Cursor.Current = Cursors.WaitCursor;

            #region Unconnected device
            if (camera.status == ConStatus.Undefined) {
                try {
                    HHERR_CODE code = camera.Connect();
                    if (code == HHERR_CODE.HHERR_NOERROR) {
                        camera.GetVideoStream();
                    }
                    // On a failed connect the camera is not disconnected, and the wait cursor is
                    // left as it is.
                    if (code != HHERR_CODE.HHERR_NOERROR) {
                        ExceptionManager.Publish(new MotionDetectorConfigException(camera.conString));
                        return;
                    }
                }
                catch (Exception ex) {
                    ExceptionManager.Publish(new MotionDetectorConfigException(camera.conString, ex));
                    return;
                }
            }
            #endregion

            // A successful Connect does not by itself mean Connected; any other status gets the
            // "connecting" message.
            if (camera.status == ConStatus.Connected) {
                if (IsMaxResolution(camera)) {
                    CreateConfigForm(camera, beforeCameraStatus);
                }
                else {
                    MessageBox.Show(Camera.Messages.ChangeProfile, Camera.Messages.Waiting, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    if (beforeCameraStatus == ConStatus.Undefined) {
                        camera.Disconnect();
                    }
                }
            }
            else {
                MessageBox.Show(Camera.Messages.CameraIsConnecting, Camera.Messages.Waiting, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                if (beforeCameraStatus == ConStatus.Undefined) {
                    camera.Disconnect();
                }
            }
        }

        private static void CreateConfigForm(IAMCamera camera, ConStatus beforeCameraStatus) {
            try {
                DialogResult result = DialogResult.No;
                try {
                    List<MotionDetectorConfig> configs = null;
                        
                    // The cursor goes back to default only after the config list has been read.
                    configs = camera.GetMotionDetectorConfigList();
                    Cursor.Current = Cursors.Default;

                    // With no configs the method returns at once, and the finally block still
                    // disconnects.
                    if (configs == null || configs.Count == 0) {
                        return;
                    }

                    // These models are checked with the camera's IsMaxResolution property instead
                    // of the resolution list in IsMaxResolution.
                    if ((new string[] { "BD3170", "BD3270", "BD3370", "BD3570", "BS1114", "BD3570RC" }).Contains(camera.CamModel)
                        && !camera.IsMaxResolution) {
                        MessageBox.Show(
                            Camera.Messages.NeedMaxResolution,
                            Messages.WarningTitle,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Exclamation);
                        return;
                    }

                    form = new MotionDetectionSettingsForm();
                    form.Text += " (" + camera.conString.ip + ")";
                    // The closing handler stops and disposes the player before ShowDialog returns.
                    form.FormClosing += new FormClosingEventHandler(FormClosing);

                    form.AvailableStates = camera.AvailableStates;
                    form.ConfigList = configs;

                    configPlayer = camera.GetVideoPlayer();
                    configPlayer.SetPlayWnd(form.PlayControlHandle);
                    configPlayer.IsAudioOn = false;
                    configPlayer.IsImageCropEnabled = false;
                    configPlayer.IsZoomOn = false;
                    // Frames reach the player through this handler, so the subscription is made
                    // before Start.
                    camera.FrameRecived += MotionDetectorSetting_PlayVideoFrame;
                    configPlayer.Start();
                    result = form.ShowDialog();
                }
                catch (System.Threading.ThreadAbortException) {
                }
                catch (Exception ex) {
                    throw new MotionDetectorConfigException(camera.conString, ex);
                }

                if (result == DialogResult.OK) {
                    try {
                        // RunWorkerCompleted is raised through the UI synchronization context,
                        // which the modal progress loop pumps, so the progress form can close
                        // itself.
                        Background = new BackgroundWorker();
                        Background.DoWork += Background_DoWork;
                        Background.RunWorkerCompleted += Background_RunWorkerCompleted;
                        Background.RunWorkerAsync(camera);
                        // Blocks until CloseProgressForm runs, so the finally block disconnects
                        // only after the save has finished.
                        ShowProgressForm();
                    }
                    catch (Exception ex) {
                        ExceptionManager.Publish(new MotionDetectorSettingsSaveException(camera.conString, ex));
                    }
                }
            }
            finally {
                if (beforeCameraStatus == ConStatus.Undefined) {
                    camera.Disconnect();
                }
            }
        }

        private static void Background_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            CloseProgressForm();
        }

        private static void Background_DoWork(object sender, DoWorkEventArgs e) {
            try {
                IAMCamera camera = (IAMCamera)e.Argument;
                // form.ConfigList is read after the dialog closed, so it holds the user's edits.
                camera.SetMotionDetectorConfigList(form.ConfigList);
            }
            catch (Exception ex) {
                // Errors are published here, so RunWorkerCompleted always closes the progress
                // form.
                ExceptionManager.Publish(new MotionDetectorSettingsSaveException(configCamera.conString, ex));
            }
        }

        #region Event Handlers

        private static void FormClosing(object sender, FormClosingEventArgs e) {
            if (configCamera != null) {
                // Unsubscribing before disposing the player stops frames from reaching it after
                // close.
                configCamera.FrameRecived -= MotionDetectorSetting_PlayVideoFrame;
            }
            isBordersUpdated = false;
            if (configPlayer != null) {
                configPlayer.Stop();
                configPlayer.Dispose();
                configPlayer = null;
            }
        }

        private static void MotionDetectorSetting_PlayVideoFrame(object sender, object frame) {
            if (configPlayer == null) {
                return;
            }
            configPlayer.PlayFrame(frame);
            // The flag stays true only while the overlay resolution is absent or equal to the
            // form's; if the form holds 1920x1080 and the overlay turns 1280x720, it becomes false
            // and the next step copies 1280x720.
            isBordersUpdated &= (configPlayer.OverlayResolution == null
                || form.ResolutionWidth == configPlayer.OverlayResolution.Width
                && form.ResolutionHeight == configPlayer.OverlayResolution.Height);
            // Borders are redrawn only once the player has a parent window handle.
            if (!isBordersUpdated && configPlayer.ParentWindowHandle != IntPtr.Zero) {
                if (configPlayer.OverlayResolution != null) {
                    form.ResolutionWidth = configPlayer.OverlayResolution.Width;
                    form.ResolutionHeight = configPlayer.OverlayResolution.Height;
                }
                else {
                    // Without an overlay resolution the camera's own resolution is used, and the
                    // flag then stays true for the rest of the session.
                    form.ResolutionWidth = configCamera.CamResolution.Width;
                    form.ResolutionHeight = configCamera.CamResolution.Height;
                }
                form.UpdateBorders();
                isBordersUpdated = true;
            }
        }

        #endregion

        #region Additional methods

        /// <summary>
        /// For these three models the first entry of PossibleResolution counts as the maximum; with
        /// "X,Y" and a current representation of "Y", the result is false. All other models return
        /// true.
        /// </summary>
        private static bool IsMaxResolution(IAMCamera camera) {
            if (camera.CamModel == "N13200" || camera.CamModel == "N13201" || camera.CamModel == "N37210") {
                string[] resolutions = camera.GetVideoConfig().PossibleResolution.Split(',').ToArray();
                if (resolutions.Any() && resolutions.First() != camera.CamResolution.Representation) {
                    return false;
                }
            }
            return true;
        }

        private static void ShowProgressForm() {
            //запускаем прогресс форму
            progressForm = new ProgressForm();
            progressForm.FormCaption = Camera.Messages.SavingDetectionSettings;
            progressForm.FormMessage = Camera.Messages.WaitPlsCompleteOperation;
            progressForm.CancelButtonVisible = false;
            progressForm.IsOnlyProgramClose = true;
            progressForm.TopMost = true;
            progressForm.StartPosition = FormStartPosition.CenterScreen;
            progressForm.ProgressStyle = ProgressBarStyle.Marquee;
            progressForm.ProgramCloseFlag = false;
            progressForm.ShowDialog();
        }

        private static void CloseProgressForm() {
            //закрываем прогресс форму
            progressForm.DialogResult = DialogResult.OK;
            progressForm.ProgramCloseFlag = true;
            progressForm.Close();
        }

        #endregion

    }
}
