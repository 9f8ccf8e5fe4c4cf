/*
 * Connects the BD series camera to the device alarm framework by creating one motion alarm and one
 * input alarm. Each alarm picks its listener from the number of motion detector configurations the
 * camera reports. More than one selects the HTTP monitor listener, exactly one selects the TCP
 * listener on the detector port, and none gives no listener. Both alarm types follow the same rule
 * and differ only in the AlarmType they pass to the listener.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using Peldatro.AlarmListeners;
using Peldatro.AlarmListeners.BDSeries;
using Peldatro.Camera;
using Peldatro.Core;
using Microsoft.Extensions.Logging;

namespace Peldatro.BDSeries
{
    public class BDSeriesAlarms : DeviceAlarms
    {
        public BDSeriesAlarms(IAMCamera camera, ILogger<DeviceAlarms> logger) : base(camera, logger)
        {
        }

        protected override MotionDetectorAlarm CreateMotionDetectorImpl()
            => new BDSeriesMotionDetectorAlarm(AlarmType.Motion, Camera, Logger);

        protected override GeneralAlarm CreateInputImpl()
            => new BDSeriesInputAlarm(AlarmType.Input, Camera, Logger);
    }

    public class BDSeriesInputAlarm : GeneralAlarm
    {
        public BDSeriesInputAlarm(AlarmType alarmType, IAMCamera camera, ILogger logger) : base(alarmType, camera, logger)
        {
        }

        /// <summary>
        /// For any count this must return the same type as CreateAlarmListenerImpl: more than one
        /// detector gives the HTTP type, one gives TCP and zero gives null.
        /// </summary>
        protected override Type GetAlarmListenerType()
        {
            var num = Camera.GetMotionDetectorConfigList().Count;
            if (num > 1)
                return typeof(AlarmListenerHttp);
            if (num == 1)
                return typeof(AlarmListenerTcp);
            return null;
        }

        /// <summary>
        /// The list is read once, so the count and configList[0] come from the same result. The
        /// camera is cast to Camera to reach its type-specific parameters. With three detectors the
        /// HTTP listener gets the count 3 and the full schedule list. With one detector the TCP
        /// listener gets that detector's config and the first schedule, or null when the schedule
        /// list is null.
        /// </summary>
        protected override BaseAlarmListener CreateAlarmListenerImpl()
        {
            var configList = Camera.GetMotionDetectorConfigList();
            var num = configList.Count;
            if (num > 1)
                return new AlarmListenerHttp(Camera.conString, AlarmType.Input, Camera.NetworkTimeouts, num, ((Camera)Camera).cameraTypeSpecificParameters.motionDetectionScheduleList);
            if (num == 1)
                return new AlarmListenerTcp(Camera.conString, AlarmType.Input, Camera.NetworkTimeouts, ((Camera)Camera).cameraTypeSpecificParameters.detectorPort,
                    configList[0], ((Camera)Camera).cameraTypeSpecificParameters.motionDetectionScheduleList?.FirstOrDefault());
            return null;
        }
    }

    public class BDSeriesMotionDetectorAlarm : MotionDetectorAlarm
    {
        public BDSeriesMotionDetectorAlarm(AlarmType alarmType, IAMCamera camera, ILogger logger) : base(alarmType, camera, logger)
        {
        }

        /// <summary>
        /// This uses the same selection rule as the input alarm's version and has to stay in step
        /// with CreateAlarmListenerImpl below.
        /// </summary>
        protected override Type GetAlarmListenerType()
        {
            var num = Camera.GetMotionDetectorConfigList().Count;
            if (num > 1)
                return typeof(AlarmListenerHttp);
            if (num == 1)
                return typeof(AlarmListenerTcp);
            return null;
        }

        protected override BaseAlarmListener CreateAlarmListenerImpl()
        {
            var configList = Camera.GetMotionDetectorConfigList();
            var num = configList.Count;
            if (num > 1)
                return new AlarmListenerHttp(Camera.conString, AlarmType.Motion, Camera.NetworkTimeouts, num, ((Camera)Camera).cameraTypeSpecificParameters.motionDetectionScheduleList);
            if (num == 1)
                return new AlarmListenerTcp(Camera.conString, AlarmType.Motion, Camera.NetworkTimeouts, ((Camera)Camera).cameraTypeSpecificParameters.detectorPort,
                    configList[0], ((Camera)Camera).cameraTypeSpecificParameters.motionDetectionScheduleList?.FirstOrDefault());
            return null;
        }
    }
}
