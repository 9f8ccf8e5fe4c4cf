using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.AudioVideoFormats;
using Peldatro.BSeries;
using Peldatro.Camera;
using Peldatro.CameraStream;
using Peldatro.SharpAviExtension.FrameStreamAVI;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.BSeries
{
    /// <summary>
    /// The intercom as Peldatro.Intercom's Intercom.Connect joins it: new B900Cam(conString, ""), Connect, then the door and the
    /// call recording at once.
    /// </summary>
    public class B900CamIntercomTests
    {
        // The door button (Peldatro.Intercom OpenDoor_worker): the intercom's relay list holds its embedded controller's two doors, and
        // the first is pulsed through intercom_cgi.
        [Fact]
        public void Door_RightAfterConnect_PulsesMainDoor()
        {
            using (var standIn = new StandIn("DKS15374"))
            {
                var conString = standIn.ConString();
                var cam = new B900Cam(conString, "");
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(conString));
                    Assert.Equal(2, cam.OutputContactProgramList.Length);

                    cam.IOControllerManager.TriggerOutput(true, 0);

                    for (int i = 0; i < 50 && standIn.Requests("intercom_cgi?action=maindoor").Count == 0; i++)
                        Thread.Sleep(100);
                    Assert.NotEmpty(standIn.Requests("intercom_cgi?action=maindoor"));
                }
                finally
                {
                    cam.Disconnect();
                    cam.Dispose();
                }
            }
        }

        // The door lock time saved on a Windows with a decimal comma (ru-RU): controller_cgi gets the seconds with a
        // dot, as the device and the reading side (invariant culture) expect.
        [Fact]
        public void ControllerSettings_LockTimeUnderCommaCulture_GoesWithDot()
        {
            using (var standIn = new StandIn("DS06"))
            {
                var conString = standIn.ConString();
                var cam = new B900Cam(conString, "");
                var culture = Thread.CurrentThread.CurrentCulture;
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(conString));
                    var controller = cam.IOControllerManager.GetIOControllerSettings().First(c => c.Outputs.Any());
                    controller.Outputs.First().TriggerDurationMs = 1500;

                    Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
                    cam.IOControllerManager.SetIOControllerSettings(controller);

                    Assert.Equal("1.5", standIn.Device.Store("controller_cgi")["Delay1"]);
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                    cam.Disconnect();
                    cam.Dispose();
                }
            }
        }

        // An RS-485 controller switched on (Rs485CgiRequest, as IOControllerManagerCgi saves it): rs485_cgi?action=set
        // gets its DevEnable and DevReinitEnable.
        [Fact]
        public void Rs485ControllerSettings_SwitchedOn_ReachDevice()
        {
            using (var standIn = new StandIn("DKS15125"))
            {
                var assembly = typeof(B900Cam).Assembly;
                var settings = (IOControllerSettings)Activator.CreateInstance(assembly.GetType("Peldatro.BSeries.IOControllerSettingsRs485"));
                settings.Enabled = true;
                settings.GetType().GetProperty("DeviceIndex").SetValue(settings, 1);
                var type = assembly.GetType("Peldatro.BSeries.API.Rs485CgiRequest");
                var request = Activator.CreateInstance(type, standIn.ConString(), NetworkTimeoutAggregator.Default);

                ((Task)type.GetMethod("SetIOControllerSettingsAsync").Invoke(request, new object[] { settings, CancellationToken.None })).GetAwaiter().GetResult();

                Assert.Equal("on", standIn.Device.Store("rs485_cgi")["DevEnable1"]);
                Assert.Equal("on", standIn.Device.Store("rs485_cgi")["DevReinitEnable1"]);
            }
        }

        // An apartment's phone in international format set through ApartmentsCgiHelper (apartments_cgi?action=set): the
        // device's CGI, which reads a plus in the query as a space, gets the number as it was given. A listener here plays
        // the intercom.
        [Fact]
        public void ApartmentPhone_InternationalFormat_ReachesDeviceWhole()
        {
            int port = SeriesStandIn.FreeTcpPort();
            var queries = new System.Collections.Generic.List<System.Collections.Specialized.NameValueCollection>();
            var listener = StandIn.Answering(port, 200, "OK\n", queries);
            try
            {
                var type = typeof(B900Cam).Assembly.GetType("Peldatro.BSeries.API.ApartmentsCgiHelper");
                var helper = Activator.CreateInstance(type, new ConString { ip = "127.0.0.1", HttpPort = (ushort)port, login = "admin", password = "admin" }, NetworkTimeoutAggregator.Default);
                var apartment = new ApartmentOptions { Number = 12, IsPhonesEnabled = true };
                apartment.Phones.Add("+7 912 345-67-89");

                type.GetMethod("SetApartmentOptions").Invoke(helper, new object[] { apartment });

                var set = Assert.Single(queries);
                Assert.Equal("+7 912 345-67-89", set["Phone1"]);
            }
            finally
            {
                listener.Stop();
            }
        }

        // A call's video record (Peldatro.Intercom RecorderContext): the camera's recorder opens an AVI file and the stream's
        // frames written into it read back as the main stream's H.264.
        [Fact]
        public void CallRecording_WritesStreamIntoAviFile()
        {
            string file = Path.Combine(Path.GetTempPath(), "intercom-call-" + Guid.NewGuid().ToString("N") + ".avi");
            using (var standIn = new StandIn("DKS15374"))
            {
                var conString = standIn.ConString();
                var cam = new B900Cam(conString, "");
                IAMRecorder recorder = null;
                try
                {
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(conString));
                    var keyFrame = new ManualResetEventSlim();
                    var written = new ManualResetEventSlim();
                    var gate = new object();
                    WrittenFile record = null;
                    int videoFrames = 0;
                    // as RecordingManager does: each frame of the stream goes to the open record (audio and video
                    // arrive on threads of their own)
                    cam.FrameRecived += (sender, data) =>
                    {
                        var frame = data as StreamFrame;
                        if (frame == null)
                            return;
                        if (frame.Type == FrameType.VideoI)
                            keyFrame.Set();
                        lock (gate)
                        {
                            if (record == null || written.IsSet)
                                return;
                            recorder.WriteFrame(record, frame);
                            // the file takes video from its first key frame on
                            if (frame.Type == FrameType.VideoI || videoFrames > 0)
                                videoFrames += frame.IsVideo ? 1 : 0;
                            if (videoFrames == 10)
                                written.Set();
                        }
                    };
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.GetVideoStream());
                    Assert.True(keyFrame.Wait(TimeSpan.FromSeconds(30)), "no key frame");

                    recorder = cam.GetRecorder();
                    recorder.IsVideoEnabled = recorder.IsAudioEnabled = true;
                    lock (gate)
                        record = recorder.OpenFile(file, ContainerFormat.Avi);
                    Assert.True(written.Wait(TimeSpan.FromSeconds(30)), "no frames written");
                    lock (gate)
                        recorder.CloseFile(record);

                    using (var stream = new FrameStreamAVI(file, DateTime.Now))
                    {
                        stream.Open();
                        Assert.Equal(StreamFormat.H264, stream.VideoFormat);
                        Assert.Equal(new VideoResolution(320, 240), stream.Resolution);
                        Assert.True(stream.VideoFramesTotalCount > 0);
                    }
                }
                finally
                {
                    recorder?.Dispose();
                    cam.CloseVideoStream();
                    cam.Disconnect();
                    cam.Dispose();
                    File.Delete(file);
                }
            }
        }
    }
}
