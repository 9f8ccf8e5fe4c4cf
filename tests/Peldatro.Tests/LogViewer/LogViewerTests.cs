/*
 * Drives the log viewer window over a Firebird journal of four events, built in the constructor
 * with the same table and insert form the event logger uses. Field reaches the window's private
 * controls by reflection, and Call reaches its private handlers. Search sets the event-type and
 * camera filters, runs the search button's click handler, and returns the listed rows'
 * descriptions in sorted order. The tests check the filter entries built from the journal, the
 * rows each pair of filters yields, and the colour chosen from each row's event name.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Peldatro.ApplicationLog;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.LogViewerTests
{
    // Needs Firebird embedded (libfbembed.so on LD_LIBRARY_PATH) and an X display (xvfb-run): the
    // filter is the viewer window's own search.
    public class LogViewerTests : IDisposable
    {
        /// <summary>
        /// A new instance per test means each test gets its own journal and window.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "logviewer-" + Guid.NewGuid().ToString("N"));
        private readonly LogViewer.LogViewer viewer;
        private readonly string allEvents, allCameras;

        public LogViewerTests()
        {
            string db = Path.Combine(dir, "syslog.fdb");
            using (var man = new DBManager.DBManager(db))
            {
                man.Connect(db);
                // The LOG table and inserts of EventLogger.
                man.QuerryExecuteVoid("CREATE GENERATOR GEN_LOG");
                man.QuerryExecuteVoid("create table LOG(ID INTEGER NOT NULL PRIMARY KEY, EVDATE TIMESTAMP, EVNAME VARCHAR(50), EVTYPE VARCHAR(50), " +
                    "EVDISCRIPTION VARCHAR(300), EVIP VARCHAR(30), EVCAMNAME VARCHAR(100))");
                foreach (var ev in new[] {
                    Tuple.Create(EventType.System, "application started", "", ""),
                    Tuple.Create(EventType.CamMotionAlarm, "motion at the gate", "10.0.0.5", "Gate"),
                    Tuple.Create(EventType.CamMotionAlarm, "motion in the hall", "10.0.0.6", "Hall"),
                    Tuple.Create(EventType.CamVideoLoss, "video lost at the gate", "10.0.0.5", "Gate") })
                    man.QuerryExecuteVoid("insert into log (ID, EVDATE , EVNAME, EVTYPE, EVDISCRIPTION, EVIP, EVCAMNAME) values(GEN_ID(GEN_Log,1),CURRENT_TIMESTAMP,?,?,?,?,?)",
                        new object[] { ev.Item1.ToString(), EnumToStr.TypeToString(ev.Item1), ev.Item2, ev.Item3, ev.Item4 });
                man.Disconnect();
            }
            viewer = new LogViewer.LogViewer(db);
            viewer.Show();
            // Set one minute past now, so every event stamped above with CURRENT_TIMESTAMP is
            // earlier than it.
            Field<DateTimePicker>("dateTimeAfter").Value = DateTime.Now.AddMinutes(1);
            // The entries selected when the window opens are kept; the tests below use them as the
            // all-types and all-cameras choices.
            allEvents = (string)Field<ComboBox>("cbEVTYPE").SelectedItem;
            allCameras = (string)Field<ComboBox>("cbCamSellect").SelectedItem;
        }

        public void Dispose()
        {
            viewer.Dispose();
            Directory.Delete(dir, true);
        }

        private T Field<T>(string name)
        {
            // A wrong name yields a null FieldInfo, so the call fails with a
            // NullReferenceException.
            return (T)typeof(LogViewer.LogViewer).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(viewer);
        }

        private object Call(string method, params object[] args)
        {
            // args go to Invoke as the method's own parameters, so Call("btSearch_Click", null,
            // EventArgs.Empty) passes a sender and event args.
            return typeof(LogViewer.LogViewer).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewer, args);
        }

        private string[] Search(string eventType, string camera)
        {
            Field<ComboBox>("cbEVTYPE").SelectedItem = eventType;
            Field<ComboBox>("cbCamSellect").SelectedItem = camera;
            // The handler gets a null sender, since no real click takes place.
            Call("btSearch_Click", null, EventArgs.Empty);
            // Sorting by description makes the result independent of the grid's row order.
            return Field<DataGridView>("LogView").Rows.Cast<DataGridViewRow>()
                .Select(r => (string)r.Cells["colEVDiscription"].Value).OrderBy(s => s).ToArray();
        }

        [Fact]
        public void FiltersTheLoggedEventsByTypeAndCamera()
        {
            string motion = EnumToStr.TypeToString(EventType.CamMotionAlarm);
            // The type filter offers each logged type's display text once, plus the all-types
            // entry.
            Assert.Equal(new[] { EnumToStr.TypeToString(EventType.CamVideoLoss), motion, EnumToStr.TypeToString(EventType.System), allEvents }.OrderBy(s => s),
                Field<ComboBox>("cbEVTYPE").Items.Cast<string>().OrderBy(s => s));
            // Camera entries read name(IP), one for each camera in the journal, plus the
            // all-cameras entry.
            Assert.Equal(new[] { "Gate(10.0.0.5)", "Hall(10.0.0.6)", allCameras }.OrderBy(s => s), Field<ComboBox>("cbCamSellect").Items.Cast<string>().OrderBy(s => s));

            // Type and camera narrow together: motion at Gate gives one row, motion anywhere gives
            // two, anything at Gate gives two, and no filter gives all four.
            Assert.Equal(new[] { "motion at the gate" }, Search(motion, "Gate(10.0.0.5)"));
            Assert.Equal(new[] { "motion at the gate", "motion in the hall" }, Search(motion, allCameras));
            Assert.Equal(new[] { "motion at the gate", "video lost at the gate" }, Search(allEvents, "Gate(10.0.0.5)"));
            Assert.Equal(4, Search(allEvents, allCameras).Length);
            // a search that lists rows offers their export
            Assert.True(Field<Button>("btExport").Enabled);
        }

        [Fact]
        public void ColoursEachRowByItsLoggedEventName()
        {
            Search(allEvents, allCameras);
            DataGridView grid = Field<DataGridView>("LogView");

            // Finds the row with the given description and passes its index to the private
            // GetRowColor.
            Color Colour(string description) => (Color)Call("GetRowColor",
                grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["colEVDiscription"].Value == description).Index);
            // A motion alarm row and a system row get different fixed colours.
            Assert.Equal(Color.FromArgb(255, 196, 196), Colour("motion in the hall"));
            Assert.Equal(Color.FromArgb(225, 255, 223), Colour("application started"));
        }
    }
}
