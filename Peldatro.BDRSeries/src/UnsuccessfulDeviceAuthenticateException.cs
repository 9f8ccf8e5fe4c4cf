using System;
using VideoSource;
using System.Net.NetworkInformation;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using Peldatro.NetworkDeviceInfo;

namespace Peldatro.BDRSeries
{
    /// <summary>Исключение в случае неуспешной авторизации на устройстве</summary>
    [Serializable]
    public class UnsuccessfulDeviceAuthenticateException : DifferentPublishException
    {
        /// <summary>Конструктор</summary>
        /// <param name="conString">Параметры подключения</param>
        /// <param name="macAddress">Mac-aдрес устройства при попытке подключения по MAC-адресу</param>
        public UnsuccessfulDeviceAuthenticateException(ConString conString, byte[] macAddress)
            : base(string.Format(ErrorMessages.UnsuccessfulDeviceAuthenticateException,
                conString.login, conString.ip, conString.port, conString.channel, macAddress != null ? MACAddress.MacAddressToString(macAddress, ":") : "---"))
                    => this.publishVariant = PublishVariants.Log;

        /// <summary>Конструктор для сериализации</summary>
        /// <param name="info">Информация об объекте, который подлежит сериализации или десериализации.</param>
        /// <param name="context">Определяет источник и назначение данного сериализованного потока.</param>
        protected UnsuccessfulDeviceAuthenticateException(SerializationInfo info, StreamingContext context)
                    : base(info, context) { }
    }
}
