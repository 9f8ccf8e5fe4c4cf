// Stands in for a BD series camera (052): the param.cgi tree (root.Group.Name=value lines; list by groups, options
// with the value ranges, update keeps what it sets) under /cgi-bin/admin and /cgi-bin/operator with Basic auth, and
// the H.264 streams h264 (S0) and h264_2 (S1) over RTSP.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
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
                "root.ImageSource.I0.Video.DetectedType=pal");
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

        protected override string StreamPaths => "(h264, h264_2)";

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
