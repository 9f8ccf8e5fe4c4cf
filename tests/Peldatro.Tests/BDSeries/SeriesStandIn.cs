using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using SeriesCamera;
using VideoSource;

namespace Peldatro.Tests
{
    /// <summary>The series device stand-in (stubs/SeriesCamera) in this process, on 127.0.0.1 and free ports.</summary>
    internal sealed class SeriesStandIn : IDisposable
    {
        public readonly SeriesDevice Device;

        public SeriesStandIn(string series, string model = "", int httpPort = 0, int rtspPort = 0, string password = "admin", string name = "")
        {
            // A port of zero or less means take a free one from FreeTcpPort, while tests that need
            // fixed ports (80, 554) pass them in.
            var options = new SeriesOptions
            {
                Series = series,
                HttpPort = httpPort > 0 ? httpPort : FreeTcpPort(),
                RtspPort = rtspPort > 0 ? rtspPort : FreeTcpPort(),
                Model = model,
                Password = password,
                Name = name,
                ClipSeconds = 2,
                // the clips made with ffmpeg are kept between runs
                WorkFolder = Path.Combine(Path.GetTempPath(), "Peldatro.Tests.Series"),
            };
            Device = SeriesDevice.Create(options);
            Device.Quiet = true;
            Device.Start();
        }

        public int HttpPort => Device.Options.HttpPort;

        public ConString ConString(string login = "admin", string password = null) => new ConString
        {
            ip = "127.0.0.1",
            port = (ushort)HttpPort,
            HttpPort = (ushort)HttpPort,
            login = login,
            password = password ?? Device.Options.Password,
        };

        public List<string> Requests(string part)
        {
            // The lock is taken on the list itself, so code adding under the same lock cannot
            // change it mid-scan, and ToList hands back a snapshot matched by substring.
            lock (Device.Requests)
                return Device.Requests.Where(r => r.Contains(part)).ToList();
        }

        public void Dispose() => Device.Stop();

        /// <summary>
        /// Binding to port 0 lets the system choose a free port, which is read and released. It is
        /// only free at that moment and can be taken again before the device binds it.
        /// </summary>
        internal static int FreeTcpPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
