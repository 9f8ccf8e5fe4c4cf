/*
 * Builds recorder search answers byte by byte and checks that DeviceSearchInfo reads their fields,
 * that NVRProvider turns a valid answer into a BSVK channel that connects, and that the finder's
 * own echoed request is not taken for a device.
 */
using System;
using System.Net;
using System.Text;
using Peldatro.BSVKSeries;
using Peldatro.NVR;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.NVRPlugins
{
    public class BSVKSeriesTests
    {
        // A 164-byte search packet as the recorder sends it (little-endian, field offsets of FIND_MCAST_DEVICE_PACKET).
        private static byte[] Packet(uint cmd, string ip, string devModel, byte channels)
        {
            // Unset bytes stay zero, so the model text is zero-padded up to the next field at 124.
            var p = new byte[164];
            BitConverter.GetBytes(0x9527u).CopyTo(p, 0);
            BitConverter.GetBytes(cmd).CopyTo(p, 4);
            IPAddress.Parse(ip).GetAddressBytes().CopyTo(p, 12);
            BitConverter.GetBytes(6036u).CopyTo(p, 16);
            new byte[] { 255, 255, 255, 0 }.CopyTo(p, 20);
            new byte[] { 10, 1, 2, 1 }.CopyTo(p, 24);
            new byte[] { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E }.CopyTo(p, 28);
            p[40] = channels;
            // The port at offset 100 becomes the HTTP port, as the check of 8080 below shows.
            BitConverter.GetBytes(8080u).CopyTo(p, 100);
            Encoding.ASCII.GetBytes(devModel).CopyTo(p, 104);
            BitConverter.GetBytes(6037u).CopyTo(p, 124);
            // The port at offset 128 becomes the connection port (6038), not the ones at 16 or
            // 124.
            BitConverter.GetBytes(6038u).CopyTo(p, 128);
            return p;
        }

        [Fact]
        public void SearchAnswerBecomesRecorderThroughNVRProvider()
        {
            // The first argument is the address the answer came from, and the packet holds the
            // same address.
            var info = new DeviceSearchInfo("10.1.2.3", Packet(0x12345, "10.1.2.3", "NVR9009-1-K", 9));

            Assert.True(info.IsValid);
            // The reported Model is not the raw model text from the packet, and it must be one
            // NVRProvider knows.
            Assert.Equal("BS1112", info.Model);
            Assert.Equal("10.1.2.3", info.IPAddress);
            Assert.Equal("255.255.255.0", info.Mask);
            Assert.Equal("10.1.2.1", info.Gateway);
            Assert.Equal("00:1A:2B:3C:4D:5E", info.MacAddressPresent);
            Assert.Equal(9, info.ChannelTotal);
            Assert.True(NVRProvider.IsNVRModel(info.Model));

            // CreateNvr takes the search answer itself and builds the connection string from its
            // fields.
            using (var nvr = NVRProvider.CreateNvr(info))
            {
                Assert.Equal("Peldatro.BSVKSeries.Device", nvr.GetType().FullName);
                Assert.Equal("10.1.2.3", nvr.conString.ip);
                Assert.Equal(6038, nvr.conString.port);
                Assert.Equal(8080, nvr.conString.HttpPort);
                Assert.Equal(HHERR_CODE.HHERR_NOERROR, nvr.Connect(nvr.conString));
            }
        }

        [Fact]
        public void OwnSearchRequestEchoedByTheGroupIsNoDevice()
        {
            // The finder joins the multicast group it sends to, so it hears its own request.
            var info = new DeviceSearchInfo("10.1.2.3", Packet(0x45123, "0.0.0.0", "", 0));

            // An answer with a zero address and an empty model is rejected.
            Assert.False(info.IsValid);
        }
    }
}
