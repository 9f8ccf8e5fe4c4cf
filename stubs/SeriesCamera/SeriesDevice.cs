// Stands in for what every device of the BD, N, NVR (BDR), BS, SV and SM series shares here: its identity from the
// command line, its web server and RTSP server (the B series stand-in's, linked), its login, the alarm states that
// lines typed on standard input switch, and the log of what it was asked.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using BSeriesCamera;

namespace SeriesCamera
{
    /// <summary>
    /// Parses command-line switches into options, builds the device subclass named by the series,
    /// and starts its HTTP server, its RTSP server when it has video, and any extra servers,
    /// calling Stop if one of them fails. Each HTTP request is logged and passed to the subclass's
    /// Handle, and exceptions other than IOException are answered with a 500. Alarm states sit in a
    /// locked dictionary keyed by kind and index, and each real change raises a sequence number and
    /// wakes waiters, so feeds block in WaitAlarm until that number moves. Lines from standard
    /// input go to Execute, and the timers that switch its timed alarms off are disposed by Stop.
    /// </summary>
    public class SeriesOptions
    {
        public string Series = "";
        public string Ip = "127.0.0.1";
        public int HttpPort = 8080;
        public int RtspPort = 8554;
        /// <summary>TCP port of the BD motion and input feed (the plug-in's default).</summary>
        public int DetectorPort = 5656;
        public string Model = "";
        public string Login = "admin";
        public string Password = "admin";
        public string Name = "";
        /// <summary>How long an alarm raised without "on"/"off" stays on.</summary>
        public int AlarmSeconds = 5;
        public int ClipSeconds = 10;
        /// <summary>Folder for the clips made with ffmpeg; empty = a temporary folder.</summary>
        public string WorkFolder = "";

        public static SeriesOptions Parse(string[] args)
        {
            var options = new SeriesOptions();
            for (int i = 0; i < args.Length; i++)
            {
                string name = args[i];
                if (i + 1 >= args.Length)
                    throw new ArgumentException("No value for " + name);
                string value = args[++i];
                switch (name)
                {
                    case "--series": options.Series = value.ToUpperInvariant(); break;
                    case "--ip": options.Ip = IPAddress.Parse(value).ToString(); break;
                    case "--http": options.HttpPort = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--rtsp": options.RtspPort = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--detector": options.DetectorPort = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--model": options.Model = value; break;
                    case "--login": options.Login = value; break;
                    case "--password": options.Password = value; break;
                    case "--name": options.Name = value; break;
                    case "--alarm-seconds": options.AlarmSeconds = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--clip-seconds": options.ClipSeconds = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--work": options.WorkFolder = value; break;
                    default: throw new ArgumentException("Unknown option " + name);
                }
            }
            return options;
        }
    }

    public abstract class SeriesDevice : IRtspDevice, IDisposable
    {
        private readonly Dictionary<string, bool> alarms = new Dictionary<string, bool>();
        private readonly List<Timer> alarmTimers = new List<Timer>();
        private long alarmSeq;
        private HttpServer http;
        private RtspServer rtsp;

        public SeriesOptions Options { get; }
        public MediaClips Clips { get; }
        /// <summary>Requests served, in the form they are logged.</summary>
        public readonly List<string> Requests = new List<string>();
        public bool Quiet;

        /// <summary>The RTSP connections open now.</summary>
        public int Viewers => rtsp?.ClientCount ?? 0;

        /// <summary>The device for a series name (BD, N, NVR, BS, SV, SM).</summary>
        public static SeriesDevice Create(SeriesOptions options)
        {
            switch (options.Series)
            {
                case "BD": return new BDCamera(options);
                case "N": return new NCamera(options);
                case "NVR": return new BDRRecorder(options);
                case "BS": return new BSCamera(options);
                case "SV": return new SVCamera(options);
                case "SM": return new SMDevice(options);
                default: throw new ArgumentException("Unknown series '" + options.Series + "' (BD, N, NVR, BS, SV, SM)");
            }
        }

        protected SeriesDevice(SeriesOptions options, string defaultModel)
        {
            Options = options;
            if (string.IsNullOrEmpty(options.Model))
                options.Model = defaultModel;
            if (string.IsNullOrEmpty(options.Name))
                options.Name = options.Model;
            Clips = new MediaClips(string.IsNullOrEmpty(options.WorkFolder) ? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SeriesCamera") : options.WorkFolder,
                options.ClipSeconds);
        }

        #region IRtspDevice

        public string Realm => Options.Series + " " + Options.Model;
        public string ReportedIp => Options.Ip;
        public string Model => Options.Model;
        public virtual bool RtspAuthRequired => false;
        public virtual string AudioFormat => null;
        public abstract int StreamProfile(string url);

        public virtual bool IsUser(string name, string password) => name == Options.Login && password == Options.Password;

