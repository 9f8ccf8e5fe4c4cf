/*
 * Holds the full set of 24 per-camera alarms, each a DeviceAlarm built with its own AlarmType, and
 * exposes them through interface-typed properties. The constructor builds every alarm through a
 * protected virtual factory, so a camera-specific subclass can swap in alarms whose listeners talk
 * to its device; any factory that returns null is rejected. Callers then drive the alarms
 * together. CreateAlarmListeners creates and starts all listeners, DisposeAlarmListeners tears the
 * listeners down but keeps the alarms and their subscribers, and Dispose ends the alarms
 * themselves. Every bulk call walks the alarms in the same fixed order under
 * InternalDisposeLockObject.
 */
using System;
using Microsoft.Extensions.Logging;

namespace Peldatro.Camera
{
  public class DeviceAlarms : CheckDisposable, IDeviceAlarms
  {
    #region Fields

    /// <summary>
    /// Each field is readonly and set once in the constructor. The fields are protected so
    /// subclasses can reach the concrete alarm class, not just its interface.
    /// </summary>
    protected readonly MotionDetectorAlarm motionDetector;

    protected readonly PirMotionDetectorAlarm pirMotionDetector;
    protected readonly GeneralAlarm input;
    protected readonly GeneralAlarm deviceTamper;
    protected readonly IncomingCallAlarm incomingCall;
    protected readonly LockOpenAlarm lockOpen;
    
    protected readonly GeneralAlarm doorOpen;
    protected readonly GeneralAlarm doorLongOpen;
    protected readonly GeneralAlarm doorTamper;
    protected readonly GeneralAlarm advancedMotionDetector;
    protected readonly GeneralAlarm regionEntranceDetector;
    protected readonly GeneralAlarm regionExitDetector;
    protected readonly GeneralAlarm tamperDetector;
    protected readonly GeneralAlarm lineCrossingDetector;
    protected readonly GeneralAlarm loiteringDetector;
    protected readonly HumanDetectorAlarm humanDetector;
    /// <summary>
    /// The four people-counting alarms share one class and differ only in the AlarmType they are
    /// built with, so each keeps its own active alarms and subscribers.
    /// </summary>
    protected readonly PeopleCountingAlarm peopleCountingInDetector;
    protected readonly PeopleCountingAlarm peopleCountingOutDetector;
    protected readonly PeopleCountingAlarm peopleCountingSumDetector;
    protected readonly PeopleCountingAlarm peopleCountingCapacityDetector;
    /// <summary>
    /// Same pattern for the three face alarms.
    /// </summary>
    protected readonly FaceDetectorAlarm faceDetector;
    protected readonly FaceDetectorAlarm noFaceMaskDetector;
    protected readonly FaceDetectorAlarm highTemperatureDetector;
    protected readonly PersonPassAlarm personPass;

    #endregion Fields
    #region Protected Properties

    /// <summary>
    /// Read by every factory method, so it must be set before the first factory call in the
    /// constructor.
    /// </summary>
    protected IAMCamera Camera { get; private set; }
    /// <summary>
    /// The same logger is handed to every alarm. As an ILogger&lt;DeviceAlarms&gt; its category is
    /// DeviceAlarms, while each alarm's invoker names still tell the alarm types apart.
    /// </summary>
    protected ILogger Logger { get; }

    #endregion Protected Properties
    #region Public Properties

    /// <summary>
    /// Properties hand out the same instances held in the fields, typed as their interfaces; no
    /// copy or lazy creation happens here.
    /// </summary>
    public IMotionDetectorAlarm MotionDetector
    { 
      get { return motionDetector; }
    }

    public IPirMotionDetectorAlarm PirMotionDetector
    { 
      get { return pirMotionDetector; }
    }

    public IGeneralAlarm Input
    { 
      get { return input; }
    }

    public IGeneralAlarm DeviceTamper
    {
      get { return deviceTamper; }
    }

    public IIncomingCallAlarm IncomingCall
    { 
      get { return incomingCall; }
    }

    public ILockOpenAlarm LockOpen
    { 
      get { return lockOpen; }
    }

    public IGeneralAlarm DoorOpen
    {
      get { return doorOpen; }
    }

