/*
 * Read-only view of a single network interface's addressing, port and PPPoE settings, which can be
 * cloned.
 */
using System;

namespace Peldatro.NetworkDeviceInfo
{
    public interface INetworkInterfaceInfo: ICloneable
    {
        ConnectionType Type { get; }

        string IPAddress { get; }

        byte[] MacAddress { get; }

        bool DhcpOn { get; }

        string NetMask { get; }

        string Gateway { get; }

        string PrimaryDNS { get; }

        string SecondaryDNS { get; }

        int HttpPort { get; }

        int HttpsPort { get; }

        int RtspPort { get; }

        bool PPPoEOn { get; }

        string PPPoELogin { get; }

        string PPPoEPassword { get; }
    }
}
