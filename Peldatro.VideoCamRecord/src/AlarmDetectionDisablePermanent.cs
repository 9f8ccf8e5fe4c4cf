/*
 * Log entry for motion detection switched off permanently, typed Information like the other enable
 * and disable entries. Param holds the camera or camera info it was given.
 */
using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    public class AlarmDetectionDisablePermanent : Event {
        public AlarmDetectionDisablePermanent(IAMCamera camera)
            : base(LogEventMessages.AlarmDetectionDisablePermanent_Message, EventType.Information, "") {
            Param = camera;
        }
        public AlarmDetectionDisablePermanent(CamInfoForEvent param)
            : base(LogEventMessages.AlarmDetectionDisablePermanent_Message, EventType.Information, "") {
            Param = param;
        }
    }
}
