/*
 * Stores PTZ presets and tours through PTZController's DataSet round trip, then reads them back
 * through a fresh TestDevice with the same address, channel and MAC. It also drives the stored
 * presets and a tour onto the device. Each test points the settings path at its own temporary
 * folder, so stored data never leaks between tests, and every device uses the one controller built
 * in the constructor. GetData must fill the Preset, Tour and PresetTour tables before rows are
 * added, and SetData stores them.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using Peldatro.Camera;
using Xunit;
using AppEnv = Peldatro.ApplicationEnviroment.ApplicationEnviroment;

namespace Peldatro.Tests.CameraDevice
{
    // Runs against Firebird embedded: needs libfbembed.so (a link to libfbclient.so.2) on LD_LIBRARY_PATH.
    public class PTZControllerTests : IDisposable
    {
        private static readonly byte[] Mac = { 0, 0x11, 0x22, 0x33, 0x44, 0x55 };
        private readonly string dir = Path.Combine(Path.GetTempPath(), "ptz-" + Guid.NewGuid().ToString("N"));
        private readonly PTZController ptz;

        public PTZControllerTests()
        {
            AppEnv.SettingsPath = dir;
            ptz = new PTZController();
        }

        public void Dispose()
        {
            // Resets the shared static path; errors while deleting the folder are ignored so that
            // a failed cleanup does not fail the test.
            AppEnv.SettingsPath = null;
            try { Directory.Delete(dir, true); } catch { }
        }

        private TestDevice Device(uint channel = 0)
        {
            // The MAC is cloned so that no device shares the static array with another.
            return new TestDevice("192.168.1.20", channel, (byte[])Mac.Clone(), "Gate") { PtzController = ptz };
        }

        /// <summary>
        /// Values are assigned by position to the comma-separated column names. Columns that are
        /// not named keep the row's default value, which is how a preset without a name or button
        /// gets stored.
        /// </summary>
        private static void Add(DataTable table, string columns, params object[] values)
        {
            DataRow row = table.NewRow();
            string[] names = columns.Split(',');
            for (int i = 0; i < names.Length; i++)
                row[names[i]] = values[i];
            table.Rows.Add(row);
        }

        /// <summary>Saves two presets (the second by default) and a tour 2 -> 1, as the preset dialog does.</summary>
        private static void SavePresetsAndTour(TestDevice cam)
        {
            var ds = new DataSet();
            cam.PtzController.GetData(ds, cam);
            const string preset = "NumP,PresetName,WaitTime,PresetByDefault,ButtonNum";
            Add(ds.Tables["Preset"], preset, 1, "Entrance", 1, 0, 4);
            Add(ds.Tables["Preset"], preset, 2, "Yard", 1, 1, 5);
            Add(ds.Tables["Tour"], "NumT,TourName,byDefault,autoRun", 1, "Round", 0, 0);
            const string step = "NumP,NumT,PresetOrder,WaitTime";
            // The tour steps put preset 2 at order 1 and preset 1 at order 2, so the tour visits 2
            // and then 1.
            Add(ds.Tables["PresetTour"], step, 2, 1, 1, 1);
            Add(ds.Tables["PresetTour"], step, 1, 1, 2, 1);
            cam.PtzController.SetData(ds, cam);
        }

        [Fact]
        public void SavedPresetsAndToursAreReadBackForTheSameCameraOnly()
        {
            SavePresetsAndTour(Device());

            // A new device object with the same address, channel and MAC must see what the first
            // one stored.
            TestDevice again = Device();
            Assert.Equal(new[] { "1 Entrance", "2 Yard" }, again.PtzController.GetPresetNameList(again).Select(p => p.NumP + " " + p.Name));
            TourDescription tour = again.PtzController.GetTourNameList(again).Single();
            Assert.Equal(("Round", 1, false), (tour.Name, tour.NumT, tour.ByDefault));
            Assert.True(again.PtzController.TourIsAvaliable(again, 1));
            // Buttons 4 and 5 come from the ButtonNum of the two stored presets.
            Assert.Equal(new[] { 4, 5 }, again.PtzController.GetAvalibleButtonForCamera(again));

            TestDevice otherChannel = Device(1);
            // This device differs only in its channel and finds nothing, so stored data is kept
            // per channel.
            Assert.Empty(otherChannel.PtzController.GetPresetNameList(otherChannel));
        }

        [Fact]
        public void PresetStoredWithoutNameOrButtonIsListed()
        {
            TestDevice cam = Device();
            var ds = new DataSet();
            cam.PtzController.GetData(ds, cam);
            Add(ds.Tables["Preset"], "NumP,WaitTime,PresetByDefault", 3, 1, 0);
            Add(ds.Tables["Preset"], "NumP,PresetName,WaitTime,PresetByDefault,ButtonNum", 4, "Gate", 1, 0, 6);
            cam.PtzController.SetData(ds, cam);

            TestDevice again = Device();
            Assert.Equal(new int?[] { 3, 4 }, again.PtzController.GetPresetNameList(again).Select(p => p.NumP));
            // Only preset 4 has a button, so the nameless preset 3 adds nothing to the button
            // list.
            Assert.Equal(new[] { 6 }, again.PtzController.GetAvalibleButtonForCamera(again));
        }

        [Fact]
        public void DeviceGoesToDefaultAndButtonPresetsAndThroughTheTourInOrder()
        {
            SavePresetsAndTour(Device());
            TestDevice cam = Device();

            cam.PtzController.GoToDefaultPreset(cam);
            cam.PtzController.GoToPresetFromButton(cam, 4);
            // Yard (preset 2) is the default and button 4 belongs to Entrance (preset 1), which
            // gives 2 and then 1.
            Assert.Equal(new[] { 2, 1 }, cam.VisitedPresets);

            cam.VisitedPresets.Clear();
            cam.PtzController.StartTour(cam, 1);
            // The tour runs on its own. The loop polls every 100 ms for at most 50 rounds, about
            // five seconds, until two presets have been visited.
            for (int i = 0; i < 50 && cam.VisitedPresets.Count < 2; i++)
                Thread.Sleep(100);
            cam.PtzController.StopTour(cam);
            // Only the first two visits are checked, because the tour may move on again before
            // StopTour takes effect.
            Assert.Equal(new[] { 2, 1 }, cam.VisitedPresets.Take(2));
        }
    }
}
