// Stands in for a BS series camera (Peldatro.BSSeries): its CGIs /cgi-bin/<name>_cgi?action=get|set&user=..&pwd=.. (Key=Value lines,
// a set keeps what it changes), the user list pwdgrp_cgi (login:password:group, five slots), the polled alarm state
// alarmstate_cgi (one "Alarm Type=MotionDetection|SensorAlarm channel=N date=.. time=.." line an alarm, or "No Alarm")
// and the H.264 streams av{channel}_{profile} over RTSP (the plug-in asks on port 554).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BSeriesCamera;

namespace SeriesCamera
{
    /// <summary>
    /// Serves the camera's CGIs from per-name Key=Value stores that the constructor fills. Handle
    /// first checks the path and CGI name (NotFound), then the user and pwd query values
    /// (Unauthorized). It builds pwdgrp_cgi and alarmstate_cgi fresh on each request. For other
    /// CGIs, a get returns the store as CRLF lines, and a set writes every query pair except
    /// action, user, pwd and channel. GetProfile reads Resolution and FrameRate under the profile
    /// number plus one, and AudioFormat reads the audio store, so a set changes what the stream
    /// reports.
    /// </summary>
    public class BSCamera : SeriesDevice
    {
        private const int ChannelCount = 4;
        private readonly Dictionary<string, SettingsStore> scripts = new Dictionary<string, SettingsStore>();

        public BSCamera(SeriesOptions options) : base(options, "BS1114")
        {
            Script("systeminfo", "SoftwareVersion=V4.02.R11.00031", "HostName=" + Options.Name, "ChannelNum=" + ChannelCount);
            Script("videoformat", "VideoFormat=PAL");
            Script("audio", "AudioSwitch=open", "AudioType=G711", "AudioBitrate=64", "AudioInput=Mic");
            Script("videocoding",
                "EncType1=H.264", "Resolution1=1280*720", "FrameRate1=25", "BitflowType1=CBR", "KeyInterval1=50", "NormalBitrate1=1536", "ImageQuality1=Good",
                "EncType2=H.264", "Resolution2=640*360", "FrameRate2=15", "BitflowType2=VBR", "KeyInterval2=50", "NormalBitrate2=512", "ImageQuality2=Good");
            Script("network", "IPAddress=" + Options.Ip, "Subnetmask=255.0.0.0", "DefaultRouter=127.0.0.254", "DNSServer1=127.0.0.53",
                "DNSServer2=127.0.0.54", "WebPort=" + Options.HttpPort.ToString(CultureInfo.InvariantCulture), "DataPort=5000", "BootProto=none",
                "MACAddress=00:1A:2B:3C:4D:61");
            Script("ddns", "DDNSSwitch=close", "Domain=", "DdnsName=", "DdnsPass=", "Provider=3322", "ServerPort=30000");
            Script("videoparameter", "Lightness=128", "Contrast=128", "Saturation=128", "Sharpness=7", "Hue=128");
            Script("ptzsetting", "Title=PTZ Setting", "Protocol=PELCO-D", "Address=1", "HSpeed=32", "VSpeed=32");
        }

        private void Script(string name, params string[] pairs) => scripts[name + "_cgi"] = new SettingsStore(pairs);

        /// <summary>The Key=Value settings behind one CGI (pwdgrp_cgi and alarmstate_cgi are answered from the users and alarms).</summary>
        public SettingsStore Settings(string cgi) => scripts[cgi];

        protected override string StreamPaths => "(av{channel}_{profile}, channels 0-" + (ChannelCount - 1) + ")";

        protected override string[] AlarmKinds => new[] { "input", "motion" };

        public override int StreamProfile(string url) => RtspServer.AvProfile(url);

        public override string AudioFormat
        {
            get
            {
                var audio = scripts["audio_cgi"];
                if (!string.Equals(audio["AudioSwitch"], "open", StringComparison.OrdinalIgnoreCase))
                    return null;
                return (audio["AudioType"] ?? "").EndsWith("U", StringComparison.OrdinalIgnoreCase) ? "mulaw" : "alaw";
            }
        }

        protected override void GetProfile(int profile, out int width, out int height, out int frameRate)
        {
            var coding = scripts["videocoding_cgi"];
            string k = (profile + 1).ToString(CultureInfo.InvariantCulture);
            string[] size = (coding["Resolution" + k] ?? "640*360").Split('*');
            width = int.Parse(size[0], CultureInfo.InvariantCulture);
            height = int.Parse(size[1], CultureInfo.InvariantCulture);
            frameRate = int.TryParse(coding["FrameRate" + k], out int fps) && fps > 0 ? fps : 25;
        }

        protected override bool Handle(HttpRequest request)
        {
            var path = Regex.Match(request.Path, @"^/cgi-bin/(?<cgi>[a-z]+_cgi)$", RegexOptions.ExplicitCapture);
            if (!path.Success)
                return NotFound(request);
            string cgi = path.Groups["cgi"].Value;
            if (cgi != "pwdgrp_cgi" && cgi != "alarmstate_cgi" && !scripts.ContainsKey(cgi))
                return NotFound(request);
            if (!IsUser(request["user"], request["pwd"]))
                return Unauthorized(request);
            switch (cgi)
            {
                case "pwdgrp_cgi":
                    // the administrator and four empty slots (group 1, user)
                    return Text(request, Options.Login + ":" + Options.Password + ":0\r\n" +
                        string.Concat(Enumerable.Range(1, 4).Select(n => "user" + n + "::1\r\n")));
                case "alarmstate_cgi":
                    return Text(request, AlarmState());
            }
            var store = scripts[cgi];
            if (request["action"] == "set")
            {
                foreach (var pair in request.Query.Where(p => !new[] { "action", "user", "pwd", "channel" }.Contains(p.Key.ToLowerInvariant())))
                    store.Set(pair.Key, pair.Value);
                return Text(request, "OK\r\n");
            }
            return Text(request, store.ToText().Replace("\n", "\r\n"));
        }

        /// <summary>A line for each alarm on (an input is a sensor alarm of the channel of its number), or "No Alarm".</summary>
        private string AlarmState()
        {
            string now = DateTime.Now.ToString("yyyy-MM-dd' time='HH:mm:ss", CultureInfo.InvariantCulture);
            var lines = new StringBuilder();
            for (int channel = 0; channel < ChannelCount; channel++)
            {
                if (IsAlarmOn("motion", channel))
                    lines.Append("Alarm Type=MotionDetection channel=").Append(channel).Append(" date=").Append(now).Append("\r\n");
                if (IsAlarmOn("input", channel))
                    lines.Append("Alarm Type=SensorAlarm channel=").Append(channel).Append(" date=").Append(now).Append("\r\n");
            }
            return lines.Length > 0 ? lines.ToString() : "No Alarm\r\n";
        }
    }
}
