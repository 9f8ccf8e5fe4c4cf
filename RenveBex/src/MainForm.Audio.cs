/*
 * Manages the selected camera's two audio paths in the main form: listening to incoming audio and
 * talking out through the microphone. It also picks images for contact buttons. Listening is
 * switched directly from the click handler. Talk switches are queued per device through
 * deviceAction and tracked in outAudioStateDict. There, the State of each OutAudioParams stays
 * Enabling or Disabling until the queued OutAudioOn or OutAudioOff sets Enabled or Disabled in its
 * finally block. Turning either path on first turns the other off, failures in these switches are
 * caught and published to ExceptionManager, and asynchronous talk errors arrive through
 * device_AsyncCallException, which queues a talk shutdown.
 */
using Peldatro.ApplicationEnviroment;
using Peldatro.Camera;
using Peldatro.CamManager;
using Peldatro.ExceptionHandling;
using Peldatro.FilePlayerEx;
using Peldatro.HotKeysManagement;
using Peldatro.HotKeysManagement.WinFormsSupport;
using RenveBex.Common;
using Peldatro.NetworkDeviceInfo;
using Peldatro.UIGroupProfileManager;
using Peldatro.ViewManager;
using Peldatro.WaveWrapper;
using ControlInterface;
using EventLogger;
using EventManager;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using VideoSource;
using VisualComponents;
using Control = System.Windows.Forms.Control;
using DataGridView = System.Windows.Forms.DataGridView;
using SplitContainer = System.Windows.Forms.SplitContainer;
using Clipboard = System.Windows.Forms.Clipboard;
using TalkModeManager = RenveBex.Common.TalkModeManager;

namespace RenveBex
{
    public partial class MainForm : KeyPreviewForm
    {
        /// <summary>
        /// Maps a contact type and button state to its image. Any type or state without a case
        /// returns null, so callers must handle a missing image.
        /// </summary>
        private Bitmap GetMainFormResourcesBy(TypeContact typeContact, BtnState imageState)
        {
            Bitmap imageResult = null;

            // Each of the five contact types has its own nested switch over the four button
            // states. For example, Gate with Pushed yields btGate_ImagePressed, while any other
            // contact type skips every case.
            switch (typeContact)
            {
                case TypeContact.Alarm:
                    switch (imageState)
                    {
                        case BtnState.Inactive:
                            imageResult = MainFormResources.btAlarm_ImageInactive;
                            break;

                        case BtnState.MouseOver:
                            imageResult = MainFormResources.btAlarm_ImageMouseOver;
                            break;

                        case BtnState.Normal:
                            imageResult = MainFormResources.btAlarm_ImageNormal;
                            break;

                        case BtnState.Pushed:
                            imageResult = MainFormResources.btAlarm_ImagePressed;
                            break;
                    }
                    break;

                case TypeContact.Barrier:
                    switch (imageState)
                    {
                        case BtnState.Inactive:
                            imageResult = MainFormResources.btBarrier_ImageInactive;
                            break;

                        case BtnState.MouseOver:
                            imageResult = MainFormResources.btBarrier_ImageMouseOver;
                            break;

                        case BtnState.Normal:
                            imageResult = MainFormResources.btBarrier_ImageNormal;
                            break;

                        case BtnState.Pushed:
                            imageResult = MainFormResources.btBarrier_ImagePressed;
                            break;
                    }
                    break;

                case TypeContact.Gate:
                    switch (imageState)
                    {
                        case BtnState.Inactive:
                            imageResult = MainFormResources.btGate_ImageInactive;
                            break;

                        case BtnState.MouseOver:
                            imageResult = MainFormResources.btGate_ImageMouseOver;
                            break;

                        case BtnState.Normal:
                            imageResult = MainFormResources.btGate_ImageNormal;
                            break;

                        case BtnState.Pushed:
                            imageResult = MainFormResources.btGate_ImagePressed;
                            break;
                    }
                    break;

                case TypeContact.Key:
                    switch (imageState)
                    {
                        case BtnState.Inactive:
                            imageResult = MainFormResources.btKey_ImageInactive;
                            break;

                        case BtnState.MouseOver:
                            imageResult = MainFormResources.btKey_ImageMouseOver;
                            break;

                        case BtnState.Normal:
                            imageResult = MainFormResources.btKey_ImageNormal;
                            break;

                        case BtnState.Pushed:
                            imageResult = MainFormResources.btKey_ImagePressed;
                            break;
                    }
                    break;

                case TypeContact.Lamp:
                    switch (imageState)
                    {
                        case BtnState.Inactive:
                            imageResult = MainFormResources.btLamp_ImageInactive;
                            break;

                        case BtnState.MouseOver:
                            imageResult = MainFormResources.btLamp_ImageMouseOver;
                            break;

                        case BtnState.Normal:
                            imageResult = MainFormResources.btLamp_ImageNormal;
                            break;

                        case BtnState.Pushed:
                            imageResult = MainFormResources.btLamp_ImagePressed;
                            break;
                    }
                    break;
            }

            return imageResult;
        }

