/*
 * Log entry for stopped permanent recording, typed Information. Its text comes from the
 * PermanentRecordSropped_Message resource, and either the camera or the camera info is stored in
 * Param.
 */
using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    /// <summary>
    /// Logs the stop of permanent recording.
    /// </summary>
    public class PermanentRecordStopped : Event {
        public PermanentRecordStopped(IAMCamera camera)
            : base(LogEventMessages.PermanentRecordSropped_Message, EventType.Information, "") {
            Param = camera;
        }
        /// <summary>
        /// Overload for callers that have camera info rather than the camera.
        /// </summary>
        public PermanentRecordStopped(CamInfoForEvent param)
            : base(LogEventMessages.PermanentRecordSropped_Message, EventType.Information, "") {
            Param = param;
        }
    }
}
