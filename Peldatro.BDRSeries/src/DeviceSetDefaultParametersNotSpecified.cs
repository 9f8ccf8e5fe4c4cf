using System;
using Peldatro.DifferentPublishExceptions;
using VideoSource;
using System.Runtime.Serialization;

namespace Peldatro.BDRSeries
{
    /// <summary>Специфический метод сброса параметров устройства на уставноки по умолчанию не определен</summary>
    [Serializable]
    public class DeviceSetDefaultParametersNotSpecified : DifferentPublishException
    {
        /// <summary>Конструктор</summary>
        /// <param name="conString">Параметры подключения</param>
        /// <param name="deviceModel">Модель видеоустройства</param>
        public DeviceSetDefaultParametersNotSpecified(ConString conString, string deviceModel)
            : base(string.Format(ErrorMessages.DeviceSetDefaultParametersNotSpecified, conString != null ? string.Format("{0}:{1}", conString.ip, conString.port) : "---", deviceModel)) { this.publishVariant = PublishVariants.Popup; }

        /// <summary>Конструктор для сериализации</summary>
        /// <param name="info">Информация об объекте, который подлежит сериализации или десериализации.</param>
        /// <param name="context">Определяет источник и назначение данного сериализованного потока.</param>
        protected DeviceSetDefaultParametersNotSpecified(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
