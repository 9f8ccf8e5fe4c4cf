using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Peldatro.BSSeries;
using Peldatro.Camera;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.BSSeries
{
    /// <summary>A BS (DS) camera on 127.0.0.1: /cgi-bin/&lt;name&gt;_cgi?action=get&amp;user=..&amp;pwd=.. answered with key=value lines.</summary>
    internal sealed class BsDevice : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly List<string> Requests = new List<string>();
        public volatile string AlarmState = "No Alarm\r\n";

        public BsDevice()
        {
            listener.Start();
            Task.Run(() =>
            {
                try { for (;;) { var client = listener.AcceptTcpClient(); Task.Run(() => Serve(client)); } }
                catch (Exception) { }   // listener stopped
            });
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public ConString ConString() => new ConString { ip = "127.0.0.1", port = (ushort)Port, login = "admin", password = "123456" };

        public void Dispose() => listener.Stop();

        private string Script(string name)
        {
            switch (name)
            {
                case "pwdgrp_cgi": return "admin:123456:0\r\nguest:guest:1\r\n";
                case "systeminfo_cgi": return "SoftwareVersion=V4.02.R11.00031\r\nHostName=Warehouse\r\nChannelNum=4\r\n";
                case "videoformat_cgi": return "VideoFormat=PAL\r\n";
                case "audio_cgi": return "AudioSwitch=open\r\nAudioType=G711\r\nAudioBitrate=64\r\nAudioInput=Mic\r\n";
                case "videocoding_cgi":
                    return "EncType1=H.264\r\nResolution1=704*576\r\nFrameRate1=25\r\nBitflowType1=CBR\r\nKeyInterval1=50\r\nNormalBitrate1=1536\r\nImageQuality1=Good\r\n" +
                           "EncType2=H.264\r\nResolution2=352*288\r\nFrameRate2=15\r\nBitflowType2=VBR\r\nKeyInterval2=50\r\nNormalBitrate2=128\r\nImageQuality2=Not So Good\r\n";
                case "network_cgi":
                    return "IPAddress=127.0.0.1\r\nSubnetmask=255.255.255.0\r\nDefaultRouter=192.168.1.1\r\nDNSServer1=8.8.8.8\r\nDNSServer2=8.8.4.4\r\n" +
                           $"WebPort={Port}\r\nDataPort=5000\r\nBootProto=none\r\nMACAddress=00:1A:2B:3C:4D:5E\r\n";
                case "ddns_cgi": return "DDNSSwitch=open\r\nDomain=cam.example.net\r\nDdnsName=user1\r\nDdnsPass=pass1\r\nProvider=3322\r\nServerPort=30000\r\n";
                case "videoparameter_cgi": return "Lightness=75\r\nContrast=128\r\nSaturation=120\r\nSharpness=7\r\nHue=130\r\n";
                case "alarmstate_cgi": return AlarmState;
                default: return null;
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
                var query = target.Contains("?") ? target.Substring(target.IndexOf('?') + 1).Split('&') : new string[0];
                string name = target.Split('?')[0].Replace("/cgi-bin/", "");
                string body = query.Contains("user=admin") && query.Contains("pwd=123456") ? Script(name) : null;
                string reply = body == null
                    ? "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"
                    : $"HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n{body}";
                byte[] bytes = Encoding.ASCII.GetBytes(reply);
                stream.Write(bytes, 0, bytes.Length);
            }
        }
    }

    /// <summary>The camera's RTSP server on 127.0.0.1:554 (its fixed port): one H.264 track sent interleaved over the RTSP connection.</summary>
    internal sealed class BsRtspServer : IDisposable
    {
        private static readonly byte[] Sps = { 0x67, 0x42, 0x00, 0x1E, 0x95, 0xA8, 0x2C, 0x04, 0x9A, 0x10 };
        private static readonly byte[] Pps = { 0x68, 0xCE, 0x3C, 0x80 };
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 554);
        public readonly List<string> Requests = new List<string>();

        public BsRtspServer()
        {
            listener.Start();
            Task.Run(() =>
            {
                try
                {
                    using (var client = listener.AcceptSocket())
                    {
                        string text = "";
                        var buffer = new byte[4096];
                        int n, end;
                        while ((n = client.Receive(buffer)) > 0)
                            for (text += Encoding.ASCII.GetString(buffer, 0, n); (end = text.IndexOf("\r\n\r\n")) >= 0; text = text.Substring(end + 4))
                            {
                                string request = text.Substring(0, end);
                                lock (Requests) Requests.Add(request);
                                client.Send(Encoding.ASCII.GetBytes(Answer(request)));
                                if (request.StartsWith("PLAY"))
                                    for (int i = 0; i < 25; i++)
                                    {
                                        client.Send(Rtp(i * 3, i * 3600, false, Sps));
                                        client.Send(Rtp(i * 3 + 1, i * 3600, false, Pps));
                                        client.Send(Rtp(i * 3 + 2, i * 3600, true, 0x65, 0x88, 0x84, 0x00, 0x33, 0xFF));
                                        System.Threading.Thread.Sleep(40);
                                    }
                            }
                    }
                }
                catch (Exception) { }   // stopped
            });
        }

        private static string Answer(string request)
        {
            string head = "RTSP/1.0 200 OK\r\nCSeq: " + System.Text.RegularExpressions.Regex.Match(request, @"CSeq: (\d+)").Groups[1].Value + "\r\n";
            string sdp = "v=0\r\no=- 1 1 IN IP4 127.0.0.1\r\ns=av\r\nt=0 0\r\nm=video 0 RTP/AVP 96\r\na=rtpmap:96 H264/90000\r\n" +
                         "a=fmtp:96 packetization-mode=1;sprop-parameter-sets=" + Convert.ToBase64String(Sps) + "," + Convert.ToBase64String(Pps) + "\r\na=control:trackID=1\r\n";
            switch (request.Substring(0, request.IndexOf(' ')))
            {
                case "DESCRIBE":
                    return head + "Content-Base: " + request.Split(' ')[1] + "/\r\nContent-Type: application/sdp\r\nContent-Length: " + sdp.Length + "\r\n\r\n" + sdp;
                case "SETUP":
                    return head + "Transport: RTP/AVP/TCP;unicast;interleaved=0-1\r\nSession: 2A7C11;timeout=60\r\n\r\n";
                default:
                    return head + "Session: 2A7C11\r\nPublic: OPTIONS, DESCRIBE, SETUP, PLAY, TEARDOWN, GET_PARAMETER\r\n\r\n";
            }
        }

        private static byte[] Rtp(int seq, int timestamp, bool marker, params byte[] payload)
        {
            var p = new byte[16 + payload.Length];
            p[0] = (byte)'$'; p[2] = (byte)((p.Length - 4) >> 8); p[3] = (byte)(p.Length - 4);
            p[4] = 0x80; p[5] = (byte)((marker ? 0x80 : 0) | 96); p[6] = (byte)(seq >> 8); p[7] = (byte)seq;
            p[8] = (byte)(timestamp >> 24); p[9] = (byte)(timestamp >> 16); p[10] = (byte)(timestamp >> 8); p[11] = (byte)timestamp;
            p[12] = 0x0B; p[13] = 0x5E; p[14] = 0x11; p[15] = 0x29;
            Buffer.BlockCopy(payload, 0, p, 16, payload.Length);
            return p;
        }

        public void Dispose() => listener.Stop();
    }

    public class BSSeriesTests
    {
        [Fact]
        public void ConnectReadsRightsChannelsVideoAndNetwork()
        {
            using (var device = new BsDevice())
            {
                // as 072 CamManager.CreateCam makes it
                IAMCamera cam = new Peldatro.BSSeries.Camera(Peldatro.BSSeries.Camera.BS1114);
                cam.conString = device.ConString();
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    Assert.Equal(ConStatus.Connected, cam.status);
                    Assert.Equal(UserSecurityLevelType.Administrator, cam.SecurityLevel);
                    Assert.Equal(4u, cam.ChannelNum);
                    Assert.Equal("Warehouse", cam.DeviceName);

                    var video = Assert.IsType<BSSeriesVideoOptions>(cam.GetVideoConfig());
                    Assert.Equal(Peldatro.AudioVideoFormats.StreamFormat.H264, video.VideoFormat);
                    Assert.Equal("704x576", video.ResolutionRepresentation);
                    Assert.Equal(1536u, video.Bitrate);

                    var net = (NetworkOptions)cam.GetNetworkConfig();
                    Assert.Equal("255.255.255.0", net.Subnet);
                    Assert.Equal("192.168.1.1", net.Gateway);
                    Assert.Equal(5000, net.DataPort);
                    Assert.True(net.DDNSOn);
                    Assert.Equal("cam.example.net", net.DDNSDomainName);
                    Assert.Equal(new byte[] { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E }, cam.NetworkSettings.MACAddress);
                }
                finally
                {
                    cam.Disconnect();
                }
            }
        }

        [Fact]
        public void ImageSettingsFormShowsTheCameraImageParameters()
        {
            using (var device = new BsDevice())
            {
                IAMCamera cam = new Peldatro.BSSeries.Camera(Peldatro.BSSeries.Camera.BS1114);
                cam.conString = device.ConString();
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    Assert.True(cam.TryGetForm(SettingsCategory.ImageOptions, out ISettingsChangedNotifier notifier));
                    using (var form = Assert.IsType<ImageSettingsForm_BS>(notifier))
                    {
                        form.Show();
                        Assert.Equal("Image settings", form.Text);
                        Assert.Equal(75m, ((System.Windows.Forms.NumericUpDown)form.Controls["numBrightnes"]).Value);
                        Assert.Equal(130m, ((System.Windows.Forms.NumericUpDown)form.Controls["numHue"]).Value);
                        Assert.Equal(15m, ((System.Windows.Forms.NumericUpDown)form.Controls["numSharpness"]).Maximum);
                        form.Close();
                    }
                }
                finally
                {
                    cam.Disconnect();
                }
            }
        }

        [Fact]
        public void FactoryCreatesBsCameraFromSysteminfoReply()
        {
            using (var device = new BsDevice())
            {
                var cam = Assert.IsType<Peldatro.BSSeries.Camera>(new Peldatro.Camera.DeviceFactory.DeviceFactory().CreateDevice(device.ConString()));
                Assert.Equal("Warehouse", cam.DeviceName);
                Assert.Equal("V4.02.R11.00031", cam.FirmwareVersion.String);
                Assert.Contains(device.Requests, r => r.StartsWith("/cgi-bin/systeminfo_cgi?"));
            }
        }

        [Fact]
        public void PolledMotionAlarmOfItsChannelRaisesMotionAlarm()
        {
            using (var device = new BsDevice())
            using (var raised = new System.Threading.ManualResetEventSlim())
            {
                IAMCamera cam = new Peldatro.BSSeries.Camera(Peldatro.BSSeries.Camera.BS1114);
                cam.conString = device.ConString();
                cam.conString.channel = 2;
                AlarmStatusChangedArgs alarm = null;
                cam.MotionDetectorAlarm += (sender, args) => { alarm = args; raised.Set(); };
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    device.AlarmState = "Alarm Type=MotionDetection channel=1 date=2026-12-18 time=14:02:11\r\n";
                    Assert.False(raised.Wait(2500));    // another channel's alarm

                    device.AlarmState += "Alarm Type=MotionDetection channel=2 date=2026-12-18 time=14:02:13\r\n";
                    Assert.True(raised.Wait(5000));
                    Assert.Equal(Peldatro.Camera.AlarmType.Motion, alarm.AlarmType);
                    Assert.True(alarm.IsAlarmOn);
                }
                finally
                {
                    cam.Disconnect();
                }
            }
        }

        [Fact]
        public void LiveVideoComesOverRtspFromTheChannelStream()
        {
            using (var device = new BsDevice())
            using (var rtsp = new BsRtspServer())
            using (var gotVideo = new System.Threading.ManualResetEventSlim())
            {
                IAMCamera cam = new Peldatro.BSSeries.Camera(Peldatro.BSSeries.Camera.BS1114);
                cam.conString = device.ConString();
                cam.conString.channel = 1;
                cam.FrameRecived += (sender, frame) => { if (((Peldatro.CameraStream.StreamFrame)frame).IsVideo) gotVideo.Set(); };
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.GetVideoStream());
                    Assert.True(gotVideo.Wait(10000));
                    Assert.Equal(Peldatro.AudioVideoFormats.StreamFormat.H264, cam.StreamInfo.VideoFormat);
                    lock (rtsp.Requests)
                        Assert.StartsWith("DESCRIBE rtsp://127.0.0.1:554/av1_0 RTSP/1.0", rtsp.Requests.First(r => r.StartsWith("DESCRIBE")));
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
                // the camera listens on the search group and answers the sender with its JBNV_SERVER_MSG_DATA
                device.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                device.Client.Bind(new IPEndPoint(IPAddress.Any, 39048));
                device.JoinMulticastGroup(IPAddress.Parse("224.188.188.188"), hostIP);
                var answer = Task.Run(() =>
                {
                    IPEndPoint from = null;
                    byte[] request = device.Receive(ref from);
                    if (Encoding.ASCII.GetString(request) != "SearchServer") return;
                    byte[] reply = new byte[220];
                    BitConverter.GetBytes(220).CopyTo(reply, 0);
                    Encoding.ASCII.GetBytes("192.0.2.77").CopyTo(reply, 8);
                    BitConverter.GetBytes((short)6002).CopyTo(reply, 24);
                    BitConverter.GetBytes((short)8080).CopyTo(reply, 26);
                    BitConverter.GetBytes((short)4).CopyTo(reply, 28);
                    Encoding.ASCII.GetBytes("Gate-DVR").CopyTo(reply, 30);
                    BitConverter.GetBytes(3).CopyTo(reply, 64);
                    new byte[] { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5F }.CopyTo(reply, 80);
                    new byte[] { 255, 255, 255, 0 }.CopyTo(reply, 96);
                    new byte[] { 192, 0, 2, 1 }.CopyTo(reply, 100);
                    new byte[] { 192, 0, 2, 53 }.CopyTo(reply, 104);
                    device.Send(reply, reply.Length, from);
                });

                var finder = new DeviceFinder { LocalSearchAddresses = new[] { hostIP } };
                var found = finder.FindAsync(1500).Result.Single();

                Assert.True(answer.Wait(1000));
                Assert.Equal(CamType.BSSeries, found.Series);
                Assert.Equal("BS1114", found.Model);
                Assert.Equal("Gate-DVR", found.Name);
                Assert.Equal(hostIP.ToString(), found.IPAddress);
                Assert.Equal(8080, found.WebPort);
                Assert.Equal(4, found.ChannelTotal);
                Assert.Equal(new byte[] { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5F }, found.MacAddress);
                Assert.Equal("255.255.255.0", found.Mask);
                Assert.Equal("192.0.2.1", found.Gateway);
                Assert.Equal("192.0.2.53", found.DNS);
            }
        }
    }
}
