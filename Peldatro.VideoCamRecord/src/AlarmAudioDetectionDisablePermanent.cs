/*
 * Log entry for audio detection switched off permanently, typed Information. The constructor reads
 * the message text from LogEventMessages each time one is built.
 */
using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    public class AlarmAudioDetectionDisablePermanent : Event {
        public AlarmAudioDetectionDisablePermanent(IAMCamera camera)
            : base(LogEventMessages.AlarmAudioDetectionDisablePermanent_Message, EventType.Information, "") {
            Param = camera;
        }
        /// <summary>
        /// Same entry, for callers that hold camera info instead of the camera.
        /// </summary>
        public AlarmAudioDetectionDisablePermanent(CamInfoForEvent param)
            : base(LogEventMessages.AlarmAudioDetectionDisablePermanent_Message, EventType.Information, "") {
            Param = param;
        }
    }
}
