/*
 * Part of the B-series camera that builds, starts and stops alarm listeners, routes their events,
 * and reads or writes date/time, user and security-level data. CreateAlarmListeners assembles one
 * CombinedAlarmListener with a child per supported detector kind, chosen by the protocols in
 * CamSupportFunctions. AlarmConnect then starts the children whose detectors are enabled, and
 * AlarmDisconnect tears the whole tree down. Access to the listener tree is serialised on
 * lockAlarmListener. Events from the combined listener arrive in AlarmOnOff and
 * AlarmListener_RawDataReceived, which dispatch to the per-alarm handlers. Manager factories
 * return an instance only when the matching capability flag is set.
 */
using Peldatro.Camera;
using System;
using System.Threading;
using System.Linq;
using Peldatro.Log4net.Extensions;
using Peldatro.Core;
using Peldatro.BSeries.API;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.BSeries.Support;
using Peldatro.BSeries.SDK;
using System.Runtime.Serialization;
using VideoSource;
using Peldatro.AlarmListeners;
using Peldatro.MotionDetection;
using Peldatro.AlarmListeners.BSeries;
using Peldatro.CameraStream;
using System.Collections.Generic;

namespace Peldatro.BSeries
{
    public abstract partial class BSeriesBaseCamera : BaseCamera,
        ISerializable, ITransmittedParameters
    {
        /// <summary>
        /// Copies the controller type from the device options. A default ControllerType leaves the
        /// output contact list alone. Any other type refreshes it through the IOControllerSettings
        /// overload, with Enabled forced to true.
        /// </summary>
        private void RefreshOutputContactProgramList(ControllerOptionsStandart optionsStandart)
        {
            specificParams.controllerType = optionsStandart.ControllerType;
            if (specificParams.controllerType != default(ControllerType))
            {
                IOControllerSettings controllerSettings = new IOControllerSettings
                {
                    Type = optionsStandart.ControllerType,
                    Enabled = true
                };
                RefreshOutputContactProgramList(controllerSettings);
            }
        }

        #region AlarmListener ...

        /// <summary>
        /// Moves the PTZ when a sensor alarm turns on; turn-off events return at once. In preset
        /// mode the camera breaks any running tour and jumps to the preset. In tour mode it stops
        /// the current tour and starts the configured one.
        /// </summary>
        protected virtual void ptzAlarmEventBySensorDetection(bool isSensorAlarmOn)
        {
            if (!isSensorAlarmOn)
                return;
            try
            {
                // БЕГЕМОТ6-1176 Поворот PTZ-камеры при срабатывании датчика тревоги
                if (_ActionOnPTZEvent != null && isInputDetectionAlarmOn/*значение уже обновлено вызывающим методом*/ &&
                    _ActionOnPTZEvent.GoToIfAlarmNum != null)
                {
                    // Preset mode needs ptzCtrl; when it is null, nothing happens.
                    if (_ActionOnPTZEvent.GoToIfAlarmType == PresetTour.preset)
                    {
                        if (this.ptzCtrl != null)
                        {
                            BreakTour();
                            this.ptzCtrl.GoToPreset(_ActionOnPTZEvent.GoToIfAlarmNum.Value);
                        }
                    }
                    else
                    {
                        // Avoids restarting a tour that is already running. For example, with tour
                        // 3 configured and TourStarted equal to 3, the method returns without
                        // calling StopTour.
                        if (this.TourStarted == _ActionOnPTZEvent.GoToIfAlarmNum.Value)
                            return;

                        StopTour();
                        this.ptzController.StartTour(this, _ActionOnPTZEvent.GoToIfAlarmNum.Value);
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new AlarmPTZExecutingException(this._conString, ex);
            }
        }

        /// <summary>
        /// Входящий сигнал тревоги
        /// </summary>
        protected override void OnInputAlarm(object sender, AlarmStatusChangedArgs args)
        {
            try
            {
                // Captures the raised flag before the base handler runs, because that call may
                // change it. The PTZ decision below uses the state from before this event.
                Boolean _lastAlarmState = isInputDetectionAlarmOnRaised;
                base.OnInputAlarm(sender, args);
                // при изменении состояния датчика тревоги, генерируем событие
                // (+ если поворот камеры по тревоге уже включен - рассинхронизации не произойдет, т.к. проьерка только по срабатыванию или объявлению о срабатывании)
                if (args.AlarmType == AlarmType.Input && _lastAlarmState == false/*если уже сут было "срабатывание" то не генерим(рассинхронизируется)*/)
                    ptzAlarmEventBySensorDetection(args.IsAlarmOn);
            }
            catch (EventProcessingException) { throw; }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new EventProcessingException("InputAlarm", _conString, ex);
            }
        }
        #region AlarmListeners

        /// <summary>
        /// Builds the listener tree under lockAlarmListener. The per-alarm listeners in alarms are
        /// created on every call. If the combined listener already exists, the method returns early
        /// and both out values stay null, so the connect methods read the configs themselves.
        /// Motion setup has no try block, so its failures propagate. PIR, sensor and output
        /// failures are published, and the remaining listeners are still built.
        /// </summary>
        protected void CreateAlarmListeners(out MotionDetectorConfig motionConfig, out PinOptions sensorConfig)
        {
            sensorConfig = null;
            motionConfig = null;

            lock (lockAlarmListener)
            {
                alarms.CreateAlarmListeners();
                if (alarmListener != null)
                    return;

                // The combined listener is created only when at least one detector kind is
                // supported. That guarantees alarmListener is non-null in each block below that
                // adds a child.
                if (IsMotionDetectorSupport || IsPirDetectorSupported || IsSensorSupport || IsOutputSensorSupported)
                {
                    alarmListener = new CombinedAlarmListener(_conString);
                    alarmListener.AlarmStatusChanged += new EventHandler<AlarmStatusChangedArgs>(AlarmOnOff);
                    alarmListener.RawDataReceived += new EventHandler<object>(AlarmListener_RawDataReceived);
                }

                if (IsMotionDetectorSupport)
                {
                    motionConfig = GetMotionDetectorConfig();
                    BaseAlarmListener motionDetectorAlarmListener = GetMotionAlarmListener(CamSupportFunctions.MotionDetectorProtocol, motionConfig);
                    if (motionDetectorAlarmListener != null)
                        alarmListener.Add(motionDetectorAlarmListener);
                }

                if (IsPirDetectorSupported)
                {
                    try
                    {
                        ///если устройство поддерживает pir, но он выключен в настройках, 
                        ///то низзя слушать события, но нужно включить pir датчик движения 
                        BSeriesPirDetectorConfig pirConfig = GetPirDetectorConfig();
                        // The config is written back only when the detector flag was off, so an
                        // already enabled PIR costs no device write.
                        if (!pirConfig.IsDetectorOn)
                        {
                            pirConfig.IsDetectorOn = true;
                            SetPirDetectorConfig(pirConfig);
                        }

                        BaseAlarmListener pirDetectorAlarmListener = GetPirAlarmListener(CamSupportFunctions.PirDetectorProtocol);
                        // Protocol lookups return null for Unsupported, and these checks keep such
                        // nulls out of the combined listener's children.
                        if (pirDetectorAlarmListener != null)
                            alarmListener.Add(pirDetectorAlarmListener);
                    }
                    catch (ThreadAbortException) { }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new PirDetectorOnException(_conString, ex));
                    }
                }

                if (IsSensorSupport)
                {
                    try
                    {
                        // sensorConfig is handed back to the caller so the input and output
                        // connect steps can reuse it. If reading it throws, it stays null and they
                        // fetch it again.
                        sensorConfig = GetSensorConfig();
                        BaseAlarmListener inputAlarmListener = GetInputAlarmListener(CamSupportFunctions.InputDetectorProtocol, sensorConfig);
                        if (inputAlarmListener != null)
                            alarmListener.Add(inputAlarmListener);
                    }
                    catch (ThreadAbortException) { }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new SensorOnException(_conString, ex));
                    }
                }

