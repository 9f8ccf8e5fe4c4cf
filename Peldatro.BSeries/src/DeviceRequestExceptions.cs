/*
 * Defines the exceptions raised by B-series device code for firmware upload, device requests, SDK
 * calls, record search, parameter updates and model checks. Each public constructor builds its
 * message with string.Format over a template from ErrorMessages, so the argument order must match
 * that template's placeholders. Most classes derive from DifferentPublishException and choose a
 * publishVariant such as Fatal or ShowMessageBox in the constructor; those that set none keep the
 * base default. Three derive from BaseApplicationException and have no publishVariant. Protected
 * constructors taking SerializationInfo serve deserialization.
 */
namespace Peldatro.BSeries
{
    using System;
    using System.Runtime.Serialization;
    using Peldatro.DifferentPublishExceptions;
    using Microsoft.ApplicationBlocks.ExceptionManagement;
    using VideoSource;

    /// <summary> Пробрасывается при обнаружении некорректного/чужеродного файла прошивки перед его запихом в девайс. </summary>
    [Serializable]
    public class InvalidFirmwareFileException : BaseApplicationException
    {
        /// <summary>
        /// A null connParams puts an empty string in the address slot instead of throwing. The file
        /// name fills the first placeholder and the IP fills the second.
        /// </summary>
        public InvalidFirmwareFileException(string file, ConString connParams) :
            base(string.Format(ErrorMessages.InvalidFirmwareFileException, file, connParams == null ? "" : connParams.ip)) { }

        public InvalidFirmwareFileException(string file, ConString connParams, Exception inner) :
            base(string.Format(ErrorMessages.InvalidFirmwareFileException, file, connParams == null ? "" : connParams.ip), inner) { }
        protected InvalidFirmwareFileException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary> Пробрасывается при некорректном ответе от камеры на команду обновления прошивки. </summary>
    [Serializable]
    public class FirmwareUpdateResponseException : DifferentPublishException
    {

        /// <summary>
        /// This uses the same null guard as the firmware-file exception, and both overloads force
        /// publishVariant to Fatal.
        /// </summary>
        public FirmwareUpdateResponseException(string file, ConString connParams) :
            base(string.Format(ErrorMessages.FirmwareUpdateResponseException, file, connParams == null ? "" : connParams.ip))
        {
            publishVariant = PublishVariants.Fatal;
        }

