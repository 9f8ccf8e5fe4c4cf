// Stands in for a BDR series recorder (an NVR channel device for Peldatro.BDRSeries): its JSON web API (/auth/login with Basic auth and
// a session cookie, a login page for a request without a session, sys_info_get, network_info_get2, the config files
// and the channels' camera and stream lists) and the H.264 streams CH{nn}M (main) and CH{nn}D (sub) over RTSP.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using BSeriesCamera;

namespace SeriesCamera
{
    public class BDRRecorder : SeriesDevice
    {
        /// <summary>
        /// Only two channels exist. CH00 and CH01 are streamed, every list has two entries, and
        /// login reports CH as "2".
        /// </summary>
        private const int ChannelCount = 2;
        private static readonly JavaScriptSerializer Json = new JavaScriptSerializer();
        private readonly HashSet<string> sessions = new HashSet<string>();

        public BDRRecorder(SeriesOptions options) : base(options, "BDR24V")
        {
        }

        protected override string StreamPaths => "(CH00M, CH00D ... CH01D)";

        protected override string[] AlarmKinds => new string[0];

        public override int StreamProfile(string url)
        {
            // Example: CH01D gives channel 1 below 2 and stream D, so profile 1. CH02M gives -1.
            var match = Regex.Match(RtspPath(url), @"^/CH(?<channel>\d{2})(?<stream>[MD])$", RegexOptions.ExplicitCapture);
            if (!match.Success || int.Parse(match.Groups["channel"].Value, CultureInfo.InvariantCulture) >= ChannelCount)
                return -1;
            return match.Groups["stream"].Value == "M" ? 0 : 1;
        }

        protected override void GetProfile(int profile, out int width, out int height, out int frameRate)
        {
            var stream = Stream(profile == 0);
            width = (int)stream["Width"];
            height = (int)stream["Height"];
            frameRate = (int)stream["FPS"];
        }

        /// <summary>
        /// The stream settings are fixed. Every channel reports the same main and sub stream, and
        /// nothing can change them.
        /// </summary>
        private static Dictionary<string, object> Stream(bool main) => main
            ? new Dictionary<string, object> { ["Width"] = 1280, ["Height"] = 720, ["FPS"] = 25, ["Bitrate"] = 2048 }
            : new Dictionary<string, object> { ["Width"] = 640, ["Height"] = 360, ["FPS"] = 15, ["Bitrate"] = 512 };

        private static string Channel(int n) => "CH" + n.ToString(CultureInfo.InvariantCulture);

        protected override bool Handle(HttpRequest request)
        {
            if (request.Path == "/auth/login")
                return Login(request);
            object body = Answer(request.Path);
            if (body == null)
                return NotFound(request);
            if (!HasSession(request) && !IsBasicUser(request))
            {
                // a request out of a session gets the device's login page
                Log("HTTP login page for " + request.Path);
                return Text(request, "<html><body>login</body></html>", "text/html");
            }
            return Text(request, Json.Serialize(body));
        }

        private bool HasSession(HttpRequest request)
        {
            if (!request.Headers.TryGetValue("Cookie", out string cookie))
                return false;
            lock (sessions)
                return cookie.Split(';').Select(c => c.Trim()).Any(sessions.Contains);
        }

        /// <summary>Basic auth asked for without credentials; a wrong login is refused with Code fail, a right one opens a session.</summary>
        private bool Login(HttpRequest request)
        {
            if (BasicCredentials(request) == null)
                return Unauthorized(request);
            if (!IsBasicUser(request))
            {
                Log("HTTP login refused");
                return Text(request, Json.Serialize(new Dictionary<string, object> { ["Code"] = "fail" }));
            }
            string session = "session=" + Guid.NewGuid().ToString("N");
            // A session is never removed, so its cookie stays valid for as long as the process
            // runs.
            lock (sessions)
                sessions.Add(session);
            HttpServer.WriteResponse(request, 200, "OK", "text/plain",
                System.Text.Encoding.UTF8.GetBytes(Json.Serialize(new Dictionary<string, object> { ["Code"] = "success", ["VERSION"] = "2.1.0", ["CH"] = ChannelCount.ToString(CultureInfo.InvariantCulture) })),
                request.KeepAlive, "Set-Cookie: " + session + "; path=/");
            return request.KeepAlive;
        }

        /// <summary>The JSON of a GET the recorder answers, null for another path.</summary>
        private object Answer(string path)
        {
            var channels = Enumerable.Range(0, ChannelCount).ToList();
            switch (path)
            {
                case "/information/sys_info_get":
                    return Success(new Dictionary<string, object> { ["MODEL"] = Options.Model, ["SW"] = "3.0.1" });
                case "/information/network_info_get2":
                    return Success(new Dictionary<string, object>
                    {
                        ["Network"] = new object[]
                        {
                            new Dictionary<string, object>
                            {
                                // The gateway and MAC address are fixed values, not taken from the
                                // options.
                                ["NAME"] = "LAN (eth0)", ["DHCP"] = "Disable", ["IP"] = Options.Ip, ["NETMASK"] = "255.0.0.0",
                                ["GATEWAY"] = "127.0.0.254", ["MAC"] = "00:1A:2B:3C:4D:60", ["HTTP_PORT"] = Options.HttpPort.ToString(CultureInfo.InvariantCulture),
                                ["RTSP_PORT"] = Options.RtspPort.ToString(CultureInfo.InvariantCulture),
                            },
                        },
                    });
                case "/config_file/ddns_config.json":
                    return new Dictionary<string, object> { ["DDNS_Setting"] = new Dictionary<string, object> { ["DDNS_Enable"] = "Disable" } };
                case "/config_file/connection_config.json":
                    var connect = new Dictionary<string, object>();
                    foreach (int n in channels)
                        foreach (string stream in new[] { "Main", "Dual" })
                            connect[Channel(n) + "-" + stream] = new Dictionary<string, object>
                            {
                                ["Activated"] = 1, ["Host"] = Options.Ip, ["RTSP_Port"] = Options.RtspPort, ["NVRCH"] = n,
                            };
                    return new Dictionary<string, object> { ["Camera_Connect_Setting"] = connect };
                case "/config_file/account_config.json":
                    // all rights (authority bits playback, camera, PTZ, live, menu) on every channel
                    return new Dictionary<string, object>
                    {
                        ["Account_Setting"] = new Dictionary<string, object>
                        {
                            [Options.Login] = new Dictionary<string, object> { ["Account_Authority"] = 31, ["Account_Covert"] = new string('1', ChannelCount) },
                        },
                    };
                case "/camera/camera_info_get":
                    return Success(new Dictionary<string, object>
                    {
                        ["camera"] = channels.Select(n => (object)new Dictionary<string, object>
                        {
                            ["Channel"] = Channel(n), ["Name"] = "Cam" + (n + 1), ["IP"] = Options.Ip, ["State"] = "Y",
                        }).ToArray(),
                    });
                case "/information/stream_info_get":
                    return Success(new Dictionary<string, object>
                    {
                        ["Main_Stream"] = channels.Select(n => (object)Stream(true)).ToArray(),
                        ["Sub_Stream"] = channels.Select(n => (object)Stream(false)).ToArray(),
                    });
                default:
                    return null;
            }
        }

        private static Dictionary<string, object> Success(Dictionary<string, object> values)
        {
            var answer = new Dictionary<string, object> { ["Code"] = "success" };
            foreach (var pair in values)
                answer[pair.Key] = pair.Value;
            return answer;
        }
    }
}
