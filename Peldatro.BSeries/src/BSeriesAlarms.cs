/*
 * Supplies B-series versions of the camera's alarm objects and the listeners behind them.
 * BSeriesAlarms overrides one factory method per alarm kind and passes each new alarm the matching
 * AlarmType, the shared camera and the logger. Each alarm class answers two questions: which
 * listener type it uses, and how to build that listener. The answer comes from a camera capability
 * flag or from the incoming-call protocol in the camera's support functions. A null answer means
 * no listener for that alarm. The incoming-call alarm also enables all sensor pins on the device
 * in the background before its listener starts.
 */
using Peldatro.Camera;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Microsoft.Extensions.Logging;

namespace Peldatro.BSeries
    {
    /// <summary>
    /// Each override builds the B-series alarm for one kind and fixes its AlarmType here, so the
    /// alarm object reports under the type that matches the factory slot it fills.
    /// </summary>
    public class BSeriesAlarms : DeviceAlarms
        {
        #region Constructors

        public BSeriesAlarms(IAMCamera camera, ILogger<DeviceAlarms> logger)
            : base(camera, logger)
            {
            }

        #endregion

        #region Creating instances

        protected override MotionDetectorAlarm CreateMotionDetectorImpl()
            {
            return new BSeriesMotionDetectorAlarm(AlarmType.Motion, Camera, Logger);
            }

        protected override PirMotionDetectorAlarm CreatePirMotionDetectorImpl()
            {
            return new BSeriesPirMotionDetectorAlarm(AlarmType.PirMotionDetector, Camera, Logger);
            }

        protected override GeneralAlarm CreateInputImpl()
            {
            return new BSeriesInputAlarm(AlarmType.Input, Camera, Logger);
            }

        protected override GeneralAlarm CreateDeviceTamperImpl()
            {
            return new BSeriesDeviceTamperAlarm(AlarmType.DeviceTamper, Camera, Logger);
            }

        protected override IncomingCallAlarm CreateIncomingCallImpl()
            {
            return new BSeriesIncomingCallAlarm(AlarmType.IncomingCall, Camera, Logger);
            }

        protected override LockOpenAlarm CreateLockOpenImpl()
            {
            return new BSeriesLockOpenAlarm(AlarmType.LockOpen, Camera, Logger);
            }

        protected override GeneralAlarm CreateDoorOpenImpl()
            {
            return new BSeriesDoorOpenAlarm(AlarmType.DoorOpen, Camera, Logger);
            }

        protected override GeneralAlarm CreateDoorLongOpenImpl()
            {
            return new BSeriesDoorLongOpenAlarm(AlarmType.DoorLongOpen, Camera, Logger);
            }

        protected override GeneralAlarm CreateDoorTamperImpl()
            {
            return new BSeriesDoorTamperAlarm(AlarmType.DoorTamper, Camera, Logger);
            }

        protected override FaceDetectorAlarm CreateFaceDetectorImpl()
            {
            return new BSeriesFaceDetectorAlarm(AlarmType.FaceDetector, Camera, Logger);
            }

        /// <summary>
        /// The no-face-mask and high-temperature detectors fill FaceDetectorAlarm slots. Callers
        /// see them as face detector alarms, told apart only by their own AlarmType.
        /// </summary>
        protected override FaceDetectorAlarm CreateNoFaceMaskDetectorImpl()
            {
            return new BSeriesNoFaceMaskDetectorAlarm(AlarmType.NoFaceMaskDetector, Camera, Logger);
            }

        protected override FaceDetectorAlarm CreateHighTemperatureDetectorImpl()
            {
            return new BSeriesHighTemperatureDetectorAlarm(AlarmType.HighTemperatureDetector, Camera, Logger);
            }

        protected override PersonPassAlarm CreatePersonPassImpl()
            {
            return new BSeriesPersonPassAlarm(AlarmType.PersonPass, Camera, Logger);
            }

        #endregion
        }

    /// <summary>
    /// Device tamper, door open, door long open and door tamper alarms share one pattern. A
    /// capability flag on the camera gates both the listener type and the listener instance. When
    /// supported, the listener is a CGIv2r1 listener with no pin number (PinNo.None).
    /// </summary>
    public class BSeriesDeviceTamperAlarm : GeneralAlarm
        {
        public BSeriesDeviceTamperAlarm(AlarmType alarmType, IAMCamera camera, ILogger logger)
            : base(alarmType, camera, logger)
            {
            }

        /// <summary>
        /// Returning null here, and in CreateAlarmListenerImpl, when the capability is off means no
        /// listener is reported or built. The two checks use the same flag so the reported type
        /// matches the created instance.
        /// </summary>
        protected override System.Type GetAlarmListenerType()
            {
            if (!Camera.Capabilities.Alarms.DeviceTamperSupported)
                {
                return null;
                }

            return typeof(AlarmListeners.BSeries.AlarmListenerCGIv2r1);
            }

        protected override AlarmListeners.BaseAlarmListener CreateAlarmListenerImpl()
            {
            if (!Camera.Capabilities.Alarms.DeviceTamperSupported)
                {
                return null;
                }

            // The AlarmType passed to the listener is the literal DeviceTamper value, not the
            // constructor argument.
            return new AlarmListeners.BSeries.AlarmListenerCGIv2r1(Camera.conString, AlarmType.DeviceTamper, (int)PinNo.None);
            }
        }

    /// <summary>
    /// Same gating as the device tamper alarm, keyed on DoorLongOpenSupported.
    /// </summary>
    public class BSeriesDoorLongOpenAlarm : GeneralAlarm
        {
        public BSeriesDoorLongOpenAlarm(AlarmType alarmType, IAMCamera camera, ILogger logger)
            : base(alarmType, camera, logger)
            {
            }

        protected override System.Type GetAlarmListenerType()
            {
            if (!Camera.Capabilities.Alarms.DoorLongOpenSupported)
                {
                return null;
                }

            return typeof(AlarmListeners.BSeries.AlarmListenerCGIv2r1);
            }

        protected override AlarmListeners.BaseAlarmListener CreateAlarmListenerImpl()
            {
            if (!Camera.Capabilities.Alarms.DoorLongOpenSupported)
                {
                return null;
                }

            return new AlarmListeners.BSeries.AlarmListenerCGIv2r1(Camera.conString, AlarmType.DoorLongOpen, (int)PinNo.None);
            }
        }

    /// <summary>
    /// Same gating as the device tamper alarm, keyed on DoorOpenSupported.
    /// </summary>
    public class BSeriesDoorOpenAlarm : GeneralAlarm
        {
        public BSeriesDoorOpenAlarm(AlarmType alarmType, IAMCamera camera, ILogger logger)
            : base(alarmType, camera, logger)
            {
            }

        protected override System.Type GetAlarmListenerType()
            {
            if (!Camera.Capabilities.Alarms.DoorOpenSupported)
                {
                return null;
                }

            return typeof(AlarmListeners.BSeries.AlarmListenerCGIv2r1);
            }

        protected override AlarmListeners.BaseAlarmListener CreateAlarmListenerImpl()
            {
            if (!Camera.Capabilities.Alarms.DoorOpenSupported)
                {
                return null;
                }

            return new AlarmListeners.BSeries.AlarmListenerCGIv2r1(Camera.conString, AlarmType.DoorOpen, (int)PinNo.None);
            }
        }

    /// <summary>
    /// Same gating as the device tamper alarm, keyed on DoorTamperSupported.
    /// </summary>
    public class BSeriesDoorTamperAlarm : GeneralAlarm
        {
        public BSeriesDoorTamperAlarm(AlarmType alarmType, IAMCamera camera, ILogger logger)
            : base(alarmType, camera, logger)
            {
            }

        protected override System.Type GetAlarmListenerType()
            {
            if (!Camera.Capabilities.Alarms.DoorTamperSupported)
                {
                return null;
                }

            return typeof(AlarmListeners.BSeries.AlarmListenerCGIv2r1);
            }

        protected override AlarmListeners.BaseAlarmListener CreateAlarmListenerImpl()
            {
            if (!Camera.Capabilities.Alarms.DoorTamperSupported)
                {
                return null;
                }

            return new AlarmListeners.BSeries.AlarmListenerCGIv2r1(Camera.conString, AlarmType.DoorTamper, (int)PinNo.None);
            }
        }

    /// <summary>
    /// Chooses its listener from the camera's incoming-call protocol instead of a capability flag.
    /// Before its listener starts, it also makes sure every sensor pin on the device is enabled.
    /// </summary>
    public class BSeriesIncomingCallAlarm : IncomingCallAlarm
        {
        public BSeriesIncomingCallAlarm(AlarmType alarmType, IAMCamera camera, ILogger logger)
            : base(alarmType, camera, logger)
            {
            }

        /// <summary>
        /// Maps the protocol to a listener class. Both CGIv1r2 variants share one class and both
        /// CGIv2r1 variants share another. Unsupported yields null, and any other enum value
        /// throws. The cast requires Camera to be a BSeriesBaseCamera; otherwise it throws
        /// InvalidCastException.
        /// </summary>
        protected override System.Type GetAlarmListenerType()
            {
            Support.IncomingCallAlarmProtocol protocol = ((BSeriesBaseCamera) Camera).CamSupportFunctions.IncomingCallAlarmProtocol;
            switch (protocol)
                {
                case Support.IncomingCallAlarmProtocol.CGIv1r2:
                case Support.IncomingCallAlarmProtocol.CGIv1r2FilterByAlarmIndex:
                    return typeof(AlarmListeners.BSeries.AlarmListenerCGIv1r2);

                case Support.IncomingCallAlarmProtocol.CGIv2r1FilterByAlarmType:
                case Support.IncomingCallAlarmProtocol.CGIv2r1:
                    return typeof(AlarmListeners.BSeries.AlarmListenerCGIv2r1);

                case Support.IncomingCallAlarmProtocol.Unsupported:
                    return null;

                default:
                    throw new EnumValueIsUnexpectedException<Support.IncomingCallAlarmProtocol>(protocol);
                }
            }

        /// <summary>
        /// Must pick the same class as GetAlarmListenerType for every protocol. The filtering
        /// variants differ from the plain ones only in their constructor arguments.
        /// </summary>
        protected override AlarmListeners.BaseAlarmListener CreateAlarmListenerImpl()
            {
            AlarmListeners.BaseAlarmListener alarmListener = null;
            Support.IncomingCallAlarmProtocol protocol = ((BSeriesBaseCamera) Camera).CamSupportFunctions.IncomingCallAlarmProtocol;
            switch (protocol)
                {
                case Support.IncomingCallAlarmProtocol.CGIv1r2:
                    alarmListener = new AlarmListeners.BSeries.AlarmListenerCGIv1r2(Camera.conString, AlarmType.IncomingCall, (int)PinNo.None, false);
                    break;

                case Support.IncomingCallAlarmProtocol.CGIv1r2FilterByAlarmIndex:
                    // The filter-by-index variant passes alarm index 1 and a trailing true. Plain
                    // CGIv1r2 passes PinNo.None and false.
                    alarmListener = new AlarmListeners.BSeries.AlarmListenerCGIv1r2(Camera.conString, AlarmType.IncomingCall, 1, true);
                    break;

                case Support.IncomingCallAlarmProtocol.CGIv2r1FilterByAlarmType:
                    // The filter-by-type variant passes 1 where plain CGIv2r1 passes PinNo.None.
                    alarmListener = new AlarmListeners.BSeries.AlarmListenerCGIv2r1(Camera.conString, AlarmType.IncomingCall, 1);
                    break;

                case Support.IncomingCallAlarmProtocol.CGIv2r1:
                    alarmListener = new AlarmListeners.BSeries.AlarmListenerCGIv2r1(Camera.conString, AlarmType.IncomingCall, (int)PinNo.None);
                    break;

                // Leaves alarmListener null, so no listener is created for a device without
                // incoming-call support.
                case Support.IncomingCallAlarmProtocol.Unsupported:
                    break;

                default:
                    throw new EnumValueIsUnexpectedException<Support.IncomingCallAlarmProtocol>(protocol);
                }

            return alarmListener;
            }

        /// <summary>
        /// Reads the sensor configuration and writes it back only when some pin is disabled, after
        /// EnsureEnabledAll has switched them all on.
        /// </summary>
        protected override void DoBeforeAlarmListenerStarted()
            {
            BSeriesBaseCamera bSeriesCamera = (BSeriesBaseCamera) Camera;
            // The task is started and not awaited. The listener start therefore goes ahead without
            // waiting for the device round trip.
            System.Threading.Tasks.Task.Run
                (
                () =>
                    {
                    try
                        {
                        PinOptions pinOptions = bSeriesCamera.GetSensorConfig();
                        if (!pinOptions.EnabledAll)
                            {
                            pinOptions.EnsureEnabledAll();
                            bSeriesCamera.SetSensorConfig(pinOptions);
                            }
                        }
                    catch (System.Exception exc)
                        {
                        // Nothing observes the task, so failures are published rather than thrown.
                        // They are tagged as IncomingCall alarm-on errors with the camera
                        // connection string.
                        ExceptionManager.Publish(new AlarmOnException(bSeriesCamera.conString, AlarmType.IncomingCall.ToString(), exc));
                        }
                    }
                );
            }
        }
    }
