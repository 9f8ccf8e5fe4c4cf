/*
 * Runs a loopback TCP server for the tests: it accepts one connection at a time, optionally reads
 * the request head, writes whatever the handler returns for that head, and closes the connection.
 * RunOnce runs a device request, gathers its data events, and waits for its Completed status. Http
 * builds a response with Connection: close, so a client reads until the server closes.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Net.DeviceRequests;
using Xunit;

namespace Peldatro.Tests.Net
{
    /// <summary>A device on 127.0.0.1: reads each request's head (HTTP) and sends back what the handler gives, then closes.</summary>
    internal sealed class LocalDevice : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which Port reports after Start.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        public LocalDevice(Func<string, string> answer, bool readRequest = true)
        {
            listener.Start();
            // The accept loop runs until Dispose stops the listener, at which point
            // AcceptTcpClient throws and the loop ends quietly.
            Task.Run(() =>
            {
                try
                {
                    for (;;)
                        using (TcpClient client = listener.AcceptTcpClient())
                        using (NetworkStream stream = client.GetStream())
                        {
                            var head = new StringBuilder();
                            var buffer = new byte[4096];
                            // Reading stops at the blank line that ends the head, or when the
                            // client closes (a read of 0). Any request body is not read.
                            while (readRequest && !head.ToString().Contains("\r\n\r\n"))
                            {
                                int count = stream.Read(buffer, 0, buffer.Length);
                                if (count == 0) break;
                                head.Append(Encoding.ASCII.GetString(buffer, 0, count));
                            }
                            byte[] reply = Encoding.ASCII.GetBytes(answer(head.ToString()));
                            stream.Write(reply, 0, reply.Length);
                        }
                }
                catch (Exception) { }   // listener stopped
            });
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public void Dispose() => listener.Stop();

        /// <summary>
        /// Content-Length counts characters, which matches the byte count because the reply is sent
        /// as ASCII.
        /// </summary>
        public static string Http(string status, string headers, string body) =>
            $"HTTP/1.1 {status}\r\n{headers}Content-Type: text/plain\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n{body}";

        /// <summary>Runs the request once, as the alarm listeners do, and collects what it reports.</summary>
        public static (List<object> Data, InnerRequestStatusChangedEventArgs Completed) RunOnce(BaseDeviceRequest request)
        {
            var data = new List<object>();
            InnerRequestStatusChangedEventArgs completed = null;
            var done = new ManualResetEventSlim();
            request.InnerRequestStatusChangedOrDataReceived += (s, e) =>
            {
                if (e is DataReceivedEventArgs d)
                    data.Add(d.Data is List<string> block ? (object)block.ToArray() : d.Data);
                else if (((InnerRequestStatusChangedEventArgs)e).Status == InnerRequestStatus.Completed)
                {
                    completed = (InnerRequestStatusChangedEventArgs)e;
                    done.Set();
                }
            };
            request.Run();
            // The test fails if the request has not reported Completed within 20 s.
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
            return (data, completed);
        }
    }
}
