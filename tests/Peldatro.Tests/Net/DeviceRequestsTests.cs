/*
 * Tests the line splitting of TextTcpDeviceRequest, the multiline HTTP request's blocks, the check
 * on separators, and the free-port search. Each request is run once through LocalDevice.RunOnce
 * and compared by the data items it reported. Requests taken with GetShared are released right
 * after their run.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Peldatro.Net;
using Peldatro.Net.DeviceRequests;
using Xunit;

namespace Peldatro.Tests.Net
{
    public class DeviceRequestsTests
    {
        // A camera pushing alarm lines over plain TCP, with mixed line ends; an unterminated tail is not a line.
        [Fact]
        public void TextTcp_SplitsLinesOnAnySeparator_CrLfCountsOnce()
        {
            // With readRequest false, the device writes as soon as the connection is accepted and
            // reads nothing first.
            using (var camera = new LocalDevice(head => "alarm=1\r\nmotion=2\ninput=3\rtail", readRequest: false))
            {
                var request = TextTcpDeviceRequest.GetShared(new IPEndPoint(IPAddress.Loopback, camera.Port), new TextTcpDeviceRequestParams());
                var result = LocalDevice.RunOnce(request);
                // Each GetShared is paired with a ReleaseShared once the run has finished.
                request.ReleaseShared();

                Assert.Equal(RequestCompletionStatus.Success, result.Completed.CompletionStatus);
                // "\r\n" counts as one separator, while "\n" and "\r" each end a line on their
                // own. The unterminated "tail" is dropped when the connection closes.
                Assert.Equal(new object[] { "alarm=1", "motion=2", "input=3" }, result.Data);
            }
        }

        // A camera whose CR/LF pair reaches the reader in two reads, the first ending with the CR.
        [Fact]
        public void TextTcp_CrLfSplitAcrossReads_GivesNoEmptyLine()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The device writes a=1 and the CR, then waits 300 ms so that the LF is likely to
            // arrive in a later read.
            var camera = new Thread(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    stream.Write(new byte[] { (byte)'a', (byte)'=', (byte)'1', (byte)'\r' }, 0, 4);
                    Thread.Sleep(300);
                    stream.Write(new byte[] { (byte)'\n', (byte)'b', (byte)'=', (byte)'2', (byte)'\r', (byte)'\n' }, 0, 6);
                }
            }) { IsBackground = true };
            camera.Start();
            try
            {
                var result = LocalDevice.RunOnce(new TextTcpDeviceRequest(new IPEndPoint(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port),
                    new TextTcpDeviceRequestParams()));

                // No empty line may appear between a=1 and b=2, even though the CR and LF arrived
                // in separate reads.
                Assert.Equal(new object[] { "a=1", "b=2" }, result.Data);
            }
            finally
            {
                // The device thread is a background thread, so stopping the listener is enough
                // cleanup.
                listener.Stop();
            }
        }

        [Fact]
        public void TextTcp_ReturnSeparators_KeepsTheSeparatorInTheLine()
        {
            using (var camera = new LocalDevice(head => "a;b;", readRequest: false))
            {
                var result = LocalDevice.RunOnce(new TextTcpDeviceRequest(new IPEndPoint(IPAddress.Loopback, camera.Port),
                    new TextTcpDeviceRequestParams(lineSeparators: new List<string> { ";" }, returnSeparators: true)));

                // With returnSeparators set, each line keeps its ";" at the end.
                Assert.Equal(new object[] { "a;", "b;" }, result.Data);
            }
        }

        // The RTSP (UDP) and talk sessions take their client ports here; a range where every port is taken has none.
        [Fact]
        public void GetFreePorts_EveryPortOfTheRangeTaken_Throws()
        {
            using (var taken = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                // Turning off ReuseAddress keeps the bound port from being bound again while it is
                // held.
                taken.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);   // as another program holds it
                taken.Bind(new IPEndPoint(IPAddress.Any, 0));
                int port = ((IPEndPoint)taken.LocalEndPoint).Port;

                // Only the bound port is taken, so the range from port to port + 1 must hold that
                // port alone for the call to throw.
                Assert.Throws<GetFreePortException>(() => NetUtils.GetFreePorts(port, port + 1));
            }
        }

        [Fact]
        public void TextTcpParams_EmptySeparator_IsRejected()
        {
            // The list is rejected when any one of its separators is empty, even if another
            // separator is valid.
            Assert.Throws<ArgumentInvalidException>(() => new TextTcpDeviceRequestParams(lineSeparators: new List<string> { "\n", "" }));
        }

        // An HTTP event stream whose blocks are separated by an empty line; the last block ends with the response.
        [Fact]
        public void MultilineHttp_EmptyLineEndsABlock()
        {
            using (var camera = new LocalDevice(head => LocalDevice.Http("200 OK", "", "Event=Motion\nState=1\n\nEvent=Input\n")))
            {
                var request = MultilineHttpDeviceRequest.GetShared(new Uri($"http://127.0.0.1:{camera.Port}/events"), new HttpDeviceRequestParams());
                var result = LocalDevice.RunOnce(request);
                request.ReleaseShared();

                // The body splits at its empty line into two blocks, and the trailing "\n" closes
                // the second block. RunOnce turns each block into an array for comparison.
                Assert.Equal(new object[] { new[] { "Event=Motion", "State=1" }, new[] { "Event=Input" } }, result.Data);
            }
        }
    }
}
