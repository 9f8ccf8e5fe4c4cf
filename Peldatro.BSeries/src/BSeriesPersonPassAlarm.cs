/*
 * Connects the person-pass alarm to a TFR listener, but only when the camera reports
 * PersonPassSupported. The type query and the factory test the same flag, so both return null
 * together.
 */
using System;

using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Camera;
using Peldatro.AlarmListeners.BSeries;
using Peldatro.AlarmListeners;

namespace Peldatro.BSeries
{
  public class BSeriesPersonPassAlarm : PersonPassAlarm
  {
    public BSeriesPersonPassAlarm(AlarmType alarmType, IAMCamera camera, Microsoft.Extensions.Logging.ILogger logger) : base(alarmType, camera, logger) { }

    protected override Type GetAlarmListenerType()
    {
      if (!Camera.Capabilities.Alarms.PersonPassSupported) return null;
      return typeof(AlarmListenerTFR);
    }

    protected override BaseAlarmListener CreateAlarmListenerImpl()
    {
      if (!Camera.Capabilities.Alarms.PersonPassSupported) return null;
      // Reports under PersonPass, not the constructor's alarmType.
      return new AlarmListenerTFR(Camera.conString, AlarmType.PersonPass);
    }
  }
}
