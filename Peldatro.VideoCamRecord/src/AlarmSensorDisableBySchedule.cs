using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    /// <summary>
    /// Logs that the sensor input was switched off by schedule. It is typed Information, not as an
    /// alarm.
    /// </summary>
    public class AlarmSensorDisableBySchedule : Event {
        public AlarmSensorDisableBySchedule(IAMCamera camera)
            : base(LogEventMessages.AlarmSensorDisableBySchedule_Message, EventType.Information, "") {
            Param = camera;
        }
        /// <summary>
        /// Takes camera details already gathered into a CamInfoForEvent instead of a live camera.
        /// </summary>
        public AlarmSensorDisableBySchedule(CamInfoForEvent param)
            : base(LogEventMessages.AlarmSensorDisableBySchedule_Message, EventType.Information, "") {
            Param = param;
        }
    }
}
