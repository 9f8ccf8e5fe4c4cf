using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    /// <summary>
    /// Logs that recording was stopped by the intercom button. Start and stop both carry the
    /// CallButton type.
    /// </summary>
    public class RecordStoppedByIntercomButton : Event {
        public RecordStoppedByIntercomButton(IAMCamera camera)
            : base(LogEventMessages.RecordStoppedByIntercomButton_Message, EventType.CallButton, "") {
            Param = camera;
        }
        /// <summary>
        /// Takes camera details already gathered into a CamInfoForEvent instead of a live camera.
        /// </summary>
        public RecordStoppedByIntercomButton(CamInfoForEvent param)
            : base(LogEventMessages.RecordStoppedByIntercomButton_Message, EventType.CallButton, "") {
            Param = param;
        }
    }
}