    public IGeneralAlarm DoorLongOpen
    {
      get { return doorLongOpen; }
    }

    public IGeneralAlarm DoorTamper
    {
      get { return doorTamper; }
    }

    public IGeneralAlarm AdvancedMotionDetector
    {
      get { return advancedMotionDetector; }
    }

    public IGeneralAlarm RegionEntranceDetector
    {
      get { return regionEntranceDetector; }
    }

    public IGeneralAlarm RegionExitDetector
    {
      get { return regionExitDetector; }
    }

    public IGeneralAlarm TamperDetector
    {
      get { return tamperDetector; }
    }

    public IGeneralAlarm LineCrossingDetector
    {
      get { return lineCrossingDetector; }
    }

    public IGeneralAlarm LoiteringDetector
    {
      get { return loiteringDetector; }
    }

    public IHumanDetectorAlarm HumanDetector
    {
      get { return humanDetector; }
    }

    public IPeopleCountingAlarm PeopleCountingInDetector
    {
      get { return peopleCountingInDetector; }
    }

    public IPeopleCountingAlarm PeopleCountingOutDetector
    {
      get { return peopleCountingOutDetector; }
    }

    public IPeopleCountingAlarm PeopleCountingSumDetector
    {
      get { return peopleCountingSumDetector; }
    }

    public IPeopleCountingAlarm PeopleCountingCapacityDetector
    {
      get { return peopleCountingCapacityDetector; }
    }

    public IFaceDetectorAlarm FaceDetector
    {
      get { return faceDetector; }
    }

    public IFaceDetectorAlarm NoFaceMaskDetector
    { 
      get { return noFaceMaskDetector; }
    }

    public IFaceDetectorAlarm HighTemperatureDetector
    {
      get { return highTemperatureDetector; }
    }

    public IPersonPassAlarm PersonPass
    { 
      get { return personPass; }
    }

    #endregion Public Properties

    public DeviceAlarms(IAMCamera camera, ILogger<DeviceAlarms> logger)
    {
      // Camera and Logger are assigned first because the factory methods read them.
      Camera = camera ?? throw new ArgumentNullException(nameof(camera));
      Logger = logger ?? throw new ArgumentNullException(nameof(logger));

      // These are virtual calls from a constructor, so an override runs before a derived class's
      // constructor body and must not rely on fields that body sets. A null result throws
      // ArgumentNullException named after the property, e.g. MotionDetector.
      motionDetector = CreateMotionDetectorImpl() ?? throw new ArgumentNullException(nameof(MotionDetector));
      pirMotionDetector = CreatePirMotionDetectorImpl() ?? throw new ArgumentNullException(nameof(PirMotionDetector));
      input = CreateInputImpl() ?? throw new ArgumentNullException(nameof(Input));
      deviceTamper = CreateDeviceTamperImpl() ?? throw new ArgumentNullException(nameof(DeviceTamper));
      incomingCall = CreateIncomingCallImpl() ?? throw new ArgumentNullException(nameof(IncomingCall));
      lockOpen = CreateLockOpenImpl() ?? throw new ArgumentNullException(nameof(LockOpen));
      doorOpen = CreateDoorOpenImpl() ?? throw new ArgumentNullException(nameof(DoorOpen));
      doorLongOpen = CreateDoorLongOpenImpl() ?? throw new ArgumentNullException(nameof(DoorLongOpen));
      doorTamper = CreateDoorTamperImpl() ?? throw new ArgumentNullException(nameof(DoorTamper));
      advancedMotionDetector = CreateAdvancedMotionDetectorImpl() ?? throw new ArgumentNullException(nameof(AdvancedMotionDetector));
      regionEntranceDetector = CreateRegionEntranceDetectorImpl() ?? throw new ArgumentNullException(nameof(RegionEntranceDetector));
      regionExitDetector = CreateRegionExitDetectorImpl() ?? throw new ArgumentNullException(nameof(RegionExitDetector));
      tamperDetector = CreateTamperDetectorImpl() ?? throw new ArgumentNullException(nameof(TamperDetector));
      lineCrossingDetector = CreateLineCrossingDetectorImpl() ?? throw new ArgumentNullException(nameof(LineCrossingDetector));
      loiteringDetector = CreateLoiteringDetectorImpl() ?? throw new ArgumentNullException(nameof(LoiteringDetector));
      humanDetector = CreateHumanDetectorImpl() ?? throw new ArgumentNullException(nameof(HumanDetector));
      peopleCountingInDetector = CreatePeopleCountingInDetectorImpl() ?? throw new ArgumentNullException(nameof(PeopleCountingInDetector));
      peopleCountingOutDetector = CreatePeopleCountingOutDetectorImpl() ?? throw new ArgumentNullException(nameof(PeopleCountingOutDetector));
      peopleCountingSumDetector = CreatePeopleCountingSumDetectorImpl() ?? throw new ArgumentNullException(nameof(PeopleCountingSumDetector));
      peopleCountingCapacityDetector = CreatePeopleCountingCapacityDetectorImpl() ?? throw new ArgumentNullException(nameof(PeopleCountingCapacityDetector));
      faceDetector = CreateFaceDetectorImpl() ?? throw new ArgumentNullException(nameof(FaceDetector));
      noFaceMaskDetector = CreateNoFaceMaskDetectorImpl() ?? throw new ArgumentNullException(nameof(NoFaceMaskDetector));
      highTemperatureDetector = CreateHighTemperatureDetectorImpl() ?? throw new ArgumentNullException(nameof(HighTemperatureDetector));
      personPass = CreatePersonPassImpl() ?? throw new ArgumentNullException(nameof(PersonPass));
    }

