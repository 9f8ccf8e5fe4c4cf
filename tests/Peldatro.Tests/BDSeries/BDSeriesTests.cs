/*
 * Runs the BD camera plug-in end to end against a SeriesStandIn device on loopback. It covers UDP
 * search, probing and connecting over param.cgi, RTSP video, and the TCP detector feed for motion
 * and input alarms. It also covers PTZ command queuing, washer, FTP, event, mail, UPnP and
 * template settings, frame-rate and resolution limits, and fisheye dewarping. Most tests seed
 * parameters through Params(standIn).Parameters before Connect, so the camera reads them while
 * connecting, then assert on the device's parameter store or on the request log that Requests
 * filters. Static state changed by a test (BDSeriesConstant, ApplicationEnviroment.SettingsPath,
 * AppEvents handlers) is put back in finally, because every test in the process shares it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.AudioVideoFormats;
using Peldatro.BDSeries;
using Peldatro.Camera;
using Peldatro.CameraStream;
using VideoSource;
using SeriesCamera;
using Xunit;

namespace Peldatro.Tests.BDSeries
{
    /// <summary>
    /// Each test builds its own SeriesStandIn or sockets, so tests share only the static settings
    /// they restore themselves.
    /// </summary>
    public class BDSeriesTests
    {
        // the prefix of every BD search datagram, taken from the finder's request as is
        private static readonly byte[] Header = { 0xBB, 0x86, 0x91, 0x9E, 0xBC, 0x90, 0x93, 0x90, 0x8D, 0xD3 };

        /// <summary>
        /// Binding to port 0 lets the OS pick an unused loopback UDP port. The client is disposed
        /// on return, so the port is unbound again when the test binds it itself.
        /// </summary>
        private static int FreeUdpPort()
        {
            using (var u = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) return ((IPEndPoint)u.Client.LocalEndPoint).Port;
        }

        /// <summary>
        /// Builds a search reply in the form the finder reads. Each ASCII byte of the CSV is XORed
        /// with 0xFF and appended to Header, and the whole is Base64-encoded and sent as ASCII
        /// text. For example, the character '0' (0x30) becomes 0xCF before encoding.
        /// </summary>
        private static byte[] Reply(string csv)
        {
            // XOR with 0xFF is its own inverse, so the same operation turns the request body back
            // into text further down.
            byte[] body = Encoding.ASCII.GetBytes(csv).Select(b => (byte)(b ^ 0xFF)).ToArray();
            return Encoding.ASCII.GetBytes(Convert.ToBase64String(Header.Concat(body).ToArray()));
        }

        [Fact]
        public void SearchReplyFromCameraBecomesCameraInfo()
        {
            int sendPort = FreeUdpPort(), receivePort = FreeUdpPort();
            // These BDSeriesConstant fields are static, so their values are saved here and
            // restored in finally even when an assertion fails.
            string oldAddress = BDSeriesConstant.broadCastAddress;
            int oldSend = BDSeriesConstant.sendPort, oldReceive = BDSeriesConstant.receivePort;
            BDSeriesConstant.broadCastAddress = "127.0.0.1";
            BDSeriesConstant.sendPort = sendPort;
            BDSeriesConstant.receivePort = receivePort;
            byte[] request = null;
            // This socket sits on the finder's send port. It receives the search request and
            // answers on receivePort, where the finder listens.
            using (var camera = new UdpClient(new IPEndPoint(IPAddress.Loopback, sendPort)))
            {
                // The responder runs on its own task because Receive blocks until the finder's
                // request arrives, and that only happens inside SyncFind below.
                var answer = Task.Run(() =>
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    request = camera.Receive(ref from);
                    // The fields are comma separated: index 1 is the model, 3 the device name, 4
                    // the IP, 5 the port, 6 the netmask and 9 the MAC, and the assertions below
                    // check each of these.
                    byte[] reply = Reply("01,BD4780,IPCAM,gate-cam,127.0.0.1,8080,255.0.0.0,127.0.0.254,127.0.0.53,00:1A:2B:3C:4D:5E,0,x;bw20211220NX,1,");
                    camera.Send(reply, reply.Length, new IPEndPoint(IPAddress.Loopback, receivePort));
                });
                try
                {
                    // HostAddress limits the finder to the loopback interface, where both sockets
                    // live.
                    var finder = new CameraFinder { HostAddress = new[] { IPAddress.Loopback } };
                    List<CameraInfo> found = finder.SyncFind(1500);

                    // Waiting for the task makes sure request has been assigned before it is
                    // decoded. False means no search arrived within two seconds.
                    Assert.True(answer.Wait(2000));
                    // The request is decoded in the reverse order of Reply: the Base64 text
                    // becomes bytes, the Header prefix is compared, then the first seven body
                    // bytes are XORed back and must read "00,????".
                    byte[] decoded = Convert.FromBase64String(Encoding.ASCII.GetString(request));
                    Assert.Equal(Header, decoded.Take(Header.Length).ToArray());
                    Assert.Equal("00,????", Encoding.ASCII.GetString(decoded.Skip(Header.Length).Take(7).Select(b => (byte)(b ^ 0xFF)).ToArray()));

                    // Assert.Single also proves the finder reported the one reply only once.
                    CameraInfo info = Assert.Single(found);
                    Assert.Equal("BD4780", info.ModelName);
                    Assert.Equal("gate-cam", info.UniqueDeviceName);
                    Assert.Equal("127.0.0.1", info.IPAddress);
                    Assert.Equal(8080, info.Port);
                    Assert.Equal("255.0.0.0", info.Netmask);
                    Assert.Equal("00:1A:2B:3C:4D:5E", info.MACAddress);
                }
                finally
                {
                    BDSeriesConstant.broadCastAddress = oldAddress;
                    BDSeriesConstant.sendPort = oldSend;
                    BDSeriesConstant.receivePort = oldReceive;
                }
            }
        }

        /// <summary>
        /// The device behind SeriesStandIn is a BDCamera whose Parameters store holds what
        /// param.cgi lists and writes. Tests seed it before Connect and read it back after a save.
        /// </summary>
        private static BDCamera Params(SeriesStandIn standIn) => (BDCamera)standIn.Device;

        // Peldatro.CamSearch IPRangeSearcher.CreateDevice: the BD probe (param.cgi Brand.ProdShortName) picks the BD plug-in, which connects
        [Fact]
        public void CreateDeviceProbesBDCameraThatConnects()
        {
            using (var standIn = new SeriesStandIn("BD"))
            {
                // CreateDevice gets only the connection string and has to choose the plug-in from
                // the probe answer, so the type check shows the BD probe matched.
                IAMCamera cam = Peldatro.CamSearch.IPRangeSearcher.CreateDevice(standIn.ConString());
                // The null-conditional Disconnect in finally keeps a null result from CreateDevice
                // from adding a NullReferenceException to the failed type assertion.
                try
                {
                    Assert.IsType<Peldatro.BDSeries.Camera>(cam);
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    Assert.Equal(ConStatus.Connected, cam.status);
                }
                finally { cam?.Disconnect(); }
            }
        }

        /// <summary>
        /// Seeds stream S0 as an H.264 stream at 1920x1080 and 4096, and stream S1 as a disabled
        /// MJPEG stream with Q factor 70. It then checks that Connect turns each S group into the
        /// profile of the same index.
        /// </summary>
        [Fact]
        public void ConnectParsesParamListIntoSettingsAndProfiles()
        {
            using (var standIn = new SeriesStandIn("BD"))
            {
                // These values must be written before Connect, which reads the parameter list
                // while connecting.
                var device = Params(standIn).Parameters;
                device.Set("root.Network.HostName", "gate-cam");
                device.Set("root.Image.I0.Appearance.Stream.S0.Resolution", "1920x1080");
                device.Set("root.Image.I0.Appearance.Stream.S0.Bitrate", "4096");
                // "no" must be read as off; Profiles[1].IsEnable is asserted false below.
                device.Set("root.Image.I0.Appearance.Stream.S1.Enabled", "no");
                device.Set("root.Image.I0.Appearance.Stream.S1.EncodeType", "mjpeg");
                device.Set("root.Image.I0.Appearance.Stream.S1.Qfactor", "70");
                var cam = new Peldatro.BDSeries.Camera("BD4780") { conString = standIn.ConString() };
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    Assert.Equal(ConStatus.Connected, cam.status);
                    Assert.Equal("BD4780", cam.CamModel);
                    // The firmware version suffix and the six-byte MacAddress both come from what
                    // the device reports while connecting. The MAC is parsed from its
                    // colon-separated hex form.
                    Assert.Equal("NX", cam.FirmwareVersion.Suffix);
                    Assert.Equal("gate-cam", cam.DeviceName);
                    Assert.Equal(new byte[] { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E }, cam.MacAddress);
                    // The port in NetworkSettings must equal the RTSP port the device was started
                    // with.
                    Assert.Equal(standIn.Device.Options.RtspPort, cam.NetworkSettings.Port);

                    var main = (BDProfileInfo)cam.Profiles[0];
                    Assert.True(main.IsEnable);
                    Assert.Equal(StreamFormat.H264, main.VideoFormat);
                    // The profile Uri is the RTSP path: "h264" for stream 0 and "mjpeg_2" for
                    // stream 1. The live video test expects DESCRIBE on /h264 for this reason.
                    Assert.Equal("h264", main.Uri);
                    Assert.Equal(1920, main.Resolution.Width);
                    Assert.Equal(1080, main.Resolution.Height);
                    // The frame rate, the 64 to 8192 bitrate range, key frame interval 32 and
                    // MaxFramerate 25 are not seeded here. They come from the device's own
                    // parameter list and options.
                    Assert.Equal(25f, main.FrameRate);
                    Assert.Equal(4096, main.Bitrate);
                    Assert.Equal(64, main.MinBitrate);
                    Assert.Equal(8192, main.MaxBitrate);
                    Assert.Equal(32, main.VideoKeyFrameInterval);
                    Assert.Equal(25, main.MaxFramerate);

                    var second = (BDProfileInfo)cam.Profiles[1];
                    Assert.False(second.IsEnable);
                    Assert.Equal(StreamFormat.MJPEG, second.VideoFormat);
                    Assert.Equal("mjpeg_2", second.Uri);
                    // Width 640 is not seeded either; it is the device's own S1 resolution.
                    Assert.Equal(640, second.Resolution.Width);
                    Assert.Equal(70, second.MjpegQFactor);

                    // The request log shows Connect also reads the AudioSource.A0 group and the
                    // options list. If Connect skipped either call, the matching list would be
                    // empty.
                    Assert.NotEmpty(standIn.Requests("GET /cgi-bin/admin/param.cgi?action=list&group=AudioSource.A0"));
                    Assert.NotEmpty(standIn.Requests("GET /cgi-bin/admin/param.cgi?action=options"));
                }
                finally { cam.Disconnect(); }
            }
        }

        // The live video of the current profile comes over RTSP from its Uri; the started stream is the camera's stream state
        [Fact]
        public void LiveVideoOfProfileStartsTheCameraStream()
        {
            // The two events mark separate points: started is set when the camera reports
            // StreamState.Started, and frame when a video StreamFrame reaches FrameRecived.
            using (var standIn = new SeriesStandIn("BD"))
            using (var started = new ManualResetEventSlim())
            using (var frame = new ManualResetEventSlim())
            {
                var cam = new Peldatro.BDSeries.Camera("BD4780") { conString = standIn.ConString() };
                cam.StreamStateChanged += (sender, state) => { if (state == StreamState.Started) started.Set(); };
                cam.FrameRecived += (sender, data) => { if (data is StreamFrame f && f.IsVideo) frame.Set(); };
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    // GetVideoStream opens RTSP on the current profile's Uri, so the DESCRIBE
                    // asserted below names /h264 on the device's RTSP port.
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.GetVideoStream());
                    // The first video frame gets ten seconds to arrive. After that, the Started
                    // state is expected within one more second.
                    Assert.True(frame.Wait(10000));
                    Assert.True(started.Wait(1000));
                    Assert.NotEmpty(standIn.Requests("RTSP DESCRIBE rtsp://127.0.0.1:" + standIn.Device.Options.RtspPort + "/h264"));
                    // GetVideoPlayer must return a player while the stream runs. It is disposed at
                    // once because only its existence is checked.
                    var player = cam.GetVideoPlayer();
                    Assert.NotNull(player);
                    player.Dispose();
                }
                finally { cam.Disconnect(); }
            }
        }

        // The camera's motion feed on its detector port (TCP) raises the motion alarm over the detector's threshold; the
        // feed is opened when the alarm is asked for on a connected camera, as the event manager does
        [Fact]
        public void MotionFeedRaisesMotionAlarm()
        {
            using (var standIn = new SeriesStandIn("BD"))
            using (var raised = new ManualResetEventSlim())
            {
                var cam = new Peldatro.BDSeries.Camera("BD4780") { conString = standIn.ConString() };
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    // The handler is attached after Connect. The next line then waits until the
                    // detector's TCP connection shows up in the request log.
                    cam.MotionDetectorAlarm += (sender, args) => { if (args.IsAlarmOn) raised.Set(); };
                    Assert.True(SpinWait.SpinUntil(() => standIn.Requests("DETECTOR connected").Any(), 5000));
                    // Half a second without an alarm shows that an open feed alone raises nothing
                    // before the device reports motion.
                    Assert.False(raised.Wait(500));
                    // Execute switches the device's motion window 0 on. That report must travel
                    // over the detector feed and come out as an IsAlarmOn event.
                    standIn.Device.Execute("motion 0 on");
                    Assert.True(raised.Wait(10000));
                }
                finally { cam.Disconnect(); }
            }
        }

        // An input of the camera reaches the program's event log as a sensor alarm: Peldatro.CamManager's CamConnection takes the input
        // alarm of a connected camera whose model has one (IsSensorSupport)
        [Fact]
        public void InputAlarmReachesTheEventLog()
        {
            using (var standIn = new SeriesStandIn("BD"))
            using (var logged = new ManualResetEventSlim())
            {
                var cam = new Peldatro.BDSeries.Camera("BD4780") { conString = standIn.ConString() };
                // The check on e.Param == cam ignores events raised for any other camera on the
                // static AppEvents.
                Peldatro.ApplicationLog.AppEvent onEvent = e => { if (e.Param == cam && e.Name == EventName.CamSensorAlarmOn) logged.Set(); };
                // CamConnection is created before Connect and not kept. Only what it does with the
                // camera once the camera connects matters here.
                new Peldatro.CamManager.CamConnection(cam);
                // The handler is removed in finally, so the static event does not keep it past
                // this test.
                AppEvents.AppEventOccur += onEvent;
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    // The input alarm also comes over the detector feed, so the feed must be
                    // connected before the input is switched on.
                    Assert.True(SpinWait.SpinUntil(() => standIn.Requests("DETECTOR connected").Any(), 5000));
                    standIn.Device.Execute("input 0 on");
                    Assert.True(logged.Wait(10000));
                }
                finally
                {
                    AppEvents.AppEventOccur -= onEvent;
                    cam.Disconnect();
                }
            }
        }

        // The camera ends the detector feed (reboot, network restart): the listener connects again
        [Fact]
        public void DetectorFeedIsReopenedAfterTheCameraClosesIt()
        {
            // The TcpListener takes the place of the camera's detector port; port 0 yields a free
            // port, which is read back from LocalEndpoint.
            var camera = new TcpListener(IPAddress.Loopback, 0);
            camera.Start();
            var conString = new ConString { ip = "127.0.0.1", port = 80, HttpPort = 80, login = "admin", password = "admin" };
            // The listener gets the detector port as its own argument, apart from the ports in the
            // connection string.
            var listener = new SharedAlarmListener(conString, (ushort)((IPEndPoint)camera.LocalEndpoint).Port, NetworkTimeoutAggregator.Default);
            listener.Start();
            try
            {
                // The first accept shows Start opened the feed. Closing the accepted client right
                // away ends the feed from the camera's side.
                Task<TcpClient> first = camera.AcceptTcpClientAsync();
                Assert.True(first.Wait(5000));
                first.Result.Close();

                // A second accept within ten seconds means the listener saw the close and
                // connected again by itself.
                Task<TcpClient> second = camera.AcceptTcpClientAsync();
                Assert.True(second.Wait(10000), "the listener did not connect again");
                second.Result.Close();
            }
            finally
            {
                // Both are stopped even when an accept times out, so neither keeps its port after
                // the test.
                listener.Stop();
                camera.Stop();
            }
        }

        // Zoom released, then a pan pressed before the queue is sent: the zoom stop still reaches the camera
        [Fact]
        public void ZoomStopIsSentWhenAPanFollowsAtOnce()
        {
            using (var standIn = new SeriesStandIn("BD"))
            {
                // The camera is never connected here. The requests asserted below show the PTZ
                // commands reach the device anyway.
                var cam = new Peldatro.BDSeries.Camera("BD4780") { conString = standIn.ConString() };
                var ptz = new Peldatro.BDSeries.PTZ(cam, true, true, true, false);
                try
                {
                    // Up(5) is pan 0, tilt 5. Waiting for it to arrive starts the minimum command
                    // time that the next three commands fall into.
                    ptz.Up(5);
                    Assert.True(SpinWait.SpinUntil(() => standIn.Requests("ptz.cgi?continuouspantiltmove=0,5").Any(), 5000));
                    // the next command waits out the minimum command time: the stop and the pan are queued meanwhile
                    ptz.ZoomPlus();
                    // ZoomPlus, StopZoom and Left all land in the queue during that wait. If the
                    // later pan replaced everything queued, the zoom started by ZoomPlus would
                    // never be stopped.
                    ptz.StopZoom();
                    ptz.Left(5);
                    Assert.True(SpinWait.SpinUntil(() => standIn.Requests("ptz.cgi?continuouspantiltmove=-5,0").Any(), 5000));
                    // The zoom stop is checked only once the pan has been seen; by then the queued
                    // stop must have been sent too.
                    Assert.NotEmpty(standIn.Requests("ptz.cgi?continuouszoommove=0"));
                }
                finally { ptz.Dispose(); }
            }
        }

        /// <summary>A washer controller over a settings base of its own (Firebird embedded) and a camera connected to the stand-in.</summary>
        private static void WithWasher(Action<SeriesStandIn, Peldatro.BDSeries.Camera, PTZControllerB89X> test)
        {
            // A fresh folder under the temp path on each call gives each washer test its own
            // settings base. Washer options saved by one test can't be read by another.
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ptz-" + Guid.NewGuid().ToString("N"));
            // SettingsPath is static, so it is set before the controller is built and cleared
            // again in finally.
            Peldatro.ApplicationEnviroment.ApplicationEnviroment.SettingsPath = dir;
            using (var standIn = new SeriesStandIn("BD"))
            {
                var cam = new Peldatro.BDSeries.Camera("BD4780") { conString = standIn.ConString() };
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    // The controller is built only after Connect succeeds, around the connected
                    // camera, and is handed to the test body.
                    test(standIn, cam, new PTZControllerB89X(new PTZController(), cam));
                }
                finally
                {
                    // Disconnect comes before the folder is removed. A failed delete is ignored so
                    // that cleanup never hides the test's own result.
                    cam.Disconnect();
                    Peldatro.ApplicationEnviroment.ApplicationEnviroment.SettingsPath = null;
                    try { System.IO.Directory.Delete(dir, true); } catch { }
                }
            }
        }

        // Washer settings saved to the camera are read back from it: it lists its switch as "yes", as written
        [Fact]
        public void SavedWasherSettingsAreReadBackFromTheCamera()
        {
            WithWasher((standIn, cam, washer) =>
            {
                // The camera keeps whole seconds, so the 2000, 3000 and 2000 ms values survive the
                // round trip unchanged. The other arguments are not read back.
                washer.CreateNewWasherOptions(cam, 1, 2000, 3000, 1, 0, 2000, 5000);
                // A non-null result holding the written numbers shows the values went to the
                // device and came back.
                WasherConfiguration read = washer.GetWasherConfiguration(cam);
                Assert.NotNull(read);
                Assert.Equal((2000, 3000, 2000), (read.WasherDelay, read.WasherDuration, read.BrushDelay));
            });
        }

        // New washer settings with the default values: the camera (whole seconds) gets what is stored
        [Fact]
        public void DefaultWasherSettingsReachTheCameraAsStored()
        {
            WithWasher((standIn, cam, washer) =>
            {
                // With no values given, CreateNewWasherOptions uses its defaults and writes them
                // to the camera.
                WasherConfiguration created = washer.CreateNewWasherOptions(cam);
                var device = Params(standIn).Parameters;
                // The device holds seconds and the configuration holds milliseconds, so "000" is
                // appended before the texts are compared: a stored 2000 must appear on the device
                // as "2".
                Assert.Equal(created.WasherDelay.ToString(), device["root.Washer.WasherOnDelay"] + "000");
                Assert.Equal(created.WasherDuration.ToString(), device["root.Washer.WashingDuration"] + "000");
                Assert.Equal(created.BrushDelay.ToString(), device["root.Washer.WiperOnDelay"] + "000");
            });
        }

        // BD4330RH on NTSC: two enabled streams leave no fewer MJPEG sizes than three do
        [Fact]
        public void TwoStreamMjpegSizesOfBD4330RHIncludeTheThreeStreamOnes()
        {
            // Builds the MJPEG resolution set for a stream list. The video options get the model,
            // firmware and NTSC, and the "mjpeg" entry of GetAvailibleResolution is split on
            // commas into a set.
            Func<string, HashSet<string>> mjpeg = streams => new HashSet<string>(new BDSeriesVideoOptions
            {
                ResolutionParam = new CameraSettingParam(streams, "mjpeg,h264"), CamModel = "BD4330RH", FwVersion = "bw20120101", TVSystem = TVSystem.NTSC
            }.GetAvailibleResolution()["mjpeg"].Split(','));
            // Assert.Subset checks that its second set lies inside the first. Every size allowed
            // with three streams on must also be allowed when the third stream is "disable".
            Assert.Subset(mjpeg("640x480,1280x720,disable"), mjpeg("640x480,1280x720,352x288"));
        }

        // Switching off the first stream, an MJPEG one, while the last stream stays on
        [Fact]
        public void FirstMjpegProfileCanBeSwitchedOff()
        {
            // Profile 0 is MJPEG and on, profile 1 is H.264 and off, and profile 2 is H.264 and
            // on. Switching off profile 0 therefore leaves only the last stream enabled.
            var profiles = new BDDeviceProfiles(new ConString(), 1, 2);
            for (int i = 0; i < 3; i++)
                profiles.Add(new BDProfileInfo(i, ProfileManagement.HtmlProfiles) { VideoFormat = i == 0 ? StreamFormat.MJPEG : StreamFormat.H264, IsEnable = i != 1 });
            // EditingProfiles is the list that is changed and then validated.
            VideoProfileInfo first = profiles.EditingProfiles[0];
            first.IsEnable = false;
            // Validation must accept the change and leave the flag false, rather than turning the
            // profile back on.
            Assert.True(profiles.ValidateProfilesSwitching(first));
            Assert.False(first.IsEnable);
        }

        [Fact]
        public void FiveMegapixelStreamIsHeldToTheEncoderCapacity()
        {
            using (var standIn = new SeriesStandIn("BD"))
            {
                var device = Params(standIn).Parameters;
                // 2592x1944 takes 19683 units a frame of the 405000 a PAL encoder of these firmwares has: 20 frames/s
                device.Set("root.Image.I0.Appearance.Stream.S0.Resolution", "2592x1944");
                // The frame rate is set right at the limit. MaxFramerate must come out as 20:
                // 405000 / 19683 is about 20.58, with the fraction dropped.
                device.Set("root.Image.I0.Appearance.Stream.S0.Framerate", "20");
                var cam = new Peldatro.BDSeries.Camera("BD4780") { conString = standIn.ConString() };
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    var main = (BDProfileInfo)cam.Profiles[0];
                    Assert.Equal(2592, main.Resolution.Width);
                    Assert.Equal(20, main.MaxFramerate);
                }
                finally { cam.Disconnect(); }
            }
        }

        /// <summary>A 640x360 ceiling fisheye picture (circle of 360 px, equidistant: 90 px per 45 degrees off the
        /// axis): green at the centre, red 45 degrees off the axis towards pan 0 (+x), blue elsewhere; as JPEG.</summary>
        private static byte[] FisheyeJpeg()
        {
            // The circle is centred at (320, 180), so its 360 px diameter fills the full height.
            // The green disc has radius 40, and the red spot has radius 30, centred at x = 410, 90
            // px right of the centre.
            using (var bmp = new System.Drawing.Bitmap(640, 360))
            {
                for (int y = 0; y < 360; y++)
                    for (int x = 0; x < 640; x++)
                    {
                        // A pixel within 40 px of the centre is green. Otherwise, a pixel within
                        // 30 px of (410, 180) is red. Every other pixel is blue, including the
                        // corners outside the circle.
                        double toCentre = Math.Sqrt((x - 320) * (x - 320) + (y - 180) * (y - 180));
                        double toRed = Math.Sqrt((x - 410) * (x - 410) + (y - 180) * (y - 180));
                        bmp.SetPixel(x, y, toCentre < 40 ? System.Drawing.Color.Lime : toRed < 30 ? System.Drawing.Color.Red : System.Drawing.Color.Blue);
                    }
                using (var ms = new System.IO.MemoryStream())
                {
                    // JPEG shifts colours slightly, which is why the colour checks use bounds of
                    // 200 and 60 rather than exact values.
                    bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                    return ms.ToArray();
                }
            }
        }

        [Fact]
        public void EptzDewarperTurnsFisheyeFrameIntoTheViewPanAndTiltPointAt()
        {
            // The second argument makes the device model BD3670FL, the same model the camera is
            // created with below.
            using (var standIn = new SeriesStandIn("BD", "BD3670FL"))
            {
                var device = Params(standIn).Parameters;
                // S0 at 640x360 MJPEG and a 360 px equidistant ceiling view match what FisheyeJpeg
                // draws, so each pan and tilt maps onto a known pixel.
                device.Set("root.Image.I0.Appearance.Stream.S0.Resolution", "640x360");
                device.Set("root.Image.I0.Appearance.Stream.S0.EncodeType", "mjpeg");
                device.Set("root.Fisheye.F0.Location", "ceiling");
                device.Set("root.Fisheye.F0.Projection", "equidistant");
                device.Set("root.Fisheye.F0.View.V0.Diameter", "360");
                var cam = new Peldatro.BDSeries.Camera("BD3670FL") { conString = standIn.ConString() };
                // The dewarper exists before Connect; IsInitialized is checked only after Connect.
                EptzDewarper dewarper = cam.EPTZDewarper;
                Assert.NotNull(dewarper);
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    Assert.True(dewarper.IsInitialized);

                    var centre = new byte[4];
                    var width = 0;
                    var ready = new AutoResetEvent(false);
                    // The handler records the output width and copies the 4 bytes of the middle
                    // pixel. For a 640x360 frame that is (180 * 640 + 320) * 4 = 462080 bytes into
                    // the buffer.
                    dewarper.FrameReady += frame =>
                    {
                        var core = (Peldatro.Player.CoreFrame)frame;
                        width = core.FrameResolution.Width;
                        int offset = (core.FrameResolution.Height / 2 * width + width / 2) * 4;
                        Marshal.Copy(core.ContentPtr + offset, centre, 0, 4);
                        ready.Set();
                    };
                    dewarper.InitializeObject(cam.conString, cam.StreamInfo);
                    dewarper.EPTZOn = true;
                    byte[] jpeg = FisheyeJpeg();
                    // Feeds the same JPEG up to 20 times, waiting up to 500 ms each time, and
                    // returns a copy of the centre bytes for the first frame that arrives. The
                    // copy matters because the handler overwrites centre on every frame. Twenty
                    // misses, ten seconds in all, throw.
                    Func<byte[]> dewarp = () =>
                    {
                        for (int i = 0; i < 20; i++)
                        {
                            dewarper.AddFrameToDecodeQueue(new StreamFrame(jpeg, jpeg.Length, FrameType.VideoI, DateTime.Now) { VideoFormat = StreamFormat.MJPEG });
                            if (ready.WaitOne(500))
                                return (byte[])centre.Clone();
                        }
                        throw new TimeoutException("no dewarped frame");
                    };

                    // pan 0, tilt 0: straight along the axis, the centre of the circle (BGRA)
                    byte[] home = dewarp();
                    Assert.Equal(640, width);
                    Assert.True(home[1] > 200 && home[0] < 60 && home[2] < 60, "green expected: " + string.Join(",", home));

                    // tilt 45 towards pan 0: the red spot 90 px right of the centre
                    dewarper.Tilt = 45;
                    // Reset drops a signal left by a frame of the earlier view, so dewarp waits
                    // for a frame made after the change.
                    ready.Reset();
                    // At tilt 45, the view centre moves 45 degrees off the axis toward pan 0. At
                    // 90 px per 45 degrees that lands on x = 410, the red spot.
                    byte[] tilted = dewarp();
                    Assert.True(tilted[2] > 200 && tilted[0] < 60 && tilted[1] < 60, "red expected: " + string.Join(",", tilted));

                    // pan 180: the other side of the circle is blue
                    dewarper.Pan = 180;
                    ready.Reset();
                    // Pan 180 keeps tilt 45 but turns to the opposite side, x = 230, which is
                    // blue.
                    byte[] opposite = dewarp();
                    Assert.True(opposite[0] > 200 && opposite[1] < 60 && opposite[2] < 60, "blue expected: " + string.Join(",", opposite));
                }
                finally
                {
                    // ClearEPTZFields runs before Disconnect, including when an assertion fails.
                    dewarper.ClearEPTZFields();
                    cam.Disconnect();
                }
            }
        }

        // Saving the FTP options names the upload server the config read gives: 0 is the primary server F0, 1 the secondary F1
        [Fact]
        public void FtpSaveKeepsTheChosenUploadServer()
        {
            using (var standIn = new SeriesStandIn("BD"))
            {
                var cam = new Peldatro.BDSeries.Camera("BD4780") { conString = standIn.ConString() };
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    // InputServer 0 and MotionServer 1 pick F0 and F1. The asserted keys show E0
                    // is the input event and E1 the motion event, and actions A1 and A3 of each
                    // both name the server.
                    cam.SetFTPConfig(new FtpOptions { InputAlarm = true, InputServer = 0, MotionAlarm = true, MotionServer = 1 });
                    var device = Params(standIn).Parameters;
                    Assert.Equal("F0", device["root.Event.E0.Actions.A1.Server"]);
                    Assert.Equal("F0", device["root.Event.E0.Actions.A3.Server"]);
                    Assert.Equal("F1", device["root.Event.E1.Actions.A1.Server"]);
                    Assert.Equal("F1", device["root.Event.E1.Actions.A3.Server"]);
                }
                finally { cam.Disconnect(); }
            }
        }

        // A BD75-5 (four inputs) saves the pre-record times of its inputs with the event settings
        [Fact]
        public void EventSaveOfBD75_5SendsThePreRecordTimes()
        {
            using (var standIn = new SeriesStandIn("BD"))
            {
                // SetEventConfig is called without Connect, and the device still receives the
                // values.
                var cam = new Peldatro.BDSeries.Camera(Peldatro.BDSeries.Camera.BD75_5) { conString = standIn.ConString() };
                Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.SetEventConfig(new EventIOptions { InputRecordPreTime = 2, InputRecordPreTime2 = 3 }));
                var device = Params(standIn).Parameters;
                // InputRecordPreTime goes to event E0 and InputRecordPreTime2 to event E3, both on
                // action A6.
                Assert.Equal("2", device["root.Event.E0.Actions.A6.PreTime"]);
                Assert.Equal("3", device["root.Event.E3.Actions.A6.PreTime"]);
            }
        }

        // A template's mail settings alone: the mail action of the camera takes them
        [Fact]
        public void TemplateMailBestEffortReachesTheMailAction()
        {
            using (var standIn = new SeriesStandIn("BD"))
            {
                // the mail settings a camera lists, which the stand-in lacks
                var device = Params(standIn).Parameters;
                // Each SMTP key is set as written and again through Replace('1','2'). For example,
                // MailServer1Port becomes MailServer2Port and Authentication.A1.UserName becomes
                // Authentication.A2.UserName. FromEmail has no '1', so it is simply set twice.
                foreach (string key in new[] { "FromEmail", "MailServer1", "MailServer1Port", "MailServer1.EmailTo", "Authentication.A1.UserName", "Authentication.A1.Password" })
                {
                    device.Set("root.SMTP." + key, "1");
                    device.Set("root.SMTP." + key.Replace('1', '2'), "1");
                }
                // Event E1's mail actions A2 and A4 are seeded too, each with "1".
                foreach (string key in new[] { "A2.Enabled", "A4.Enabled", "A2.EmailTo", "A4.EmailTo", "A4.IncludeBestEffort", "A4.PreFrame", "A4.PostFrame", "A4.BestEffortDuration", "A4.BestEffortInterval" })
                    device.Set("root.Event.E1.Actions." + key, "1");
                var cam = new Peldatro.BDSeries.Camera("BD4780") { conString = standIn.ConString() };
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    // The template holds only MailInputBestEffort, checked, and LoadTemplate must
                    // apply it without any other mail entry.
                    var template = new List<SettingsItemDescription> { new SettingsItemDescription { name = "MailInputBestEffort", Check = true } };
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.LoadTemplate(template));
                    // The flag is written to action A4 of event E0, the input event, as "yes".
                    Assert.Equal("yes", device["root.Event.E0.Actions.A4.IncludeBestEffort"]);
                }
                finally { cam.Disconnect(); }
            }
        }

        // The frame rates the settings template offers for the frame skips (GetTemplate's MJPEG list) are the camera's
        // maximum, 25 here, divided by each skip: the settings that connecting read, as the video settings form gets them
        [Fact]
        public void FrameRateOfFrameSkipComesFromTheCameraMaximum()
        {
            using (var standIn = new SeriesStandIn("BD"))
            {
                // the time settings a camera lists, which the stand-in lacks
                var device = Params(standIn).Parameters;
                device.Set("root.Time.SynSource", "NTP");
                device.Set("root.Time.TimeZone", "GMT+03");
                device.Set("root.Time.NTP.Server", "127.0.0.1");
                device.Set("root.Time.NTP.Update", "1");
                var cam = new Peldatro.BDSeries.Camera("BD4780") { conString = standIn.ConString() };
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    // TryGetForm must return a BDSettingsContainer; otherwise invoking the private
                    // method on it below throws.
                    Assert.True(cam.TryGetForm(SettingsCategory.VideoOptions, out ISettingsChangedNotifier form));
                    // GetFrameRateBySkipFrame is private, so it is looked up by reflection with
                    // instance and non-public flags. If it is renamed, rate becomes null and the
                    // test fails.
                    var rate = typeof(BDSettingsContainer).GetMethod("GetFrameRateBySkipFrame", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                    // With a maximum of 25, skips 0, 1 and 2 must give 25, 5 and 2.5, which is 25
                    // divided by 1, 5 and 10.
                    Assert.Equal(new[] { 25f, 5f, 2.5f }, new[] { 0, 1, 2 }.Select(skip => (float)rate.Invoke(form, new object[] { skip, cam.CamModel })).ToArray());
                }
                finally { cam.Disconnect(); }
            }
        }

        // A name typed by the user reaches the camera whole, spaces and ampersand included
        [Fact]
        public void UPnPFriendlyNameReachesTheCameraWhole()
        {
            using (var standIn = new SeriesStandIn("BD"))
            {
                var cam = new Peldatro.BDSeries.Camera("BD4780") { conString = standIn.ConString() };
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(cam.conString));
                    // Unescaped, the spaces and ampersand would split or change a query value.
                    // Reading the exact text back from the device shows it arrived whole.
                    cam.SetUPNPConfig(new UPNPOptions { FriendlyName = "Gate & Yard", UPNPOn = true });
                    var device = Params(standIn).Parameters;
                    Assert.Equal("Gate & Yard", device["root.Network.UPnP.FriendlyName"]);
                    // UPNPOn true is written as "yes".
                    Assert.Equal("yes", device["root.Network.UPnP.Enabled"]);
                }
                finally { cam.Disconnect(); }
            }
        }

        [Fact]
        public void ConnectRefusesForeignBrand()
        {
            using (var standIn = new SeriesStandIn("BD"))
            {
                // Changing only Brand.WebURL is enough for Connect to reject the device.
                Params(standIn).Parameters.Set("root.Brand.WebURL", "www.example.org");
                var cam = new Peldatro.BDSeries.Camera("BD4780") { conString = standIn.ConString() };
                // Connect throws a wrapping exception, and UnknownManufacturerException is its
                // inner exception.
                var ex = Assert.ThrowsAny<Exception>(() => cam.Connect(cam.conString));
                Assert.IsType<UnknownManufacturerException>(ex.InnerException);
                // After the refusal, the status must not be Connected.
                Assert.NotEqual(ConStatus.Connected, cam.status);
            }
        }
    }
}
