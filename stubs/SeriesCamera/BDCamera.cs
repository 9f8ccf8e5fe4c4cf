// Stands in for a BD series camera (Peldatro.BDSeries): the param.cgi tree (root.Group.Name=value lines; list by groups, options
// with the value ranges, update keeps what it sets) and the camera's clock (date.cgi) under /cgi-bin/admin and /cgi-bin/operator
// with Basic auth, the motion and input feed on the detector port (TCP: the motion level as "HH$", the inputs as 14 hex digits and "#", at
// each change and every second) and the H.264 streams h264 (S0) and h264_2 (S1) over RTSP.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using BSeriesCamera;

namespace SeriesCamera
{
    public class BDCamera : SeriesDevice
    {
        private readonly SettingsStore parameters;
        private readonly SettingsStore ranges = new SettingsStore();

        /// <summary>The param.cgi tree (root.Group.Name keys).</summary>
        public SettingsStore Parameters => parameters;

        public BDCamera(SeriesOptions options) : base(options, "BD4780")
        {
            // The MAC address and firmware version are fixed, so every instance reports the same
            // ones, where a real camera reports its own. Only the model, host name, address and
            // ports come from the options.
            parameters = new SettingsStore(
                "root.Brand.Brand=Peldatro",
                "root.Brand.WebURL=www.peldatro.ru",
                "root.Brand.ProdShortName=" + Options.Model,
                "root.Properties.Firmware.Version=bw20211220NX",
                "root.Network.HostName=" + Options.Name,
                "root.Network.eth0.MACAddress=00:1A:2B:3C:4D:5E",
                "root.Network.eth0.IPAddress=" + Options.Ip,
                "root.Network.eth0.SubnetMask=255.0.0.0",
                "root.Network.RTSP.Port=" + Options.RtspPort.ToString(CultureInfo.InvariantCulture),
                "root.Network.HTTP.MjpegPort=" + Options.HttpPort.ToString(CultureInfo.InvariantCulture),
                "root.Audio.DuplexMode=full",
                "root.Properties.Image.Format=h264,mjpeg",
                "root.ImageSource.I0.Video.DetectedType=pal",
                "root.Motion.Sensitivity=50",
                "root.Motion.DetectionLevel=50",
                "root.Motion.Block=w4,h4,F_F_F_F",
                "root.Event.E1.Enabled=yes",
                "root.Input.NbrOfInputs=1",
                "root.Input.I0.Trig=open",
                "root.Event.E0.Enabled=yes");
            foreach (var stream in new[] { Tuple.Create("S0", "1280x720", "25"), Tuple.Create("S1", "640x360", "15") })
            {
                string key = "root.Image.I0.Appearance.Stream." + stream.Item1 + ".";
                parameters.Set(key + "Resolution", stream.Item2);
                parameters.Set(key + "Enabled", "yes");
                parameters.Set(key + "EncodeType", "h264");
                parameters.Set(key + "Framerate", stream.Item3);
                parameters.Set(key + "Bitrate", "2048");
                parameters.Set(key + "Qfactor", "50");
                parameters.Set(key + "VideoKeyFrameInterval", "32");
                parameters.Set(key + "RateControl.Mode", "vbr");
                ranges.Set(key + "Bitrate", "64-8192");
                ranges.Set(key + "Framerate", "1-25");
                ranges.Set(key + "VideoKeyFrameInterval", "1-128");
            }
        }

        private TcpListener detector;

        protected override string StreamPaths => "(h264, h264_2), detector " + Options.DetectorPort;

