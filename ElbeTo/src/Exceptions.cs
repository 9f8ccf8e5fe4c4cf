/*
 * Defines three serializable exceptions derived from DifferentPublishException, for failures
 * opening a device's web page, restoring a device's network settings, and creating a device object
 * for a firmware upgrade. Each public constructor takes its message text from the ErrorMessages
 * resources and sets the inherited publishVariant to PublishVariants.Both. Each protected
 * constructor rebuilds the exception during deserialization.
 */
using System;
using System.Runtime.Serialization;

using Peldatro;
using Peldatro.DifferentPublishExceptions;
using VideoSource;

namespace ElbeTo
{
    /// <summary>
    /// Исключение при открытии web-страницы устройства
    /// </summary>
    [Serializable]
    public class OpenDeviceWebException : DifferentPublishException
    {
        public OpenDeviceWebException(Exception inner)
            : base(ErrorMessages.OpenDeviceWebException, inner)
        { publishVariant = PublishVariants.Both; }

        protected OpenDeviceWebException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Исключение при восстановлении сетевых настроек устройства
    /// </summary>
    [Serializable]
    public class DeviceNetworkSettingsRestoringException : DifferentPublishException
    {
        /// <summary>
        /// Before the MAC bytes go into the format string, MACAddress.MacAddressToString renders
        /// them with ':' separators; inner keeps the original cause.
        /// </summary>
        public DeviceNetworkSettingsRestoringException(byte[] macAddress, Exception inner)
            : base(string.Format(ErrorMessages.DeviceNetworkSettingsRestoringException, MACAddress.MacAddressToString(macAddress, ":")), inner)
        { publishVariant = PublishVariants.Both; }

        protected DeviceNetworkSettingsRestoringException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Исключение при создании объекта устройства для обновления ПО
    /// </summary>
    [Serializable]
    public class UpgradeDeviceCreateException : DifferentPublishException
    {
        /// <summary>
        /// There is no inner exception here, so the message alone records the failure. The format
        /// arguments are the IP address, the ':'-separated MAC and the series, in that order.
        /// </summary>
        public UpgradeDeviceCreateException(string ipAddress, byte[] macAddress, CamType series)
            : base(string.Format(ErrorMessages.UpgradeDeviceCreateException, ipAddress, MACAddress.MacAddressToString(macAddress, ":"), series))
        { publishVariant = PublishVariants.Both; }

        protected UpgradeDeviceCreateException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
