/*
 * RkDevice stands in for an RK device: an HttpListener on a free loopback port that answers the
 * /API paths with JSON, logs in through Basic authentication and then demands the session cookie
 * and X-csrftoken on every other request, while recording paths, /Set bodies, rejected paths,
 * login count and uploaded firmware. RKSeriesTests loads DeviceRK from an rkseries assembly
 * through TypeLoader, connects it to the fake device and checks both the requests it sends and
 * what it reads back. Some tests change the device between calls, dropping the session or hooking
 * the firmware upload, to drive the camera through re-login and cancellation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Peldatro.Camera;
using Peldatro.Camera.DeviceFactory;
using Peldatro.NetworkDeviceInfo;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.RKSeries
{
    /// <summary>An RK device on 127.0.0.1: Basic login giving a cookie and an X-csrftoken, the JSON /API, PBKDF2 secondary authentication.</summary>
    internal sealed class RkDevice : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Found by starting and stopping a TcpListener on port 0, then used in the HttpListener
        /// prefix.
        /// </summary>
        public readonly int Port;
        /// <summary>
        /// Public so tests can change it; both the Basic check and Cipher read it at request time.
        /// </summary>
        public string Password = "admin";
        /// <summary>
        /// Sixteen salt bytes 7, 14, ... 112 (i * 7 for i = 1 to 16), sent base64 by TransKey/Get
        /// and used by Cipher.
        /// </summary>
        public readonly byte[] Salt = Enumerable.Range(1, 16).Select(i => (byte)(i * 7)).ToArray();
        /// <summary>
        /// Iteration count and sequence number returned by TransKey/Get; tests compare the seq sent
        /// back in secondary authentication with Seq.
        /// </summary>
        public const int Iter = 1000, Seq = 42;
        /// <summary>
        /// Random hex values; DropSession replaces session so the cookie the camera holds no longer
        /// matches.
        /// </summary>
        private string session = Guid.NewGuid().ToString("N"), token = Guid.NewGuid().ToString("N");
        /// <summary>
        /// Every requested path in arrival order, locked because Serve adds to it from the listener
        /// task.
        /// </summary>
        public readonly List<string> Paths = new List<string>();
        /// <summary>
        /// Last JSON body per /Set path, so a later request to the same path replaces the earlier
        /// one.
        /// </summary>
        public readonly Dictionary<string, JObject> Bodies = new Dictionary<string, JObject>();
        /// <summary>
        /// Starts true and turns false on the first rejected request; a test can reset it to check
        /// only later requests.
        /// </summary>
        public bool SessionChecked = true;
        /// <summary>
        /// Paths refused for a wrong or missing cookie or token.
        /// </summary>
        public readonly List<string> Rejected = new List<string>();
        /// <summary>
        /// Counts successful Basic logins, so one re-login shows up as 2.
        /// </summary>
        public int Logins;
        /// <summary>
        /// Firmware, FirmwareMac and OnUpgrade belong to the upgrade request: the file bytes, the
        /// mac_address from its JSON, and a hook run after both are stored.
        /// </summary>
        public byte[] Firmware;
        public string FirmwareMac;
        public Action OnUpgrade;

        public RkDevice()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            // Requests are served one at a time on a pool thread; GetContext throws once Dispose
            // closes the listener, which ends the loop.
            Task.Run(() =>
            {
                try { for (;;) Serve(listener.GetContext()); }
                catch (Exception) { }   // listener stopped
            });
        }

        /// <summary>
        /// Connection details pointing at this device; the login is fixed to admin and only the
        /// password varies.
        /// </summary>
        public ConString ConString(string password = "admin") =>
            new ConString { ip = "127.0.0.1", port = (ushort)Port, login = "admin", password = password };

        public void Dispose() => listener.Close();

        /// <summary>The device forgets the session (e.g. after its own restart of the web service).</summary>
        public void DropSession()
        {
            session = Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// The expected cipher: PBKDF2 with SHA-256 over Password, Salt and Iter, taking as many
        /// bytes as the salt has (16), base64-encoded.
        /// </summary>
        public string Cipher() => Convert.ToBase64String(new Rfc2898DeriveBytes(Password, Salt, Iter, HashAlgorithmName.SHA256).GetBytes(Salt.Length));

        private void Serve(HttpListenerContext ctx)
        {
            var rq = ctx.Request;
            byte[] body;
            using (var ms = new MemoryStream()) { rq.InputStream.CopyTo(ms); body = ms.ToArray(); }
            string path = rq.Url.AbsolutePath;
            lock (Paths) Paths.Add(path);
            int code = 200;
            JToken data = new JObject();
            // Login is checked before the session test, so it is the one path that works without
            // cookie and token.
            if (path == "/API/Web/Login")
            {
                string auth = rq.Headers["Authorization"];
                // Substring(6) drops the "Basic " prefix; the decoded credentials must be exactly
                // admin:Password, else the reply is a 401 with a challenge.
                if (auth == null || !auth.StartsWith("Basic ") || Encoding.ASCII.GetString(Convert.FromBase64String(auth.Substring(6))) != "admin:" + Password)
                {
                    ctx.Response.AddHeader("WWW-Authenticate", "Basic realm=\"RK\"");
                    code = 401;
                }
                else
                {
                    // On success the reply carries the token header and session cookie that every
                    // later request must send back.
                    Logins++;
                    ctx.Response.AddHeader("X-csrftoken", token);
                    ctx.Response.AddHeader("Set-Cookie", "session=" + session + "; path=/");
                }
            }
            else if (rq.Headers["X-csrftoken"] != token || rq.Cookies["session"]?.Value != session)
            {
                // The path is recorded as rejected, and SessionChecked stays false until a test
                // resets it.
                SessionChecked = false;
                lock (Rejected) Rejected.Add(path);
                code = 401;
                // Null data selects the failed/no_login body built below instead of a success
                // reply.
                data = null;
            }
            else if (path == "/API/SystemInfo/Base/Get")
                data = JObject.FromObject(new { device_name = "Office RK", device_type = "RK-2004", video_format = "PAL", software_version = "3.0.1-20230415", ie_client_version = "1.2", mac_address = "0c:38:3e:12:34:56" });
            else if (path == "/API/NetworkConfig/NetBase/Get")
                data = JObject.Parse("{'port':[{'service':'Web','protocol':'TCP','internal_port':" + Port + "}]," +
                    "'lan':{'dhcp':false,'ip_address':'127.000.000.001','subnet_mask':'255.000.000.000','gateway':'127.000.000.254','dns1':'008.008.008.008','dns2':'008.008.004.004'}," +
                    "'pppoe':{'enable':false,'username':'','password':''}}");
            else if (path == "/API/UserConfig/UserList/Get")
                data = JObject.Parse("{'user_list':[{'username':'admin','level':1}]}");
            else if (path == "/API/Login/TransKey/Get")
                data = JObject.FromObject(new { base_salt = Convert.ToBase64String(Salt), iter = Iter, seq = Seq });
            else if (path == "/API/Maintenance/SystemUpgrade/Set")
            {
                // ISO-8859-1 maps each byte to one char, so indexes found in text are also byte
                // offsets into body.
                string text = Encoding.GetEncoding("ISO-8859-1").GetString(body);
                // The JSON part runs from its first brace to the next CRLF followed by boundary
                // dashes.
                int json = text.IndexOf("{"), end = text.IndexOf("\r\n--", json);
                lock (Bodies) Bodies[path] = JObject.Parse(text.Substring(json, end - json));
                // The file part's bytes start after the blank line ending its headers; + 4 skips
                // that CRLF CRLF.
                int file = text.IndexOf("\r\n\r\n", text.IndexOf("name=file")) + 4;
                // The bytes end before the next boundary; content starting at offset 300 with the
                // boundary at 5300 gives 5000 bytes.
                Firmware = body.Skip(file).Take(text.IndexOf("\r\n--", file) - file).ToArray();
                FirmwareMac = (string)Bodies[path]["data"]["mac_address"];
                // Run after Firmware and FirmwareMac are set, so a test hook sees the upload as
                // complete.
                OnUpgrade?.Invoke();
            }
            else if (path.EndsWith("/Set"))
                lock (Bodies) Bodies[path] = JObject.Parse(Encoding.UTF8.GetString(body));
            // Success wraps data as result success plus data; paths with no branch of their own
            // answer success with an empty data object.
            byte[] reply = Encoding.UTF8.GetBytes(data == null ? "{\"result\":\"failed\",\"error_code\":\"no_login\"}" : new JObject(new JProperty("result", "success"), new JProperty("data", data)).ToString());
            ctx.Response.StatusCode = code;
            ctx.Response.ContentType = "application/json";
            ctx.Response.OutputStream.Write(reply, 0, reply.Length);
            ctx.Response.Close();
        }
    }

    public class RKSeriesTests
    {
        /// <summary>The device as Peldatro.CamManager CamManager.CreateCam(RKSeries, conString, model) makes it: found by TypeLoader in an "rkseries" DLL, ctor(string model).</summary>
        private static IAMCamera CreateCam(ConString conString, string model = "")
        {
            // Picks DeviceRK from the IAMCamera implementations in assemblies whose name contains
            // rkseries, in any case.
            Type type = Peldatro.TypeLoader.GetInterfaceImplementsTypes(typeof(IAMCamera).FullName, null,
                new Peldatro.TypeLoader.AssemblySelector(name => name.ToLowerInvariant().Contains("rkseries")))
                .First(t => t.FullName == "Peldatro.RKSeries.DeviceRK");
            // The ctor(string model) path, with an empty model by default.
            var cam = (IAMCamera)Activator.CreateInstance(type, new object[] { model });
            cam.conString = conString;
            return cam;
        }

        /// <summary>
        /// Reads base_secondary_authentication from the data of the last body sent to path; throws
        /// if nothing was sent there.
        /// </summary>
        private static JToken SecondaryAuth(RkDevice dev, string path) => dev.Bodies[path]["data"]["base_secondary_authentication"];

        [Fact]
        public void Connect_LogsInWithBasicThenUsesCookieAndToken_AndReadsDevice()
        {
            using (var dev = new RkDevice())
            {
                var cam = CreateCam(dev.ConString());
                Assert.Equal(HHERR_CODE.HHERR_NOERROR, cam.Connect(dev.ConString()));
                Assert.Equal(ConStatus.Connected, cam.status);
                Assert.Equal("RK-2004", cam.CamModel);
                Assert.Equal("Office RK", cam.DeviceName);
                Assert.Equal("3.0.1-20230415", cam.FirmwareVersion.ToString());
                // The colon-separated mac_address from SystemInfo must come back as its six bytes.
                Assert.Equal(new byte[] { 0x0c, 0x38, 0x3e, 0x12, 0x34, 0x56 }, cam.MacAddress);
                // Login must be the first request, and a heartbeat is expected by the time Connect
                // returns.
                Assert.Equal("/API/Web/Login", dev.Paths.First());
                Assert.Contains("/API/Login/Heartbeat", dev.Paths);
                // No request after login was rejected, so each one carried the cookie and token.
                Assert.True(dev.SessionChecked);
            }
        }

        [Fact]
        public void DeviceFactory_ProbesSystemInfoAndCreatesDeviceRK()
        {
            using (var dev = new RkDevice())
            {
                Type creatorType = Peldatro.TypeLoader.GetInterfaceImplementsTypes(typeof(IDeviceCreator).FullName, null,
                    new Peldatro.TypeLoader.AssemblySelector(name => name.ToLowerInvariant().Contains("rkseries"))).Single();
                // The factory gets only the RKSeries creator found in the rkseries assembly.
                var factory = new DeviceFactory(new Dictionary<CamType, IDeviceCreator> { { CamType.RKSeries, (IDeviceCreator)Activator.CreateInstance(creatorType) } });
                var cam = factory.CreateDevice(dev.ConString());
                Assert.Equal("Peldatro.RKSeries.DeviceRK", cam.GetType().FullName);
                Assert.Equal("RK-2004", cam.CamModel);
                Assert.Equal("Office RK", cam.DeviceName);
                Assert.Equal("3.0.1-20230415", cam.FirmwareVersion.ToString());
                Assert.Equal(new byte[] { 0x0c, 0x38, 0x3e, 0x12, 0x34, 0x56 }, cam.MacAddress);
            }
        }

        [Fact]
        public void GetNetworkConfig_ReadsLanFromNetBase()
        {
            using (var dev = new RkDevice())
            {
                var cam = CreateCam(dev.ConString());
                cam.Connect(dev.ConString());
                var no = (NetworkOptions)cam.GetNetworkConfig();
                Assert.Equal("127.0.0.1", no.IP);
                Assert.Equal("255.0.0.0", no.Subnet);
                Assert.Equal("127.0.0.254", no.Gateway);
                Assert.Equal("8.8.8.8", no.DNS);
                Assert.Equal("8.8.4.4", no.DNS2);
                Assert.False(no.DHCPOn);
                // WebPort comes from the Web entry of the port list, which is this device's own
                // port.
                Assert.Equal(dev.Port, no.WebPort);
            }
        }

        [Fact]
        public void SetNetworkConfig_SendsOnlyChangedLanFields()
        {
            using (var dev = new RkDevice())
            {
                var cam = CreateCam(dev.ConString());
                cam.Connect(dev.ConString());
                var no = (NetworkOptions)cam.GetNetworkConfig();
                no.Gateway = "127.0.0.2";
                no.DNS = "1.1.1.1";
                cam.SetNetworkConfig(no);
                var sent = dev.Bodies["/API/NetworkConfig/NetBase/Set"];
                // Comparing the text fails on any extra field: only gateway and dns1 changed, so
                // only they may appear under lan.
                Assert.Equal(JObject.Parse("{'data':{'lan':{'gateway':'127.0.0.2','dns1':'1.1.1.1'}}}").ToString(), sent.ToString());
            }
        }

        [Fact]
        public void SessionLostOnDevice_HeartbeatFails_NextRequestLogsInAgain()
        {
            using (var dev = new RkDevice())
            {
                var cam = CreateCam(dev.ConString());
                cam.Connect(dev.ConString());
                // The camera's cookie goes stale, so its next heartbeat should be refused.
                dev.DropSession();
                var until = DateTime.UtcNow.AddSeconds(15);
                // Waits up to 15 s for a rejected logout, taken as the sign that the failed
                // heartbeat has been handled.
                while (!dev.Rejected.Contains("/API/Web/Logout") && DateTime.UtcNow < until)
                    Thread.Sleep(100);
                Thread.Sleep(300);
                Assert.Contains("/API/Login/Heartbeat", dev.Rejected);
                // Reset so the check at the end covers only requests after the new login.
                dev.SessionChecked = true;

                var no = (NetworkOptions)cam.GetNetworkConfig();
                Assert.Equal("127.0.0.1", no.IP);
                // One login from Connect and one more after the session was lost.
                Assert.Equal(2, dev.Logins);
                Assert.True(dev.SessionChecked);
            }
        }

        [Fact]
        public void Reboot_SendsPbkdf2SecondaryAuthentication()
        {
            using (var dev = new RkDevice())
            {
                var cam = CreateCam(dev.ConString());
                cam.Connect(dev.ConString());
                cam.Reboot(TimeSpan.FromSeconds(120), TimeSpan.FromSeconds(30), true, false);
                var auth = SecondaryAuth(dev, "/API/Maintenance/DeviceReboot/Set");
                // seq is echoed from TransKey/Get, and cipher must equal the PBKDF2 value computed
                // from the same salt and iterations.
                Assert.Equal(RkDevice.Seq, (int)auth["seq"]);
                Assert.Equal(dev.Cipher(), (string)auth["cipher"]);
            }
        }

        [Fact]
        public void Reboot_WithoutRequestToDevice_SendsNoReboot()
        {
            using (var dev = new RkDevice())
            {
                var cam = CreateCam(dev.ConString());
                cam.Connect(dev.ConString());
                // With the third argument false no reboot request reaches the device, yet the
                // camera still ends Disconnected.
                cam.Reboot(TimeSpan.FromSeconds(120), TimeSpan.FromSeconds(30), false, false);
                Assert.DoesNotContain("/API/Maintenance/DeviceReboot/Set", dev.Paths);
                Assert.Equal(ConStatus.Disconnected, cam.status);
            }
        }

        [Fact]
        public void SetDefaultParameter_KeepingNetwork_ResetsAllButNetworkAndForgetsCredentials()
        {
            using (var dev = new RkDevice())
            {
                var cam = CreateCam(dev.ConString());
                cam.Connect(dev.ConString());
                // Keeping network settings shows up as network false and system true in the reset
                // body.
                cam.SetDefaultParameter(saveNetworkSettings: true);
                var data = dev.Bodies["/API/Maintenance/Reset/Set"]["data"];
                Assert.Equal(dev.Cipher(), (string)data["base_secondary_authentication"]["cipher"]);
                Assert.False((bool)data["network"]);
                Assert.True((bool)data["system"]);
                // The stored password is cleared and the camera disconnects after the reset.
                Assert.Null(cam.conString.password);
                Assert.Equal(ConStatus.Disconnected, cam.status);
            }
        }

        [Fact]
        public void UpdateFirmware_UploadsFileWithMacAndSecondaryAuthentication()
        {
            using (var dev = new RkDevice())
            {
                var cam = CreateCam(dev.ConString());
                cam.Connect(dev.ConString());
                string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sw");
                // 5000 bytes counting 0 to 255 over and over, so any shift in where the file part
                // starts or ends shows up in the comparison.
                byte[] firmware = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
                File.WriteAllBytes(file, firmware);
                try
                {
                    using (var cancel = new CancellationTokenSource())
                    {
                        dev.OnUpgrade = () => cancel.CancelAfter(500);   // stop waiting for the device to come back
                        cam.UpdateFirmware(file, cancel);
                    }
                    Assert.Equal(firmware, dev.Firmware);
                    // The MAC goes up hyphen-separated; ToLower makes the hex case not matter.
                    Assert.Equal("0c-38-3e-12-34-56", dev.FirmwareMac.ToLower());
                    Assert.Equal(dev.Cipher(), (string)SecondaryAuth(dev, "/API/Maintenance/SystemUpgrade/Set")["cipher"]);
                }
                finally { File.Delete(file); }
            }
        }

        [Fact]
        public void Connect_WrongPassword_ThrowsCameraConnectionException()
        {
            using (var dev = new RkDevice())
            {
                var cam = CreateCam(dev.ConString("wrong"));
                // A wrong password gets a 401 at login; Connect throws and leaves ConnectionError
                // status.
                Assert.Throws<CameraConnectionException>(() => cam.Connect(dev.ConString("wrong")));
                Assert.Equal(ConStatus.ConnectionError, cam.status);
                // Every request was to login, so no other path was tried with bad credentials.
                Assert.All(dev.Paths, p => Assert.Equal("/API/Web/Login", p));
            }
        }

        [Fact]
        public void FirmwareVersions_WithEqualNumbers_CompareByBuildDate()
        {
            // as Peldatro.CamManager CamManager.CreateCam(DeviceInfo) makes a found device: ctor(DeviceInfo)
            Type type = Peldatro.TypeLoader.GetInterfaceImplementsTypes(typeof(IAMCamera).FullName, null,
                new Peldatro.TypeLoader.AssemblySelector(name => name.ToLowerInvariant().Contains("rkseries"))).First(t => t.FullName == "Peldatro.RKSeries.DeviceRK");
            // Builds a camera from DeviceInfo, as discovery does, and returns only its firmware
            // version.
            FirmwareVersion Found(string fw) => ((IAMCamera)Activator.CreateInstance(type, new object[] {
                new DeviceInfo { Name = "Office RK", IPAddress = "127.0.0.1", WebPort = 80, Model = "RK-2004", FirmwareVersion = fw, Series = CamType.RKSeries } })).FirmwareVersion;

            // Equal numbers 3.0.1 fall back to the build date, and the later date sorts higher.
            Assert.True(Found("3.0.1-20230415").CompareTo(Found("3.0.1-20230501")) < 0);
            // Version numbers decide first: 3.0.2 is newer though its date part is earlier.
            Assert.True(Found("3.0.2-20220101").CompareTo(Found("3.0.1-20230501")) > 0);
            // A version with no date part compares equal to the same number with one.
            Assert.Equal(0, Found("3.0.1").CompareTo(Found("3.0.1-20230501")));
        }

        [Fact]
        public void CheckFirmwareModel_AcceptsOnlySwFiles()
        {
            // No Connect is called before checking the files.
            var cam = (BaseCamera)CreateCam(new ConString { ip = "127.0.0.1" });
            // Appending an extension to temp names gives fresh paths with the wanted extension.
            string sw = Path.GetTempFileName() + ".sw", bin = Path.GetTempFileName() + ".bin";
            File.WriteAllBytes(sw, new byte[1]);
            File.WriteAllBytes(bin, new byte[1]);
            try
            {
                Assert.Equal(CheckFirmwareStates.OK, cam.CheckFirmwareModel(sw));
                // Only the .sw extension is accepted; .bin comes back UnknownFileType.
                Assert.Equal(CheckFirmwareStates.UnknownFileType, cam.CheckFirmwareModel(bin));
                // A missing file throws FileNotFoundException naming the path instead of returning
                // a state.
                var ex = Assert.Throws<FileNotFoundException>(() => cam.CheckFirmwareModel(sw + ".missing"));
                Assert.Contains(sw + ".missing", ex.Message);
            }
            finally { File.Delete(sw); File.Delete(bin); }
        }
    }
}
