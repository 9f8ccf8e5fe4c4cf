using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    /// <summary>
    /// Logs the stop of permanent recording. The class name must match the resource key spelling
    /// used here.
    /// </summary>
    public class PermanentRecordSropped : Event {
        public PermanentRecordSropped(IAMCamera camera)
            : base(LogEventMessages.PermanentRecordSropped_Message, EventType.Information, "") {
            Param = camera;
        }
        /// <summary>
        /// Takes camera details already gathered into a CamInfoForEvent instead of a live camera.
        /// </summary>
        public PermanentRecordSropped(CamInfoForEvent param)
            : base(LogEventMessages.PermanentRecordSropped_Message, EventType.Information, "") {
            Param = param;
        }
    }
}