        /// <summary>
        /// Toggles listening for the selected camera. A click is ignored while any alarm form is
        /// displayed. It is also ignored while a talk switch for the camera is still queued,
        /// because AudioOn turns talk off itself and would otherwise act alongside that pending
        /// switch. The finally block refreshes the buttons on every exit, including the early
        /// returns and a null camera.
        /// </summary>
        private void btAudio_Click(object sender, EventArgs e)
        {
            IAMCamera cam = SelectedCamera;

            try
            {
                if ((cam == null) || (AlarmFormController.DisplayFormCount != 0))
                {
                    return;
                }

                OutAudioParams outAudioParams = GetOutAudioParams(cam);

                // State is read under the same lock that OutAudioOnAsync, OutAudioOffAsync and the
                // finally blocks of OutAudioOn and OutAudioOff hold when they write it.
                lock (outAudioParams)
                {
                    if (outAudioParams.State.In(OutAudioState.Enabling, OutAudioState.Disabling))
                    {
                        return;
                    }
                }

                if (cam.IsAudioOn)
                {
                    AudioOff(cam);
                }
                else
                {
                    AudioOn(cam);
                }
            }
            finally
            {
                RegulateAudioFormButtons(cam);
            }
        }

        /// <summary>
        /// Toggles talk for the selected camera through the queued methods. The alarm-form check
        /// and a true result from CheckIsTalkModeEnabledAndShowMessage only block switching talk
        /// on. Switching talk off goes ahead regardless, and the buttons are refreshed on every
        /// exit.
        /// </summary>
        private void btOutAudio_Click(object sender, EventArgs e)
        {
            IAMCamera cam = SelectedCamera;
            try
            {
                if (cam == null)
                {
                    return;
                }

                if (!cam.IsTalkOn)
                {
                    if ((AlarmFormController.DisplayFormCount != 0) || TalkModeManager.CheckIsTalkModeEnabledAndShowMessage(cam))
                    {
                        return;
                    }
                }

                if (cam.IsTalkOn)
                {
                    OutAudioOffAsync(cam);
                }
                else
                {
                    OutAudioOnAsync(cam);
                }
            }
            finally
            {
                RegulateAudioFormButtons(cam);
            }
        }

        /// <summary>
        /// Counts Connected, VideoLost and Error as statuses in which listening may start, and
        /// every other status returns false. Only AudioOn uses this wider test. AudioOff,
        /// OutAudioOn and OutAudioOff require exactly Connected.
        /// </summary>
        private bool CheckCamConnectionStatus(ConStatus status)
        {
            switch (status)
            {
                case ConStatus.Connected:
                case ConStatus.VideoLost:
                case ConStatus.Error:
                    return true;

                default: return false;
            }
        }

        /// <summary>
        /// Starts listening on a device whose status passes CheckCamConnectionStatus. Talk is
        /// stopped first, synchronously through OutAudioOff rather than the queued path, so that
        /// talking has ended before StartAudio runs. IsAudioOn and the view's audio state change
        /// only after StartAudio succeeds. A failed start throws AudioInitException, which the
        /// catch publishes, leaving both as they were.
        /// </summary>
        private void AudioOn(IAMCamera device)
        {
            if ((device == null) || (!CheckCamConnectionStatus(device.status))) return;

            try
            {
                // Обычно AudioRenderer создается в Renderer
                // Но в случае если видео еще не приходит, возникнет exception
                // Создаем его на всякий случай
                Dialogs.AsyncPrepareAudioService().RunWorkerAsync();

                if (device.IsTalkOn)
                {
                    OutAudioOff(device);
                }

                if (device.StartAudio() != PeldatroSDKResult.Succeeded)
                {
                    throw new AudioInitException(device.conString);
                }

                device.IsAudioOn = true;
                // SetAudioState receives true both for listening and for talking, and false from
                // AudioOff and from OutAudioOff unless disableInputAudio is false.
                ViewManager.instance.SetAudioState(device, true);
            }
            catch (Exception exception)
            {
                ExceptionManager.Publish(exception);
            }
        }

