using System;
using Peldatro.DifferentPublishExceptions;
using VideoSource;
using System.Runtime.Serialization;

namespace Peldatro.BDRSeries
{
    /// <summary>Ошибка чтения конфигурации устройства</summary>
    [Serializable]
    public class DeviceConfigurationLoadException : DifferentPublishException
    {
        /// <summary>Конструктор</summary>
        /// <param name="conString">Параметры подключения</param>
        /// <param name="inner">Причина ошибки</param>
        public DeviceConfigurationLoadException(ConString conString, Exception inner)
            : base(string.Format(ErrorMessages.DeviceConfigurationLoadException, conString != null ? string.Format("{0}:{1}({2})", conString.ip, conString.port, conString.channel) : "---"), inner) { this.publishVariant = PublishVariants.Log; }

        /// <summary>Конструктор для сериализации</summary>
        /// <param name="info">Информация об объекте, который подлежит сериализации или десериализации.</param>
        /// <param name="context">Определяет источник и назначение данного сериализованного потока.</param>
        protected DeviceConfigurationLoadException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
