/*
 * Exception types for failures in the alarm receiver and for failures while notifying subscribers
 * of stream state changes. Each one takes the connection and the underlying exception, builds its
 * message from an ErrorMessages format string filled with the connection's IP address, and keeps
 * the inner exception. Each also has the protected constructor used to deserialize a
 * [Serializable] exception.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.BDSeries
{
    /// <summary>
    /// Ошибка обработки данных детектора движения, полученных приёмником тревог
    /// </summary>
    [Serializable]
    public class MotionDetectionProcessingException : BaseApplicationException
    {
        /// <summary>
        /// The raw packet is added as hyphen-separated hex pairs, so bytes 0x01 and 0xAB print as
        /// "01-AB". A null packet prints as an empty string, and a null connection passes null in
        /// place of the address.
        /// </summary>
        public MotionDetectionProcessingException(ConString conString, byte[] data, Exception inner)
            : base(string.Format(ErrorMessages.MotionDetectionProcessingException, conString?.ip, data == null ? string.Empty : BitConverter.ToString(data)), inner)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data.
        /// </summary>
        protected MotionDetectionProcessingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Ошибка обработки данных датчика (входа), полученных приёмником тревог
    /// </summary>
    [Serializable]
    public class SensorDataProcessingException : BaseApplicationException
    {
        /// <summary>
        /// Unlike the motion-detection exception, no data bytes go into this message.
        /// </summary>
        public SensorDataProcessingException(ConString conString, Exception inner)
            : base(string.Format(ErrorMessages.SensorDataProcessingException, conString?.ip), inner)
        {
        }

        protected SensorDataProcessingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Ошибка приёма сигналов тревоги от устройства
    /// </summary>
    [Serializable]
    public class CameraAlarmStateSignalReceivingException : BaseApplicationException
    {
        public CameraAlarmStateSignalReceivingException(ConString conString, Exception inner)
            : base(string.Format(ErrorMessages.CameraAlarmStateSignalReceivingException, conString?.ip), inner)
        {
        }

        protected CameraAlarmStateSignalReceivingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Ошибка оповещения подписчиков об изменении состояния видеопотока
    /// </summary>
    [Serializable]
    public class OnCameraStreamStateChangedException : BaseApplicationException
    {
        public OnCameraStreamStateChangedException(ConString conString, Exception inner)
            : base(string.Format(ErrorMessages.OnCameraStreamStateChangedException, conString?.ip), inner)
        {
        }

        protected OnCameraStreamStateChangedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
