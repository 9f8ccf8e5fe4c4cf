/*
 * Defines incoming-call alarm notifications: the event data extends the generic alarm status with
 * a call type and an apartment number, and the alarm class is a DeviceAlarm specialized for that
 * data, with no behavior of its own.
 */
using System.Text;

namespace Peldatro.Camera
{
    public interface IIncomingCallAlarm : IDeviceAlarm<IncomingCallEventArgs>
    {
    }

    public class IncomingCallEventArgs : AlarmStatusChangedArgs
    {
        /// <summary>
        /// Тип звонка
        /// </summary>
        public MUICallType CallType { get; private set; }
        /// <summary>
        /// Номер входящего звонка
        /// </summary>
        public int ApartmentNo { get; private set; }

        /// <summary>
        /// Call type and apartment number default to None and 0 when they are left out.
        /// </summary>
        public IncomingCallEventArgs(AlarmType alarmType, bool isAlarmOn, ushort alarmIndex = 0, MUICallType callType = MUICallType.None, int apartmentNo = 0)
            : base(alarmType, isAlarmOn, alarmIndex)
        {
            CallType = callType;
            ApartmentNo = apartmentNo;
        }

        public override string ToString()
        {
            var builder = new StringBuilder(base.ToString());
            // Both fields are always appended, even at their defaults, e.g. ", CallType=None,
            // ApartmentNo=0".
            builder.AppendFormat(", {0}={1}", nameof(CallType), CallType);
            builder.AppendFormat(", {0}={1}", nameof(ApartmentNo), ApartmentNo);
            return builder.ToString();
        }
    }

    public class IncomingCallAlarm : DeviceAlarm<IncomingCallEventArgs>, IIncomingCallAlarm
    {
        public IncomingCallAlarm(AlarmType alarmType, IAMCamera camera, Microsoft.Extensions.Logging.ILogger logger)
            : base(alarmType, camera, logger)
        {
        }
    }
}
