using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Microsoft.Win32;
using Peldatro.Intercom.Forms;
using Peldatro.Intercom.Components;
using Peldatro.Intercom;

namespace Peldatro.Intercom.Recording
{
    /// <summary>
    /// Static singleton state: Run must precede any timer-driven cleanup, and ShutDown detaches the
    /// handlers and timers that Run created.
    /// </summary>
    public static class ArchiveRecordManager
    {
        private static ILog log = LogManager.GetLogger(typeof(ArchiveRecordManager));

        private static System.Timers.Timer midnightCheckTimer = null;
        private static System.Timers.Timer sizeCheckTimer = null;
        private static readonly object archiveLock = new object();

        /// <summary>
        /// Sizes are kept in gigabytes, as returned by GetArchiveSize, and compared against the
        /// size quota in the same unit.
        /// </summary>
        private static double archWOTodaySize = 0;
        private static double archTodaySize = 0;

        #region Public Methods
        public static void Run()
        {
            try
            {
                // Подпишемся на события изменения системного времени
                // При изменении системного времени будем фиксировать это
                // и сбрасывать интервал таймера, который вычисляет расстояние до полуночи
                SystemEvents.TimeChanged += new EventHandler(SystemEvents_TimeChanged);

                // Начнем вычислять расстояние в миллисекундах до предстоящей полуночи
                midnightCheckTimer = new System.Timers.Timer(GetTimeTillMidnight());

                // Повесим срабатывание таймера на обработку полуночи
                // В этом методе буем производить авочистку по времени
                midnightCheckTimer.Elapsed += new ElapsedEventHandler(midnightCheckTimer_Elapsed);

                // Запустим таймер
                midnightCheckTimer.Start();

                // Будем проверять, сколько свободного пространства осталось на диске
                // Чтобы наперед, до того, как забьется диск на 95%, не давать забивать на него записи
                // И освобождать место таким образом
                sizeCheckTimer = new System.Timers.Timer(1000 * 60 * 5); // каждые 5 минут

                // Повесим срабатывание таймера на функцию, проверки, сколько свободного места осталось
                sizeCheckTimer.Elapsed += new ElapsedEventHandler(sizeCheckTimer_Elapsed);

                // Size checks run every five minutes independently of the midnight timer; both
                // handlers run on thread-pool threads and share the static size fields.
                sizeCheckTimer.Start();

                // Т.к. возможно, что при запуске программы какие-то записи уже есть, то будем сразу их чистить
                // Возможно, что пользователь переставил системное время назад, будь нам даже страшно в полночь
                AutoCleanByTimeLimit();

                // Чтобы вычислить, сколько в итоге памяти мы занимаем, воспользуемся тем случаем,
                // что данный класс является статическим
                // Будем считать, что размер всех папок, кроме текущей, это константа для всего времени работы программы,
                // а размер текущей папки нужно будет вычислять после каждого вызова таймера
                archTodaySize = GetArchiveSize(Path.Combine(MainSettingsForm.Instance.AppSettings.CallLogArchivePath, GetDateString(DateTime.Today)));
                // The size of everything except today's folder is derived as total minus today, so
                // a missing today folder gives archTodaySize 0 and the whole archive counts as
                // older days.
                archWOTodaySize = GetArchiveSize() - archTodaySize;

                // Called directly with null arguments; the handler does not use sender or e, so
                // this is equivalent to a timer tick.
                sizeCheckTimer_Elapsed(null, null); // Ибо таймер неизвестно когда сработает, а проверка нужна сейчас
            }
            catch (Exception ex)
            {
                // Any failure while subscribing or starting timers is rethrown wrapped, so the
                // caller sees a single run error with the cause inside.
                throw new Exception(ErrorMessages.ArchiveManagerRunError, ex);
            }
        }

        public static void ShutDown()
        {
            try
            {
                // A new delegate over the same static method compares equal, so this removes the
                // handler added in Run.
                SystemEvents.TimeChanged -= new EventHandler(SystemEvents_TimeChanged);
                // Timers are null if ShutDown is called before Run or if Run failed before
                // creating them.
                if (midnightCheckTimer != null)
                {
                    midnightCheckTimer.Stop();
                    midnightCheckTimer.Dispose();
                }
                if (sizeCheckTimer != null)
                {
                    sizeCheckTimer.Stop();
                    sizeCheckTimer.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ErrorMessages.ArchiveManagerShutDownError, ex);
            }
        }

