using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    /// <summary>
    /// Logs that recording was stopped by schedule. It is typed Information, unlike the alarm-triggered
    /// stop entries.
    /// </summary>
    public class RecordStoppedBySchedule : Event {
        public RecordStoppedBySchedule(IAMCamera camera)
            : base(LogEventMessages.RecordStoppedBySchedule_Message, EventType.Information, "") {
            Param = camera;
        }
        /// <summary>
        /// Takes camera details already gathered into a CamInfoForEvent instead of a live camera.
        /// </summary>
        public RecordStoppedBySchedule(CamInfoForEvent param)
            : base(LogEventMessages.RecordStoppedBySchedule_Message, EventType.Information, "") {
            Param = param;
        }
    }
}
