using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    /// <summary>
    /// Logs that recording was started by motion detection. The entry is typed CamMotionAlarm so
    /// it can be filtered apart from Information entries.
    /// </summary>
    public class RecordStartedByMotion : Event {
        public RecordStartedByMotion(IAMCamera camera)
            : base(LogEventMessages.RecordStartedByMotion_Message, EventType.CamMotionAlarm, "") {
            Param = camera;
        }

        /// <summary>
        /// Takes camera details already gathered into a CamInfoForEvent instead of a live camera.
        /// </summary>
        public RecordStartedByMotion(CamInfoForEvent param)
            : base(LogEventMessages.RecordStartedByMotion_Message, EventType.CamMotionAlarm, "") {
            Param = param;
        }
    }
}
