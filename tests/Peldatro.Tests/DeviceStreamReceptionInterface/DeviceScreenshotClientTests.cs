/*
 * Checks DeviceScreenshotClient against a loopback TCP listener that plays the reception service.
 * The client gets the listener's port through its configuration and asks for a screenshot. The
 * listener reads the whole request, then either answers with a payload or keeps the connection
 * open without answering. One test expects the payload back byte for byte. The other cancels the
 * token during the silence and expects the task to fault with GetScreenshotException within five
 * seconds.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.DeviceStreamReceptionInterface;
using Peldatro.StreamInterface;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.DeviceStreamReceptionInterface
{
    public class DeviceScreenshotClientTests
    {
        /// <summary>
        /// Only Tcpport can be set; every other member returns a fixed value.
        /// </summary>
        private class Configuration : IDeviceStreamReceptionConfiguration
        {
            public string HostIP => "127.0.0.1";
            public int Tcpport { get; set; }
            public int MinCompletionThreads => 0;
            public int MinWorkerThreads => 0;
            public string Mode => "";
            public NET_PROTOCOL_TYPE RtpProtocol => NET_PROTOCOL_TYPE.TCP;
            public bool StatisticLoggingEnabled => false;
            public int TalkSenderStartTimeout => 0;
            public int TalkSenderTimeout => 0;
            public int Udpport => 0;
        }

        /// <summary> Stands in for the reception service: reads one request, then answers with the given bytes, or else cancels while it holds the connection open. </summary>
        private static Task<byte[]> Screenshot(byte[] answer, CancellationTokenSource cts)
        {
            // Port 0 lets the OS pick a free port, which is read back from LocalEndpoint when the
            // client is built.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task.Run(() =>
            {
                using (var socket = listener.AcceptSocket())
                {
                    var request = new byte[DeviceStreamRequest.Size];
                    // Receive can return fewer bytes than asked for, so the loop runs until all
                    // DeviceStreamRequest.Size bytes have arrived.
                    for (int read = 0; read < request.Length;) read += socket.Receive(request, read, request.Length - read, SocketFlags.None);
                    if (answer != null) socket.Send(answer);
                    else
                    {
                        // The cancel fires after 200 ms, while Poll holds the socket open for up
                        // to 10 s (10,000,000 microseconds). The client therefore meets the
                        // cancel, not a closed connection.
                        cts.CancelAfter(200);
                        socket.Poll(10000000, SelectMode.SelectRead);
                    }
                }
                listener.Stop();
            });
            var client = new DeviceScreenshotClient(new Configuration { Tcpport = ((IPEndPoint)listener.LocalEndpoint).Port });
            return client.GetScreenshotAsync(new ConString { ip = "192.168.1.64", port = 80, login = "admin", password = "admin" },
                new byte[] { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E }, CamType.BSeries, null, cts.Token);
        }

        [Fact]
        public void ScreenshotIsReturnedWithItsOwnLength()
        {
            // Random(1) gives the same content on every run, and the first and last two bytes are
            // set to the JPEG start and end markers.
            var jpeg = new byte[200000];
            new Random(1).NextBytes(jpeg);
            jpeg[0] = 0xFF; jpeg[1] = 0xD8; jpeg[jpeg.Length - 2] = 0xFF; jpeg[jpeg.Length - 1] = 0xD9;

            Assert.Equal(jpeg, Screenshot(jpeg, new CancellationTokenSource()).Result);
        }

        [Fact]
        public void CancellingEndsTheWaitForASilentService()
        {
            using (var cts = new CancellationTokenSource())
            {
                var screenshot = Screenshot(null, cts);

                // The 5 s delay bounds the wait: if it finishes first, the client did not react to
                // the cancel.
                Assert.True(Task.WhenAny(screenshot, Task.Delay(5000)).Result == screenshot, "still waiting 5 s after the cancel");
                // A faulted task's Exception is an AggregateException, so the client's own
                // exception is its InnerException.
                Assert.IsType<GetScreenshotException>(screenshot.Exception.InnerException);
            }
        }
    }
}
