/*
 * Log entry for audio detection switched on permanently. Both constructors give the same
 * Information-typed message and differ only in what goes into Param.
 */
using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    public class AlarmAudioDetectionEnablePermanent : Event {
        public AlarmAudioDetectionEnablePermanent(IAMCamera camera)
            : base(LogEventMessages.AlarmAudioDetectionEnablePermanent_Message, EventType.Information, "") {
            Param = camera;
        }
        /// <summary>
        /// Takes camera info in place of the camera.
        /// </summary>
        public AlarmAudioDetectionEnablePermanent(CamInfoForEvent param)
            : base(LogEventMessages.AlarmAudioDetectionEnablePermanent_Message, EventType.Information, "") {
            Param = param;
        }
    }
}
