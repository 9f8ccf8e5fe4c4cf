// Stands in for an SV series camera (Peldatro.SVSeries): admin.cgi, operator.cgi and viewer.cgi with Basic auth, answering
// ?action=get.<group>&format=inf with key=value lines (a set.<group> keeps what it changes), the model query the device
// probe sends (get.Model), the alarm feed notify.fcgi (md#= and input#= active|inactive, answered at a change or after
// 2 s), the talk upload audio.fcgi (G.711 after a PUT whose Cookie carries login and password) and the H.264 streams at
// the profiles' URLs (media_profile_url_N), with G.711 audio, over RTSP.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using BSeriesCamera;

namespace SeriesCamera
{
    public class SVCamera : SeriesDevice
    {
        /// <summary>The talk audio received (G.711 mu-law).</summary>
        public readonly System.IO.MemoryStream TalkAudio = new System.IO.MemoryStream();
        private readonly Dictionary<string, SettingsStore> groups = new Dictionary<string, SettingsStore>(StringComparer.OrdinalIgnoreCase);

        public SVCamera(SeriesOptions options) : base(options, "SV3216M")
        {
            string ip = Options.Ip;
            Group("system.information", "system_software_version=51.7.58.76.2", "model=" + Options.Model, "system_misc_devicename=" + Options.Name,
                "network_interface_info_hwaddress_0=00:1A:2B:3C:4D:62");
            Group("system.user", "security_user_username_0=" + Options.Login, "security_user_userlevel_0=0");
            Group("network.general", "network_interface_ipv4_manual_address=" + ip, "network_interface_ipv4_manual_netmask=255.0.0.0",
                "network_interface_ipv4_manual_gateway=127.0.0.254", "network_dnsinformation_dnsmanual_0=127.0.0.53", "network_interface_ipv4_dhcp=0");
            Group("network.advanced", "network_protocol_port_0=" + Options.HttpPort.ToString(CultureInfo.InvariantCulture),
                "network_protocol_port_4=" + Options.RtspPort.ToString(CultureInfo.InvariantCulture));
            Group("network.ddns", "network_ddns_enable=0");
            Group("vca.license", "vca_license_status=0");
            Group("event.motion.detection", "event_rule_triggerbymotion_enable_0=1");
            Group("event.configuration", "event_rule_triggerbymotion_enable_0=1");
            Group("camera.setting", "imaging_settings_brightness=50", "imaging_settings_powerlinefreq=0");
            Group("video.general",
                "media_profile_enabled_0=1", "media_profile_url_0=/main", "media_profile_codec_0=1", "media_profile_resolution_width_0=1280",
                "media_profile_resolution_height_0=720", "media_profile_framerate_0=25", "media_profile_ratecontrol_targetbitrate_0=2048", "media_profile_gop_0=50",
                "media_profile_enabled_1=1", "media_profile_url_1=/sub", "media_profile_codec_1=1", "media_profile_resolution_width_1=640",
                "media_profile_resolution_height_1=360", "media_profile_framerate_1=15", "media_profile_ratecontrol_targetbitrate_1=512", "media_profile_gop_1=30");
            Group("video.resolutions", "media_resolution_width_supported_0[0]=1280", "media_resolution_height_supported_0[0]=720",
                "media_resolution_width_supported_1[0]=640", "media_resolution_height_supported_1[0]=360");
            Group("video.bitrates", "media_bitrate_supproted_0[0]=512", "media_bitrate_supproted_0[1]=2048");
            Group("audio", "audio_setting_enabled=1", "audio_setting_codec=3", "sample_rate=0");
            Group("system.datetime", "system_datetime_timezone_tz=+0", "system_datetime_datetimetype=0", "system_datetime_ntp_server_address=pool.ntp.org",
                "system_datetime_ntp_interval=60");
        }

        private const string DateTimeKey = "system_datetime_localdatetime_";
        private static readonly string[] DateTimeParts = { "date_year", "date_month", "date_day", "time_hour", "time_minute", "time_second" };
        private TimeSpan clockOffset;

        /// <summary>The camera's clock: this machine's, moved by what set.system.datetime set.</summary>
        private DateTime Now => DateTime.Now + clockOffset;

        private void Group(string name, params string[] pairs) => groups[name] = new SettingsStore(pairs);

        /// <summary>The key=value settings of one group (get.&lt;group&gt;).</summary>
        public SettingsStore Settings(string group) => groups[group];

        protected override string StreamPaths => "(" + string.Join(", ", Profiles().Select(p => p.Value)) + ")";

        protected override string[] AlarmKinds => new[] { "input", "motion" };

        /// <summary>G.711 A-law audio (codec 3) while audio is on.</summary>
        public override string AudioFormat => groups["audio"]["audio_setting_enabled"] == "1" && groups["audio"]["audio_setting_codec"] == "3" ? "alaw" : null;

