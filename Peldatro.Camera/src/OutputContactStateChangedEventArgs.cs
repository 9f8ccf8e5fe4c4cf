/*
 * Event data for a change of an output contact on a device. It carries the device, the contact
 * number, whether the contact is now closed, an optional error, and whether the change came from
 * an external trigger. Device is get-only and the other properties have private setters that only
 * the constructor uses, so all values are fixed once built. ToString renders them, apart from
 * Device, as a comma-separated name=value line.
 */
using System;
using System.Text;

namespace Peldatro.Camera
{
    /// <summary>
    /// Состояние выходного контакта устройства
    /// </summary>
    public class OutputContactStateChangedEventArgs : EventArgs
    {
        #region Свойства

        /// <summary>
        /// Устройство
        /// </summary>
        public IAMCamera Device { get; }

        /// <summary>
        /// Сработало внешнее устройство (ручное замыкание контакта)
        /// </summary>
        public bool IsExternal { get; private set; }

        /// <summary>
        /// Состояние контакта
        /// true - Замкнут 
        /// false - Разомкнут
        /// </summary>
        public bool IsClosed { get; private set; }

        /// <summary>
        /// Номер контакта
        /// </summary>
        public int NumberContact { get; private set; }

        /// <summary>
        /// Исключение
        /// </summary>
        public Exception Error { get; private set; }

	    #endregion Свойства

        /// <summary>
        /// error and isExternal default to null and false, so a plain state report needs only the
        /// device, the contact number and the state.
        /// </summary>
        public OutputContactStateChangedEventArgs(IAMCamera device, int numberContact, bool isClosed, Exception error = null, bool isExternal = false)
        {
            Device = device;
            NumberContact = numberContact;
            IsClosed = isClosed;
            Error = error;
            IsExternal = isExternal;
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            // The line always starts with the AlarmType entry holding AlarmType.Output, whatever
            // the contact state. Example: contact 2 closed without an error or external trigger
            // continues with ", IsClosed=True, NumberContact=2, IsExternal=False".
            builder.AppendFormat("{0}={1}", nameof(AlarmType), AlarmType.Output);
            builder.AppendFormat(", {0}={1}", nameof(IsClosed), IsClosed);
            builder.AppendFormat(", {0}={1}", nameof(NumberContact), NumberContact);
            builder.AppendFormat(", {0}={1}", nameof(IsExternal), IsExternal);
            // The Error entry is appended only when an exception is present, so a report without
            // an error ends at IsExternal.
            if (Error != null)
            {
                builder.AppendFormat(", {0}={1}", nameof(Error), Error);
            }
            return builder.ToString();
        }
    }
}
