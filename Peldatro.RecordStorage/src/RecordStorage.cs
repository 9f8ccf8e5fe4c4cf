/*
 * Indexes recorded video files kept under configured record folders and answers archive queries
 * about them, either by walking the dated folder layout or by querying a FILES table in a
 * database. The constructor queues a background pass that makes the table match the folders, and
 * starts one timer per valid auto-clean rule; both run on pool threads, alongside each other and
 * alongside archive queries. Queries, cleaning and synchronisation share one folder walk
 * (GetRootFolders, GetChannelDirs, GetFiles) that turns folder and file names into RecordFile
 * values. Dispose stops the cleaner timers and waits out a clean in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using DBManager;
using VideoSource;

namespace Peldatro.RecordStorage
{
    /// <summary>
    /// Storage of recorded files. The recorders write them under each record folder as
    /// yyyy-MM-dd\IP(port)[_device]\N[_channel]-CAMN\[prefix_]HH-mm-ss.ext, N being channel + 1.
    /// With file-system registration the archive is read from that layout; with SQL registration
    /// (MS SQL or MySQL) from the table FILES, which is synchronised with the folders when the
    /// storage is created. Each folder with an auto-clean rule and a non-zero limit gets an
    /// auto-cleaner that deletes its oldest recordings every CleanPeriod, the first time at once.
    /// </summary>
    public class RecordStorage : IDisposable
    {
        /// <summary>
        /// One recording, from a folder scan or a FILES row; Timetag is the start parsed from the
        /// name and CloseTimetag its end.
        /// </summary>
        private class RecordFile
        {
            public string Destination, FileName, Ip;
            public DateTime Timetag, CloseTimetag;
            public long Size;
            public int Channel;
            public ushort Port;
            /// <summary>
            /// True for files found on disk, whose close time comes from the last write time; rows
            /// read from FILES leave it false.
            /// </summary>
            public bool IsEstimated;
            public string FullName => Path.Combine(Destination, FileName);
        }

        /// <summary>
        /// One channel folder of one day, with the device and channel data parsed from its path;
        /// Channel is 0-based.
        /// </summary>
        private class ChannelDir
        {
            public string Path, Ip, Name;
            public DateTime Day;
            public ushort Port;
            public int Channel;
        }

        /// <summary>
        /// One auto-clean rule of a record folder; Limit is read as MB or as days depending on
        /// CleanType, and Timer fires Clean for it.
        /// </summary>
        private class AutoCleaner
        {
            public string Folder;
            public AutoCleanType CleanType;
            public uint Limit;
            public Timer Timer;
        }

        /// <summary>
        /// Interval between cleaner runs; the first run starts at construction.
        /// </summary>
        private static readonly TimeSpan CleanPeriod = TimeSpan.FromMinutes(10);
        private const long MB = 1024 * 1024;
        private const string FilesTable = "FILES";
        /// <summary>
        /// Column definitions used when the table is checked; the names must match FilesColumns and
        /// the insert in SynchronizeSql.
        /// </summary>
        private const string FilesTableStructure = "TIMETAG DateTime, CLOSE_TIMETAG DateTime, DESTINATION VarChar(255), FILENAME VarChar(255), " +
            "FILESIZE BigInt, DEVICEIP VarChar(100), CHANNEL Integer, PORT Integer";
        /// <summary>
        /// The order of these columns is the order of the eight placeholders in the insert of
        /// SynchronizeSql.
        /// </summary>
        private const string FilesColumns = "TIMETAG, CLOSE_TIMETAG, DESTINATION, FILENAME, FILESIZE, DEVICEIP, CHANNEL, PORT";

        /// <summary>
        /// Device folder name, e.g. ip(8000)_Gate: everything before the first '(' is the ip, the
        /// digits in brackets the port, and the text after an underscore the optional name.
        /// </summary>
        private static readonly Regex deviceDirTemplate = new Regex(@"^(?<ip>[^(]+)\((?<port>\d+)\)(_(?<name>.*))?$");
        /// <summary>
        /// Channel folder name, e.g. 3_Gate-CAM3: the leading number is channel + 1, and the
        /// optional name sits between the underscore and -CAM.
        /// </summary>
        private static readonly Regex channelDirTemplate = new Regex(@"^(?<channel>\d+)(_(?<name>.*))?-CAM\d+$");
        /// <summary>
        /// File name ending in HH-mm-ss and an extension, either alone or after an underscore; e.g.
        /// cam_13-05-00.avi gives 13:05:00.
        /// </summary>
        private static readonly Regex fileTemplate = new Regex(@"(^|_)(?<time>\d\d-\d\d-\d\d)\.\w+$");

        /// <summary>
        /// Filled only in the constructor and emptied in Dispose; Clean reads its entries from
        /// timer threads.
        /// </summary>
        private readonly List<AutoCleaner> autoCleaners = new List<AutoCleaner>();

        public RecordStorageSettings Settings { get; private set; }

        /// <summary>
        /// Both database kinds use the same FILES table and queries; only the DBManager database
        /// type differs.
        /// </summary>
        private bool IsSqlRegistration => Settings.FileRegistrationType == FileRegistrationType.Database ||
            Settings.FileRegistrationType == FileRegistrationType.MySQLDatabase;

        public RecordStorage(RecordStorageSettings settings)
        {
            Settings = settings;
            // Synchronisation runs on a pool thread so construction does not wait for the folder
            // scan; until it finishes, SQL queries see the table as it was.
            if (IsSqlRegistration)
                ThreadPool.QueueUserWorkItem(state => SynchronizeSql());

            try
            {
                foreach (DataRow row in Settings.DirectoriesSettings.Rows)
                {
                    string type = Convert.ToString(row["auto_clear_type"]);
                    // An empty limit counts as 0, which disables cleaning for the folder.
                    uint limit = row["free_space_limit"] == DBNull.Value ? 0 : Convert.ToUInt32(row["free_space_limit"]);
                    if (type.Length == 0 || limit == 0)
                        continue;
                    AutoCleanType cleanType;
                    // TryParse also accepts numbers and comma-joined names, so IsDefined rejects
                    // values that are not a single named rule; a bad rule is published and only
                    // that folder is skipped.
                    if (!Enum.TryParse(type, true, out cleanType) || !Enum.IsDefined(typeof(AutoCleanType), cleanType))
                    {
                        ExceptionManager.Publish(new StringToAutoCleanTypeConvertException(type));
                        continue;
                    }
                    autoCleaners.Add(new AutoCleaner { Folder = Convert.ToString(row["dir"]), CleanType = cleanType, Limit = limit });
                }
            }
            catch (Exception ex)
            {
                // Any other failure reading the settings table, such as a missing column, aborts
                // construction.
                throw new AutoCleanersAssignException(ex);
            }

            try
            {
                // A due time of zero runs the first clean at once on a pool thread; each timer is
                // kept in its cleaner so Dispose can stop it.
                foreach (AutoCleaner cleaner in autoCleaners)
                    cleaner.Timer = new Timer(state => Clean(cleaner), null, TimeSpan.Zero, CleanPeriod);
            }
            catch (Exception ex)
            {
                throw new AutoCleanersRunException(ex);
            }
        }

        #region Archive

        /// <summary>
        /// Files of channel (0-based) of the device ip that overlap interval (null: all), ascending
        /// by start time unless order is "DESC". A non-empty destination or fileName keeps only the
        /// files in that folder or of that name; port 0 takes every port. Columns: TIMETAG,
        /// CLOSE_TIMETAG, DESTINATION, FILENAME, FILESIZE, DEVICEIP, CHANNEL, PORT, and
        /// ESTIMATED_DURATION, set where the close time is the last write time of the file.
        /// </summary>
        public DataTable GetVideoArchive(string order, string destination, string fileName, string ip, int channel, TimeSpanBound interval, ushort port = 0)
        {
            // Destination and file name are matched after loading, ignoring case; a null interval
            // becomes a default TimeSpanBound.
            IEnumerable<RecordFile> files = LoadFiles(ip, channel, port, interval ?? new TimeSpanBound())
                .Where(f => (string.IsNullOrEmpty(destination) || string.Equals(f.Destination, destination, StringComparison.OrdinalIgnoreCase)) &&
                            (string.IsNullOrEmpty(fileName) || string.Equals(f.FileName, fileName, StringComparison.OrdinalIgnoreCase)));
            files = IsDescending(order) ? files.OrderByDescending(f => f.Timetag) : files.OrderBy(f => f.Timetag);

            DataTable archive = new DataTable(FilesTable);
            archive.Columns.Add("TIMETAG", typeof(DateTime));
            archive.Columns.Add("CLOSE_TIMETAG", typeof(DateTime));
            archive.Columns.Add("DESTINATION");
            archive.Columns.Add("FILENAME");
            archive.Columns.Add("FILESIZE", typeof(long));
            archive.Columns.Add("DEVICEIP");
            archive.Columns.Add("CHANNEL", typeof(int));
            archive.Columns.Add("PORT", typeof(int));
            // True for rows found on disk; rows from FILES give false because LoadFiles does not
            // set it.
            archive.Columns.Add("ESTIMATED_DURATION", typeof(bool));
            foreach (RecordFile f in files)
                archive.Rows.Add(f.Timetag, f.CloseTimetag, f.Destination, f.FileName, f.Size, f.Ip, f.Channel, f.Port, f.IsEstimated);
            return archive;
        }

        public DataTable GetVideoArchive(string order, string destination, string fileName, string ip, int channel, ushort port)
        {
            // Passes a null interval, so the default TimeSpanBound applies.
            return GetVideoArchive(order, destination, fileName, ip, channel, null, port);
        }

        /// <summary>
        /// Days of interval on which channel of ip has recordings, in column "day".
        /// </summary>
        public DataTable GetVideoArchiveDays(string order, string ip, int channel, TimeSpanBound interval)
        {
            interval = interval ?? new TimeSpanBound();
            SortedSet<DateTime> days = new SortedSet<DateTime>();
            // Port 0 takes files of every port.
            foreach (RecordFile f in LoadFiles(ip, channel, 0, interval))
            {
                // Each file's span is clipped to the interval and every calendar day it touches is
                // added, so a file from 23:50 to 00:10 adds both days. The SortedSet drops
                // duplicates and keeps the days ascending.
                DateTime last = (f.CloseTimetag < interval.highBound ? f.CloseTimetag : interval.highBound).Date;
                for (DateTime day = (f.Timetag > interval.lowBound ? f.Timetag : interval.lowBound).Date; day <= last; day = day.AddDays(1))
                    days.Add(day);
            }

            DataTable result = new DataTable();
            result.Columns.Add("day", typeof(DateTime));
            // DESC walks the sorted set backwards.
            foreach (DateTime day in IsDescending(order) ? days.Reverse() : days)
                result.Rows.Add(day);
            return result;
        }

        /// <summary>
        /// Channels that have recordings in interval (null: at any time): DEVICEIP, CHANNEL, PORT.
        /// </summary>
        public DataTable GetVideoArchiveChannels(TimeSpanBound interval)
        {
            interval = interval ?? new TimeSpanBound();
            DataTable channels;
            if (IsSqlRegistration)
            {
                // A file overlaps the interval when it starts by the high bound and closes at or
                // after the low bound.
                channels = Select("select distinct DEVICEIP, CHANNEL, PORT from " + FilesTable + " where TIMETAG <= ? and CLOSE_TIMETAG >= ?",
                    interval.highBound, interval.lowBound);
            }
            else
            {
                channels = new DataTable();
                channels.Columns.Add("DEVICEIP");
                channels.Columns.Add("CHANNEL", typeof(int));
                channels.Columns.Add("PORT", typeof(int));
                // Folders are grouped by lower-cased ip, channel and port, so ip spellings
                // differing only in case count once; the first folder's spelling is written.
                foreach (var dir in GetRootFolders().SelectMany(GetChannelDirs)
                    .Where(d => IsDayInInterval(d.Day, interval)).GroupBy(d => new { Ip = d.Ip.ToLower(), d.Channel, d.Port }))
                {
                    channels.Rows.Add(dir.First().Ip, dir.Key.Channel, dir.Key.Port);
                }
            }
            return channels;
        }

        /// <summary>
        /// Names of the channels found in the folder names, keyed by IP followed by channel + 1.
        /// The channel part of the name is used, or the device part where that is empty.
        /// </summary>
        public Hashtable GetChanelNames()
        {
            Hashtable names = new Hashtable();
            try
            {
                // Ordered by day so a name from a later day overwrites an earlier one; an empty
                // name never removes one already stored.
                foreach (ChannelDir dir in GetRootFolders().SelectMany(GetChannelDirs).OrderBy(d => d.Day))
                {
                    if (dir.Name.Length > 0)
                        names[dir.Ip + (dir.Channel + 1).ToString()] = dir.Name;
                }
            }
            catch (Exception ex)
            {
                // On failure the names collected so far are still returned.
                ExceptionManager.Publish(new LoadingOfChannelNamesFailedException(ex));
            }
            return names;
        }

        private IEnumerable<RecordFile> LoadFiles(string ip, int channel, ushort port, TimeSpanBound interval)
        {
            if (!IsSqlRegistration)
            {
                // The day of the folder is a coarse filter, then each file's own start and close
                // times decide overlap. ToList runs the scan once here, rather than on each
                // enumeration by the caller.
                return GetRootFolders().SelectMany(GetChannelDirs)
                    .Where(d => string.Equals(d.Ip, ip, StringComparison.OrdinalIgnoreCase) && d.Channel == channel &&
                                (port == 0 || d.Port == port) && IsDayInInterval(d.Day, interval))
                    .SelectMany(GetFiles)
                    .Where(f => f.Timetag <= interval.highBound && f.CloseTimetag >= interval.lowBound)
                    .ToList();
            }

            // Placeholders are filled in order from param; the port condition and its value are
            // appended together so they stay aligned.
            string query = "select " + FilesColumns + " from " + FilesTable + " where DEVICEIP = ? and CHANNEL = ? and TIMETAG <= ? and CLOSE_TIMETAG >= ?";
            List<object> param = new List<object> { ip, channel, interval.highBound, interval.lowBound };
            if (port != 0)
            {
                query += " and PORT = ?";
                // Passed as int, the same type used when rows are inserted.
                param.Add((int)port);
            }
            return Select(query, param.ToArray()).AsEnumerable().Select(row => new RecordFile
            {
                Timetag = Convert.ToDateTime(row["TIMETAG"]),
                CloseTimetag = Convert.ToDateTime(row["CLOSE_TIMETAG"]),
                Destination = Convert.ToString(row["DESTINATION"]),
                FileName = Convert.ToString(row["FILENAME"]),
                Size = Convert.ToInt64(row["FILESIZE"]),
                Ip = Convert.ToString(row["DEVICEIP"]),
                Channel = Convert.ToInt32(row["CHANNEL"]),
                Port = Convert.ToUInt16(row["PORT"])
            }).ToList();
        }

        private static bool IsDescending(string order)
        {
            // Any other order, including null, sorts ascending.
            return string.Equals(order, "DESC", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsDayInInterval(DateTime day, TimeSpanBound interval)
        {
            // A day folder passes when it starts by the high bound and ends no earlier than the
            // low bound's date; with a low bound at 00:30, the previous day's folder still passes,
            // so recordings started before midnight are checked.
            return day <= interval.highBound && day.AddDays(1) >= interval.lowBound.Date;
        }

        #endregion

        #region Folders

        /// <summary>
        /// The record folders that exist, connected first where they are network shares.
        /// </summary>
        private IEnumerable<string> GetRootFolders()
        {
            // Enumeration is lazy: each share is connected as its row is reached, on every walk of
            // the folders.
            foreach (DataRow row in Settings.DirectoriesSettings.Rows)
            {
                string dir = Convert.ToString(row["dir"]), login = Convert.ToString(row["dir_login"]);
                try
                {
                    // A failed connection is published and the folder is still checked, so a share
                    // that is already reachable is used.
                    Win32NetApi.ConnectSharedFolder(dir, login, Convert.ToString(row["dir_pass"]));
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new ConnectionToSharedFolderException(dir, login, ex));
                }
                // Folders that do not exist are skipped without a report.
                if (Directory.Exists(dir))
                    yield return dir;
            }
        }

        private static IEnumerable<ChannelDir> GetChannelDirs(string root)
        {
            foreach (string dateDir in Directory.GetDirectories(root))
            {
                DateTime day;
                // Only date folders in yyyy-MM-dd form are read; folders that match no pattern are
                // ignored at every level.
                if (!DateTime.TryParseExact(Path.GetFileName(dateDir), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day))
                    continue;
                foreach (string deviceDir in Directory.GetDirectories(dateDir))
                {
                    Match device = deviceDirTemplate.Match(Path.GetFileName(deviceDir));
                    if (!device.Success)
                        continue;
                    foreach (string channelDir in Directory.GetDirectories(deviceDir))
                    {
                        Match channel = channelDirTemplate.Match(Path.GetFileName(channelDir));
                        if (!channel.Success)
                            continue;
                        yield return new ChannelDir
                        {
                            Path = channelDir,
                            Day = day,
                            Ip = device.Groups["ip"].Value,
                            Port = ushort.Parse(device.Groups["port"].Value),
                            Channel = int.Parse(channel.Groups["channel"].Value) - 1,
                            Name = channel.Groups["name"].Value.Length > 0 ? channel.Groups["name"].Value : device.Groups["name"].Value
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Recordings of a channel folder; the last write time of a file stands for its close time.
        /// </summary>
        private static IEnumerable<RecordFile> GetFiles(ChannelDir dir)
        {
            // Files whose names do not end in a time are skipped.
            foreach (FileInfo file in new DirectoryInfo(dir.Path).GetFiles())
            {
                Match name = fileTemplate.Match(file.Name);
                if (!name.Success)
                    continue;
                // The start is the folder's day plus the time in the name: 13-05-00.avi in a day
                // folder starts at 13:05:00 of that day.
                DateTime timetag = dir.Day + TimeSpan.ParseExact(name.Groups["time"].Value, @"hh\-mm\-ss", CultureInfo.InvariantCulture);
                yield return new RecordFile
                {
                    Destination = dir.Path,
                    FileName = file.Name,
                    Timetag = timetag,
                    CloseTimetag = file.LastWriteTime > timetag ? file.LastWriteTime : timetag,
                    Size = file.Length,
                    Ip = dir.Ip,
                    Channel = dir.Channel,
                    Port = dir.Port,
                    IsEstimated = true
                };
            }
        }

        #endregion

        #region Auto-clean

        /// <summary>
        /// Deletes the oldest recordings of the cleaner's folder while its rule asks for it: free
        /// disk space below Limit MB, recordings above Limit MB, or recordings started before the
        /// last Limit days (today counted); then removes the folders left empty.
        /// </summary>
        private void Clean(AutoCleaner cleaner)
        {
            // If the previous tick's run is still in progress, this one returns at once, so two
            // cleans of one folder never overlap.
            if (!Monitor.TryEnter(cleaner))
                return;
            try
            {
                AppEvents.OnAppEvent(new AutoCleanRunEvent(cleaner.Folder, cleaner.CleanType));
                // GetRootFolders is walked so shares get connected, and only the entry equal by
                // exact string to the cleaner's folder is scanned; files are deleted oldest first.
                List<RecordFile> files = GetRootFolders().Where(dir => dir == cleaner.Folder)
                    .SelectMany(GetChannelDirs).SelectMany(GetFiles).OrderBy(f => f.Timetag).ToList();
                // used is the total size of the recordings found, not the disk usage; it drops as
                // files are deleted.
                long used = files.Sum(f => f.Size), deletedSize = 0;
                int deleted = 0;
                foreach (RecordFile f in files)
                {
                    // Files are sorted by start time, so the first file that no longer needs
                    // deleting ends the loop; for the free-space rule the drive is checked again
                    // before every file.
                    if (!IsCleanNeeded(cleaner, used, f.Timetag))
                        break;
                    try
                    {
                        File.Delete(f.FullName);
                        // The FILES row is removed only after the file itself is deleted.
                        if (IsSqlRegistration)
                            Execute("delete from " + FilesTable + " where DESTINATION = ? and FILENAME = ?", f.Destination, f.FileName);
                        used -= f.Size;
                        deletedSize += f.Size;
                        deleted++;
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new CleanForSpaceException(cleaner.Folder, SmallHelpMethods.TransformAutoCleanType(cleaner.CleanType), ex));
                    }
                }
                // A free-space rule that is still not met after the loop is reported; the
                // timestamp argument plays no part for that rule.
                if (cleaner.CleanType == AutoCleanType.freeSpace && IsCleanNeeded(cleaner, used, DateTime.MaxValue))
                    ExceptionManager.Publish(new UnableToCleanForSpaceException(cleaner.Folder, cleaner.CleanType));
                // Folders emptied by the deletions are removed; the record folder itself is kept.
                if (Directory.Exists(cleaner.Folder))
                    DeleteEmptyFolders(cleaner.Folder);
                AppEvents.OnAppEvent(new CleanEvent(cleaner.Folder, deleted, deletedSize));
                AppEvents.OnAppEvent(new AutoCleanStopEvent(cleaner.Folder, cleaner.CleanType));
            }
            catch (Exception ex)
            {
                // Failures outside the per-file deletes, such as a scan error or no drive found
                // for the folder, end only this run; the timer fires again next period.
                ExceptionManager.Publish(new AutoCleanException(cleaner.Folder, cleaner.CleanType, ex));
            }
            finally
            {
                // Released in finally so later ticks can run after a failed clean.
                Monitor.Exit(cleaner);
            }
        }

        private static bool IsCleanNeeded(AutoCleaner cleaner, long used, DateTime oldestTimetag)
        {
            switch (cleaner.CleanType)
            {
                case AutoCleanType.freeSpace:
                    // Limit is in MB; Limit * MB is computed as long.
                    return GetFreeSpace(cleaner.Folder) < cleaner.Limit * MB;
                case AutoCleanType.usedSpace:
                    return used > cleaner.Limit * MB;
                default:
                    // Age rule: with Limit 3 the cut-off is the start of the day before yesterday,
                    // so files started today, yesterday and the day before are kept. The cast to
                    // long keeps 1 - Limit from wrapping as an unsigned value.
                    return oldestTimetag < DateTime.Today.AddDays(1 - (long)cleaner.Limit);
            }
        }

        /// <summary>
        /// Free space of the drive (mount) that holds dir.
        /// </summary>
        private static long GetFreeSpace(string dir)
        {
            string path = Path.GetFullPath(dir);
            // Of the ready drives whose root is a prefix of the path, the longest root wins, so a
            // volume mounted in a folder beats the drive it sits on; First throws when none
            // matches.
            return DriveInfo.GetDrives()
                .Where(d => d.IsReady && path.StartsWith(d.RootDirectory.FullName, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(d => d.RootDirectory.FullName.Length).First().AvailableFreeSpace;
        }

        private static void DeleteEmptyFolders(string folder)
        {
            // Children are handled before their parent, so a folder that held only empty folders
            // is empty by the time it is tested.
            foreach (string dir in Directory.GetDirectories(folder))
            {
                DeleteEmptyFolders(dir);
                try
                {
                    if (!Directory.EnumerateFileSystemEntries(dir).Any())
                        Directory.Delete(dir);
                }
                catch (Exception ex)
                {
                    // A folder that cannot be deleted is published and the rest are still tried.
                    ExceptionManager.Publish(new UnableToDeleteFolderException(dir, ex));
                }
            }
        }

        #endregion

        #region SQL registration

        private DBManager.DBManager CreateDBManager(string dbName)
        {
            // MySQL registration selects the MySQL driver; every other type uses MS SQL.
            return new DBManager.DBManager(Settings.DbServer, dbName, Settings.DbLogin, Settings.DbPass,
                Settings.FileRegistrationType == FileRegistrationType.MySQLDatabase ? DatabaseTypes.MySQL_Net : DatabaseTypes.MSSQL);
        }

        private DataTable Select(string query, params object[] param)
        {
            try
            {
                // Each call opens its own connection to the configured database and returns the
                // first result table.
                using (DBManager.DBManager db = CreateDBManager(Settings.DbName))
                    return db.MSSQL_QuerryExecuteSellectWithConnect(query, param).Tables[0];
            }
            catch (Exception ex)
            {
                // Every query failure surfaces as GetFilesListFromSQLException, whichever query it
                // was.
                throw new GetFilesListFromSQLException(ex);
            }
        }

        private void Execute(string query, params object[] param)
        {
            // Unlike Select, failures are not wrapped; callers publish them per file.
            using (DBManager.DBManager db = CreateDBManager(Settings.DbName))
                db.MSSQL_QuerryExecuteVoidWithConnect(query, param);
        }

        /// <summary>
        /// Creates the database and the table FILES where missing, registers the recordings of
        /// the record folders that are not registered and unregisters the ones gone from them.
        /// </summary>
        private void SynchronizeSql()
        {
            try
            {
                // Connects with no database name first, since the database may not exist yet.
                using (DBManager.DBManager db = CreateDBManager(""))
                {
                    bool isMySql = Settings.FileRegistrationType == FileRegistrationType.MySQLDatabase;
                    db.MSSQL_Connect();
                    if (!db.MSSQL_ExistsDatabase(Settings.DbName))
                        db.MSSQL_QuerryExecuteVoid("create database " + (isMySql ? "`" + Settings.DbName.Replace("`", "``") + "`" : "[" + Settings.DbName.Replace("]", "]]") + "]"),
                            null, (List<object>)null, -1, false);
                    // Switches to the record database before the table is checked.
                    db.SQLDataBase = Settings.DbName;
                    db.MSSQL_Reconnect();
                    db.MSSQL_CheckTableStructure(FilesTable, FilesTableStructure);
                }

                HashSet<string> registered;
                try
                {
                    // Registered files are keyed by full path, ignoring case, and read once before
                    // any folder is walked.
                    registered = new HashSet<string>(Select("select DESTINATION, FILENAME from " + FilesTable).AsEnumerable()
                        .Select(row => Path.Combine(Convert.ToString(row["DESTINATION"]), Convert.ToString(row["FILENAME"]))), StringComparer.OrdinalIgnoreCase);
                }
                catch (Exception ex)
                {
                    throw new FSSynchronizationException(ex);
                }

                foreach (string root in GetRootFolders())
                {
                    AppEvents.OnAppEvent(new RegisterLostFilesRunEvent(root));
                    DateTime started = DateTime.Now;
                    List<RecordFile> files;
                    try
                    {
                        // A folder that cannot be listed ends the whole synchronisation; the
                        // folders after it are not processed.
                        files = GetChannelDirs(root).SelectMany(GetFiles).ToList();
                    }
                    catch (Exception ex)
                    {
                        throw new GetFilesListFromFSException(ex);
                    }
                    // Only files not yet in FILES are inserted; a failed insert is published and
                    // the next file is tried.
                    foreach (RecordFile f in files.Where(f => !registered.Contains(f.FullName)))
                    {
                        try
                        {
                            Execute("insert into " + FilesTable + " (" + FilesColumns + ") values (?, ?, ?, ?, ?, ?, ?, ?)",
                                f.Timetag, f.CloseTimetag, f.Destination, f.FileName, f.Size, f.Ip, f.Channel, (int)f.Port);
                        }
                        catch (Exception ex)
                        {
                            ExceptionManager.Publish(new MSSQLFileRegistrationException(Settings.DbName, f.FullName, ex));
                        }
                    }
                    // Rows whose path begins with this record folder and whose file no longer
                    // exists are deleted; the path is split back into the DESTINATION and FILENAME
                    // it was built from.
                    foreach (string lost in registered.Where(name => name.StartsWith(root, StringComparison.OrdinalIgnoreCase) && !File.Exists(name)))
                    {
                        try
                        {
                            Execute("delete from " + FilesTable + " where DESTINATION = ? and FILENAME = ?", Path.GetDirectoryName(lost), Path.GetFileName(lost));
                        }
                        catch (Exception ex)
                        {
                            ExceptionManager.Publish(new MSSQLFileDeleteException(Settings.DbName, lost, ex));
                        }
                    }
                    // Reports the folder with the time its pass took.
                    AppEvents.OnAppEvent(new RegisterLostFilesStopEvent(root, DateTime.Now - started));
                }
            }
            catch (Exception ex)
            {
                // Errors end the pass and are published; nothing reaches the constructor, which
                // has already returned.
                ExceptionManager.Publish(new SQLSynchronizationException(ex));
            }
        }

        #endregion

        /// <summary>
        /// Stops the auto-cleaners, waiting for a clean in progress.
        /// </summary>
        public void Dispose()
        {
            try
            {
                foreach (AutoCleaner cleaner in autoCleaners)
                {
                    // Dispose(WaitHandle) signals the event once running callbacks have finished;
                    // it returns false when the timer was already disposed, and then no wait is
                    // made.
                    using (ManualResetEvent stopped = new ManualResetEvent(false))
                    {
                        if (cleaner.Timer.Dispose(stopped))
                            stopped.WaitOne();
                    }
                }
                // Emptying the list makes a second Dispose do nothing.
                autoCleaners.Clear();
            }
            catch (Exception ex)
            {
                throw new AutoCleanersDisposeException(ex);
            }
        }
    }
}
