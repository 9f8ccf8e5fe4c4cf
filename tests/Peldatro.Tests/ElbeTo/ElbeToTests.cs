using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ElbeTo;
using Peldatro.BSeries;
using Peldatro.NetworkDeviceInfo;
using Peldatro.Tests.BSeries;
using Xunit;

namespace Peldatro.Tests.ElbeTo
{
    public class ElbeToTests
    {
        private const string Model = "CALLEVEL-5CNB50-M2812-RU";

        // ElbeTo's device list as its main window fills it from the background search: the B series stand-in, on
        // this machine's address and the fixed search port, answers with a device type that names no model, so its
        // row shows the model the device itself gives, beside its name, address and data port.
        [Fact]
        public void MainWindow_ListsTheDeviceTheSearchReportsWithItsModel()
        {
            // the window's event log stays attached for the rest of the run, as the RenveBex window's (MainFormFixture)
            Peldatro.Tests.RenveBex.MainFormFixture.KeepAttached(Path.Combine(Peldatro.ApplicationEnviroment.ApplicationEnviroment.GetLocalUserAppDataPath(true, "Peldatro", "ElbeTo"), "SYSLOG.FDB"));
            using (var standIn = new StandIn(Model, "", DeviceFinder.SearchPort, "0.0.0.0"))
            using (var form = new MainForm())
            {
                // as Program.Main: the search reads a found device's model with ElbeTo's default login
                DeviceFinder.Login = DeviceFinder.Password = "admin";
                try
                {
                    standIn.Device.Store("network_cgi").Set("HostName", "Gate");
                    form.Show();
                    var list = (ListView)form.Controls.Find("lvDevices", true).Single();
                    string[] row = null;
                    for (int i = 0; i < 300 && row == null; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(50);
                        row = list.Items.Cast<ListViewItem>().Select(item => item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(sub => sub.Text).ToArray())
                            .FirstOrDefault(texts => texts.Contains(standIn.Device.Options.Mac));
                    }
                    Assert.True(row != null, "device not listed");
                    Assert.Contains(Model, row);
                    Assert.Contains("Gate", row);
                    Assert.Contains(standIn.Device.ReportedIp, row);
                    Assert.Contains(standIn.Device.DataPort.ToString(), row);
                }
                finally
                {
                    form.Close();
                    DeviceFinder.Login = DeviceFinder.Password = "";
                    // the plug-ins' searches still under way hold their fixed search ports until their 30 s time-out,
                    // and would take the replies of the finder tests that follow
                    Thread.Sleep(TimeSpan.FromSeconds(31));
                }
            }
        }

        // Settings → Language → Русский, then a restart: the program starts in ru-RU, and its windows take their texts
        // from the ru satellite assemblies (bin/ru/ElbeTo.resources.dll; the errors journal's from
        // bin/ru/Peldatro.ErrorHandling.resources.dll, the event types' from bin/ru/VideoSource.resources.dll).
        [Fact]
        public void RussianCulture_WindowsTakeTheRussianTexts()
        {
            CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("ru-RU");
            try
            {
                using (var form = new ApplicationConfigForm())
                    Assert.Equal("Настройки", form.Text);
                using (var form = new Peldatro.ErrorHandling.ErrorLogForm())
                    Assert.Equal("Журнал ошибок", form.Text);
                // the events journal's type names; its "all events" choice must equal LogViewer's Messages.AllEventType
                Assert.Equal("Все события", global::VideoSource.EnumToStr.TypeToString(Peldatro.ApplicationLog.EventType.All));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }

        // The search reports another interface of a device while its interfaces are being gone through (as
        // opening its web page does): the listing goes on over the interfaces it was given.
        [Fact]
        public void DeviceNode_InterfaceReportedWhileListing()
        {
            var node = new DeviceNode(new DeviceInfo { Model = Model, MacAddress = new byte[] { 0, 1, 2, 3, 4, 5 } });
            var wireless = new DeviceInfo { Model = Model, MacAddress = new byte[] { 0, 1, 2, 3, 4, 6 } };
            wireless.NetworkInterfaces[0].Type = ConnectionType.WiFi;
            foreach (DeviceInfo info in node.GetDeviceInfo(false, true))
                node.AddDeviceInfo(wireless);
            Assert.Equal(2, node.DeviceInfoTotal);
        }

        // Network settings of a device with a wired and a wireless interface: the designer's one tab shows the
        // first, a copied tab the second, and the copied text boxes stay read-only like the designer's.
        [Fact]
        public void NetworkSettings_CopiedTabKeepsFieldsReadOnly()
        {
            var wired = new DeviceInfo { Model = Model, MacAddress = new byte[] { 0, 1, 2, 3, 4, 5 }, IPAddress = "10.0.0.5" };
            var wireless = new DeviceInfo { Model = Model, MacAddress = new byte[] { 0, 1, 2, 3, 4, 6 }, IPAddress = "10.0.1.5" };
            wireless.NetworkInterfaces[0].Type = ConnectionType.WiFi;
            var node = new DeviceNode(wired);
            node.AddDeviceInfo(wireless);
            using (var form = new NetworkSettingsForm(node))
            {
                form.Show();
                Assert.True(((TextBox)form.Controls.Find("tbData_2", true).Single()).ReadOnly);
                Assert.True(((TextBox)form.Controls.Find("iptbIP_2", true).Single()).ReadOnly);
            }
        }

        // ElbeTo admits only the models of its list: not the same camera under its maker's name, nor a device
        // whose model could not be learnt.
        [Fact]
        public void AddingPolicy_AdmitsOnlyListedModels()
        {
            var policy = new IPSearcherDeviceAddingPolicy();
            Assert.True(policy.CanAdd(new DeviceInfo { Model = Model }));
            Assert.False(policy.CanAdd(new DeviceInfo { Model = "LTV-5CNB50-M2812-RU" }));
            Assert.False(policy.CanAdd(new DeviceInfo { Model = "unknown" }));
            Assert.False(policy.CanAdd(new DeviceInfo { Model = "" }));
        }
    }
}