        /// <summary>The enabled profiles' numbers and URLs.</summary>
        private IEnumerable<KeyValuePair<int, string>> Profiles()
        {
            var video = groups["video.general"];
            for (int n = 0; video.Contains("media_profile_url_" + n); n++)
                if (video["media_profile_enabled_" + n] == "1")
                    yield return new KeyValuePair<int, string>(n, video["media_profile_url_" + n]);
        }

        public override int StreamProfile(string url)
        {
            string path = RtspPath(url);
            foreach (var profile in Profiles())
                if (path == "/" + profile.Value.TrimStart('/'))
                    return profile.Key;
            return -1;
        }

        protected override void GetProfile(int profile, out int width, out int height, out int frameRate)
        {
            var video = groups["video.general"];
            string n = profile.ToString(CultureInfo.InvariantCulture);
            width = int.TryParse(video["media_profile_resolution_width_" + n], out int w) ? w : 640;
            height = int.TryParse(video["media_profile_resolution_height_" + n], out int h) ? h : 360;
            frameRate = int.TryParse(video["media_profile_framerate_" + n], out int fps) && fps > 0 ? fps : 25;
        }

        protected override bool Handle(HttpRequest request)
        {
            if (request.Method == "PUT" && request.Path == "/cgi-bin/audio.fcgi")
                return Talk(request);
            bool cgi = Regex.IsMatch(request.Path, "^/cgi-bin/(admin/admin|operator/operator|viewer/viewer)\\.cgi$");
            if (!cgi && request.Path != "/cgi-bin/notify.fcgi")
                return NotFound(request);
            if (!IsBasicUser(request))
                return Unauthorized(request);
            if (!cgi)
                return Notify(request);
            string action = request["action"] ?? "";
            if (action == "get.Model")
                return Text(request, "System_DeviceInformation_Vender = 'Peldatro'\r\nSystem_DeviceInformation_MarketingName = '" + Options.Model + "'\r\n");
            int dot = action.IndexOf('.');
            if (dot < 0 || !groups.TryGetValue(action.Substring(dot + 1), out SettingsStore store))
                return NotFound(request);
            switch (action.Substring(0, dot))
            {
                case "get":
                    string clock = "";
                    if (store == groups["system.datetime"])
                    {
                        var now = Now;
                        var parts = new[] { now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second };
                        clock = string.Concat(DateTimeParts.Select((part, i) => DateTimeKey + part + "=" + parts[i] + "\r\n"));
                    }
                    return Text(request, clock + store.ToText().Replace("\n", "\r\n"));
                case "set":
                    var values = request.Query.Where(p => p.Key != "action" && p.Key != "format").ToList();
                    var time = DateTimeParts.Select(part => values.FirstOrDefault(p => p.Key == DateTimeKey + part).Value).ToArray();
                    if (time.All(t => int.TryParse(t, out int _)))
                    {
                        var n = time.Select(t => int.Parse(t, CultureInfo.InvariantCulture)).ToArray();
                        clockOffset = new DateTime(n[0], n[1], n[2], n[3], n[4], n[5]) - DateTime.Now;
                    }
                    foreach (var pair in values.Where(p => !p.Key.StartsWith(DateTimeKey, StringComparison.Ordinal)))
                        store.Set(pair.Key, pair.Value);
                    return Text(request, "");
                default:
                    return NotFound(request);
            }
        }

        /// <summary>The motion and input states, once one changes or 2 s have passed.</summary>
        private bool Notify(HttpRequest request)
        {
            WaitAlarm(AlarmSeq, 2000);
            return Text(request, "md#=" + (IsAlarmOn("motion", 0) ? "active" : "inactive") + "\r\ninput#=" + (IsAlarmOn("input", 0) ? "active" : "inactive") + "\r\n");
        }

        /// <summary>Talk: a PUT with base64 login and password in its Cookie, then audio until the client leaves.</summary>
        private bool Talk(HttpRequest request)
        {
            request.Headers.TryGetValue("Cookie", out string cookie);
            string[] login = (cookie ?? "").Split(';').Select(c => System.Text.Encoding.Default.GetString(Convert.FromBase64String(c.Trim()))).ToArray();
            if (login.Length != 2 || !IsUser(login[0], login[1]))
                return Unauthorized(request);
            HttpServer.WriteResponse(request, 200, "OK", null, null, true);
            var buffer = new byte[4096];
            int read;
            while ((read = request.Stream.Read(buffer, 0, buffer.Length)) > 0)
                lock (TalkAudio)
                    TalkAudio.Write(buffer, 0, read);
            Log("TALK ended, " + TalkAudio.Length + " bytes received");
            return false;
        }
    }
}
