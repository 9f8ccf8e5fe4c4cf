/*
 * Log entry for the sensor input switched off permanently, typed Information. Either constructor
 * stores its argument in Param, and the message text is fixed for the class.
 */
using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord {
    public class AlarmSensorDisablePermanent : Event {
        public AlarmSensorDisablePermanent(IAMCamera camera)
            : base(LogEventMessages.AlarmSensorDisablePermanent_Message, EventType.Information, "") {
            Param = camera;
        }
        public AlarmSensorDisablePermanent(CamInfoForEvent param)
            : base(LogEventMessages.AlarmSensorDisablePermanent_Message, EventType.Information, "") {
            Param = param;
        }
    }
}
