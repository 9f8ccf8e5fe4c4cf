/*
 * Log entry for a record file being closed. The file name is formatted into the message, and the
 * camera is stored in Param.
 */
using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    public class FileWriteEndLogEvent : Event {
        public FileWriteEndLogEvent(IAMCamera camera, string fileName)
            : base(string.Format(LogEventMessages.FileWriteEndLogEvent_Message, fileName), EventType.Information, "") {
            Param = camera;
        }
    }
}
