using System;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System.Runtime.Serialization;

namespace Peldatro.BDRSeries
{
    /// <summary>Ошибка обновления основного шлюза</summary>
    [Serializable]
    public class GatewayUpdateFailException : BaseApplicationException
    {
        /// <summary>Конструктор</summary>
        /// <param name="conString">Параметры подключения к устройству, которые более не действительны</param>
        public GatewayUpdateFailException(ConString conString)
            : base(string.Format(ErrorMessages.GatewayUpdateFailException, conString != null ? string.Format("{0}:{1}({2})", conString.ip, conString.port, conString.channel) : "---")) { }

        /// <summary>Конструктор для сериализации</summary>
        /// <param name="info">Информация об объекте, который подлежит сериализации или десериализации.</param>
        /// <param name="context">Определяет источник и назначение данного сериализованного потока.</param>
        protected GatewayUpdateFailException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
