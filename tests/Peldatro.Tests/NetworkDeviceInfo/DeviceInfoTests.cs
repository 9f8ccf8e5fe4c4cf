/*
 * Checks how DeviceInfo merges added network interfaces and how IsSameDevice matches devices that
 * share a hardware address.
 */
using Peldatro.NetworkDeviceInfo;
using Xunit;

namespace Peldatro.Tests.NetworkDeviceInfo
{
    public class DeviceInfoTests
    {
        private static readonly byte[] Mac = { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E };

        // A device answering over the VPN reports its LAN address too (Peldatro.CamSearch OpenVpnSearcher), and a
        // device found twice is recognised by any shared hardware address (Peldatro.CamSearch SearchController).
        [Fact]
        public void AddedInterfaces_MergeByTypeAndMac_SameDeviceByAnySharedMac()
        {
            var vpnFound = new DeviceInfo { IPAddress = "10.8.0.6", MacAddress = (byte[])Mac.Clone() };
            // The main interface becomes the VPN one, so the first Ethernet interface added below
            // is a new entry.
            vpnFound.NetworkInterfaces[vpnFound.MainNetworkInterfaceIndex].Type = ConnectionType.Vpn;

            vpnFound.AddNetworkInterface(new NetworkInterfaceInfo { Type = ConnectionType.Ethernet, IPAddress = "192.168.1.20", MacAddress = (byte[])Mac.Clone() });
            var known = vpnFound.NetworkInterfaces[1];
            // An interface with the same type and MAC as an existing one updates that entry's
            // address instead of adding a third entry.
            vpnFound.AddNetworkInterface(new NetworkInterfaceInfo { Type = ConnectionType.Ethernet, IPAddress = "192.168.1.21", MacAddress = (byte[])Mac.Clone() });

            Assert.Equal(2, vpnFound.NetworkInterfaces.Count);
            Assert.Same(known, vpnFound.NetworkInterfaces[1]);
            Assert.Equal("192.168.1.21", known.IPAddress);
            Assert.Equal("00:1A:2B:3C:4D:5E", vpnFound.MacAddressPresent);

            var lanFound = new DeviceInfo { IPAddress = "192.168.1.21", MacAddress = (byte[])Mac.Clone() };
            Assert.True(lanFound.IsSameDevice(vpnFound));
            // Being the same device does not make the two objects equal under ==.
            Assert.False(lanFound == vpnFound);
            Assert.False(new DeviceInfo { MacAddress = new byte[] { 1, 2, 3, 4, 5, 6 } }.IsSameDevice(vpnFound));
        }
    }
}
