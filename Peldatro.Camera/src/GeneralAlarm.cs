/*
 * Alarm that carries the base AlarmStatusChangedArgs through DeviceAlarm without adding behaviour.
 */
using Microsoft.Extensions.Logging;

namespace Peldatro.Camera
{
  public class GeneralAlarm : DeviceAlarm<AlarmStatusChangedArgs>, IGeneralAlarm
  {
    public GeneralAlarm(AlarmType alarmType, IAMCamera camera, ILogger logger) : 
      base(alarmType, camera, logger)
    {
    }
  }
}
