/*
 * Checks that disposing a SenderTcp still delivers messages that were queued but not yet sent. The
 * receiver starts reading late, and the test counts every byte until the sender closes the
 * connection.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Net;
using Xunit;

namespace Peldatro.Tests.Net
{
    public class SenderTcpTests
    {
        // A sender closed while two messages still wait for a slow receiver: both reach it before the connection closes.
        [Fact]
        public void Dispose_TwoWritesPending_SendsBoth()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var client = new TcpClient();
            client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
            using (TcpClient receiver = listener.AcceptTcpClient())
            {
                // Once one client is accepted, the listener is no longer needed.
                listener.Stop();
                var sender = new SenderTcp(client, 32 * 1024 * 1024);
                var message = new byte[8 * 1024 * 1024];
                sender.SendMessage(message);
                sender.SendMessage(message);
                var reading = Task.Run(() =>
                {
                    // The delay means the reader starts only after the two sends have been queued.
                    Thread.Sleep(500);
                    long total = 0;
                    var buffer = new byte[64 * 1024];
                    int read;
                    // Reading stops only when the sender closes the connection, so the total
                    // counts everything sent.
                    while ((read = receiver.GetStream().Read(buffer, 0, buffer.Length)) > 0)
                        total += read;
                    return total;
                });
                sender.Dispose();
                // Two 8 MiB messages make 16 MiB in total.
                Assert.Equal(2L * message.Length, reading.Result);
            }
        }
    }
}