    /// <summary>
    /// To get a working listener, override a factory to return a subclass, since DeviceAlarm's own
    /// CreateAlarmListenerImpl returns null.
    /// </summary>
    protected virtual MotionDetectorAlarm CreateMotionDetectorImpl()
    {
      // The AlarmType passed here also names the alarm's invokers, e.g. Motion.AlarmStatusChanged.
      return new MotionDetectorAlarm(AlarmType.Motion, Camera, Logger);
    }

    protected virtual PirMotionDetectorAlarm CreatePirMotionDetectorImpl()
    {
      return new PirMotionDetectorAlarm(AlarmType.PirMotionDetector, Camera, Logger);
    }

    protected virtual GeneralAlarm CreateInputImpl()
    {
      // Input, DeviceTamper and the door, region, tamper, line-crossing and loitering alarms all
      // use plain GeneralAlarm, told apart only by AlarmType.
      return new GeneralAlarm(AlarmType.Input, Camera, Logger);
    }

    protected virtual GeneralAlarm CreateDeviceTamperImpl()
    {
      return new GeneralAlarm(AlarmType.DeviceTamper, Camera, Logger);
    }

    protected virtual IncomingCallAlarm CreateIncomingCallImpl()
    {
      return new IncomingCallAlarm(AlarmType.IncomingCall, Camera, Logger);
    }
    
    protected virtual LockOpenAlarm CreateLockOpenImpl()
    {
      return new LockOpenAlarm(AlarmType.LockOpen, Camera, Logger);
    }

    protected virtual GeneralAlarm CreateDoorOpenImpl()
    {
      return new GeneralAlarm(AlarmType.DoorOpen, Camera, Logger);
    }

    protected virtual GeneralAlarm CreateDoorLongOpenImpl()
    {
      return new GeneralAlarm(AlarmType.DoorLongOpen, Camera, Logger);
    }

    protected virtual GeneralAlarm CreateDoorTamperImpl()
    {
      return new GeneralAlarm(AlarmType.DoorTamper, Camera, Logger);
    }

    protected virtual GeneralAlarm CreateAdvancedMotionDetectorImpl()
    {
      return new GeneralAlarm(AlarmType.AdvancedMotionDetector, Camera, Logger);
    }

    protected virtual GeneralAlarm CreateRegionEntranceDetectorImpl()
    {
      return new GeneralAlarm(AlarmType.RegionEntranceDetector, Camera, Logger);
    }

    protected virtual GeneralAlarm CreateRegionExitDetectorImpl()
    {
      return new GeneralAlarm(AlarmType.RegionExitDetector, Camera, Logger);
    }

