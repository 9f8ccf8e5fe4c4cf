using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    /// <summary>
    /// Logs that recording was started by the intercom button. The entry is typed
    /// CallButton.
    /// </summary>
    public class RecordStartedByIntercomButton : Event {
        public RecordStartedByIntercomButton(IAMCamera camera)
            : base(LogEventMessages.RecordStartedByIntercomButton_Message, EventType.CallButton, "") {
            Param = camera;
        }
        /// <summary>
        /// Takes camera details already gathered into a CamInfoForEvent instead of a live camera.
        /// </summary>
        public RecordStartedByIntercomButton(CamInfoForEvent param)
            : base(LogEventMessages.RecordStartedByIntercomButton_Message, EventType.CallButton, "") {
            Param = param;
        }
    }
}
