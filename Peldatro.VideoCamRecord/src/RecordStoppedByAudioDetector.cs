using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    /// <summary>
    /// Logs that recording was stopped by audio detection. It is typed CamAudioMotionAlarm, the
    /// same as the start entry.
    /// </summary>
    public class RecordStoppedByAudioDetector : Event {
        public RecordStoppedByAudioDetector(IAMCamera camera)
            : base(LogEventMessages.RecordStoppedByAudioDetection_Message, EventType.CamAudioMotionAlarm, "") {
            Param = camera;
        }
        /// <summary>
        /// Takes camera details already gathered into a CamInfoForEvent instead of a live camera.
        /// </summary>
        public RecordStoppedByAudioDetector(CamInfoForEvent param)
            : base(LogEventMessages.RecordStoppedByAudioDetection_Message, EventType.CamAudioMotionAlarm, "") {
            Param = param;
        }
    }
}
