/*
 * Checks how ConString values are read from a device table row and written back, how one is made
 * from a typed address, and how it renders device keys and titles. It also covers CamSchedule's
 * text round trip, the SetTestParametersException message, and a BaseTalkHandler test double. The
 * Device helper builds the plain or VPN connection (port 80, channel 3) shared by the key, title
 * and exception tests. DeviceTable builds the CAMERAS columns with swappable MAC and HTTP column
 * names, so one theory covers both spellings. The talk tests drive MuLawTalkDevice, which both
 * supplies and receives its own frames.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.Camera.TalkHandler;
using Peldatro.CameraStream;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.Camera
{
    public class ConStringTests
    {
        /// <summary>
        /// Written into table rows and also parsed into the VPN connection's MAC.
        /// </summary>
        private const string Mac = "00-1A-2B-3C-4D-5E";

        /// <summary>
        /// String columns are added first, then int columns; the MAC and HTTP column names come
        /// from the caller, so rows with MACADDRESS/HTTPPORT and MAC/HTTP are both exercised.
        /// </summary>
        private static DataTable DeviceTable(string macColumn, string httpColumn)
        {
            var table = new DataTable("CAMERAS");
            foreach (string name in new[] { "URL", "IP", "REGISTRATIONIP", macColumn, "LOGIN", "PASS", "Profile" })
                table.Columns.Add(name, typeof(string));
            foreach (string name in new[] { "PORT", httpColumn, "RTSPPORT", "CHANNEL" })
                table.Columns.Add(name, typeof(int));
            return table;
        }

        // Peldatro.CamManager/Peldatro.CamSearch read a device's ConString from its row and write it back: the kind follows the filled columns
        [Theory]
        [InlineData("localhost", "", "MACADDRESS", "HTTPPORT", typeof(UrlConString))]
        [InlineData("", "203.0.113.5", "MACADDRESS", "HTTPPORT", typeof(VpnConString))]
        [InlineData("", "203.0.113.5", "MAC", "HTTP", typeof(VpnConString))]
        [InlineData("", "", "MACADDRESS", "HTTP", typeof(ConString))]
        public void DeviceRow_RoundTripsThroughConString(string url, string regIp, string macColumn, string httpColumn, Type kind)
        {
            DataTable table = DeviceTable(macColumn, httpColumn);
            // Rows.Add() with no values appends an empty row that the following lines fill.
            DataRow row = table.Rows.Add();
            row["URL"] = url;
            row["IP"] = "10.8.0.6";
            row["REGISTRATIONIP"] = regIp;
            row[macColumn] = Mac;
            row["PORT"] = 8000;
            row[httpColumn] = 8080;
            row["RTSPPORT"] = 8554;
            row["LOGIN"] = "admin";
            row["PASS"] = "1234";
            row["CHANNEL"] = 2;
            row["Profile"] = "1";

            ConString conString = ConStringFactory.FromDataRow(row);

            Assert.IsType(kind, conString);
            Assert.Equal(url == "" ? "10.8.0.6" : "127.0.0.1", conString.ip);
            // Boxed values are compared with Equals, so the types must match: ports are cast to
            // int and the channel is written as 2u to match its unsigned type.
            Assert.Equal(new object[] { 8000, 8080, 8554, 2u, "admin", "1234", "1" },
                new object[] { (int)conString.port, (int)conString.HttpPort, (int)conString.RtspPort, conString.channel,
                    conString.login, conString.password, conString.ProfileKey });

            // NewRow is never added to the table. Only the MAC column is copied by hand; every
            // other value in it comes from ToDataRow.
            DataRow back = table.NewRow();
            back[macColumn] = Mac;
            conString.ToDataRow(back);
            ConString again = ConStringFactory.FromDataRow(back);

            Assert.IsType(kind, again);
            // The second read must give the same kind and an equal ConString, so no column is lost
            // on the way back.
            Assert.Equal(conString, again);
            Assert.Equal("1", again.ProfileKey);
        }

        [Theory]
        [InlineData(false, null, false, "192.168.1.20:80")]
        [InlineData(true, "Hall", false, "Hall 192.168.1.20-ch3:80")]
        [InlineData(false, null, true, "203.0.113.5:80")]
        public void CreateDeviceKey_UsesRegistrationIpChannelAndGroup(bool showChannel, string group, bool vpn, string expected)
        {
            Assert.Equal(expected, Device(vpn).CreateDeviceKey(showChannel, group));
        }

        [Theory]
        [InlineData(DeviceNameDisplayFormat.IpOnly, false, false, "192.168.1.20:80")]
        [InlineData(DeviceNameDisplayFormat.DeviceNameOnly, false, false, "Gate")]
        [InlineData(DeviceNameDisplayFormat.DeviceWithIpAndName, true, false, "192.168.1.20-ch3:80 (Gate)")]
        [InlineData(DeviceNameDisplayFormat.IpOnly, false, true, "10.8.0.6 (203.0.113.5):80")]
        public void CreateDeviceTitle_FollowsDisplayFormat(DeviceNameDisplayFormat format, bool multiChannel, bool vpn, string expected)
        {
            Assert.Equal(expected, Device(vpn).СreateDeviceTitle("Gate", multiChannel, format));
        }

        // Peldatro.CamSearch/Peldatro.FilePlayerEx: an address typed by the user
        [Theory]
        [InlineData("", typeof(ConString), "")]
        [InlineData("localhost", typeof(UrlConString), "127.0.0.1")]
        public void FromIpOrUrl_PicksKindByAddress(string ipOrUrl, Type kind, string expectedIp)
        {
            // An empty address yields a plain ConString whose ip stays empty.
            ConString conString = ConStringFactory.FromIpOrUrl(ipOrUrl);

            Assert.IsType(kind, conString);
            Assert.Equal(expectedIp, conString.ip);
        }

        // No OpenVPN server is configured here: the VPN address mapper turns itself off, and an IP stays plain
        [Fact]
        public void FromIpOrUrl_IpWithoutOpenVpnConfig_IsPlainAndPublishesNoError()
        {
            // Trace output is captured in memory so it can be searched once both calls are done.
            var published = new StringWriter();
            var listener = new TextWriterTraceListener(published);
            Trace.Listeners.Add(listener);
            try
            {
                ConString first = ConStringFactory.FromIpOrUrl("10.8.0.6");
                // The second address is mapped after the first call, so it runs with the mapper in
                // whatever state the first call left it.
                ConString second = ConStringFactory.FromIpOrUrl("10.8.0.7");

                Assert.IsType<ConString>(first);
                Assert.Equal("10.8.0.7", second.ip);
            }
            finally
            {
                // Removing the listener in finally keeps later tests from writing into it, even
                // when an assertion fails.
                Trace.Listeners.Remove(listener);
            }
            Assert.DoesNotContain("VpnIpToMac", published.ToString());
        }

        // Peldatro.TemplateRepositor saves a camera's schedule in its template as CamSchedule text and loads it back;
        // here under a culture whose dates are written with slashes, as the elements are divided.
        [Fact]
        public void Schedule_SavedUnderSlashDateCulture_LoadsBack()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // The en-US culture writes short dates with slashes, which the saved schedule text
            // must survive.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                var schedule = new CamSchedule();
                schedule.Monday.Add(new Peldatro.Camera.ScheduleElement(new DateTime(2024, 5, 6, 8, 0, 0), new DateTime(2024, 5, 6, 17, 30, 0), true));

                // Uses CamSchedule's own == operator on the original and the schedule parsed back
                // from its text.
                Assert.True(schedule == new CamSchedule(schedule.ToString()));
            }
            finally
            {
                // Restores the thread's culture so other tests on this thread are unaffected.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        // Raised when a camera refuses its test parameters: the message names that error and the camera.
        [Fact]
        public void SetTestParametersException_NamesTestParametersAndCamera()
        {
            // Device(false) is the plain connection, so the message must contain 192.168.1.20.
            string message = new SetTestParametersException(Device(false)).Message;

            Assert.Contains("test parameters", message);
            Assert.Contains("192.168.1.20", message);
        }

        /// <summary>A device that takes G.711 mu-law talk (as the SV series' does) and counts the bytes it is sent.</summary>
        private sealed class MuLawTalkDevice : BaseTalkHandler, IFrameProvider
        {
            /// <summary>
            /// PCMU at 8000 samples/s and 8 bits per sample: a 320-byte frame is 320 samples, 40
            /// ms, and 8000 × 8 gives the 64000 bitrate.
            /// </summary>
            public readonly StreamInfo Stream = new StreamInfo { AudioFormat = StreamFormat.PCMU, AudioSamplesPerSec = 8000, AudioFrameLength = 320, AudioBitsPerSample = 8, AudioBitrate = 64000 };
            /// <summary>
            /// Total bytes passed to SendSoundToDevice; it is added with Interlocked because sends
            /// can run off the test thread.
            /// </summary>
            public int Sent;
            public int FirstSendDelay;   // ms that the first send takes, as a slow network write does
            public readonly System.Collections.Generic.List<byte> Received = new System.Collections.Generic.List<byte>();
            /// <summary>
            /// Counts send calls so that only the first one sleeps.
            /// </summary>
            private int sends;
            public event EventHandler<FrameProvidedArgs> FrameProvided;

            public MuLawTalkDevice() : base(new ConString { ip = "127.0.0.1" }) { }

            /// <summary>
            /// Raises FrameProvided with the stream's parameters. The handler receives these frames
            /// because each test passes the device to SetFrameProvider.
            /// </summary>
            public void Speak(byte[] frame) => FrameProvided?.Invoke(this, new FrameProvidedArgs(frame, Stream.GetStreamParameters()));

            /// <summary>
            /// 640 bytes is one 320-sample frame decoded to 16-bit samples, 2 bytes each.
            /// </summary>
            protected override int GetProcessingFrameLength() => 640;

            /// <summary>
            /// Records only the first byte of each send. Since every test frame is filled with one
            /// value, that byte shows which frame a send began with.
            /// </summary>
            protected override void SendSoundToDevice(byte[] content, int length, int offset = 0)
            {
                // Increment returns 1 only on the first call, so only the first send is delayed.
                if (Interlocked.Increment(ref sends) == 1)
                    Thread.Sleep(FirstSendDelay);
                // The list is locked because sends may come from more than one thread.
                lock (Received)
                    Received.Add(content[offset]);
                Interlocked.Add(ref Sent, length);
            }
        }

        // Talk already in the device's format, with a RawFrameReceived subscriber (the SV series camera hands the talk on
        // as captured audio): each frame reaches the device once.
        [Fact]
        public void TalkInDeviceFormat_WithRawFrameSubscriber_IsSentOnce()
        {
            using (var device = new MuLawTalkDevice())
            {
                int raw = 0;
                // Sums the bytes handed to RawFrameReceived subscribers.
                device.RawFrameReceived += (sender, e) => Interlocked.Add(ref raw, e.Frame.Length);
                device.SetFrameProvider(device);
                device.Start(device.Stream);
                byte[] frame = new byte[320];
                for (int i = 0; i < frame.Length; i++)
                    frame[i] = 0xFF;   // mu-law silence
                for (int i = 0; i < 4; i++)
                    device.Speak(frame);
                // Polls for at most 20 × 100 ms. It stops early only at 2 × 4 × 320 = 2560 bytes,
                // twice the expected total, so a passing run waits the full 2 s, giving any
                // duplicate send time to show.
                for (int i = 0; i < 20 && device.Sent < 2 * 4 * 320; i++)
                    Thread.Sleep(100);

                Assert.Equal(4 * 640, raw);   // decoded to 16-bit samples for the subscriber
                // 4 × 320 = 1280 bytes: each frame is sent once, not again for the subscriber.
                Assert.Equal(4 * 320, device.Sent);
            }
        }

        // Talk frames spoken one after another while the device's first send is slow: they reach the device in the
        // order spoken.
        [Fact]
        public void TalkFrames_FirstSendSlow_ReachDeviceInOrder()
        {
            using (var device = new MuLawTalkDevice { FirstSendDelay = 300 })
            {
                device.SetFrameProvider(device);
                device.Start(device.Stream);
                // Frames 1 to 4 are each filled with their own number.
                for (byte i = 1; i <= 4; i++)
                {
                    byte[] frame = new byte[320];
                    for (int j = 0; j < frame.Length; j++)
                        frame[j] = i;
                    device.Speak(frame);
                }
                // Waits at most 3 s, stopping once all 4 × 320 bytes have been sent.
                for (int i = 0; i < 30 && device.Sent < 4 * 320; i++)
                    Thread.Sleep(100);

                // Exactly four sends, each starting on its own frame and arriving in the order
                // spoken, even though the first send sleeps 300 ms.
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, device.Received);
            }
        }

        private static ConString Device(bool vpn)
        {
            ConString conString = vpn
                ? new VpnConString("10.8.0.6", "203.0.113.5", Peldatro.MACAddress.StringToMacAddress(Mac))
                : new ConString { ip = "192.168.1.20" };
            conString.port = 80;
            conString.channel = 3;
            return conString;
        }
    }
}