    protected virtual GeneralAlarm CreateTamperDetectorImpl()
    {
      return new GeneralAlarm(AlarmType.TamperDetector, Camera, Logger);
    }

    protected virtual GeneralAlarm CreateLineCrossingDetectorImpl()
    {
      return new GeneralAlarm(AlarmType.LineCrossingDetector, Camera, Logger);
    }

    protected virtual GeneralAlarm CreateLoiteringDetectorImpl()
    {
      return new GeneralAlarm(AlarmType.LoiteringDetector, Camera, Logger);
    }

    protected virtual HumanDetectorAlarm CreateHumanDetectorImpl()
    {
      return new HumanDetectorAlarm(AlarmType.HumanDetector, Camera, Logger);
    }

    protected virtual PeopleCountingAlarm CreatePeopleCountingInDetectorImpl()
    {
      // In, Out, Sum and Capacity counting each get a separate PeopleCountingAlarm instance built
      // here, so overriding one factory leaves the other three unchanged.
      return new PeopleCountingAlarm(AlarmType.PeopleCountingInDetector, Camera, Logger);
    }

    protected virtual PeopleCountingAlarm CreatePeopleCountingOutDetectorImpl()
    {
      return new PeopleCountingAlarm(AlarmType.PeopleCountingOutDetector, Camera, Logger);
    }

    protected virtual PeopleCountingAlarm CreatePeopleCountingSumDetectorImpl()
    {
      return new PeopleCountingAlarm(AlarmType.PeopleCountingSumDetector, Camera, Logger);
    }

    protected virtual PeopleCountingAlarm CreatePeopleCountingCapacityDetectorImpl()
    {
      return new PeopleCountingAlarm(AlarmType.PeopleCountingCapacityDetector, Camera, Logger);
    }

    protected virtual FaceDetectorAlarm CreateFaceDetectorImpl()
    {
      // The three face factories follow the same rule: one instance per AlarmType, each
      // overridable on its own.
      return new FaceDetectorAlarm(AlarmType.FaceDetector, Camera, Logger);
    }

    protected virtual FaceDetectorAlarm CreateNoFaceMaskDetectorImpl()
    {
      return new FaceDetectorAlarm(AlarmType.NoFaceMaskDetector, Camera, Logger);
    }

    protected virtual FaceDetectorAlarm CreateHighTemperatureDetectorImpl()
    {
      return new FaceDetectorAlarm(AlarmType.HighTemperatureDetector, Camera, Logger);
    }

    protected virtual PersonPassAlarm CreatePersonPassImpl()
    {
      return new PersonPassAlarm(AlarmType.PersonPass, Camera, Logger);
    }

    /// <summary>
    /// Runs in two passes: every alarm creates its listener, then every alarm is started. The
    /// second pass matters for handlers added before any listener existed, since those adds found
    /// no listener to start.
    /// </summary>
    public void CreateAlarmListeners()
    {
      lock (InternalDisposeLockObject)
      {
        if (IsDisposed)
          return;

        // create alarm listeners

        motionDetector.CreateAlarmListener();
        // Each CreateAlarmListener publishes and swallows its own exceptions, so one failing alarm
        // doesn't stop the rest. A repeat call skips alarms that already have a listener.
        pirMotionDetector.CreateAlarmListener();
        input.CreateAlarmListener();
        deviceTamper.CreateAlarmListener();
        incomingCall.CreateAlarmListener();
        lockOpen.CreateAlarmListener();
        doorOpen.CreateAlarmListener();
        doorLongOpen.CreateAlarmListener();
        doorTamper.CreateAlarmListener();
        advancedMotionDetector.CreateAlarmListener();
        regionEntranceDetector.CreateAlarmListener();
        regionExitDetector.CreateAlarmListener();
        tamperDetector.CreateAlarmListener();
        lineCrossingDetector.CreateAlarmListener();
        loiteringDetector.CreateAlarmListener();
        humanDetector.CreateAlarmListener();
        peopleCountingInDetector.CreateAlarmListener();
        peopleCountingOutDetector.CreateAlarmListener();
        peopleCountingSumDetector.CreateAlarmListener();
        peopleCountingCapacityDetector.CreateAlarmListener();
        faceDetector.CreateAlarmListener();
        noFaceMaskDetector.CreateAlarmListener();
        highTemperatureDetector.CreateAlarmListener();
        personPass.CreateAlarmListener();

        // start alarm listeners

        motionDetector.Start();
        // Start likewise publishes its errors rather than throwing, and starts only listeners that
        // already have AlarmStatusChanged subscribers.
        pirMotionDetector.Start();
        input.Start();
        deviceTamper.Start();
        incomingCall.Start();
        lockOpen.Start();
        doorOpen.Start();
        doorLongOpen.Start();
        doorTamper.Start();
        advancedMotionDetector.Start();
        regionEntranceDetector.Start();
        regionExitDetector.Start();
        tamperDetector.Start();
        lineCrossingDetector.Start();
        loiteringDetector.Start();
        humanDetector.Start();
        peopleCountingInDetector.Start();
        peopleCountingOutDetector.Start();
        peopleCountingSumDetector.Start();
        peopleCountingCapacityDetector.Start();
        faceDetector.Start();
        noFaceMaskDetector.Start();
        highTemperatureDetector.Start();
        personPass.Start();
      }
    }

