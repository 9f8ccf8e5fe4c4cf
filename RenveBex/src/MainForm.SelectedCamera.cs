/*
 * Handles the main window's camera-control side: hotkey bindings for buttons, the close sequence,
 * switching to a playback form and back, the selected camera's events, PTZ accessory buttons,
 * speed sync for BS-series cameras, ffdshow registry settings and right-panel resizing. When the
 * selected camera changes, ViewManager_SelectedCameraChanged moves the status, stream and
 * output-contact handlers from the old camera to the new one, stops the old camera's audio, then
 * refreshes audio and buttons. Opening the player records connected cameras in camerasForConnect,
 * resets playerDisconnectEvent and disconnects all cameras. The disconnect callback signals that
 * event, and closing the player waits on it before restoring camera monitoring on a worker task.
 * Closing the form cancels the first close, tears down services and hides the window, and disposal
 * comes only once the event manager reports that it has been disposed.
 */
#region Using Directives

using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Peldatro.CamManager;
using Peldatro.Camera;
using Peldatro.CameraStream;
using VideoSource;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System.Linq;
using Peldatro.Security;
using XCtrls;
using System.ComponentModel;
using Peldatro.ApplicationLog;
using Peldatro.ExceptionHandling;
using Peldatro.HotKeysManagement;
using Peldatro.HotKeysManagement.WinFormsSupport;
using System.Windows.Forms.Integration;
using Peldatro.BSSeries;
using EventManager;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VisualComponents;
using Peldatro.DeviceSettings.WinForms;
using RenveBex.Common;
using Peldatro.ApplicationEnviroment;
using Peldatro.ViewManager;
using Peldatro.JoystickManagement;
using Peldatro.WaveWrapper;
using ControlInterface;

#endregion
namespace RenveBex
{
    public partial class MainForm : KeyPreviewForm
    {
        /// <summary>
        /// Binds hotkey commands to buttons through the shared shortcut manager, passing the
        /// tooltip component with each binding. SelectView1 to SelectView0 go to ten layout buttons
        /// of whichever set is visible when this runs, so the view hotkeys follow the wide-screen
        /// or the standard set as it stands at the time of the call.
        /// </summary>
        private void BindControls()
        {
            var m = WinFormsShortcutManager.Instance;
            // Which set of layout buttons gets the hotkeys depends on whether the wide-screen set
            // is visible.
            if (VT1x1Wide.Visible)
            {
                m.BindCommandToControl((int)IpvCommands.SelectView1, VT1x1Wide, _ToolTipForButtons);
                m.BindCommandToControl((int)IpvCommands.SelectView2, VT4in1_3x2Wide, _ToolTipForButtons);
                m.BindCommandToControl((int)IpvCommands.SelectView3, VT3x2Wide, _ToolTipForButtons);
                m.BindCommandToControl((int)IpvCommands.SelectView4, VT2x9in1_6x4Wide, _ToolTipForButtons);
                m.BindCommandToControl((int)IpvCommands.SelectView5, VT16in1_6x4Wide, _ToolTipForButtons);
                m.BindCommandToControl((int)IpvCommands.SelectView6, VT4x3Wide, _ToolTipForButtons);
                m.BindCommandToControl((int)IpvCommands.SelectView7, VT2c_6x4Wide, _ToolTipForButtons);
                m.BindCommandToControl((int)IpvCommands.SelectView8, VT4in1c_6x4Wide, _ToolTipForButtons);
                m.BindCommandToControl((int)IpvCommands.SelectView9, VT6x4Wide, _ToolTipForButtons);
                m.BindCommandToControl((int)IpvCommands.SelectView0, VT7x5Wide, _ToolTipForButtons);
            }
            else
            {
                m.BindCommandToControl((int)IpvCommands.SelectView1, VT1x1, _ToolTipForButtons);
                m.BindCommandToControl((int)IpvCommands.SelectView2, VT2x2, _ToolTipForButtons);
                m.BindCommandToControl((int)IpvCommands.SelectView3, VT4in1_3x3, _ToolTipForButtons);
                m.BindCommandToControl((int)IpvCommands.SelectView4, VT3x3, _ToolTipForButtons);
                m.BindCommandToControl((int)IpvCommands.SelectView5, VT4in1_4x4c, _ToolTipForButtons);
                m.BindCommandToControl((int)IpvCommands.SelectView6, VT9in1_5x5c, _ToolTipForButtons);
                m.BindCommandToControl((int)IpvCommands.SelectView7, VT2x4in1_4x4, _ToolTipForButtons);
                m.BindCommandToControl((int)IpvCommands.SelectView8, VT4x4, _ToolTipForButtons);
                m.BindCommandToControl((int)IpvCommands.SelectView9, VT5x5, _ToolTipForButtons);
                m.BindCommandToControl((int)IpvCommands.SelectView0, VT6x6, _ToolTipForButtons);
            }

            // The user-view and full-screen commands are bound the same way whichever layout set
            // is visible.
            m.BindCommandToControl((int)IpvCommands.SelectUserView, btUserView, _ToolTipForButtons);
            m.BindCommandToControl((int)IpvCommands.FullScreen, FullScreen, _ToolTipForButtons);

            m.BindCommandToControl((int)IpvCommands.PtzLeft, PTZ_left, _ToolTipForButtons);
            m.BindCommandToControl((int)IpvCommands.PtzRight, PTZ_right, _ToolTipForButtons);
            m.BindCommandToControl((int)IpvCommands.PtzUp, PTZ_up, _ToolTipForButtons);
            m.BindCommandToControl((int)IpvCommands.PtzDown, PTZ_down, _ToolTipForButtons);
            // Raising and lowering the PTZ speed are both bound to the one speed control.
            m.BindCommandToControl((int)IpvCommands.PtzIncSpeed, PTZSpeed, _ToolTipForButtons);
            m.BindCommandToControl((int)IpvCommands.PtzDecSpeed, PTZSpeed, _ToolTipForButtons);

            m.BindCommandToControl((int)IpvCommands.StartStopIntercomConversation, btTalk, _ToolTipForButtons);
            m.BindCommandToControl((int)IpvCommands.StartStopIntercomConversation, btIntercomTalk, _ToolTipForButtons);
        }
        /// <summary>
        /// Sets the visibility of the test PTZ and periscope buttons from a single constant flag,
        /// which is false, so all three stay hidden.
        /// </summary>
        private void ProductionLoad()
        {
            const bool isOn = false;
            this.btnStartTestPTZ.Visible = isOn;
            this.btnStopTestPTZ.Visible = isOn;
            this.btnPeriscope.Visible = isOn;
        }
        /// <summary>
        /// Close sequence. The alarm popup subscription and the record service instance are
        /// released before any check, so this happens on every close attempt, including ones that
        /// are cancelled further down.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            AlarmFormController.IsPopupFormsDisplayed -= AlarmFormController_IsPopupFormsDisplayed;

