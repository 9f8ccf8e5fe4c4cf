/*
 * Log entry for the sensor input switched on permanently. RecordStartedBySensor is typed
 * CamSensorAlarm, but this state change is typed Information.
 */
using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    public class AlarmSensorEnablePermanent : Event {
        public AlarmSensorEnablePermanent(IAMCamera camera)
            : base(LogEventMessages.AlarmSensorEnablePermanent_Message, EventType.Information, "") {
            Param = camera;
        }

        public AlarmSensorEnablePermanent(CamInfoForEvent param)
            : base(LogEventMessages.AlarmSensorEnablePermanent_Message, EventType.Information, "") {
            Param = param;
        }
    }
}
