using System;
using System.Net;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;
using Peldatro.AudioVideoFormats;
using Peldatro.DifferentPublishExceptions;
using Peldatro.DeviceStreamReceptionInterface;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.CameraStream
{
    /// <summary>
    /// Неотловимое исключение при обработке сообщения об изменении состояния тревоги камеры.
    /// </summary>
    [Serializable]
    public class AlarmStatusChangedProcessingException : DifferentPublishException
    {
        public AlarmStatusChangedProcessingException(ConString connParams, Exception inner) :
            base(string.Format(ErrorMessages.AlarmStatusChangedProcessingException, connParams != null && connParams.ip != null ? connParams.ip : ""), inner)
        {
            publishVariant = PublishVariants.Email;
        }

        #region ISerializable Members

        /// <summary>
        /// Конструктор, необходимый для поддержки процесса де-сериализации.
        /// </summary>
        /// <param name="info">целевой объект SerializationInfo.</param>
        /// <param name="context">назначение этой сериализации.</param>
        protected AlarmStatusChangedProcessingException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion
    }

    /// <summary>
    /// Неотловимое исключение во время создания потока на камеру.
    /// </summary>
    [Serializable]
    public class DeviceStreamCreatingException : BaseApplicationException
    {
        public DeviceStreamCreatingException(ConString connParams) : base(string.Format(ErrorMessages.DeviceStreamCreatingException, connParams.ip)) { }

        public DeviceStreamCreatingException(ConString connParams, Exception inner) : base(string.Format(ErrorMessages.DeviceStreamCreatingException, connParams.ip), inner) { }

        #region ISerializable Members

        /// <summary>
        /// Конструктор, необходимый для поддержки процесса де-сериализации.
        /// </summary>
        /// <param name="info">целевой объект SerializationInfo.</param>
        /// <param name="context">назначение этой сериализации.</param>
        protected DeviceStreamCreatingException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion
    }

    /// <summary>
    /// Неотловимое исключение во время запуска потока испускателя - установка соединения.
    /// </summary>
    [Serializable]
    public class DeviceStreamConnectionException : BaseApplicationException
    {
        public DeviceStreamConnectionException(ConString connParams, Exception inner) : base(string.Format(ErrorMessages.DeviceStreamConnectionException, connParams != null ? connParams.ip : ""), inner) { }

        #region ISerializable Members

        /// <summary>
        /// Конструктор, необходимый для поддержки процесса де-сериализации.
        /// </summary>
        /// <param name="info">целевой объект SerializationInfo.</param>
        /// <param name="context">назначение этой сериализации.</param>
        protected DeviceStreamConnectionException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion
    }

    /// <summary>
    /// Неотловимое исключение во время приема видеопотока из буфера.
    /// </summary>
    [Serializable]
    public class DeviceStreamBufferException : DifferentPublishException
    {
        /// <summary>
        /// Неотловимое исключение во время приема видеопотока из буфера.
        /// </summary>
        /// <param name="conString">параметры соединения с камерой.</param>
        /// <param name="inner">исходное перехваченное исключение.</param>
        public DeviceStreamBufferException(ConString conString, Exception inner) :
            base(string.Format(ErrorMessages.DeviceStreamBufferException, conString == null ? "" : conString.ip), inner)
        {
            publishVariant = PublishVariants.Email;
        }

        #region ISerializable Members

        /// <summary>
        /// Конструктор, необходимый для поддержки процесса де-сериализации.
        /// </summary>
        /// <param name="info">целевой объект SerializationInfo.</param>
        /// <param name="context">назначение этой сериализации.</param>
        protected DeviceStreamBufferException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion
    }

    /// <summary>
    /// Неотловимое исключение во время выборки заголовка из буфера полученного кадра.
    /// </summary>
    [Serializable]
    public class DeviceStreamFrameHeaderFillException : DifferentPublishException
    {
        public DeviceStreamFrameHeaderFillException() : base(ErrorMessages.DeviceStreamFrameHeaderFillException)
        {
            publishVariant = PublishVariants.Email;
        }

        public DeviceStreamFrameHeaderFillException(Exception inner) : base(ErrorMessages.DeviceStreamFrameHeaderFillException, inner)
        {
            publishVariant = PublishVariants.Email;
        }

        #region ISerializable Members

        /// <summary>
        /// Конструктор, необходимый для поддержки процесса де-сериализации.
        /// </summary>
        /// <param name="info">целевой объект SerializationInfo.</param>
        /// <param name="context">назначение этой сериализации.</param>
        protected DeviceStreamFrameHeaderFillException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion
    }

    /// <summary>
    /// Неотловимое исключение во время приема данных.
    /// </summary>
    [Serializable]
    public class DeviceStreamReceivingException : BaseApplicationException
    {
        public DeviceStreamReceivingException(ConString conString, IPEndPoint clientEndPoint, Exception inner) : base(string.Format(ErrorMessages.DeviceStreamReceivingException, conString != null ? conString.ip : "---", clientEndPoint), inner)
        {

        }

        #region ISerializable Members

        /// <summary>
        /// Конструктор, необходимый для поддержки процесса де-сериализации.
        /// </summary>
        /// <param name="info">целевой объект SerializationInfo.</param>
        /// <param name="context">назначение этой сериализации.</param>
        protected DeviceStreamReceivingException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion
    }

    /// <summary>
    /// Неотловимое исключение при отправке данных по потоку.
    /// </summary>
    [Serializable]
    public class DeviceStreamSenderException : BaseApplicationException
    {
        public DeviceStreamSenderException(string message) : base(string.Format(ErrorMessages.DeviceStreamSenderException, message))
        {
        }

        public DeviceStreamSenderException(string message, Exception inner) : base(string.Format(ErrorMessages.DeviceStreamSenderException, message), inner)
        {
        }

        #region ISerializable Members

        /// <summary>
        /// Конструктор, необходимый для поддержки процесса де-сериализации.
        /// </summary>
        /// <param name="info">целевой объект SerializationInfo.</param>
        /// <param name="context">назначение этой сериализации.</param>
        protected DeviceStreamSenderException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion
    }

    /// <summary>
    /// Неотловимое исключение во время обработки кадра видеопотока.
    /// </summary>
    [Serializable]
    public class FrameProcessingException : DifferentPublishException
    {
        /// <summary>
        /// публичный конструктор для запаковки появившегося исключения
        /// </summary>
        /// <param name="connParams">параметры соединения с камерой.</param>
        public FrameProcessingException(ConString connParams) : 
            base(string.Format(ErrorMessages.FrameProcessingException, connParams != null && connParams.ip != null ? connParams.ip : ""))
        {
            publishVariant = PublishVariants.Email;
        }

        /// <summary>
        /// конструктор для запаковки неотловленного исключения
        /// </summary>
        /// <param name="connParams">параметры соединения с камерой.</param>
        /// <param name="inner">исходное перехваченное исключение.</param>
        public FrameProcessingException(ConString connParams, Exception inner) :
            base(string.Format(ErrorMessages.FrameProcessingException, (connParams != null && connParams.ip != null ? connParams.ip : "")), inner)
        {
            publishVariant = PublishVariants.Email;
        }

        #region ISerializable Members

        /// <summary>
        /// Конструктор, необходимый для поддержки процесса де-сериализации.
        /// </summary>
        /// <param name="info">целевой объект SerializationInfo.</param>
        /// <param name="context">назначение этой сериализации.</param>
        protected FrameProcessingException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion
    }

    /// <summary>
    /// Неотловимое исключение при копировании заголовка кадра.
    /// </summary>
    [Serializable]
    public class FrameHeaderCopyException : DifferentPublishException
    {
        public FrameHeaderCopyException() : base(ErrorMessages.FrameHeaderCopyException)
        {
            publishVariant = PublishVariants.Email;
        }

        public FrameHeaderCopyException(Exception inner) : base(ErrorMessages.FrameHeaderCopyException, inner)
        {
            publishVariant = PublishVariants.Email;
        }

        #region ISerializable Members

        /// <summary>
        /// Конструктор, необходимый для поддержки процесса де-сериализации.
        /// </summary>
        /// <param name="info">целевой объект SerializationInfo.</param>
        /// <param name="context">назначение этой сериализации.</param>
        protected FrameHeaderCopyException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion
    }

    /// <summary>
    /// Неотловимое исключение при попытки заполнения кадра.
    /// </summary>
    [Serializable]
    public class FillFrameException : DifferentPublishException
    {
        public FillFrameException(FrameType frameType, int frameLength, string contentSourceType, Exception inner) :
            base(string.Format(ErrorMessages.FillFrameException, frameType, frameLength, contentSourceType), inner)
        {
            publishVariant = PublishVariants.Email;
        }

        public FillFrameException(int frameLength, string contentSourceType, Exception inner) :
            base(string.Format(ErrorMessages.FillIndefiniteFrameException, frameLength, contentSourceType), inner)
        {
            publishVariant = PublishVariants.Email;
        }

        #region ISerializable Members

        /// <summary>
        /// Конструктор, необходимый для поддержки процесса де-сериализации.
        /// </summary>
        /// <param name="info">целевой объект SerializationInfo.</param>
        /// <param name="context">назначение этой сериализации.</param>
        protected FillFrameException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion
    }

    /// <summary>
    /// Неотловимое исключение при обработке сообщений из потока детекторов.
    /// </summary>
    [Serializable]
    public class DetectorPacketProcessingException : DifferentPublishException
    {
        public DetectorPacketProcessingException(DeviceStreamType streamType, ConString conString, Exception inner) :
            base(string.Format(ErrorMessages.DetectorPacketProcessingException, streamType.ToNameForLog(), conString.ip), inner)
        {
            publishVariant = PublishVariants.Switch;
        }

        #region ISerializable Members

        /// <summary>
        /// Конструктор, необходимый для поддержки процесса де-сериализации.
        /// </summary>
        /// <param name="info">целевой объект SerializationInfo.</param>
        /// <param name="context">назначение этой сериализации.</param>
        protected DetectorPacketProcessingException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion
    }

    /// <summary>
    /// Неотловимое исключение при получении видеопотока детекторов.
    /// </summary>
    [Serializable]
    public class DetectorStreamReceivingException : DifferentPublishException
    {
        public DetectorStreamReceivingException(DeviceStreamType streamType, ConString conString, Exception inner) :
            base(string.Format(ErrorMessages.DetectorStreamReceivingException, streamType.ToNameForLog(), conString.ip), inner)
        {
            publishVariant = PublishVariants.Switch;
        }

        #region ISerializable Members

        /// <summary>
        /// Конструктор, необходимый для поддержки процесса де-сериализации.
        /// </summary>
        /// <param name="info">целевой объект SerializationInfo.</param>
        /// <param name="context">назначение этой сериализации.</param>
        protected DetectorStreamReceivingException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion
    }

    /// <summary>
    /// Неотловимое исключение при попытки сериализации объекта MotionDetectorPacket.
    /// </summary>
    [Serializable]
    public class MotionDetectorPacketToByteArrayException : DifferentPublishException
    {
        public MotionDetectorPacketToByteArrayException(Exception inner) : base(ErrorMessages.MotionDetectorPacketToByteArrayException, inner)
        {
            publishVariant = PublishVariants.Email;
        }

        #region ISerializable Members

        /// <summary>
        /// Конструктор, необходимый для поддержки процесса де-сериализации.
        /// </summary>
        /// <param name="info">целевой объект SerializationInfo.</param>
        /// <param name="context">назначение этой сериализации.</param>
        protected MotionDetectorPacketToByteArrayException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion
    }

    /// <summary>
    /// Неотловимое исключение при получении контента запроса.
    /// </summary>
    [Serializable]
    public class GetRequestContentException : BaseApplicationException
    {
        public GetRequestContentException(ConString connParams) : base(string.Format(ErrorMessages.GetRequestContentException, connParams.ip))
        {
        }

        public GetRequestContentException(ConString connParams, Exception inner) :
            base(string.Format(ErrorMessages.GetRequestContentException, connParams.ip), inner)
        {
        }

        #region ISerializable Members

        /// <summary>
        /// Конструктор, необходимый для поддержки процесса де-сериализации.
        /// </summary>
        /// <param name="info">целевой объект SerializationInfo.</param>
        /// <param name="context">назначение этой сериализации.</param>
        protected GetRequestContentException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion
    }

    /// <summary>
    /// Неотловимое исключение при обработке пакета из потока событий движения.
    /// </summary>
    [Serializable]
    public class MDPacketProcessingException : DifferentPublishException
    {
        public MDPacketProcessingException(ConString connParams) : base(string.Format(ErrorMessages.MDPacketProcessingException, connParams != null && connParams.ip != null ? connParams.ip : ""))
        {
            publishVariant = PublishVariants.Email;
        }

        public MDPacketProcessingException(ConString connParams, Exception inner) :
            base(string.Format(ErrorMessages.MDPacketProcessingException, (connParams != null && connParams.ip != null ? connParams.ip : "")), inner)
        {
            publishVariant = PublishVariants.Email;
        }

        #region ISerializable Members

        /// <summary>
        /// Конструктор, необходимый для поддержки процесса де-сериализации.
        /// </summary>
        /// <param name="info">целевой объект SerializationInfo.</param>
        /// <param name="context">назначение этой сериализации.</param>
        protected MDPacketProcessingException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion
    }
}
