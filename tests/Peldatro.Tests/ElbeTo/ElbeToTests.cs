using System;
using System.Threading;
using ElbeTo;
using Peldatro.BSeries;
using Peldatro.CamSearch;
using Peldatro.NetworkDeviceInfo;
using Peldatro.Tests.BSeries;
using Xunit;

namespace Peldatro.Tests.ElbeTo
{
    public class ElbeToTests
    {
        private const string Model = "CALLEVEL-5CNB50-M2812-RU";

        // ElbeTo's device list fed by the background search as MainForm joins them: the B series stand-in, on this
        // machine's address and the fixed search port, answers with a device type that names no model, so its model
        // comes from the device itself; renamed, it is updated by the next search; switched off, it is marked lost.
        [Fact]
        public void DevicesList_GainsUpdatesAndLosesTheDeviceTheSearchReports()
        {
            DevicesList devices = SharedConfig.Instance.Devices;
            DeviceNode node = null;
            var added = new ManualResetEventSlim();
            var renamed = new ManualResetEventSlim();
            var lost = new ManualResetEventSlim();
            using (var standIn = new StandIn(Model, "", DeviceFinder.SearchPort, "0.0.0.0"))
            {
                DevicesList.DeviceNodeAddedDelegate onAdded = n =>
                {
                    if (n.MacAddressPresent == standIn.Device.Options.Mac)
                    {
                        node = n;
                        added.Set();
                    }
                };
                DevicesList.DeviceNodeChangedDelegate onChanged = (old, n) =>
                {
                    if (n != node)
                        return;
                    if (n.Name == "Renamed")
                        renamed.Set();
                    if (n.IsDeviceInfoLost(0))
                        lost.Set();
                };
                devices.DeviceNodeAdded += onAdded;
                devices.DeviceNodeChanged += onChanged;
                // as Program.Main: the search reads a found device's model with ElbeTo's default login
                DeviceFinder.Login = DeviceFinder.Password = "admin";
                try
                {
                    using (CamsBackgroundSearch search = MainForm.CreateSearcher(SharedConfig.Instance))
                    {
                        search.StartBackgroundSearch();

                        Assert.True(added.Wait(TimeSpan.FromSeconds(15)), "device not listed");
                        Assert.Equal(Model, node.Model);
                        Assert.Equal(standIn.Device.ReportedIp, node.IPAddressPresent);
                        Assert.Equal(standIn.Device.DataPort.ToString(), node.DataPortPresent);

                        standIn.Device.Store("network_cgi").Set("HostName", "Renamed");
                        Assert.True(renamed.Wait(TimeSpan.FromSeconds(60)), "device not updated");

                        standIn.Device.Stop();
                        search.DeviceLoseTimeout = 1000;
                        Assert.True(lost.Wait(TimeSpan.FromSeconds(10)), "device not marked lost");
                    }
                }
                finally
                {
                    devices.DeviceNodeAdded -= onAdded;
                    devices.DeviceNodeChanged -= onChanged;
                    devices.DevicesClear();
                    DeviceFinder.Login = DeviceFinder.Password = "";
                    // the plug-ins' searches still under way hold their fixed search ports until their 30 s time-out,
                    // and would take the replies of the finder tests that follow
                    Thread.Sleep(TimeSpan.FromSeconds(31));
                }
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
