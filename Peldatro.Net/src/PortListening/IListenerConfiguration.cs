using System.Collections.Generic;
using System.Net;

namespace Peldatro.Net.PortListening
{
    public interface IListenerConfiguration
    {
        /// <summary>
        /// Номер порта прослушивателя.
        /// </summary>
        int ListeningPort { get; }
        /// <summary>
        /// IP-адреса прослушивателя.
        /// </summary>
        IEnumerable<IPAddress> ListeningIPAddresses { get; }
        /// <summary>
        /// Наименование прослушивателя.
        /// </summary>
        string ListenerName { get; }
        /// <summary>
        /// Размер буфера приёма.
        /// </summary>
        int ReceiveBufferSize { get; }
    }
}
