using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    /// <summary>
    /// Logs that recording was stopped by motion detection. Start and stop both carry the
    /// CamMotionAlarm type.
    /// </summary>
    public class RecordStoppedByMotion : Event {
        public RecordStoppedByMotion(IAMCamera camera)
            : base(LogEventMessages.RecordStoppedByMotion_Message, EventType.CamMotionAlarm, "") {
            Param = camera;
        }
        /// <summary>
        /// Takes camera details already gathered into a CamInfoForEvent instead of a live camera.
        /// </summary>
        public RecordStoppedByMotion(CamInfoForEvent param)
            : base(LogEventMessages.RecordStoppedByMotion_Message, EventType.CamMotionAlarm, "") {
            Param = param;
        }
    }
}
