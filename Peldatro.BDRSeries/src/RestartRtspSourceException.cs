using System;
using Peldatro.DifferentPublishExceptions;
using System.Runtime.Serialization;

namespace Peldatro.BDRSeries
{
    /// <summary>Ошибка при попытке перезапуска RTSP-источника</summary>
    [Serializable]
    public class RestartRtspSourceException : DifferentPublishException
    {
        /// <summary>Конструктор</summary>
        /// <param name="ip">IP-адрес устройства, источник которого невозможно перезапустить</param>
        /// <param name="channel">Канал, на котором невозможно перезапустить источник</param>
        /// <param name="inner">Внутреннее исключение, вызвавшее данное исключение</param>
        public RestartRtspSourceException(string ip, int channel, Exception inner)
            : base(string.Format(ErrorMessages.RestartRtspSourceException, channel, ip), inner) { this.publishVariant = PublishVariants.Log; }

        /// <summary>Конструктор для сериализации</summary>
        /// <param name="info">Информация об объекте, который подлежит сериализации или десериализации.</param>
        /// <param name="context">Определяет источник и назначение данного сериализованного потока.</param>
        protected RestartRtspSourceException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
