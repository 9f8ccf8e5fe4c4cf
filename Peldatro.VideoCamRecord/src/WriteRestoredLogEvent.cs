/*
 * Log entry saying writing to a device resumed after a pause. directoryName fills the message, and
 * the entry is typed Information.
 */
using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    public class WriteRestoredLogEvent : Event {
        public WriteRestoredLogEvent(CamInfoForEvent info, string directoryName)
            : base(string.Format(LogEventMessages.WriteRestoredLogEvent_Message, directoryName), EventType.Information, "") {
            Param = info;
        }
    }
}
