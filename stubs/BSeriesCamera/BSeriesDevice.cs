// Stands in for one B series device (a camera, or an intercom for an intercom model): its settings, users,
// clock and alarms, and the servers it answers on (HTTP CGI, RTSP, data port, LAN search); reboots and resets
// to defaults as the device does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace BSeriesCamera
{
    public class BSeriesDevice : IDisposable, IRtspDevice
    {
        private readonly object sync = new object();
        private Dictionary<string, SettingsStore> stores;
        private SettingsStore parameters;
        private List<DeviceUser> users;
        private TimeSpan clockOffset;
        private HttpServer http;
        private RtspServer rtsp;
        private DataPortServer data;
        private SearchResponder search;
        private bool started;
        private int rebooting;

        /// <summary>The identity and addresses the device was started with (its factory state).</summary>
        public DeviceOptions Options { get; }
        public AlarmHub Alarms { get; } = new AlarmHub();
        public MediaClips Clips { get; }
        public string Firmware { get; private set; }
        public string Uuid { get; }
        public string Realm => "BSeries " + Options.Model;
        public string Model => Options.Model;

        /// <summary>True while the device answers (false while it reboots).</summary>
        public bool IsUp { get; private set; }
        public int HttpPort { get; private set; }
        public int RtspPort { get; private set; }
        public int DataPort { get; private set; }
        public string ListenIp { get; private set; }
        public int Reboots { get; private set; }

        /// <summary>Talk audio bytes received so far (transmitaudio_cgi, audio/transmit.cgi).</summary>
        public long TalkBytes;
        /// <summary>Name and size of the last file uploaded (firmware, sound, settings).</summary>
        public string LastUploadName { get; internal set; }
        public long LastUploadSize { get; internal set; }
        /// <summary>Requests served, in the form they are logged.</summary>
        public readonly List<string> Requests = new List<string>();

        /// <summary>Every log line (also written to standard output unless <see cref="Quiet"/>).</summary>
        public event Action<string> Logged;
        public bool Quiet;

        public BSeriesDevice(DeviceOptions options)
        {
            options.Complete();
            Options = options.Clone();
            Uuid = string.Format(CultureInfo.InvariantCulture, "BSERIES-{0}-{1:D8}", Options.Mac.Replace("-", ""), Options.DeviceId);
            Clips = new MediaClips(Options.WorkFolder, Options.ClipSeconds);
            LoadFactorySettings(false);
            Alarms.Clock = () => Now;
        }

        #region Settings

        private void LoadFactorySettings(bool keepNetwork)
        {
            lock (sync)
            {
                var factory = FactorySettings.Create(Options);
                if (keepNetwork && stores != null)
                    foreach (string cgi in FactorySettings.NetworkCgis)
                        if (stores.TryGetValue(cgi, out SettingsStore kept))
                            factory[cgi] = kept;
                stores = factory;
                parameters = FactorySettings.CreateParams();
                users = FactorySettings.CreateUsers(Options);
                clockOffset = TimeSpan.Zero;
                Firmware = Options.Firmware;
            }
        }

        /// <summary>The settings of one CGI (created empty for a CGI the device has no defaults for).</summary>
        public SettingsStore Store(string cgi)
        {
            lock (sync)
            {
                if (!stores.TryGetValue(cgi, out SettingsStore store))
                    stores[cgi] = store = new SettingsStore();
                return store;
            }
        }

        public IEnumerable<string> StoreNames
        {
            get { lock (sync) return stores.Keys.OrderBy(k => k, StringComparer.Ordinal).ToList(); }
        }

        /// <summary>The param.cgi tree ("root.Group.Name" keys).</summary>
        public SettingsStore Parameters
        {
            get { lock (sync) return parameters; }
        }

        public List<DeviceUser> Users
        {
            get { lock (sync) return users; }
        }

        public DeviceUser FindUser(string name, string password)
        {
            lock (sync)
                return users.FirstOrDefault(u => u.Name == name && u.Password == password);
        }

        /// <summary>The device clock (this machine's clock moved by what date_cgi set).</summary>
        public DateTime Now
        {
            get { lock (sync) return DateTime.Now + clockOffset; }
        }

        public void SetClock(DateTime time)
        {
            lock (sync)
                clockOffset = time - DateTime.Now;
        }

        public string ReportedIp => Store("network_cgi")["IPAddress"] ?? Options.ReportedIp;

        public bool IsUser(string name, string password) => FindUser(name, password) != null;

        public int StreamProfile(string url) => RtspServer.AvProfile(url);

        public bool RtspAuthRequired => string.Equals(Store("rtsp_cgi")["RtspAuth"], "open", StringComparison.OrdinalIgnoreCase);

        /// <summary>"alaw" or "mulaw" for the RTSP audio track, null when audio is switched off.</summary>
        public string AudioFormat
        {
            get
            {
                var audio = Store("audio_cgi");
                if (!string.Equals(audio["AudioSwitch"], "open", StringComparison.OrdinalIgnoreCase))
                    return null;
                return string.Equals(audio["AudioType"], "G.711U", StringComparison.OrdinalIgnoreCase) ? "mulaw" : "alaw";
            }
        }

        /// <summary>The encoder settings of a profile (0 main, 1 sub) as videocoding_cgi holds them.</summary>
        public void GetProfile(int profile, out int width, out int height, out int frameRate, out int keyInterval, out int bitrate)
        {
            var coding = Store("videocoding_cgi");
            string k = (profile == 0 ? 1 : 2).ToString(CultureInfo.InvariantCulture);
            width = profile == 0 ? 1280 : 640;
            height = profile == 0 ? 720 : 360;
            string[] size = (coding["Resolution" + k] ?? "").Split('*', 'x');
            if (size.Length == 2 && int.TryParse(size[0], out int w) && int.TryParse(size[1], out int h) && w > 0 && h > 0)
            {
                width = w & ~1;
                height = h & ~1;
            }
            frameRate = Number(coding["FrameRate" + k], 25, 1, 60);
            keyInterval = Number(coding["KeyInterval" + k], 2 * frameRate, 1, 1000);
            bitrate = Number(coding["NormalBitrate" + k], 1024, 32, 20000);
        }

        private static int Number(string text, int fallback, int min, int max)
        {
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) && value >= min && value <= max ? value : fallback;
        }

        public H264Clip GetVideoClip(int profile)
        {
            GetProfile(profile, out int width, out int height, out int frameRate, out int keyInterval, out int bitrate);
            return Clips.GetVideo(width, height, frameRate, keyInterval, bitrate);
        }

        public byte[] GetAudioClip(string format)
        {
            return Clips.GetAudio(format);
        }

        /// <summary>The settings as backup.cgi hands them out: "[cgi]" sections of Key=Value lines.</summary>
        public string ExportSettings()
        {
            var text = new StringBuilder();
            foreach (string name in StoreNames)
            {
                text.Append('[').Append(name).Append("]\n");
                text.Append(Store(name).ToText());
            }
            text.Append("[param.cgi]\n").Append(Parameters.ToText());
            return text.ToString();
        }

        /// <summary>Takes settings back from an <see cref="ExportSettings"/> text; returns the number of keys set.</summary>
        public int ImportSettings(string text)
        {
            int count = 0;
            SettingsStore store = null;
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                if (line.StartsWith("[", StringComparison.Ordinal) && line.EndsWith("]", StringComparison.Ordinal))
                {
                    string name = line.Substring(1, line.Length - 2);
                    store = name == "param.cgi" ? Parameters : Store(name);
                    continue;
                }
                int i = line.IndexOf('=');
                if (store == null || i <= 0)
                    continue;
                store.Set(line.Substring(0, i), line.Substring(i + 1));
                count++;
            }
            return count;
        }

        #endregion

        #region Life cycle

        public void Log(string message)
        {
            string line = DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + message;
            lock (Requests)
            {
                Requests.Add(message);
                if (Requests.Count > 5000)
                    Requests.RemoveRange(0, 1000);
            }
            if (!Quiet)
                Console.WriteLine(line);
            Logged?.Invoke(line);
        }

        /// <summary>Makes the clips and starts answering on the addresses the settings give.</summary>
        public void Start()
        {
            lock (sync)
            {
                if (started)
                    return;
                var network = Store("network_cgi");
                HttpPort = Number(network["WebPort"] ?? network["Port"], Options.HttpPort, 1, 65535);
                DataPort = Number(network["DataPort"], Options.DataPort, 1, 65535);
                RtspPort = Number(Store("rtsp_cgi")["RtspPort"], Options.RtspPort, 1, 65535);
                ListenIp = ChooseListenAddress(network["IPAddress"]);
            }
            // the clips are made before anything answers, so that the first DESCRIBE does not wait for ffmpeg
            GetVideoClip(0);
            GetVideoClip(1);
            if (AudioFormat != null)
                GetAudioClip(AudioFormat);

            var address = IPAddress.Parse(ListenIp);
            var handler = new CgiHandler(this);
            http = new HttpServer(handler.Handle);
            rtsp = new RtspServer(this);
            data = new DataPortServer(this);
            search = new SearchResponder(this);
            try
            {
                http.Start(address, HttpPort);
                rtsp.Start(address, RtspPort);
                data.Start(address, DataPort);
                try
                {
                    search.Start(Options.SearchPort);
                }
                catch (SocketException ex)
                {
                    Log("SEARCH port " + Options.SearchPort + " not available: " + ex.Message);
                }
            }
            catch
            {
                StopServers();
                throw;
            }
            lock (sync)
            {
                started = true;
                IsUp = true;
            }
            Log(string.Format(CultureInfo.InvariantCulture, "UP {0} {1} firmware {2}: http {3}:{4}, rtsp {3}:{5} (av0_0, av0_1), data {3}:{6}, search udp {7}",
                Options.IsIntercom ? "intercom" : "camera", Options.Model, Firmware, ListenIp, HttpPort, RtspPort, DataPort, Options.SearchPort));
        }

        /// <summary>Stops answering (a device switched off).</summary>
        public void Stop()
        {
            lock (sync)
            {
                if (!started)
                    return;
                started = false;
                IsUp = false;
            }
            StopServers();
            Alarms.Reset();
            Log("DOWN");
        }

        private void StopServers()
        {
            http?.Stop();
            rtsp?.Stop();
            data?.Stop();
            search?.Stop();
        }

        /// <summary>
        /// Goes away for <see cref="DeviceOptions.RebootSeconds"/> and comes back with the ports the settings now name;
        /// returns at once (the reboot runs in the background) unless <paramref name="wait"/>.
        /// </summary>
        public void Reboot(bool wait = false)
        {
            if (Interlocked.CompareExchange(ref rebooting, 1, 0) != 0)
                return;
            var thread = new Thread(() =>
            {
                try
                {
                    // the answer to the request that asked for it goes out first
                    Thread.Sleep(300);
                    Log("REBOOT (" + Options.RebootSeconds + " s)");
                    Stop();
                    Thread.Sleep(TimeSpan.FromSeconds(Math.Max(0, Options.RebootSeconds)));
                    Reboots++;
                    Start();
                }
                catch (Exception ex)
                {
                    Log("REBOOT failed: " + ex.Message);
                }
                finally
                {
                    Interlocked.Exchange(ref rebooting, 0);
                }
            }) { IsBackground = true, Name = "Reboot" };
            thread.Start();
            if (wait)
                thread.Join();
        }

        /// <summary>Returns to the factory settings (the network settings stay when <paramref name="keepNetwork"/>) and reboots.</summary>
        public void ResetToDefaults(bool keepNetwork, bool wait = false)
        {
            LoadFactorySettings(keepNetwork);
            Log("RESET to defaults" + (keepNetwork ? " (network kept)" : ""));
            Reboot(wait);
        }

        /// <summary>
        /// Raises an alarm: on, off, or (state null) on for <see cref="DeviceOptions.AlarmSeconds"/>; an output that
        /// is switched on without a state goes off after its controller delay.
        /// </summary>
        public void RaiseAlarm(AlarmKind kind, int index, bool? on = null, string extra = "")
        {
            if (on.HasValue)
                Alarms.Set(kind, index, on.Value, extra);
            else
                Alarms.Pulse(kind, index, TimeSpan.FromSeconds(Options.AlarmSeconds), extra);
        }

        /// <summary>Opens output (relay) N as alarmout_cgi does: on, and off after the controller's delay for it.</summary>
        public void SetOutput(int index, bool on, string extra = "")
        {
            if (!on)
            {
                Alarms.Set(AlarmKind.Output, index, false);
                return;
            }
            string delay = Store("controller_cgi")["Delay" + Math.Max(1, index).ToString(CultureInfo.InvariantCulture)];
            double seconds = double.TryParse(delay, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) && d > 0 ? d : Options.AlarmSeconds;
            Alarms.Pulse(AlarmKind.Output, index, TimeSpan.FromSeconds(seconds), extra);
        }

        private string ChooseListenAddress(string configured)
        {
            if (Options.Ip == "0.0.0.0" || string.IsNullOrEmpty(configured) || configured == Options.Ip)
                return Options.Ip;
            // a new address set through network_cgi is taken when this machine has it
            try
            {
                var probe = new TcpListener(IPAddress.Parse(configured), 0);
                probe.Start();
                probe.Stop();
                return configured;
            }
            catch (Exception)
            {
                return Options.Ip;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        #endregion

        #region Standard input commands

        /// <summary>
        /// Runs one command line: input [N] [on|off], call [N|sos], motion [N] [on|off], output [N] [on|off] [RFID:key|CODE:code],
        /// pir [on|off], doorbell [N] [long], tamper [N] [on|off], reboot, reset [network], status. Returns what to print.
        /// </summary>
        public string Execute(string line)
        {
            string[] words = (line ?? "").Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return "";
            string command = words[0].ToLowerInvariant();
            int index = 0;
            bool? state = null;
            string extra = "";
            foreach (string word in words.Skip(1))
            {
                string w = word.ToLowerInvariant();
                if (w == "on" || w == "1/" || w == "/")
                    state = true;
                else if (w == "off" || w == "\\")
                    state = false;
                else if (int.TryParse(w, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n))
                    index = n;
                else
                    extra = word;
            }
            switch (command)
            {
                case "input":
                case "sensor":
                    RaiseAlarm(AlarmKind.Input, index, state, extra);
                    return "input " + index + Describe(state);
                case "call":
                    if (string.Equals(extra, "sos", StringComparison.OrdinalIgnoreCase))
                        extra = "SOS";
                    else if (words.Length > 1 && int.TryParse(words[1], out int room))
                    {
                        // "call N": a call from apartment N on input 0
                        extra = room.ToString(CultureInfo.InvariantCulture);
                        index = 0;
                    }
                    RaiseAlarm(AlarmKind.Input, index, state, extra);
                    return "call " + (extra.Length > 0 ? extra : "") + Describe(state);
                case "motion":
                    RaiseAlarm(AlarmKind.Motion, index, state);
                    return "motion zone " + index + Describe(state);
                case "output":
                case "relay":
                case "door":
                    if (state == false)
                        SetOutput(index, false);
                    else if (state == true)
                        Alarms.Set(AlarmKind.Output, index, true, extra);
                    else
                        SetOutput(index, true, extra);
                    return "output " + index + Describe(state);
                case "pir":
                    RaiseAlarm(AlarmKind.Pir, 0, state);
                    return "pir" + Describe(state);
                case "doorbell":
                    RaiseAlarm(AlarmKind.Doorbell, index, state, extra.ToUpperInvariant());
                    return "doorbell " + index + Describe(state);
                case "tamper":
                    RaiseAlarm(AlarmKind.Tamper, index, state);
                    return "tamper " + index + Describe(state);
                case "reboot":
                    Reboot();
                    return "rebooting";
                case "reset":
                    ResetToDefaults(extra == "network");
                    return "reset to defaults";
                case "status":
                    return Status();
                default:
                    return "unknown command: " + line + "\n" + DeviceOptions.Usage;
            }
        }

        private static string Describe(bool? state)
        {
            return state == null ? " on (pulse)" : state.Value ? " on" : " off";
        }

        public string Status()
        {
            var text = new StringBuilder();
            text.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2}, ip {3}, http {4}, rtsp {5}, data {6}, reboots {7}\n",
                Options.Model, Firmware, IsUp ? "up" : "down", ReportedIp, HttpPort, RtspPort, DataPort, Reboots);
            text.AppendFormat(CultureInfo.InvariantCulture, "users: {0}\n", string.Join(", ", Users.Select(u => u.Name + "(" + u.Level + ")")));
            text.AppendFormat(CultureInfo.InvariantCulture, "active alarms: {0}\n", string.Join(", ", Alarms.Active.Select(a => a.Kind + " " + a.Index)));
            text.AppendFormat(CultureInfo.InvariantCulture, "talk bytes: {0}, last upload: {1} ({2} bytes)", Interlocked.Read(ref TalkBytes), LastUploadName ?? "-", LastUploadSize);
            return text.ToString();
        }

        #endregion
    }
}
