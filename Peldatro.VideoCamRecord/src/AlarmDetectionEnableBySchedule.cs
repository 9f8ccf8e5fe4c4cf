/*
 * Log entry for motion detection switched on by schedule, the counterpart of
 * AlarmDetectionDisableBySchedule. It is typed Information, and the camera or its info is kept in
 * Param.
 */
using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    public class AlarmDetectionEnableBySchedule : Event {
        public AlarmDetectionEnableBySchedule(IAMCamera camera)
            : base(LogEventMessages.AlarmDetectionEnableBySchedule_Message, EventType.Information, "") {
            Param = camera;
        }
        public AlarmDetectionEnableBySchedule(CamInfoForEvent param)
            : base(LogEventMessages.AlarmDetectionEnableBySchedule_Message, EventType.Information, "") {
            Param = param;
        }
    }
}