        /// <summary>
        /// Returns every record from all dated folders, newest first, plus the union of panel names
        /// seen on any date without duplicates.
        /// </summary>
        public static List<BaseRecord> GetArchiveRecords(out List<DateTime> allDates, out List<string> allNames)
        {
            try
            {
                List<BaseRecord> records = new List<BaseRecord>();
                List<string> datePaths;

                // Получаем даты, за которые есть записи
                allDates = GetArchiveDates(out datePaths);
                allNames = new List<string>();

                // datePaths and allDates are filled in step by GetArchiveDates, so the same index
                // gives a folder and its parsed date.
                for (int idate = 0; idate < datePaths.Count; idate++)
                {
                    string datePath = datePaths[idate];

                    // Получаем имена вызывных панелей, по датам, имена - это имена папок
                    List<string> namePaths;
                    // namePaths and interNames are parallel lists, one entry per panel folder
                    // under this date.
                    List<string> interNames = GetIntercomNamesForDate(out namePaths, datePath);

                    foreach (string name in interNames)
                        if (!allNames.Contains(name))
                            allNames.Add(name);

                    // 1. Вызываем метод с полными именами папок
                    for (int iname = 0; iname < namePaths.Count; iname++)
                    {
                        // 2. Получаем список во всех папках с записями
                        records.AddRange(GetRecordsFromDir(namePaths[iname], allDates[idate], interNames[iname]));
                    }
                }
                // 3. Т.к. в метод приходит список, надо перегнать его в список записей, а список вернуть,
                // чтобы вроде как вызвавшая функция не должна была ничего знать
                records.Sort(new BaseRecordBeginDateComparer_DSC());
                return records;
            }
            catch (Exception ex)
            {
                throw new Exception(ErrorMessages.GetArchiveRecordsError, ex);
            }
        }

        /// <summary>
        /// Files whose names fail to parse are skipped and counted; a single published error
        /// reports the count instead of one per file.
        /// </summary>
        private static List<BaseRecord> GetRecordsFromDir(string nameFolder, DateTime date, string interName)
        {
            // 1. Получаем из папки список файлов
            string[] files = Directory.GetFiles(nameFolder);
            // 2. Парсим имена файлов
            int errorCount = 0;
            List<ArchiveRecord> aRecords = new List<ArchiveRecord>(files.Length);
            for (int ifile = 0; ifile < files.Length; ifile++)
            {
                try
                {
                    ArchiveRecord record = new ArchiveRecord(files[ifile]);
                    aRecords.Add(record);
                }
                catch (ArchiveRecordParseException)
                {
                    errorCount++;
                }
            }

            if (errorCount > 0)
                ExceptionManager.Publish(new Exception(String.Format(ErrorMessages.ArchiveManagerReadNameFolderError, errorCount, nameFolder)));

            // 3. Среди спарсеных файлов находим _a, _m, _u и хвосты к ним
            // и возвращаем список собранных записей
            return ArchiveRecord.MatchRecords(aRecords, date, interName);
        }

        /// <summary>
        /// Adding one second makes the timer fire just after midnight, so DateTime.Today is already
        /// the new day when the handler runs. Example: at 23:59:30 the interval is 30000 + 1000 =
        /// 31000 ms.
        /// </summary>
        private static double GetTimeTillMidnight()
        {
            // Определим завтрашнюю полночь
            DateTime midnight = DateTime.Today.AddDays(1);

            // Получим в миллисекундах расстояние до завтрашней полночи
            double interval = (midnight - DateTime.Now).TotalMilliseconds;

            // На случай округлений, добавим 1 секунду
            interval += 1000;

            // Вернем результат
            return interval;
        }
       
        #endregion

        #region Event Handlers
        /// <summary>
        /// A clock change would otherwise leave the interval measured against the old time and fire
        /// at the wrong hour.
        /// </summary>
        private static void SystemEvents_TimeChanged(object sender, EventArgs e)
        {
            // Посдтроим интервал таймера под новое время, чтобы он снова сработал в полночь
            midnightCheckTimer.Interval = GetTimeTillMidnight();
        }

