/*
 * Log entry for the free-space limit being exceeded on a device. directoryName is formatted into
 * the message, and the entry is typed Information, not Error.
 */
using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    public class HDDSpaceLimitExceededLogEvent : Event {
        public HDDSpaceLimitExceededLogEvent(CamInfoForEvent info, string directoryName)
            : base(string.Format(LogEventMessages.HDDSpaceLimitExceededLogEvent_Message, directoryName), EventType.Information, "") {
            Param = info;
        }
    }
}
