using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Peldatro.Camera;
using Peldatro.Camera.DeviceFactory;
using Peldatro.SVSeries;
using Peldatro.SVSeries.DeviceFactory;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.SVSeries
{
    /// <summary>An SV camera on 127.0.0.1: admin.cgi/operator.cgi ?action=get.&lt;group&gt;&amp;format=inf answered with key=value lines.</summary>
    internal sealed class SvDevice : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly List<string> Requests = new List<string>();
        public int RtspPort = 554;
        public string TalkHead;
        public readonly System.IO.MemoryStream TalkAudio = new System.IO.MemoryStream();

        public SvDevice()
        {
            listener.Start();
            Task.Run(() =>
            {
                try { for (;;) { var client = listener.AcceptTcpClient(); Task.Run(() => Serve(client)); } }
                catch (Exception) { }   // listener stopped
            });
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public ConString ConString() => new ConString { ip = "127.0.0.1", port = (ushort)Port, HttpPort = (ushort)Port, login = "admin", password = "1234" };

        public void Dispose() => listener.Stop();

        private string Group(string action)
        {
            switch (action)
            {
                case "get.system.information":
                    return "system_software_version=51.7.58.76.2\r\nmodel=SV2012DM\r\nsystem_misc_devicename=Gate\r\nnetwork_interface_info_hwaddress_0=00:1A:2B:3C:4D:5E\r\n";
                case "get.system.user":
                    return "security_user_username_0=admin\r\nsecurity_user_userlevel_0=0\r\nsecurity_user_username_1=guest\r\nsecurity_user_userlevel_1=2\r\n";
                case "get.network.general":
                    return "network_interface_ipv4_manual_address=127.0.0.1\r\nnetwork_interface_ipv4_manual_netmask=255.255.255.0\r\n" +
                           "network_interface_ipv4_manual_gateway=192.0.2.1\r\nnetwork_dnsinformation_dnsmanual_0=192.0.2.53\r\nnetwork_interface_ipv4_dhcp=0\r\n";
                case "get.network.advanced":
                    return $"network_protocol_port_0={Port}\r\nnetwork_protocol_port_4={RtspPort}\r\n";
                case "get.vca.license":
                    return "vca_license_status=1\r\n";
                case "get.event.motion.detection":
                case "get.event.configuration":
                    return "event_rule_triggerbymotion_enable_0=1\r\n";
                case "get.camera.setting":
                    return "imaging_settings_brightness=50\r\nimaging_settings_powerlinefreq=0\r\n";
                case "get.video.general":
                    return "media_profile_enabled_0=1\r\nmedia_profile_url_0=/main\r\nmedia_profile_codec_0=1\r\n" +
                           "media_profile_resolution_width_0=1920\r\nmedia_profile_resolution_height_0=1080\r\nmedia_profile_framerate_0=25\r\n" +
                           "media_profile_ratecontrol_targetbitrate_0=4096\r\nmedia_profile_gop_0=50\r\n" +
                           "media_profile_enabled_1=1\r\nmedia_profile_url_1=/sub\r\nmedia_profile_codec_1=2\r\n" +
                           "media_profile_resolution_width_1=640\r\nmedia_profile_resolution_height_1=360\r\nmedia_profile_framerate_1=15\r\n" +
                           "media_profile_enabled_2=0\r\nmedia_profile_url_2=/third\r\nmedia_profile_codec_2=1\r\n" +
                           "media_profile_resolution_width_2=640\r\nmedia_profile_resolution_height_2=360\r\n";
                case "get.video.resolutions":
                    return "media_resolution_width_supported_0[0]=1920\r\nmedia_resolution_height_supported_0[0]=1080\r\n" +
                           "media_resolution_width_supported_0[1]=1280\r\nmedia_resolution_height_supported_0[1]=720\r\n" +
                           "media_resolution_width_supported_1[0]=640\r\nmedia_resolution_height_supported_1[0]=360\r\n" +
                           "media_resolution_width_supported_2[0]=640\r\nmedia_resolution_height_supported_2[0]=360\r\n";
                case "get.video.bitrates":
                    return "media_bitrate_supproted_0[0]=1024\r\nmedia_bitrate_supproted_0[1]=4096\r\n";
                case "get.system.datetime":
                    return "system_datetime_localdatetime_date_year=2024\r\nsystem_datetime_localdatetime_date_month=3\r\nsystem_datetime_localdatetime_date_day=9\r\n" +
                           "system_datetime_localdatetime_time_hour=14\r\nsystem_datetime_localdatetime_time_minute=5\r\nsystem_datetime_localdatetime_time_second=30\r\n" +
                           "system_datetime_timezone_tz=+3\r\nsystem_datetime_datetimetype=0\r\nsystem_datetime_ntp_server_address=pool.ntp.org\r\nsystem_datetime_ntp_interval=60\r\n";
                case "get.audio":
                    return "audio_setting_enabled=0\r\naudio_setting_codec=1\r\nsample_rate=0\r\n";
                default:
                    return null;
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var head = new StringBuilder();
                var buffer = new byte[4096];
                while (!head.ToString().Contains("\r\n\r\n"))
                {
                    int n = stream.Read(buffer, 0, buffer.Length);
                    if (n == 0) return;
                    head.Append(Encoding.ASCII.GetString(buffer, 0, n));
                }
                string target = head.ToString().Split(' ')[1];
                lock (Requests) Requests.Add(target);
                if (target == "/cgi-bin/audio.fcgi")
                {
                    // two-way audio: answer the PUT, then take the G.711 stream until the client closes
                    TalkHead = head.ToString();
                    byte[] ok = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\n\r\n");
                    stream.Write(ok, 0, ok.Length);
                    int n;
                    while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                        lock (TalkAudio) TalkAudio.Write(buffer, 0, n);
                    return;
                }
                string body = null;
                if (target.StartsWith("/cgi-bin/admin/admin.cgi?") || target.StartsWith("/cgi-bin/operator/operator.cgi?"))
                {
                    string action = target.Split('?')[1].Split('&').FirstOrDefault(p => p.StartsWith("action="))?.Substring(7);
                    body = action != null && (action.StartsWith("set.") || action.EndsWith(".system.maintenance")) ? "" : Group(action);
                }
                else if (target == "/cgi-bin/notify.fcgi")
                    body = "md#=active\r\ninput#=inactive\r\n";
                string reply = body == null
                    ? "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"
                    : $"HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n{body}";
                byte[] bytes = Encoding.ASCII.GetBytes(reply);
                stream.Write(bytes, 0, bytes.Length);
            }
        }
    }

    /// <summary>The camera's RTSP server: OPTIONS, DESCRIBE (H.264), SETUP over UDP, PLAY; then one H.264 frame over RTP.</summary>
    internal sealed class SvRtsp : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Socket rtp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        public readonly List<string> Requests = new List<string>();
        private IPEndPoint client;
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public SvRtsp()
        {
            rtp.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            listener.Start();
            Task.Run(() =>
            {
                try { for (;;) { var c = listener.AcceptSocket(); Task.Run(() => Serve(c)); } }
                catch (Exception) { }
            });
        }

        private void Serve(Socket socket)
        {
            var text = "";
            var buffer = new byte[4096];
            int n;
            try
            {
                while ((n = socket.Receive(buffer)) > 0)
                {
                    text += Encoding.ASCII.GetString(buffer, 0, n);
                    int end;
                    while ((end = text.IndexOf("\r\n\r\n")) >= 0)
                    {
                        string request = text.Substring(0, end);
                        text = text.Substring(end + 4);
                        lock (Requests) Requests.Add(request);
                        string head = "RTSP/1.0 200 OK\r\nCSeq: " + System.Text.RegularExpressions.Regex.Match(request, @"CSeq: (\d+)").Groups[1].Value + "\r\n";
                        string sdp = "v=0\r\no=- 1 1 IN IP4 127.0.0.1\r\ns=Live\r\nt=0 0\r\nm=video 0 RTP/AVP 96\r\na=rtpmap:96 H264/90000\r\n" +
                                     "a=fmtp:96 packetization-mode=1;sprop-parameter-sets=Z0IAH5WoFAFuQA==,aM48gA==\r\na=control:trackID=1\r\n";
                        var ports = System.Text.RegularExpressions.Regex.Match(request, @"client_port=(\d+)-(\d+)");
                        string method = request.Substring(0, request.IndexOf(' '));
                        string answer =
                            method == "DESCRIBE" ? head + "Content-Base: " + request.Split(' ')[1] + "/\r\nContent-Type: application/sdp\r\nContent-Length: " + sdp.Length + "\r\n\r\n" + sdp :
                            method == "SETUP" ? head + "Transport: RTP/AVP;unicast;client_port=" + ports.Groups[1].Value + "-" + ports.Groups[2].Value +
                                                ";server_port=" + ((IPEndPoint)rtp.LocalEndPoint).Port + "-" + (((IPEndPoint)rtp.LocalEndPoint).Port + 1) + "\r\nSession: 4F5A1B;timeout=60\r\n\r\n" :
                            method == "TEARDOWN" ? null : head + "Public: OPTIONS, DESCRIBE, SETUP, PLAY, TEARDOWN\r\n\r\n";
                        if (method == "SETUP")
                            client = new IPEndPoint(IPAddress.Loopback, int.Parse(ports.Groups[1].Value));
                        if (answer != null)
                            socket.Send(Encoding.ASCII.GetBytes(answer));
                        if (method == "PLAY")
                            Task.Run(() => SendFrames());
                    }
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void SendFrames()
        {
            byte[] Rtp(int seq, uint ts, bool marker, params byte[] payload) =>
                new byte[] { 0x80, (byte)((marker ? 0x80 : 0) | 96), 0, (byte)seq, (byte)(ts >> 24), (byte)(ts >> 16), (byte)(ts >> 8), (byte)ts, 1, 2, 3, 4 }.Concat(payload).ToArray();
            for (int i = 0; i < 20; i++)
            {
                uint ts = (uint)(3000 * (i + 1));
                rtp.SendTo(Rtp(4 * i, ts, false, 0x67, 0x42, 0x00, 0x1F, 0x95, 0xA8, 0x14, 0x01, 0x6E, 0x40), client);
                rtp.SendTo(Rtp(4 * i + 1, ts, false, 0x68, 0xCE, 0x3C, 0x80), client);
                rtp.SendTo(Rtp(4 * i + 2, ts, true, 0x65, 0x88, 0x84, 0x00, 0x33, 0xFF), client);
                System.Threading.Thread.Sleep(40);
            }
        }

        public void Dispose()
        {
            listener.Stop();
            rtp.Close();
        }
    }

    /// <summary>Microphone of the test: 16-bit PCM, 8 kHz mono, as a sound card gives it.</summary>
    internal sealed class Microphone : Peldatro.Camera.TalkHandler.IFrameProviderFactory, Peldatro.Camera.TalkHandler.IFrameProvider
    {
        public Peldatro.CameraStream.AudioVideoStreamParameters Asked;
        private readonly Peldatro.CameraStream.AudioVideoStreamParameters pcm = new Peldatro.CameraStream.AudioVideoStreamParameters
        { audioFormat = Peldatro.AudioVideoFormats.StreamFormat.PCM, audioChannels = 1, audioSamplesPerSec = 8000, audioBitsPerSample = 16 };
        public event EventHandler<Peldatro.Camera.TalkHandler.FrameProvidedArgs> FrameProvided;

        public Peldatro.Camera.TalkHandler.IFrameProvider CreateFrameProvider(Peldatro.CameraStream.AudioVideoStreamParameters streamParams, int preferredFrameLength, int bufferNotifyPositions)
        {
            Asked = streamParams;
            return this;
        }

        public void Speak(byte[] frame) => FrameProvided?.Invoke(this, new Peldatro.Camera.TalkHandler.FrameProvidedArgs(frame, pcm));

        public void Dispose() { }
    }

    public class SVSeriesTests
    {
        private static IDeviceFactory Factory() =>
            new DeviceFactory(new Dictionary<CamType, IDeviceCreator> { { CamType.Peldatro_SV_SERIES, new SVSeriesDeviceCreator() } });

        [Fact]
        public void FactoryCreatesCameraFromSystemInformation()
        {
            using (var device = new SvDevice())
            {
                var cam = Assert.IsType<Peldatro.SVSeries.Camera>(Factory().CreateDevice(device.ConString()));
                Assert.Equal("SV2012DM", cam.CamModel);
                Assert.Equal("Gate", cam.DeviceName);
                Assert.Equal(51u, cam.SVFirmwareVersion.Platform);
                Assert.Equal(new SVSoftwareVersion(7, 76, 2), cam.SVFirmwareVersion.Software);
            }
        }

        [Fact]
        public void ConnectReadsRightsNetworkAndVideoProfiles()
        {
            using (var device = new SvDevice())
            {
                IAMCamera cam = Factory().CreateDevice(device.ConString());
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(device.ConString()));
                    Assert.Equal(ConStatus.Connected, cam.status);
                    Assert.Equal(UserSecurityLevelType.Administrator, cam.SecurityLevel);
                    Assert.Equal(new byte[] { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E }, cam.NetworkSettings.MACAddress);
                    Assert.Equal("255.255.255.0", cam.NetworkSettings.Mask);
                    Assert.Equal("192.0.2.1", cam.NetworkSettings.Gateway);
                    Assert.Equal(554, ((Peldatro.SVSeries.Camera)cam).GetRTSPConfig().RTSPPort);

                    var video = cam.GetVideoConfig();
                    Assert.Equal(1920, video.ResolutionWidth);
                    Assert.Equal(1080, video.ResolutionHeight);
                    Assert.Equal(4096u, video.Bitrate);
                    Assert.Equal("/main", cam.Profiles[0].Uri);
                    Assert.Equal(Peldatro.AudioVideoFormats.StreamFormat.MJPEG, cam.Profiles[1].VideoFormat);
                }
                finally
                {
                    cam.Disconnect();
                }
            }
        }

        [Fact]
        public void LiveVideoIsReceivedOverRtspFromProfileUrl()
        {
            using (var rtsp = new SvRtsp())
            using (var device = new SvDevice { RtspPort = rtsp.Port })
            using (var frame = new System.Threading.ManualResetEventSlim())
            {
                IAMCamera cam = Factory().CreateDevice(device.ConString());
                cam.FrameRecived += (sender, data) => { if (data is Peldatro.CameraStream.StreamFrame f && f.IsVideo) frame.Set(); };
                try
                {
                    cam.Connect(device.ConString());
                    cam.Protocol = NET_PROTOCOL_TYPE.UDP;
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.GetVideoStream());
                    Assert.True(frame.Wait(10000));
                    Assert.StartsWith("DESCRIBE rtsp://127.0.0.1:" + rtsp.Port + "/main RTSP/1.0", rtsp.Requests.First(r => r.StartsWith("DESCRIBE")));
                }
                finally
                {
                    cam.Disconnect();
                }
            }
        }

        [Fact]
        public void SettingsFormReadsDeviceDateTime()
        {
            using (var device = new SvDevice())
            {
                IAMCamera cam = Factory().CreateDevice(device.ConString());
                try
                {
                    cam.Connect(device.ConString());
                    Assert.True(cam.TryGetForm(SettingsCategory.DateTimeOptions, out ISettingsChangedNotifier form));
                    var dateTime = ((SVSettingsContainer)form).DateTimeSettings;
                    Assert.Equal(new DateTime(2024, 3, 9, 14, 5, 30), dateTime.DeviceDateTime.Value);
                    Assert.Equal(TimeSpan.FromHours(3), dateTime.TimeZone.Value);
                    Assert.Equal(DeviceDateTimeSyncMode.NTP, dateTime.SyncMode.Value);
                    Assert.Equal("pool.ntp.org", dateTime.NtpServerAddress.Value);
                    Assert.Equal(TimeSpan.FromHours(1), dateTime.NtpSyncInterval.Value);
                }
                finally
                {
                    cam.Disconnect();
                }
            }
        }

        [Fact]
        public void FactoryResetKeepingNetworkSendsLoadDefault()
        {
            using (var device = new SvDevice())
            {
                IAMCamera cam = Factory().CreateDevice(device.ConString());
                cam.Connect(device.ConString());
                cam.SetDefaultParameter(saveNetworkSettings: true, waitForAvialability: false);

                Assert.Contains("/cgi-bin/admin/admin.cgi?action=loaddefault.system.maintenance", device.Requests);
                Assert.Equal(ConStatus.Disconnected, cam.status);
            }
        }

        [Fact]
        public void FirmwareFileMustBeMsfImageOfSvPlatform()
        {
            var cam = new Peldatro.SVSeries.Camera("SV2012DM");
            Assert.Equal(CheckFirmwareStates.OK, cam.CheckFirmwareModel("/tmp/MSFImage_51.7.58.76.2"));
            Assert.Equal(CheckFirmwareStates.AnotherFirmwareFile, cam.CheckFirmwareModel("/tmp/MSFImage_71.7.58.76.2"));
            Assert.Equal(CheckFirmwareStates.AnotherFirmwareFile, cam.CheckFirmwareModel("/tmp/firmware_51.7.58.76.2.bin"));
        }

        [Fact]
        public void TalkSendsG711OverAudioPut()
        {
            using (var device = new SvDevice())
            {
                IAMCamera cam = Factory().CreateDevice(device.ConString());
                var microphone = new Microphone();
                try
                {
                    cam.Connect(device.ConString());
                    Assert.Equal(0, cam.StartOutAudio(microphone));
                    Assert.Equal(Peldatro.AudioVideoFormats.StreamFormat.PCMU, microphone.Asked.audioFormat);
                    byte[] frame = new byte[640];   // 320 samples of silence
                    for (int i = 0; i < 3; i++)
                        microphone.Speak(frame);
                    for (int i = 0; i < 50 && device.TalkAudio.Length < 960; i++)
                        System.Threading.Thread.Sleep(100);

                    Assert.StartsWith("PUT /cgi-bin/audio.fcgi HTTP/1.1", device.TalkHead);
                    Assert.Contains("Cookie: YWRtaW4=; MTIzNA==", device.TalkHead);
                    Assert.Equal(960, device.TalkAudio.Length);
                    Assert.All(device.TalkAudio.ToArray(), b => Assert.Equal(0xFF, b));   // mu-law silence
                }
                finally
                {
                    cam.StopOutAudio();
                    cam.Disconnect();
                }
            }
        }

        [Fact]
        public void MotionReportedByNotifyStreamRaisesAlarm()
        {
            using (var device = new SvDevice())
            using (var raised = new System.Threading.ManualResetEventSlim())
            {
                IAMCamera cam = Factory().CreateDevice(device.ConString());
                cam.MotionDetectorAlarm += (sender, args) => { if (args.IsAlarmOn) raised.Set(); };
                try
                {
                    cam.Connect(device.ConString());
                    Assert.True(raised.Wait(10000));
                    Assert.Contains("/cgi-bin/notify.fcgi", device.Requests);
                }
                finally
                {
                    cam.Disconnect();
                }
            }
        }

        [Fact]
        public void FinderParsesMulticastSearchReply()
        {
            // the finder searches on Ethernet/Wi-Fi adapters only (never lo): take this host's first one
            IPAddress hostIP = NetworkInterface.GetAllNetworkInterfaces()
                .Where(a => a.OperationalStatus == OperationalStatus.Up && a.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                .SelectMany(a => a.GetIPProperties().UnicastAddresses).Select(u => u.Address)
                .First(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));

            using (var device = new UdpClient())
            {
                // the camera listens on the search group and answers the sender with its XML and a 2-byte checksum
                device.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                device.Client.Bind(new IPEndPoint(IPAddress.Any, 26360));
                device.JoinMulticastGroup(IPAddress.Parse("239.255.255.250"), hostIP);
                var answer = Task.Run(() =>
                {
                    IPEndPoint from = null;
                    byte[] request = device.Receive(ref from);
                    string query = Encoding.ASCII.GetString(request, 0, request.Length - 2);
                    if (!query.Contains("<Id>60a44cad9004-") || !query.Contains("<Types>search</Types>")) return;
                    string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Response><Types>search</Types><MAC>00:1A:2B:3C:4D:5F</MAC>" +
                                 "<IPv4Address>192.0.2.77</IPv4Address><Software>51.7.58.76.2</Software><HttpPort>8080</HttpPort>" +
                                 "<IPv4SubnetMask>255.255.255.0</IPv4SubnetMask><IPv4Gateway>192.0.2.1</IPv4Gateway><DNSIp>192.0.2.53</DNSIp>" +
                                 "<DeviceName>Gate</DeviceName><OemModel>SV2012DM</OemModel></Response>";
                    byte[] reply = Encoding.UTF8.GetBytes(xml + "..");
                    using (var sender = new UdpClient()) sender.Send(reply, reply.Length, from);
                });

                var finder = new Peldatro.SVSeries.DeviceFinder { LocalSearchAddresses = new[] { hostIP } };
                var found = finder.FindAsync(1500).Result.Single();

                Assert.True(answer.Wait(1000));
                Assert.Equal(CamType.Peldatro_SV_SERIES, found.Series);
                Assert.Equal("SV2012DM", found.Model);
                Assert.Equal("Gate", found.Name);
                Assert.Equal("192.0.2.77", found.IPAddress);
                Assert.Equal(8080, found.WebPort);
                Assert.Equal(new byte[] { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5F }, found.MacAddress);
                Assert.Equal("255.255.255.0", found.Mask);
                Assert.Equal("51.7.58.76.2", found.FirmwareVersion);
            }
        }
    }
}
