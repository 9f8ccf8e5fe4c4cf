/*
 * Deletes old rows from a LOG table in one database on a recurring timer, through a single shared
 * instance. Start stores the database name, reads the retention period in days from the
 * SearchSettings table and starts the timer. Each tick runs ClearRecords, which removes rows whose
 * EVDATE is older than that many days. Both database routines take the same lock around the one
 * shared DBManager and connect and disconnect inside it, so a tick and a refresh never use the
 * connection at once. Failures are published through the exception manager, not rethrown.
 */
using System;
using System.Linq;

using System.Timers;

using System.Text.RegularExpressions;

using Peldatro.ExceptionHandling;

namespace LogCleaner
{
    public sealed class LogCleaner : IDisposable
    {
        private string _dbName = "";
        DBManager.DBManager dMan = new DBManager.DBManager();
        Timer _killTimer = new Timer();
        /// <summary>
        /// Time between cleanup ticks; the default of one hour is also the lowest value the setter
        /// accepts.
        /// </summary>
        private TimeSpan _clearInterval = new TimeSpan(1,0,0);
        private bool _isStarted = false;
        private readonly object _dbLock = new object();

        public const int KillIntervalDefault = 20;

        public bool isStarted { get { return _isStarted; } }

        public TimeSpan ClearInterval
        {
            set
            {
                // Values under one hour are raised to one hour: 30 minutes becomes 60 minutes,
                // while 3 hours is kept as it is.
                if (value < new TimeSpan(1, 0, 0))
                    _clearInterval = new TimeSpan(1, 0, 0);
                else
                    _clearInterval = value;
                // Reads back through the getter, so the timer gets the clamped value and not the
                // raw one.
                _killTimer.Interval = ClearInterval.TotalMilliseconds;
            }
            get
            { 
                return _clearInterval;
            }
        }

        /// <summary>
        /// Retention period in days: each tick deletes LOG rows older than this many days before
        /// the current time.
        /// </summary>
        public int KillInterval { set; get; }
        private bool isDebug = false;

        Regex RegexForDatabaseFileAppearsCorrupt = new Regex(RegexPatternForDatabaseFileAppearsCorrupt, RegexOptions.IgnoreCase);
        const string RegexPatternForDatabaseFileAppearsCorrupt = @"database file appears corrupt \(.+.FBD\)";

        Regex RegexForFileName = new Regex(RegexPatternForFileName, RegexOptions.IgnoreCase);
        const string RegexPatternForFileName = @"\(.+.FBD\)";

        #region CTOR & Singleton

        /// <summary>
        /// The constructor is private, so the static instance is the only object; retention stays
        /// at KillIntervalDefault until RefreshKillInterval reads a stored value.
        /// </summary>
        LogCleaner()
        {
            KillInterval = KillIntervalDefault;
        }

        public static LogCleaner instance = new LogCleaner();

        #endregion // CTOR & Singleton

        /// <summary>
        /// Returns 0 once the timer is running, whether it was just started or already running, and
        /// -1 if any step throws.
        /// </summary>
        public int Start(string dbName)
        {
            try
            {
                // A different name stops the current timer, stores the new name and calls Start
                // again; the second call sees matching names and goes on to the normal start path.
                if (_dbName != dbName)
                {
                    Stop();
                    _dbName = dbName;
                    return Start(dbName);
                }

                if (isStarted)
                    return 0; //already started


                //берем первичное настройках бд
                RefreshKillInterval();

                _killTimer.Interval = ClearInterval.TotalMilliseconds;
                // Removing the handler before adding it keeps a single ClearRecords handler
                // attached, however many times Start runs.
                _killTimer.Elapsed -= new ElapsedEventHandler(this.ClearRecords);
                _killTimer.Elapsed += new ElapsedEventHandler(this.ClearRecords);

                _isStarted = true;
                _killTimer.Start();
                return 0;
            }
            catch
            {
                return -1;
            }
        }

        public void Stop()
        {
            _killTimer.Stop();
            _isStarted = false;
        }

        private void ClearRecords(object sender, ElapsedEventArgs e)
        {
            // The timer raises Elapsed on pool threads, so ticks can overlap each other or a
            // RefreshKillInterval call; the lock stops them from using dMan at the same time.
            lock (_dbLock)
            try
            {
                dMan.Connect(_dbName, "");

                if (dMan.ExistsTable("LOG"))
                {
                    dMan.TransactBegin();
                    // With KillInterval at 20, the cutoff is the tick time minus 20 days, and
                    // every row with an older EVDATE is deleted.
                    dMan.QuerryExecuteVoid
                        ("delete from LOG where (EVDATE < ?)", 
                            new object[]{DateTime.Now.Subtract(new TimeSpan(KillInterval, 0,0,0))},-1);
                    dMan.TransactCommit();
                }
            }
            catch (Exception Excep)
            {
                // When the inner message names a file in parentheses ending in FBD, the matched
                // text, parentheses included, goes into the corrupt-file message; other errors are
                // wrapped without that detail.
                if ((Excep.InnerException != null) && (RegexForFileName.Matches(Excep.InnerException.Message).Count > 0))
                {
                    Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(
                    new LogCleanerClearRecordsException(String.Format(Peldatro.ExceptionHandling.ErrorMessages.LogFileAppearsCorrupt,
                                RegexForFileName.Matches(Excep.InnerException.Message)[0]), Excep));
                }
                else
                {
                    Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new LogCleanerClearRecordsException(Excep));
                }
            }
            finally
            {
                // Runs on every path, including when Connect itself threw.
                dMan.Disconnect();
            }
        }

        public void RefreshKillInterval()
        {
            lock (_dbLock)
            try
            {
                dMan.Connect(_dbName, "");

                if (dMan.ExistsTable("SearchSettings"))
                {
                    System.Data.DataSet ds = (System.Data.DataSet)dMan.QuerryExecuteSellect
                        ("Select * from SearchSettings", null, 15);
                    if (ds != null)
                    {
                        System.Data.DataTable dt = ds.Tables[0];
                        if (dt.Rows.Count != 0)
                        {
                            // Only the first row's pValue is used; a value that is not a boxed int
                            // makes the cast throw, which is published and leaves KillInterval
                            // unchanged, as do a missing table, a null DataSet or no rows.
                            KillInterval = (int)dt.Rows[0]["pValue"];
                        }
                    }
                }
            }
            catch (Exception Excep)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(Excep);
            }
            finally
            {
                dMan.Disconnect();
            }
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
        }

        bool disposed = false;

        private void Dispose(bool disposing)
        {
            // Once the timer has been disposed, repeat calls do nothing.
            if (disposed)
                return;

            if (disposing)
            {
                // освобождаем управляемые ресурсы
                Stop();
                _killTimer.Dispose();              
            }

            disposed = true;
        }

        #endregion //IDisposable
    }
}
