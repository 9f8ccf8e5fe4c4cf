using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.BDRSeries
{
    /// <summary>Неверный код ответа от устройства</summary>
    [Serializable]
    public class BadReturnCodeInDeviceResponseException : DifferentPublishException
    {
        /// <summary>Конструктор</summary>
        /// <param name="uri">Запрос к устройству</param>
        /// <param name="returnCode">Код возврата</param>
        public BadReturnCodeInDeviceResponseException(string uri, string returnCode)
            : base(string.Format(ErrorMessages.BadReturnCodeInDeviceResponseException, uri, returnCode)) { this.publishVariant = PublishVariants.Log; }

        /// <summary>Конструктор для сериализации</summary>
        /// <param name="info">Информация об объекте, который подлежит сериализации или десериализации.</param>
        /// <param name="context">Определяет источник и назначение данного сериализованного потока.</param>
        protected BadReturnCodeInDeviceResponseException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
