using System;
using Peldatro.DifferentPublishExceptions;
using System.Runtime.Serialization;

namespace Peldatro.BDRSeries
{
    /// <summary>Ошибка при попытке останова RTSP-источника</summary>
    [Serializable]
    public class PauseRtspSourceException : DifferentPublishException
    {
        /// <summary>Конструктор</summary>
        /// <param name="ip">IP-адрес устройства, источник которого невозможно остановить</param>
        /// <param name="channel">Канал, на котором невословно остановить источник</param>
        /// <param name="inner">Внутреннее исключение, вызвавшее данное исключение</param>
        public PauseRtspSourceException(string ip, int channel, Exception inner)
            : base(string.Format(ErrorMessages.PauseRtspSourceException, channel, ip), inner) { this.publishVariant = PublishVariants.Log; }

        /// <summary>Конструктор для сериализации</summary>
        /// <param name="info">Информация об объекте, который подлежит сериализации или десериализации.</param>
        /// <param name="context">Определяет источник и назначение данного сериализованного потока.</param>
        protected PauseRtspSourceException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
