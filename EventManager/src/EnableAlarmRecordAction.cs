/*
 * Turns a camera's alarm start and end into record-service external events, so the service records
 * the camera's video for as long as the alarm lasts. Run maps the alarm type and on/off state to
 * an event type and sends it with the camera's MAC and connection string. There is nothing to
 * configure, so the settings object only supplies description text.
 */
using ControlInterface;
using Peldatro;
using Peldatro.Camera;
using VideoSource;

namespace EventManager
{
    /// <summary>
    /// Тревожная запись: начало и конец тревоги передаются службе записи внешним событием
    /// (как и запись звука в главном окне), служба пишет видео камеры на время тревоги.
    /// </summary>
    public class EnableAlarmRecordAction : BaseEventAction
    {
        /// <summary>
        /// AlarmRecordSettings has no fields; it serves only for the description shown in the
        /// action list.
        /// </summary>
        public EnableAlarmRecordAction(ICamEvent parent) : base(SignalActionType.EnableAlarmRecord, parent, new AlarmRecordSettings())
        {
        }

        public override bool EditSettings(System.Windows.Forms.IWin32Window owner)
        {
            // Настраивать нечего: запись ведёт служба по своим настройкам
            return true;
        }

        public override void Run(AlarmStatusChangedArgs args)
        {
            // Alarm types other than motion, input and audio detector map to Unknown and are
            // dropped, as is every alarm while the context is disabled.
            ExternalEventType eventType = GetExternalEventType(args);
            if (eventType == ExternalEventType.Unknown || !RecordServiceContext.Instance.IsContextEnabled)
            {
                return;
            }
            IAMCamera camera = Camera;
            RecordServiceContext.Instance.ServiceConfig.OnExternalEventRaise(
                new ExternalEventArgs(MACAddress.MacAddressToString(camera.MacAddress, "-"), eventType, null, camera.conString));
        }

        /// <summary>
        /// Picks the On or Off event by IsAlarmOn for each known type; for example, Motion with
        /// IsAlarmOn true gives MotionDetectorTriggeringOn, and Input with false gives
        /// SensorTriggeringOff.
        /// </summary>
        public static ExternalEventType GetExternalEventType(AlarmStatusChangedArgs args)
        {
            switch (args.AlarmType)
            {
                case AlarmType.Motion:
                    return args.IsAlarmOn ? ExternalEventType.MotionDetectorTriggeringOn : ExternalEventType.MotionDetectorTriggeringOff;
                case AlarmType.Input:
                    return args.IsAlarmOn ? ExternalEventType.SensorTriggeringOn : ExternalEventType.SensorTriggeringOff;
                case AlarmType.AudioDetector:
                    return args.IsAlarmOn ? ExternalEventType.AudioDetectorTriggeringOn : ExternalEventType.AudioDetectorTriggeringOff;
                default:
                    return ExternalEventType.Unknown;
            }
        }
    }
}
