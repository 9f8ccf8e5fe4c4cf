using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    /// <summary>
    /// Logs that recording was started by the two-way audio alarm. The entry is typed
    /// Information, the same as the matching stop entry.
    /// </summary>
    public class RecordStartedByDuplexAudioOn : Event {
        public RecordStartedByDuplexAudioOn(IAMCamera camera)
            : base(LogEventMessages.RecordStartedByDuplexAudioOn_Message, EventType.Information, "") {
            Param = camera;
        }
        /// <summary>
        /// Takes camera details already gathered into a CamInfoForEvent instead of a live camera.
        /// </summary>
        public RecordStartedByDuplexAudioOn(CamInfoForEvent param)
            : base(LogEventMessages.RecordStartedByDuplexAudioOn_Message, EventType.Information, "") {
            Param = param;
        }
    }
}
