/*
 * Exception types raised by the stream-reception interface, all serializable and derived from
 * BaseApplicationException. Each public constructor fills an ErrorMessages resource text with
 * string.Format and the given context, and keeps the cause as the inner exception. Each protected
 * constructor rebuilds an instance from serialized data.
 */
using System;
using System.Net;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.DeviceStreamReceptionInterface
{
    /// <summary>
    /// Секция настроек не найдена в файле конфигурации или не прочитана.
    /// </summary>
    [Serializable]
    public class DeviceStreamConfigurationLoadException : BaseApplicationException
    {
        public DeviceStreamConfigurationLoadException(string sectionName)
            : base(string.Format(ErrorMessages.DeviceStreamConfigurationLoadException, sectionName)) { }

        public DeviceStreamConfigurationLoadException(string sectionName, Exception inner)
            : base(string.Format(ErrorMessages.DeviceStreamConfigurationLoadException, sectionName), inner) { }

        /// <summary>
        /// Required by [Serializable]: rebuilds the exception when serialized data is read back.
        /// </summary>
        protected DeviceStreamConfigurationLoadException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Снимок экрана устройства не получен от службы приёма потоков.
    /// </summary>
    [Serializable]
    public class GetScreenshotException : BaseApplicationException
    {
        /// <summary>
        /// localEndPoint is null when the failure happened before a connection existed, and
        /// string.Format then leaves its slot empty.
        /// </summary>
        public GetScreenshotException(string device, IPEndPoint localEndPoint, Exception inner)
            : base(string.Format(ErrorMessages.GetScreenshotException, device, localEndPoint), inner) { }

        protected GetScreenshotException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class DeviceEventMessageParseException : BaseApplicationException
    {
        public DeviceEventMessageParseException(string content, Exception inner)
            : base(string.Format(ErrorMessages.DeviceEventMessageParseException, content), inner) { }

        protected DeviceEventMessageParseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class DeviceEventMessagePackException : BaseApplicationException
    {
        /// <summary>
        /// The MAC is rendered with ToMacPresentation, so a null MAC shows as empty text and bytes
        /// that are not a valid MAC show as their UTF-8 decoding.
        /// </summary>
        public DeviceEventMessagePackException(DeviceEventType eventType, byte[] deviceMac, Exception inner)
            : base(string.Format(ErrorMessages.DeviceEventMessagePackException, eventType, deviceMac.ToMacPresentation()), inner) { }

        protected DeviceEventMessagePackException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Объект не преобразован в массив байт.
    /// </summary>
    [Serializable]
    public class ObjectToByteArrayFormatException : BaseApplicationException
    {
        /// <summary>
        /// Takes no context arguments: the resource text is used as it is, without string.Format.
        /// </summary>
        public ObjectToByteArrayFormatException(Exception inner) : base(ErrorMessages.ObjectToByteArrayFormatException, inner) { }

        protected ObjectToByteArrayFormatException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Объект не восстановлен из массива байт.
    /// </summary>
    [Serializable]
    public class DeserializationException : BaseApplicationException
    {
        public DeserializationException(Exception inner) : base(ErrorMessages.DeserializationException, inner) { }

        protected DeserializationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
