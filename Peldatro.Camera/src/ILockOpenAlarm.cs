/*
 * Defines lock-open alarm notifications: the event data adds an optional event id, the opening
 * method, an RFID tag and a code to the generic alarm status, and the alarm class is a DeviceAlarm
 * specialized for that data.
 */
using System.Text;

namespace Peldatro.Camera
{
    public interface ILockOpenAlarm : IDeviceAlarm<LockOpenEventArgs>
    {
    }

    public class LockOpenEventArgs : AlarmStatusChangedArgs
    {
        /// <summary>
        /// Реальный id события
        /// </summary>
        public long? EventId { get; }
        /// <summary>
        /// Способ открытия замка
        /// </summary>
        public LockOpenMethod LockOpenMethod { get; }
        /// <summary>
        /// RFID-метка
        /// </summary>
        public string RFID { get; private set; }
        /// <summary>
        /// Код
        /// </summary>
        public string Code { get; private set; }

        /// <summary>
        /// All extra details are optional; a missing event id stays null and the method defaults to
        /// Unknown.
        /// </summary>
        public LockOpenEventArgs(AlarmType alarmType, bool isAlarmOn, ushort alarmIndex = 0, long? eventId = null, LockOpenMethod lockOpenMethod = LockOpenMethod.Unknown, string rfid = null, string code = null)
            : base(alarmType, isAlarmOn, alarmIndex)
        {
            EventId = eventId;
            LockOpenMethod = lockOpenMethod;
            RFID = rfid;
            Code = code;
        }

        public override string ToString()
        {
            var builder = new StringBuilder(base.ToString());
            // Fields at their unset values are left out; with EventId 42, method Unknown, RFID
            // null and Code "", only ", EventId=42" is added after the base text.
            if (EventId != null)
            {
                builder.AppendFormat(", {0}={1}", nameof(EventId), EventId);
            }
            if (LockOpenMethod != LockOpenMethod.Unknown)
            {
                builder.AppendFormat(", {0}={1}", nameof(LockOpenMethod), LockOpenMethod);
            }
            // Null and empty strings are both treated as absent.
            if(!string.IsNullOrEmpty(RFID))
            {
                builder.AppendFormat(", {0}={1}", nameof(RFID), RFID);
            }
            if(!string.IsNullOrEmpty(Code))
            {
                builder.AppendFormat(", {0}={1}", nameof(Code), Code);
            }
            return builder.ToString();
        }
    }

    public class LockOpenAlarm : DeviceAlarm<LockOpenEventArgs>, ILockOpenAlarm
    {
        public LockOpenAlarm(AlarmType alarmType, IAMCamera camera, Microsoft.Extensions.Logging.ILogger logger)
            : base(alarmType, camera, logger)
        {
        }
    }
}
