/*
 * Log entry for a newly created record file, typed Information.
 */
using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    public class FileWriteBeginLogEvent : Event {
        /// <summary>
        /// The file name is the first format argument. If motionDetect is true, the MOTION_DETECT
        /// text is the second argument; if false, the SCHEDULER_DETECT text is.
        /// </summary>
        public FileWriteBeginLogEvent(IAMCamera camera, string fileName, bool motionDetect)
            : base(string.Format(LogEventMessages.FileWriteBeginLogEvent_Message, fileName, (motionDetect ? LogEventMessages.MOTION_DETECT : LogEventMessages.SCHEDULER_DETECT)), EventType.Information, "") {
            Param = camera;
        }
    }
}