        /// <summary>
        /// Stops listening only on a Connected device; any other status returns without touching
        /// flags or the renderer. A failed StopAudio throws AudioStopException, which is published,
        /// and IsAudioOn stays true.
        /// </summary>
        private void AudioOff(IAMCamera device)
        {
            if ((device == null) || (device.status != ConStatus.Connected)) return;

            try
            {
                // Важно - эта функция может быть вызвана при отключенном устройстве.
                // В этом случае вывод ошибки НЕ предусмотрен.

                if (device.StopAudio() != PeldatroSDKResult.Succeeded)
                {
                    throw new AudioStopException(device.conString);
                }

                device.IsAudioOn = false;
                ViewManager.instance.SetAudioState(device, false);

                // The renderer is looked up by this form's handle. GetInstance may return null, in
                // which case there is nothing to reset.
                AudioDirectRenderer audioRenderer = AudioDirectRenderer.GetInstance(this.Handle);

                if (audioRenderer != null)
                {
                    audioRenderer.Reset();
                }
            }
            catch (Exception exception)
            {
                ExceptionManager.Publish(exception);
            }
        }

        #region Talk

        /// <summary>
        /// Runs inside the action queued by OutAudioOnAsync. It returns early when talk is already
        /// enabled or the device is not Connected. The finally block still runs on those returns,
        /// so the Enabling state set before queueing is replaced on every exit.
        /// </summary>
        private void OutAudioOn(IAMCamera device)
        {
            if (device == null) return;

            try
            {
                if ((device.IsTalkEnabled) || (device.status != ConStatus.Connected)) return;

                Dialogs.AsyncPrepareAudioService().RunWorkerAsync();

                EventManager.EventManager.Instance.StopActionForCamera(device, SignalActionType.OutAudioDetection);

                // Отключение входящего звука   
                if (device.IsAudioOn)
                {
                    AudioOff(device);
                }

                // The handler is attached before StartOutAudio, so errors the device raises
                // asynchronously during start already reach device_AsyncCallException. The generic
                // catch detaches it when start fails, and OutAudioOff detaches it in its finally
                // block.
                device.AsyncCallException += device_AsyncCallException;

                if (device.StartOutAudio(TalkModeManager.GetMicrophoneFrameProviderFactory()) != PeldatroSDKResult.Succeeded)
                {
                    throw new TalkInitException(device.conString, false);
                }

                device.IsTalkOn = true;

                //START запись в файл
                if (RecordServiceContext.Instance.IsContextEnabled)
                {
                    // Duplex recording starts only when the record service context is enabled.
                    // OutAudioOff stops it under the same condition.
                    DuplexAudioRecordingController.StartDuplexAudioRecording(device);
                }

                ViewManager.instance.SetAudioState(device, true); // обязательно после всех действий с девайсом
            }
            catch (ThreadAbortException)
            {
                // An aborted thread leaves without publishing anything, and the finally block
                // still settles State.
                return;
            }
            catch (Exception result)
            {
                device.AsyncCallException -= device_AsyncCallException;

                // Only a TalkInitException is shown to the user through TalkModeManager; every
                // caught exception is published.
                if (result is TalkInitException)
                {
                    TalkModeManager.ShowTalkModeErrorMessage(result, this);
                }

                ExceptionManager.Publish(result);
            }

            finally
            {
                OutAudioParams outAudoiParams = GetOutAudioParams(device);

                lock (outAudoiParams)
                {
                    // State follows IsTalkEnabled, not IsTalkOn. If IsTalkEnabled is false after a
                    // failed start, Enabling becomes Disabled and btAudio_Click accepts clicks
                    // again.
                    outAudoiParams.State = device.IsTalkEnabled ? OutAudioState.Enabled : OutAudioState.Disabled;
                }
            }
        }

        /// <summary>
        /// Stops talking. StopOutAudio is called only when IsTalkEnabled is true, yet IsTalkOn is
        /// cleared and duplex recording is stopped either way. Passing disableInputAudio as false
        /// leaves the view's audio state untouched. A device that is not Connected returns at once,
        /// but the finally block still detaches the error handler and settles State.
        /// </summary>
        private void OutAudioOff(IAMCamera device, bool disableInputAudio = true)
        {
            if (device == null) return;
            try
            {
                if (device.status != ConStatus.Connected) return;

                // Важно - эта функция может быть вызвана при отключенном устройстве.
                // В этом случае вывод ошибки НЕ предусмотрен.
                if ((device.IsTalkEnabled) && (device.StopOutAudio() != PeldatroSDKResult.Succeeded))
                {
                    throw new TalkStopException(device.conString);
                }

                device.IsTalkOn = false;

                //END запись в файл 
                if (RecordServiceContext.Instance.IsContextEnabled)
                {
                    DuplexAudioRecordingController.StopDuplexAudioRecording(device);
                }

                if (disableInputAudio)
                {
                    ViewManager.instance.SetAudioState(device, false);
                }

                AudioDirectRenderer audioRenderer = AudioDirectRenderer.GetInstance(this.Handle);
                if (audioRenderer != null)
                {
                    audioRenderer.Reset();
                }
            }
            catch (ThreadAbortException)
            {
                return;
            }
            catch (Exception result)
            {
                ExceptionManager.Publish(result);
            }
            finally
            {
                // Detaching here pairs with the attach in OutAudioOn, so asynchronous device
                // errors stop reaching the form once talk has been switched off or abandoned.
                device.AsyncCallException -= device_AsyncCallException;

                OutAudioParams outAudoiParams = GetOutAudioParams(device);

                lock (outAudoiParams)
                {
                    outAudoiParams.State = device.IsTalkEnabled ? OutAudioState.Enabled : OutAudioState.Disabled;
                }
            }
        }

