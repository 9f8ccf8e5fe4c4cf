/*
 * Drives the preset dialog end to end. A tour is stored for a camera through its PTZController,
 * and the dialog is opened on a new device object with the same identity. A preset is moved up in
 * the tour grid, and a third device object reads the stored order back. The constructor points the
 * static ApplicationEnviroment.SettingsPath at a temporary folder so the settings database lands
 * there, and Dispose sets it back to null. Application.DoEvents lets the form handle pending
 * messages before its controls are inspected.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Peldatro.Camera;
using Peldatro.DeviceSettings.WinForms;
using Peldatro.Tests.CameraDevice;
using Xunit;
using AppEnv = Peldatro.ApplicationEnviroment.ApplicationEnviroment;

namespace Peldatro.Tests.DeviceSettingsWinForms
{
    // The preset dialog over Peldatro.Camera's PTZController and Firebird embedded (libfbembed.so on
    // LD_LIBRARY_PATH), with an X display (xvfb-run).
    public class SetPresetFormTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "preset-" + Guid.NewGuid().ToString("N"));

        public SetPresetFormTests()
        {
            // Must be set before any device reads or writes presets, because SettingsPath is
            // static and shared by the whole process.
            AppEnv.SettingsPath = dir;
        }

        public void Dispose()
        {
            AppEnv.SettingsPath = null;
            // Deletion errors are swallowed so that cleanup cannot fail a test.
            try { Directory.Delete(dir, true); } catch { }
        }

        private static TestDevice Device()
        {
            // Each call builds a new device and controller. Presets therefore pass between the
            // three devices in the test only through stored data.
            return new TestDevice("192.168.1.30", 0, new byte[] { 0, 0x11, 0x22, 0x33, 0x44, 0x66 }, "Gate") { PtzController = new PTZController() };
        }

        private static T Find<T>(Control form, string name) where T : Control
        {
            // Find searches child controls recursively, and Single throws if the name is missing
            // or appears more than once.
            return (T)form.Controls.Find(name, true).Single();
        }

        [Fact]
        public void MovingAPresetUpInTheTourIsSavedForTheCamera()
        {
            // A tour Round of Yard (2) then Entrance (1), saved the way the dialog saves it.
            TestDevice cam = Device();
            var ds = new DataSet();
            // GetData fills the DataSet with the Preset, Tour and PresetTour tables that receive
            // the rows below.
            cam.PtzController.GetData(ds, cam);
            ds.Tables["Preset"].Rows.Add(MakeRow(ds.Tables["Preset"], "NumP,PresetName,WaitTime,PresetByDefault,ButtonNum", 1, "Entrance", 1, 1, 0));
            ds.Tables["Preset"].Rows.Add(MakeRow(ds.Tables["Preset"], "NumP,PresetName,WaitTime,PresetByDefault,ButtonNum", 2, "Yard", 1, 0, 0));
            ds.Tables["Tour"].Rows.Add(MakeRow(ds.Tables["Tour"], "NumT,TourName,byDefault,autoRun", 1, "Round", 1, 0));
            // PresetOrder 1 is Yard (NumP 2) and 2 is Entrance (NumP 1), so the grid first lists
            // Yard, then Entrance.
            ds.Tables["PresetTour"].Rows.Add(MakeRow(ds.Tables["PresetTour"], "NumP,NumT,PresetOrder,WaitTime", 2, 1, 1, 7));
            ds.Tables["PresetTour"].Rows.Add(MakeRow(ds.Tables["PresetTour"], "NumP,NumT,PresetOrder,WaitTime", 1, 1, 2, 7));
            cam.PtzController.SetData(ds, cam);

            using (var form = new SetPresetForm())
            {
                form.Show();
                // A new device object: the form can only get the tour asserted next from what
                // SetData stored.
                form.Camera = Device();
                Application.DoEvents();

                Assert.Equal("Round", Find<ComboBox>(form, "cmbTour").Text);
                var tabs = Find<TabControl>(form, "presetTourTabCntrl");
                // Index 1 is the tab holding the tour's preset grid. DoEvents lets it fill before
                // the grid is read.
                tabs.SelectedIndex = 1;
                Application.DoEvents();
                var grid = Find<DataGridView>(form, "dataGridViewTourPreset");
                Assert.Equal(new[] { "Yard", "Entrance" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["PresetName"].Value));

                // Makes Entrance, in row 1, the current row that the Up button moves.
                grid.CurrentCell = grid.Rows[1].Cells["PresetOrder"];
                Find<Button>(form, "btnPresetTourUp").PerformClick();

                Assert.Equal(new[] { "Entrance", "Yard" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["PresetName"].Value));
            }

            TestDevice again = Device();
            var saved = new DataSet();
            again.PtzController.GetData(saved, again);
            // Sorting the reread rows by PresetOrder gives NumP 1 then 2, with Entrance first. The
            // move had reached storage once the form was disposed, with no save step in the test.
            Assert.Equal(new[] { 1, 2 }, saved.Tables["PresetTour"].Select("", "PresetOrder ASC").Select(r => Convert.ToInt32(r["NumP"])));
        }

        /// <summary>
        /// Pairs names with values by position. Column names are split on bare commas, so the list
        /// must contain no spaces.
        /// </summary>
        private static DataRow MakeRow(DataTable table, string columns, params object[] values)
        {
            DataRow row = table.NewRow();
            string[] names = columns.Split(',');
            for (int i = 0; i < names.Length; i++)
                row[names[i]] = values[i];
            return row;
        }
    }
}
