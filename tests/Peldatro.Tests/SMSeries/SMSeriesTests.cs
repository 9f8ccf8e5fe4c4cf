/*
 * Tests DeviceSM, the SM series camera plug-in, against a SeriesStandIn that serves an SM device
 * on a local port. Most tests connect through Connected and call one DeviceSM operation. They then
 * read the device side through Device: its Config values, the commands in Executed, its login
 * state and the uploaded firmware. Creation is checked through IPRangeSearcher, DeviceFactory and
 * the constructor taking DeviceInfo. Search is checked through a UDP echo on port 8002, and
 * failures through a wrong password and a guest login. Reset and firmware tests first shorten the
 * reboot wait with ShortReboot.
 */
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
using SeriesCamera;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.SMSeries
{
    public class SMSeriesTests
    {
        /// <summary>
        /// Builds a DeviceSM for model "SM-17" and connects it with the SeriesStandIn's connection
        /// string; the test fails unless Connect returns HHERR_NOERROR.
        /// </summary>
        private static DeviceSM Connected(SeriesStandIn standIn)
        {
            var sm = new DeviceSM("SM-17");
            Assert.Equal(HHERR_CODE.HHERR_NOERROR, sm.Connect(standIn.ConString()));
            return sm;
        }

        /// <summary>
        /// The cast exposes the SMDevice members the tests check after a call: Config, Executed,
        /// LoggedIn, UploadedName and Uploaded.
        /// </summary>
        private static SMDevice Device(SeriesStandIn standIn) => (SMDevice)standIn.Device;

        // Peldatro.CamSearch IPRangeSearcher.CreateDevice: the SM probe (xmlservice system settings, after the other series' probes) picks the SM plug-in, which connects
        [Fact]
        public void CreateDeviceProbesSMDeviceThatConnects()
        {
            using (var standIn = new SeriesStandIn("SM"))
            {
                // CreateDevice returns an IAMCamera, so IsType checks which plug-in the probe
                // picked; Connect then runs on the connection string the created camera carries.
                IAMCamera sm = Peldatro.CamSearch.IPRangeSearcher.CreateDevice(standIn.ConString());
                // The null-conditional Disconnect in finally also covers a null result from
                // CreateDevice.
                try
                {
                    Assert.IsType<DeviceSM>(sm);
                    Assert.Equal(HHERR_CODE.HHERR_NOERROR, sm.Connect(sm.conString));
                    Assert.Equal(ConStatus.Connected, sm.status);
                }
                finally { sm?.Disconnect(); }
            }
        }

        // Reboot/reset/firmware wait RebootInterval (35 s on this device) before the device is polled again
        private static void ShortReboot(DeviceSM sm) =>
            typeof(BaseCamera).GetField("_rebootInterval", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(sm, TimeSpan.FromMilliseconds(200));

        [Fact]
        public void ConnectReadsModelFirmwareMacAndAdminLevel()
        {
            using (var standIn = new SeriesStandIn("SM"))
            {
                var sm = Connected(standIn);
                Assert.Equal(ConStatus.Connected, sm.status);
                Assert.Equal("SM-17", sm.CamModel);
                Assert.Equal("2.12.15.2", sm.FirmwareVersion.ToString());
                Assert.Equal(new byte[] { 0x0c, 0x38, 0x3e, 0x12, 0x34, 0x56 }, sm.NetworkSettings.MACAddress);
                // The default connection string logs in as a user the device ranks Administrator;
                // OperatorMayNotReadTemplate shows a guest login giving Operator.
                Assert.Equal(UserSecurityLevelType.Administrator, sm.GetUserSecurityLevel());
            }
        }

        [Fact]
        public void FactoryCreatesSmDeviceFromAddress()
        {
            using (var standIn = new SeriesStandIn("SM"))
            {
                // Model and firmware are already read here, with no Connect call in the test.
                var created = new DeviceFactory().CreateDevice(standIn.ConString());
                var sm = Assert.IsType<DeviceSM>(created);
                Assert.Equal("SM-17", sm.CamModel);
                Assert.Equal("2.12.15.2", sm.FirmwareVersion.ToString());
            }
        }

        [Fact]
        public void ReadsNetworkSettings()
        {
            using (var standIn = new SeriesStandIn("SM"))
            {
                // GetNetworkConfig returns a base type, so the cast to NetworkOptions is needed to
                // read the fields.
                var options = (NetworkOptions)Connected(standIn).GetNetworkConfig();
                Assert.Equal("127.0.0.1", options.IP);
                Assert.Equal("255.0.0.0", options.Subnet);
                Assert.Equal("127.0.0.254", options.Gateway);
                Assert.Equal("127.0.0.53", options.DNS);
                Assert.Equal("127.0.0.54", options.DNS2);
                Assert.False(options.DHCPOn);
                // WebPort must equal the SeriesStandIn's HttpPort.
                Assert.Equal(standIn.HttpPort, options.WebPort);
            }
        }

        [Fact]
        public void WritesEthernetSettings()
        {
            using (var standIn = new SeriesStandIn("SM"))
            {
                var sm = Connected(standIn);
                var options = (NetworkOptions)sm.GetNetworkConfig();
                options.Gateway = "127.0.0.1";
                options.DNS = "1.1.1.1";
                // SetNetworkConfig sends a SET for net.static.IP and none for net.wifi.WANIP, so
                // only the Ethernet block is written.
                sm.SetNetworkConfig(options);
                Assert.NotEmpty(standIn.Requests("SET net.static.IP"));
                Assert.Empty(standIn.Requests("SET net.wifi.WANIP"));
                Assert.Equal("127.0.0.1", Device(standIn).Config["net.static.Gateway"]);
                Assert.Equal("1.1.1.1", Device(standIn).Config["net.static.PrimaryDNS"]);
                // DHCP stays off as "0", matching the DHCPOn false read back earlier.
                Assert.Equal("0", Device(standIn).Config["net.dhcp.Enabled"]);
            }
        }

        [Fact]
        public void TemplateCarriesDeviceValuesAndLoadsBack()
        {
            using (var standIn = new SeriesStandIn("SM"))
            {
                var sm = Connected(standIn);
                var template = sm.GetTemplate();
                // Template entries are found by name, and defstrval carries the value read from
                // the device.
                Assert.Equal("SM-17", template.Single(s => s.name == "CameraTitle").defstrval);
                Assert.Equal("127.0.0.1", template.Single(s => s.name == "IP").defstrval);
                // UserList values are login:password:number strings; only the first two are
                // compared.
                Assert.Equal(new[] { "admin:admin:10", "guest:guest:5" }, template.Single(s => s.name == "UserList").values.Take(2));
                template.Single(s => s.name == "Gateway").defstrval = "127.0.0.2";
                // LoadTemplate writes the changed Gateway back, which shows up in the device's
                // net.static.Gateway.
                Assert.Equal(HHERR_CODE.HHERR_NOERROR, sm.LoadTemplate(template));
                Assert.Equal("127.0.0.2", Device(standIn).Config["net.static.Gateway"]);
            }
        }

        [Fact]
        public void RebootSendsRebootCommand()
        {
            using (var standIn = new SeriesStandIn("SM"))
            {
                var sm = Connected(standIn);
                // Executed must hold exactly one reboot command afterwards, and the camera must
                // end Disconnected.
                sm.Reboot(sm.RebootInterval, sm.ConnectInterval, true, false);
                Assert.Equal(new[] { "URI=\"Cmd:reboot\"" }, Device(standIn).Executed);
                Assert.Equal(ConStatus.Disconnected, sm.status);
            }
        }

        [Fact]
        public void FactoryResetKeepsNetworkOnNewFirmware()
        {
            using (var standIn = new SeriesStandIn("SM"))
            {
                var sm = Connected(standIn);
                // ShortReboot sets BaseCamera's private _rebootInterval to 200 ms by reflection.
                // If that field is renamed, GetField returns null and SetValue throws
                // NullReferenceException.
                ShortReboot(sm);
                sm.SetDefaultParameter(saveNetworkSettings: true, waitForAvialability: false);
                // Keeping the network sends reserve="net" ahead of the reset and no SET request,
                // so the device keeps its network values itself rather than having them written
                // back.
                Assert.Equal(new[] { "reserve=\"net\"", "URI=\"Cmd:reset\"" }, Device(standIn).Executed);
                Assert.Empty(standIn.Requests("SET "));
            }
        }

        [Fact]
        public void FactoryResetWithoutKeepingNetwork()
        {
            using (var standIn = new SeriesStandIn("SM"))
            {
                var sm = Connected(standIn);
                ShortReboot(sm);
                sm.SetDefaultParameter(saveNetworkSettings: false, waitForAvialability: false);
                // Without keeping the network, only the reset command is sent.
                Assert.Equal(new[] { "URI=\"Cmd:reset\"" }, Device(standIn).Executed);
            }
        }

        [Fact]
        public void FirmwareUploadLogsInWithMd5NonceAndSendsFile()
        {
            using (var standIn = new SeriesStandIn("SM"))
            {
                // The ".z" extension is one CheckFirmwareModel accepts, and the GUID keeps each
                // run's file apart.
                string file = Path.Combine(Path.GetTempPath(), "sm_fw_" + Guid.NewGuid().ToString("N") + ".z");
                // 3000 bytes of i * 7 cut to a byte; for example, i = 37 gives 259, stored as 3.
                File.WriteAllBytes(file, Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray());
                try
                {
                    // The DeviceInfo carries the address and login a search would supply, with
                    // both web and data ports set to HttpPort.
                    var found = new DeviceInfo { Series = CamType.SM_Series, Name = "SM-17 hall", Model = "SM-17", FirmwareVersion = "2.12.15.2", IPAddress = "127.0.0.1",
                        Mask = "255.0.0.0", Gateway = "127.0.0.254", MacAddress = new byte[] { 0x0c, 0x38, 0x3e, 0x12, 0x34, 0x56 }, WebPort = standIn.HttpPort, DataPort = standIn.HttpPort, Login = "admin", Password = "admin" };
                    var sm = (DeviceSM)Activator.CreateInstance(typeof(DeviceSM), found);   // as Peldatro.CamManager CamManager.CreateCam(DeviceInfo)
                    ShortReboot(sm);
                    Assert.Equal(CheckFirmwareStates.OK, sm.CheckFirmwareModel(file));
                    // UpdateFirmware logs in with the DeviceInfo's login and then sends the file;
                    // the device's record of the name and bytes is compared byte for byte.
                    sm.UpdateFirmware(file);
                    Assert.True(Device(standIn).LoggedIn);
                    Assert.Equal(Path.GetFileName(file), Device(standIn).UploadedName);
                    Assert.Equal(File.ReadAllBytes(file), Device(standIn).Uploaded);
                }
                finally { File.Delete(file); }
            }
        }

        [Fact]
        public void FirmwareCheckRejectsOtherExtensionAndMissingFile()
        {
            var sm = new DeviceSM("SM-17");
            string file = Path.GetTempFileName();
            // GetTempFileName gives a ".tmp" file, which is answered with UnknownFileType.
            try { Assert.Equal(CheckFirmwareStates.UnknownFileType, sm.CheckFirmwareModel(file)); }
            finally { File.Delete(file); }
            // Once the file is deleted, the same path throws FileNotFoundException instead of
            // returning a state.
            Assert.Throws<FileNotFoundException>(() => sm.CheckFirmwareModel(file));
        }

        [Fact]
        public void SearchFindsDeviceAnsweringEcho()
        {
            // search runs only over Ethernet/Wi-Fi adapters (never lo): the device answers the broadcast the host sends there
            var finder = (Peldatro.Camera.DeviceSearch.BaseDeviceFinder)new DeviceFinderFactory().CreateAll(".SMSeries.dll").Single();
            // Takes the first IPv4 address of an Ethernet adapter that is up; with none, First
            // throws and the test fails before searching.
            IPAddress local = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                .Where(a => a.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up && a.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet)
                .SelectMany(a => a.GetIPProperties().UnicastAddresses).Select(u => u.Address).First(a => a.AddressFamily == AddressFamily.InterNetwork);
            finder.LocalSearchAddresses = new[] { local };
            string request = null;
            // A UDP socket bound on port 8002 answers the search as the device would.
            using (var device = new UdpClient(new IPEndPoint(IPAddress.Any, 8002)))
            {
                Task.Run(() =>
                {
                    IPEndPoint from = null;
                    // Receives one datagram, keeps its text for the assert, and replies to its
                    // sender with hip/1.0 echo lines.
                    request = Encoding.ASCII.GetString(device.Receive(ref from));
                    byte[] reply = Encoding.ASCII.GetBytes("hip/1.0\nresponse: echo\nEchoStatus: 200\nmac-address: 0c:38:3e:12:34:56\nsw-version: 2.12.15.2\n" +
                        "serial-number: SM-17\ndescription: Hall panel\nIPaddress: 192.0.2.77\nsubnetmask: 255.255.255.0\ngateway: 192.0.2.1\nport: 8080\n");
                    device.Send(reply, reply.Length, from);
                });
                // FindAsync waits 1500 ms, and Single demands exactly one device found.
                var found = finder.FindAsync(1500).GetAwaiter().GetResult().Single();
                Assert.Equal("hip/1.0\nrequest: echo", request);
                Assert.Equal(CamType.SM_Series, found.Series);
                // From the reply, serial-number becomes Model, description becomes Name, port
                // becomes WebPort and sw-version becomes FirmwareVersion. The colon-separated
                // mac-address becomes six bytes.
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
            using (var standIn = new SeriesStandIn("SM"))
            {
                var sm = new DeviceSM("SM-17");
                // The unauthorized answer sits two InnerException levels below the
                // CameraConnectionException, and the status is left at ConnectionError.
                var error = Assert.Throws<CameraConnectionException>(() => sm.Connect(standIn.ConString(password: "wrong")));
                Assert.IsType<CameraUnauthorizedResponseException>(error.InnerException.InnerException);
                Assert.Equal(ConStatus.ConnectionError, sm.status);
            }
        }

        [Fact]
        public void WrongPasswordFailsFirmwareLoginWithoutUpload()
        {
            using (var standIn = new SeriesStandIn("SM"))
            {
                string file = Path.Combine(Path.GetTempPath(), "sm_fw_" + Guid.NewGuid().ToString("N") + ".z");
                File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
                try
                {
                    // conString is set directly, with no Connect, so UpdateFirmware's own login is
                    // what meets the wrong password.
                    var sm = new DeviceSM("SM-17") { conString = standIn.ConString(password: "wrong") };
                    Assert.Throws<FirwareUpdateException>(() => sm.UpdateFirmware(file));
                    // The failed login ends the update before any upload: the device is not logged
                    // in and nothing was uploaded.
                    Assert.False(Device(standIn).LoggedIn);
                    Assert.Null(Device(standIn).Uploaded);
                }
                finally { File.Delete(file); }
            }
        }

        [Fact]
        public void OperatorMayNotReadTemplate()
        {
            using (var standIn = new SeriesStandIn("SM"))
            {
                var sm = new DeviceSM("SM-17");
                var cs = standIn.ConString(password: "guest");
                // The login is switched to the guest account; the result of Connect is not
                // checked.
                cs.login = "guest";
                sm.Connect(cs);
                Assert.Equal(UserSecurityLevelType.Operator, sm.GetUserSecurityLevel());
                // Operator level is enough to connect, but GetTemplate throws
                // PermissionRestrictionException.
                Assert.Throws<PermissionRestrictionException>(() => sm.GetTemplate());
            }
        }
    }
}
