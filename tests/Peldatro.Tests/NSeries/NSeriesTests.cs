using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.NSeries
{
    public class NSeriesTests
    {
        // Peldatro.CamSearch IPRangeSearcher.CreateDevice: the N probe (param General.UserID) picks the N plug-in, which connects
        [Fact]
        public void CreateDeviceProbesNCameraThatConnects()
        {
            using (var standIn = new SeriesStandIn("N"))
            {
                // CreateDevice gets only the connection string; which plug-in comes back is
                // decided by its probing.
                IAMCamera cam = Peldatro.CamSearch.IPRangeSearcher.CreateDevice(standIn.ConString());
                try
                {
                    Assert.IsType<Peldatro.NSeries.Camera>(cam);
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    Assert.Equal(ConStatus.Connected, cam.status);
                }
                finally { cam?.Disconnect(); }
            }
        }

        [Fact]
        public void ConnectReadsModelFirmwareAndMacFromParamList()
        {
            // The second argument sets the model the device reports, here the same N5010 the
            // camera is built for.
            using (var standIn = new SeriesStandIn("N", "N5010"))
            {
                var cam = new Peldatro.NSeries.Camera("N5010") { conString = standIn.ConString() };
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    Assert.Equal(ConStatus.Connected, cam.status);
                    Assert.Equal("N5010", cam.CamModel);
                    // Model, firmware and MAC are all read from the parameter list; the MAC is
                    // compared byte for byte.
                    Assert.Equal("3.10.2", cam.FirmwareVersion.ToString());
                    Assert.Equal(new byte[] { 0x00, 0x40, 0x8C, 0x1A, 0x2B, 0x3C }, cam.MacAddress);
                    // Requests matches logged request lines, so a non-empty result proves the
                    // General.System group was listed.
                    Assert.NotEmpty(standIn.Requests("GET /cgi-bin/admin/param?action=list&group=General.System"));
                }
                finally { cam.Disconnect(); }
            }
        }

        // A megapixel H.264 camera plays video.h264 over RTSP, through the player the viewer asks for
        [Fact]
        public void LiveVideoOfH264CameraComesFromVideoH264()
        {
            using (var standIn = new SeriesStandIn("N"))
            using (var frame = new ManualResetEventSlim())
            {
                IAMCamera cam = Peldatro.CamSearch.IPRangeSearcher.CreateDevice(standIn.ConString());
                // Only a video StreamFrame sets the event; audio frames and other data are
                // ignored.
                cam.FrameRecived += (sender, data) => { if (data is Peldatro.CameraStream.StreamFrame f && f.IsVideo) frame.Set(); };
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.GetVideoStream());
                    // The first video frame must arrive within 10 seconds of GetVideoStream.
                    Assert.True(frame.Wait(10000));
                    Assert.Equal(Peldatro.AudioVideoFormats.StreamFormat.H264, cam.StreamInfo.VideoFormat);
                    // The RTSP port comes from the device options at run time, so the expected
                    // DESCRIBE line is built here.
                    Assert.NotEmpty(standIn.Requests("RTSP DESCRIBE rtsp://127.0.0.1:" + standIn.Device.Options.RtspPort + "/video.h264"));
                    var player = cam.GetVideoPlayer();
                    Assert.NotNull(player);
                    // The player is only checked to exist, then disposed.
                    player.Dispose();
                }
                finally { cam.Disconnect(); }
            }
        }

        // The input monitor's line for a closed input raises the camera's input alarm
        [Fact]
        public void InputMonitorLineRaisesInputAlarm()
        {
            using (var standIn = new SeriesStandIn("N"))
            using (var raised = new ManualResetEventSlim())
            {
                var cam = new Peldatro.NSeries.Camera("N35110") { conString = standIn.ConString() };
                cam.InputAlarm += (sender, args) => { if (args.IsAlarmOn && args.AlarmType == AlarmType.Input) raised.Set(); };
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    // Waits up to 5 s for the camera's request to the input monitor; until then
                    // the command below could come too early.
                    Assert.True(SpinWait.SpinUntil(() => standIn.Requests("GET /cgi-bin/admin/input?monitor=1").Any(), 5000));
                    // No input alarm may be raised within 500 ms while the input is still open.
                    Assert.False(raised.Wait(500));
                    // Closes input 0 on the device; the alarm must follow within 10 s.
                    standIn.Device.Execute("input 0 on");
                    Assert.True(raised.Wait(10000));
                }
                finally { cam.Disconnect(); }
            }
        }

        // The motion feed of an N35110 (detection?type=motion, split on its fixed boundary) raises the camera's motion alarm
        [Fact]
        public void MotionFeedRaisesMotionAlarm()
        {
            using (var standIn = new SeriesStandIn("N"))
            using (var raised = new ManualResetEventSlim())
            {
                var cam = new Peldatro.NSeries.Camera("N35110") { conString = standIn.ConString() };
                cam.MotionDetectorAlarm += (sender, args) => { if (args.IsAlarmOn) raised.Set(); };
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    // Same order as the input test: wait for the motion feed request, expect
                    // silence, then trigger motion and wait for the alarm.
                    Assert.True(SpinWait.SpinUntil(() => standIn.Requests("GET /cgi-bin/admin/detection?type=motion").Any(), 5000));
                    Assert.False(raised.Wait(500));
                    standIn.Device.Execute("motion 0 on");
                    Assert.True(raised.Wait(10000));
                }
                finally { cam.Disconnect(); }
            }
        }

        // A motion area written and read back keeps its bounds (the camera keeps right and bottom as given)
        [Fact]
        public void MotionAreaKeepsItsBoundsThroughSetAndGet()
        {
            using (var standIn = new SeriesStandIn("N"))
            {
                var cam = new Peldatro.NSeries.Camera("N35110") { conString = standIn.ConString() };
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    var config = new Peldatro.MotionDetection.MotionDetectorConfig { MonitoredAreaMaxCount = 3 };
                    config.MonitoredAreas.Add(new Peldatro.MotionDetection.MonitoredArea
                        { Bounds = new System.Drawing.Rectangle(10, 20, 100, 50), Threshold = 50, Sensitivity = 80 });
                    cam.SetMotionDetectorConfig(config);
                    Assert.Equal(new System.Drawing.Rectangle(10, 20, 100, 50), cam.GetMotionDetectorConfig().MonitoredAreas[0].Bounds);
                }
                finally { cam.Disconnect(); }
            }
        }

        // An input update that the camera answers with OK is reported as done
        [Fact]
        public void InputOptionsSetReportsSuccess()
        {
            using (var standIn = new SeriesStandIn("N"))
            {
                var cam = new Peldatro.NSeries.Camera("N35110") { conString = standIn.ConString() };
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    var options = cam.GetInputOptions();
                    // The first pin is disabled, and the read-back must show it still disabled.
                    options.Pins[0].Enabled = false;
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.SetInputOptions(options));
                    Assert.False(cam.GetInputOptions().Pins[0].Enabled);
                }
                finally { cam.Disconnect(); }
            }
        }

        // The FTP login and password reach the camera whole, whatever characters they hold
        [Fact]
        public void FtpLoginAndPasswordReachTheCameraWhole()
        {
            using (var standIn = new SeriesStandIn("N"))
            {
                var cam = new Peldatro.NSeries.Camera("N35110") { conString = standIn.ConString() };
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    // The login and password hold +, &, space and #, which change meaning in a URL
                    // query if sent unescaped.
                    var ftp = new Peldatro.NSeries.FTPConfig { FTPOn = true, FtpUrl = "ftp.example.org", FtpUser = "rec+cam", FtpPsw = "p&ss w#rd" };
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.SetFTPConfig(ftp));
                    using (var web = new WebClient { Credentials = new NetworkCredential("admin", "admin") })
                    {
                        string list = web.DownloadString("http://127.0.0.1:" + standIn.HttpPort + "/cgi-bin/admin/param?action=list&group=FtpClient");
                        // The list holds name=value lines ending in CRLF, so the CRLF pins the
                        // whole value with nothing cut or added.
                        Assert.Contains("root.FtpClient.UserNam=rec+cam\r\n", list);
                        Assert.Contains("root.FtpClient.Password=p&ss w#rd\r\n", list);
                    }
                }
                finally { cam.Disconnect(); }
            }
        }

        // The network storage location, login and password reach the camera whole, whatever characters they hold
        [Fact]
        public void NetworkStorageLoginAndPasswordReachTheCameraWhole()
        {
            using (var standIn = new SeriesStandIn("N"))
            {
                var cam = new Peldatro.NSeries.Camera("N35110") { conString = standIn.ConString() };
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    // The same characters as in the FTP test are used here, in the location path,
                    // login and password.
                    var storage = new Peldatro.NSeries.NetworkStorageConfig { On = true, FsType = "smb", Path = "//nas/records", Login = "rec+cam", Password = "p&ss w#rd" };
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.SetNetworkStorageConfig(storage));
                    using (var web = new WebClient { Credentials = new NetworkCredential("admin", "admin") })
                    {
                        string list = web.DownloadString("http://127.0.0.1:" + standIn.HttpPort + "/cgi-bin/admin/param?action=list&group=NetworkStorage");
                        Assert.Contains("root.NetworkStorage.Location=//nas/records\r\n", list);
                        Assert.Contains("root.NetworkStorage.Username=rec+cam\r\n", list);
                        Assert.Contains("root.NetworkStorage.Password=p&ss w#rd\r\n", list);
                    }
                }
                finally { cam.Disconnect(); }
            }
        }

        // The DDNS and PPPoE names and passwords reach the camera whole, whatever characters they hold
        [Fact]
        public void DdnsAndPppoeNamesAndPasswordsReachTheCameraWhole()
        {
            using (var standIn = new SeriesStandIn("N"))
            using (var web = new WebClient { Credentials = new NetworkCredential("admin", "admin") })
            {
                string param = "http://127.0.0.1:" + standIn.HttpPort + "/cgi-bin/admin/param?action=";
                // Network values are set straight on the device before the camera connects: a
                // fixed mask, router and first DNS server, an empty second DNS server, boot
                // protocol none and automatic DNS off.
                web.DownloadString(param + "update&General.Network.eth0.SubnetMask=255.0.0.0&General.Network.eth0.DefaultRouter=127.0.0.1"
                    + "&General.Network.eth0.DNSServer1=127.0.0.1&General.Network.eth0.DNSServer2=&General.Network.eth0.BootProto=none&General.Network.eth0.DNSAuto=off");
                var cam = new Peldatro.NSeries.Camera("N35110") { conString = standIn.ConString() };
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    var options = cam.GetNetworkConfig();
                    options.DDNSRegname = "rec+cam";
                    options.DDNSPass = "p&ss w#rd";
                    options.PPPOELogin = "dial+in";
                    options.PPPOEPwd = "a&b=c";
                    // the stand-in has no reboot, which the set asks for last
                    try { cam.SetNetworkConfig(options); } catch (Peldatro.Camera.CameraRebootException) { }
                    // The list is read after the set even when the set ended with
                    // CameraRebootException.
                    string list = web.DownloadString(param + "list&group=General.Network");
                    Assert.Contains("root.General.Network.DDNS.UserName=rec+cam\r\n", list);
                    Assert.Contains("root.General.Network.DDNS.Password=p&ss w#rd\r\n", list);
                    Assert.Contains("root.General.Network.PPPoE.UserID=dial+in\r\n", list);
                    Assert.Contains("root.General.Network.PPPoE.Password=a&b=c\r\n", list);
                }
                finally { cam.Disconnect(); }
            }
        }

        // A camera whose network parameters hold no boot protocol still gives its Ethernet and Wi-Fi settings
        [Fact]
        public void NetworkSettingsAreReadWithoutBootProtocol()
        {
            using (var standIn = new SeriesStandIn("N", "N120"))
            {
                var cam = new Peldatro.NSeries.Camera("N120") { conString = standIn.ConString() };
                // Neither setting needs Connect first; both are read through the camera's Network
                // object from the connection string alone.
                Assert.Equal("127.0.0.1", cam.Network.EthernetSettings.Get().IPAddress);
                Assert.NotNull(cam.Network.WiFiSettings.Get());
            }
        }

        // A connection stored with an empty profile key still gets the camera's profiles
        [Fact]
        public void ProfilesAreReadForEmptyProfileKey()
        {
            using (var standIn = new SeriesStandIn("N"))
            {
                var cam = new Peldatro.NSeries.Camera("N35110") { conString = standIn.ConString() };
                // The key is empty rather than null.
                cam.conString.ProfileKey = "";
                cam.RefreshAvailableProfiles();
                Assert.NotEmpty(cam.Profiles);
            }
        }

        [Fact]
        public void ConnectRefusesModelOutsideWhitelist()
        {
            // The device reports X9999 while the camera is built for N5010.
            using (var standIn = new SeriesStandIn("N", "X9999"))
            {
                var cam = new Peldatro.NSeries.Camera("N5010") { conString = standIn.ConString() };
                var ex = Assert.ThrowsAny<Exception>(() => cam.Connect(cam.conString));
                // Connect throws, and the refusal itself is the inner
                // UnknownManufacturerException.
                Assert.IsType<UnknownManufacturerException>(ex.InnerException);
                // The failed connect must leave the status anything but Connected.
                Assert.NotEqual(ConStatus.Connected, cam.status);
            }
        }
    }
}
