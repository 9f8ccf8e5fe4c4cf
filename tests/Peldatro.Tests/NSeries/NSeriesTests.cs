using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Peldatro.Camera;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.NSeries
{
    /// <summary>An N-series camera on 127.0.0.1: /cgi-bin/{admin|operator|view}/param?action=list answers key=value lines.</summary>
    internal sealed class NDevice : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly Dictionary<string, string> Params = new Dictionary<string, string>();
        public readonly List<string> Requests = new List<string>();

        public NDevice(string model)
        {
            listener.Start();
            Params["root.General.Brand.ProdNbr"] = model;
            Params["root.General.Brand.ProdFullName"] = model + " Network Camera";
            Params["root.Properties.Firmware.Version"] = "3.10.2";
            Params["root.General.Network.eth0.IPAddress"] = "127.0.0.1";
            Params["root.General.Network.eth0.MACAddress"] = "00:40:8C:1A:2B:3C";
            Params["root.General.Network.RTSP.Enabled"] = "1";
            Params["root.General.Network.RTSP.R0.Port"] = "554";
            Params["root.General.System.HttpViewerPort"] = Port.ToString();
            Params["root.General.UserID.Admin"] = Convert.ToBase64String(Encoding.Default.GetBytes("admin:admin"));
            Params["root.General.UserID.User1"] = Convert.ToBase64String(Encoding.Default.GetBytes("view:view")) + ",3f";
            Params["root.Layout.DefaultVideoFormat"] = "mjpeg";
            Params["root.Properties.Image.Resolution"] = "640x480,320x240";
            Params["root.Properties.Image.Format"] = "mjpeg,mpeg4";
            Params["root.Image.I0.MJPEG.Resolution"] = "640x480";
            Params["root.Image.I0.MJPEG.FPS"] = "25";
            Params["root.Image.I0.MPEG4.Resolution"] = "640x480";
            Params["root.Image.I0.MPEG4.FPS"] = "25";
            Params["root.Audio.AudioSource.A0.AudioEncoding"] = "g711";
            Task.Run(() =>
            {
                try { for (;;) { TcpClient client = listener.AcceptTcpClient(); Task.Run(() => Serve(client)); } }
                catch (Exception) { }   // listener stopped
            });
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public ConString ConString() => new ConString { ip = "127.0.0.1", port = (ushort)Port, login = "admin", password = "admin" };

        public void Dispose() => listener.Stop();

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var head = new StringBuilder();
                    var buffer = new byte[8192];
                    while (!head.ToString().Contains("\r\n\r\n"))
                    {
                        int n = stream.Read(buffer, 0, buffer.Length);
                        if (n == 0) return;   // an accessibility probe that only connects
                        head.Append(Encoding.ASCII.GetString(buffer, 0, n));
                    }
                    string path = head.ToString().Split(' ')[1];
                    lock (Requests) Requests.Add(path);
                    string body = null;
                    if (System.Text.RegularExpressions.Regex.IsMatch(path, "^/cgi-bin/(admin|operator|view)/param\\?action=list"))
                        body = string.Join("\r\n", Params.Select(p => p.Key + "=" + p.Value)) + "\r\n";
                    string reply = body == null ? "HTTP/1.0 404 Not Found\r\nContent-Length: 0\r\n\r\n"
                        : "HTTP/1.0 200 OK\r\nContent-Type: text/plain\r\nContent-Length: " + Encoding.ASCII.GetByteCount(body) + "\r\nConnection: close\r\n\r\n" + body;
                    byte[] bytes = Encoding.ASCII.GetBytes(reply);
                    stream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception) { }
            }
        }
    }

    public class NSeriesTests
    {
        [Fact]
        public void ConnectReadsModelFirmwareAndMacFromParamList()
        {
            using (var device = new NDevice("N5010"))
            {
                var cam = new Peldatro.NSeries.Camera("N5010") { conString = device.ConString() };
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    Assert.Equal(ConStatus.Connected, cam.status);
                    Assert.Equal("N5010", cam.CamModel);
                    Assert.Equal("3.10.2", cam.FirmwareVersion.ToString());
                    Assert.Equal(new byte[] { 0x00, 0x40, 0x8C, 0x1A, 0x2B, 0x3C }, cam.MacAddress);
                    lock (device.Requests)
                        Assert.Contains(device.Requests, r => r.StartsWith("/cgi-bin/admin/param?action=list&group=General.System"));
                }
                finally { cam.Disconnect(); }
            }
        }

        [Fact]
        public void ConnectRefusesModelOutsideWhitelist()
        {
            using (var device = new NDevice("X9999"))
            {
                var cam = new Peldatro.NSeries.Camera("N5010") { conString = device.ConString() };
                var ex = Assert.ThrowsAny<Exception>(() => cam.Connect(cam.conString));
                Assert.IsType<UnknownManufacturerException>(ex.InnerException);
                Assert.NotEqual(ConStatus.Connected, cam.status);
            }
        }
    }
}
