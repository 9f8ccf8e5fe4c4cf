// Stands in for the CGI programs of a B series device (/cgi-bin/...): get/set of the settings CGIs (a set is
// read back by a later get), users (pwdgrp_cgi), clock (date_cgi), param.cgi, snapshots, PTZ, outputs, reboot,
// reset to defaults, firmware and file uploads, settings backup/restore, talk audio and the alarm CGIs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace BSeriesCamera
{
    public class CgiHandler
    {
        /// <summary>Query names that address the request and are not settings.</summary>
        private static readonly HashSet<string> Reserved = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "action", "user", "pwd", "channel", "group", "_",
        };

        /// <summary>Settings whose change makes the device restart (it says "Device is rebooting").</summary>
        private static readonly Dictionary<string, string[]> RebootKeys = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "network_cgi", new[] { "IPAddress", "SubnetMask", "DefaultRouter", "Port", "WebPort", "DataPort", "BootProto" } },
            { "rtsp_cgi", new[] { "RtspPort" } },
            { "videoformat_cgi", new[] { "VideoFormat" } },
        };

        private static readonly Regex Password = new Regex(@"(pwd|password)=[^&]*", RegexOptions.IgnoreCase);

        private readonly BSeriesDevice device;
        private int talking;

        public CgiHandler(BSeriesDevice device)
        {
            this.device = device;
        }

        /// <summary>Answers one HTTP request; false when the connection closes afterwards.</summary>
        public bool Handle(HttpRequest request)
        {
            device.Log("HTTP " + request.Method + " " + Password.Replace(request.RawUrl, "$1=***"));
            try
            {
                return Dispatch(request);
            }
            catch (IOException)
            {
                return false;
            }
            catch (SocketException)
            {
                return false;
            }
            catch (ObjectDisposedException)
            {
                return false;
            }
            catch (Exception ex)
            {
                device.Log("HTTP error: " + ex);
                try
                {
                    HttpServer.WriteText(request, "Request failed: internal error\n", false, 500, "Internal Server Error");
                }
                catch (Exception)
                {
                }
                return false;
            }
        }

        private bool Dispatch(HttpRequest request)
        {
            string path = request.Path;
            if (path == "/" || path == "/index.html")
            {
                string page = "<html><head><title>" + device.Options.Model + "</title></head><body>" + device.Options.Model +
                    " " + device.Firmware + "</body></html>";
                HttpServer.WriteResponse(request, 200, "OK", "text/html", Encoding.UTF8.GetBytes(page), request.KeepAlive);
                return request.KeepAlive;
            }

            bool isPage = path.Equals("/sysinfo.asp", StringComparison.OrdinalIgnoreCase);
            if (!isPage && !path.StartsWith("/cgi-bin/", StringComparison.OrdinalIgnoreCase))
            {
                HttpServer.WriteText(request, "Not Found\n", request.KeepAlive, 404, "Not Found");
                return request.KeepAlive;
            }

            var user = Authenticate(request);
            if (user == null)
            {
                // the whole request is read before answering, so that the client can send it again with credentials
                if (request.ContentLength > 0 && request.ContentLength < 64 * 1024 * 1024)
                    request.ReadWholeBody();
                HttpServer.WriteResponse(request, 401, "Unauthorized", "text/plain", Encoding.ASCII.GetBytes("401 Unauthorized\n"),
                    request.ContentLength >= 0 && request.KeepAlive, "WWW-Authenticate: Basic realm=\"" + device.Realm + "\"");
                return request.ContentLength >= 0 && request.KeepAlive;
            }

            if (isPage)
            {
                string page = "<html><body><form name=\"outcfg_frm\"><input name=\"sys_ver\"></form><script>\n" +
                    "document.outcfg_frm.sys_ver.value='" + device.Firmware + "';\n" +
                    "$s(\"page_ver\").value=\"" + device.Options.WebVersion + "\";\n</script></body></html>";
                HttpServer.WriteResponse(request, 200, "OK", "text/html", Encoding.UTF8.GetBytes(page), request.KeepAlive);
                return request.KeepAlive;
            }

            string name = path.Substring("/cgi-bin/".Length);
            string action = (request["action"] ?? "").ToLowerInvariant();
            switch (name.ToLowerInvariant())
            {
                case "systeminfo_cgi":
                    return Reply(request, SystemInfo());
                case "pwdgrp_cgi":
                    return Users(request, user, action);
                case "date_cgi":
                    return Date(request, user, action);
                case "param.cgi":
                case "admin/param.cgi":
                    return Params(request, user, action);
                case "images_cgi":
                case "jpg/image.cgi":
                    return Snapshot(request);
                case "restart_cgi":
                    if (!IsAdmin(request, user))
                        return false;
                    Reply(request, "OK\nDevice is rebooting\n", false);
                    device.Reboot();
                    return false;
                case "factorydefault_cgi":
                case "hardfactorydefault_cgi":
                    if (!IsAdmin(request, user))
                        return false;
                    Reply(request, "OK\nDevice is rebooting\n", false);
                    device.ResetToDefaults(name.ToLowerInvariant() == "factorydefault_cgi");
                    return false;
                case "upgrade_cgi":
                    return Upload(request, user, "upgrade_cgi");
                case "backup.cgi":
                    if (!IsAdmin(request, user))
                        return false;
                    HttpServer.WriteResponse(request, 200, "OK", "application/octet-stream", Encoding.UTF8.GetBytes(device.ExportSettings()),
                        request.KeepAlive, "Content-Disposition: attachment; filename=\"config.bak\"");
                    return request.KeepAlive;
                case "config_cgi":
                    if (action == "restore")
                        return Restore(request, user);
                    return Settings(request, user, name, action);
                case "transmitaudio_cgi":
                case "audio/transmit.cgi":
                    return Talk(request, name);
                case "alarmout_cgi":
                    return Output(request, user);
                case "controller_cgi":
                    if (action == "get" || action == "")
                        return Reply(request, ControllerState());
                    return Settings(request, user, name, action);
                case "intercom_cgi":
                    if (action == "fwversion")
                        return Reply(request, "FwVersion=" + device.Firmware + "\n");
                    if (action == "upgrade")
                        return Upload(request, user, "intercom_cgi");
                    if (action == "maindoor" || action == "altdoor")
                    {
                        int door = action == "maindoor" ? 1 : 2;
                        device.SetOutput(door, true);
                        device.Log("OUTPUT " + door + " on (" + action + ")");
                        return Reply(request, "OK\n");
                    }
                    return Settings(request, user, name, action);
                case "ptz_cgi":
                case "domecontrol_cgi":
                case "ptzconfig_cgi":
                    return Ptz(request, user, name.ToLowerInvariant(), action);
                case "alarmstate_cgi":
                    return AlarmState(request);
                case "motion/motiondata.cgi":
                    return StreamMotionData(request);
                case "motiondetectionstate_cgi":
                    return StreamMotionState(request);
                case "io/iodata.cgi":
                    return StreamAlarmLines(request, AlarmHub.FormatCgiV2r1);
                case "alarmevent_cgi":
                    return StreamAlarmLines(request, AlarmHub.FormatCgiV1r2);
                case "pir/pirdata.cgi":
                    return StreamAlarmLines(request, e => e.Kind == AlarmKind.Pir ? AlarmHub.FormatPir(e.On) : null);
                default:
                    if (name.EndsWith("_cgi", StringComparison.OrdinalIgnoreCase) && name.IndexOf('/') < 0)
                        return Settings(request, user, name, action);
                    HttpServer.WriteText(request, "Not Found\n", request.KeepAlive, 404, "Not Found");
                    return request.KeepAlive;
            }
        }

        #region Authentication

        /// <summary>The user named by user/pwd in the query or by Basic authorization; null when neither fits.</summary>
        private DeviceUser Authenticate(HttpRequest request)
        {
            string name = request["user"];
            if (name != null)
            {
                var byQuery = device.FindUser(name, request["pwd"] ?? "");
                if (byQuery != null)
                    return byQuery;
            }
            if (request.Headers.TryGetValue("Authorization", out string authorization) &&
                authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    string pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
                    int colon = pair.IndexOf(':');
                    if (colon > 0)
                        return device.FindUser(pair.Substring(0, colon), pair.Substring(colon + 1));
                }
                catch (FormatException)
                {
                }
            }
            return null;
        }

        /// <summary>Answers "user or password error" (the device's refusal) unless the user is an administrator.</summary>
        private bool IsAdmin(HttpRequest request, DeviceUser user)
        {
            if (user.Level == 1)
                return true;
            if (request.ContentLength > 0 && request.ContentLength < 64 * 1024 * 1024)
                request.ReadWholeBody();
            Reply(request, "user or password error\n");
            return false;
        }

        #endregion

        #region Answers

        private bool Reply(HttpRequest request, string text, bool? keepAlive = null)
        {
            bool keep = keepAlive ?? request.KeepAlive;
            HttpServer.WriteText(request, text, keep);
            return keep;
        }

        private string SystemInfo()
        {
            var network = device.Store("network_cgi");
            var lines = new StringBuilder();
            lines.Append("SoftwareVersion=").Append(device.Firmware).Append('\n');
            lines.Append("DeviceModel=").Append(device.Options.Model).Append('\n');
            lines.Append("HostName=").Append(network["HostName"] ?? device.Options.Name).Append('\n');
            lines.Append("ChannelNum=1\n");
            lines.Append("Standard=").Append(device.Store("videoformat_cgi")["VideoFormat"] ?? "PAL").Append('\n');
            lines.Append("DeviceID=").Append(device.Options.DeviceId.ToString(CultureInfo.InvariantCulture)).Append('\n');
            lines.Append("ZenroRel=").Append(string.Equals(device.Store("zenrorel_cgi")["Enable"], "open", StringComparison.OrdinalIgnoreCase) ? "1" : "0").Append('\n');
            lines.Append("WebVersion=").Append(device.Options.WebVersion).Append('\n');
            lines.Append("MACAddress=").Append(network["MACAddress"]).Append('\n');
            return lines.ToString();
        }

        /// <summary>Generic settings CGI: get lists the keys, set/update changes them (a changed network key reboots).</summary>
        private bool Settings(HttpRequest request, DeviceUser user, string name, string action)
        {
            var store = device.Store(name);
            if (action == "" || action == "get" || action == "list" || action == "query")
                return Reply(request, store.ToText());

            if (!IsAdmin(request, user))
                return request.KeepAlive;
            bool reboot = false;
            RebootKeys.TryGetValue(name, out string[] rebootKeys);
            foreach (var pair in request.Query)
            {
                if (Reserved.Contains(pair.Key))
                    continue;
                bool changed = store.Set(pair.Key, pair.Value);
                if (changed && rebootKeys != null && rebootKeys.Any(k => string.Equals(k, pair.Key, StringComparison.OrdinalIgnoreCase)))
                    reboot = true;
                // the web port is held under two names
                if (string.Equals(name, "network_cgi", StringComparison.OrdinalIgnoreCase))
                {
                    if (string.Equals(pair.Key, "Port", StringComparison.OrdinalIgnoreCase))
                        store.Set("WebPort", pair.Value);
                    else if (string.Equals(pair.Key, "WebPort", StringComparison.OrdinalIgnoreCase))
                        store.Set("Port", pair.Value);
                }
            }
            if (reboot)
            {
                Reply(request, "OK\nDevice is rebooting\n", false);
                device.Reboot();
                return false;
            }
            return Reply(request, "OK\n");
        }

        private bool Users(HttpRequest request, DeviceUser user, string action)
        {
            if (!IsAdmin(request, user))
                return request.KeepAlive;
            string name = request["username"];
            string password = request["password"];
            var users = device.Users;
            lock (users)
            {
                switch (action)
                {
                    case "":
                    case "get":
                        var text = new StringBuilder("Username:password:level\n");
                        foreach (var u in users)
                            text.Append(u.Name).Append(':').Append(u.Password).Append(':').Append(u.Level).Append('\n');
                        return Reply(request, text.ToString());
                    case "add":
                        if (string.IsNullOrEmpty(name) || password == null || users.Any(u => u.Name == name))
                            return Reply(request, "Request failed: user exists or no name\n");
                        int level = int.TryParse(request["level"], out int l) && l >= 1 && l <= 4 ? l : 3;
                        users.Add(new DeviceUser(name, password, level));
                        break;
                    case "update":
                        var updated = users.FirstOrDefault(u => u.Name == name);
                        if (updated == null || password == null)
                            return Reply(request, "Request failed: no such user\n");
                        updated.Password = password;
                        if (int.TryParse(request["level"], out int newLevel) && newLevel >= 1 && newLevel <= 4 &&
                            (newLevel == 1 || users.Count(u => u.Level == 1) > 1 || updated.Level != 1))
                            updated.Level = newLevel;
                        break;
                    case "remove":
                    case "delete":
                        var removed = users.FirstOrDefault(u => u.Name == name);
                        if (removed == null || (removed.Level == 1 && users.Count(u => u.Level == 1) == 1))
                            return Reply(request, "Request failed: no such user or the last administrator\n");
                        users.Remove(removed);
                        break;
                    default:
                        return Reply(request, "Request failed: unknown action\n");
                }
            }
            device.Log("USERS " + action + " " + name);
            return Reply(request, "OK\n");
        }

        private bool Date(HttpRequest request, DeviceUser user, string action)
        {
            var store = device.Store("date_cgi");
            if (action == "" || action == "get")
            {
                var now = device.Now;
                var text = new StringBuilder();
                text.AppendFormat(CultureInfo.InvariantCulture, "Year={0}\nMonth={1}\nDay={2}\nHour={3}\nMinute={4}\nSecond={5}\n",
                    now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
                text.Append(store.ToText());
                return Reply(request, text.ToString());
            }
            if (!IsAdmin(request, user))
                return request.KeepAlive;
            var parts = new[] { "year", "month", "day", "hour", "minute", "second" }.Select(k => request[k]).ToArray();
            if (parts.All(p => p != null))
            {
                try
                {
                    var values = parts.Select(p => int.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                    device.SetClock(new DateTime(values[0], values[1], values[2], values[3], values[4], values[5]));
                }
                catch (Exception)
                {
                    return Reply(request, "Request failed: bad date\n");
                }
            }
            foreach (var pair in request.Query)
                if (!Reserved.Contains(pair.Key) && Array.IndexOf(new[] { "year", "month", "day", "hour", "minute", "second" }, pair.Key.ToLowerInvariant()) < 0)
                    store.Set(pair.Key, pair.Value);
            return Reply(request, "OK\n");
        }

        /// <summary>param.cgi: list [group=G] gives "root.G.Name=value" lines, update sets "G.Name=value".</summary>
        private bool Params(HttpRequest request, DeviceUser user, string action)
        {
            var store = device.Parameters;
            if (action == "" || action == "list")
            {
                string group = request["group"];
                string prefix = string.IsNullOrEmpty(group) ? "root." : "root." + group + ".";
                return Reply(request, store.ToText(k => k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)));
            }
            if (action != "update")
                return Reply(request, "# Error: unknown action\n");
            if (!IsAdmin(request, user))
                return request.KeepAlive;
            foreach (var pair in request.Query)
            {
                if (Reserved.Contains(pair.Key))
                    continue;
                string key = pair.Key.StartsWith("root.", StringComparison.OrdinalIgnoreCase) ? pair.Key : "root." + pair.Key;
                store.Set(key, pair.Value);
            }
            return Reply(request, "OK\n");
        }

        private bool Snapshot(HttpRequest request)
        {
            device.GetProfile(0, out int width, out int height, out _, out _, out _);
            if (int.TryParse(request["width"], out int w) && int.TryParse(request["height"], out int h) && w > 0 && h > 0)
            {
                width = w;
                height = h;
            }
            string[] resolution = (request["resolution"] ?? "").Split('x', '*');
            if (resolution.Length == 2 && int.TryParse(resolution[0], out w) && int.TryParse(resolution[1], out h) && w > 0 && h > 0)
            {
                width = w;
                height = h;
            }
            int quality = 85;
            if (int.TryParse(request["compression"], out int compression))
                quality = 100 - Math.Max(0, Math.Min(compression, 95));
            // The JPEG comes from MediaClips.Snapshot and is built only from the size, the device
            // name and the quality. A camera's snapshot CGI instead returns the picture its lens
            // sees. With compression=30 the quality is 100 - 30 = 70, and compression=120 is
            // capped at 95, giving quality 5.
            byte[] jpeg = MediaClips.Snapshot(width, height, device.Options.Name, quality);
            HttpServer.WriteResponse(request, 200, "OK", "image/jpeg", jpeg, request.KeepAlive);
            return request.KeepAlive;
        }

        private string ControllerState()
        {
            var store = device.Store("controller_cgi");
            var text = new StringBuilder(store.ToText(k => !k.StartsWith("Status", StringComparison.OrdinalIgnoreCase)));
            for (int i = 1; i <= 3; i++)
                text.Append("Status").Append(i).Append('=').Append(device.Alarms.IsOn(AlarmKind.Output, i) ? "1" : "0").Append('\n');
            return text.ToString();
        }

        /// <summary>alarmout_cgi: Output=N&amp;Status=1|0 (intercoms), or channel=N&amp;status=1|0.</summary>
        private bool Output(HttpRequest request, DeviceUser user)
        {
            if (request["action"] == "get")
                return Reply(request, ControllerState());
            string status = request["Status"];
            if (status == null)
                return Reply(request, "Request failed: no status\n");
            int index = 1;
            if (int.TryParse(request["Output"], out int output))
                index = output;
            else if (request["Output"] == null && request["user"] == null && int.TryParse(request["channel"], out int channel) && channel > 0)
                index = channel + 1;  // contacts count from 0: channel=1 is the second output
            // older intercoms open the door with status=0&delay=N: the lock opens for the controller's delay
            bool on = status == "1" || request["delay"] != null;
            device.SetOutput(index, on);
            device.Log("OUTPUT " + index + (on ? " on" : " off"));
            return Reply(request, "OK\n");
        }

        private bool Ptz(HttpRequest request, DeviceUser user, string name, string action)
        {
            var state = device.Store("ptz_cgi");
            var presets = device.Store("ptzpreset");
            if (name == "ptz_cgi" && action == "get")
                return Reply(request, state.ToText() + presets.ToText());

            string Position(string key) => state[key] ?? "0";
            void Move(string key, int delta) =>
                state.Set(key, (int.Parse(Position(key), CultureInfo.InvariantCulture) + delta).ToString(CultureInfo.InvariantCulture));

            string preset = request["PresetNum"] ?? request["gotopresetno"] ?? request["setpresetno"] ?? request["removepresetno"];
            switch (action)
            {
                // Pan, tilt, zoom and focus here are only numbers in the ptz_cgi store, stepped by
                // one per command and starting from 0. A PTZ camera's CGI drives its motors
                // instead. So two "up" commands only leave Tilt=2 in the store.
                case "up": Move("Tilt", 1); break;
                case "down": Move("Tilt", -1); break;
                case "left": Move("Pan", -1); break;
                case "right": Move("Pan", 1); break;
                case "zoomadd": Move("Zoom", 1); break;
                case "zoomsub": Move("Zoom", -1); break;
                case "focusadd": Move("Focus", 1); break;
                case "focussub": Move("Focus", -1); break;
                case "brushon": state.Set("Brush", "on"); break;
                case "brushoff": state.Set("Brush", "off"); break;
                case "lampon": state.Set("Lamp", "on"); break;
                case "lampoff": state.Set("Lamp", "off"); break;
                case "autooff": state.Set("Move", "stop"); break;
                case "presetset": presets.Set("Preset" + preset, Position("Pan") + "," + Position("Tilt") + "," + Position("Zoom")); break;
                case "presetclear": presets.Remove("Preset" + preset); break;
                case "presetcall": state.Set("Preset", preset); break;
            }
            if (Regex.IsMatch(action, "^(up|down|left|right|zoom(add|sub)|focus(add|sub))$"))
                state.Set("Move", action);
            foreach (var pair in request.Query)
            {
                switch (pair.Key.ToLowerInvariant())
                {
                    case "continuouspantilt": state.Set("PanTiltSpeed", pair.Value); state.Set("Move", pair.Value == "0,0" ? "stop" : "pantilt"); break;
                    case "continuouszoom": state.Set("ZoomSpeed", pair.Value); break;
                    case "continuousfocus": state.Set("FocusSpeed", pair.Value); break;
                    case "wiper": state.Set("Brush", pair.Value); break;
                    case "light": state.Set("Lamp", pair.Value); break;
                    case "gotopresetno": state.Set("Preset", pair.Value); break;
                    case "setpresetno": presets.Set("Preset" + pair.Value, Position("Pan") + "," + Position("Tilt") + "," + Position("Zoom")); break;
                    case "removepresetno": presets.Remove("Preset" + pair.Value); break;
                }
            }
            return Reply(request, "OK\n");
        }

        #endregion

        #region Uploads and talk

        /// <summary>A multipart POST of one file: the file is counted (its name and size kept); firmware makes the device restart.</summary>
        private bool Upload(HttpRequest request, DeviceUser user, string cgi)
        {
            if (request.Method != "POST")
                return Reply(request, "Request failed: POST a file\n");
            if (!IsAdmin(request, user))
                return false;
            string fileName = "";
            long total = 0;
            var head = new MemoryStream();
            var buffer = new byte[65536];
            int read;
            bool headDone = false;
            // The uploaded bytes are only counted and dropped; nothing is written or flashed. A
            // device flashes the firmware image it receives before it restarts.
            while ((read = request.ReadBody(buffer, 0, buffer.Length)) > 0)
            {
                total += read;
                if (!headDone)
                {
                    head.Write(buffer, 0, read);
                    string text = Encoding.UTF8.GetString(head.ToArray());
                    int end = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                    if (end >= 0 || head.Length > 16384)
                    {
                        headDone = true;
                        var match = Regex.Match(text, "filename=\"([^\"]*)\"");
                        if (match.Success)
                            fileName = match.Groups[1].Value;
                        head = new MemoryStream(Encoding.UTF8.GetBytes(text.Substring(0, Math.Max(0, end + 4))));
                    }
                }
            }
            string boundary = Regex.Match(request.Headers.TryGetValue("Content-Type", out string type) ? type : "", "boundary=([^;]+)").Groups[1].Value.Trim('"');
            long size = total - head.Length - (boundary.Length > 0 ? ("\r\n--" + boundary + "--\r\n").Length : 0);
            device.LastUploadName = fileName;
            device.LastUploadSize = Math.Max(0, size);
            bool firmware = !fileName.EndsWith(".wav", StringComparison.OrdinalIgnoreCase);
            device.Log(string.Format(CultureInfo.InvariantCulture, "UPLOAD {0} {1} ({2} bytes){3}", cgi, fileName, device.LastUploadSize, firmware ? ", restarting" : ""));
            if (!firmware)
                return Reply(request, "OK\nUpload was successful\n");
            Reply(request, "OK\nUpgrade succeeded, device is rebooting\n", false);
            device.Reboot();
            return false;
        }

        /// <summary>config_cgi?action=restore: a multipart POST of a backup.cgi file; the settings are taken and the device restarts.</summary>
        private bool Restore(HttpRequest request, DeviceUser user)
        {
            if (!IsAdmin(request, user))
                return false;
            string body = Encoding.UTF8.GetString(request.ReadWholeBody());
            int start = body.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            string content = start >= 0 ? body.Substring(start + 4) : body;
            int end = content.LastIndexOf("\r\n--", StringComparison.Ordinal);
            if (end >= 0)
                content = content.Substring(0, end);
            int count = device.ImportSettings(content);
            device.Log("RESTORE " + count + " settings");
            if (count == 0)
                return Reply(request, "Request failed: no settings in the file\n");
            Reply(request, "OK\nDevice is rebooting\n", false);
            device.Reboot();
            return false;
        }

        /// <summary>Talk: answers at once, then takes the audio posted until the client stops; one talker at a time.</summary>
        private bool Talk(HttpRequest request, string name)
        {
            bool v2 = name.StartsWith("audio/", StringComparison.OrdinalIgnoreCase);
            if (Interlocked.CompareExchange(ref talking, 1, 0) != 0)
            {
                byte[] busy = Encoding.ASCII.GetBytes(request.Version + " 200 OK\r\nContent-Type: text/plain\r\nConnection: close\r\n\r\n" +
                    (v2 ? "#error: device busy\r\n" : "Request failed: device busy\r\n"));
                request.Stream.Write(busy, 0, busy.Length);
                return false;
            }
            long count = 0;
            try
            {
                byte[] answer = Encoding.ASCII.GetBytes(request.Version + " 200 OK\r\nContent-Type: text/plain\r\nConnection: close\r\n\r\n");
                request.Stream.Write(answer, 0, answer.Length);
                request.Stream.Flush();
                device.Log("TALK start (" + name + ", " + (request.Headers.TryGetValue("Content-Type", out string type) ? type : "") + ")");
                var buffer = new byte[4096];
                int read;
                try
                {
                    // The posted audio is only counted into TalkBytes and then discarded. An
                    // intercom plays the talk audio on its speaker.
                    while ((read = request.ReadBody(buffer, 0, buffer.Length)) > 0)
                    {
                        count += read;
                        Interlocked.Add(ref device.TalkBytes, read);
                    }
                }
                catch (IOException)
                {
                }
            }
            finally
            {
                Interlocked.Exchange(ref talking, 0);
                device.Log("TALK end: " + count + " bytes received");
            }
            return false;
        }

        #endregion

        #region Alarms

        /// <summary>alarmstate_cgi: the active motion/input alarms; waits up to 2 s for one when none is on.</summary>
        private bool AlarmState(HttpRequest request)
        {
            var hub = device.Alarms;
            Func<AlarmEvent, bool> relevant = e => e.Kind == AlarmKind.Motion || e.Kind == AlarmKind.Input;
            if (!hub.Active.Any(relevant))
                hub.WaitEvents(hub.LastSeq, 2000);
            var lines = AlarmHub.FormatCgiV1r1(hub.Active.Where(relevant));
            return Reply(request, string.Concat(lines.Select(l => l + "\n")));
        }

        /// <summary>Starts a long answer (no length, closed at its end) and returns its writer.</summary>
        private static Action<string> BeginStream(HttpRequest request)
        {
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nServer: BSeriesCamera\r\nContent-Type: text/plain\r\nConnection: close\r\nCache-Control: no-cache\r\n\r\n");
            request.Stream.Write(head, 0, head.Length);
            request.Stream.Flush();
            return line =>
            {
                byte[] bytes = Encoding.UTF8.GetBytes(line + "\r\n");
                request.Stream.Write(bytes, 0, bytes.Length);
                request.Stream.Flush();
            };
        }

        private static bool IsClosed(HttpRequest request)
        {
            try
            {
                var socket = request.Client.Client;
                return socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>A long answer with one line per alarm change (the lines the format gives; null = not this CGI's).</summary>
        public bool StreamAlarmLines(HttpRequest request, Func<AlarmEvent, string> format)
        {
            var write = BeginStream(request);
            var hub = device.Alarms;
            long seq = hub.LastSeq;
            foreach (var e in hub.Active)
            {
                string line = format(e);
                if (line != null)
                    write(line);
            }
            DateTime lastWrite = DateTime.Now;
            while (device.IsUp && !IsClosed(request))
            {
                foreach (var e in hub.WaitEvents(seq, 1000))
                {
                    seq = e.Seq;
                    string line = format(e);
                    if (line != null)
                    {
                        write(line);
                        lastWrite = DateTime.Now;
                    }
                }
                // while nothing changes the device repeats the state of its first input, which keeps the answer alive
                if (DateTime.Now - lastWrite > TimeSpan.FromSeconds(5))
                {
                    string state = format(new AlarmEvent { Kind = AlarmKind.Input, On = hub.IsOn(AlarmKind.Input, 0), Time = hub.Clock() });
                    if (state != null)
                        write(state);
                    lastWrite = DateTime.Now;
                }
            }
            return false;
        }

        /// <summary>motion/motiondata.cgi: every half second a level line per zone (above the threshold while motion is on).</summary>
        private bool StreamMotionData(HttpRequest request)
        {
            var write = BeginStream(request);
            var zones = (request["group"] ?? "0").Split(',').Select(z => int.TryParse(z, out int n) ? n : 0).Distinct().ToList();
            while (device.IsUp && !IsClosed(request))
            {
                int threshold = int.TryParse(device.Store("motion_cgi")["Threshold"], out int t) ? t : 50;
                foreach (int zone in zones)
                {
                    bool on = device.Alarms.IsOn(AlarmKind.Motion, zone);
                    // No motion is measured here. While motion is on, the level is the threshold
                    // plus 40, capped at 100; otherwise it is 0. A camera reports the amount of
                    // motion it actually sees. With the default threshold of 50 the line reads
                    // level=90, and with a threshold of 70 it reads level=100.
                    write(string.Format(CultureInfo.InvariantCulture, "channel=0;zone={0};level={1};threshold={2};", zone, on ? Math.Min(100, threshold + 40) : 0, threshold));
                }
                device.Alarms.WaitEvents(device.Alarms.LastSeq, 500);
            }
            return false;
        }

        /// <summary>motiondetectionstate_cgi: every half second "zone=level" for zone 0 (100 while motion is on).</summary>
        private bool StreamMotionState(HttpRequest request)
        {
            var write = BeginStream(request);
            while (device.IsUp && !IsClosed(request))
            {
                write("0=" + (device.Alarms.IsOn(AlarmKind.Motion, 0) ? "100" : "0"));
                device.Alarms.WaitEvents(device.Alarms.LastSeq, 500);
            }
            return false;
        }

        #endregion
    }
}
