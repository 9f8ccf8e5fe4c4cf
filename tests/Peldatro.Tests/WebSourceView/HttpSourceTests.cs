/*
 * Tests HttpSource and CameraResponse against a small HTTP/1.0 responder on the loopback address
 * that each test instance starts for itself. The constructor binds the listener, builds the
 * ConString from the port it got, and starts an accept loop that answers each connection on its
 * own thread. The responder checks Basic auth before the path, then serves a CGI body of key=value
 * lines, a two-part MJPEG stream, or a 404. Dispose stops the listener, which ends the accept loop
 * through the exception it catches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.CameraStream;
using Peldatro.WebSourceView;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.WebSourceView
{
    /// <summary>
    /// A device's CGI and MJPEG stream answered by a small HTTP responder on 127.0.0.1 (Basic auth
    /// admin/secret), read through HttpSource and CameraResponse.
    /// </summary>
    public class HttpSourceTests : IDisposable
    {
        /// <summary>
        /// Mixes line shapes: a plain key=value pair, a line with no '=', and a value that itself
        /// holds ':' characters; the test expects keys to match in lower case and the no-'=' line
        /// to map to null.
        /// </summary>
        private const string Body = "SoftwareVersion=V3.1.2\r\nDeviceModel=B2710\r\nUsername:password:level\r\n1=YWRtaW4=:c2VjcmV0:1\r\n";

        // 320x240 baseline JPEG: SOI, SOF0, EOI
        private static readonly byte[] Jpeg = { 0xFF, 0xD8, 0xFF, 0xC0, 0x00, 0x0B, 0x08, 0x00, 0xF0, 0x01, 0x40, 0x01, 0x01, 0x11, 0x00, 0xFF, 0xD9 };

        /// <summary>
        /// Port 0 lets the system pick a free port, so the fixed number never has to be known in
        /// advance.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly ConString conString;

        public HttpSourceTests()
        {
            listener.Start();
            // The chosen port is only known once Start has bound the socket, so it is read from
            // LocalEndpoint afterwards.
            conString = new ConString { ip = "127.0.0.1", port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port, login = "admin", password = "secret" };
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Stopping the listener makes the blocked AcceptTcpClient throw, which is the only way out
        /// of the Serve loop.
        /// </summary>
        public void Dispose() => listener.Stop();

        private void Serve()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    // Each client gets its own thread, so the MJPEG answer, which sleeps, cannot
                    // hold up the next request.
                    new Thread(() => Answer(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private static void Answer(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                // The request line is "METHOD path version", so element 1 is the path including
                // its query string.
                string path = reader.ReadLine().Split(' ')[1];
                string auth = null;
                // Headers end at the blank line; a null from a closed stream also ends the loop.
                // Substring(14) skips the 14 characters of "Authorization:".
                for (string line; !string.IsNullOrEmpty(line = reader.ReadLine());)
                    if (line.StartsWith("Authorization:")) auth = line.Substring(14).Trim();

                // Auth is checked before the path, so a wrong password gets 401 on every path,
                // with a challenge header so the client can answer it.
                if (auth != "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("admin:secret")))
                    Send(stream, "401 Unauthorized", "WWW-Authenticate: Basic realm=\"cam\"\r\n", "");
                else if (path == "/cgi-bin/systeminfo_cgi?action=get")
                    Send(stream, "200 OK", "", Body);
                else if (path == "/video.mjpg")
                {
                    // A null body leaves out Content-Length and Connection: close, so the
                    // multipart stream has no declared length.
                    Send(stream, "200 OK", "Content-Type: multipart/x-mixed-replace; boundary=--myboundary\r\n", null);
                    for (int i = 0; i < 2; i++)
                    {
                        // Only the first part carries Content-Length, so the reader must find a
                        // frame's end both from a length and from the next boundary.
                        byte[] head = Encoding.ASCII.GetBytes("--myboundary\r\nContent-Type: image/jpeg\r\n" + (i == 0 ? "Content-Length: " + Jpeg.Length + "\r\n" : "") + "\r\n");
                        stream.Write(head, 0, head.Length);
                        stream.Write(Jpeg, 0, Jpeg.Length);
                        stream.Write(new byte[] { 13, 10 }, 0, 2);
                    }
                    // The closing boundary marks where the second part ends; the sleep keeps the
                    // connection open within the test's 5-second wait.
                    byte[] end = Encoding.ASCII.GetBytes("--myboundary\r\n");
                    stream.Write(end, 0, end.Length);
                    Thread.Sleep(2000);
                }
                else
                    Send(stream, "404 Not Found", "", "no such cgi");
            }
        }

        private static void Send(Stream stream, string status, string headers, string body)
        {
            // Content-Length uses the string length, which matches the byte count only because the
            // text is ASCII. An empty body still gets Content-Length: 0.
            string text = "HTTP/1.0 " + status + "\r\n" + headers + (body == null ? "" : "Content-Length: " + body.Length + "\r\nConnection: close\r\n") + "\r\n" + body;
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        [Fact]
        public void GetCameraResponse_ReadsCgiKeyValueLinesAfterBasicAuth()
        {
            CameraResponse response = HttpSource.GetCameraResponse("/cgi-bin/systeminfo_cgi?action=get", conString, NetworkTimeoutAggregator.Default);

            Assert.Equal(HttpStatusCode.OK, response.ResponseCode);
            Assert.Equal("V3.1.2", response.BodyLines["softwareversion"]);
            Assert.Equal("B2710", response["devicemodel"]);
            Assert.True(response.BodyLines.ContainsKey("Username:password:level"));
            Assert.Null(response.BodyLines["Username:password:level"]);
            Assert.Equal("YWRtaW4=:c2VjcmV0:1", response.BodyLines["1"]);
        }

        [Fact]
        public void GetCameraResponse_WrongPasswordThrowsUnauthorized()
        {
            // xUnit builds a fresh class instance for each test, so changing the shared ConString
            // here does not leak into other tests.
            conString.password = "wrong";
            Assert.Throws<CameraUnauthorizedResponseException>(() =>
                HttpSource.GetCameraResponse("/cgi-bin/systeminfo_cgi?action=get", conString, NetworkTimeoutAggregator.Default));
        }

        [Fact]
        public void GetCameraResponse_Non200IsReturnedOrThrownWhenChecked()
        {
            // Without the check flag, a 404 comes back as an ordinary response; with it, the same
            // call throws and carries 404 as ErrorCode.
            Assert.Equal(HttpStatusCode.NotFound,
                HttpSource.GetCameraResponse("/cgi-bin/missing_cgi", conString, NetworkTimeoutAggregator.Default).ResponseCode);

            var e = Assert.Throws<CameraErrorResponseException>(() => HttpSource.GetCameraResponse("/cgi-bin/missing_cgi", conString,
                NetworkTimeoutAggregator.Default, addHttpResponseCodeCheck: true));
            Assert.Equal(404, e.ErrorCode);
        }

        [Fact]
        public void GetResponseAsync_Non2xxThrowsResponseExceptionHoldingTheHttpCode()
        {
            // Wait wraps the failure in AggregateException, whose inner CameraResponseException in
            // turn holds the CameraErrorResponseException.
            var e = Assert.Throws<AggregateException>(() => HttpSource.GetResponseAsync(
                new Uri("http://" + conString.HttpHost + "/cgi-bin/missing_cgi"), conString, NetworkTimeoutAggregator.Default).Wait());
            var inner = Assert.IsType<CameraErrorResponseException>(Assert.IsType<CameraResponseException>(e.InnerException).InnerException);
            Assert.Equal(404, inner.ErrorCode);
        }

        [Fact]
        public void MjpegSource_SplitsMultipartStreamIntoJpegFrames()
        {
            // Only the port is set, so the asserted resolution must come from the SOF0 segment of
            // the received frames.
            var streamInfo = new StreamInfo { Port = conString.port };
            var frames = new List<StreamFrame>();
            var gotTwo = new ManualResetEventSlim();
            using (var source = new HttpSource("video.mjpg", conString, streamInfo))
            {
                source.NewFrame += (sender, frame) =>
                {
                    lock (frames) frames.Add(new StreamFrame(frame.Content, frame.Length, frame.Type, frame.FrameTime) { VideoFormat = frame.VideoFormat });
                    if (frames.Count == 2) gotTwo.Set();
                };
                source.Start();
                // Five seconds leaves room for the responder's two frames. Stop runs before the
                // asserts so no further frames arrive while they run.
                Assert.True(gotTwo.Wait(5000));
                source.Stop();
            }

            Assert.All(frames, f =>
            {
                // Each frame length equals the whole 17-byte JPEG, so the CRLF after each part
                // must not be counted into the frame.
                Assert.Equal(Jpeg.Length, f.Length);
                Assert.Equal(FrameType.VideoI, f.Type);
                Assert.Equal(StreamFormat.MJPEG, f.VideoFormat);
            });
            Assert.Equal(320, streamInfo.Resolution.Width);
            Assert.Equal(240, streamInfo.Resolution.Height);
        }
    }
}
