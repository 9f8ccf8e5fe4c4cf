using System;
using Peldatro.DifferentPublishExceptions;
using VideoSource;
using System.Runtime.Serialization;

namespace Peldatro.BDRSeries
{
    /// <summary>Команда перезагрузки устройства не определена</summary>
    [Serializable]
    public class DeviceRebootCommandNotSpecified : DifferentPublishException
    {
        /// <summary>Конструктор</summary>
        /// <param name="conString">Параметры подключения</param>
        /// <param name="deviceModel">Модель видеоустройства</param>
        public DeviceRebootCommandNotSpecified(ConString conString, string deviceModel)
            : base(string.Format(ErrorMessages.DeviceRebootCommandNotSpecified, conString != null ? string.Format("{0}:{1}", conString.ip, conString.port) : "---", deviceModel)) { this.publishVariant = PublishVariants.Popup; }

        /// <summary>Конструктор для сериализации</summary>
        /// <param name="info">Информация об объекте, который подлежит сериализации или десериализации.</param>
        /// <param name="context">Определяет источник и назначение данного сериализованного потока.</param>
        protected DeviceRebootCommandNotSpecified(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
