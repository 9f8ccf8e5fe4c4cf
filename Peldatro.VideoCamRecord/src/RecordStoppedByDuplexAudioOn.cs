using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    /// <summary>
    /// Logs that recording was stopped by the two-way audio alarm. The entry is typed
    /// Information, matching the start entry.
    /// </summary>
    public class RecordStoppedByDuplexAudioOn : Event {
        public RecordStoppedByDuplexAudioOn(IAMCamera camera)
            : base(LogEventMessages.RecordStoppedByDuplexAudioOn_Message, EventType.Information, "") {
            Param = camera;
        }
        /// <summary>
        /// Takes camera details already gathered into a CamInfoForEvent instead of a live camera.
        /// </summary>
        public RecordStoppedByDuplexAudioOn(CamInfoForEvent param)
            : base(LogEventMessages.RecordStoppedByDuplexAudioOn_Message, EventType.Information, "") {
            Param = param;
        }
    }
}
