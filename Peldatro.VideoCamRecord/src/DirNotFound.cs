using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    /// <summary>
    /// Logs that a recording folder could not be found. The entry is typed Error.
    /// </summary>
    public class DirNotFound : Event {
        public DirNotFound(CamInfoForEvent info, string directoryName)
            : base(string.Format(LogEventMessages.DirUnavailable_Message, directoryName), EventType.Error, "") {
            Param = info;
        }
    }
}
