/*
 * Address data inherited by the Ethernet, Wi-Fi and mobile settings contracts; addresses and masks
 * are strings, the MAC is raw bytes.
 */
using System;

namespace Peldatro.Camera.NetworkSettings
{
    public interface INetworkInterfaceInfo : ICloneable
    {
        string IPAddress { get; set; }
        byte[] MacAddress { get; set; }

        string SubnetMask { get; set; }
        string Gateway { get; set; }
        string DNS1 { get; set; }
        string DNS2 { get; set; }

    }
}
