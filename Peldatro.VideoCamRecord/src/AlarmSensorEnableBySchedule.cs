using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    /// <summary>
    /// Logs that the sensor input was switched on by schedule. The entry is typed Information, as a
    /// state change.
    /// </summary>
    public class AlarmSensorEnableBySchedule : Event {
        public AlarmSensorEnableBySchedule(IAMCamera camera)
            : base(LogEventMessages.AlarmSensorEnableBySchedule_Message, EventType.Information, "") {
            Param = camera;
        }
        /// <summary>
        /// Takes camera details already gathered into a CamInfoForEvent instead of a live camera.
        /// </summary>
        public AlarmSensorEnableBySchedule(CamInfoForEvent param)
            : base(LogEventMessages.AlarmSensorEnableBySchedule_Message, EventType.Information, "") {
            Param = param;
        }
    }
}
