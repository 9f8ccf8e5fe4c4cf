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
using SeriesCamera;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.BSSeries
{
    public class BSSeriesTests
    {
        /// <summary>
        /// The cast assumes the device created for series "BS" is a BSCamera and throws for any
        /// other type.
        /// </summary>
        private static BSCamera Device(SeriesStandIn standIn) => (BSCamera)standIn.Device;

        // Peldatro.CamSearch IPRangeSearcher.CreateDevice: the BS probe (pwdgrp_cgi on port 80, five user slots) picks the BS plug-in, which connects
        [Fact]
        public void CreateDeviceProbesBSCameraThatConnects()
        {
            // Fixed ports instead of free ones, because the probe goes to port 80 and the RTSP
            // port is taken as 554.
            using (var standIn = new SeriesStandIn("BS", httpPort: 80, rtspPort: 554))
            {
                // CreateDevice may hand back null, which is why finally uses cam?. so a failed
                // IsType is not hidden by a NullReferenceException.
                IAMCamera cam = Peldatro.CamSearch.IPRangeSearcher.CreateDevice(standIn.ConString());
                try
                {
                    Assert.IsType<Peldatro.BSSeries.Camera>(cam);
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    Assert.Equal(ConStatus.Connected, cam.status);
                }
                finally { cam?.Disconnect(); }
            }
        }

        [Fact]
        public void ConnectReadsRightsChannelsVideoAndNetwork()
        {
            using (var standIn = new SeriesStandIn("BS", name: "Warehouse"))
            {
                // Values set before Connect are what the camera reads while connecting, and "open"
                // is expected to come back as DDNSOn being true.
                Device(standIn).Settings("ddns_cgi").Set("DDNSSwitch", "open");
                Device(standIn).Settings("ddns_cgi").Set("Domain", "cam.example.net");
                // as Peldatro.CamManager CamManager.CreateCam makes it
                IAMCamera cam = new Peldatro.BSSeries.Camera(Peldatro.BSSeries.Camera.BS1114);
                cam.conString = standIn.ConString();
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    Assert.Equal(ConStatus.Connected, cam.status);
                    Assert.Equal(UserSecurityLevelType.Administrator, cam.SecurityLevel);
                    Assert.Equal(4u, cam.ChannelNum);
                    Assert.Equal("Warehouse", cam.DeviceName);

                    var video = Assert.IsType<BSSeriesVideoOptions>(cam.GetVideoConfig());
                    Assert.Equal(Peldatro.AudioVideoFormats.StreamFormat.H264, video.VideoFormat);
                    Assert.Equal("1280x720", video.ResolutionRepresentation);
                    Assert.Equal(1536u, video.Bitrate);

                    var net = (NetworkOptions)cam.GetNetworkConfig();
                    Assert.Equal("255.0.0.0", net.Subnet);
                    Assert.Equal("127.0.0.254", net.Gateway);
                    Assert.Equal(5000, net.DataPort);
                    Assert.True(net.DDNSOn);
                    Assert.Equal("cam.example.net", net.DDNSDomainName);
                    Assert.Equal(new byte[] { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x61 }, cam.NetworkSettings.MACAddress);
                }
                finally
                {
                    cam.Disconnect();
                }
            }
        }

        [Fact]
        public void ConnectsWithAPasswordHoldingAnAmpersand()
        {
            using (var standIn = new SeriesStandIn("BS", password: "gate&1"))
            {
                IAMCamera cam = new Peldatro.BSSeries.Camera(Peldatro.BSSeries.Camera.BS1114);
                cam.conString = standIn.ConString();
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    Assert.Equal(ConStatus.Connected, cam.status);
                    Assert.Equal(UserSecurityLevelType.Administrator, cam.SecurityLevel);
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
            using (var standIn = new SeriesStandIn("BS"))
            {
                Device(standIn).Settings("videoparameter_cgi").Set("Lightness", "75");
                Device(standIn).Settings("videoparameter_cgi").Set("Hue", "130");
                IAMCamera cam = new Peldatro.BSSeries.Camera(Peldatro.BSSeries.Camera.BS1114);
                cam.conString = standIn.ConString();
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    Assert.True(cam.TryGetForm(SettingsCategory.ImageOptions, out ISettingsChangedNotifier notifier));
                    using (var form = Assert.IsType<ImageSettingsForm_BS>(notifier))
                    {
                        // The form is shown before its controls are read and closed again before
                        // the using block disposes it.
                        form.Show();
                        Assert.Equal("Image settings", form.Text);
                        Assert.Equal(75m, ((System.Windows.Forms.NumericUpDown)form.Controls["numBrightnes"]).Value);
                        Assert.Equal(130m, ((System.Windows.Forms.NumericUpDown)form.Controls["numHue"]).Value);
                        // Only the range is checked for sharpness: its maximum is 15 whatever the
                        // camera holds.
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

        // Cancel pressed while the form's periodic save runs: the brightness the form started with is saved last and the
        // periodic save stays stopped after the dialog has closed
        [Fact]
        public void ImageSettingsPeriodicSaveStaysStoppedAfterCancelDuringIt()
        {
            using (var standIn = new SeriesStandIn("BS"))
            {
                Device(standIn).Settings("videoparameter_cgi").Set("Lightness", "75");
                IAMCamera cam = new Peldatro.BSSeries.Camera(Peldatro.BSSeries.Camera.BS1114);
                cam.conString = standIn.ConString();
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    Assert.True(cam.TryGetForm(SettingsCategory.ImageOptions, out ISettingsChangedNotifier notifier));
                    using (var form = Assert.IsType<ImageSettingsForm_BS>(notifier))
                    {
                        // Each SaveSettingsNeeded records the brightness it carries, and the first
                        // one clicks Cancel from inside the handler so the cancel lands during the
                        // periodic save. Trace: Load sets the track bar to 90, the first save
                        // carries 90, Cancel then saves the starting 75, giving {90, 75}, and any
                        // further save would fail the Equal.
                        var saved = new List<byte>();
                        notifier.SaveSettingsNeeded += (sender, args) =>
                        {
                            saved.Add(((BSImageOptions)args.Settings).Brightness);
                            if (saved.Count == 1)
                                ((System.Windows.Forms.Button)form.Controls["btCancel"]).PerformClick();
                        };
                        form.Load += (sender, args) => ((System.Windows.Forms.TrackBar)form.Controls["trackBrightness"]).Value = 90;
                        // ShowDialog blocks until the form closes, which only the Cancel click
                        // does here, so the test hangs if that click does not close it.
                        form.ShowDialog();
                        Assert.Equal(new byte[] { 90, 75 }, saved);
                        // The timer is private and read by reflection. If the field name does not
                        // match, GetField returns null and GetValue throws.
                        var timer = (System.Timers.Timer)typeof(ImageSettingsForm_BS).GetField("UpdateImageSettingsTimer",
                            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
                        Assert.False(timer.Enabled);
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
            using (var standIn = new SeriesStandIn("BS", name: "Warehouse"))
            {
                var cam = Assert.IsType<Peldatro.BSSeries.Camera>(new Peldatro.Camera.DeviceFactory.DeviceFactory().CreateDevice(standIn.ConString()));
                Assert.Equal("Warehouse", cam.DeviceName);
                Assert.Equal("V4.02.R11.00031", cam.FirmwareVersion.String);
                Assert.NotEmpty(standIn.Requests("GET /cgi-bin/systeminfo_cgi?"));
            }
        }

        [Fact]
        public void PolledMotionAlarmOfItsChannelRaisesMotionAlarm()
        {
            using (var standIn = new SeriesStandIn("BS"))
            using (var raised = new System.Threading.ManualResetEventSlim())
            {
                IAMCamera cam = new Peldatro.BSSeries.Camera(Peldatro.BSSeries.Camera.BS1114);
                cam.conString = standIn.ConString();
                // The channel is set before Connect so the plug-in watches channel 2 only.
                cam.conString.channel = 2;
                AlarmStatusChangedArgs alarm = null;
                cam.MotionDetectorAlarm += (sender, args) => { alarm = args; raised.Set(); };
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    standIn.Device.Execute("motion 1 on");
                    // Waiting out 2500 ms with no event shows the channel 1 alarm is ignored, and
                    // it also leaves time for the plug-in to poll.
                    Assert.False(raised.Wait(2500));    // another channel's alarm

                    standIn.Device.Execute("motion 2 on");
                    // The wait allows several polls before the alarm on the camera's own channel
                    // has to arrive.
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
            // the plug-in asks the camera's RTSP server on its fixed port 554
            using (var standIn = new SeriesStandIn("BS", rtspPort: 554))
            using (var gotVideo = new System.Threading.ManualResetEventSlim())
            {
                IAMCamera cam = new Peldatro.BSSeries.Camera(Peldatro.BSSeries.Camera.BS1114);
                cam.conString = standIn.ConString();
                // With channel 1 the plug-in is expected to ask for the path av1_0, checked below.
                cam.conString.channel = 1;
                cam.FrameRecived += (sender, frame) => { if (((Peldatro.CameraStream.StreamFrame)frame).IsVideo) gotVideo.Set(); };
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.GetVideoStream());
                    Assert.True(gotVideo.Wait(10000));
                    Assert.Equal(Peldatro.AudioVideoFormats.StreamFormat.H264, cam.StreamInfo.VideoFormat);
                    Assert.NotEmpty(standIn.Requests("RTSP DESCRIBE rtsp://127.0.0.1:554/av1_0"));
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
                // The task answers exactly one datagram. Anything other than "SearchServer" gets
                // no reply, so the finder sees nothing and Single throws.
                var answer = Task.Run(() =>
                {
                    IPEndPoint from = null;
                    byte[] request = device.Receive(ref from);
                    if (Encoding.ASCII.GetString(request) != "SearchServer") return;
                    // The reply is 220 bytes with its own length at offset 0, IP text at 8, 16-bit
                    // values at 24, 26 and 28, the name at 30, a 32-bit value at 64, the MAC at
                    // 80, and mask, gateway and DNS at 96, 100 and 104.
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
                // Only hostIP is searched, and Single requires exactly one answer, which the
                // one-shot task provides.
                var found = finder.FindAsync(1500).Result.Single();

                // The answer task must have finished, which also proves the request text matched.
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
