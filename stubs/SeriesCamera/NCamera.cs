// Stands in for an N series camera (Peldatro.NSeries): the param tree (root.Group.Name=value lines; list by groups, update keeps
// what it sets) under /cgi-bin/admin, /cgi-bin/operator and /cgi-bin/view with Basic auth, the user list the device
// probe reads (root.General.UserID.<login> = base64 of login:password), the input monitor (inputN:0|1 lines), the
// motion feed (multipart, group=N;level=L;threshold=T lines) and the H.264 stream video.h264 (with G.711 mu-law audio) over RTSP.
// By default an N35110, a megapixel camera with an input; another model's full product name (--name) makes it a
// megapixel H.264 camera to the plug-in when it says "H.264" or "megapixel".
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BSeriesCamera;

namespace SeriesCamera
{
    public class NCamera : SeriesDevice
    {
        private readonly SettingsStore parameters;

        public NCamera(SeriesOptions options) : base(options, "N35110")
        {
            string port = Options.HttpPort.ToString(CultureInfo.InvariantCulture);
            string rtsp = Options.RtspPort.ToString(CultureInfo.InvariantCulture);
            parameters = new SettingsStore(
                "root.General.Brand.ProdNbr=" + Options.Model,
                "root.General.Brand.ProdFullName=" + Options.Name,
                "root.Properties.Firmware.Version=3.10.2",
                "root.General.Network.eth0.IPAddress=" + Options.Ip,
                "root.General.Network.eth0.MACAddress=00:40:8C:1A:2B:3C",
                "root.General.Network.RTSP.Enabled=1",
                "root.General.Network.RTSP.Port=" + rtsp,
                "root.General.Network.RTSP.R0.Port=" + rtsp,
                "root.General.System.HttpViewerPort=" + port,
                "root.General.UserID.Admin=" + Convert.ToBase64String(Encoding.Default.GetBytes(Options.Login + ":" + Options.Password)),
                "root.Layout.DefaultVideoFormat=mjpeg",
                "root.Image.I0.Codec=h264",
                "root.Properties.Image.Resolution=1280x720,640x360",
                "root.Properties.Image.Format=mjpeg,h264",
                "root.Audio.AudioSource.A0.AudioEncoding=g711",
                "root.Image.MaxViewers=10",
                "root.Motion.M0.Enabled=yes",
                "root.Motion.M0.Threshold=50",
                "root.Input.NbrOfInputs=1",
                "root.Input.I0.DI=H",
                "root.Input.I0.Trig=open");
            // the megapixel models' streams I0 (H.264), I1 (MPEG-4), I2 (MJPEG), I3 (3GPP); the older models' MPEG4 and MJPEG
            foreach (string image in new[] { "I0", "I1", "I2", "I3", "I0.MPEG4", "I0.MJPEG" })
            {
                parameters.Set("root.Image." + image + ".Resolution", image == "I0" ? "1280x720" : "640x360");
                parameters.Set("root.Image." + image + ".FPS", "25");
            }
            // the probe looks for the key of the login it was given
            if (!string.Equals(Options.Login, "admin", StringComparison.OrdinalIgnoreCase))
                parameters.Set("root.General.UserID." + Options.Login, parameters["root.General.UserID.Admin"]);
        }

        protected override string StreamPaths => "(video.h264)";

        protected override string[] AlarmKinds => new[] { "input", "motion" };

        /// <summary>G.711 mu-law audio while the camera's audio encoding is G.711.</summary>
        public override string AudioFormat =>
            string.Equals(parameters["root.Audio.AudioSource.A0.AudioEncoding"], "g711", StringComparison.OrdinalIgnoreCase) ? "mulaw" : null;

        public override int StreamProfile(string url) => RtspPath(url) == "/video.h264" ? 0 : -1;

        protected override void GetProfile(int profile, out int width, out int height, out int frameRate)
        {
            string[] size = (parameters["root.Image.I0.Resolution"] ?? "640x360").Split('x');
            width = int.Parse(size[0], CultureInfo.InvariantCulture);
            height = int.Parse(size[1], CultureInfo.InvariantCulture);
            frameRate = int.TryParse(parameters["root.Image.I0.FPS"], out int fps) && fps > 0 ? fps : 25;
        }