        protected override void StartMore(IPAddress address)
        {
            detector = new TcpListener(address, Options.DetectorPort);
            detector.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            detector.Start();
            var listener = detector;
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = listener.AcceptTcpClient(); }
                    catch (Exception) { return; }
                    new Thread(() => Feed(client)) { IsBackground = true, Name = "BD detector feed" }.Start();
                }
            }) { IsBackground = true, Name = "BD detector accept" }.Start();
        }

        public override void Stop()
        {
            try { detector?.Stop(); } catch (Exception) { }
            base.Stop();
        }

        /// <summary>The motion level (100 while motion 0 is on) and the inputs (event bits under their enable bits) until the client leaves.</summary>
        private void Feed(TcpClient client)
        {
            Log("DETECTOR connected");
            try
            {
                using (client)
                {
                    var stream = client.GetStream();
                    long seq = AlarmSeq;
                    while (true)
                    {
                        int inputs = int.TryParse(parameters["root.Input.NbrOfInputs"], out int n) ? Math.Min(n, 8) : 0;
                        ulong enabled = (ulong)((1 << inputs) - 1), events = 0;
                        for (int i = 0; i < inputs; i++)
                            if (IsAlarmOn("input", i))
                                events |= 1UL << i;
                        // The level is only ever 64 (hex for 100) or 00, from motion alarm 0
                        // alone. Example: with NbrOfInputs=1 and input 0 on, enabled=1 and
                        // events=1. Then (1<<48)|(1<<8) prints as 01000000000100, so with motion
                        // on the frame is 64$01000000000100#.
                        string frames = (IsAlarmOn("motion", 0) ? "64" : "00") + "$" +
                            ((enabled << 48) | (events << 8)).ToString("X14", CultureInfo.InvariantCulture) + "#";
                        byte[] bytes = Encoding.ASCII.GetBytes(frames);
                        stream.Write(bytes, 0, bytes.Length);
                        seq = WaitAlarm(seq, 1000);
                    }
                }
            }
            catch (Exception)
            {
                Log("DETECTOR disconnected");
            }
        }

        protected override string[] AlarmKinds => new[] { "input", "motion" };

        public override int StreamProfile(string url)
        {
            var match = Regex.Match(RtspPath(url), @"^/h264(_(?<n>\d+))?$", RegexOptions.ExplicitCapture);
            return !match.Success ? -1 : match.Groups["n"].Success ? int.Parse(match.Groups["n"].Value, CultureInfo.InvariantCulture) - 1 : 0;
        }

        protected override void GetProfile(int profile, out int width, out int height, out int frameRate)
        {
            string key = "root.Image.I0.Appearance.Stream.S" + profile.ToString(CultureInfo.InvariantCulture) + ".";
            string[] size = (parameters[key + "Resolution"] ?? "640x360").Split('x');
            width = int.Parse(size[0], CultureInfo.InvariantCulture);
            height = int.Parse(size[1], CultureInfo.InvariantCulture);
            frameRate = int.TryParse(parameters[key + "Framerate"], out int fps) && fps > 0 ? fps : 25;
        }

        protected override bool Handle(HttpRequest request)
        {
            var path = Regex.Match(request.Path, @"^/cgi-bin/(admin|operator)/(?<cgi>[a-z_]+\.cgi)$", RegexOptions.ExplicitCapture);
            if (!path.Success)
                return NotFound(request);
            if (!IsBasicUser(request))
                return Unauthorized(request);
            switch (path.Groups["cgi"].Value)
            {
                case "param.cgi":
                    return Param(request);
                case "date.cgi":
                    // The time sent is the host machine's local clock. This date.cgi only reads it
                    // and keeps no clock of its own.
                    return Text(request, DateTime.Now.ToString("MMM d, yyyy HH:mm:ss", CultureInfo.GetCultureInfo("en-US")) + "\r\n");
                default:
                    return NotFound(request);
            }
        }

        private bool Param(HttpRequest request)
        {
            switch (request["action"])
            {
                case "list":
                    return Text(request, Lines(parameters, Groups(request)));
                case "options":
                    return Text(request, Lines(ranges, Groups(request)));
                case "update":
                    Update(parameters, request);
                    return Text(request, "OK\r\n");
                default:
                    return NotFound(request);
            }
        }
    }
}