        /// <summary>
        /// Sets State to Enabling before queueing, so GetOutAudioParams keeps that value and
        /// btAudio_Click ignores clicks until the queued OutAudioOn sets Enabled or Disabled. After
        /// the action, buttons are refreshed only while the form is neither disposed nor disposing,
        /// because a queued action can complete after the form is gone.
        /// </summary>
        private void OutAudioOnAsync(IAMCamera device)
        {
            if (device == null) return;

            OutAudioParams outAudoiParams = GetOutAudioParams(device);

            lock (outAudoiParams)
            {
                outAudoiParams.State = OutAudioState.Enabling;
            }

            deviceAction.AddActionForDevice(device, () =>
            {
                OutAudioOn(device);

                if ((IsDisposed) || (Disposing))
                {
                    return;
                }

                RegulateAudioFormButtons(device);
            });
        }

        /// <summary>
        /// Follows the same pattern as OutAudioOnAsync, using Disabling, and passes
        /// disableInputAudio through to OutAudioOff.
        /// </summary>
        private void OutAudioOffAsync(IAMCamera device, bool disableInputAudio = true)
        {
            if (device == null) return;

            OutAudioParams outAudoiParams = GetOutAudioParams(device);

            lock (outAudoiParams)
            {
                outAudoiParams.State = OutAudioState.Disabling;
            }

            deviceAction.AddActionForDevice(device, () =>
            {
                OutAudioOff(device, disableInputAudio);

                if ((IsDisposed) || (Disposing))
                {
                    return;
                }

                RegulateAudioFormButtons(device);
            });

        }

        private OutAudioParams GetOutAudioParams(IAMCamera device)
        {
            // An entry is created on the first request for a device. Each call also resets State
            // from IsTalkOn unless a queued switch is still pending.
            if (!outAudioStateDict.ContainsKey(device))
            {
                // For example, a camera first seen with IsTalkOn true gets an entry with State
                // Enabled. A later call while its State is Disabling returns that entry unchanged,
                // even if IsTalkOn is still true.
                outAudioStateDict.Add(device, new OutAudioParams { State = device.IsTalkOn ? OutAudioState.Enabled : OutAudioState.Disabled });
            }
            else if (!outAudioStateDict[device].State.In(OutAudioState.Enabling, OutAudioState.Disabling))
            {
                outAudioStateDict[device].State = device.IsTalkOn ? OutAudioState.Enabled : OutAudioState.Disabled;
            }

            return outAudioStateDict[device];
        }

        //Обработка ошибок
        private void device_AsyncCallException(IAMCamera sender, ExceptionDescription description)
        {
            // Every asynchronous device error first queues a talk shutdown, then is reported by
            // kind. A TalkInitException found by GetExceptionFromStack is shown and published. A
            // TalkTimedOutException matched by CheckInnerException ends silently. A
            // TalkHandlerException is published without a message, and anything else is neither
            // shown nor published.
            OutAudioOffAsync(sender);

            Exception exception = description.Exception;

            Predicate<Exception> predicate = (item => item is TalkInitException);
            Exception result = exception.GetExceptionFromStack(predicate.Invoke);
            if (result != null)
            {
                TalkModeManager.ShowTalkModeErrorMessage(result, this);
                ExceptionManager.Publish(exception);
                return;
            }

            predicate = (item => item is TalkTimedOutException);
            if (exception.CheckInnerException(predicate))
            {
                return;
            }

            predicate = (item => item is TalkHandlerException);
            if (exception.CheckInnerException(predicate))
            {
                ExceptionManager.Publish(exception);
            }

        }

        #endregion

        /// <summary>
        /// Releases the designer's components container only when disposing is true, then always
        /// calls the base implementation.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
