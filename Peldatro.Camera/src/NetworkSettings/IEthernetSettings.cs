/*
 * Wired interface settings: inherited address fields plus nullable DHCP flag, data port and web
 * port.
 */
using System;

namespace Peldatro.Camera.NetworkSettings
{
    public interface IEthernetSettings : INetworkInterfaceInfo, ICloneable
    {
        bool? DHCPOn { get; set; }
        ushort? DataPort { get; set; }
        ushort? WebPort { get; set; }

    }
}
