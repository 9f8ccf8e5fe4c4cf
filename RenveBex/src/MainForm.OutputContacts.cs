/*
 * Handles the main form's output-contact (door) buttons and keeps the audio, talk and
 * intercom-talk buttons in step with the selected camera. A contact button click runs through
 * optional confirmation and an optional check for "keep doors open" settings. The contact is then
 * triggered on the device and outgoing audio is stopped. The Regulate* methods set visibility
 * first, then enablement and then clamp state and images. The Set* helpers move themselves onto
 * the UI thread with Invoke and take regulateLock, so they can be called from async continuations
 * that resumed on a pool thread.
 */
#region .NET Directives
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
#endregion
#region Jvm Directives
using System.Runtime.InteropServices;
using System.Linq;
#endregion
#region Custom Directives
using Peldatro;
using RenveBex;
using RenveBex.Common;
using Peldatro.AudioVideoFormats;
using Peldatro.FilePlayer;
using System.Data;
using Peldatro.UIGroupProfileManager;
using Peldatro.BSeries;
using Peldatro.JoystickManagement;
using Peldatro.ApplicationEnviroment;
using Peldatro.ViewManager;
using Peldatro.DeviceSettings;
using Peldatro.NetworkDeviceInfo;
using Peldatro.Camera;
using OEMResources;
using Peldatro.FFmpegWrapper;
using Peldatro.ExceptionHandling;
using Peldatro.HotKeysManagement.WinFormsSupport;
using EventManager;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using VisualComponents;
using Messages = Peldatro.Camera.Messages;
#endregion