        private static void midnightCheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                lock (archiveLock)
                {
                // Если наступила полночь, проверяем, есть ли записи, которые надо чистить
                AutoCleanByTimeLimit();

                // Опять настроим таймер, следующее срабатывание будет в полночь
                midnightCheckTimer.Interval = GetTimeTillMidnight();

                // Мы не считали, сколько в текущей папке занимает архив, т.к. она могла непрерывно пополняться
                // Сделаем это перед тем, как она поменяется
                archTodaySize = GetArchiveSize(Path.Combine(MainSettingsForm.Instance.AppSettings.CallLogArchivePath, GetDateString(DateTime.Today)));
                // Sizes are recomputed after cleaning so the removed days are no longer counted.
                archWOTodaySize = GetArchiveSize() - archTodaySize; 
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.ArchiveManagerAutoCleanByTimeError, ex));
            }
        }

        /// <summary>
        /// A negative size quota disables size-based cleaning entirely, including the free-disk
        /// check.
        /// </summary>
        private static void sizeCheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                lock (archiveLock)
                {
                // Если по размеру авточистка отключена, то выходим отсюда
                if (MainSettingsForm.Instance.AppSettings.CallLogAutocleanMaxSize < 0)
                    return;

                archTodaySize = GetArchiveSize(Path.Combine(MainSettingsForm.Instance.AppSettings.CallLogArchivePath, GetDateString(DateTime.Today)));
                archWOTodaySize = GetArchiveSize() - archTodaySize; 
                // Free space is in gigabytes, the same unit as the quota and archive sizes.
                double freeSpace = GetFreeDiscSpace();
                
                // Если места в режиме авочистки по размеру достаточно, то смотрим,
                // сколько места осталось на фактическом диске, куда пишется архив
                double spaceToFree = MainSettingsForm.Instance.AppSettings.CallLogAutocleanMaxSize - archWOTodaySize - archTodaySize;

                // spaceToFree first holds the quota headroom; whichever of headroom and disk free
                // space is smaller is used, and the target is to keep at least 0.1 GB. Example:
                // headroom 2.0, free 0.05 gives 0.1 - 0.05 = 0.05 GB to clean.
                if (freeSpace < spaceToFree)
                    spaceToFree = 0.1 - freeSpace; // Свободного места осталось меньше, чем мы готовы отдать - надо чистить место
                else
                    spaceToFree = 0.1 - spaceToFree; // Свободного места осталось больше, но мы используем для себя больше, чем нам разрешено - надо чистить место

                // A result of zero or less means at least 0.1 GB remains by both measures, so
                // nothing is deleted.
                if (spaceToFree > 0)
                    AutoCleanBySizeLimit(spaceToFree);
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.ArchiveManagerAutoCleanBySizeError, ex));
            }
        }
        #endregion

        /// <summary>
        /// Failures are published rather than thrown so callers looping over several folders
        /// continue with the rest.
        /// </summary>
        private static void DeleteDirectory(string fullPath, bool recursive)
        {
            try
            {
                Directory.Delete(fullPath, recursive);
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(String.Format(ErrorMessages.ArchiveManagerDeleteDirectoryAndFilesError, fullPath), ex));
            }
        }

        #region Autoclean Methods
        private static void AutoCleanByTimeLimit()
        {
            try
            {
                // The setting counts weeks; a negative value turns age-based cleaning off.
                int KEEP_FOR_WEEK_COUNT = MainSettingsForm.Instance.AppSettings.CallLogAutocleanMaxTime;

                // Сперва посмотрим, стоит ли отключать авочистку по давности
                if (KEEP_FOR_WEEK_COUNT < 0)
                    return;

                List<string> datePaths;
                List<DateTime> allDates = GetArchiveDates(out datePaths);
                string deletedDirs = "";
                for (int idate = 0; idate < allDates.Count; idate++)
                {
                    // Only dates strictly older than the limit are removed. Example: with a limit
                    // of 2, a folder 14 days old is 2.0 weeks and kept, one 15 days old is
                    // deleted.
                    double days = (DateTime.Today - allDates[idate]).TotalDays;
                    double weeks = days / 7;
                    if (weeks > KEEP_FOR_WEEK_COUNT)
                    {
                        // На всякий случай заставляем не выдавать ошибку при удалении директории,
                        // чтобы цикл не прервался из исключения и не удалялись все последующие,
                        // что явно нежелательно
                        DeleteDirectory(datePaths[idate], true);
                        // The date is logged as deleted even if DeleteDirectory published an error
                        // instead.
                        deletedDirs += GetDateString(allDates[idate]) + " ";
                    }
                }

                if (deletedDirs != "")
                    log.Info(Messages.Log_AutoCleanByTimeLimit + " " + String.Format(Messages.Log_AutoCleanDeletedDirs, deletedDirs));
            }
            catch (Exception ex)
            {
                throw new Exception(ErrorMessages.ArchiveManagerAutoCleanByTimeError, ex);
            }
        }

        /// <summary>
        /// spaceToFree arrives in gigabytes; records are deleted oldest first across dates until
        /// that much has been removed.
        /// </summary>
        private static void AutoCleanBySizeLimit(double spaceToFree)
        {
            try
            {
                // Если мы уже не используем свою квоту и на диске достаточно места, то отсюда уходим
                if (archWOTodaySize + archTodaySize < MainSettingsForm.Instance.AppSettings.CallLogAutocleanMaxSize && GetFreeDiscSpace() >= 0.1)
                    return;

                // 1. Отсортируем даты, оставим только DateTime до подходящего размера
                List<string> datePaths;
                List<DateTime> unsortedDates = GetArchiveDates(out datePaths);
                string[] datePathsArr = datePaths.ToArray();
                DateTime[] unsortedDatesArr = unsortedDates.ToArray();

                // Sorts the date array and reorders the paths array with it, so both stay paired
                // and the oldest date comes first.
                Array.Sort(unsortedDatesArr, datePathsArr);

                // 2. Будем удалять записи, пока не удалим достаточно места
                double filesSize = 0;
                string delDates = "";
                int delAllRecordsCount = 0;

                // Converts gigabytes to bytes with 1024 * 1024 * 1000 rather than 1024^3, so the
                // byte target is slightly lower than the gigabyte value measured elsewhere.
                spaceToFree = spaceToFree * 1024 * 1024 * 1000;

                for (int i = 0; i < datePathsArr.Length && filesSize < spaceToFree; i++)
                {
                    // folder - дата, в рамках которой будем удалять файлы
                    List<BaseRecord> tmpRecords = new List<BaseRecord>();
                    string curDateFullPath = datePathsArr[i];
                    List<string> namePaths;
                    List<string> interNames = GetIntercomNamesForDate(out namePaths, curDateFullPath);
                    for (int ifolder = 0; ifolder < namePaths.Count; ifolder++)
                    {
                        // Records of all panels for one date are gathered so the oldest calls of
                        // the day go first whichever panel recorded them.
                        tmpRecords.AddRange(GetRecordsFromDir(namePaths[ifolder], unsortedDatesArr[i], interNames[ifolder]));
                    }
                    tmpRecords.Sort(new BaseRecordBeginDateComparer_ASC());

                    // В текущей папочке с датой мы начали удаление
                    // Теперь удалим их до тех пор, пока не хватит места
                    int curDeletedRecords = 0;

                    foreach (BaseRecord record in tmpRecords)
                    {
                        // Checked before adding, so the record that crosses the target is still
                        // deleted and the total may exceed spaceToFree.
                        if (filesSize >= spaceToFree)
                            break;

                        filesSize += record.GetSizeInArchive();
                        curDeletedRecords++;
                        record.DeleteFromArchive();
                    }

                    delAllRecordsCount += curDeletedRecords;

                    // Видимо, папок с именами может оказаться пусто, надо это удалить, чтобы не удалять пустую дату
                    int numFilesInNamesForCurDates = 0;
                    foreach (string namePath in namePaths)
                    {
                        // Panel folders left with no files are removed non-recursively, so a
                        // folder that still holds empty subfolders remains.
                        int curFilesCount = Directory.GetFiles(namePath, "*", SearchOption.AllDirectories).Length;
                        if (curFilesCount == 0)
                            DeleteDirectory(namePath, false); // На всякий случай, мы не будем спрашивать - рекурсивно чистить или нет, мы не можем знать
                        numFilesInNamesForCurDates += curFilesCount;
                    }

                    // Давайте удалим и пустую дату
                    // Вот сейчас мы удалим абсолютно все – даже то, что не является ауавыми записями
                    // Т.к.: а) сомнительно, что у нас будет сохранено два каталога какого-то приложения
                    // б) Даже если так, то каталоги записей архива другого не тронут, ибо они созданы только под мою прогу
                    // А восстановит программа заново когда запуститься - что ей непонятно
                    if (numFilesInNamesForCurDates == 0)
                    {
                        // The folder name after the last backslash is the yyyy-MM-dd date used
                        // only for the log line.
                        string curDate = curDateFullPath.Substring(curDateFullPath.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                        delDates += curDate + " ";
                        // Removed only when no file remains under any panel folder of this date.
                        DeleteDirectory(curDateFullPath, true);
                    }
                }

                if (delAllRecordsCount > 0)
                    log.Info(Messages.Log_AutoCleanBySizeLimit + " " + String.Format(Messages.Log_AutoCleanDeletedRecords, delAllRecordsCount, filesSize / 1024 / 1024 / 1024) +
                        " " + (delDates == "" ? "" : String.Format(Messages.Log_AutoCleanDeletedDirs, delDates)));
            }
            catch (Exception ex)
            {
                throw new Exception(ErrorMessages.ArchiveManagerAutoCleanBySizeError, ex);
            }
        }
        #endregion

        /// <summary>
        /// Deletes oldest records until amount bytes fit on the disk; returns true when there is
        /// already enough space or after freeing enough, and false when no dated folder with panels
        /// remains.
        /// </summary>
        public static bool EnsureFreeBytes(long amount)
        {
            try
            {
                // Free space comes back in gigabytes and is converted to bytes here.
                long ifree = (long)(GetFreeDiscSpace() * 1024 * 1024 * 1024);
                long dif = amount - ifree;
                if (dif < 0)
                    return true;
                // _oldestRecords persists between calls as a cache of the oldest date's records
                // not yet deleted, consumed from the front.
                if (_oldestRecords == null)
                    _oldestRecords = new List<BaseRecord>();
                long freed = 0;

                while (freed < dif)
                {
                    while (freed < dif && _oldestRecords.Count > 0)
                    {
                        BaseRecord rec = _oldestRecords.First();
                        _oldestRecords.Remove(rec);
                        freed += rec.GetSizeInArchive();
                        rec.DeleteFromArchive();
                    }

                    // Если места не хватает, а самых старых записей больше нет,
                    // то следующими кандидатами для удаления будут записи самой старой папки.
                    if (_oldestRecords.Count == 0)
                    {
                        // Получим список дат и имен
                        List<string> datePaths;
                        List<DateTime> unsortedDates = GetArchiveDates(out datePaths);
                        string[] datePathsArr = datePaths.ToArray();
                        DateTime[] unsortedDatesArr = unsortedDates.ToArray();

                        Array.Sort(unsortedDatesArr, datePathsArr);

                        // Indexing [0] throws when no dated folders with files exist; the catch
                        // below wraps it.
                        DateTime oldestDate = unsortedDatesArr[0];
                        List<string> namePaths = null;
                        List<string> interNames = null;
                        // Dated folders with no panel subfolders are deleted and skipped; the
                        // first one that has panels supplies the records.
                        foreach (string datePath in datePathsArr)
                        {
                            interNames = GetIntercomNamesForDate(out namePaths, datePath);
                            if (interNames.Count == 0)
                            {
                                // Удалим структуру вокруг себя
                                DeleteDirectory(datePath, true);
                                continue;
                            }
                            oldestDate = unsortedDatesArr[Array.IndexOf(datePathsArr, datePath)];
                            break;
                        }
                        // namePaths stays null only when there were no dated folders to scan.
                        if (namePaths == null || interNames == null)
                            return false;

                        for (int iname = 0; iname < namePaths.Count; iname++)
                        {
                            // Records are stamped with the date of the folder the loop above
                            // settled on.
                            List<BaseRecord> records = GetRecordsFromDir(namePaths[iname], oldestDate, interNames[iname]);
                            foreach (BaseRecord rec in records)
                                if (!_oldestRecords.Contains(rec))
                                    _oldestRecords.Add(rec);
                        }
                        _oldestRecords.Sort(new BaseRecordBeginDateComparer_ASC());
                        if (_oldestRecords.Count == 0)
                            return false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ErrorMessages.ArchiveManagerEnsureFreeBytesError, ex);
            }
            return true;
        }

        #region Utilities

        private static List<BaseRecord> _oldestRecords = null;
        
        public static string GetDateString(DateTime dt) // public - для использования его в созданном потоке
        {
            return dt.ToString("yyyy-MM-dd");
        }

        public static string GetTimeString(DateTime dt) // public - для использования его в созданном потоке
        {
            // The HHmmss format has no colons, so the Replace never changes the result.
            return dt.ToString("HHmmss").Replace(":", "");
        }

        /// <summary>
        /// Returns the total size in gigabytes of all files under the path, or 0 when the folder
        /// does not exist; an empty argument means the archive root.
        /// </summary>
        public static double GetArchiveSize(string arcPath = "")
        {
            try
            {                
                string path = (arcPath == "") ? MainSettingsForm.Instance.AppSettings.CallLogArchivePath : arcPath;

                if (!Directory.Exists(path))
                    return 0;

                DirectoryInfo dirInfo = new DirectoryInfo(path);
                IEnumerable<FileInfo> files = dirInfo.EnumerateFiles("*", SearchOption.AllDirectories);
                double fileSizes = 0;

                foreach (FileInfo fileInfo in files)
                {
                    // Dividing by 1024.0 first keeps floating-point arithmetic, so small files are
                    // not truncated to zero.
                    fileSizes += fileInfo.Length / 1024.0 / 1024 / 1024;
                }

                return fileSizes;
            }
            catch (Exception ex)
            {
                throw new Exception(ErrorMessages.GetArchiveSizeError, ex);
            }
        }

        public static double GetFreeDiscSpace(string arcPath = "")
        {
            try
            {               
                string path = (arcPath == "") ? MainSettingsForm.Instance.AppSettings.CallLogArchivePath : arcPath;

                if (!Directory.Exists(path))
                    return 0;

                long bytesAvailable, totalBytes, totalFreeBytes;

                FSTools.GetDirFreeSpace(path, out bytesAvailable, out totalBytes, out totalFreeBytes);

                // Uses total free bytes on the volume rather than bytes available to the current
                // user.
                return totalFreeBytes / 1024.0 / 1024 / 1024;
            }
            catch (Exception ex)
            {
                throw new Exception(ErrorMessages.GetFreeDiscSpaceError, ex);
            }
        }

        private static List<DateTime> GetArchiveDates(out List<string> datePaths, string arcPath = "")
        {
            try
            {
                string path = (arcPath == "") ? MainSettingsForm.Instance.AppSettings.CallLogArchivePath : arcPath;

                datePaths = new List<string>();

                List<DateTime> dates = new List<DateTime>();

                if (!Directory.Exists(path))
                    return dates;

                // Т.к. мы про это говорили в функциях авочистки - наличие папок - не есть правильный источник информации по записи
                // Запись может быть, а папка нет - бывает, что дата видна, а записи за нее нет
                // При перемещении между датами можно попасть на такую дату и прога упадет, что
                // совершенно нежелательно, т.е. проверим, есть ли записи в папке, и только тогда 
                // будем добавлять хоть что-то
                IEnumerable<string> dirs = Directory.EnumerateDirectories(path, "????-??-??", SearchOption.TopDirectoryOnly)
                    .Select(dir => dir) ;

                foreach (var dir in dirs)
                {                    
                    DateTime dt;
                    if (DateTime.TryParse(dir.Substring(dir.LastIndexOf(Path.DirectorySeparatorChar) + 1), out dt))
                    {
                        // Здесь проверка - содержит ли директория файлы
                        if (DirectoryContainsFiles(dir))
                        {
                            datePaths.Add(dir);
                            dates.Add(dt);
                        }
                    }
                }
                return dates;
            }
            catch (Exception ex)
            {
                throw new Exception(ErrorMessages.GetArchiveDatesError, ex);
            }
        }

        private static bool DirectoryContainsFiles(string path)
        {
            return Directory.EnumerateFiles(path, "*.*", SearchOption.AllDirectories).Any();
        }

        private static List<string> GetIntercomNamesForDate(out List<string> namePaths, string datePath)
        {
            try
            {
                namePaths = new List<string>();

                // Получим список имен, которые присутствуют в списке
                List<string> names = new List<string>();

                // Если не существует папки с датой, то выходим отсюда
                if (!Directory.Exists(datePath))
                    return names;

                IEnumerable<string> dirs = Directory.EnumerateDirectories(datePath, "*", SearchOption.TopDirectoryOnly)
                        .Select(dir => dir);

                foreach (var dir in dirs)
                {
                    // The folder name itself is the panel name; names and namePaths stay parallel.
                    string fName = dir.Substring(dir.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                    namePaths.Add(dir);
                    names.Add(fName);
                }

                return names;
            }
            catch (Exception ex)
            {
                throw new Exception(ErrorMessages.GetIntercomNamesForDateError, ex);
            }
        }

        /// <summary>
        /// Builds the date folder path from the archive root and the yyyy-MM-dd date name, then
        /// lists panel folders the same way.
        /// </summary>
        public static List<string> GetIntercomNamesForDate(out List<string> namePaths, DateTime date, string arcPath = "")
        {                       
            // Получим полный путь к этой папке
            string namePath = Path.Combine(arcPath == "" ? MainSettingsForm.Instance.AppSettings.CallLogArchivePath : arcPath, GetDateString(date));

            // И вызовем стандартную функцию, возвращающую список имен
            // Имена - это папжки с названиями следующего уровня
            return GetIntercomNamesForDate(out namePaths, namePath);
        }
        #endregion
    }
}