            RecordServiceContext.ReleaseInstance();

            // Once the sequence below has finished, isClosingMethodNeed is false, and any later
            // FormClosing returns here without cancelling or prompting.
            if (!isClosingMethodNeed)
            {
                return;
            }

            //Преостановка обработки входящих сигналов
            AlarmFormController.Pause();

            // An operator who lacks the program-settings right cannot close the window: the close
            // is cancelled and alarm processing stays in the paused state set just above.
            if (!SecuritySettings.GetRight(UserFunctions.ProgramSettings) && SecuritySettings.CurrentRole == UserRole.Operator)
            {
                e.Cancel = true;
                return;
            }
            // Answering No to the exit confirmation cancels the close and resumes the alarm
            // processing that was paused above.
            if (System.Windows.Forms.MessageBox.Show(MainAppMessages.ExitConfirm, MainAppMessages.Warning, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.No)
            {
                e.Cancel = true;
                AlarmFormController.Resume();
                return;
            }
            // The preset form's camera is cleared before the form is closed, so it no longer
            // refers to the selected camera.
            if (setPresetForm != null)
            {
                setPresetForm.Camera = null;
                setPresetForm.Close();
                setPresetForm = null;
            }

            // The joystick is disconnected only for roles that can use PTZ: administrators, or
            // operators that hold the PTZ-control right.
            if (SecuritySettings.CurrentRole == UserRole.Administrator ||
                (SecuritySettings.CurrentRole == UserRole.Operator &&
                SecuritySettings.GetRight(UserFunctions.IsEnablePTZControl)))
            {
                JoystickController.instance.DisconnectJoystick();
            }

            //Dispose for AlarmFormController.
            AlarmFormController.Dispose();
            AppEvents.OnAppEvent(new Event(EventMessage.AppExit, EventType.Information, EventName.AppExit));
            logger.Dispose();
            //отменяем закрытие, скрываем главную форму
            e.Cancel = true;
            isClosingMethodNeed = false;
            Hide();
            ViewManager.instance.HideSecondForms();
            // The Disposed handler is attached before Dispose is called, so EventManager_Disposed
            // runs when the event manager finishes, and that is the step that disposes this form.
            EventManager.EventManager.Instance.Disposed += new EventHandler(EventManager_Disposed);
            EventManager.EventManager.Instance.Dispose();
            KeyUp -= base.Process_KeyUp;
            // Monopoly working is stopped only when it is on and the current role is operator.
            if (ForMonoWork.Get() && SecuritySettings.CurrentRole == UserRole.Operator)
            {
                ForMonoWork.StopMonopolyWorking();
            }
            SecuritySettings.OnRoleChanged -= SecuritySettings_OnRoleChanged;
        }
        /// <summary>
        /// Ends the close sequence begun in MainForm_FormClosing: the handler detaches itself so it
        /// runs once, then the form disposes itself.
        /// </summary>
        private void EventManager_Disposed(object sender, EventArgs e)
        {
            EventManager.EventManager.Instance.Disposed -= EventManager_Disposed;
            Dispose();
        }
        /// <summary>
        /// Once the window handle exists, it becomes the application's main handle, a
        /// single-instance restore callback is set up to bring this form back from the tray, and
        /// the application and form settings are loaded from the settings database.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            ApplicationEnviroment.MainFormHandle = Handle;

