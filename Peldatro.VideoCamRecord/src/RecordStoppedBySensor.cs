using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    /// <summary>
    /// Logs that recording was stopped by the sensor input. Start and stop both carry the
    /// CamSensorAlarm type.
    /// </summary>
    public class RecordStoppedBySensor : Event {
        public RecordStoppedBySensor(IAMCamera camera)
            : base(LogEventMessages.RecordStoppedBySensor_Message, EventType.CamSensorAlarm, "") {
            Param = camera;
        }
        /// <summary>
        /// Takes camera details already gathered into a CamInfoForEvent instead of a live camera.
        /// </summary>
        public RecordStoppedBySensor(CamInfoForEvent param)
            : base(LogEventMessages.RecordStoppedBySensor_Message, EventType.CamSensorAlarm, "") {
            Param = param;
        }
    }
}
