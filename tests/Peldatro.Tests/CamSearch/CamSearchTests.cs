using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using Peldatro.BSeries;
using Peldatro.CamSearch;
using Peldatro.NetworkDeviceInfo;
using Peldatro.Tests.BSeries;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.CamSearch
{
    // The background search over the plug-ins' finders (Peldatro.Camera's DeviceFinderFactory loads them by file name from the
    // program's folder) finding the B series stand-in (stubs/BSeriesCamera) on 127.0.0.1 through the B series
    // DeviceFinder's UDP search on its fixed port.
    public class CamsBackgroundSearchTests
    {
        private static byte[] Mac(StandIn standIn) =>
            standIn.Device.Options.Mac.Split('-', ':').Select(x => Convert.ToByte(x, 16)).ToArray();

        // The first search adds the device; the next search, 10 s after the 30 s one ends, finds it renamed and
        // updates it; once it has not been seen for DeviceLoseTimeout it is dropped.
        [Fact]
        public void Device_AddedUpdatedAndDropped()
        {
            using (var standIn = new StandIn("B2230", "", DeviceFinder.SearchPort))
            using (var search = new CamsBackgroundSearch(new[] { IPAddress.Loopback }, true))
            {
                string mac = BitConverter.ToString(Mac(standIn)).Replace('-', ':');
                DeviceInfo found = null, updated = null, removed = null;
                var foundEvent = new ManualResetEventSlim();
                var updatedEvent = new ManualResetEventSlim();
                var removedEvent = new ManualResetEventSlim();
                search.DeviceFound += (s, info) => { if (info.MacAddressPresent == mac) { found = info; foundEvent.Set(); } };
                search.DeviceUpdated += (s, info) => { if (info.MacAddressPresent == mac) { updated = info; updatedEvent.Set(); } };
                search.DeviceRemoved += (s, info) => { if (info.MacAddressPresent == mac) { removed = info; removedEvent.Set(); } };

                search.StartBackgroundSearch();

                Assert.True(foundEvent.Wait(TimeSpan.FromSeconds(15)), "device not found");
                Assert.Equal("127.0.0.1", found.IPAddress);
                Assert.Equal(standIn.Device.HttpPort, found.WebPort);
                Assert.Equal(standIn.Device.DataPort, found.DataPort);
                Assert.Equal(CamType.BSeries, found.Series);

                standIn.Device.Store("network_cgi").Set("HostName", "Renamed");
                Assert.True(updatedEvent.Wait(TimeSpan.FromSeconds(60)), "device not updated");
                Assert.Equal("Renamed", updated.Name);
                Assert.False(removedEvent.IsSet);

                search.DeviceLoseTimeout = 1000;
                Assert.True(removedEvent.Wait(TimeSpan.FromSeconds(10)), "device not dropped");
                Assert.Equal("Renamed", removed.Name);
            }
        }

        // Narrowing the subnets drops at once the devices found outside them; finding a lost device by its MAC
        // (ElbeTo's firmware upgrade and reset) waits on the running search.
        [Fact]
        public void FoundDevice_FoundByMacAndDroppedOutsideNewSubnets()
        {
            using (var standIn = new StandIn("B2230", "", DeviceFinder.SearchPort))
            using (var search = new CamsBackgroundSearch(new[] { IPAddress.Loopback }, true))
            {
                var removed = new ManualResetEventSlim();
                search.DeviceRemoved += (s, info) => removed.Set();
                search.StartBackgroundSearch();

                // a device found before Find subscribes is met again by the next search, 30 + 10 s later
                IAMDeviceFinder finder = new DeviceFinderOnMacAddress(Mac(standIn));
                DeviceInfo info = finder.Find(default(CancellationToken), search, 50000);
                Assert.NotNull(info);
                Assert.Equal(standIn.Device.HttpPort, info.WebPort);

                search.UpdateSubnets(new[] { IPAddress.Parse("10.20.30.1") });
                Assert.True(removed.Wait(TimeSpan.FromSeconds(1)), "device outside the subnets kept");
            }
        }
    }

    public class SearchRulesTests
    {
        // A multichannel device is offered channel by channel (0 .. ChannelTotal-1), each a copy; a single channel
        // device is offered as it is.
        [Fact]
        public void ConnectedChannels_OnePerChannelOfAMultichannelDevice()
        {
            using (var controller = new SearchController())
            {
                var recorder = new DeviceInfo { Name = "Rec", Model = "B2230", ChannelTotal = 4, MacAddress = new byte[] { 0, 1, 2, 3, 4, 5 } };
                List<DeviceInfo> channels = controller.GetConnectedChannels(recorder);
                Assert.Equal(new uint[] { 0, 1, 2, 3 }, channels.Select(c => c.Channel).ToArray());
                Assert.All(channels, c => Assert.NotSame(recorder, c));
                Assert.Equal(0u, recorder.Channel);

                var camera = new DeviceInfo { Name = "Cam", Model = "B2230", ChannelTotal = 1 };
                Assert.Same(camera, Assert.Single(controller.GetConnectedChannels(camera)));
            }
        }

        // The adding policy refuses a device without a model and the prohibited models whatever their case.
        [Fact]
        public void AddingPolicy_RefusesProhibitedModelsInAnyCaseAndUnknownModels()
        {
            IDeviceAddingPolicy policy = new BaseDeviceAddingPolicy(new List<string> { "dks1510x_rev2.2" });
            Assert.False(policy.CanAdd("DKS1510X_REV2.2"));
            Assert.True(policy.CanAdd("B2230"));
            Assert.False(policy.CanAdd(new DeviceInfo { Model = "" }));
            Assert.False(policy.CanAdd((DeviceInfo)null));
        }
    }

    // Options -> Devices -> Add (Peldatro.CamSearch's ConForm, as RenveBex's OptionsForms opens it): the dialog checks the address and
    // ports, connects the device and says so naming the address it was given; OK is offered only after that.
    public class ConFormTests
    {
        private static T Field<T>(object owner, string name, Type type = null) =>
            (T)(type ?? owner.GetType()).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);

        // Types over the box's text key by key, as a user does: the box takes the focus with its text selected, each
        // key reaches the focused edit (the address box moves it from octet to octet) as a WM_CHAR and the window
        // thread handles what the key posted before the next one comes.
        private static void Type(ConForm form, string box, object value)
        {
            var control = Field<System.Windows.Forms.Control>(form, box);
            var edits = control is global::VisualComponents.IPTextBox ? Field<List<System.Windows.Forms.TextBox>>(control, "boxes").ToArray()
                : new[] { Field<System.Windows.Forms.TextBox>(control, "txtView", typeof(System.Windows.Forms.UpDownBase)) };
            edits[0].Focus();
            edits[0].SelectAll();
            var wndProc = typeof(System.Windows.Forms.Control).GetMethod("WndProc", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            foreach (char key in value.ToString())
            {
                var edit = edits.FirstOrDefault(e => e.Focused) ?? edits[0];
                wndProc.Invoke(edit, new object[] { System.Windows.Forms.Message.Create(edit.Handle, 0x0102, (IntPtr)key, IntPtr.Zero) });
                System.Windows.Forms.Application.DoEvents();
            }
        }

        // The address is typed over another device's, the ports over the 80 and 0 the boxes show. A data port nothing
        // listens on (19) gets a warning that names that field; typed right, the device connects.
        [Fact]
        public void Connect_TypedPorts_WarnsOfTheWrongFieldThenNamesTheAddressAndOffersOk()
        {
            using (var standIn = new StandIn("B2230"))
            {
                // the HTTP port typed has four digits, as 8080 has
                int httpPort = Enumerable.Range(8080, 1000).First(p =>
                {
                    try { var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, p); listener.Start(); listener.Stop(); return true; }
                    catch (System.Net.Sockets.SocketException) { return false; }
                });
                standIn.Device.Stop();
                standIn.Device.Store("network_cgi").Set("WebPort", httpPort.ToString());
                standIn.Device.Start();
                var warnings = new List<string>();
                bool retyped = false;
                string message = null;
                bool okEnabled = false;
                Peldatro.Camera.IAMCamera device = null;
                Exception error = null;
                var thread = new Thread(() =>
                {
                    try
                    {
                        var conString = standIn.ConString();
                        conString.ip = "198.51.100.7";
                        conString.HttpPort = 80;
                        conString.port = 0;
                        // the connection's end comes back to the window thread through a BackgroundWorker
                        using (new OwnSendControl())
                        using (var form = new ConForm(conString))
                        {
                            var label = Field<System.Windows.Forms.Label>(form, "сonnectMessageLabel");
                            var connect = Field<System.Windows.Forms.Button>(form, "connectButton");
                            var deadline = DateTime.UtcNow.AddSeconds(60);
                            var timer = new System.Windows.Forms.Timer { Interval = 100 };
                            // a warning (a message box the dialog owns) is read and closed; the first connection ends
                            // without the device (red text), then the data port is typed right and the second ends with it
                            timer.Tick += (s, e) =>
                            {
                                foreach (var box in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.Owner == form).ToList())
                                {
                                    warnings.Add(Field<string>(box, "msgbox_text"));
                                    box.Close();
                                }
                                if (!retyped && form.Device == null && label.ForeColor == System.Drawing.Color.Red)
                                {
                                    retyped = true;
                                    Type(form, "dataPortNUD", standIn.Device.DataPort);
                                    connect.PerformClick();
                                    return;
                                }
                                if (form.Device == null && DateTime.UtcNow < deadline)
                                    return;
                                timer.Stop();
                                message = label.Text;
                                okEnabled = Field<System.Windows.Forms.Button>(form, "okButton").Enabled;
                                device = form.Device;
                                form.Close();
                            };
                            form.Shown += (s, e) =>
                            {
                                Type(form, "ipAddressTextBox", "127.0.0.1");
                                Type(form, "httpPortNUD", httpPort);
                                Type(form, "dataPortNUD", 19);
                                connect.PerformClick();
                                timer.Start();
                            };
                            System.Windows.Forms.Application.Run(form);
                        }
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                thread.Join();
                device?.Dispose();

                Assert.Null(error);
                var fieldNames = new System.Resources.ResourceManager("Peldatro.CamSearch.Messages", typeof(ConForm).Assembly);
                Assert.Contains(fieldNames.GetString("DataPort"), Assert.Single(warnings));
                Assert.NotNull(device);
                Assert.Contains("'127.0.0.1'", message);
                Assert.True(okEnabled);
            }
        }
    }
}