        protected override bool Handle(HttpRequest request)
        {
            var path = Regex.Match(request.Path, @"^/cgi-bin/(admin|operator|view)/(?<cgi>[a-z]+)$", RegexOptions.ExplicitCapture);
            if (!path.Success)
                return NotFound(request);
            if (!IsBasicUser(request))
                return Unauthorized(request);
            switch (path.Groups["cgi"].Value)
            {
                case "param":
                    if (request["action"] == "list")
                    {
                        var groups = Groups(request);
                        // the viewers now, as the device counts them
                        string connection = groups.Remove("connection") ? "connection=" + Viewers + "\r\n" : "";
                        return Text(request, (groups.Count > 0 || connection.Length == 0 ? Lines(parameters, groups) : "") + connection);
                    }
                    if (request["action"] == "update")
                    {
                        Update(parameters, request);
                        return Text(request, "OK\r\n");
                    }
                    return NotFound(request);
                case "input":
                    return request["monitor"] != null ? InputMonitor(request) : NotFound(request);
                case "detection":
                    return request["type"] == "motion" && request["group"] != null ? MotionMonitor(request) : NotFound(request);
                default:
                    return NotFound(request);
            }
        }

        /// <summary>input?monitor=1,2: a multipart stream (its header block repeated at the start of the body, where the
        /// plug-in's older listener looks for the boundary) whose parts give the state of each input (inputN:0|1), again at
        /// each change and every 3 s, until the client leaves.</summary>
        private bool InputMonitor(HttpRequest request)
        {
            const string boundary = "ioboundary";
            var pins = request["monitor"].Split(',').Select(p => int.TryParse(p, out int n) ? n : 0).Where(n => n > 0).ToList();
            StartStream(request, "multipart/x-mixed-replace;boundary=" + boundary);
            Write(request, "Content-Type: multipart/x-mixed-replace;boundary=" + boundary + "\r\n\r\n");
            long seq = AlarmSeq;
            while (true)
            {
                var part = new StringBuilder("--" + boundary + "\r\nContent-Type: text/plain\r\n\r\n");
                foreach (int pin in pins)
                    part.Append("input").Append(pin).Append(':').Append(IsAlarmOn("input", pin - 1) ? "1" : "0").Append("\r\n");
                Write(request, part.ToString());
                seq = WaitAlarm(seq, 3000);
            }
        }

        /// <summary>detection?type=motion&amp;group=0,1: a multipart stream (its header block repeated at the start of the body,
        /// as in the input feed) whose parts, each closed by the next boundary (--myboundary, the one the plug-in's
        /// listener takes as fixed for the N35110 group), give a line a motion area (group=N;level=L;threshold=T), again at
        /// each change and every 2 s, until the client leaves; an area in alarm has level 100.</summary>
        private bool MotionMonitor(HttpRequest request)
        {
            const string boundary = "myboundary";
            var areas = request["group"].Split(',').Select(p => int.TryParse(p, out int n) ? n : -1).Where(n => n >= 0).ToList();
            StartStream(request, "multipart/x-mixed-replace;boundary=" + boundary);
            Write(request, "Content-Type: multipart/x-mixed-replace;boundary=" + boundary + "\r\n\r\n--" + boundary + "\r\n");
            long seq = AlarmSeq;
            while (true)
            {
                var part = new StringBuilder("Content-Type: text/plain\r\n\r\n");
                foreach (int area in areas)
                    part.Append("group=").Append(area).Append(";level=").Append(IsAlarmOn("motion", area) ? 100 : 0)
                        .Append(";threshold=").Append(parameters["root.Motion.M" + area + ".Threshold"] ?? "50").Append("\r\n");
                Write(request, part.Append("--" + boundary + "\r\n").ToString());
                seq = WaitAlarm(seq, 2000);
            }
        }
    }
}
