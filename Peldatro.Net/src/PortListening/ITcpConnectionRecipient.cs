using System.Net;
using System.Net.Sockets;

namespace Peldatro.Net.PortListening
{
    /// <summary>
    /// Представляет получатель приходящих TCP-подключений с клиентов.
    /// </summary>
    public interface ITcpConnectionRecipient
    {
        /// <summary>
        /// Принять подключение.
        /// </summary>
        /// <param name="connection">TcpClient для отправки и принятия данных.</param>
        /// <param name="listenerEndPoint">Конечная точка с локальной стороны, которая приняла подключение.</param>
        void AcceptConnection(TcpClient connection, IPEndPoint listenerEndPoint);



        /// <summary>
        /// Обработчик фатальных ошибок.
        /// </summary>
        void OnListenerFatalErrorRaise(object sender, ListenerFatalErrorRaiseEventArgs args);
    }
}
