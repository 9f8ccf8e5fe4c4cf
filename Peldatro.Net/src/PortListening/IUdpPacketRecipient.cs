using System.Net;
using System.Net.Sockets;

namespace Peldatro.Net.PortListening
{
    /// <summary>
    /// Представляет получатель приходящих UDP-пакетов с клиентов.
    /// </summary>
    public interface IUdpPacketRecipient
    {
        /// <summary>
        /// Принять пакет.
        /// </summary>
        /// <param name="ipEndPoint">Конечная точка клиента.</param>
        /// <param name="packet">Пакет.</param>
        /// <param name="listener">Экземпляр прослушивателя, соответствующий пакету.</param>
        void AcceptPacket(IPEndPoint ipEndPoint, byte[] packet, UdpClient listener);



        /// <summary>
        /// Обработчик фатальных ошибок.
        /// </summary>
        void OnListenerFatalErrorRaise(object sender, ListenerFatalErrorRaiseEventArgs args);
    }
}
