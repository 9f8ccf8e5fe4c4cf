/*
 * Defines two exceptions for a failed or timed-out accessibility check of a host and port. It also
 * defines plain data holders for RFID key registration settings and for key-to-apartment bindings.
 * Both exceptions build their message by formatting a shared ErrorMessages template. Both set the
 * ERFullDebugText publish variant on the field inherited from DifferentPublishException.
 */
using Peldatro.DifferentPublishExceptions;
using System;

namespace VideoSource
{
    [Serializable]
    public class AccessibilityCheckException : DifferentPublishException
    {
        public AccessibilityCheckException(string ipOrUrl, int port) : base(string.Format(ErrorMessages.AccessibilityCheckException, ipOrUrl, port))
        {
            publishVariant = PublishVariants.ERFullDebugText;
        }

        /// <summary>
        /// Gives the same message as the two-argument form, but keeps the underlying failure as
        /// InnerException so its cause is not lost.
        /// </summary>
        public AccessibilityCheckException(string ipOrUrl, int port, Exception inner) : base(string.Format(ErrorMessages.AccessibilityCheckException, ipOrUrl, port), inner)
        {
            publishVariant = PublishVariants.ERFullDebugText;
        }

        /// <summary>
        /// Serialization constructor needed to rebuild a [Serializable] exception; unlike the
        /// public constructors it does not assign publishVariant itself.
        /// </summary>
        protected AccessibilityCheckException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
    [Serializable]
    public class AccessibilityCheckTimeoutException : DifferentPublishException
    {
        /// <summary>
        /// The argument order must match the template's placeholders: the timeout comes first, then
        /// the host and the port.
        /// </summary>
        public AccessibilityCheckTimeoutException(int timeOut, string ipOrUrl, int port) : base(string.Format(ErrorMessages.AccessibilityCheckTimeoutException, timeOut, ipOrUrl, port))
        {
            publishVariant = PublishVariants.ERFullDebugText;
        }

        protected AccessibilityCheckTimeoutException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Holds the settings with no validation; the registration code and the master key are kept as
    /// strings.
    /// </summary>
    public class RfidRegistrationOptions
    {
        /// <summary>
        /// Установка/запрос кода регистрации RFID-ключей
        /// </summary>
        public string RfidRegistrationCode { get; set; }

        /// <summary>
        /// Включение/выключение проверки кода
        /// </summary>
        public bool IsRfidRegistrationCodeEnabled { get; set; }

        /// <summary>
        /// Установка/запрос главного ключа, с которого разрешена регистрация других RFID-ключей
        /// </summary>
        public string RfidRegistrationMasterKey { get; set; }

        /// <summary>
        /// Включение/выключение режима регистрации
        /// </summary>
        public bool IsRfidRegistrationModeEnabled { get; set; }
    }

    public class RfidKeyApartmentPair
    {
        /// <summary>
        /// Номер ключа
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Идентификатор квартиры
        /// </summary>
        public int Apartment { get; set; }

        public override string ToString()
        {
            // For Key "A1" and Apartment 12 this gives "Key A1, Apt. 12"; a null Key prints as
            // empty text.
            return String.Format("Key {0}, Apt. {1}", Key, Apartment);
        }
    }
}
