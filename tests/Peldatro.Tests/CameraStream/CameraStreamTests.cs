/*
 * Checks that a DeviceStream's play request can be built, placed inside a larger buffer and found
 * again with every field intact. It also checks that stop requests are recognised and that
 * malformed blocks are not, and how IndivisibleVideoStreamBlockStatistic groups frames into
 * blocks. The request tests go through ProbeStream, which only makes the protected request
 * builders and the finder public.
 */
using System;
using System.Net;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using Peldatro.DeviceStreamReceptionInterface;
using Peldatro.StreamInterface;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.CameraStream
{
    public class DeviceStreamRequestTests
    {
        /// <summary> Opens the stream's request building and request recognition, as the frame loop uses them. </summary>
        private class ProbeStream : DeviceStream
        {
            /// <summary>
            /// The two flags passed as true are what the play request below is expected to report
            /// as alarm control and audio on.
            /// </summary>
            public ProbeStream(ConString conString, byte[] mac)
                : base(conString, CamType.BSeries, true, true, mac, null, new IPEndPoint(IPAddress.Loopback, 1)) { }

            public byte[] PlayRequest() => GetRequestContent();
            public byte[] StopRequest() => GetStopRequestContent();
            public bool Find(byte[] buffer, int begin, int boundary, out DeviceStreamRequest request) => FindDeviceStreamRequest(buffer, begin, boundary, out request);
        }

        private static ProbeStream NewStream() =>
            new ProbeStream(new ConString { ip = "192.168.1.64", port = 8080, channel = 3, login = "admin", password = "пароль" },
                new byte[] { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E });

        [Fact]
        public void PlayRequestGoesThroughTheFrameBufferUnchanged()
        {
            using (var stream = NewStream())
            {
                // This is set before the request is built, so the resolution travels inside it as
                // "1920x1080".
                stream.StreamInfo.Resolution = new VideoResolution(1920, 1080);
                var bytes = stream.PlayRequest();
                var buffer = new byte[bytes.Length + 10];
                // The request is copied at offset 7 with spare bytes on both sides, so Find must
                // respect begin and boundary instead of assuming the block starts at 0.
                Buffer.BlockCopy(bytes, 0, buffer, 7, bytes.Length);

                Assert.Equal(DeviceStreamRequest.Size, bytes.Length);
                Assert.True(stream.Find(buffer, 7, 7 + bytes.Length, out var request));
                Assert.Equal(RequestAction.Play, request.Action);
                Assert.Equal(CamType.BSeries, request.CamType);
                Assert.Equal("192.168.1.64", request.Device_IP);
                Assert.Equal(8080, request.Device_Port);
                Assert.Equal(3, request.Device_Channel);
                Assert.Equal("admin", request.Login);
                Assert.Equal("пароль", request.Password);
                Assert.Equal(new byte[] { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E }, request.mac);
                Assert.True(request.IsAlarmControlEnabled);
                Assert.True(request.IsAudioOn);
                Assert.Equal("1920x1080", request.Resolution);
            }
        }

        [Fact]
        public void OnlyBlocksOfRequestSizeWithAnActionAreRequests()
        {
            using (var stream = NewStream())
            {
                var stop = stream.StopRequest();
                Assert.True(stream.Find(stop, 0, stop.Length, out var request));
                Assert.Equal(RequestAction.Stop, request.Action);
                // A stop request carries no device address.
                Assert.Equal("", request.Device_IP);

                // A block of the right size made only of zero bytes holds no action, so it is not
                // a request.
                Assert.False(stream.Find(new byte[DeviceStreamRequest.Size], 0, DeviceStreamRequest.Size, out _));
                // With a boundary one byte short of a full request, no request is found.
                Assert.False(stream.Find(stop, 0, stop.Length - 1, out _));
            }
        }
    }

    public class IndivisibleVideoStreamBlockStatisticTests
    {
        [Fact]
        public void BlockSizesAreTakenOverTheLastTenGroups()
        {
            var statistic = new IndivisibleVideoStreamBlockStatistic();
            // Each pass registers an I-frame of size - 10 and a P-frame of 10. Each group, an
            // I-frame plus the P-frames up to the next I-frame, therefore totals size.
            foreach (uint size in new uint[] { 5000, 5000, 100, 100, 100, 100, 100, 100, 100, 100, 100, 1000 })
            {
                statistic.RegisterVideoFrame(StreamFormat.H264, FrameType.VideoI, size - 10);
                statistic.RegisterVideoFrame(StreamFormat.H264, FrameType.VideoP, 10);
            }
            // This I-frame closes the twelfth group (1000). Twelve groups exist, and the last ten
            // are nine groups of 100 and one of 1000.
            statistic.RegisterVideoFrame(StreamFormat.H264, FrameType.VideoI, 1);

            // From those ten groups: the median is 100, the mean is (9 * 100 + 1000) / 10 = 190
            // and the maximum is 1000. The two groups of 5000 have dropped out.
            Assert.Equal(100u, statistic.АverageMedianIndivisibleBlock);
            Assert.Equal(190u, statistic.АverageArithmeticIndivisibleBlock);
            Assert.Equal(1000u, statistic.MaxIndivisibleBlock);
        }

        [Fact]
        public void FormatChangeIsReported()
        {
            var statistic = new IndivisibleVideoStreamBlockStatistic();
            statistic.RegisterVideoFrame(StreamFormat.H264, FrameType.VideoI, 100);
            // Registering a different stream format after H.264 throws.
            Assert.Throws<ArgumentException>(() => statistic.RegisterVideoFrame(StreamFormat.MJPEG, FrameType.JPEG, 100));
        }
    }
}