        public FirmwareUpdateResponseException(string file, ConString connParams, Exception inner) :
            base(string.Format(ErrorMessages.FirmwareUpdateResponseException, file, connParams == null ? "" : connParams.ip), inner)
        {
            publishVariant = PublishVariants.Fatal;
        }
        protected FirmwareUpdateResponseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class DontSupportParamValueException : DifferentPublishException
    {
        /// <summary>
        /// Name and Value fill the template in that order. No publishVariant is set here, so the
        /// base default applies.
        /// </summary>
        public DontSupportParamValueException(string Name, string Value) :
            base(string.Format(Peldatro.BSeries.ErrorMessages.DontSupportParamValueException, Name, Value)) { }

        public DontSupportParamValueException(string Name, string Value, Exception inner) :
            base(string.Format(Peldatro.BSeries.ErrorMessages.DontSupportParamValueException, Name, Value), inner) { }

        protected DontSupportParamValueException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FiledFillMasegeException : DifferentPublishException
    {
        /// <summary>
        /// Takes no details: the message is the fixed ErrorMessages text, and both overloads
        /// publish as Fatal.
        /// </summary>
        public FiledFillMasegeException() : base(ErrorMessages.FiledFillMasegeException)
        {
            publishVariant = PublishVariants.Fatal;
        }
        public FiledFillMasegeException(Exception inner) : base(ErrorMessages.FiledFillMasegeException, inner)
        {
            publishVariant = PublishVariants.Fatal;
        }
        protected FiledFillMasegeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Both constructors read connection.ip directly, so a null connection throws
    /// NullReferenceException while the exception is being built. The request and the IP fill the
    /// template in that order.
    /// </summary>
    [Serializable]
    public class ResponseOfMotionDetectionParametresException : DifferentPublishException
    {
        //{0} - запрос
        public ResponseOfMotionDetectionParametresException(string request, ConString connection) : 
            base(string.Format(ErrorMessages.ResponseOfMotionDetectionParametresException, request, connection.ip))
        {
            publishVariant = PublishVariants.Fatal;
        }

        public ResponseOfMotionDetectionParametresException(string request, ConString connection, Exception inner) :
            base(string.Format(ErrorMessages.ResponseOfMotionDetectionParametresException, request, connection.ip), inner)
        {
            publishVariant = PublishVariants.Fatal;
        }
        protected ResponseOfMotionDetectionParametresException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Follows the same argument pattern as the motion-detection exception, including the non-null
    /// connection requirement. It is the only class in this file published as ShowMessageBox.
    /// </summary>
    [Serializable]
    public class ErrorOfRequestCreationException : DifferentPublishException
    {
        //{0} - запрос
        public ErrorOfRequestCreationException(string request, ConString connection) :
            base(string.Format(ErrorMessages.ErrorOfRequestCreationException, request, connection.ip))
        {
            publishVariant = PublishVariants.ShowMessageBox;
        }

        public ErrorOfRequestCreationException(string request, ConString connection, Exception inner) :
            base(string.Format(ErrorMessages.ErrorOfRequestCreationException, request, connection.ip), inner)
        {
            publishVariant = PublishVariants.ShowMessageBox;
        }
        protected ErrorOfRequestCreationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// conStr must not be null, since its ip is read directly; only the IP goes into the message.
    /// </summary>
    [Serializable]
    public class PingException : DifferentPublishException
    {
        public PingException(ConString conStr) :
            base(string.Format(ErrorMessages.PingException, conStr.ip)) 
        {
            publishVariant = PublishVariants.Fatal;
        }

        public PingException(ConString conStr, Exception inner) :
            base(string.Format(ErrorMessages.PingException, conStr.ip), inner) 
        {
            publishVariant = PublishVariants.Fatal;
        }

        protected PingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// The two constructors use different templates: one names only the request, the other adds the
    /// device response. Neither takes an inner exception.
    /// </summary>
    [Serializable]
    public class RequestFailedException : DifferentPublishException
    {
        public RequestFailedException(string request) :
            base(string.Format(ErrorMessages.RequestFailedException, request))
        {
            publishVariant = PublishVariants.Fatal;
        }

        public RequestFailedException(string request, string response) :
            base(string.Format(ErrorMessages.RequestFailedWithResponseException, request, response))
        {
            publishVariant = PublishVariants.Fatal;
        }
        protected RequestFailedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// The message uses conString.HttpHost rather than the IP, followed by the parameter. conString
    /// must not be null.
    /// </summary>
    [Serializable]
    public class RebootDelayException : DifferentPublishException
    {
        public RebootDelayException(ConString conString, string parameter) :
            base(string.Format(ErrorMessages.RebootDelayException, conString.HttpHost, parameter))
        {
            publishVariant = PublishVariants.Fatal;
        }
        protected RebootDelayException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Derives from BaseApplicationException, so there is no publishVariant. The device IP arrives
    /// as a plain string, and the only constructor also takes an inner exception.
    /// </summary>
    [Serializable]
    public class SDKRequestExecutionException : BaseApplicationException
    {
        public SDKRequestExecutionException(string request, string deviceIp, Exception inner) :
            base(string.Format(ErrorMessages.SDKRequestExecutionException, request, deviceIp), inner) { }

        protected SDKRequestExecutionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class SDKResponseInvalidException : BaseApplicationException
    {
        /// <summary>
        /// Reports an expected and an actual length after the device IP, in that order.
        /// </summary>
        public SDKResponseInvalidException(string deviceIp, int expectedLen, int actualLen) :
            base(string.Format(ErrorMessages.SDKResponseInvalidException, deviceIp, expectedLen, actualLen)) { }

        protected SDKResponseInvalidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Keeps the SDK error code in ErrorCode so a catcher can branch on it without parsing the
    /// message. The IP, the port and the code, formatted through the enum's ToString, fill the
    /// template.
    /// </summary>
    public class SDKResponseCodeException : DifferentPublishException
    {
        public HHERR_CODE ErrorCode { get; protected set; }

        public SDKResponseCodeException(string ip, int port, HHERR_CODE errorCode) :
            base(string.Format(ErrorMessages.CameraErrorResponseException, ip, port, errorCode))
        {
            ErrorCode = errorCode;
        }

        public SDKResponseCodeException(string ip, int port, HHERR_CODE errorCode, Exception inner) :
            base(string.Format(ErrorMessages.CameraErrorResponseException, ip, port, errorCode), inner)
        {
            ErrorCode = errorCode;
        }

        protected SDKResponseCodeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary> Пробрасывается при ошибке открытия сессии поиска записей. </summary>
    public class OpenFileSearchSessionException : DifferentPublishException
    {
        /// <summary>
        /// Neither search exception declares a serialization constructor or sets publishVariant.
        /// This one formats only the device IP.
        /// </summary>
        public OpenFileSearchSessionException(string deviceIp) :
            base(string.Format(ErrorMessages.OpenSearchFileSessionException, deviceIp)) { }


        public OpenFileSearchSessionException(string deviceIp, Exception inner) :
            base(string.Format(ErrorMessages.OpenSearchFileSessionException, deviceIp), inner) { }
    }

    /// <summary> Пробрасывается при ошибке дёрганья SDK-функции поиска записей. </summary>
    public class PerformFileSearchException : DifferentPublishException
    {
        /// <summary>
        /// The interval's lowBound and highBound follow the IP in the message.
        /// </summary>
        public PerformFileSearchException(string deviceIp, TimeSpanBound interval) :
            base(string.Format(ErrorMessages.PerformFileSearchException, deviceIp, interval.lowBound, interval.highBound)) { }

        public PerformFileSearchException(string deviceIp, TimeSpanBound interval, Exception inner) :
            base(string.Format(ErrorMessages.PerformFileSearchException, deviceIp, interval.lowBound, interval.highBound), inner) { }
    }

    /// <summary> Исключение пробрасывается при ошибке совместмости модели камеры и назания драйвера. </summary>
    [Serializable]
    public class UnknownModelZenroRelCompatibility : DifferentPublishException
    {
        /// <summary>
        /// deviceModel and the SDK machine type fill the template, and the exception is published
        /// as Fatal.
        /// </summary>
        public UnknownModelZenroRelCompatibility(string deviceModel, SDK.Definitions.DVS_MACHINE_TYPE deviceType) :
            base(string.Format(ErrorMessages.UnknownModelZenroRelCompatibility, deviceModel, deviceType))
        {
            publishVariant = PublishVariants.Fatal;
        }

        /// <summary>
        /// Sets Fatal again after the base constructor, so a deserialized instance is Fatal
        /// whatever base restored. The next two classes do the same, while the earlier
        /// serialization constructors leave publishVariant to base.
        /// </summary>
        protected UnknownModelZenroRelCompatibility(SerializationInfo info, StreamingContext context) : base(info, context) 
        {
            publishVariant = PublishVariants.Fatal;
        }
    }

    [Serializable]
    public class UpdateParamsException : DifferentPublishException
    {
        /// <summary>
        /// Uses conString?.ip and ?.port, so a null conString leaves those placeholders empty
        /// instead of throwing. The mac and optionsType arguments follow.
        /// </summary>
        public UpdateParamsException(ConString conString, string mac, string optionsType, Exception inner) :
            base(string.Format(ErrorMessages.UpdateParamsException, conString?.ip, conString?.port, mac, optionsType), inner)
        {
            publishVariant = PublishVariants.Fatal;
        }

        protected UpdateParamsException(SerializationInfo info, StreamingContext context) : base(info, context) 
        {
            publishVariant = PublishVariants.Fatal;
        }
    }

    [Serializable]
    public class NotFoundControllerException : DifferentPublishException
    {
        /// <summary>
        /// The index comes first in the template, then the IP, port and mac, with the same
        /// null-tolerant access to conString.
        /// </summary>
        public NotFoundControllerException(int index, ConString conString, string mac) :
            base(string.Format(ErrorMessages.NotFoundControllerException, index, conString?.ip, conString?.port, mac))
        {
            publishVariant = PublishVariants.Fatal;
        }

        protected NotFoundControllerException(SerializationInfo info, StreamingContext context) : base(info, context) 
        {
            publishVariant = PublishVariants.Fatal;
        }
    }
}
