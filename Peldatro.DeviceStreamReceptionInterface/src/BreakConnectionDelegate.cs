using System.Net;

namespace Peldatro.DeviceStreamReceptionInterface
{
    /// <summary>
    /// Делегат оповещения о разрыве связи.
    /// </summary>
    /// <param name="localEndPoint">Localendpoint.</param>
    public delegate void BreakConnectionDelegate(IPEndPoint localEndPoint);
}
