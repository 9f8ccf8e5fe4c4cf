/*
 * Tests the shared log cleaner against a Firebird journal in a temporary folder that is made per
 * test. CreateJournal writes a LOG table of dated events and a SearchSettings row whose
 * KillInterval holds the days to keep. Start is then pointed at that file, and the private hourly
 * handler is called by reflection. RemainingIds reads back which event IDs are left. All tests
 * share one cleaner instance, so Dispose stops it before removing the folder.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Peldatro.Tests.LogCleanerTests
{
    // Runs against Firebird embedded: needs libfbembed.so (a link to libfbclient.so.2) on LD_LIBRARY_PATH.
    public class LogCleanerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new test class instance for each test, so each test gets its own folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "logcleaner-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The same static instance serves every test; settings such as ClearInterval are not reset
        /// between them.
        /// </summary>
        private readonly LogCleaner.LogCleaner cleaner = LogCleaner.LogCleaner.instance;

        public void Dispose()
        {
            // Stop comes before the folder holding the journal the cleaner was started on is
            // deleted.
            cleaner.Stop();
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        /// <summary>
        /// Event i becomes the row with ID i, dated eventAgesInDays[i] days before now; keepDays
        /// goes into KillInterval.
        /// </summary>
        private string CreateJournal(int keepDays, params int[] eventAgesInDays)
        {
            string db = Path.Combine(dir, "SysLog.FDB");
            using (var man = new DBManager.DBManager(db))
            {
                man.Connect(db);
                man.QuerryExecuteVoid("create table LOG (ID integer, EVDATE timestamp, EVNAME varchar(50))");
                man.QuerryExecuteVoid("create table SearchSettings (Name varchar(50), pValue integer)");
                man.QuerryExecuteVoid("insert into SearchSettings (Name, pValue) values (?, ?)", new object[] { "KillInterval", keepDays });
                for (int i = 0; i < eventAgesInDays.Length; i++)
                    man.QuerryExecuteVoid("insert into LOG (ID, EVDATE, EVNAME) values (?, ?, ?)",
                        new object[] { i, DateTime.Now.AddDays(-eventAgesInDays[i]), "SYSTEM_EVENT" });
                man.Disconnect();
            }
            return db;
        }

        private static int[] RemainingIds(string db)
        {
            using (var man = new DBManager.DBManager(db))
            {
                man.Connect(db);
                // The select returns IDs in ascending order, so the array can be compared with an
                // ordered expectation.
                DataSet ds = (DataSet)man.QuerryExecuteSellect("select ID from LOG order by ID", null);
                man.Disconnect();
                return ds.Tables[0].Rows.Cast<DataRow>().Select(r => (int)r[0]).ToArray();
            }
        }

        // The hourly timer's handler: the only way in short of waiting an hour.
        private void RunHourlyCleaning()
        {
            // Both arguments are null because the handler is called directly rather than by a
            // timer.
            typeof(LogCleaner.LogCleaner).GetMethod("ClearRecords", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(cleaner, new object[] { null, null });
        }

        [Fact]
        public void DeletesEventsOlderThanTheKeepDaysOfTheSearchSettings()
        {
            // Keep 3 days; IDs 0 to 3 are 1, 5, 2 and 30 days old.
            string db = CreateJournal(3, 1, 5, 2, 30);

            // Start returns 0 here and loads KillInterval from the journal, as the next asserts
            // show.
            Assert.Equal(0, cleaner.Start(db));
            Assert.True(cleaner.isStarted);
            Assert.Equal(3, cleaner.KillInterval);

            RunHourlyCleaning();

            // IDs 1 and 3, 5 and 30 days old, are past the 3-day keep and are deleted; 0 and 2
            // remain.
            Assert.Equal(new[] { 0, 2 }, RemainingIds(db));
        }

        [Fact]
        public void CleaningRunsAtMostHourly()
        {
            // An interval under one hour is raised to one hour; a longer one is kept as given.
            cleaner.ClearInterval = TimeSpan.FromMinutes(10);
            Assert.Equal(TimeSpan.FromHours(1), cleaner.ClearInterval);

            cleaner.ClearInterval = TimeSpan.FromHours(3);
            Assert.Equal(TimeSpan.FromHours(3), cleaner.ClearInterval);
        }

        [Fact]
        public void UnreachableJournalIsPublishedAsClearRecordsError()
        {
            // The listener is removed in finally because Trace.Listeners is shared by the whole
            // process.
            var published = new StringWriter();
            var listener = new TextWriterTraceListener(published);
            Trace.Listeners.Add(listener);
            try
            {
                // The folder "missing" is never created; Start's result is not checked, and the
                // failure is looked for only after the handler runs.
                cleaner.Start(Path.Combine(dir, "missing", "SysLog.FDB"));
                RunHourlyCleaning();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            // The handler's failure reaches Trace output with the full type name of the exception
            // in its text.
            Assert.Contains(typeof(LogCleaner.LogCleanerClearRecordsException).FullName, published.ToString());
        }
    }
}