        /// <summary>The encoder settings of a profile.</summary>
        protected abstract void GetProfile(int profile, out int width, out int height, out int frameRate);

        public H264Clip GetVideoClip(int profile)
        {
            GetProfile(profile, out int width, out int height, out int frameRate);
            return Clips.GetVideo(width & ~1, height & ~1, frameRate, 2 * frameRate, 1024);
        }

        public byte[] GetAudioClip(string format) => Clips.GetAudio(format);

        /// <summary>The path of an RTSP URL without its address and track.</summary>
        protected static string RtspPath(string url)
        {
            var match = Regex.Match(url, @"^rtsp://[^/]*(?<path>/[^?]*)");
            string path = match.Success ? match.Groups["path"].Value : url;
            return Regex.Replace(path, @"/trackID=\d+$", "").TrimEnd('/');
        }

        #endregion

        public void Log(string message)
        {
            string line = DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + message;
            lock (Requests)
                Requests.Add(message);
            if (!Quiet)
                Console.WriteLine(line);
        }

        public void Start()
        {
            // the clips are made before anything answers, so that the first DESCRIBE does not wait for ffmpeg
            if (HasVideo)
                GetVideoClip(0);
            var address = IPAddress.Parse(Options.Ip);
            http = new HttpServer(Serve);
            rtsp = new RtspServer(this);
            try
            {
                http.Start(address, Options.HttpPort);
                if (HasVideo)
                    rtsp.Start(address, Options.RtspPort);
                StartMore(address);
            }
            catch
            {
                Stop();
                throw;
            }
            Log(string.Format(CultureInfo.InvariantCulture, "UP {0} series {1}: http {2}:{3}{4}", Options.Series, Options.Model, Options.Ip,
                Options.HttpPort, HasVideo ? ", rtsp " + Options.Ip + ":" + Options.RtspPort + " " + StreamPaths : ""));
        }

        /// <summary>False for a device without video (no RTSP server).</summary>
        protected virtual bool HasVideo => true;

        /// <summary>The stream paths the device serves, for the start line.</summary>
        protected abstract string StreamPaths { get; }

        /// <summary>Servers of a series beyond HTTP and RTSP.</summary>
        protected virtual void StartMore(IPAddress address)
        {
        }

        public virtual void Stop()
        {
            http?.Stop();
            rtsp?.Stop();
            lock (alarmTimers)
            {
                foreach (var timer in alarmTimers)
                    timer.Dispose();
                alarmTimers.Clear();
            }
        }

        public void Dispose() => Stop();

        private bool Serve(HttpRequest request)
        {
            Log("HTTP " + request.Method + " " + request.RawUrl);
            try
            {
                return Handle(request);
            }
            catch (Exception ex) when (!(ex is System.IO.IOException))
            {
                Log("HTTP error: " + ex.Message);
                HttpServer.WriteText(request, ex.Message, false, 500, "Internal Server Error");
                return false;
            }
        }

        /// <summary>Answers one request; false when the connection must close afterwards.</summary>
        protected abstract bool Handle(HttpRequest request);

        #region HTTP helpers

