/*
 * Tests ErrorLog's record writing, period cleaning and rotation against a log file in a temporary
 * folder unique to each test. The constructor sets the environment variable through which
 * App.config routes the log path. It then seeds the log with a record from an earlier year, so
 * that cleaning can be checked for keeping old records. Logs are read back through the GetProtocol
 * delegate, which gives a reader or, once no log exists, null. ErrorLog is used only through
 * static members, so Dispose closes it and restores both thread cultures before deleting the
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Linq;
using Peldatro.ErrorHandling;
using Xunit;

namespace Peldatro.Tests.ErrorHandlingTests
{
    // App.config points the error log (appSetting LogFile) at %PELDATRO_TEST_ERROR_LOG%.
    public class ErrorLogTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "errlog-" + Guid.NewGuid().ToString("N"));
        private readonly string log;
        // Rotation sets the thread culture to the application's.
        private readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture, uiCulture = Thread.CurrentThread.CurrentUICulture;

        public ErrorLogTests()
        {
            log = Path.Combine(dir, "Test_Error.log");
            // Must be set before ErrorLog first reads its configured path.
            Environment.SetEnvironmentVariable("PELDATRO_TEST_ERROR_LOG", log);
            // The log of an earlier run.
            Directory.CreateDirectory(dir);
            // A dated record plus a tab-indented continuation line. Cleaning a period that
            // excludes that date must keep both lines together.
            File.WriteAllText(log, "01.03.2020 10:00:00.000\told record\n\tat old stack line\n");
        }

        public void Dispose()
        {
            // Closing first releases the log file before its folder is deleted.
            ErrorLog.Close();
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = uiCulture;
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        // As SharedConfig hands them to the error journal form.
        private readonly ErrorLogCleanUp cleanUp = ErrorLog.CleanUpProtocol;
        /// <summary>
        /// Typed as the journal form receives them, so the tests call cleaning and reading through
        /// the same delegate signatures.
        /// </summary>
        private readonly RefreshErrorLog refresh = ErrorLog.GetProtocol;

        private string ReadLog()
        {
            using (TemporaryFileReader reader = refresh())
                return reader.ReadToEnd();
        }

        // A fresh install: neither the log nor its folder exists yet. The first error creates both and is kept,
        // though Mono can't grant everyone write rights to them.
        [Fact]
        public void TheFirstRecordOfAFreshInstallIsKept()
        {
            // Removing the folder makes the first record create both the folder and the file.
            Directory.Delete(dir, true);

            // The list overload writes several strings as one record.
            ErrorLog.NewRecord(new List<string> { "-Host access error (Method Void Reboot())" });

            Assert.True(File.Exists(log), "no log");
            Assert.Contains("Host access error", ReadLog());
        }

        [Fact]
        public void CleaningAPeriodRemovesItsRecordsWithTheirLinesAndKeepsTheOthers()
        {
            // A two-line group and a single record, both written today.
            ErrorLog.NewRecord(new List<string> { "first of group", "second of group" });
            ErrorLog.NewRecord("single record");
            Assert.Contains("single record", ReadLog());

            // The range Today to Today covers only today's records. Both new records are removed,
            // while the seeded record and its continuation line stay.
            Assert.Equal(CleaningResult.Success, cleanUp(DateTime.Today, DateTime.Today));

            string text = ReadLog();
            Assert.Contains("old record", text);
            Assert.Contains("at old stack line", text);
            Assert.DoesNotContain("of group", text);
            Assert.DoesNotContain("single record", text);
        }

        [Fact]
        public void CleaningEverythingDeletesTheLog()
        {
            ErrorLog.NewRecord("single record");

            // The range MinValue to MaxValue covers every record. With nothing left, the file is
            // deleted and refresh returns null.
            Assert.Equal(CleaningResult.Success, cleanUp(DateTime.MinValue, DateTime.MaxValue));

            Assert.False(File.Exists(log));
            Assert.Null(refresh());
        }

        [Fact]
        public void RotationMovesTheLogToTheArchiveAndRemovesTheOldestArchives()
        {
            string archive = Path.Combine(dir, "ErrorLogArchive");
            Directory.CreateDirectory(archive);
            // Fills the archive to maxOldLogs files, named with consecutive days and the
            // dd.MM.yyyy-HH.mm.ss pattern used for archive names.
            for (int i = 0; i < ErrorLogParameters.maxOldLogs; i++)
                File.WriteAllText(Path.Combine(archive, string.Format("Test_{0:dd.MM.yyyy-HH.mm.ss}_Error.ela", new DateTime(2020, 1, 1).AddDays(i))), "");
            ErrorLog.NewRecord("to archive");

            // The parameterless call rotates the log: the current log moves into the archive.
            Assert.Equal(CleaningResult.Success, ErrorLog.CleanUpProtocol());

            Assert.False(File.Exists(log));
            string[] names = Directory.GetFiles(archive).Select(Path.GetFileName).ToArray();
            // The count stays at maxOldLogs, so taking in the rotated log removed exactly one old
            // archive. The next line shows it was the earliest.
            Assert.Equal(ErrorLogParameters.maxOldLogs, names.Length);
            Assert.DoesNotContain("Test_01.01.2020-00.00.00_Error.ela", names);
            // 7z.exe packs it into .ela where it is found; otherwise the moved .log stays.
            Assert.Contains(names, n => n.StartsWith("Test_" + DateTime.Now.ToString("dd.MM.yyyy-")));
        }
    }
}
