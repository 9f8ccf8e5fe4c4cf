using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.BDRSeries
{
    /// <summary>Ответ от устройства не содержит код возврата</summary>
    [Serializable]
    public class DeviceResponseNotContainsReturnCodeException : DifferentPublishException
    {
        /// <summary>Конструктор</summary>
        /// <param name="uri">Запрос к устройству</param>
        public DeviceResponseNotContainsReturnCodeException(string uri)
            : base(string.Format(ErrorMessages.DeviceResponseNotContainsReturnCodeException, uri)) { this.publishVariant = PublishVariants.Log; }

        /// <summary>Конструктор для сериализации</summary>
        /// <param name="info">Информация об объекте, который подлежит сериализации или десериализации.</param>
        /// <param name="context">Определяет источник и назначение данного сериализованного потока.</param>
        protected DeviceResponseNotContainsReturnCodeException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
