using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.NVR;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.NVRPlugins
{
    public class BDRSeriesTests
    {
        // The recorder's JSON web API as a BDR24V answers it, path -> body.
        private static readonly Dictionary<string, string> Api = new Dictionary<string, string>
        {
            ["/auth/login"] = "{\"Code\":\"success\",\"VERSION\":\"2.1.0\",\"CH\":\"2\"}",
            ["/information/sys_info_get"] = "{\"Code\":\"success\",\"MODEL\":\"BDR24V\",\"SW\":\"3.0.1\"}",
            ["/information/network_info_get2"] = "{\"Code\":\"success\"}",
            ["/config_file/ddns_config.json"] = "{}",
            ["/config_file/connection_config.json"] = "{\"Camera_Connect_Setting\":{\"CH0-Main\":{\"Host\":\"10.0.0.11\"},\"CH0-Dual\":{\"Host\":\"10.0.0.11\"},\"CH1-Main\":{\"Host\":\"10.0.0.12\"}}}",
            ["/camera/camera_info_get"] = "{\"Code\":\"success\",\"camera\":[{\"Channel\":\"CH0\",\"Name\":\"Gate\",\"IP\":\"10.0.0.11\",\"State\":\"Y\"},{\"Channel\":\"CH1\",\"Name\":\"Yard\",\"IP\":\"10.0.0.12\",\"State\":\"N\"}]}",
            ["/information/stream_info_get"] = "{\"Code\":\"success\",\"Main_Stream\":[{\"Width\":1920,\"Height\":1080,\"FPS\":25,\"Bitrate\":4096},{\"Width\":1280,\"Height\":720,\"FPS\":15,\"Bitrate\":2048}],\"Sub_Stream\":[{\"Width\":640,\"Height\":360,\"FPS\":10,\"Bitrate\":512}]}",
        };

        /// <summary>A BDR recorder on 127.0.0.1: one HTTP request per connection; connections that send nothing (port probes) are dropped.</summary>
        private sealed class Recorder : IDisposable
        {
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

            public Recorder(List<string> requests, Func<string, string> answer = null)
            {
                listener.Start();
                Task.Run(() =>
                {
                    while (true)
                    {
                        TcpClient client;
                        try { client = listener.AcceptTcpClient(); }
                        catch (Exception) { return; }   // listener stopped
                        using (client)
                        using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                        {
                            try
                            {
                                string line = reader.ReadLine();
                                if (string.IsNullOrEmpty(line)) continue;
                                while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                                string path = line.Split(' ')[1];
                                lock (requests) requests.Add(path);
                                string body = answer?.Invoke(path) ?? (Api.TryGetValue(path, out string b) ? b : null);
                                string reply = body == null ? "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"
                                    : $"HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n{body}";
                                byte[] bytes = Encoding.ASCII.GetBytes(reply);
                                client.GetStream().Write(bytes, 0, bytes.Length);
                            }
                            catch (IOException) { }
                        }
                    }
                });
            }

            public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

            public void Dispose() => listener.Stop();
        }

        private static ConString ConString(Recorder device) =>
            new ConString { ip = "127.0.0.1", port = (ushort)device.Port, login = "admin", password = "12345", channel = 0 };

        [Fact]
        public void ModelIsReadFromRecorderThroughNVRProvider()
        {
            var requests = new List<string>();
            using (var device = new Recorder(requests))
            {
                string model = NVRProvider.GetDeviceModel(ConString(device));

                Assert.Equal("BDR24V", model);
                Assert.True(NVRProvider.IsNVRModel(model));
            }
        }

        [Fact]
        public void ChannelConnectsAndReadsChannelsAndProfiles()
        {
            var requests = new List<string>();
            using (var device = new Recorder(requests))
            using (var nvr = NVRProvider.CreateNvr(ConString(device), 0, new CameraNetworkSettings { CameraModel = "BDR24V", CameraName = "NVR" }))
            {
                Assert.Equal("Peldatro.BDRSeries.Device", nvr.GetType().FullName);

                Assert.Equal(HHERR_CODE.HHERR_NOERROR, nvr.Connect(nvr.conString));

                Assert.Equal(ConStatus.Connected, nvr.status);
                Assert.Equal(2u, nvr.ChannelNum);
                var active = Assert.Single(nvr.ConnectedChannels);
                Assert.Equal(0, active.SequenceNumber);
                Assert.Equal("NVR, Gate (10.0.0.11)", nvr.ChannelName);
                Assert.Equal(new[] { "CH00M", "CH00D" }, nvr.Profiles.Select(p => p.Uri).ToArray());
                Assert.Contains("/config_file/connection_config.json", requests);
            }
        }

        [Fact]
        public void TemplateHoldsStreamSettingsOfChannels()
        {
            var requests = new List<string>();
            using (var device = new Recorder(requests))
            using (var nvr = NVRProvider.CreateNvr(ConString(device), 0, new CameraNetworkSettings { CameraModel = "BDR24V", CameraName = "NVR" }))
            {
                nvr.Connect(nvr.conString);

                var template = ((BaseCamera)nvr).GetTemplate();

                Assert.Equal(new[] { "1920x1080" }, template.Single(i => i.name == "Profile_Main.0.Resolution").values);
                Assert.Equal(25, template.Single(i => i.name == "Profile_Main.0.Framerate").multiVal[0]);
                Assert.Equal(512, template.Single(i => i.name == "Profile_Sub.0.Bitrate").multiVal[0]);
                Assert.Equal("NVR", template.Single(i => i.name == "CameraTitle").defstrval);
            }
        }

        [Fact]
        public void VideoSettingsFormOpensForChannel()
        {
            var requests = new List<string>();
            using (var device = new Recorder(requests))
            using (var nvr = NVRProvider.CreateNvr(ConString(device), 0, new CameraNetworkSettings { CameraModel = "BDR24V", CameraName = "NVR" }))
            {
                nvr.Connect(nvr.conString);

                Assert.True(nvr.TryGetForm(SettingsCategory.VideoOptions, out ISettingsChangedNotifier form));

                using (var window = Assert.IsType<Peldatro.BDRSeries.VideoSetForm>(form))
                    Assert.Equal("Video settings", window.Text);
            }
        }

        /// <summary>The recorder's RTSP server on 127.0.0.1: answers OPTIONS, DESCRIBE (H.264), SETUP and PLAY, one session a connection;
        /// with dropFirstSession it closes the first connection after PLAY, as a recorder that loses the channel.</summary>
        private sealed class RtspServer : IDisposable
        {
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            public readonly List<string> Requests = new List<string>();

            public RtspServer(bool dropFirstSession = false)
            {
                listener.Start();
                Task.Run(() =>
                {
                    try
                    {
                        for (int session = 0; ; session++)
                        using (var client = listener.AcceptTcpClient())
                        using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                            for (string line; (line = reader.ReadLine()) != null;)
                            {
                                if (!line.Contains(" rtsp://")) continue;
                                string cseq = "", transport = "";
                                for (string h; !string.IsNullOrEmpty(h = reader.ReadLine());)
                                {
                                    if (h.StartsWith("CSeq:")) cseq = h.Substring(5).Trim();
                                    if (h.StartsWith("Transport:")) transport = h + "\r\n";
                                }
                                lock (Requests) Requests.Add(line);
                                string sdp = "v=0\r\no=- 1 1 IN IP4 127.0.0.1\r\ns=Live\r\nt=0 0\r\nm=video 0 RTP/AVP 96\r\na=rtpmap:96 H264/90000\r\na=control:trackID=1\r\n";
                                string reply = "RTSP/1.0 200 OK\r\nCSeq: " + cseq + "\r\nSession: 4F5A1B;timeout=60\r\n" + transport +
                                    (line.StartsWith("DESCRIBE") ? "Content-Type: application/sdp\r\nContent-Length: " + sdp.Length + "\r\n\r\n" + sdp : "Public: OPTIONS, DESCRIBE, SETUP, PLAY, TEARDOWN\r\n\r\n");
                                byte[] bytes = Encoding.ASCII.GetBytes(reply);
                                client.GetStream().Write(bytes, 0, bytes.Length);
                                if (dropFirstSession && session == 0 && line.StartsWith("PLAY"))
                                    break;
                            }
                    }
                    catch (Exception) { }   // listener stopped
                });
            }

            public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

            public void Dispose() => listener.Stop();
        }

        [Fact]
        public void LiveVideoOfChannelIsRequestedFromRecorderRtspPort()
        {
            var requests = new List<string>();
            using (var rtsp = new RtspServer())
            using (var device = new Recorder(requests, path => path == "/information/network_info_get2"
                ? "{\"Code\":\"success\",\"Network\":[{\"NAME\":\"LAN (eth0)\",\"IP\":\"127.0.0.1\",\"RTSP_PORT\":\"" + rtsp.Port + "\"}]}" : null))
            using (var nvr = NVRProvider.CreateNvr(ConString(device), 0, new CameraNetworkSettings { CameraModel = "BDR24V", CameraName = "NVR" }))
            {
                nvr.Connect(nvr.conString);
                nvr.Profiles.Current = nvr.Profiles[0];

                Assert.Equal(HHERR_CODE.HHERR_NOERROR, nvr.GetVideoStream());

                Assert.Equal(StreamFormat.H264, nvr.StreamInfo.VideoFormat);
                Assert.Contains(rtsp.Requests, r => r.StartsWith("DESCRIBE rtsp://127.0.0.1:" + rtsp.Port + "/CH00M "));
                Assert.True(SpinWait.SpinUntil(() => { lock (rtsp.Requests) return rtsp.Requests.Any(r => r.StartsWith("PLAY")); }, 5000));
            }
        }

        // A recorder that drops the channel's stream: the source ends with StreamState.Error and the channel opens the stream again.
        [Fact]
        public void LostStreamOfChannelIsRequestedAgain()
        {
            var requests = new List<string>();
            using (var rtsp = new RtspServer(dropFirstSession: true))
            using (var device = new Recorder(requests, path => path == "/information/network_info_get2"
                ? "{\"Code\":\"success\",\"Network\":[{\"NAME\":\"LAN (eth0)\",\"IP\":\"127.0.0.1\",\"RTSP_PORT\":\"" + rtsp.Port + "\"}]}" : null))
            using (var nvr = NVRProvider.CreateNvr(ConString(device), 0, new CameraNetworkSettings { CameraModel = "BDR24V", CameraName = "NVR" }))
            {
                nvr.Connect(nvr.conString);
                nvr.Profiles.Current = nvr.Profiles[0];
                nvr.GetVideoStream();

                Assert.True(SpinWait.SpinUntil(() => { lock (rtsp.Requests) return rtsp.Requests.Count(r => r.StartsWith("DESCRIBE")) == 2; }, 30000));
            }
        }

        [Fact]
        public void LostSessionPageMakesChannelLogInAgain()
        {
            var requests = new List<string>();
            int infoCalls = 0;
            // The first information request finds the session gone: the recorder answers its login page.
            using (var device = new Recorder(requests, path => path == "/information/sys_info_get" && infoCalls++ == 0 ? "<html><body>login</body></html>" : null))
            {
                Assert.Equal("BDR24V", NVRProvider.GetDeviceModel(ConString(device)));
                Assert.Equal(new[] { "/information/sys_info_get", "/auth/login", "/information/sys_info_get" }, requests.ToArray());
            }
        }

        [Fact]
        public void LoginRefusedLeavesChannelInConnectionError()
        {
            var requests = new List<string>();
            using (var device = new Recorder(requests, path => path == "/auth/login" ? "{\"Code\":\"fail\"}" : null))
            using (var nvr = NVRProvider.CreateNvr(ConString(device), 0, new CameraNetworkSettings { CameraModel = "BDR16V", CameraName = "NVR" }))
            {
                Assert.Throws<CameraConnectionException>(() => nvr.Connect(nvr.conString));
                Assert.Equal(ConStatus.ConnectionError, nvr.status);
            }
        }
    }
}
