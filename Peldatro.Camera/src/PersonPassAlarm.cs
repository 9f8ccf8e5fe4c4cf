/*
 * Binds person-pass alarms to the generic DeviceAlarm with PersonPassEventArgs payloads; the
 * constructor only passes its arguments on.
 */
using Microsoft.Extensions.Logging;

namespace Peldatro.Camera
{
        public class PersonPassAlarm : DeviceAlarm<PersonPassEventArgs>, IPersonPassAlarm
        {
            public PersonPassAlarm(AlarmType alarmType, IAMCamera camera, ILogger logger)
                : base(alarmType, camera, logger)
            {
            }
    }
}
