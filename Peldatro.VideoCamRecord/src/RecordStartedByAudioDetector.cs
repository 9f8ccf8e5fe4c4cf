/*
 * Log entry for recording started by audio detection. It is typed CamAudioMotionAlarm rather than
 * Information, the same type as its stop entry, RecordStoppedByAudioDetector.
 */
using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    public class RecordStartedByAudioDetector : Event {
        public RecordStartedByAudioDetector(IAMCamera camera)
            : base(LogEventMessages.RecordStartedByAudioDetection_Message, EventType.CamAudioMotionAlarm, "") {
            Param = camera;
        }

        public RecordStartedByAudioDetector(CamInfoForEvent param)
            : base(LogEventMessages.RecordStartedByAudioDetection_Message, EventType.CamAudioMotionAlarm, "") {
            Param = param;
        }
    }
}
