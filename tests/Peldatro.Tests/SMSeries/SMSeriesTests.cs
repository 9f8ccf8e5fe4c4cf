using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Peldatro.Camera;
using Peldatro.Camera.DeviceFactory;
using Peldatro.NetworkDeviceInfo;
using Peldatro.SMSeries;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.SMSeries
{
    /// <summary>An SM device on 127.0.0.1: /xmlservice (Basic auth) for settings and commands, the nonce/MD5 login and /upgrade.htm.</summary>
    internal sealed class SmDevice : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly Dictionary<string, string> Config = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly List<string> Executed = new List<string>();
        public readonly List<string> SetKeys = new List<string>();
        public readonly string Nonce = "3b7e2f9a41c0d85e";
        public bool LoggedIn;
        public string UploadedName;
        public byte[] Uploaded;

        public SmDevice()
        {
            listener.Start();
            foreach (var kv in new[] {
                "net.static.IP=127.0.0.1", "net.static.SubnetMask=255.0.0.0", "net.static.Gateway=127.0.0.254",
                "net.static.PrimaryDNS=8.8.8.8", "net.static.SecondaryDNS=8.8.4.4", "net.dhcp.Enabled=0",
                "web.WebPort=" + Port, "net.pppoe.Enabled=0", "net.wifi.WIFIEnable=0", "vpn.Enabled=0",
                "info.dev.Mac=0c:38:3e:12:34:56", "info.dev.Model=SM-17", "info.sys.FwVersion=2.12.15.2",
                "web.account.1.Name=admin", "web.account.1.Password=admin", "web.account.1.Level=10",
                "web.account.2.Name=guest", "web.account.2.Password=guest", "web.account.2.Level=5" })
            {
                var p = kv.Split(new[] { '=' }, 2);
                Config[p[0]] = p[1];
            }
            Task.Run(() =>
            {
                try { for (;;) using (TcpClient client = listener.AcceptTcpClient()) Serve(client.GetStream()); }
                catch (Exception) { }   // listener stopped
            });
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public ConString ConString(string password = "admin") =>
            new ConString { ip = "127.0.0.1", port = (ushort)Port, login = "admin", password = password };

        public void Dispose() => listener.Stop();

        private void Serve(NetworkStream stream)
        {
            var data = new List<byte>();
            var buffer = new byte[65536];
            int headEnd;
            while ((headEnd = IndexOf(data, "\r\n\r\n")) < 0)
            {
                int n = stream.Read(buffer, 0, buffer.Length);
                if (n == 0) return;
                data.AddRange(buffer.Take(n));
            }
            string head = Encoding.ASCII.GetString(data.ToArray(), 0, headEnd);
            string Header(string name) => head.Split(new[] { "\r\n" }, StringSplitOptions.None)
                .Where(l => l.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase))
                .Select(l => l.Substring(name.Length + 1).Trim()).FirstOrDefault();
            int length = int.Parse(Header("Content-Length") ?? "0");
            if (length > 0 && data.Count == headEnd + 4 && (Header("Expect") ?? "").Contains("100-continue"))
                stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"), 0, 25);
            while (data.Count < headEnd + 4 + length)
            {
                int n = stream.Read(buffer, 0, buffer.Length);
                if (n == 0) return;
                data.AddRange(buffer.Take(n));
            }
            byte[] body = data.Skip(headEnd + 4).Take(length).ToArray();
            string[] line = head.Substring(0, head.IndexOf("\r\n")).Split(' ');
            string reply = Answer(line[0], line[1], Header, body);
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            stream.Write(bytes, 0, bytes.Length);
        }

        private string Answer(string method, string path, Func<string, string> header, byte[] body)
        {
            if (path == "/xmlservice")
            {
                string auth = header("Authorization");
                string user = auth != null && auth.StartsWith("Basic ") ? Encoding.ASCII.GetString(Convert.FromBase64String(auth.Substring(6))) : null;
                if (user == null || !Accounts().Contains(user))
                    return Http("401 Unauthorized", "WWW-Authenticate: Basic realm=\"xmlservice\"\r\n", "");
                var doc = new XmlDocument();
                doc.LoadXml(Encoding.UTF8.GetString(body));
                var items = doc.DocumentElement.ChildNodes.Cast<XmlNode>().Select(n => n.InnerText).ToList();
                if (doc.DocumentElement.Name == "FanvilPhoneExecute")
                    Executed.AddRange(items.Select(i => i.Trim()));
                else if (doc.DocumentElement.GetAttribute("cmd") == "set")
                    foreach (var p in items.Select(i => i.Split(new[] { '=' }, 2)))
                    {
                        SetKeys.Add(p[0].Trim());
                        Config[p[0].Trim()] = p[1].Trim();
                    }
                else
                {
                    var reply = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<FanvilConfiguration>\r\n");
                    foreach (string key in items.Select(i => i.Trim()).Where(Config.ContainsKey))
                        reply.Append($"<item> {key}={Config[key]} </item>\r\n");
                    return Http("200 OK", "", reply.Append("</FanvilConfiguration>").ToString());
                }
                return Http("200 OK", "", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<FanvilConfiguration><RetCode>0</RetCode></FanvilConfiguration>");
            }
            if (method == "GET" && path.StartsWith("/key==nonce?now="))
                return Http("200 OK", "Date: " + DateTime.UtcNow.ToString("ddd MMM dd HH:mm:ss yyyy", System.Globalization.CultureInfo.InvariantCulture) + " GMT\r\n", Nonce);
            if (method == "POST" && path == "/")
            {
                string form = Uri.UnescapeDataString(Encoding.ASCII.GetString(body).Replace('+', ' '));
                string expected = "encoded=admin:" + Md5("admin:" + Config["web.account.1.Password"] + ":" + Nonce);
                LoggedIn = form.Split('&').Contains(expected) && header("Cookie") == "auth=" + Nonce;
                return LoggedIn ? Http("200 OK", "", "<html>ok</html>") : Http("401 Unauthorized", "", "");
            }
            if (method == "POST" && path == "/upgrade.htm")
            {
                if (!LoggedIn || header("Cookie") != "auth=" + Nonce) return Http("401 Unauthorized", "", "");
                string text = Encoding.GetEncoding(28591).GetString(body);
                int start = text.IndexOf("\r\n\r\n") + 4;
                UploadedName = text.Split(new[] { "filename=" }, StringSplitOptions.None)[1].Split('\r')[0].Trim('"');
                Uploaded = body.Skip(start).Take(text.LastIndexOf("\r\n--", StringComparison.Ordinal) - start).ToArray();
                return Http("200 OK", "", "<html>upgrading</html>");
            }
            return Http("404 Not Found", "", "");
        }

        private IEnumerable<string> Accounts()
        {
            for (int i = 1; i <= 5; i++)
                if (Config.TryGetValue($"web.account.{i}.Name", out string name))
                    yield return name + ":" + Config[$"web.account.{i}.Password"];
        }

        private static string Md5(string text)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.ASCII.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        private static int IndexOf(List<byte> data, string marker)
        {
            for (int i = 0; i + marker.Length <= data.Count; i++)
                if (Enumerable.Range(0, marker.Length).All(k => data[i + k] == marker[k])) return i;
            return -1;
        }

        private static string Http(string status, string headers, string body) =>
            $"HTTP/1.1 {status}\r\n{headers}Content-Type: text/xml\r\nContent-Length: {Encoding.UTF8.GetByteCount(body)}\r\nConnection: close\r\n\r\n{body}";
    }

    public class SMSeriesTests
    {
        private static DeviceSM Connected(SmDevice device)
        {
            var sm = new DeviceSM("SM-17");
            Assert.Equal(HHERR_CODE.HHERR_NOERROR, sm.Connect(device.ConString()));
            return sm;
        }

        // Reboot/reset/firmware wait RebootInterval (35 s on this device) before the device is polled again
        private static void ShortReboot(DeviceSM sm) =>
            typeof(BaseCamera).GetField("_rebootInterval", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(sm, TimeSpan.FromMilliseconds(200));

        [Fact]
        public void ConnectReadsModelFirmwareMacAndAdminLevel()
        {
            using (var device = new SmDevice())
            {
                var sm = Connected(device);
                Assert.Equal(ConStatus.Connected, sm.status);
                Assert.Equal("SM-17", sm.CamModel);
                Assert.Equal("2.12.15.2", sm.FirmwareVersion.ToString());
                Assert.Equal(new byte[] { 0x0c, 0x38, 0x3e, 0x12, 0x34, 0x56 }, sm.NetworkSettings.MACAddress);
                Assert.Equal(UserSecurityLevelType.Administrator, sm.GetUserSecurityLevel());
            }
        }

        [Fact]
        public void FactoryCreatesSmDeviceFromAddress()
        {
            using (var device = new SmDevice())
            {
                var created = new DeviceFactory().CreateDevice(device.ConString());
                var sm = Assert.IsType<DeviceSM>(created);
                Assert.Equal("SM-17", sm.CamModel);
                Assert.Equal("2.12.15.2", sm.FirmwareVersion.ToString());
            }
        }

        [Fact]
        public void ReadsNetworkSettings()
        {
            using (var device = new SmDevice())
            {
                var options = (NetworkOptions)Connected(device).GetNetworkConfig();
                Assert.Equal("127.0.0.1", options.IP);
                Assert.Equal("255.0.0.0", options.Subnet);
                Assert.Equal("127.0.0.254", options.Gateway);
                Assert.Equal("8.8.8.8", options.DNS);
                Assert.Equal("8.8.4.4", options.DNS2);
                Assert.False(options.DHCPOn);
                Assert.Equal(device.Port, options.WebPort);
            }
        }

        [Fact]
        public void WritesEthernetSettings()
        {
            using (var device = new SmDevice())
            {
                var sm = Connected(device);
                var options = (NetworkOptions)sm.GetNetworkConfig();
                options.Gateway = "127.0.0.1";
                options.DNS = "1.1.1.1";
                sm.SetNetworkConfig(options);
                Assert.Contains("net.static.IP", device.SetKeys);
                Assert.DoesNotContain("net.wifi.WANIP", device.SetKeys);
                Assert.Equal("127.0.0.1", device.Config["net.static.Gateway"]);
                Assert.Equal("1.1.1.1", device.Config["net.static.PrimaryDNS"]);
                Assert.Equal("0", device.Config["net.dhcp.Enabled"]);
            }
        }

        [Fact]
        public void TemplateCarriesDeviceValuesAndLoadsBack()
        {
            using (var device = new SmDevice())
            {
                var sm = Connected(device);
                var template = sm.GetTemplate();
                Assert.Equal("SM-17", template.Single(s => s.name == "CameraTitle").defstrval);
                Assert.Equal("127.0.0.1", template.Single(s => s.name == "IP").defstrval);
                Assert.Equal(new[] { "admin:admin:10", "guest:guest:5" }, template.Single(s => s.name == "UserList").values.Take(2));
                template.Single(s => s.name == "Gateway").defstrval = "127.0.0.2";
                Assert.Equal(HHERR_CODE.HHERR_NOERROR, sm.LoadTemplate(template));
                Assert.Equal("127.0.0.2", device.Config["net.static.Gateway"]);
            }
        }

        [Fact]
        public void RebootSendsRebootCommand()
        {
            using (var device = new SmDevice())
            {
                var sm = Connected(device);
                sm.Reboot(sm.RebootInterval, sm.ConnectInterval, true, false);
                Assert.Equal(new[] { "URI=\"Cmd:reboot\"" }, device.Executed);
                Assert.Equal(ConStatus.Disconnected, sm.status);
            }
        }

        [Fact]
        public void FactoryResetKeepsNetworkOnNewFirmware()
        {
            using (var device = new SmDevice())
            {
                var sm = Connected(device);
                ShortReboot(sm);
                sm.SetDefaultParameter(saveNetworkSettings: true, waitForAvialability: false);
                Assert.Equal(new[] { "reserve=\"net\"", "URI=\"Cmd:reset\"" }, device.Executed);
                Assert.Empty(device.SetKeys);
            }
        }

        [Fact]
        public void FactoryResetWithoutKeepingNetwork()
        {
            using (var device = new SmDevice())
            {
                var sm = Connected(device);
                ShortReboot(sm);
                sm.SetDefaultParameter(saveNetworkSettings: false, waitForAvialability: false);
                Assert.Equal(new[] { "URI=\"Cmd:reset\"" }, device.Executed);
            }
        }

        [Fact]
        public void FirmwareUploadLogsInWithMd5NonceAndSendsFile()
        {
            using (var device = new SmDevice())
            {
                string file = Path.Combine(Path.GetTempPath(), "sm_fw_" + Guid.NewGuid().ToString("N") + ".z");
                File.WriteAllBytes(file, Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray());
                try
                {
                    var found = new DeviceInfo { Series = CamType.SM_Series, Name = "SM-17 hall", Model = "SM-17", FirmwareVersion = "2.12.15.2", IPAddress = "127.0.0.1",
                        Mask = "255.0.0.0", Gateway = "127.0.0.254", MacAddress = new byte[] { 0x0c, 0x38, 0x3e, 0x12, 0x34, 0x56 }, WebPort = device.Port, DataPort = device.Port, Login = "admin", Password = "admin" };
                    var sm = (DeviceSM)Activator.CreateInstance(typeof(DeviceSM), found);   // as 072 CamManager.CreateCam(DeviceInfo)
                    ShortReboot(sm);
                    Assert.Equal(CheckFirmwareStates.OK, sm.CheckFirmwareModel(file));
                    sm.UpdateFirmware(file);
                    Assert.True(device.LoggedIn);
                    Assert.Equal(Path.GetFileName(file), device.UploadedName);
                    Assert.Equal(File.ReadAllBytes(file), device.Uploaded);
                }
                finally { File.Delete(file); }
            }
        }

        [Fact]
        public void FirmwareCheckRejectsOtherExtensionAndMissingFile()
        {
            var sm = new DeviceSM("SM-17");
            string file = Path.GetTempFileName();
            try { Assert.Equal(CheckFirmwareStates.UnknownFileType, sm.CheckFirmwareModel(file)); }
            finally { File.Delete(file); }
            Assert.Throws<FileNotFoundException>(() => sm.CheckFirmwareModel(file));
        }

        [Fact]
        public void SearchFindsDeviceAnsweringEcho()
        {
            // search runs only over Ethernet/Wi-Fi adapters (never lo): the device answers the broadcast the host sends there
            var finder = (Peldatro.Camera.DeviceSearch.BaseDeviceFinder)new DeviceFinderFactory().CreateAll(".SMSeries.dll").Single();
            IPAddress local = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                .Where(a => a.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up && a.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet)
                .SelectMany(a => a.GetIPProperties().UnicastAddresses).Select(u => u.Address).First(a => a.AddressFamily == AddressFamily.InterNetwork);
            finder.LocalSearchAddresses = new[] { local };
            string request = null;
            using (var device = new UdpClient(new IPEndPoint(IPAddress.Any, 8002)))
            {
                Task.Run(() =>
                {
                    IPEndPoint from = null;
                    request = Encoding.ASCII.GetString(device.Receive(ref from));
                    byte[] reply = Encoding.ASCII.GetBytes("hip/1.0\nresponse: echo\nEchoStatus: 200\nmac-address: 0c:38:3e:12:34:56\nsw-version: 2.12.15.2\n" +
                        "serial-number: SM-17\ndescription: Hall panel\nIPaddress: 192.0.2.77\nsubnetmask: 255.255.255.0\ngateway: 192.0.2.1\nport: 8080\n");
                    device.Send(reply, reply.Length, from);
                });
                var found = finder.FindAsync(1500).GetAwaiter().GetResult().Single();
                Assert.Equal("hip/1.0\nrequest: echo", request);
                Assert.Equal(CamType.SM_Series, found.Series);
                Assert.Equal("SM-17", found.Model);
                Assert.Equal("Hall panel", found.Name);
                Assert.Equal("192.0.2.77", found.IPAddress);
                Assert.Equal("255.255.255.0", found.Mask);
                Assert.Equal("192.0.2.1", found.Gateway);
                Assert.Equal(8080, found.WebPort);
                Assert.Equal("2.12.15.2", found.FirmwareVersion);
                Assert.Equal(new byte[] { 0x0c, 0x38, 0x3e, 0x12, 0x34, 0x56 }, found.MacAddress);
            }
        }

        [Fact]
        public void WrongPasswordFailsConnect()
        {
            using (var device = new SmDevice())
            {
                var sm = new DeviceSM("SM-17");
                var error = Assert.Throws<CameraConnectionException>(() => sm.Connect(device.ConString("wrong")));
                Assert.IsType<CameraUnauthorizedResponseException>(error.InnerException.InnerException);
                Assert.Equal(ConStatus.ConnectionError, sm.status);
            }
        }

        [Fact]
        public void WrongPasswordFailsFirmwareLoginWithoutUpload()
        {
            using (var device = new SmDevice())
            {
                string file = Path.Combine(Path.GetTempPath(), "sm_fw_" + Guid.NewGuid().ToString("N") + ".z");
                File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
                try
                {
                    var sm = new DeviceSM("SM-17") { conString = device.ConString("wrong") };
                    Assert.Throws<FirwareUpdateException>(() => sm.UpdateFirmware(file));
                    Assert.False(device.LoggedIn);
                    Assert.Null(device.Uploaded);
                }
                finally { File.Delete(file); }
            }
        }

        [Fact]
        public void OperatorMayNotReadTemplate()
        {
            using (var device = new SmDevice())
            {
                var sm = new DeviceSM("SM-17");
                var cs = device.ConString("guest");
                cs.login = "guest";
                sm.Connect(cs);
                Assert.Equal(UserSecurityLevelType.Operator, sm.GetUserSecurityLevel());
                Assert.Throws<PermissionRestrictionException>(() => sm.GetTemplate());
            }
        }
    }
}
