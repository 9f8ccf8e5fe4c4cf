/*
 * Runs the SV camera plug-in against a SeriesStandIn device reached through its connection string.
 * The tests cover device creation by search and by factory, what Connect reads, RTSP and RTP/UDP
 * video, date-time settings, factory reset, two-way talk, motion alarms and multicast discovery.
 * Most tests build the camera with Factory(), call Connect, and disconnect in finally. Results are
 * checked on the camera object and in the request log that standIn.Requests filters. Microphone
 * feeds PCM frames into the talk path and records the format the camera asks for. The finder test
 * has no SeriesStandIn and answers the multicast search itself over a UDP socket.
 */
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
using SeriesCamera;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.SVSeries
{
    /// <summary>Microphone of the test: 16-bit PCM, 8 kHz mono, as a sound card gives it.</summary>
    internal sealed class Microphone : Peldatro.Camera.TalkHandler.IFrameProviderFactory, Peldatro.Camera.TalkHandler.IFrameProvider
    {
        /// <summary>
        /// Set by CreateFrameProvider to the parameters the camera requests, so a test can check
        /// which audio format the talk path wants.
        /// </summary>
        public Peldatro.CameraStream.AudioVideoStreamParameters Asked;
        /// <summary>
        /// Format attached to every frame Speak raises: 16-bit, 8000 Hz, one channel, so a 640-byte
        /// frame holds 320 samples, or 40 ms.
        /// </summary>
        private readonly Peldatro.CameraStream.AudioVideoStreamParameters pcm = new Peldatro.CameraStream.AudioVideoStreamParameters
        { audioFormat = Peldatro.AudioVideoFormats.StreamFormat.PCM, audioChannels = 1, audioSamplesPerSec = 8000, audioBitsPerSample = 16 };
        public event EventHandler<Peldatro.Camera.TalkHandler.FrameProvidedArgs> FrameProvided;

        /// <summary>
        /// Returns itself as the provider, so the camera subscribes to this object's FrameProvided
        /// and later Speak calls reach it; the frame length and notify positions are ignored.
        /// </summary>
        public Peldatro.Camera.TalkHandler.IFrameProvider CreateFrameProvider(Peldatro.CameraStream.AudioVideoStreamParameters streamParams, int preferredFrameLength, int bufferNotifyPositions)
        {
            Asked = streamParams;
            return this;
        }

        /// <summary>
        /// Raises raw PCM whatever format was asked, so any conversion to the asked format is done
        /// by the camera.
        /// </summary>
        public void Speak(byte[] frame) => FrameProvided?.Invoke(this, new Peldatro.Camera.TalkHandler.FrameProvidedArgs(frame, pcm));

        public void Dispose() { }
    }

    public class SVSeriesTests
    {
        /// <summary>
        /// The only creator registered is the SV one, so each test goes straight to the SV plug-in
        /// rather than through the searcher's probing.
        /// </summary>
        private static IDeviceFactory Factory() =>
            new DeviceFactory(new Dictionary<CamType, IDeviceCreator> { { CamType.Peldatro_SV_SERIES, new SVSeriesDeviceCreator() } });

        // Peldatro.CamSearch IPRangeSearcher.CreateDevice: the SV probe (viewer.cgi get.Model names the vendor) picks the SV plug-in, which connects
        [Fact]
        public void CreateDeviceProbesSVCameraThatConnects()
        {
            using (var standIn = new SeriesStandIn("SV"))
            {
                // Goes through the searcher instead of Factory(), so the camera type is chosen
                // from the probe reply.
                IAMCamera cam = Peldatro.CamSearch.IPRangeSearcher.CreateDevice(standIn.ConString());
                try
                {
                    // IsType checks the exact type, not a base class.
                    Assert.IsType<Peldatro.SVSeries.Camera>(cam);
                    // Connects with the connection string the searcher stored on the camera, which
                    // shows the string was kept.
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    Assert.Equal(ConStatus.Connected, cam.status);
                }
                finally { cam?.Disconnect(); }
            }
        }

        [Fact]
        public void FactoryCreatesCameraFromSystemInformation()
        {
            using (var standIn = new SeriesStandIn("SV", name: "Gate"))
            {
                // There is no Connect call here, so CreateDevice itself must already fill in the
                // model, name and firmware.
                var cam = Assert.IsType<Peldatro.SVSeries.Camera>(Factory().CreateDevice(standIn.ConString()));
                Assert.Equal("SV3216M", cam.CamModel);
                Assert.Equal("Gate", cam.DeviceName);
                Assert.Equal(51u, cam.SVFirmwareVersion.Platform);
                Assert.Equal(new SVSoftwareVersion(7, 76, 2), cam.SVFirmwareVersion.Software);
            }
        }

        [Fact]
        public void ConnectReadsRightsNetworkAndVideoProfiles()
        {
            using (var standIn = new SeriesStandIn("SV"))
            {
                ((SVCamera)standIn.Device).Settings("video.general").Set("media_profile_codec_1", "2");
                // Profile 1's codec was changed on the device before this creation; the
                // Profiles[1].VideoFormat check below reads that profile back.
                IAMCamera cam = Factory().CreateDevice(standIn.ConString());
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(standIn.ConString()));
                    Assert.Equal(ConStatus.Connected, cam.status);
                    Assert.Equal(UserSecurityLevelType.Administrator, cam.SecurityLevel);
                    Assert.Equal(new byte[] { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x62 }, cam.NetworkSettings.MACAddress);
                    Assert.Equal("255.0.0.0", cam.NetworkSettings.Mask);
                    Assert.Equal("127.0.0.254", cam.NetworkSettings.Gateway);
                    // The RTSP port the camera reports must equal the port the device serves on.
                    Assert.Equal(standIn.Device.Options.RtspPort, ((Peldatro.SVSeries.Camera)cam).GetRTSPConfig().RTSPPort);

                    // The width, height and bitrate are the device's own values; the test sets
                    // none of them.
                    var video = cam.GetVideoConfig();
                    Assert.Equal(1280, video.ResolutionWidth);
                    Assert.Equal(720, video.ResolutionHeight);
                    Assert.Equal(2048u, video.Bitrate);
                    // Profile 0's URI is the path that the live-video test below expects in its
                    // DESCRIBE request.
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
            using (var standIn = new SeriesStandIn("SV"))
            using (var frame = new System.Threading.ManualResetEventSlim())
            {
                IAMCamera cam = Factory().CreateDevice(standIn.ConString());
                // Only video StreamFrames set the event, so audio or other data cannot end the
                // wait.
                cam.FrameRecived += (sender, data) => { if (data is Peldatro.CameraStream.StreamFrame f && f.IsVideo) frame.Set(); };
                try
                {
                    cam.Connect(standIn.ConString());
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.GetVideoStream());
                    // Waits up to 10 s for the first video frame; a timeout returns false and
                    // fails the test.
                    Assert.True(frame.Wait(10000));
                    Assert.NotEmpty(standIn.Requests("RTSP DESCRIBE rtsp://127.0.0.1:" + standIn.Device.Options.RtspPort + "/main"));
                }
                finally
                {
                    cam.Disconnect();
                }
            }
        }

        // RTP over UDP, which the plug-in offers beside TCP: the client ports of SETUP, the device's server_port pair
        [Fact]
        public void LiveVideoIsReceivedOverRtpUdp()
        {
            using (var standIn = new SeriesStandIn("SV"))
            using (var frame = new System.Threading.ManualResetEventSlim())
            {
                IAMCamera cam = Factory().CreateDevice(standIn.ConString());
                cam.FrameRecived += (sender, data) => { if (data is Peldatro.CameraStream.StreamFrame f && f.IsVideo) frame.Set(); };
                try
                {
                    cam.Connect(standIn.ConString());
                    // Protocol is changed after Connect and before GetVideoStream, so the choice
                    // is read when the stream starts.
                    cam.Protocol = NET_PROTOCOL_TYPE.UDP;
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.GetVideoStream());
                    Assert.True(frame.Wait(10000));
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
            using (var standIn = new SeriesStandIn("SV"))
            {
                ((SVCamera)standIn.Device).Settings("system.datetime").Set("system_datetime_timezone_tz", "+3");
                // The time zone was set to +3 on the device just above, before creation, so
                // TimeZone must read three hours.
                IAMCamera cam = Factory().CreateDevice(standIn.ConString());
                try
                {
                    cam.Connect(standIn.ConString());
                    // TryGetForm returns the form as the notifier interface; the cast below to
                    // SVSettingsContainer reaches its DateTimeSettings.
                    Assert.True(cam.TryGetForm(SettingsCategory.DateTimeOptions, out ISettingsChangedNotifier form));
                    var dateTime = ((SVSettingsContainer)form).DateTimeSettings;
                    // Accepts any device time within one minute either side of this host's local
                    // clock.
                    Assert.InRange(dateTime.DeviceDateTime.Value, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
                    Assert.Equal(TimeSpan.FromHours(3), dateTime.TimeZone.Value);
                    // The sync mode, NTP server and interval are the device's own values; the test
                    // does not set them.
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
            using (var standIn = new SeriesStandIn("SV"))
            {
                IAMCamera cam = Factory().CreateDevice(standIn.ConString());
                cam.Connect(standIn.ConString());
                // saveNetworkSettings: true must send the maintenance loaddefault request, and
                // with waitForAvialability: false the camera is expected to be Disconnected right
                // after the call.
                cam.SetDefaultParameter(saveNetworkSettings: true, waitForAvialability: false);

                Assert.NotEmpty(standIn.Requests("GET /cgi-bin/admin/admin.cgi?action=loaddefault.system.maintenance"));
                Assert.Equal(ConStatus.Disconnected, cam.status);
            }
        }

        // SVSettingsContainer copies its date-time settings; options not yet read are copied too
        [Fact]
        public void DateTimeSettingsCopyBeforeEveryOptionWasRead()
        {
            // Built with no device and only a model name, so no option has been read from a camera
            // before Clone.
            var settings = new SVSeriesDateTimeSettings(null, "SV2012DM");
            settings.TimeZone.Value = TimeSpan.FromHours(3);

            // Clone must keep a value set by hand even though the other options were never read.
            var copy = (SVSeriesDateTimeSettings)settings.Clone();

            Assert.Equal(TimeSpan.FromHours(3), copy.TimeZone.Value);
        }

        // The settings of a camera model without audio are copied too
        [Fact]
        public void SettingsOfModelWithoutAudioCopy()
        {
            // The camera model has no audio, so the container's AudioSettings is null and Clone
            // must handle that.
            using (var standIn = new SeriesStandIn("SV", model: "SV2012RC"))
            {
                IAMCamera cam = Factory().CreateDevice(standIn.ConString());
                try
                {
                    cam.Connect(standIn.ConString());
                    Assert.True(cam.TryGetForm(SettingsCategory.VideoOptions, out ISettingsChangedNotifier form));

                    var copy = (SVSettingsContainer)((SVSettingsContainer)form).Clone();

                    Assert.Null(copy.AudioSettings);
                }
                finally
                {
                    cam.Disconnect();
                }
            }
        }

        [Fact]
        public void FirmwareFileMustBeMsfImageOfSvPlatform()
        {
            var cam = new Peldatro.SVSeries.Camera("SV2012DM");
            // The result depends on the file name: the MSFImage_ prefix with a leading 51 is
            // accepted, while a leading 71 or another prefix gives AnotherFirmwareFile.
            Assert.Equal(CheckFirmwareStates.OK, cam.CheckFirmwareModel("/tmp/MSFImage_51.7.58.76.2"));
            Assert.Equal(CheckFirmwareStates.AnotherFirmwareFile, cam.CheckFirmwareModel("/tmp/MSFImage_71.7.58.76.2"));
            Assert.Equal(CheckFirmwareStates.AnotherFirmwareFile, cam.CheckFirmwareModel("/tmp/firmware_51.7.58.76.2.bin"));
        }

        [Fact]
        public void TalkSendsG711OverAudioPut()
        {
            using (var standIn = new SeriesStandIn("SV"))
            {
                var device = (SVCamera)standIn.Device;
                IAMCamera cam = Factory().CreateDevice(standIn.ConString());
                var microphone = new Microphone();
                try
                {
                    cam.Connect(standIn.ConString());
                    // StartOutAudio returns 0 on success, and by then it has already asked
                    // Microphone for its stream.
                    Assert.Equal(0, cam.StartOutAudio(microphone));
                    Assert.Equal(Peldatro.AudioVideoFormats.StreamFormat.PCMU, microphone.Asked.audioFormat);
                    Assert.Equal(1, microphone.Asked.audioChannels);   // the talk stream is mono: a sound card captures no 0 channels
                    byte[] frame = new byte[640];   // 320 samples of silence
                    // Three 640-byte PCM frames of 320 samples each become 3 × 320 = 960 mu-law
                    // bytes, one byte per sample.
                    for (int i = 0; i < 3; i++)
                        microphone.Speak(frame);
                    // Polls every 100 ms for up to 50 rounds, about 5 s, until the device has
                    // received all 960 bytes.
                    for (int i = 0; i < 50 && device.TalkAudio.Length < 960; i++)
                        System.Threading.Thread.Sleep(100);

                    // the camera takes the talk only with the login and password in the Cookie
                    Assert.NotEmpty(standIn.Requests("HTTP PUT /cgi-bin/audio.fcgi"));
                    // No 401 is in the log, so the PUT was accepted without a rejected attempt.
                    Assert.Empty(standIn.Requests("HTTP 401 /cgi-bin/audio.fcgi"));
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
            using (var standIn = new SeriesStandIn("SV"))
            using (var raised = new System.Threading.ManualResetEventSlim())
            {
                IAMCamera cam = Factory().CreateDevice(standIn.ConString());
                cam.MotionDetectorAlarm += (sender, args) => { if (args.IsAlarmOn) raised.Set(); };
                try
                {
                    cam.Connect(standIn.ConString());
                    // The camera opens the notify stream by itself after Connect; the test waits
                    // up to 5 s for that request before triggering motion.
                    Assert.True(System.Threading.SpinWait.SpinUntil(() => standIn.Requests("GET /cgi-bin/notify.fcgi").Any(), 5000));
                    // No alarm may arrive in the first 500 ms, while no motion is being reported.
                    Assert.False(raised.Wait(500));
                    // Tells the device to report motion; the camera must turn this into
                    // MotionDetectorAlarm with IsAlarmOn.
                    standIn.Device.Execute("motion 0 on");
                    Assert.True(raised.Wait(10000));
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

            // First above throws if the host has no Ethernet adapter that is up with an IPv4
            // address, which fails the test before any socket opens. This UdpClient plays the
            // camera's side of the search.
            using (var device = new UdpClient())
            {
                // the camera listens on the search group and answers the sender with its XML and a 2-byte checksum
                device.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                // Listens on port 26360 on all addresses, which is where the finder's search
                // datagram must arrive.
                device.Client.Bind(new IPEndPoint(IPAddress.Any, 26360));
                // Joins the search group through hostIP's adapter, the same one the finder is told
                // to use below.
                device.JoinMulticastGroup(IPAddress.Parse("239.255.255.250"), hostIP);
                // Answers exactly one datagram in the background while FindAsync runs on this
                // thread.
                var answer = Task.Run(() =>
                {
                    IPEndPoint from = null;
                    byte[] request = device.Receive(ref from);
                    // Drops the trailing 2-byte checksum before searching the text.
                    string query = Encoding.ASCII.GetString(request, 0, request.Length - 2);
                    // A datagram without the expected Id prefix or search type gets no reply, and
                    // the finder then reports nothing.
                    if (!query.Contains("<Id>60a44cad9004-") || !query.Contains("<Types>search</Types>")) return;
                    string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Response><Types>search</Types><MAC>00:1A:2B:3C:4D:5F</MAC>" +
                                 "<IPv4Address>192.0.2.77</IPv4Address><Software>51.7.58.76.2</Software><HttpPort>8080</HttpPort>" +
                                 "<IPv4SubnetMask>255.255.255.0</IPv4SubnetMask><IPv4Gateway>192.0.2.1</IPv4Gateway><DNSIp>192.0.2.53</DNSIp>" +
                                 "<DeviceName>Gate</DeviceName><OemModel>SV2012DM</OemModel></Response>";
                    // The two '.' bytes fill the checksum slot, so the XML ends two bytes before
                    // the end of the datagram, as in the request.
                    byte[] reply = Encoding.UTF8.GetBytes(xml + "..");
                    // Replies from a new socket to the request's source endpoint, so the finder
                    // must accept a reply from a different port.
                    using (var sender = new UdpClient()) sender.Send(reply, reply.Length, from);
                });

                // LocalSearchAddresses limits the search to hostIP, which matches the group
                // membership above.
                var finder = new Peldatro.SVSeries.DeviceFinder { LocalSearchAddresses = new[] { hostIP } };
                // Single fails the test unless exactly one device was reported.
                var found = finder.FindAsync(1500).Result.Single();

                // The responder must have finished within 1 s after the finder returns.
                Assert.True(answer.Wait(1000));
                Assert.Equal(CamType.Peldatro_SV_SERIES, found.Series);
                Assert.Equal("SV2012DM", found.Model);
                Assert.Equal("Gate", found.Name);
                Assert.Equal("192.0.2.77", found.IPAddress);
                Assert.Equal(8080, found.WebPort);
                // The MAC text 00:1A:2B:3C:4D:5F must be parsed into six bytes.
                Assert.Equal(new byte[] { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5F }, found.MacAddress);
                Assert.Equal("255.255.255.0", found.Mask);
                // The firmware is reported as the Software text unchanged.
                Assert.Equal("51.7.58.76.2", found.FirmwareVersion);
            }
        }
    }
}
