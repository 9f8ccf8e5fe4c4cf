using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    /// <summary>
    /// Logs that recording was started by schedule. It is typed Information, unlike the alarm-triggered
    /// start entries.
    /// </summary>
    public class RecordStartedBySchedule : Event {
        public RecordStartedBySchedule(IAMCamera camera)
            : base(LogEventMessages.RecordStartedBySchedule_Message, EventType.Information, "") {
            Param = camera;
        }

        /// <summary>
        /// Takes camera details already gathered into a CamInfoForEvent instead of a live camera.
        /// </summary>
        public RecordStartedBySchedule(CamInfoForEvent param)
            : base(LogEventMessages.RecordStartedBySchedule_Message, EventType.Information, "") {
            Param = param;
        }
    }
}