        /// <summary>The login and password of a Basic Authorization header, null without one.</summary>
        protected static string[] BasicCredentials(HttpRequest request)
        {
            if (!request.Headers.TryGetValue("Authorization", out string authorization) ||
                !authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return null;
            try
            {
                string pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
                int colon = pair.IndexOf(':');
                return colon < 0 ? null : new[] { pair.Substring(0, colon), pair.Substring(colon + 1) };
            }
            catch (FormatException)
            {
                return null;
            }
        }

        protected bool IsBasicUser(HttpRequest request)
        {
            string[] credentials = BasicCredentials(request);
            return credentials != null && IsUser(credentials[0], credentials[1]);
        }

        protected bool Unauthorized(HttpRequest request)
        {
            Log("HTTP 401 " + request.Path);
            HttpServer.WriteResponse(request, 401, "Unauthorized", "text/plain", new byte[0], request.KeepAlive,
                "WWW-Authenticate: Basic realm=\"" + Realm + "\"");
            return request.KeepAlive;
        }

        protected bool NotFound(HttpRequest request)
        {
            Log("HTTP 404 " + request.Path);
            HttpServer.WriteText(request, "Not Found", request.KeepAlive, 404, "Not Found");
            return request.KeepAlive;
        }

        protected static bool Text(HttpRequest request, string text, string contentType = "text/plain")
        {
            HttpServer.WriteResponse(request, 200, "OK", contentType, Encoding.UTF8.GetBytes(text), request.KeepAlive);
            return request.KeepAlive;
        }

        /// <summary>Starts an answer whose body runs until the connection closes (alarm feeds).</summary>
        protected static void StartStream(HttpRequest request, string contentType = "text/plain")
        {
            HttpServer.WriteResponse(request, 200, "OK", contentType, null, false);
        }

        protected static void Write(HttpRequest request, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            request.Stream.Write(bytes, 0, bytes.Length);
            request.Stream.Flush();
        }

        #endregion

        #region param trees (BD, N)

        /// <summary>The groups a request names (each group= value, comma-separated); empty for all.</summary>
        protected static List<string> Groups(HttpRequest request) =>
            request.Query.Where(p => string.Equals(p.Key, "group", StringComparison.OrdinalIgnoreCase))
                .SelectMany(p => p.Value.Split(',')).Select(g => g.Trim()).Where(g => g.Length > 0).ToList();

        /// <summary>The root.X=value lines of the keys inside the groups.</summary>
        protected static string Lines(SettingsStore store, List<string> groups)
        {
            var text = new StringBuilder();
            foreach (var item in store.Items)
                if (groups.Count == 0 || groups.Any(g => InGroup(item.Key, g)))
                    text.Append(item.Key).Append('=').Append(item.Value).Append("\r\n");
            return text.ToString();
        }

        private static bool InGroup(string key, string group)
        {
            string prefix = "root." + group;
            return key.Equals(prefix, StringComparison.OrdinalIgnoreCase) ||
                key.StartsWith(prefix + ".", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Sets the root.X=value pairs of an action=update request (the root. may be left out).</summary>
        protected static void Update(SettingsStore store, HttpRequest request)
        {
            foreach (var pair in request.Query.Where(p => !string.Equals(p.Key, "action", StringComparison.OrdinalIgnoreCase)))
                store.Set(pair.Key.StartsWith("root.", StringComparison.OrdinalIgnoreCase) ? pair.Key : "root." + pair.Key, pair.Value);
        }

        #endregion

        #region Alarms

        /// <summary>Changes one alarm (input, motion); a change wakes the feeds that wait for one.</summary>
        public void SetAlarm(string kind, int index, bool on)
        {
            lock (alarms)
            {
                string key = kind + index.ToString(CultureInfo.InvariantCulture);
                alarms.TryGetValue(key, out bool was);
                if (was == on)
                    return;
                alarms[key] = on;
                alarmSeq++;
                Monitor.PulseAll(alarms);
            }
            Log("ALARM " + kind + " " + index + (on ? " on" : " off"));
        }

        public bool IsAlarmOn(string kind, int index)
        {
            lock (alarms)
                return alarms.TryGetValue(kind + index.ToString(CultureInfo.InvariantCulture), out bool on) && on;
        }

        public long AlarmSeq
        {
            get { lock (alarms) return alarmSeq; }
        }

        /// <summary>Waits until an alarm changes after seq, or the time passes; returns the current seq.</summary>
        public long WaitAlarm(long seq, int milliseconds)
        {
            lock (alarms)
            {
                if (alarmSeq == seq)
                    Monitor.Wait(alarms, milliseconds);
                return alarmSeq;
            }
        }

        /// <summary>The kinds of alarm this device's feeds report (input, motion).</summary>
        protected abstract string[] AlarmKinds { get; }

        /// <summary>A line typed on standard input: "input [N] [on|off]", "motion [N] [on|off]", "status".</summary>
        public string Execute(string line)
        {
            string[] words = line.Trim().ToLowerInvariant().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return "";
            if (words[0] == "status")
                return string.Format(CultureInfo.InvariantCulture, "{0} series {1}, http {2}:{3}, rtsp {4}, alarms on: {5}", Options.Series, Options.Model,
                    Options.Ip, Options.HttpPort, Options.RtspPort, string.Join(" ", AlarmKinds.SelectMany(k => Enumerable.Range(0, 4).Where(i => IsAlarmOn(k, i)).Select(i => k + i))));
            if (!AlarmKinds.Contains(words[0]))
                return "Commands: " + string.Join(" ", AlarmKinds.Select(k => k + " [N] [on|off],")) + " status, quit";
            int index = 0;
            int next = 1;
            if (words.Length > next && int.TryParse(words[next], NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
                next++;
            string state = words.Length > next ? words[next] : "";
            if (state == "on" || state == "off")
            {
                SetAlarm(words[0], index, state == "on");
                return words[0] + " " + index + " " + state;
            }
            SetAlarm(words[0], index, true);
            Timer timer = null;
            timer = new Timer(_ =>
            {
                SetAlarm(words[0], index, false);
                lock (alarmTimers)
                    alarmTimers.Remove(timer);
                timer.Dispose();
            });
            lock (alarmTimers)
                alarmTimers.Add(timer);
            timer.Change(Options.AlarmSeconds * 1000, Timeout.Infinite);
            return words[0] + " " + index + " on for " + Options.AlarmSeconds + " s";
        }

        #endregion
    }
}