namespace RenveBex
{
    public partial class MainForm : KeyPreviewForm
    {
        #region Обработка событий нажатия кнопок
        /// <summary>
        /// Click handler shared by the output-contact buttons; the button's Tag holds the contact
        /// number it drives. It does nothing unless the selected camera is connected. The device is
        /// only contacted after any confirmation and keep-open checks succeed.
        /// </summary>
        private async void btOutputContact_Click(object sender, EventArgs e)
        {
            var selectedButton = sender as BitmapButtonEx;
            if (selectedButton == null)
                return;
            var device = SelectedCamera;
            if (device == null || device.status != ConStatus.Connected)
                return;

            // Convert.ToInt32 accepts the Tag whether it was stored as an int or a numeric string;
            // a null Tag gives 0.
            int numberContact = Convert.ToInt32(selectedButton.Tag);
            // Looks up the program for this contact. If several have the same number, the first
            // one is used.
            var outputContactProgram = device.OutputContactProgramList.FirstOrDefault(item => item.NumberContact == numberContact);
            if (outputContactProgram == null)
            {
                // No program for this contact: the button is unclamped if it is clamped, and the
                // device is not contacted.
                if (selectedButton.IsClamped)
                    selectedButton.SwitchClamped();
                return;
            }

            if (outputContactProgram.ConfirmClosure)
            {
                string question = outputContactProgram.Closure ? Messages.RequestConfirmCloseOutputContact : Messages.RequestConfirmOpenOutputContact;
                // Answering No flips the clamp state once and stops without contacting the device.
                if (MessageBox.Show(this, question, Messages.QuestionTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    selectedButton.SwitchClamped();
                    return;
                }
            }

            // A closed contact on a device with a multiuser intercom manager or an IO controller
            // manager may be held by a keep-open setting, so that is checked first. In every other
            // case the trigger is sent directly.
            if (outputContactProgram.Closure)
            {
                if (device.Capabilities.Intercom.MultiuserIntercomOptionsManagerSupported || device.Capabilities.IOControllerManagerSupported)
                {
                    await DisableKeepDoorsOpenAsync(selectedButton, device, numberContact, outputContactProgram);
                }
                else await CloseOutputContactAsync(device, selectedButton, numberContact);
            }
            else await CloseOutputContactAsync(device, selectedButton, numberContact);
        }

        /// <summary>
        /// Clears a keep-open setting that holds the door, then decides what to do with the button.
        /// The helper result decides the outcome. False means nothing held the door, so the contact
        /// is triggered. True means the setting was cleared and nothing else is sent. Null means
        /// the user declined, so the clamp is flipped.
        /// </summary>
        private async Task DisableKeepDoorsOpenAsync(BitmapButtonEx control, IAMCamera device, int numberContact, IOutputContactProgram outputContactProgram)
        {
            bool? result = null;
            try
            {
                // The caller only comes here when Closure is true and one capability is present,
                // so one of these two branches always runs. The multiuser manager takes priority
                // over the IO controller.
                if (device.Capabilities.Intercom.MultiuserIntercomOptionsManagerSupported && outputContactProgram.Closure)
                {
                    result = await DisableMultiuserIntercomKeepDoorsOpenAsync(device, numberContact);
                }
                else if (device.Capabilities.IOControllerManagerSupported && outputContactProgram.Closure)
                {
                    result = await DisableSingleUserIntercomKeepDoorsOpenAsync(device, numberContact);
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading or writing settings is published, and the method
                // returns without touching the button or triggering the contact.
                ExceptionManager.Publish(new DisableKeepDoorsOpenException(device.conString, numberContact, ex));
                return;
            }

            if (result.HasValue && result.Value == false)
            {
                await CloseOutputContactAsync(device, control, numberContact);
            }
            else if (!result.HasValue)
            {
                control.SwitchClamped();
            }
        }

        /// <summary>
        /// Returns false when neither the global keep-doors-open flag nor this door's flag is set.
        /// Returns null if the user declines to clear them. Returns true after writing the change
        /// and refreshing the camera's IO parameters.
        /// </summary>
        private async Task<bool?> DisableMultiuserIntercomKeepDoorsOpenAsync(IAMCamera device, int doorNumber)
        {
            var intercomManager = device.Intercom.MultiuserIntercomOptionsManager;
            MultiuserIntercomOptions options = intercomManager.GetMultiuserIntercomOptions();
            bool isKeepDoorsOpenEnabled = (options.IsKeepDoorsOpenEnabled != null && options.IsKeepDoorsOpenEnabled == true);
            // KeepDoorsOpen is indexed directly by the door number. For example, door 1 reads
            // KeepDoorsOpen[1].
            bool isKeepOpenEnabled = (options.KeepDoorsOpen != null && options.KeepDoorsOpen[doorNumber]);
            if (isKeepDoorsOpenEnabled || isKeepOpenEnabled)
            {
                string message = string.Format(Messages.DisableKeepDoorsOpenQuestion, Messages.DoorsSettingsPathMultiuser);
                if (MessageBox.Show(this, message, Messages.QuestionTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // When the global flag is on, only that flag is cleared and a per-door flag
                    // stays as it was. The per-door flag is cleared only when the global one was
                    // off.
                    if (isKeepDoorsOpenEnabled)
                    {
                        options.IsKeepDoorsOpenEnabled = false;
                    }
                    else if (isKeepOpenEnabled)
                    {
                        options.KeepDoorsOpen[doorNumber] = false;
                    }
                    intercomManager.SetMultiuserIntercomOptions(options);
                    // This path assumes the device is a B900Cam. After the options are saved, the
                    // first IO controller settings are read back and passed to UpdateParams so the
                    // device's cached parameters match.
                    var b900Cam = (B900Cam)device;
                    var ioController = await b900Cam.IOControllerManager.GetIOControllerSettingsAsync(default).ConfigureAwait(false);
                    b900Cam.UpdateParams(ioController.FirstOrDefault());
                    return true;
                }
                return null;
            }
            return false;
        }

        /// <summary>
        /// Same result contract as the multiuser variant, driven by the KeepTriggered flag of the
        /// first IO controller's output whose Index equals the door number. A missing controller, a
        /// missing output, or a KeepTriggered that is null or false all give false.
        /// </summary>
        private async Task<bool?> DisableSingleUserIntercomKeepDoorsOpenAsync(IAMCamera device, int doorNumber)
        {
            var ioControllerSettings = (await device.IOControllerManager.GetIOControllerSettingsAsync(default)).FirstOrDefault();
            if (ioControllerSettings != null && ioControllerSettings.Outputs.Any(oc => oc.Index == doorNumber))
            {
                bool? isKeepTriggered = ioControllerSettings.Outputs.First(oc => oc.Index == doorNumber).KeepTriggered;
                if (isKeepTriggered != null && isKeepTriggered == true)
                {
                    string message = string.Format(Messages.DisableKeepDoorsOpenQuestion, Messages.DoorsSettingsPathSingleuser);
                    if (MessageBox.Show(this, message, Messages.QuestionTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // On confirmation, KeepClosed is cleared on every output-contact program
                        // that has a value, and KeepTriggered on every controller output that has
                        // a value, not only on the chosen door.
                        device.OutputContactProgramList.Where(c => c.KeepClosed != null).ForAll(c => c.KeepClosed = false);
                        ioControllerSettings.Outputs.Where(c => c.KeepTriggered != null).ForAll(c => c.KeepTriggered = false);
                        await device.IOControllerManager.SetIOControllerSettingsAsync(ioControllerSettings, default).ConfigureAwait(false);
                        // The refresh of cached parameters runs only for B900Cam devices. The
                        // result is true either way.
                        var b900Cam = device as B900Cam;
                        if (b900Cam != null)
                        {
                            var ioController = await b900Cam.IOControllerManager.GetIOControllerSettingsAsync(default).ConfigureAwait(false);
                            b900Cam.UpdateParams(ioController.FirstOrDefault());
                        }
                        return true;
                    }
                    return null;
                }
            }
            return false;
        }

        /// <summary>
        /// Triggers the output on the device, then ends outgoing audio and raises an audio-record
        /// event to the record service. Clamping is switched off first so the button cannot be
        /// toggled while the request runs. Failures are reported and swallowed, so the audio and
        /// record steps below run after a failed trigger too.
        /// </summary>
        private async Task CloseOutputContactAsync(IAMCamera device, BitmapButtonEx button, int numberContact)
        {
            button.ClampEnabled = false;
            try
            {
                try
                {
                    if (device.Capabilities.IOControllerManagerSupported)
                    {
                        // The trigger is only sent when the IO controller manager is supported.
                        // Otherwise nothing is sent, but the talk and audio steps still run.
                        await device.IOControllerManager.TriggerOutputAsync(true, numberContact).ConfigureAwait(false);
                    }
                }
                catch (Exception ex) when (ex.CheckInnerException(e => e is SettingNotEnabledException))
                {
                    var settingException = ex.GetExceptionFromStack(e =>
                        e is SettingNotEnabledException) as SettingNotEnabledException;
                    string settingName = settingException.SettingName;
                    MessageBox.Show(
                        string.Format(Messages.ToOpenDoorEnableSetting, settingName),
                        Messages.WarningTitle,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning
                    );
                }
                // IsTalkOn is set from IsTalkEnabled. The audio buttons are refreshed only when
                // this device is the selected one, because they show the selected camera.
                device.IsTalkOn = device.IsTalkEnabled;
                if (device == SelectedCamera)
                    RegulateAudioFormButtons(device);
            }
            catch (Exception ex)
            {
                if (ex is CloseOutputContactException)
                {
                    string deviceName = device.DeviceName;
                    // The door number appears in the message only when the device has more than
                    // one program. For example, contact 0 out of three programs gives "1", and a
                    // single program gives an empty string.
                    string doorNumber = device.OutputContactProgramList.Length > 1 ? (numberContact + 1).ToString() : "";
                    var outputContactProgram = device.OutputContactProgramList.FirstOrDefault(item => item.NumberContact == numberContact);
                    // The wording follows the program's current Closure value; a second lookup by
                    // contact number finds that program again.
                    string message = string.Format(outputContactProgram.Closure ? Messages.FailedToCloseOutputContact : Messages.FailedToOpenOutputContact, doorNumber, deviceName);
                    MessageBox.Show(message, MainAppMessages.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                ExceptionManager.Publish(ex);
            }

            // Stops the camera's OutAudio signal action whether or not the trigger succeeded.
            EventManager.EventManager.Instance.StopActionForCamera(device, SignalActionType.OutAudio);

            if (ControlInterface.RecordServiceContext.Instance.IsContextEnabled)
            {
                try
                {
                    // The MAC address is formatted with "-" separators and sent with the
                    // connection string as an AUDIO_RECORD external event.
                    var args = new ControlInterface.ExternalEventArgs(MACAddress.MacAddressToString(device.MacAddress, "-"), ExternalEventType.AUDIO_RECORD, null, device.conString);
                    ControlInterface.RecordServiceContext.Instance.ServiceConfig.OnExternalEventRaise(args);
                }
                catch (ThreadAbortException) { }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new StartAudioRecordException(ex));
                }
            }
            else
            {
                // With the record context off, only a RecordServiceNotConnectException is
                // published; the method does not stop.
                ExceptionManager.Publish(new RecordServiceNotConnectException());
            }

            // Not awaited, so this method can complete before outgoing audio has finished
            // switching off. The flag is true when audio is disabled or talk is enabled.
            OutAudioOffAsync(device, !device.IsAudioEnabled || device.IsTalkEnabled);
        }

        #endregion
        #region Обработка событий Alarm

        /// <summary>
        /// Restarts outgoing audio and incoming audio for a device whose IsTalkOn and IsAudioOn
        /// flags are set. A null device, or a status rejected by CheckCamConnectionStatus, changes
        /// nothing.
        /// </summary>
        private void RegulateAudioForDevice(IAMCamera device)
        {
            if (device == null || !CheckCamConnectionStatus(device.status))
            {
                return;
            }

            if (device.IsTalkOn)
                OutAudioOnAsync(device);
            if (device.IsAudioOn)
                AudioOn(device);
        }
        #endregion
        #region Методы

        #region Регулировка состояний кнопок

        private void RegulateFormButtons(IAMCamera device)
        {
            // While any alarm form is displayed, the audio and output-contact buttons are
            // refreshed as disabled.
            bool displayed = EventManager.AlarmFormController.DisplayFormCount != 0;
            CheckControlsGroops(device);
            RegulateAudioFormButtons(device, displayed);
            RegulateOutputContactButtons(device, displayed);
        }

        private void RegulateOutputContactButtons(IAMCamera device, bool displayed = false)
        {
            // Enablement and clamp state are only updated when the group is visible. A hidden
            // group keeps its previous Enabled and clamp values.
            if (SetVisibleOutputContactButtons(device))
            {
                // device is non-null here, because SetVisibleOutputContactButtons returns false
                // for null.
                SetEnabledOutputContactButtons(!displayed && (device.status == ConStatus.Connected));
                SetStateOutputContactButtons(device);
            }
        }

        /// <summary>
        /// Refreshes the audio, talk and intercom-talk buttons in that order, each passing on the
        /// same alarm-display flag.
        /// </summary>
        private void RegulateAudioFormButtons(IAMCamera device, bool displayed = false)
        {
            RegulateAudioButtons(device, displayed);
            RegulateTalkButtons(device, displayed);
            RegulateIntercomTalkButtons(device, displayed);
        }

        private void RegulateAudioButtons(IAMCamera device, bool displayed = false)
        {
            // Disabled for a null or disconnected device or while an alarm form is shown.
            // SetEnabledAudioButtons adds its own support checks.
            SetEnabledAudioButtons(device, device != null && (device.status == ConStatus.Connected) && !displayed);
            SetStateAudioButtons(device);
        }

        private void RegulateTalkButtons(IAMCamera device, bool displayed = false)
        {
            SetEnabledTalkButtons(device, device != null && (device.status == ConStatus.Connected) && !displayed);
            SetStateTalkButtons(device);
        }

        /// <summary>
        /// Like the output-contact group, enablement and state are only touched when the intercom
        /// talk button is visible, which also guarantees a non-null device.
        /// </summary>
        private void RegulateIntercomTalkButtons(IAMCamera device, bool displayed = false)
        {
            if (SetVisibleIntercomTalkButtons(device))
            {
                SetEnabledIntercomTalkButtons(!displayed && (device.status == ConStatus.Connected));
                SetStateIntercomTalkButtons(device);
            }
        }

        /// <summary>
        /// Decides whether the device supports output-contact buttons at all. Each button is shown
        /// only if a program with its tag's number exists and is Enabled. The return value is the
        /// group-level answer, not whether any single button ended up visible.
        /// </summary>
        private bool SetVisibleOutputContactButtons(IAMCamera device)
        {
            if (IsDisposed || Disposing)
                return false;
            if (InvokeRequired)
            {
                try
                {
                    // Runs the same method on the UI thread and passes its result back. If the
                    // form is disposed during the switch, false is returned.
                    return (bool)Invoke(new Func<IAMCamera, bool>(SetVisibleOutputContactButtons), device);
                }
                catch (ObjectDisposedException)
                {
                    return false;
                }
            }
            else
            {
                lock (regulateLock)
                {
                    // Unsupported, null, or model-less devices hide all three buttons.
                    bool visible = device != null && !device.IsCamModelEmpty && OutputContactButtonSupport(device);
                    var outputContactButtonList = GetOutputContactButtons();
                    for (int i = 0; i < outputContactButtonList.Length; i++)
                    {
                        var outputContactControl = outputContactButtonList[i];
                        if (visible)
                        {
                            // A null OutputContactProgramList hides the button, because the lookup
                            // then gives null.
                            var outputContactProgram = device.OutputContactProgramList?.FirstOrDefault(item => item.NumberContact == Convert.ToInt32(outputContactControl.Tag));
                            outputContactControl.Visible = outputContactProgram != null && outputContactProgram.Enabled;
                        }
                        else
                            outputContactControl.Visible = false;
                    }
                    return visible;
                }
            }
        }

        private bool OutputContactButtonSupport(IAMCamera device)
        {
            // Because && binds tighter than ||, the test is: an intercom, or a B900Cam in the TFR
            // series, or a device whose model matches the listed model name.
            return device.IsIntercom || (device is B900Cam && BCamModels.IsTFRSeries(device.CamModel) || device.CamModel.In("B2530RZQ-LP"));
        }

        private bool SetVisibleIntercomTalkButtons(IAMCamera device)
        {
            if (IsDisposed || Disposing)
                return false;
            if (InvokeRequired)
            {
                try
                {
                    return (bool)Invoke(new Func<IAMCamera, bool>(SetVisibleIntercomTalkButtons), device);
                }
                catch (ObjectDisposedException)
                {
                    return false;
                }
            }
            else
            {
                lock (regulateLock)
                {
                    bool lists = ViewManager.instance.IsMonitorListSwittching(Screen.PrimaryScreen);
                    // The ternary applies to the whole && chain. The button shows only for an
                    // intercom that supports audio and has a model, and that is the selected
                    // camera, or no camera is selected, or the primary screen's monitor list is
                    // switching.
                    bool visible = device != null && (SelectedCamera == null || device == SelectedCamera || lists) && !device.IsCamModelEmpty && device.IsAudioSupported ? device.IsIntercom : false;
                    btIntercomTalk.Visible = visible;
                    return visible;
                }
            }
        }

        /// <summary>
        /// Applies the device's contact states to each of the three buttons through the per-button
        /// overload.
        /// </summary>
        private void SetStateOutputContactButtons(IAMCamera device)
        {
            if (IsDisposed || Disposing)
                return;
            if (InvokeRequired)
            {
                try
                {
                    Invoke(new Action<IAMCamera>(SetStateOutputContactButtons), device);
                }
                catch (ObjectDisposedException) { }
            }
            else
            {
                if (device == null)
                    return;
                foreach (var outputContactControl in GetOutputContactButtons())
                {
                    SetStateOutputContactButtons(device, outputContactControl);
                }
            }
        }

        /// <summary>
        /// Удерживаемый на устройстве контакт (KeepClosed) отпускается только кнопкой
        /// </summary>
        private bool CheckOpenDoorStatus(IAMCamera device, int numberContact)
        {
            // A missing program, or a KeepClosed that is null or false, gives false.
            var outputContactProgram = device.OutputContactProgramList.FirstOrDefault(item => item.NumberContact == numberContact);
            return outputContactProgram != null && outputContactProgram.KeepClosed == true;
        }

        /// <summary>
        /// Makes one button's clamp match its program's Closure flag and sets its images and
        /// tooltip from the program's Type and Title. The clamp is only touched while the button is
        /// Enabled; the images and tooltip are always refreshed.
        /// </summary>
        private void SetStateOutputContactButtons(IAMCamera device, BitmapButtonEx outputContactControl)
        {
            if (IsDisposed || Disposing)
                return;
            if (InvokeRequired)
            {
                try
                {
                    Invoke(new Action<IAMCamera, BitmapButtonEx>(SetStateOutputContactButtons), device, outputContactControl);
                }
                catch (ObjectDisposedException) { }
            }
            else
            {
                if (device == null || outputContactControl == null || outputContactControl.Tag == null)
                    return;

                int numberContact = Convert.ToInt32(outputContactControl.Tag);
                var outputContactProgram = device.OutputContactProgramList?.FirstOrDefault(item =>
                    item.NumberContact == numberContact);
                if (outputContactProgram == null)
                    return;

                lock (regulateLock)
                {
                    if (outputContactControl.Enabled)
                    {
                        outputContactControl.ClampEnabled = true;
                        // A nonzero duration means the device closes the contact for a set time.
                        // The button still clamps to show the closure, but the user may only
                        // release it when KeepClosed holds. For example, a duration of 5, Closure
                        // true and KeepClosed false leaves the button clamped with clamping
                        // locked.
                        if (outputContactProgram.DurationClosureOnDevice != 0)
                        {
                            if (outputContactProgram.Closure)
                            {
                                if (!outputContactControl.IsClamped)
                                    outputContactControl.SwitchClamped();
                                outputContactControl.ClampEnabled = CheckOpenDoorStatus(device, numberContact);
                            }
                            else
                            {
                                if (outputContactControl.IsClamped)
                                    outputContactControl.SwitchClamped();
                            }
                        }
                        else
                        {
                            // With no device-side duration, the clamp simply follows Closure and
                            // ClampEnabled stays true.
                            if (outputContactProgram.Closure)
                            {
                                if (!outputContactControl.IsClamped)
                                    outputContactControl.SwitchClamped();
                            }
                            else
                            {
                                if (outputContactControl.IsClamped)
                                    outputContactControl.SwitchClamped();
                            }
                        }
                    }

                    // The clamped-hover and pressed images both use the Pushed state image for
                    // this contact type.
                    outputContactControl.ImageInactive = GetMainFormResourcesBy(outputContactProgram.Type, BtnState.Inactive);
                    outputContactControl.ImageMouseOver = GetMainFormResourcesBy(outputContactProgram.Type, BtnState.MouseOver);
                    outputContactControl.ImageClampedMouseOver = GetMainFormResourcesBy(outputContactProgram.Type, BtnState.Pushed);
                    outputContactControl.ImageNormal = GetMainFormResourcesBy(outputContactProgram.Type, BtnState.Normal);
                    outputContactControl.ImagePressed = GetMainFormResourcesBy(outputContactProgram.Type, BtnState.Pushed);
                    outputContactControl.Invalidate();
                    _ToolTipForButtons.SetToolTip(outputContactControl, outputContactProgram.Title);
                }
            }
        }

        /// <summary>
        /// Makes the intercom talk button's clamp match the device's outgoing-audio state. Enabling
        /// counts as on and Disabling as off. For example, Enabling with the button unclamped
        /// clamps it and then locks clamping until the state settles.
        /// </summary>
        private void SetStateIntercomTalkButtons(IAMCamera device)
        {
            if (IsDisposed || Disposing)
                return;
            if (btIntercomTalk.InvokeRequired)
            {
                try
                {
                    Invoke(new Action<IAMCamera>(SetStateIntercomTalkButtons), device);
                }
                catch (ObjectDisposedException) { }
            }
            else
            {
                if (device == null)
                    return;
                lock (regulateLock)
                {
                    // Locks are always taken in the same order: regulateLock, then the device's
                    // out-audio parameters. SetStateTalkButtons uses the same order.
                    var outAudioParams = GetOutAudioParams(device);
                    lock (outAudioParams)
                    {
                        btIntercomTalk.ClampEnabled = true;
                        if ((btIntercomTalk.IsClamped && outAudioParams.State.In(OutAudioState.Disabled, OutAudioState.Disabling)) ||
                            (!btIntercomTalk.IsClamped && outAudioParams.State.In(OutAudioState.Enabled, OutAudioState.Enabling)))
                        {
                            btIntercomTalk.SwitchClamped();
                        }
                        btIntercomTalk.ClampEnabled = !outAudioParams.State.In(OutAudioState.Enabling, OutAudioState.Disabling);
                    }
                }
            }
        }

        /// <summary>
        /// Makes the audio button's clamp match the device's IsAudioOn flag. The tooltip then
        /// offers the opposite action to the one the button now shows.
        /// </summary>
        private void SetStateAudioButtons(IAMCamera device)
        {
            if (IsDisposed || Disposing)
                return;
            if (InvokeRequired)
            {
                try
                {
                    Invoke(new Action<IAMCamera>(SetStateAudioButtons), device);
                }
                catch (ObjectDisposedException) { }
            }
            else
            {
                if (device == null)
                    return;

                lock (regulateLock)
                {
                    if ((btAudio.IsClamped && !device.IsAudioOn) ||
                        (!btAudio.IsClamped && device.IsAudioOn))
                    {
                        btAudio.SwitchClamped();
                    }

                    _ToolTipForButtons.SetToolTip(btAudio, btAudio.IsClamped ? MainAppMessages.btAudioOffToolTip : MainAppMessages.btAudioOnToolTip);
                }
            }
        }

        /// <summary>
        /// Same clamp rules as the intercom talk button, applied to btTalk from the device's
        /// out-audio state.
        /// </summary>
        private void SetStateTalkButtons(IAMCamera device)
        {
            if (IsDisposed || Disposing)
                return;
            if (InvokeRequired)
            {
                try
                {
                    Invoke(new Action<IAMCamera>(SetStateTalkButtons), device);
                }
                catch (ObjectDisposedException) { }
            }
            else
            {
                if (device == null)
                    return;
                lock (regulateLock)
                {
                    var outAudioParams = GetOutAudioParams(device);
                    lock (outAudioParams)
                    {
                        btTalk.ClampEnabled = true;
                        if ((btTalk.IsClamped && outAudioParams.State.In(OutAudioState.Disabled, OutAudioState.Disabling)) ||
                            (!btTalk.IsClamped && outAudioParams.State.In(OutAudioState.Enabled, OutAudioState.Enabling)))
                        {
                            btTalk.SwitchClamped();
                        }
                        btTalk.ClampEnabled = !outAudioParams.State.In(OutAudioState.Enabling, OutAudioState.Disabling);
                    }
                }
            }
        }

        /// <summary>
        /// Rights are read once per call. A user without the open-door right gets all three buttons
        /// disabled whatever enabled says.
        /// </summary>
        private void SetEnabledOutputContactButtons(bool enabled = true)
        {
            if (IsDisposed || Disposing)
                return;
            if (InvokeRequired)
            {
                try
                {
                    Invoke(new Action<bool>(SetEnabledOutputContactButtons), enabled);
                }
                catch (ObjectDisposedException) { }
            }
            else
            {
                lock (regulateLock)
                {
                    // CheckAccessIntercomOpenDoor returns true for the Administrator role or when
                    // the user holds the CanOpenIntercomDoor right.
                    bool AccessOpenDoor = CheckAccessIntercomOpenDoor();
                    foreach (var btOutputContact in GetOutputContactButtons())
                    {
                        btOutputContact.Enabled = AccessOpenDoor && enabled;
                    }
                }
            }
        }

        /// <summary>
        /// The intercom talk button needs the microphone right as well as the caller's enabled
        /// flag.
        /// </summary>
        private void SetEnabledIntercomTalkButtons(bool enabled = true)
        {
            if (IsDisposed || Disposing)
                return;
            if (btIntercomTalk.InvokeRequired)
            {
                try
                {
                    Invoke(new Action<bool>(SetEnabledIntercomTalkButtons), enabled);
                }
                catch (ObjectDisposedException) { }
            }
            else
            {
                lock (regulateLock)
                {
                    bool AccessTalk = CheckAccessIntercomTalk();
                    btIntercomTalk.Enabled = AccessTalk && enabled;
                }
            }
        }

        /// <summary>
        /// The audio button is enabled only when the caller allows it and the device supports
        /// audio. The device must also have a model and be the selected camera, unless no camera is
        /// selected or the monitor list is switching.
        /// </summary>
        private void SetEnabledAudioButtons(IAMCamera device = null, bool enabled = true)
        {
            if (IsDisposed || Disposing)
                return;
            if (InvokeRequired)
            {
                try
                {
                    Invoke(new Action<IAMCamera, bool>(SetEnabledAudioButtons), device, enabled);
                }
                catch (ObjectDisposedException) { }
            }
            else
            {
                lock (regulateLock)
                {
                    bool lists = ViewManager.instance.IsMonitorListSwittching(Screen.PrimaryScreen);
                    // A null device is allowed and disables the button.
                    bool audioSupported = device != null && (SelectedCamera == null || device == SelectedCamera || lists) && !device.IsCamModelEmpty ? device.IsAudioSupported : false;
                    btAudio.Enabled = audioSupported && enabled;
                }
            }
        }

        /// <summary>
        /// The talk button uses the same device conditions as the audio button, with
        /// IsOutAudioSupported in place of IsAudioSupported, and also needs the microphone right.
        /// </summary>
        private void SetEnabledTalkButtons(IAMCamera device = null, bool enabled = true)
        {
            if (IsDisposed || Disposing)
                return;
            if (InvokeRequired)
            {
                try
                {
                    Invoke(new Action<IAMCamera, bool>(SetEnabledTalkButtons), device, enabled);
                }
                catch (ObjectDisposedException) { }
            }
            else
            {
                lock (regulateLock)
                {
                    bool lists = ViewManager.instance.IsMonitorListSwittching(Screen.PrimaryScreen);
                    bool talkSupported = device != null && (SelectedCamera == null || device == SelectedCamera || lists) && !device.IsCamModelEmpty ? device.IsOutAudioSupported : false;
                    bool AccessTalk = CheckAccessIntercomTalk();
                    btTalk.Enabled = talkSupported && AccessTalk && enabled;
                }
            }
        }

        private bool CheckAccessIntercomOpenDoor()
        {
            // An administrator (the role also while access control is off) is given access without checking rights.
            return (Peldatro.Security.SecuritySettings.CurrentRole == Peldatro.Security.UserRole.Administrator || Peldatro.Security.SecuritySettings.GetRight(Peldatro.Security.UserFunctions.CanOpenIntercomDoor));
        }

        private bool CheckAccessIntercomTalk()
        {
            // An administrator (the role also while access control is off) may use the microphone without checking rights.
            return (Peldatro.Security.SecuritySettings.CurrentRole == Peldatro.Security.UserRole.Administrator || Peldatro.Security.SecuritySettings.GetRight(Peldatro.Security.UserFunctions.CanUseIntercomMicrophone));
        }

        /// <summary>
        /// Returns a new array of the three fixed contact buttons on each call. The visibility,
        /// state and enablement loops all go through this list.
        /// </summary>
        private BitmapButtonEx[] GetOutputContactButtons()
        {
            return new[] { btOutputContact1, btOutputContact2, btOutputContact3 };
        }

        /// <summary>
        /// Keyboard shortcut entry. -1 toggles outgoing audio on a selected intercom. 0, 1 and 2
        /// click the first, second and third contact buttons when they are visible. Any other value
        /// is ignored.
        /// </summary>
        public void IntercomShortcuts(int contactNumber)
        {
            switch (contactNumber)
            {
                case -1:
                    if (SelectedCamera != null && SelectedCamera.IsIntercom)
                        btOutAudio_Click(null, EventArgs.Empty);
                    break;
                case 0:
                    if (btOutputContact1.Visible)
                        btOutputContact1.PerformClick();
                    break;
                case 1:
                    if (btOutputContact2.Visible)
                        btOutputContact2.PerformClick();
                    break;
                case 2:
                    if (btOutputContact3.Visible)
                        btOutputContact3.PerformClick();
                    break;
            }
        }

        #endregion

        #endregion
    }
}
