/*
 * Wraps one camera object and turns its status, tour, alarm and people-count notifications into
 * application events published through AppEvents, while passing connection-state and tour changes
 * on to its own subscribers. A constructor either builds the camera through CamManager.CreateCam
 * or takes an existing one, then hooks only the status and tour events. Alarm handlers are
 * attached when a Connected status arrives and IsAlarmDisabled is false. Alarm and count handlers
 * build an Event inside a try block and publish it from finally only if building completed.
 * Dispose raises Disposing once, detaches the status handler, disconnects when needed and disposes
 * the camera.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using Peldatro.ApplicationLog;
using Peldatro.Camera;
using Peldatro.CameraStream;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.CamManager;

public class CamConnection
{
    /// <summary>
    /// The wrapped device; null when the factory returned none or after Dispose, which is why
    /// Status, Reconnect and Disconnect test it first.
    /// </summary>
    private IAMCamera camera;
    /// <summary>
    /// Backing delegates for the custom events below; their add accessors remove the handler before
    /// adding it, so registering the same handler twice leaves a single entry.
    /// </summary>
    private ConnectionStateChangedHandler connectionStateChanged;
    private TourStartedHandler tourStarted;
    private TourStopedHandler tourStoped;
    private EventHandler disposing;

    /// <summary>
    /// Last count seen for each people-count type; PublishPeopleCount reads it to drop repeated
    /// values and is the only code that touches it.
    /// </summary>
    private readonly Dictionary<Camera.PeopleCountType, ulong> peopleCount = new();

    /// <summary>
    /// Boxed bool that Dispose uses both as its lock target and as the already-disposed flag.
    /// </summary>
    protected object isDisposed = false;

    /// <summary>
    /// If CreateCam returns null, SubscribeToCameraEvent skips the hooks and Status reports
    /// Undefined.
    /// </summary>
    public CamConnection(CamType type, ConString conString, string camModel = null, bool isAlarmDisabled = false)
    {
        // Set before subscribing, so a status change raised as soon as the handlers are attached
        // already reads the intended value.
        IsAlarmDisabled = isAlarmDisabled;
        camera = CamManager.CreateCam(type, conString, camModel);
        SubscribeToCameraEvent(camera);
    }

    public CamConnection(IAMCamera cam, bool isAlarmDisabled = false)
    {
        IsAlarmDisabled = isAlarmDisabled;
        camera = cam;
        SubscribeToCameraEvent(cam);
    }

    public TimeSpan DefaultConnectionTimeOut
    {
        // A fixed one-minute span, built afresh on each read.
        get { return new TimeSpan(0, 1, 0); }
    }

    public bool DoNotCloseVideoStream { get; set; }

    public IAMCamera Camera
    {
        get { return camera; }
    }

    public ConStatus Status
    {
        get
        {
            // Falls back to Undefined when there is no camera, for example after Dispose.
            if (camera != null)
            {
                return camera.status;
            }
            return ConStatus.Undefined;
        }
    }

    public bool IsAlarmDisabled { get; set; }

    /// <summary>
    /// Synchronized accessors lock on this instance. The remove-then-add makes subscribing
    /// idempotent: adding handler H twice and removing it once leaves no H.
    /// </summary>
    public event ConnectionStateChangedHandler ConnectionStateChanged
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            connectionStateChanged -= value;
            connectionStateChanged += value;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            connectionStateChanged -= value;
        }
    }

    /// <summary>
    /// Same idempotent remove-then-add pattern as ConnectionStateChanged.
    /// </summary>
    public event TourStartedHandler TourStarted
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            tourStarted -= value;
            tourStarted += value;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            tourStarted -= value;
        }
    }

    /// <summary>
    /// Same idempotent remove-then-add pattern as ConnectionStateChanged.
    /// </summary>
    public event TourStopedHandler TourStoped
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            tourStoped -= value;
            tourStoped += value;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            tourStoped -= value;
        }
    }

    /// <summary>
    /// Same idempotent remove-then-add pattern; raised by Dispose before the camera is torn down.
    /// </summary>
    public event EventHandler Disposing
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            disposing -= value;
            disposing += value;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            disposing -= value;
        }
    }

    public void Reconnect()
    {
        // Zero means reconnect with no delay.
        Reconnect(0);
    }

    public void Reconnect(int delay)
    {
        if (camera != null)
        {
            // The delay is in milliseconds, as the TimeSpan overload below shows by converting
            // TotalMilliseconds.
            camera.ReconnectCam(delay);
        }
    }

    public void Reconnect(TimeSpan delay)
    {
        // Convert.ToInt32 rounds to the nearest integer and throws OverflowException above
        // int.MaxValue milliseconds, about 24.8 days; for example, 1.5 seconds becomes 1500.
        Reconnect(Convert.ToInt32(delay.TotalMilliseconds));
    }

    public void ConnectWithVideoStream(TimeSpan timeOut)
    {
        // Unlike Reconnect and Disconnect, this and Connect do not check for a null camera, so
        // they must be called before Dispose and only on a connection that has a camera.
        Camera.GetVideoStreamWithConnect(timeOut);
    }

    public void Connect(TimeSpan timeOut)
    {
        Camera.ConnectWithAdditionalFunction(ConnectAdditionalFunction.None, timeOut);
    }

    /// <summary>
    /// Only status and tour events are hooked here; alarm events wait for a Connected status in
    /// camera_CamStatusChanged.
    /// </summary>
    private void SubscribeToCameraEvent(IAMCamera eventSource)
    {
        if (eventSource == null)
        {
            return;
        }
        eventSource.CamStatusChanged += camera_CamStatusChanged;
        eventSource.TourStartedHandlers += camera_TourStartedHandlers;
        eventSource.TourStopedHandlers += camera_TourStopedHandlers;
    }

    /// <summary>
    /// Identifies the camera to event consumers by IP, MAC address, channel name and channel
    /// number.
    /// </summary>
    private static CamInfoForEvent CreateCamInfo(IAMCamera device)
    {
        return new CamInfoForEvent(device.conString.ip, device.MacAddress, device.ChannelName, device.conString.channel);
    }

    private static string AppendStatusNote(string message, IAMCamera device)
    {
        string note = device.Note.CameraStatusChangeNote;
        // A non-blank note is appended in parentheses; for example, message "Connection error"
        // with note "timeout" gives "Connection error (timeout)". A whitespace-only note adds
        // nothing.
        return message + (note.Trim().Length > 0 ? " (" + note + ")" : "");
    }

    /// <summary>
    /// Motion and input alarms are hooked only if the device reports support for them. The
    /// output-contact handler needs both sensor support and IO controller capability. The analytic
    /// detectors below are hooked without any capability check.
    /// </summary>
    private void SubscribeToAlarms(IAMCamera device)
    {
        if (device.IsMotionDetectorSupport)
        {
            device.MotionDetectorAlarm += PublishAlarmSignal;
        }
        if (device.IsSensorSupport)
        {
            device.InputAlarm += PublishAlarmSignal;
        }
        if (device.IsOutputSensorSupported && device.Capabilities.IOControllerManagerSupported)
        {
            // The remove before the add keeps a single output-contact handler across repeated
            // subscriptions.
            device.IOControllerManager.OutputContactStateChanged -= camera_ChangeStateOutputContact;
            device.IOControllerManager.OutputContactStateChanged += camera_ChangeStateOutputContact;
        }

        // Each detector is cast to its IDeviceAlarm form to reach AlarmStatusChangedObserve. The
        // face-type detectors carry FaceDetectorEventArgs, which PublishAlarmSignal casts back to
        // read the name and temperature.
        var alarms = device.Alarms;
        ((IDeviceAlarm<AlarmStatusChangedArgs>)alarms.AdvancedMotionDetector).AlarmStatusChangedObserve += PublishAlarmSignal;
        ((IDeviceAlarm<AlarmStatusChangedArgs>)alarms.RegionEntranceDetector).AlarmStatusChangedObserve += PublishAlarmSignal;
        ((IDeviceAlarm<AlarmStatusChangedArgs>)alarms.RegionExitDetector).AlarmStatusChangedObserve += PublishAlarmSignal;
        ((IDeviceAlarm<AlarmStatusChangedArgs>)alarms.TamperDetector).AlarmStatusChangedObserve += PublishAlarmSignal;
        ((IDeviceAlarm<AlarmStatusChangedArgs>)alarms.LineCrossingDetector).AlarmStatusChangedObserve += PublishAlarmSignal;
        ((IDeviceAlarm<AlarmStatusChangedArgs>)alarms.LoiteringDetector).AlarmStatusChangedObserve += PublishAlarmSignal;
        ((IDeviceAlarm<AlarmStatusChangedArgs>)alarms.HumanDetector).AlarmStatusChangedObserve += PublishAlarmSignal;
        ((IDeviceAlarm<AlarmStatusChangedArgs>)alarms.PeopleCountingInDetector).AlarmStatusChangedObserve += PublishAlarmSignal;
        // People-counting detectors also report running totals, which go to PublishPeopleCount
        // rather than the alarm path.
        alarms.PeopleCountingInDetector.PeopleCountReceivedObserve += PublishPeopleCount;
        ((IDeviceAlarm<AlarmStatusChangedArgs>)alarms.PeopleCountingOutDetector).AlarmStatusChangedObserve += PublishAlarmSignal;
        alarms.PeopleCountingOutDetector.PeopleCountReceivedObserve += PublishPeopleCount;
        ((IDeviceAlarm<AlarmStatusChangedArgs>)alarms.PeopleCountingSumDetector).AlarmStatusChangedObserve += PublishAlarmSignal;
        alarms.PeopleCountingSumDetector.PeopleCountReceivedObserve += PublishPeopleCount;
        ((IDeviceAlarm<AlarmStatusChangedArgs>)alarms.PeopleCountingCapacityDetector).AlarmStatusChangedObserve += PublishAlarmSignal;
        alarms.PeopleCountingCapacityDetector.PeopleCountReceivedObserve += PublishPeopleCount;
        ((IDeviceAlarm<FaceDetectorEventArgs>)alarms.FaceDetector).AlarmStatusChangedObserve += PublishAlarmSignal;
        ((IDeviceAlarm<FaceDetectorEventArgs>)alarms.NoFaceMaskDetector).AlarmStatusChangedObserve += PublishAlarmSignal;
        ((IDeviceAlarm<FaceDetectorEventArgs>)alarms.HighTemperatureDetector).AlarmStatusChangedObserve += PublishAlarmSignal;
    }

    /// <summary>
    /// Failures are published as AutorunTourStartException, except when a missing embedded-database
    /// library caused them. A ThreadAbortException is swallowed without publishing.
    /// </summary>
    private void StartAutorunTour()
    {
        try
        {
            Camera.PtzController.AutorunTour(Camera);
        }
        catch (ThreadAbortException)
        {
        }
        catch (Exception ex)
        {
            bool isMissingEmbeddedDb = false;
            // Walks the whole InnerException chain, so a DllNotFoundException naming fbembed is
            // recognised even when it is wrapped several layers deep.
            for (Exception inner = ex; inner != null; inner = inner.InnerException)
            {
                if (inner is DllNotFoundException && inner.Message.Contains("fbembed"))
                {
                    isMissingEmbeddedDb = true;
                    break;
                }
            }
            if (!isMissingEmbeddedDb)
            {
                ExceptionManager.Publish(new AutorunTourStartException(camera.conString, ex), null, null, 0);
            }
        }
    }

    /// <summary>
    /// The status arrives boxed and is unboxed to ConStatus. Each listed state produces one
    /// application event carrying CreateCamInfo, and states not listed produce none.
    /// </summary>
    private void camera_CamStatusChanged(object sender, object status)
    {
        IAMCamera device = sender as IAMCamera;
        ConStatus state = (ConStatus)status;
        try
        {
            switch (state)
            {
                case ConStatus.Connected:
                    // Alarms are hooked on every Connected status unless the connection was
                    // created or later set with alarms disabled.
                    if (!IsAlarmDisabled)
                    {
                        SubscribeToAlarms(device);
                    }
                    // The login event and the autorun tour happen only while the video stream is
                    // starting or started. A connection without a stream still gets its alarm
                    // hooks but logs nothing.
                    if (device.VideoStreamState == StreamState.Starting || device.VideoStreamState == StreamState.Started)
                    {
                        AppEvents.OnAppEvent(new Event(string.Format(EventMessage.CamLogin, device.conString.login), EventType.Information, EventName.CamLogin)
                        {
                            Param = CreateCamInfo(device)
                        });
                        StartAutorunTour();
                    }
                    break;
                // ConnectionError, VideoLost and Error get the device note appended. Disconnected
                // and Reconnect use the bare message.
                case ConStatus.ConnectionError:
                    AppEvents.OnAppEvent(new Event(AppendStatusNote(EventMessage.CamConnectionErr, device), EventType.Error, EventName.CamConnectionErr)
                    {
                        Param = CreateCamInfo(device)
                    });
                    break;
                case ConStatus.Disconnected:
                    AppEvents.OnAppEvent(new Event(EventMessage.CamLogout, EventType.Information, EventName.CamLogout)
                    {
                        Param = CreateCamInfo(device)
                    });
                    break;
                case ConStatus.Reconnect:
                    AppEvents.OnAppEvent(new Event(EventMessage.CamReconnect, EventType.Error, EventName.CamReconnect)
                    {
                        Param = CreateCamInfo(device)
                    });
                    break;
                case ConStatus.VideoLost:
                    AppEvents.OnAppEvent(new Event(AppendStatusNote(EventMessage.CamVideoLost, device), EventType.Error, EventName.CamVideoLost)
                    {
                        Param = CreateCamInfo(device)
                    });
                    break;
                // Uses the video-stream error text but the connection-error event name.
                case ConStatus.Error:
                    AppEvents.OnAppEvent(new Event(AppendStatusNote(EventMessage.GetVideoStreamErr, device), EventType.Error, EventName.CamConnectionErr)
                    {
                        Param = CreateCamInfo(device)
                    });
                    break;
            }
        }
        finally
        {
            // Runs even when building or publishing the event throws, so subscribers always learn
            // the new state. Any such exception still propagates afterwards.
            OnConnectionStateChanged(this, state);
        }
    }

    private void camera_TourStopedHandlers(IAMCamera sender)
    {
        OnTourStoped(sender);
    }

    private void camera_TourStartedHandlers(IAMCamera sender, int tourNum)
    {
        OnTourStarted(sender, tourNum);
    }

    /// <summary>
    /// Traced mapping: with no error, IsClosed true gives Opened and false gives Closed; with an
    /// error, IsClosed true gives ErrorClosing and false gives ErrorOpening.
    /// </summary>
    private void camera_ChangeStateOutputContact(object sender, OutputContactStateChangedEventArgs e)
    {
        IAMCamera device = e.Device;
        CloseOutputContactState state;
        if (e.Error == null)
        {
            state = e.IsClosed ? CloseOutputContactState.Opened : CloseOutputContactState.Closed;
        }
        else
        {
            state = e.IsClosed ? CloseOutputContactState.ErrorClosing : CloseOutputContactState.ErrorOpening;
        }
        // The contact number is shown only when the device has more than one output contact
        // program.
        RegisterEventCloseOutputContact(device, e.NumberContact, device.OutputContactProgramList.Length > 1, state, e.IsExternal);
    }

    private void RegisterEventCloseOutputContact(IAMCamera device, int numberContact, bool showOutputContactName, CloseOutputContactState status, bool isExternal)
    {
        string deviceName = device.DeviceName;
        // The contact index is turned into a one-based label. For example, index 0 gives "1" and
        // index 2 gives "3" on a multi-contact device, while a single-contact device always shows
        // "1".
        string contactName = showOutputContactName ? (numberContact + 1).ToString() : "1";
        string message = "";
        switch (status)
        {
            case CloseOutputContactState.Opened:
                // The external flag selects a different message only for successful changes; the
                // error states have one message each.
                message = isExternal ? EventMessage.ActivateRelayDeviceExternal : EventMessage.ActivateRelayDevice;
                break;
            case CloseOutputContactState.Closed:
                message = isExternal ? EventMessage.DeactivateRelayDeviceExternal : EventMessage.DeactivateRelayDevice;
                break;
            case CloseOutputContactState.ErrorOpening:
                message = EventMessage.ErrorActivateRelayDevice;
                break;
            case CloseOutputContactState.ErrorClosing:
                message = EventMessage.ErrorDeactivateRelayDevice;
                break;
        }
        // The message is formatted with the contact label as {0} and the device name as {1}. Every
        // outcome uses the Relay type and the same event name, and Param is the device itself
        // rather than a CamInfoForEvent.
        AppEvents.OnAppEvent(new Event(string.Format(message, contactName, deviceName), EventType.Relay, EventName.OpeningRelayIntercom)
        {
            Param = device
        });
    }

    private static Event CreateOnOffEvent(bool isOn, string onMessage, string offMessage, EventType type, string onName, string offName)
    {
        // Picks the message and the event name together, so an on or off alarm never mixes the two
        // pairs.
        return isOn ? new Event(onMessage, type, onName) : new Event(offMessage, type, offName);
    }

    /// <summary>
    /// Ignores senders that are not cameras. isReady becomes true only when the try block
    /// completes, so an exception or thread abort while building leaves nothing to publish in
    /// finally.
    /// </summary>
    private void PublishAlarmSignal(object sender, AlarmStatusChangedArgs args)
    {
        IAMCamera device = sender as IAMCamera;
        if (device == null)
        {
            return;
        }
        bool isReady = false;
        Event appEvent = null;
        try
        {
            bool isOn = args.IsAlarmOn;
            switch (args.AlarmType)
            {
                case AlarmType.Motion:
                    appEvent = CreateOnOffEvent(isOn, EventMessage.MotionDetectOn, EventMessage.MotionDetectOff, EventType.CamMotionAlarm, EventName.CamMotionDetectOn, EventName.CamMotionDetectOff);
                    break;
                case AlarmType.Input:
                    // Input alarms on intercom devices are reported as call-button presses rather
                    // than sensor alarms.
                    if (device.IsIntercom)
                    {
                        appEvent = CreateOnOffEvent(isOn, EventMessage.CallButtonOn, EventMessage.CallButtonOff, EventType.CallButton, EventName.CamCallButtonAlarmOn, EventName.CamCallButtonAlarmOff);
                    }
                    else
                    {
                        appEvent = CreateOnOffEvent(isOn, EventMessage.SensorAlarmOn, EventMessage.SensorAlarmOff, EventType.CamSensorAlarm, EventName.CamSensorAlarmOn, EventName.CamSensorAlarmOff);
                    }
                    break;
                case AlarmType.AdvancedMotionDetector:
                    appEvent = CreateOnOffEvent(isOn, EventMessage.AdvancedMotionDetectOn, EventMessage.AdvancedMotionDetectOff, EventType.CamAdvancedMotionAlarm, EventName.CamAdvancedMotionDetectOn, EventName.CamAdvancedMotionDetectOff);
                    break;
                case AlarmType.RegionEntranceDetector:
                    appEvent = CreateOnOffEvent(isOn, EventMessage.RegionEntranceDetectOn, EventMessage.RegionEntranceDetectOff, EventType.CamRegionEntranceAlarm, EventName.CamRegionEntranceDetectOn, EventName.CamRegionEntranceDetectOff);
                    break;
                case AlarmType.RegionExitDetector:
                    appEvent = CreateOnOffEvent(isOn, EventMessage.RegionExitDetectOn, EventMessage.RegionExitDetectOff, EventType.CamRegionExitAlarm, EventName.CamRegionExitDetectOn, EventName.CamRegionExitDetectOff);
                    break;
                case AlarmType.TamperDetector:
                    appEvent = CreateOnOffEvent(isOn, EventMessage.TamperDetectOn, EventMessage.TamperDetectOff, EventType.CamTamperAlarm, EventName.CamTamperDetectOn, EventName.CamTamperDetectOff);
                    break;
                case AlarmType.LineCrossingDetector:
                    appEvent = CreateOnOffEvent(isOn, EventMessage.LineCrossingDetectOn, EventMessage.LineCrossingDetectOff, EventType.CamLineCrossingAlarm, EventName.CamLineCrossingDetectOn, EventName.CamLineCrossingDetectOff);
                    break;
                case AlarmType.LoiteringDetector:
                    appEvent = CreateOnOffEvent(isOn, EventMessage.LoiteringDetectOn, EventMessage.LoiteringDetectOff, EventType.CamLoiteringAlarm, EventName.CamLoiteringDetectOn, EventName.CamLoiteringDetectOff);
                    break;
                case AlarmType.HumanDetector:
                    appEvent = CreateOnOffEvent(isOn, EventMessage.HumanDetectOn, EventMessage.HumanDetectOff, EventType.CamHumanAlarm, EventName.CamHumanDetectOn, EventName.CamHumanDetectOff);
                    break;
                case AlarmType.PeopleCountingInDetector:
                    appEvent = CreateOnOffEvent(isOn, EventMessage.PeopleCountingInDetectOn, EventMessage.PeopleCountingInDetectOff, EventType.CamPeopleCountingInAlarm, EventName.CamPeopleCountingInDetectOn, EventName.CamPeopleCountingInDetectOff);
                    break;
                case AlarmType.PeopleCountingOutDetector:
                    appEvent = CreateOnOffEvent(isOn, EventMessage.PeopleCountingOutDetectOn, EventMessage.PeopleCountingOutDetectOff, EventType.CamPeopleCountingOutAlarm, EventName.CamPeopleCountingOutDetectOn, EventName.CamPeopleCountingOutDetectOff);
                    break;
                case AlarmType.PeopleCountingSumDetector:
                    appEvent = CreateOnOffEvent(isOn, EventMessage.PeopleCountingSumDetectOn, EventMessage.PeopleCountingSumDetectOff, EventType.CamPeopleCountingSumAlarm, EventName.CamPeopleCountingSumDetectOn, EventName.CamPeopleCountingSumDetectOff);
                    break;
                case AlarmType.PeopleCountingCapacityDetector:
                    appEvent = CreateOnOffEvent(isOn, EventMessage.PeopleCountingCapacityDetectOn, EventMessage.PeopleCountingCapacityDetectOff, EventType.CamPeopleCountingCapacityAlarm, EventName.CamPeopleCountingCapacityDetectOn, EventName.CamPeopleCountingCapacityDetectOff);
                    break;
                case AlarmType.FaceDetector:
                    // Face, no-mask and high-temperature detectors publish only when the alarm
                    // turns on; their off transitions produce no event.
                    if (isOn)
                    {
                        appEvent = new Event(string.Format(EventMessage.FaceDetect, FormatFaceDetectorEventArgs((FaceDetectorEventArgs)args)), EventType.CamFaceAlarm, EventTypeStr.CamFaceDetectorEventType);
                    }
                    break;
                case AlarmType.NoFaceMaskDetector:
                    if (isOn)
                    {
                        appEvent = new Event(string.Format(EventMessage.NoFaceMaskDetect, FormatFaceDetectorEventArgs((FaceDetectorEventArgs)args)), EventType.CamNoFaceMaskAlarm, EventTypeStr.CamNoFaceMaskDetectorEventType);
                    }
                    break;
                case AlarmType.HighTemperatureDetector:
                    if (isOn)
                    {
                        appEvent = new Event(string.Format(EventMessage.HighTemperatureDetect, FormatFaceDetectorEventArgs((FaceDetectorEventArgs)args)), EventType.CamHighTemperatureAlarm, EventTypeStr.CamHighTemperatureDetectorEventType);
                    }
                    break;
            }
            if (appEvent != null)
            {
                // Param is this connection's camera field, not the sender.
                appEvent.Param = camera;
            }
            isReady = true;
        }
        catch (ThreadAbortException)
        {
        }
        catch (Exception ex)
        {
            ExceptionManager.Publish(new AlarmEventsRegistrationException(camera.conString, ex), null, null, 0);
        }
        finally
        {
            if (appEvent != null && isReady)
            {
                AppEvents.OnAppEvent(appEvent);
            }
        }
    }

    /// <summary>
    /// Joins the person name, or the unidentified-person text when the name is null, with the
    /// formatted temperature if one is present, separated by ", ". Only the temperature part is
    /// lower-cased.
    /// </summary>
    private static string FormatFaceDetectorEventArgs(FaceDetectorEventArgs args)
    {
        var parts = new List<string>();
        parts.Add(args.Name ?? EventMessage.UnidentifiedPerson);
        if (args.Temperature.HasValue)
        {
            parts.Add(string.Format(EventMessage.Temperature, args.Temperature).ToLower());
        }
        return string.Join(", ", parts);
    }

    /// <summary>
    /// Publishes a count only when it differs from the last value stored for its type; for example,
    /// In counts 5, 5, 6 publish 5 and then 6. Each type is tracked separately, and the first count
    /// of a type always publishes.
    /// </summary>
    private void PublishPeopleCount(object sender, PeopleCountReceivedEventArgs args)
    {
        if (!(sender is IAMCamera))
        {
            return;
        }
        bool isReady = false;
        Event appEvent = null;
        try
        {
            ulong lastCount;
            if (peopleCount.TryGetValue(args.Type, out lastCount) && args.Count == lastCount)
            {
                // Returning here still runs finally, but appEvent is null and isReady is false, so
                // nothing is published.
                return;
            }
            // The count is stored before the event is built, so a failure afterwards still
            // suppresses the same value next time.
            peopleCount[args.Type] = args.Count;
            switch (args.Type)
            {
                case PeopleCountType.In:
                    appEvent = new Event(string.Format(EventMessage.PeopleCountingInCount, args.Count), EventType.CamPeopleCounting, EventName.CamPeopleCountingInDetectOn);
                    break;
                case PeopleCountType.Out:
                    appEvent = new Event(string.Format(EventMessage.PeopleCountingOutCount, args.Count), EventType.CamPeopleCounting, EventName.CamPeopleCountingOutDetectOn);
                    break;
                case PeopleCountType.Sum:
                    appEvent = new Event(string.Format(EventMessage.PeopleCountingSumCount, args.Count), EventType.CamPeopleCounting, EventName.CamPeopleCountingSumDetectOn);
                    break;
                case PeopleCountType.Capacity:
                    appEvent = new Event(string.Format(EventMessage.PeopleCountingCapacityCount, args.Count), EventType.CamPeopleCounting, EventName.CamPeopleCountingCapacityDetectOn);
                    break;
            }
            if (appEvent != null)
            {
                appEvent.Param = camera;
            }
            isReady = true;
        }
        catch (ThreadAbortException)
        {
        }
        catch (Exception ex)
        {
            ExceptionManager.Publish(new AlarmEventsRegistrationException(camera.conString, ex), null, null, 0);
        }
        finally
        {
            if (appEvent != null && isReady)
            {
                AppEvents.OnAppEvent(appEvent);
            }
        }
    }

    public void Disconnect()
    {
        if (Camera != null)
        {
            Camera.Disconnect();
        }
    }

    /// <summary>
    /// Each handler is invoked separately through reflection, so an exception from one is published
    /// as CamConnectionStatusChangedProcessingException and the remaining handlers still run.
    /// </summary>
    private void OnConnectionStateChanged(CamConnection sender, ConStatus status)
    {
        if (connectionStateChanged == null)
        {
            return;
        }
        foreach (Delegate handler in connectionStateChanged.GetInvocationList())
        {
            try
            {
                handler.Method.Invoke(handler.Target, new object[] { sender, status });
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new CamConnectionStatusChangedProcessingException(sender.camera.conString, ex), null, null, 0);
            }
        }
    }

    private void OnTourStarted(IAMCamera sender, int tourNum)
    {
        // Tour events call their handlers directly, so a handler's exception propagates back to
        // the camera's raising code.
        tourStarted?.Invoke(sender, tourNum);
    }

    private void OnTourStoped(IAMCamera sender)
    {
        tourStoped?.Invoke(sender);
    }

    private void OnDisposing(object sender, EventArgs e)
    {
        disposing?.Invoke(sender, e);
    }

    /// <summary>
    /// Only the first call proceeds; later calls return at once. Afterwards camera is null, so
    /// Status is Undefined and Reconnect and Disconnect do nothing.
    /// </summary>
    public void Dispose()
    {
        lock (isDisposed)
        {
            if ((bool)isDisposed)
            {
                return;
            }
            isDisposed = true;
        }

        // Raised before teardown, with null EventArgs, so handlers can still reach Camera.
        OnDisposing(this, null);

        if (camera == null)
        {
            return;
        }
        // Only the status handler is detached here; the tour and alarm subscriptions stay attached
        // to the camera object.
        camera.CamStatusChanged -= camera_CamStatusChanged;
        // Disconnect is skipped when the camera already reports Disconnected.
        if (camera.status != ConStatus.Disconnected)
        {
            camera.Disconnect();
        }
        try
        {
            ((IDisposable)camera).Dispose();
        }
        catch
        {
        }
        camera = null;
    }

    /// <summary>
    /// Outcome of an output-contact change as logged by RegisterEventCloseOutputContact; the two
    /// error values come from changes that reported an Error.
    /// </summary>
    protected enum CloseOutputContactState
    {
        Opened,
        Closed,
        ErrorOpening,
        ErrorClosing,
    }
}
