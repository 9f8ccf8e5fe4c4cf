using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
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
        /// <summary>
        /// Builds the connection string from the recorder itself. Tests that expect a refused login
        /// pass another password, such as "wrong".
        /// </summary>
        private static ConString ConString(SeriesStandIn recorder, string password = "admin") => recorder.ConString(password: password);

        /// <summary>
        /// Opens channel 0 through NVRProvider.CreateNvr. The default model BDR24V is the one the
        /// recorder reports, and the camera name "NVR" comes back later as the start of ChannelName
        /// and as the template's CameraTitle.
        /// </summary>
        private static IAMNVR Channel(SeriesStandIn recorder, string model = "BDR24V") =>
            NVRProvider.CreateNvr(ConString(recorder), 0, new CameraNetworkSettings { CameraModel = model, CameraName = "NVR" });

        // Peldatro.CamSearch IPRangeSearcher.CreateDevice: the NVR probe (sys_info_get) picks the BDR plug-in's channel, which connects
        [Fact]
        public void CreateDeviceProbesRecorderChannelThatConnects()
        {
            using (var recorder = new SeriesStandIn("NVR"))
            {
                // CreateDevice gets only the connection string, so the device type it returns has
                // to come from probing the recorder.
                IAMCamera channel = Peldatro.CamSearch.IPRangeSearcher.CreateDevice(ConString(recorder));
                try
                {
                    Assert.Equal("Peldatro.BDRSeries.Device", channel.GetType().FullName);
                    // The channel connects with the connection string it already holds, not a new
                    // one.
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, channel.Connect(channel.conString));
                    Assert.Equal(ConStatus.Connected, channel.status);
                }
                finally { channel?.Disconnect(); }
            }
        }

        [Fact]
        public void ModelIsReadFromRecorderThroughNVRProvider()
        {
            using (var recorder = new SeriesStandIn("NVR"))
            {
                // The model is read from the recorder over HTTP, not taken from any settings.
                string model = NVRProvider.GetDeviceModel(ConString(recorder));

                Assert.Equal("BDR24V", model);
                // The reported model must also be known to NVRProvider as a recorder model, or a
                // search would treat it as a camera.
                Assert.True(NVRProvider.IsNVRModel(model));
            }
        }

        [Fact]
        public void ChannelConnectsAndReadsChannelsAndProfiles()
        {
            using (var recorder = new SeriesStandIn("NVR"))
            using (var nvr = Channel(recorder))
            {
                Assert.Equal("Peldatro.BDRSeries.Device", nvr.GetType().FullName);

                Assert.Equal(HHERR_CODE.HHERR_NOERROR, nvr.Connect(nvr.conString));

                Assert.Equal(ConStatus.Connected, nvr.status);
                // The recorder has two channels, and both are listed as connected with sequence
                // numbers 0 and 1.
                Assert.Equal(2u, nvr.ChannelNum);
                Assert.Equal(new[] { 0, 1 }, nvr.ConnectedChannels.Select(c => c.SequenceNumber).ToArray());
                // The name joins the camera name with the recorder's own channel name and address:
                // "NVR", "Cam1" and 127.0.0.1.
                Assert.Equal("NVR, Cam1 (127.0.0.1)", nvr.ChannelName);
                // Channel 0 gives two profiles: CH00M, which the live-video test uses as the main
                // stream, and CH00D.
                Assert.Equal(new[] { "CH00M", "CH00D" }, nvr.Profiles.Select(p => p.Uri).ToArray());
                Assert.NotEmpty(recorder.Requests("GET /config_file/connection_config.json"));
            }
        }

        [Fact]
        public void TemplateHoldsStreamSettingsOfChannels()
        {
            using (var recorder = new SeriesStandIn("NVR"))
            using (var nvr = Channel(recorder))
            {
                nvr.Connect(nvr.conString);

                // GetTemplate is reached through a cast to BaseCamera. The ".0." in each item name
                // below is the channel's index.
                var template = ((BaseCamera)nvr).GetTemplate();

                Assert.Equal(new[] { "1280x720" }, template.Single(i => i.name == "Profile_Main.0.Resolution").values);
                Assert.Equal(25, template.Single(i => i.name == "Profile_Main.0.Framerate").multiVal[0]);
                Assert.Equal(512, template.Single(i => i.name == "Profile_Sub.0.Bitrate").multiVal[0]);
                Assert.Equal("NVR", template.Single(i => i.name == "CameraTitle").defstrval);
            }
        }

        [Fact]
        public void VideoSettingsFormOpensForChannel()
        {
            using (var recorder = new SeriesStandIn("NVR"))
            using (var nvr = Channel(recorder))
            {
                nvr.Connect(nvr.conString);

                // The VideoOptions category must yield a form, and the next line checks that it is
                // the plug-in's own VideoSetForm.
                Assert.True(nvr.TryGetForm(SettingsCategory.VideoOptions, out ISettingsChangedNotifier form));

                using (var window = Assert.IsType<Peldatro.BDRSeries.VideoSetForm>(form))
                    Assert.Equal("Video settings", window.Text);
            }
        }

        [Fact]
        public void LiveVideoOfChannelIsRequestedFromRecorderRtspPort()
        {
            using (var recorder = new SeriesStandIn("NVR"))
            using (var nvr = Channel(recorder))
            using (var frame = new ManualResetEventSlim())
            {
                // Only video frames set the event, so audio frames alone cannot satisfy the wait
                // below.
                nvr.FrameRecived += (sender, data) => { if (data is Peldatro.CameraStream.StreamFrame f && f.IsVideo) frame.Set(); };
                nvr.Connect(nvr.conString);
                // A profile must be chosen before GetVideoStream. Profile 0 is CH00M, and that
                // path must appear in the DESCRIBE checked below.
                nvr.Profiles.Current = nvr.Profiles[0];

                Assert.Equal(HHERR_CODE.HHERR_NOERROR, nvr.GetVideoStream());

                Assert.Equal(StreamFormat.H264, nvr.StreamInfo.VideoFormat);
                // The URL uses the recorder's RTSP port from its options, not its HTTP port.
                Assert.NotEmpty(recorder.Requests("RTSP DESCRIBE rtsp://127.0.0.1:" + recorder.Device.Options.RtspPort + "/CH00M"));
                Assert.True(frame.Wait(10000));
            }
        }

        // A recorder that drops the channel's stream (it restarts): the source ends with StreamState.Error and the channel opens the stream again.
        [Fact]
        public void LostStreamOfChannelIsRequestedAgain()
        {
            using (var recorder = new SeriesStandIn("NVR"))
            using (var nvr = Channel(recorder))
            {
                nvr.Connect(nvr.conString);
                nvr.Profiles.Current = nvr.Profiles[0];
                nvr.GetVideoStream();
                // The test waits until PLAY has been sent so that the stream is running before the
                // recorder drops it.
                Assert.True(SpinWait.SpinUntil(() => recorder.Requests("RTSP PLAY").Any(), 5000));

                // Stopping and starting the recorder's device closes the open RTSP session.
                recorder.Device.Stop();
                recorder.Device.Start();

                // Exactly two DESCRIBEs are expected: the first opening and one reopening, within
                // up to 30 s.
                Assert.True(SpinWait.SpinUntil(() => recorder.Requests("RTSP DESCRIBE").Count == 2, 30000));
            }
        }

        [Fact]
        public void LostSessionPageMakesChannelLogInAgain()
        {
            using (var recorder = new SeriesStandIn("NVR"))
            {
                // The first information request has no session: the recorder answers its login page.
                Assert.Equal("BDR24V", NVRProvider.GetDeviceModel(ConString(recorder)));
                // The log traces how the request is answered. The sys_info_get request gets the
                // login page, the first login gets 401, a second login follows, and then
                // sys_info_get is sent again and answered.
                Assert.Equal(new[] { "HTTP GET /information/sys_info_get", "HTTP login page for /information/sys_info_get", "HTTP GET /auth/login", "HTTP 401 /auth/login",
                    "HTTP GET /auth/login", "HTTP GET /information/sys_info_get" }, recorder.Requests("HTTP").ToArray());
            }
        }

        [Fact]
        public void LoginRefusedLeavesChannelInConnectionError()
        {
            using (var recorder = new SeriesStandIn("NVR"))
            using (var nvr = NVRProvider.CreateNvr(ConString(recorder, "wrong"), 0, new CameraNetworkSettings { CameraModel = "BDR16V", CameraName = "NVR" }))
            {
                // A refused password must throw from Connect and must also leave the channel
                // marked as ConnectionError.
                Assert.Throws<CameraConnectionException>(() => nvr.Connect(nvr.conString));
                Assert.Equal(ConStatus.ConnectionError, nvr.status);
            }
        }

        // A web server that answers every request, the login included, with an HTML page: the login's page is a
        // refused login, not a lost session that starts another login
        [Fact]
        public void HtmlPageForLoginLeavesChannelInConnectionError()
        {
            int port = SeriesStandIn.FreeTcpPort();
            // Every request to this port, the login included, gets 200 with the same HTML body.
            var listener = Peldatro.Tests.BSeries.StandIn.Answering(port, 200, "<html><body>login</body></html>");
            try
            {
                // Both the control port and the HTTP port point at the listener, so every request
                // the channel sends reaches it.
                var conString = new ConString { ip = "127.0.0.1", port = (ushort)port, HttpPort = (ushort)port, login = "admin", password = "admin" };
                using (var nvr = NVRProvider.CreateNvr(conString, 0, new CameraNetworkSettings { CameraModel = "BDR16V", CameraName = "NVR" }))
                {
                    Assert.Throws<CameraConnectionException>(() => nvr.Connect(nvr.conString));
                    Assert.Equal(ConStatus.ConnectionError, nvr.status);
                }
            }
            finally
            {
                // The listener is stopped in finally so the port is freed even when an assertion
                // fails.
                listener.Stop();
            }
        }

        // Going back in a recorder's archive to a moment whose frames were already received starts at the
        // last key frame before that moment, not at the first one received
        [Fact]
        public void ArchiveSeekBackStartsAtNearestKeyFrameBefore()
        {
            var start = new DateTime(2024, 5, 6, 7, 8, 0);
            var plugin = typeof(Peldatro.BDRSeries.Device).Assembly;
            // The context needs only the IP address, because no request is sent; the frames are
            // placed in the stream by hand.
            var context = Activator.CreateInstance(plugin.GetType("Peldatro.BDRSeries.CommonDeviceContextBDR"), new ConString { ip = "127.0.0.1" });
            using (var stream = (Peldatro.RecordFileStreamBase.FrameStream)Activator.CreateInstance(plugin.GetType("Peldatro.BDRSeries.FrameStreamBDR"),
                BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { "ch0", context, 0, new List<TimeSpanBound> { new TimeSpanBound(start, start.AddMinutes(1)) } }, null))
            {
                // the frames of seconds 0..5 as the recorder sent them, a key frame every two seconds
                var received = (LinkedList<Peldatro.RecordFileStreamBase.RawFrame>)stream.GetType().GetField("receivedFrames", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(stream);
                for (int second = 0; second <= 5; second++)
                {
                    var frame = new Peldatro.RecordFileStreamBase.RawFrame();
                    // Each frame carries an 8-byte empty payload. Even seconds (0, 2, 4) are key
                    // frames and odd seconds are delta frames.
                    frame.Fill(new byte[8], stream, 0, second % 2 == 0 ? FrameType.VideoI : FrameType.VideoP, start.AddSeconds(second));
                    received.AddLast(frame);
                }

                // From second 5, the key frames before it are at 0, 2 and 4. The nearest one is
                // second 4, which is also list index 4, so 4 is expected instead of the first
                // received key frame at 0.
                Assert.Equal(4, stream.GetNearIntraPosition(start.AddSeconds(5), PositionSeekType.Previous));
            }
        }
    }
}