                if (IsOutputSensorSupported)
                {
                    try
                    {
                        BaseAlarmListener outputAlarmListener =
                            GetOutputAlarmListener(CamSupportFunctions.OutputDetectorProtocol);
                        if (outputAlarmListener != null)
                            alarmListener.Add(outputAlarmListener);
                    }
                    catch (ThreadAbortException) { }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new SensorOnException(_conString, ex));
                    }
                }
            }
        }

        /// <summary>
        /// Builds the input listener for the protocol. Each supported case creates its listener and
        /// jumps to the Unsupported case, which serves as the shared exit. With allowMerging that
        /// exit wraps the result in a MergingAlarmListener; otherwise it returns the result
        /// unwrapped. Enum values not listed throw.
        /// </summary>
        protected virtual BaseAlarmListener GetInputAlarmListener(
            InputDetectorProtocol protocol, PinOptions sensorConfig, bool allowMerging = true)
        {
            BaseAlarmListener inputAlarmListener = null;
            switch (protocol)
            {
                case InputDetectorProtocol.CGIv2r1:
                    // CGIv2r1 dereferences sensorConfig, so it must be non-null here. Its pin
                    // count goes to the listener; for example, a config with 4 pins passes 4.
                    inputAlarmListener = new AlarmListenerCGIv2r1(_conString, AlarmType.Input, sensorConfig.Pins.Count);
                    goto case InputDetectorProtocol.Unsupported;

                case InputDetectorProtocol.CGIv1r2:
                    inputAlarmListener = new AlarmListenerCGIv1r2(this._conString, AlarmType.Input);
                    goto case InputDetectorProtocol.Unsupported;

                case InputDetectorProtocol.CGIv1r1:
                    inputAlarmListener = new AlarmListenerCGIv1r1(this._conString, AlarmType.Input);
                    goto case InputDetectorProtocol.Unsupported;

                case InputDetectorProtocol.SDK_CGIv1r1:
                    inputAlarmListener = new AlarmListenerSDK_CGIv1r1(_conString, AlarmType.Input, true);
                    goto case InputDetectorProtocol.Unsupported;

                case InputDetectorProtocol.Unsupported:
                    return allowMerging
                        ? new MergingAlarmListener(inputAlarmListener)
                        : inputAlarmListener;

                default:
                    throw new EnumValueIsUnexpectedException<InputDetectorProtocol>(protocol);
            }
        }

        /// <summary>
        /// CGIv2r1 outputs are wrapped in a MergingAlarmListener around a listener built with
        /// argument 1. CGIv1r2 outputs are returned unwrapped. Unsupported gives null, and any
        /// other value throws.
        /// </summary>
        protected BaseAlarmListener GetOutputAlarmListener(OutputDetectorProtocol protocol)
        {
            BaseAlarmListener outputAlarmListener = null;
            switch (protocol)
            {
                case OutputDetectorProtocol.CGIv2r1:
                    outputAlarmListener = new MergingAlarmListener(new AlarmListenerCGIv2r1(_conString, AlarmType.Output, 1));
                    goto case OutputDetectorProtocol.Unsupported;

                case OutputDetectorProtocol.CGIv1r2:
                    outputAlarmListener = new AlarmListenerCGIv1r2(this._conString, AlarmType.Output);
                    goto case OutputDetectorProtocol.Unsupported;

                case OutputDetectorProtocol.Unsupported:
                    return outputAlarmListener;

                default:
                    throw new EnumValueIsUnexpectedException<OutputDetectorProtocol>(protocol);
            }
        }

        /// <summary>
        /// The three CGI protocols are wrapped in a MergingAlarmListener; the SDK protocol is not.
        /// CGIv2r1 also takes the camera channel and MonitoredAreaMaxCount, so motionDetectorConfig
        /// must be non-null for it. Unsupported gives null, and other values throw.
        /// </summary>
        protected virtual BaseAlarmListener GetMotionAlarmListener(MotionDetectorProtocol protocol, MotionDetectorConfig motionDetectorConfig)
        {
            BaseAlarmListener motionAlarmListener = null;
            switch (protocol)
            {
                case MotionDetectorProtocol.CGIv2r1:
                    motionAlarmListener =
                         new MergingAlarmListener(new MotionAlarmListenerCGIv2r1(this._conString, (int)this.channelNum, motionDetectorConfig.MonitoredAreaMaxCount));
                    goto case MotionDetectorProtocol.Unsupported;

                case MotionDetectorProtocol.CGIv1r2:
                    motionAlarmListener =
                        new MergingAlarmListener(new AlarmListenerCGIv1r2(this._conString, AlarmType.Motion));
                    goto case MotionDetectorProtocol.Unsupported;

                case MotionDetectorProtocol.CGIv1r1:
                    motionAlarmListener =
                        new MergingAlarmListener(new AlarmListenerCGIv1r1(this._conString, AlarmType.Motion));
                    goto case MotionDetectorProtocol.Unsupported;

                case MotionDetectorProtocol.SDK_CGIv1r1:
                    motionAlarmListener = new AlarmListenerSDK_CGIv1r1(_conString, AlarmType.Motion, true);
                    goto case MotionDetectorProtocol.Unsupported;

                case MotionDetectorProtocol.Unsupported:
                    return motionAlarmListener;

                default:
                    throw new EnumValueIsUnexpectedException<MotionDetectorProtocol>(protocol);
            }
        }

        /// <summary>
        /// Only CGIv2 yields a listener. Unsupported yields null, and any other value throws.
        /// </summary>
        protected BaseAlarmListener GetPirAlarmListener(PirDetectorProtocol protocol)
        {
            BaseAlarmListener pirAlarmListener = null;
            if (protocol == PirDetectorProtocol.CGIv2)
                pirAlarmListener = new PirAlarmListenerCGIv2(_conString);
            else if (protocol != PirDetectorProtocol.Unsupported)
                throw new EnumValueIsUnexpectedException<PirDetectorProtocol>(protocol);

            return pirAlarmListener;
        }

        /// <summary>
        /// Handles the combined listener's status changes, dispatching by AlarmType to the motion,
        /// PIR and input handlers with this camera as sender. Types not in the switch are ignored.
        /// Exceptions are published rather than thrown, because this runs on the listener's event
        /// path.
        /// </summary>
        protected virtual void AlarmOnOff(object sender, AlarmStatusChangedArgs args)
        {
            try
            {
                switch (args.AlarmType)
                {
                    case AlarmType.Motion:
                        OnMotionDetectorAlarm(this, args);
                        break;
                    case AlarmType.PirMotionDetector:
                        OnPirDetectorAlarm(this, args);
                        break;
                    case AlarmType.Input:
                        OnInputAlarm(this, args);
                        break;
                    case AlarmType.Output:
                        // An output event is dropped while closeOutputContactProcessing holds an
                        // entry for the same contact number. Otherwise the matching contact's
                        // Closure is updated only if it differs, and the IO controller manager,
                        // when supported, is told of the change. Repeated identical events
                        // therefore raise nothing.
                        if (!closeOutputContactProcessing.Any(any => any.Key.NumberContact == args.AlarmIndex))
                        {
                            var contact = outputContactProgramList.FirstOrDefault(item => item.NumberContact == args.AlarmIndex);
                            if (contact != null &&
                                contact.Closure != args.IsAlarmOn)
                            {
                                contact.Closure = args.IsAlarmOn;
                                if (Capabilities.IOControllerManagerSupported)
                                    IOControllerManager.EmulateOutputContactStateChanged(new OutputContactStateChangedEventArgs(this, (int)args.AlarmIndex,
                                        args.IsAlarmOn, null));
                            }
                        }
                        break;
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new EventProcessingException("AlarmStatusChanged", _conString, ex));
            }
        }

        /// <summary>
        /// Turns raw listener data into motion or PIR packets. Event-args objects are converted
        /// into new packets, while ready-made packets are forwarded unchanged. Data of any other
        /// type is ignored, and failures are published.
        /// </summary>
        protected void AlarmListener_RawDataReceived(object sender, object data)
        {
            try
            {
                MotionDetectorDataReceivedEventArgs motionDetectorDataReceivedEventArgs = data as MotionDetectorDataReceivedEventArgs;
                if (motionDetectorDataReceivedEventArgs != null)
                    OnMotionDetectorPacketReceived(new MotionDetectorPacket(motionDetectorDataReceivedEventArgs.PacketNumber, motionDetectorDataReceivedEventArgs.ZoneNumber, motionDetectorDataReceivedEventArgs.Level));

                if (data is MotionDetectorPacket)
                    OnMotionDetectorPacketReceived((MotionDetectorPacket)data);

                PirMotionDetectorDataReceivedEventArgs pirMotionDetectorDataReceivedEventArgs = data as PirMotionDetectorDataReceivedEventArgs;
                if (pirMotionDetectorDataReceivedEventArgs != null)
                    OnPirDetectorPacketReceived(new PirDetectorPacket(pirMotionDetectorDataReceivedEventArgs.PacketNumber, pirMotionDetectorDataReceivedEventArgs.IsActive));

                if (data is PirDetectorPacket)
                    OnPirDetectorPacketReceived((PirDetectorPacket)data);
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new EventProcessingException("RawDataReceived", _conString, ex));
            }
        }
        #endregion //AlarmListeners

        /// <summary>
        /// Создаёт и запускает слушатели тревожных событий, необходимые для работы камеры
        /// с учетом состояния устройства
        /// (ориетируется на IsOutputSensorSupported, IsOutputSensorEnabled, PIRDetectorOn, IsOutputSensorEnabled)
        /// </summary>
        protected override void AlarmConnect()
        {
            // Creates the listeners, then starts each one whose Is...AlarmListenerNeeded flag is
            // set. throwException is true, so a start failure reaches the caller instead of being
            // published. The same inputOptions go to both the input and the output step. They may
            // be null when the tree already existed, in which case each step reads the sensor
            // config again.
            MotionDetectorConfig motionConfig;
            PinOptions inputOptions;
            CreateAlarmListeners(out motionConfig, out inputOptions);

            if (IsMotionAlarmListenerNeeded)
                MotionAlarmConnect(motionConfig, true);

            if (IsPirAlarmListenerNeeded)
                PirAlarmConnect(true);

            if (IsInputAlarmListenerNeeded)
                InputAlarmConnect(inputOptions, true);

            if (IsOutputAlarmListenerNeeded)
                OutputAlarmConnect(inputOptions, true);
        }

        /// <summary>
        /// Starts the motion child only when the device config reports the detector on, reading the
        /// config if none was passed. A missing combined or motion listener makes this a no-op.
        /// Errors become AlarmOnException, which is thrown when throwException is set and published
        /// otherwise.
        /// </summary>
        protected override void MotionAlarmConnect(MotionDetectorConfig motionConfig = null, bool throwException = false)
        {
            try
            {
                lock (lockAlarmListener)
                {
                    // The indexer finds the child for the AlarmType. The null-conditional makes a
                    // missing combined listener a no-op.
                    var motionAlarmListener = alarmListener?[AlarmType.Motion];
                    if (motionAlarmListener != null)
                    {
                        if (motionConfig == null)
                            motionConfig = GetMotionDetectorConfig();
                        if (motionConfig.IsDetectorOn)
                            motionAlarmListener.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                var exception = new AlarmOnException(_conString, AlarmType.Motion.ToString(), ex);
                if (throwException)
                    throw exception;

                ExceptionManager.Publish(exception);
            }
        }

        /// <summary>
        /// Unlike the motion case, no detector config is consulted here; a present PIR child is
        /// always started. Error handling follows the same throw-or-publish rule.
        /// </summary>
        protected override void PirAlarmConnect(bool throwException = false)
        {
            try
            {
                lock (lockAlarmListener)
                {
                    var pirAlarmListener = alarmListener?[AlarmType.PirMotionDetector];
                    if (pirAlarmListener != null)
                        pirAlarmListener.Start();
                }
            }
            catch (Exception ex)
            {
                var exception = new AlarmOnException(_conString, AlarmType.PirMotionDetector.ToString(), ex);
                if (throwException)
                    throw exception;

                ExceptionManager.Publish(exception);
            }
        }

        /// <summary>
        /// Starts the input child only if at least one sensor pin is enabled (EnabledAny), reading
        /// the sensor config when none was passed.
        /// </summary>
        protected override void InputAlarmConnect(PinOptions inputOptions = null, bool throwException = false)
        {
            try
            {
                lock (lockAlarmListener)
                {
                    BaseAlarmListener inputAlarmListener = alarmListener?[AlarmType.Input];
                    if (inputAlarmListener != null)
                    {
                        if (inputOptions == null)
                            inputOptions = GetSensorConfig();
                        if (inputOptions.EnabledAny)
                            inputAlarmListener.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                var exception = new AlarmOnException(_conString, AlarmType.Input.ToString(), ex);
                if (throwException)
                    throw exception;

                ExceptionManager.Publish(exception);
            }
        }

        /// <summary>
        /// The output child is gated by the same sensor config as the inputs. It starts only if any
        /// pin in that config is enabled.
        /// </summary>
        public override void OutputAlarmConnect(PinOptions inputOptions = null, bool throwException = false)
        {
            try
            {
                lock (lockAlarmListener)
                {
                    BaseAlarmListener outputAlarmListener = alarmListener?[AlarmType.Output];
                    if (outputAlarmListener != null)
                    {
                        if (inputOptions == null)
                            inputOptions = GetSensorConfig();
                        if (inputOptions.EnabledAny)
                            outputAlarmListener.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                var exception = new AlarmOnException(_conString, AlarmType.Output.ToString(), ex);
                if (throwException)
                    throw exception;
                ExceptionManager.Publish(exception);
            }
        }

        /// <summary>
        /// Full teardown under the lock. It disposes the per-alarm listeners, unsubscribes this
        /// camera's handlers, stops every child, disposes the combined listener and clears the
        /// field, so the next CreateAlarmListeners builds a fresh tree. Unsubscribing with new
        /// delegate instances works because delegates compare equal by target and method.
        /// </summary>
        protected override void AlarmDisconnect()
        {
            lock (lockAlarmListener)
            {
                alarms?.DisposeAlarmListeners();

                if (alarmListener == null)
                    return;

                alarmListener.AlarmStatusChanged -= new EventHandler<AlarmStatusChangedArgs>(AlarmOnOff);
                alarmListener.RawDataReceived -= new EventHandler<object>(AlarmListener_RawDataReceived);
                foreach (BaseAlarmListener listener in alarmListener.Children)
                    listener.Stop();
                alarmListener.Dispose();
                alarmListener = null;
            }
        }

        /// <summary>
        /// These single-kind disconnects stop one child and keep the tree, so the matching connect
        /// method can restart it. Each is a no-op when the combined listener or the child is
        /// absent.
        /// </summary>
        protected override void MotionAlarmDisconnect()
        {
            lock (lockAlarmListener)
                alarmListener?[AlarmType.Motion]?.Stop();
        }

        protected override void PirAlarmDisconnect()
        {
            lock (lockAlarmListener)
                alarmListener?[AlarmType.PirMotionDetector]?.Stop();
        }

        protected override void InputAlarmDisconnect()
        {
            lock (lockAlarmListener)
                alarmListener?[AlarmType.Input]?.Stop();
        }

        public override void OutputAlarmDisconnect()
        {
            lock (lockAlarmListener)
                alarmListener?[AlarmType.Output]?.Stop();
        }

        #endregion //AlarmListener
        #region DateTime...

        /// <summary>
        /// Reads the device clock through a new date CGI request on each call, using the camera's
        /// timeouts and HTTP authentication protocol.
        /// </summary>
        public virtual DateTime GetDateTime()
        {
            DateCgiRequest request = new DateCgiRequest(conString, networkTimeouts, CamSupportFunctions.HttpAuthenticationProtocol);
            return request.GetDateTime();
        }

        /// <summary>
        /// Param CGI is tried first. If any exception in the chain is a NotSupportedException, the
        /// date CGI fills the full date/time settings instead; any other failure is rethrown. When
        /// param CGI works, only the date and time value is read through the date CGI.
        /// </summary>
        protected virtual void FillDateTimeSettings(BSettingsContainer settings)
        {
            bool useParamCgi = true;

            try
            {
                new ParamCgiRequest(conString, networkTimeouts).FillSettings(settings);
            }
            catch (Exception ex)
            {
                if (ex.CheckInnerException(e => e is NotSupportedException))
                    useParamCgi = false;
                else throw;
            }

            DateCgiRequest request = new DateCgiRequest(conString, networkTimeouts,
                                                        CamSupportFunctions.HttpAuthenticationProtocol);

            if (useParamCgi)
                request.FillDateTime(settings.BDateTimeSettings);
            else request.FillDateTimeSettings(settings.BDateTimeSettings);

            // Marks the loaded values as the unchanged baseline, so later IsValueChanged checks
            // compare against what the device reported.
            settings.BDateTimeSettings.AcceptChanges();
        }

        /// <summary>
        /// Always returns HHERR_NOERROR; request failures surface as exceptions instead.
        /// </summary>
        public override HHERR_CODE SetDateTime(DateTime dt)
        {
            DateCgiRequest request = new DateCgiRequest(conString, networkTimeouts, CamSupportFunctions.HttpAuthenticationProtocol);
            request.SetDateTime(dt);
            return HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Mirror of FillDateTimeSettings for writing. With param CGI available, the device time is
        /// sent only if it changed since AcceptChanges. Without it, the whole date/time block goes
        /// through the date CGI.
        /// </summary>
        protected virtual void SendDateTimeSettingsToDevice(BSettingsContainer settings)
        {
            bool useParamCgi = true;

            try
            {
                new ParamCgiRequest(conString, networkTimeouts).SendSettings(settings);
            }
            catch (Exception ex)
            {
                if (ex.CheckInnerException(e => e is NotSupportedException))
                    useParamCgi = false;
                else throw;
            }

            DateCgiRequest request = new DateCgiRequest(conString, networkTimeouts, CamSupportFunctions.HttpAuthenticationProtocol);

            if (useParamCgi)
            {
                if (settings.BDateTimeSettings.DeviceDateTime.IsValueChanged)
                    request.SetDateTime(settings.BDateTimeSettings.DeviceDateTime.Value);
            }
            else request.SendDateTimeSettings(settings.BDateTimeSettings);
        }
        #endregion //DateTime...

        #region UserConfig

        /// <summary>
        /// Picks the user options backend from the camera's protocol and builds a new manager on
        /// each call. Unsupported gives null, which the callers below turn into a null list or a
        /// skipped write.
        /// </summary>
        protected virtual IUserOptionsManager GetUserOptionsManager()
        {
            switch (CamSupportFunctions.UserOptionsProtocol)
            {
                case UserOptionsProtocol.SDK:
                    return new UserOptionsManagerSdk(this);
                case UserOptionsProtocol.CGIv1:
                    return new UserOptionsManagerCgi(this, CamSupportFunctions.HttpAuthenticationProtocol);
                case UserOptionsProtocol.Unsupported:
                    return null;
                default:
                    throw new EnumValueIsUnexpectedException<UserOptionsProtocol>(CamSupportFunctions.UserOptionsProtocol);
            }
        }

        /// <summary>
        /// УСТАРЕЛ: считывает параметры пользователей камеры
        /// </summary>
        /// <returns>
        /// Список параметров пользователей камеры
        /// </returns>
        public override List<UserOptions> GetUserConfig()
        {
            return GetUserOptionsManager()?.GetUserOptions();
        }

        /// <summary>
        /// УСТАРЕЛ: устанавливает параметры пользователей камеры
        /// </summary>
        /// <param name="value">Список параметров пользователей камеры</param>
        public override HHERR_CODE SetUserConfig(List<UserOptions> value)
        {
            // The null check comes first, then the administrator check, both before any device
            // call. With an unsupported protocol nothing is sent, yet HHERR_NOERROR is still
            // returned.
            if (value == null)
                throw new ArgumentNullException("value");

            // Проверка пользовательских прав
            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);

            GetUserOptionsManager()?.SetUserOptions(value);

            return HHERR_CODE.HHERR_NOERROR;
        }
        #endregion

        #region User/SecurityLevel...

        /// <summary>
        /// УСТАРЕЛ: Возвращает доступные права текущего пользователя подключения к камере
        /// </summary>
        /// <param name="conString">Строка подключения (посылается запрос определения прав именно для этой строки подключения)</param>
        /// <returns>Доступные прava текущего пользователя подключения к камере в соответствии с текущим статусом подключения</returns>
        public static UserSecurityLevelType TryGetUserSecurityLevel(ConString conString)
        {
            // Returns Unknown without any network access when the connection string, or its
            // address, login or password, is missing.
            if (conString == null ||
                string.IsNullOrEmpty(conString.ip) ||
                string.IsNullOrEmpty(conString.login) || string.IsNullOrEmpty(conString.password))
                return UserSecurityLevelType.Unknown;

            // The reachability timeout comes from a per-IP aggregator. An unreachable host, or any
            // exception from the probe or the SDK query, also yields Unknown.
            var timeOutMillisec = VideoSource.NetworkTimeoutAggregator.Default.GetHostAccessibleTimeoutByIP(conString.ip);
            try
            {
                if (ConString.IsHostAndPortAccessible(conString.ip, conString.port, timeOutMillisec))
                {
                    return new UserOptionsManagerSdk(new CameraSDK(conString)).GetUserSecurityLevel();
                }
            }
            catch { }

            return UserSecurityLevelType.Unknown;
        }

        public override UserSecurityLevelType GetUserSecurityLevel()
        {
            return GetUserSecurityLevelInternal();
        }

        protected UserSecurityLevelType GetUserSecurityLevelInternal()
        {
            // While disconnected, the cached securityLevel is returned without querying the
            // device. Otherwise an Unknown result, including when there is no user options
            // manager, logs a warning with the IP, the MAC (or "---" when absent) and the login.
            if (status == ConStatus.Disconnected)
                return securityLevel;

            IUserOptionsManager userOptionsManager = GetUserOptionsManager();
            UserSecurityLevelType result = UserSecurityLevelType.Unknown;
            if (userOptionsManager != null)
                result = userOptionsManager.GetUserSecurityLevel();
            if (result == UserSecurityLevelType.Unknown)
                log.WarnFormat(LogMessages.Log_UndefinedDeviceRights, conString.ip,
                    MacAddress != null ? MACAddress.MacAddressToString(MacAddress, ":") : "---",
                    _conString.login);
            return result;
        }

        #endregion //User/SecurityLevel...

        protected override BaseMaintenanceManager CreateMaintenanceManagerImpl()
        {
            return new MaintenanceManagerBSeries(this);
        }

        /// <summary>
        /// Each manager factory here returns null unless its capability flag is set, so callers
        /// must handle a missing manager.
        /// </summary>
        protected override ISipOptionsManager CreateSipOptionsManagerImpl()
        {
            if (!Capabilities.SipOptionsManagerSupported)
                return null;
            return new SipOptionsManager(this);
        }

        protected override ICloudSettingsManager CreateCloudSettingsManagerImpl()
        {
            if (!Capabilities.CloudSettingsManagerSupported)
                return null;
            return new CloudSettingsManager(this);
        }

        protected override IAccessControlSettingsManager CreateAccessControlSettingsManagerImpl()
        {
            if (!Capabilities.AccessControlSettingsManagerSupported)
                return null;
            return new AccessControlSettingsManager(this);
        }

        protected override IDateTimeSettingsManager CreateDateTimeSettingsManagerImpl()
        {
            if (!Capabilities.DateTimeSettingsManagerSupported)
                return null;
            return new Components.TFRDateTimeSettingsManager(this);
        }

        protected override IAccessEventManager CreateAccessEventManagerImpl()
        {
            if (!Capabilities.AccessEventManagerSupported)
                return null;
            return new Components.AccessEventManager(this);
        }

        protected override IIOControllerManager CreateIOControllerManagerImpl()
        {
            if (!Capabilities.IOControllerManagerSupported)
                return null;
            return new IOControllerManagerCgi(this);
        }

        protected override ILicensePlatesManager CreateLicensePlatesManagerImpl()
        {
            if (!Capabilities.LicensePlatesManagerSupported)
                return null;
            return new LicensePlatesManager(this);
        }

        public override CheckFirmwareStates CheckFirmwareVersion(string fullPath)
        {
            // Reports every firmware file as UnknownFileType without inspecting the path.
            return CheckFirmwareStates.UnknownFileType;
        }

        /// <summary>
        /// Получает версии микроядра и веб интерфейса устройства.
        /// </summary>
        /// <param name="connectionString">Параметры подключения на камеру.</param>
        /// <param name="kernelVersion">Версия микроядра.</param>
        /// <param name="webVersion">Версия веб интерфейса.</param>
        public static void GetFirmwareVersionByWeb(
            ConString connectionString, out BSeriesFirmwareVersion kernelVersion, out BSeriesFirmwareVersion webVersion)
        {
            // Requests for channels above 1 are serialised on firmwareByWebLockObject. Channel 1
            // or lower runs without the lock.
            if (connectionString.channel > 1)
            {
                lock (firmwareByWebLockObject)
                    GetFirmwareVersionByWebWithoutLock(connectionString, out kernelVersion, out webVersion);
            }
            else GetFirmwareVersionByWebWithoutLock(connectionString, out kernelVersion, out webVersion);
        }
    }
}
