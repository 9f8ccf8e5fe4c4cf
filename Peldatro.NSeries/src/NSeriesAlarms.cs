/*
 * Supplies the N-series camera's input and motion alarms, each returning no listener when the
 * camera lacks that capability and otherwise choosing a concrete listener class. NSeriesAlarms is
 * the factory through which the base DeviceAlarms builds both alarms with its own camera and
 * logger. In each alarm, GetAlarmListenerType and CreateAlarmListenerImpl test the same
 * conditions, so a change to one branch needs the same change in the other.
 */
using System;
using Microsoft.Extensions.Logging;

using Peldatro.AlarmListeners.NSeries;
using Peldatro.Camera;

namespace Peldatro.NSeries
{
    public class NSeriesInputAlarm : GeneralAlarm
    {
        public NSeriesInputAlarm(AlarmType alarmType, IAMCamera camera, ILogger logger)
            : base(alarmType, camera, logger)
        {
        }

        protected override Type GetAlarmListenerType()
        {
            if (!Camera.Capabilities.Alarms.InputSupported)
                return null;
            return typeof(InputAlarmListener);
        }

        protected override AlarmListeners.BaseAlarmListener CreateAlarmListenerImpl()
        {
            if (!Camera.Capabilities.Alarms.InputSupported)
                return null;
            // The cast requires the camera to be the N-series Camera class, which supplies the pin
            // options telling the listener which inputs to monitor.
            return new InputAlarmListener(Camera.conString, Camera.NetworkTimeouts, ((Peldatro.NSeries.Camera)Camera).GetInputOptions());
        }
    }


    public class NSeriesMotionDetectorAlarm : MotionDetectorAlarm
    {
        public NSeriesMotionDetectorAlarm(AlarmType alarmType, IAMCamera camera, ILogger logger)
            : base(alarmType, camera, logger)
        {
        }

        protected override Type GetAlarmListenerType()
        {
            var camera = (Peldatro.NSeries.Camera)Camera;
            if (Camera.Capabilities.Alarms.MotionDetectorSupported)
            {
                // TCP is chosen only for a non-megapixel camera with the old motion detector
                // format; a megapixel camera always gets HTTP, whatever its format.
                if (camera.CameraSubtype != CameraSubtype.Megapixel && !camera.IsMotionDetectorNewFormat)
                    return typeof(MotionAlarmListenerTcp);
                return typeof(MotionAlarmListenerHttp);
            }
            return null;
        }

        protected override AlarmListeners.BaseAlarmListener CreateAlarmListenerImpl()
        {
            if (!Camera.Capabilities.Alarms.MotionDetectorSupported)
                return null;
            var camera = (Peldatro.NSeries.Camera)Camera;
            // This is the negation of the TCP test in GetAlarmListenerType, so both methods pick
            // the same listener class.
            if ((camera.CameraSubtype == CameraSubtype.Megapixel) || camera.IsMotionDetectorNewFormat)
            {
                // Version 3 applies to the N13102 and N6603 groups and to the Normal subtype; any
                // other camera reaching this branch, such as a megapixel camera outside those
                // groups, gets 0.
                var protocolVersion = (camera.IsN13102Group || camera.IsN6603Group || (camera.CameraSubtype == CameraSubtype.Normal)) ? 3 : 0;
                return new MotionAlarmListenerHttp(Camera.conString, Camera.NetworkTimeouts, Camera.GetMotionDetectorConfig().MonitoredAreaMaxCount, protocolVersion);
            }
            // The TCP listener takes the detector port and the whole motion detector config, where
            // the HTTP listener needs only the monitored area count.
            return new MotionAlarmListenerTcp(Camera.conString, Camera.NetworkTimeouts, camera.cameraTypeSpecificParameters.detectorPort, Camera.GetMotionDetectorConfig());
        }
    }


    public class NSeriesAlarms : DeviceAlarms
    {
        public NSeriesAlarms(IAMCamera camera, ILogger<DeviceAlarms> logger) : base(camera, logger)
        {
        }

        protected override MotionDetectorAlarm CreateMotionDetectorImpl()
        {
            return new NSeriesMotionDetectorAlarm(AlarmType.Motion, Camera, Logger);
        }

        protected override GeneralAlarm CreateInputImpl()
        {
            return new NSeriesInputAlarm(AlarmType.Input, Camera, Logger);
        }

    }
}
