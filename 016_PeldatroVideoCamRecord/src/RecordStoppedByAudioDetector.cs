using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    /// <summary>
    /// Logs that recording was stopped by audio detection. It is typed AUDIO_EVENT_RECEIVED, the
    /// same as the start entry.
    /// </summary>
    public class RecordStoppedByAudioDetector : Event {
        public RecordStoppedByAudioDetector(IAMCamera camera)
            : base(LogEventMessages.RecordStoppedByAudioDetection_Message, EventType.AUDIO_EVENT_RECEIVED, "") {
            Param = camera;
        }
        /// <summary>
        /// Takes camera details already gathered into a CamInfoForEvent instead of a live camera.
        /// </summary>
        public RecordStoppedByAudioDetector(CamInfoForEvent param)
            : base(LogEventMessages.RecordStoppedByAudioDetection_Message, EventType.AUDIO_EVENT_RECEIVED, "") {
            Param = param;
        }
    }
}