    /// <summary>
    /// Stops each listener, raises off events for alarms still on, then disposes the listener. The
    /// alarms and their subscribers survive, so a later CreateAlarmListeners resumes delivery and
    /// its Start pass picks up those subscribers.
    /// </summary>
    public void DisposeAlarmListeners()
    {
      lock (InternalDisposeLockObject)
      {
        if (IsDisposed)
          return;

        // stop and dispose alarm listeners

        motionDetector.DisposeAlarmListener();
        // Each alarm returns at once when it has no listener, so calling this twice, or before
        // CreateAlarmListeners, changes nothing.
        pirMotionDetector.DisposeAlarmListener();
        input.DisposeAlarmListener();
        deviceTamper.DisposeAlarmListener();
        incomingCall.DisposeAlarmListener();
        lockOpen.DisposeAlarmListener();
        doorOpen.DisposeAlarmListener();
        doorLongOpen.DisposeAlarmListener();
        doorTamper.DisposeAlarmListener();
        advancedMotionDetector.DisposeAlarmListener();
        regionEntranceDetector.DisposeAlarmListener();
        regionExitDetector.DisposeAlarmListener();
        tamperDetector.DisposeAlarmListener();
        lineCrossingDetector.DisposeAlarmListener();
        loiteringDetector.DisposeAlarmListener();
        humanDetector.DisposeAlarmListener();
        peopleCountingInDetector.DisposeAlarmListener();
        peopleCountingOutDetector.DisposeAlarmListener();
        peopleCountingSumDetector.DisposeAlarmListener();
        peopleCountingCapacityDetector.DisposeAlarmListener();
        faceDetector.DisposeAlarmListener();
        noFaceMaskDetector.DisposeAlarmListener();
        highTemperatureDetector.DisposeAlarmListener();
        personPass.DisposeAlarmListener();
      }
    }

    #region IDisposable

    /// <summary>
    /// Disposes every alarm, which detaches and disposes its listener without raising off events;
    /// the readonly fields still reference the disposed alarms afterwards.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // dispose alarm listeners

        motionDetector.Dispose();
        pirMotionDetector.Dispose();
        input.Dispose();
        deviceTamper.Dispose();
        incomingCall.Dispose();
        lockOpen.Dispose();
        doorOpen.Dispose();
        doorLongOpen.Dispose();
        doorTamper.Dispose();
        advancedMotionDetector.Dispose();
        regionEntranceDetector.Dispose();
        regionExitDetector.Dispose();
        tamperDetector.Dispose();
        lineCrossingDetector.Dispose();
        loiteringDetector.Dispose();
        humanDetector.Dispose();
        peopleCountingInDetector.Dispose();
        peopleCountingOutDetector.Dispose();
        peopleCountingSumDetector.Dispose();
        peopleCountingCapacityDetector.Dispose();
        faceDetector.Dispose();
        noFaceMaskDetector.Dispose();
        highTemperatureDetector.Dispose();
        personPass.Dispose();

        // Only Camera is cleared; Logger keeps its reference.
        this.Camera = null;
      }
    }

    #endregion
  }
}
