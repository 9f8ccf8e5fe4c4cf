using System.Net;

namespace Peldatro.Net
{
    public interface ITcpClientConnection : ICheckDisposable
    {
        /// <summary>
        /// Объект, с которого происходит прием данных.
        /// </summary>
        IClientReceiver Receiver { get; }
        /// <summary>
        /// Объект, которому происходит передача данных.
        /// </summary>
        IClientSender Sender { get; }
        /// <summary>
        /// Конечная точка удаленного устройства, которое является противоположной стороной соединения.
        /// </summary>
        IPEndPoint ClientEndPoint { get; }



        /// <summary>
        /// Указывает, было ли потеряно соединение.
        /// </summary>
        bool IsConnectionLost { get; set; }
    }
}
