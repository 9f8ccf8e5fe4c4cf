/*
 * Connects input alarms to the generic alarm base for this camera series; both overrides first
 * check the camera's input-alarm capability and return null when it is missing.
 */
using Peldatro.AlarmListeners;
using Peldatro.AlarmListeners.SVSeries;
using Peldatro.Camera;
using Microsoft.Extensions.Logging;
using System;
using AlarmListener = Peldatro.AlarmListeners.SVSeries.AlarmListener;


namespace Peldatro.SVSeries
{
    public class SVSeriesInputAlarm : GeneralAlarm
    {

        public SVSeriesInputAlarm(AlarmType alarmType, IAMCamera camera, ILogger logger)
            : base(alarmType, camera, logger)
        {
        }

        protected override Type GetAlarmListenerType()
        {
            if (!Camera.Capabilities.Alarms.InputSupported)
            {
                return null;
            }
            return typeof(AlarmListener);
        }

        protected override BaseAlarmListener CreateAlarmListenerImpl()
        {
            if (!Camera.Capabilities.Alarms.InputSupported)
            {
                return null;
            }

            // This listener class is the same one motion alarms use; the AlarmType argument
            // selects input events, and the camera's connection string is passed through.
            return new AlarmListener(Camera.conString, AlarmType.Input);
        }

    }
}
