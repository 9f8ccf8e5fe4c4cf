using System;
using Peldatro.DifferentPublishExceptions;
using System.Runtime.Serialization;

namespace Peldatro.BDRSeries
{
    /// <summary>Ошибка при попытке возобновления RTSP-источника</summary>
    [Serializable]
    public class ResumeRtspSourceException : DifferentPublishException
    {
        /// <summary>Конструктор</summary>
        /// <param name="ip">IP-адрес устройства, источник которого невозможно возобновить</param>
        /// <param name="channel">Канал, на котором невозможно возобновить источник</param>
        /// <param name="inner">Внутреннее исключение, вызвавшее данное исключение</param>
        public ResumeRtspSourceException(string ip, int channel, Exception inner)
            : base(string.Format(ErrorMessages.ResumeRtspSourceException, channel, ip), inner) { this.publishVariant = PublishVariants.Log; }

        /// <summary>Конструктор для сериализации</summary>
        /// <param name="info">Информация об объекте, который подлежит сериализации или десериализации.</param>
        /// <param name="context">Определяет источник и назначение данного сериализованного потока.</param>
        protected ResumeRtspSourceException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