            Peldatro.SingleInstance.ApplicationRestored = () =>
            {
                RestoreFromTray(null, null);
            };

            mainApp.LoadSettings(ConstantApp.SettingsDB);
            mainApp.LoadFormSettings(ConstantApp.SettingsDB);
        }
        #region Player

        /// <summary>
        /// Enters playback mode. Alarm processing is paused, every connection whose status is not
        /// Disconnected is kept in camerasForConnect, all cameras are disconnected asynchronously
        /// and the player form is opened. Any exception is published as a
        /// VideoPlayerExecuteException.
        /// </summary>
        private void btPlayerStart_Click(object sender, EventArgs e)
        {
            try
            {
                AlarmFormController.Pause();
                List<CamConnection> listCon = CamConnectionPool.instance.GetConnectionList();
                camerasForConnect = new List<CamConnection>();
                foreach (CamConnection conn in listCon)
                {
                    if (conn.Status != ConStatus.Disconnected)
                    {
                        camerasForConnect.Add(conn);
                    }
                }
                // The event is reset before the disconnect starts, so PlayerForm_FormClosed blocks
                // until instance_DisconnectStateChanged reports a disconnected state.
                playerDisconnectEvent.Reset();
                CamConnectionPool.instance.DisconnectAllAsync();
                CamConnectionPool.instance.DisconnectStateChanged += new Action<bool>(instance_DisconnectStateChanged);
                OpenPlayerForm();
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new VideoPlayerExecuteException(ex));
            }
        }

        /// <summary>
        /// Decides whether the player may be minimised. In shell mode only the explicit
        /// IsEnableMinPlayer right counts. Otherwise any non-operator role may, and an operator
        /// needs the right while ForMonoWork.Get() is false. Example: an operator with the right
        /// while ForMonoWork.Get() returns true gets false.
        /// </summary>
        private bool GetRuleAccessPlayerMinEnabled()
        {
            if (SecuritySettings.IsShellMode)
            {
                return SecuritySettings.GetRight(UserFunctions.IsEnableMinPlayer); //доступна только в явном виде
            }
            else
            {
                return (SecuritySettings.CurrentRole != UserRole.Operator ||
                        (!ForMonoWork.Get() && SecuritySettings.GetRight(UserFunctions.IsEnableMinPlayer)));
                //административная роль включает воспроизведение в правах неявно
            }
        }

        /// <summary>
        /// Non-operator roles always get player settings; operators get them only with the
        /// ConfigurePlay right.
        /// </summary>
        private bool GetRuleAccessEnablePlayerOption()
        {
            return (SecuritySettings.CurrentRole != UserRole.Operator ||
                        SecuritySettings.GetRight(UserFunctions.ConfigurePlay));
        }

        /// <summary>
        /// Builds one of two players, chosen by Settings.IsMultiplayerMode: the multi-camera
        /// player, given the cameras ViewManager offers for playback, or the month-grid file
        /// player. Both get the audio render device and the two permission flags worked out above.
        /// </summary>
        private void OpenPlayerForm()
        {
            try
            {
                if (Settings.instance.IsMultiplayerMode)
                {
                    playerForm = new Peldatro.IPVisorMultiplayer.MultiPlayerForm(ViewManager.instance.GetCamerasForPlayback())
                    {
                        AudioRenderDevice = AudioDeviceManager.RenderDevice,
                        IsMinimizeEnabled = GetRuleAccessPlayerMinEnabled(),
                        IsSettingsEnable = GetRuleAccessEnablePlayerOption()
                    };
                }
                else
                {
                    playerForm = new Peldatro.FilePlayerEx.MonthGridPlayerForm
                    {
                        AudioRenderDevice = AudioDeviceManager.RenderDevice,
                        IsMinimizeEnabled = GetRuleAccessPlayerMinEnabled(),
                        IsSettingsEnable = GetRuleAccessEnablePlayerOption()
                    };
                }
                // Audio for the selected camera is switched off in the view before the main form
                // hides.
                ViewManager.instance.SetAudioState(SelectedCamera, false);
                this.Hide();
                // While the player is open, its handle is the application's main handle;
                // PlayerForm_FormClosed switches it back to this form.
                ApplicationEnviroment.MainFormHandle = playerForm.Handle;
                playerForm.StartPosition = FormStartPosition.CenterParent;

                // Closing the player runs PlayerForm_FormClosed, which brings this form back.
                playerForm.FormClosed += new FormClosedEventHandler(this.PlayerForm_FormClosed);
                playerForm.Show(this);
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new VideoPlayerExecuteException(ex));
            }
        }
        /// <summary>
        /// Signals playerDisconnectEvent only when the state is disconnected; a true value leaves
        /// the event as it was.
        /// </summary>
        void instance_DisconnectStateChanged(bool isConnected)
        {
            if (!isConnected)
            {
                playerDisconnectEvent.Set();
            }
        }

        /// <summary>
        /// Restores the main form when the player closes. The handler is detached and the reference
        /// dropped, then a worker task waits for the disconnect signal, so camera monitoring is
        /// restored only after the earlier disconnect of all cameras has finished, and the UI
        /// thread does not block. Alarm processing resumes and the form is shown in finally, even
        /// when an exception is published.
        /// </summary>
        private void PlayerForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            ApplicationEnviroment.MainFormHandle = Handle;
            try
            {
                playerForm.FormClosed -= new FormClosedEventHandler(this.PlayerForm_FormClosed);
                playerForm = null;
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        playerDisconnectEvent.WaitOne();
                        ViewManager.instance.SetCameraMonitorSettings(true, true);
                        // The event is set again after the wait, which leaves it signalled for any
                        // later wait on it.
                        playerDisconnectEvent.Set();
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(ex);
                    }
                });

            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
            finally
            {
                AlarmFormController.Resume();

                this.Show();
            }
        }
        #endregion
        /// <summary>
        /// Runs before the selected camera changes and may veto the change. When the recording
        /// context is enabled and the old camera is a different, connected camera with talk on, the
        /// user is asked to confirm. Answering No sets Cancel and returns, so no handlers or audio
        /// are touched.
        /// </summary>
        private void ViewManager_SelectedCameraChanged(IAMCamera oldCam, IAMCamera newCam, CancelEventArgs args)
        {
            if (RecordServiceContext.Instance.IsContextEnabled && oldCam != null && newCam != null && oldCam.status == ConStatus.Connected && oldCam.IsTalkOn && oldCam != newCam)
            {
                var message = string.Format(MainAppMessages.SelectedCameraChangedMessage, oldCam.CamModel + " (" + oldCam.conString.ToString() + ")");
                if (System.Windows.Forms.MessageBox.Show(this, message, MainAppMessages.Warning, System.Windows.Forms.MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.No)
                {
                    args.Cancel = true;
                    return;
                }
            }

            try
            {
                if (oldCam != null)
                {
                    // Removing with a new delegate instance works because delegate removal matches
                    // on target and method; after this, events from the old camera no longer
                    // update the form.
                    oldCam.CamStatusChanged -= new StatusChanged(SelectedCamera_CamStatusChanged);
                    oldCam.StreamStateChanged -= new StreamStateChangedHandler(SelectedCamera_StreamStateChanged);
                    if (oldCam.Capabilities.IOControllerManagerSupported)
                    {
                        oldCam.IOControllerManager.OutputContactStateChanged -= new EventHandler<OutputContactStateChangedEventArgs>(SelectedCamera_ChangeStateOutputContact);
                    }

                    if (oldCam.IsAudioOn)
                    {
                        try
                        {
                            // Audio is stopped only while the camera is connected and no alarm
                            // popup is on screen; with a popup open, the old camera's audio keeps
                            // running.
                            if (oldCam.status == ConStatus.Connected && AlarmFormController.DisplayFormCount == 0)
                            {
                                oldCam.StopAudio();
                                ViewManager.instance.SetAudioState(oldCam, false);
                                var renderer = AudioDirectRenderer.GetInstance(Handle);
                                if (renderer != null) renderer.Reset();
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionManager.Publish(ex);
                        }
                    }

                    // Stopping talk is queued through deviceAction for the old camera rather than
                    // run here. The lambda checks IsTalkOn, the connection state and the popup
                    // count again at the time it runs.
                    deviceAction.AddActionForDevice(oldCam, () =>
                        {
                            if (oldCam.IsTalkOn)
                            {
                                try
                                {
                                    if (oldCam.status == ConStatus.Connected && AlarmFormController.DisplayFormCount == 0)
                                    {
                                        oldCam.StopOutAudio();

                                        // Duplex recording is stopped only when the recording
                                        // context is enabled, and before the view's audio state is
                                        // cleared.
                                        if (RecordServiceContext.Instance.IsContextEnabled)
                                        {
                                            DuplexAudioRecordingController.StopDuplexAudioRecording(oldCam);
                                        }

                                        ViewManager.instance.SetAudioState(oldCam, false);
                                        var renderer = AudioDirectRenderer.GetInstance(this.Handle);
                                        if (renderer != null) renderer.Reset();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ExceptionManager.Publish(ex);
                                }
                            }
                        });
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
            // The new camera gets the same three handlers. Audio and buttons are then refreshed
            // even when newCam is null, so the form reflects having no selection.
            try
            {
                if (newCam != null)
                {
                    newCam.CamStatusChanged += new StatusChanged(SelectedCamera_CamStatusChanged);
                    newCam.StreamStateChanged += new StreamStateChangedHandler(SelectedCamera_StreamStateChanged);
                    if (newCam.Capabilities.IOControllerManagerSupported)
                    {
                        newCam.IOControllerManager.OutputContactStateChanged += new EventHandler<OutputContactStateChangedEventArgs>(SelectedCamera_ChangeStateOutputContact);
                    }
                }

                RegulateAudioForDevice(newCam);
                RegulateFormButtons(newCam);

                // An open preset form is switched to the new camera, which may be null.
                if (setPresetForm != null)
                {
                    setPresetForm.Camera = newCam;
                }

                // The brush and lamp buttons mirror the new camera's state, or are released when
                // there is no camera or its model is empty.
                if (newCam != null && !newCam.IsCamModelEmpty)
                {
                    btPTZBrushOn.Pressed = newCam.Brush;
                    btPTZlampOn.Pressed = newCam.Lamp;
                }
                else
                {
                    btPTZBrushOn.Pressed = false;
                    btPTZlampOn.Pressed = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Sets the PTZ, preset, tour, focus, zoom and accessory controls for a camera; everything
        /// is disabled unless it is connected. For a connected camera each control needs its
        /// capability, and operators also need rights: EditCamSettings gates preset setup and the
        /// tour button, and IsEnablePTZControl gates movement, accessories and preset buttons. ePTZ
        /// cameras get neither preset setup nor tours. Example: an operator with the PTZ right but
        /// not EditCamSettings, on a tilt camera, gets pan-tilt enabled and preset setup and tour
        /// disabled.
        /// </summary>
        private void CheckControlsGroops(IAMCamera cam)
        {
            if (cam != null && cam.status == ConStatus.Connected)
            {
                CheckCameraPTZButtons(cam);
                bool isControlRight = true;
                bool isPresetRight = true;

                if (SecuritySettings.CurrentRole == UserRole.Operator)
                {
                    isControlRight = SecuritySettings.GetRight(UserFunctions.EditCamSettings);
                    isPresetRight = SecuritySettings.GetRight(UserFunctions.IsEnablePTZControl);
                }

                EnablePresetSetupControls(cam.isTiltSupported && isControlRight && !cam.isEPTZSupported);
                btTourStartStop.Enabled = cam.isTiltSupported && !GroupTourStarted && isControlRight && !cam.isEPTZSupported;
                EnableFocusControls(cam.isFocusSupported && isPresetRight);
                // Auto-focus visibility follows the capability alone, whatever the role, and is
                // not changed when the camera is not connected.
                AutoFocusMenuItem.Visible = cam.isAutoFocusSupported;
                EnableZoomControls(cam.isZoomSupported && isPresetRight);
                EnablePanTiltControls(cam.isTiltSupported && isPresetRight);
                EnableBrushControls(cam.isBrushSupported && isPresetRight);
                EnableLampControls(cam.isLampSupported && isPresetRight);
                EnableWasherControls(cam.WasherConfiguration != null && isPresetRight);
                // CheckCameraPTZButtons may have enabled some preset buttons; without the PTZ
                // right they are all disabled again.
                if (!isPresetRight)
                {
                    EnablePresetButtons(false);
                }
            }
            else
            {
                EnablePresetButtons(false);
                btTourStartStop.Enabled = false;
                EnablePresetSetupControls(false);
                EnableFocusControls(false);
                EnableZoomControls(false);
                EnablePanTiltControls(false);
                EnableBrushControls(false);
                EnableLampControls(false);
                EnableWasherControls(false);
            }
            SetTourButtonState(cam);
        }

        /// <summary>
        /// Reacts only to status changes of the selected camera and ignores ConnectionError. With
        /// talk on, outgoing audio is switched on again asynchronously if it dropped while the
        /// camera is connected, and duplex recording starts on Connected and stops on any other
        /// status. The buttons are refreshed afterwards.
        /// </summary>
        private void SelectedCamera_CamStatusChanged(object sender, object status)
        {
            var cam = sender as IAMCamera;

            if (cam == null || cam != SelectedCamera || (ConStatus)status == ConStatus.ConnectionError) return;
            if (cam.IsTalkOn)
            {
                if (cam.IsTalkEnabled == false && cam.status == ConStatus.Connected)
                {
                    OutAudioOnAsync(cam);
                }

                if ((ConStatus)status == ConStatus.Connected)
                {
                    DuplexAudioRecordingController.StartDuplexAudioRecording(cam);
                }
                else
                {
                    DuplexAudioRecordingController.StopDuplexAudioRecording(cam);
                }
            }
            RegulateFormButtons(cam);
        }

        private void SelectedCamera_StreamStateChanged(IAMCamera camera, StreamState state)
        {
            // The Starting state does not change audio handling and is skipped.
            if (camera == null || state == StreamState.Starting)
                return;

            RegulateAudioForDevice(camera);
        }

        /// <summary>
        /// Updates the output-contact button for the selected camera. When raised off the UI thread
        /// it calls itself again through Invoke, passing e.Device as the sender. An
        /// ObjectDisposedException from Invoke during shutdown is ignored.
        /// </summary>
        private void SelectedCamera_ChangeStateOutputContact(object sender, OutputContactStateChangedEventArgs e)
        {
            if (this.IsDisposed || this.Disposing)
            {
                return;
            }
            if (this.InvokeRequired)
            {
                try
                {
                    this.Invoke(new Action<object, OutputContactStateChangedEventArgs>(SelectedCamera_ChangeStateOutputContact), e.Device, e);
                }
                catch (ObjectDisposedException)
                {
                }
                return;
            }
            var device = e.Device;

            // Only contacts of the device whose connection string matches the selected camera's
            // are shown.
            if (device == null || device.conString != SelectedCamera.conString)
            {
                return;
            }
            // The button is found by its Tag holding the contact number; when none matches, null
            // is passed on.
            var button = GetOutputContactButtons()
                .FirstOrDefault(item => Convert.ToInt32(item.Tag) == e.NumberContact);

            SetStateOutputContactButtons(device, button);
        }

        /// <summary>
        /// Disables every preset button, then enables btPositionN for each number the camera's PTZ
        /// controller reports as available. Numbers with no control of that name are skipped. An
        /// exception is published and leaves the remaining buttons disabled.
        /// </summary>
        private void CheckCameraPTZButtons(IAMCamera newCam)
        {
            EnablePresetButtons(false);

            try
            {
                SetTourButtonState(newCam);

                foreach (int number in newCam.PtzController.GetAvalibleButtonForCamera(newCam))
                {
                    Control irBtn = PresetLayoutPanel.Controls["btPosition" + number.ToString()];
                    if (irBtn != null) irBtn.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Makes ffdshow decode H.264 by setting the h264 DWORD to 1 under the current user's
        /// ffdshow key. Nothing is written when the key is missing or the value is already 1, and
        /// the key is reopened for writing only when a write is needed. Failures while reading or
        /// writing are published; a failure while opening the key is swallowed.
        /// </summary>
        private void EnableFFDShowH264Key()
        {
            try
            {
                Microsoft.Win32.RegistryKey ffKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\\GNU\\ffdshow\\", false);
                if (ffKey != null)
                {
                    try
                    {
                        var names = ffKey.GetValueNames();
                        foreach (string v in names)
                        {
                            if (v == "h264" && (int)ffKey.GetValue(v) == 1)
                            {
                                return;
                            }
                        }
                        ffKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\\GNU\\ffdshow\\", true);
                        ffKey.SetValue("h264", 1, Microsoft.Win32.RegistryValueKind.DWord);
                    }
                    catch (Exception exf)
                    {
                        ExceptionManager.Publish(new FFDShowConfigureException(exf));
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Turns on ffdshow post-processing by writing isPostProc as 1 under its default key. Any
        /// failure, including a missing key, is ignored without being published.
        /// </summary>
        private void EnableFFDShowPostProcessing()
        {
            try
            {
                Microsoft.Win32.RegistryKey ffKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\\GNU\\ffdshow\\default\\", true);
                if (ffKey != null)
                {
                    try
                    {
                        ffKey.SetValue("isPostProc", 1);
                    }
                    catch { }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The setting is updated immediately. For a BS-series camera the speed is sent to that
        /// camera after a delay, even if another camera is selected by then, and the movement
        /// buttons stay disabled until it has been sent, or until the delay ends with the slider
        /// back at the speed last sent.
        /// </summary>
        private void PTZSpeed_ValueChanged(object sender, EventArgs e)
        {
            var setting = Settings.instance;
            // An unchanged value does nothing, so giving the control the speed already stored
            // schedules no send.
            if (setting.PTZSpeed != PTZSpeed.Value)
            {
                setting.PTZSpeed = PTZSpeed.Value;

                var bsCamera = SelectedCamera as Peldatro.BSSeries.Camera;
                if (bsCamera != null)
                {
                    SyncPtzSpeedCamera = bsCamera;
                    SetSyncPtzSpeedTimer.Enabled = true;
                    SetEnabledOnSetSyncPtzSpeed(false);
                }
            }
        }

        /// <summary>
        /// Moves the speed control to newValue only when it differs. The resulting ValueChanged
        /// stores the value as the setting and, when a BS-series camera is selected, schedules a
        /// send.
        /// </summary>
        private void SyncPtzSpeed(int newValue)
        {
            if (this.PTZSpeed.Value != newValue)
            {
                this.PTZSpeed.Value = newValue;
            }
        }

        /// <summary> the BS-series camera whose speed changed, which the timer's tick sends it to </summary>
        Peldatro.BSSeries.Camera SyncPtzSpeedCamera = null;

        /// <summary>
        /// Created on first use with a 3000 ms interval, so the tick comes three seconds after the
        /// timer is enabled.
        /// </summary>
        System.Windows.Forms.Timer _SetSyncPtzSpeedTimer = null;
        System.Windows.Forms.Timer SetSyncPtzSpeedTimer
        {
            get
            {
                if (_SetSyncPtzSpeedTimer == null)
                {
                    _SetSyncPtzSpeedTimer = new System.Windows.Forms.Timer();
                    _SetSyncPtzSpeedTimer.Interval = 3000;
                    _SetSyncPtzSpeedTimer.Tick += _SetSyncPtzSpeedTimer_Tick;
                }

                return _SetSyncPtzSpeedTimer;
            }
        }

        /// <summary>
        /// On a tick, the speed is sent only when the control differs from LastPTZSpeedValue, the
        /// speed last sent, which is then updated. Example: last sent 5, moved to 7 and back to 5
        /// within the interval; the tick sees 5 equal to 5 and sends nothing.
        /// </summary>
        private void _SetSyncPtzSpeedTimer_Tick(object sender, EventArgs e)
        {
            if (this.PTZSpeed.Value != LastPTZSpeedValue)
            {
                this.SetSyncPtzSpeedTimer.Enabled = false;
                SetSyncPtzSpeed();
                LastPTZSpeedValue = PTZSpeed.Value;
            }
            else
            {
                // The slider is back at the speed last sent: nothing is sent, the timer stops
                // and the movement buttons come back.
                this.SetSyncPtzSpeedTimer.Enabled = false;
                SetEnabledOnSetSyncPtzSpeed(true);
            }
        }

        /// <summary>
        /// Sends the control's value as both speed arguments to the BS-series PTZ controller of
        /// SyncPtzSpeedCamera. The call is synchronous, so a wait cursor shows and the control is
        /// disabled meanwhile; then the movement buttons come back and the cursor is restored.
        /// ptzCtrl is cast to the BS-series PTZ type, so the stored camera must have one.
        /// </summary>
        private void SetSyncPtzSpeed()
        {
            var cursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            PTZSpeed.Enabled = false;

            ((Peldatro.BSSeries.PTZ)SyncPtzSpeedCamera.ptzCtrl).SetSpeed(PTZSpeed.Value, PTZSpeed.Value);

            SetEnabledOnSetSyncPtzSpeed(true);
            PTZSpeed.Enabled = true;

            Cursor.Current = cursor;
        }

        /// <summary>
        /// Switches the direction, plus/minus, focus, brush, lamp and washer buttons together while
        /// a BS-series speed send is pending.
        /// </summary>
        private void SetEnabledOnSetSyncPtzSpeed(bool enabled)
        {            
            PTZ_down.Enabled = enabled;
            PTZ_up.Enabled = enabled;
            PTZ_left.Enabled = enabled;
            PTZ_right.Enabled = enabled;
            btPTZPlus.Enabled = enabled;
            btPTZMinus.Enabled = enabled;
            btPTZFocus.Enabled = enabled;
            btPTZBrushOn.Enabled = enabled;
            btPTZlampOn.Enabled = enabled;
            btStartWasher.Enabled = enabled;
        }

        /// <summary>
        /// The button is disabled while authentication runs, so it cannot start a second one; after
        /// a successful authentication, monopoly working is checked again.
        /// </summary>
        private void btSecure_Click(object sender, EventArgs e)
        {
            btSecure.Enabled = false;
            if (SecuritySettings.AuthenticationMainForm(true))
            {
                ForMonoWork.CheckMonopolyWorking();
            }
            btSecure.Enabled = true;
        }

        private void btnStartTestPTZ_Click(object sender, EventArgs e)
        {
        }

        private void btnStopTestPTZ_Click(object sender, EventArgs e)
        {
        }

        private void btnPeriscope_Click(object sender, EventArgs e)
        {
        }

        private void btPTZBrushOn_Click(object sender, EventArgs e)
        {
            PTZBrushManager();
        }
        /// <summary>
        /// The joystick path toggles the brush button first and then applies it, so the button and
        /// the camera stay in step.
        /// </summary>
        public void PTZBrushOn_Joystick()
        {
            this.btPTZBrushOn.Pressed = !this.btPTZBrushOn.Pressed;
            PTZBrushManager();
        }
        /// <summary>
        /// Applies the brush button state to the selected camera and does nothing when there is no
        /// camera or no PTZ controller. When the camera auto-stops its brush, both the camera and
        /// the button are set back to off straight after switching on.
        /// </summary>
        private void PTZBrushManager()
        {
            try
            {
                if (SelectedCamera == null || SelectedCamera.ptzCtrl == null)
                {
                    return;
                }
                SelectedCamera.Brush = btPTZBrushOn.Pressed;
                if (SelectedCamera.IsAutoStopPTZBrush) SelectedCamera.Brush = btPTZBrushOn.Pressed = false;

            }
            catch (Exception ex)
            {                
                ExceptionManager.Publish(ex);
            }
        }

        private void btPTZlampOn_Click(object sender, EventArgs e)
        {
            PTZLampManager();
        }
        /// <summary>
        /// The joystick path toggles the lamp button first and then applies it, as with the brush.
        /// </summary>
        public void btPTZlampOn_Joystick()
        {
            this.btPTZlampOn.Pressed = !this.btPTZlampOn.Pressed;
            PTZLampManager();
        }

        /// <summary>
        /// Applies the lamp button state to the selected camera, with the same camera and
        /// PTZ-controller check as the brush.
        /// </summary>
        private void PTZLampManager()
        {
            try
            {
                if (SelectedCamera == null || SelectedCamera.ptzCtrl == null)
                {
                    return;
                }

                SelectedCamera.Lamp = btPTZlampOn.Pressed;
            }
            catch (Exception ex)
            {                
                ExceptionManager.Publish(ex);
            }
        }

        private void btStartWasher_Click(object sender, EventArgs e)
        {
            StartWasher();
        }

        /// <summary>
        /// Starts a wash on a worker task for the camera selected at call time, held in camTask so
        /// a later selection does not redirect the running wash. The steps are: brush off, move to
        /// the washer preset, then run washer and brush. A camera without a washer configuration
        /// does nothing, and exceptions are published.
        /// </summary>
        public void StartWasher()
        {
            try
            {
                if (SelectedCamera == null || SelectedCamera.ptzCtrl == null)
                {
                    return;
                }
                var camTask = this.SelectedCamera;
                Task.Run(async () =>
                {
                    try
                    {
                        if (camTask.WasherConfiguration == null)
                        {
                            return;
                        }
                        camTask.Brush = false;
                        camTask.ptzCtrl.GoToPreset(camTask.WasherConfiguration.NumP);
                        camTask.StartWasherAndBrush();
                    }
                    catch (ThreadAbortException)
                    {
                        Thread.ResetAbort();
                        camTask.Brush = false;
                        if (camTask.Capabilities.IOControllerManagerSupported)
                        {
                            await camTask.IOControllerManager.TriggerOutputAsync(false, 0, 0, 0);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Keeps the right panel in proportion: the preset grid, tableLayoutPanel3 and the PTZ
        /// group are made square, tableLayoutPanel4 a third as high as it is wide, the logo height
        /// follows its width by an OEM-dependent factor, and the clock is a square. Heights are
        /// assigned only when they differ.
        /// </summary>
        private void ToolPanelRight_SizeChanged(object sender, EventArgs e)
        {
            //Правая панель управления камерой
            if (PresetLayoutPanel.Height != PresetLayoutPanel.Width)
            {
                PresetLayoutPanel.Height = PresetLayoutPanel.Width;
            }
            //Управление PTZ
            if (tableLayoutPanel3.Height != tableLayoutPanel3.Width)
            {
                tableLayoutPanel3.Height = tableLayoutPanel3.Width;
            }
            // Integer division: a width of 100 gives a height of 33.
            int newHeight4 = tableLayoutPanel4.Width / 3;

            if (tableLayoutPanel4.Height != newHeight4)
            {
                tableLayoutPanel4.Height = newHeight4;
            }
            if (PTZGroupLayoutPanel5.Height != PTZGroupLayoutPanel5.Width)
            {
                PTZGroupLayoutPanel5.Height = PTZGroupLayoutPanel5.Width;
            }


            //ЛОГО
            if (OEMResources.Items.OemVersion == OEMResources.VersionItems.BasicVersion ||
                OEMResources.Items.OemVersion == OEMResources.VersionItems.ProfessionalVersion ||
                OEMResources.Items.OemVersion == OEMResources.VersionItems.Selbevo ||
                OEMResources.Items.OemVersion == OEMResources.VersionItems.BAE)
            {
                // Example: a logo 200 wide gets 200 × 0.2846 = 56.92, rounded to 57.
                pLogo.Height = (int)Math.Round((pLogo.Width * 0.2846), 0);
            }
            else if (OEMResources.Items.OemVersion == OEMResources.VersionItems.COMMEND2)
            {
                // The same base factor times 1.4: a width of 200 gives 79.688, rounded to 80.
                pLogo.Height = (int)Math.Round((pLogo.Width * 0.2846 * 1.4), 0);
            }
            else
            {
                // Every other OEM version uses twice the base factor: a width of 200 gives 113.84,
                // rounded to 114.
                pLogo.Height = (int)Math.Round((pLogo.Width * 0.2846 * 2), 0);
            }

            //часы
            int clockSize = (int)Math.Round(ToolPanelRight.Width - 10.0, 0);
            // Example: a panel 150 wide gives a 140 × 140 clock.
            clockPanel.Size = new Size(clockSize, clockSize);
        }
    }
}
