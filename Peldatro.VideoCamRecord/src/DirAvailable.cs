/*
 * Log entry saying a directory became available. directoryName is formatted into the resource
 * message, and info goes into Param.
 */
using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    public class DirAvailable : Event {
        public DirAvailable(CamInfoForEvent info, string directoryName)
            : base(string.Format(LogEventMessages.DirAvailable_Message, directoryName), EventType.Error, "") {
                Param=info;
        }
    }
}
