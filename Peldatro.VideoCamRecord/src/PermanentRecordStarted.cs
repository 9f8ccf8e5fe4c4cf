using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    /// <summary>
    /// Logs the start of permanent recording, meaning recording with no alarm trigger. The entry is
    /// typed Information.
    /// </summary>
    public class PermanentRecordStarted : Event {
        public PermanentRecordStarted(IAMCamera camera)
            : base(LogEventMessages.PermanentRecordStarted_Message, EventType.Information, "") {
            Param = camera;
        }

        /// <summary>
        /// Takes camera details already gathered into a CamInfoForEvent instead of a live camera.
        /// </summary>
        public PermanentRecordStarted(CamInfoForEvent param)
            : base(LogEventMessages.PermanentRecordStarted_Message, EventType.Information, "") {
            Param = param;
        }
    }
}
