using System.Net.Sockets;

namespace Peldatro.Net
{
    /// <summary>
    /// Константы.
    /// </summary>
    public abstract class Constants
    {
        /// <summary>
        /// Таймаут ожидания освобождения порта, мсек.
        /// </summary>
        public const int BusyPortListFreeTimeout = 20000;

    }
}
