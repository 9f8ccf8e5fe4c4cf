using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    /// <summary>
    /// Logs that recording was started by the sensor input. The entry is typed
    /// CamSensorAlarm, shared with the stop entry.
    /// </summary>
    public class RecordStartedBySensor : Event {
        public RecordStartedBySensor(IAMCamera camera)
            : base(LogEventMessages.RecordStartedBySensor_Message, EventType.CamSensorAlarm, "") {
            Param = camera;
        }

        /// <summary>
        /// Takes camera details already gathered into a CamInfoForEvent instead of a live camera.
        /// </summary>
        public RecordStartedBySensor(CamInfoForEvent param)
            : base(LogEventMessages.RecordStartedBySensor_Message, EventType.CamSensorAlarm, "") {
            Param = param;
        }
    }
}
