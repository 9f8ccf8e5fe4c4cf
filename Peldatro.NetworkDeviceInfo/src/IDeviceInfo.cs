/*
 * Read-only view of a discovered device that callers can compare for equality and clone.
 */
using System;
using System.Collections.Generic;

using VideoSource;


namespace Peldatro.NetworkDeviceInfo
{
    public interface IDeviceInfo : IEquatable<IDeviceInfo>, ICloneable
    {
        string SearchSessionId { get; }

        string Name { get; }

        string Model { get; }

        string FirmwareVersion { get; }

        List<NetworkInterfaceInfo> NetworkInterfaces { get; }

        byte[] MacAddress { get; }

        string MacAddressPresent { get; }

        string IPAddress { get; }

        string Mask { get; }

        int WebPort { get; }

        int DataPort { get; }

        string Gateway { get; }

        string DNS { get; }

        uint Channel { get; }

        int ChannelTotal { get; }

        CamType Series { get; }

        string Login { get; }

        string Password { get; }

        DateTime LastDetectionTime { get; }
    }
}
