using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    /// <summary>
    /// Logs that motion detection was switched off by schedule. It has the same Information type as the
    /// matching switch-on entry.
    /// </summary>
    public class AlarmDetectionDisableBySchedule : Event {
        public AlarmDetectionDisableBySchedule(IAMCamera camera)
            : base(LogEventMessages.AlarmDetectionDisableBySchedule_Message, EventType.Information, "") {
            Param = camera;
        }
        /// <summary>
        /// Takes camera details already gathered into a CamInfoForEvent instead of a live camera.
        /// </summary>
        public AlarmDetectionDisableBySchedule(CamInfoForEvent param)
            : base(LogEventMessages.AlarmDetectionDisableBySchedule_Message, EventType.Information, "") {
            Param = param;
        }
    }
}
