/*
 * Log entry for motion detection switched on permanently. The message is read from resources with
 * LogEventMessages.Culture, so a null culture gives the text for the current UI culture.
 */
using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    public class AlarmDetectionEnablePermanent : Event {
        public AlarmDetectionEnablePermanent(IAMCamera camera)
            : base(LogEventMessages.AlarmDetectionEnablePermanent_Message, EventType.Information, "") {
            Param = camera;
        }

        public AlarmDetectionEnablePermanent(CamInfoForEvent param)
            : base(LogEventMessages.AlarmDetectionEnablePermanent_Message, EventType.Information, "") {
            Param = param;
        }
    }
}
