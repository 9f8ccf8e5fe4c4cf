/*
 * Writes timestamped text records to a shared UTF-8 log file, shows the log in an ErrorLogForm,
 * removes records by date range, and moves the log into a 7-Zip archive folder whose file count it
 * keeps bounded. All state is static: the open writer, the current log path, the cached archive
 * name and an AutoResetEvent that serializes the public file operations. NewRecord opens the file
 * lazily, so calling Open first is optional. GetProtocol closes the writer, copies the file to the
 * temp folder and reopens it, so readers never hold the live file. Both CleanUpProtocol overloads
 * close the writer and leave it closed until the next NewRecord reopens it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.IO.Compression;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Security.AccessControl;
using System.Security.Principal;
using Peldatro.ApplicationEnviroment;

namespace Peldatro.ErrorHandling
{
    public class ErrorLog
    {
        /// <summary>
        /// Starts signalled, so it acts as a gate: each public file operation takes it with
        /// WaitOne(5000) and releases it with Set in finally. After five seconds the operation
        /// gives up and does nothing, returning Timeout, null or 0. Open, Close, RemoveOldestLog
        /// and PackerThread do not take it themselves and run inside a caller that already holds
        /// it.
        /// </summary>
        private static AutoResetEvent logBusy = new AutoResetEvent(true);
        /// <summary>
        /// Reader last built by GetProtocol; it is reset to null at the start of each call, so a
        /// call that finds no log file returns null.
        /// </summary>
        private static TemporaryFileReader returnStreamReader = null;

        /// <summary>
        /// Путь к файлу Error Log
        /// </summary>
        static private string DefaultFileName
        {
            get
            {
                // An optional "LogFile" app setting overrides the default; environment variables
                // in it such as %TEMP% are expanded.
                string logFile = ConfigurationManager.AppSettings["LogFile"];
                return
                    logFile != null ? System.Environment.ExpandEnvironmentVariables(logFile) : Application.StartupPath + "\\" +
                                                                            Application.ProductName +
                                                                            "_Error.log";
            }
        }

        /// <summary>
        /// Путь к файлу Current Backup
        /// </summary>
        static private string CurrentBackupFileName
        {
            get
            {
                // An empty string means "not yet built"; assigning "" forces a new timestamp on
                // the next read, which is how each archiving run gets its own name.
                if (currentBackupFileName == "")
                {
                    string logNameString = DefaultFileName;
                    // The trailing "_Error.log" is stripped case-insensitively and a timestamp is
                    // inserted, so log "Foo_Error.log" becomes "Foo_dd.MM.yyyy-HH.mm.ss_Error.log"
                    // in an ErrorLogArchive folder beside the log; RemoveOldestLog later parses
                    // that timestamp back out of the name.
                    string archNameString = System.Text.RegularExpressions.Regex.Replace(Path.GetFileName(logNameString), "_Error\\.log$", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase) 
                        + "_" + DateTime.Now.ToString("dd.MM.yyyy-HH.mm.ss") + "_Error.log";
                    currentBackupFileName = Path.Combine(Path.GetDirectoryName(logNameString), "ErrorLogArchive", archNameString);
                }
                return currentBackupFileName;
            }
            set
            {
                currentBackupFileName = value;
            }
        }
        static private string currentBackupFileName = "";

        /// <summary>
        /// Путь к Protocol
        /// </summary>
        static private string protocolFileName = "";
        /// <summary>
        /// Shared append writer; null when closed or when Open failed, in which case NewRecord
        /// retries Open on its next call.
        /// </summary>
        static StreamWriter protocol = null;

        /// <summary>
        /// Raised for every form created by the Show and ShowNotDialog overloads, with the form as
        /// sender.
        /// </summary>
        public static event EventHandler FormClosed;

        public ErrorLog()
        {
        }

        /// <summary>
        /// Открывает Error Log
        /// </summary>
        public static void Open()
        {
            ErrorLog.Open(DefaultFileName);
        }
        /// <summary>
        /// Открывает Error Log
        /// </summary>
        public static void Open(string fileName)
        {
            // Stored before anything can fail, so GetProtocol uses this path even if opening
            // throws.
            protocolFileName = fileName;
            try
            {
                FileInfo fi = new FileInfo(protocolFileName);
                DirectoryInfo di = fi.Directory;
                if (!di.Exists)
                {
                    di.Create();
                    // A newly created directory gets Modify rights for the world group so other
                    // accounts can write there too.
                    AllowWriteForAll(di.FullName);
                }

                fi = new FileInfo(protocolFileName);
                if (!fi.Exists)
                {
                    // Create returns an open stream; it is closed at once so the StreamWriter
                    // below can open the file.
                    fi.Create().Close();
                    AllowWriteForAll(fileName);
                }
                // Append mode with AutoFlush pushes each record to disk immediately, so the copy
                // made by GetProtocol contains everything written so far.
                protocol = new StreamWriter(protocolFileName, true, Encoding.UTF8);
                protocol.AutoFlush = true;
            }
            catch { }
        }
        private static void AllowWriteForAll(string path)
        {
            try
            {
                // The well-known world SID is translated to its local account name for the access
                // rule.
                NTAccount account = new SecurityIdentifier(WellKnownSidType.WorldSid, null).Translate(typeof(NTAccount)) as NTAccount;

                FileSecurity fSecurity = File.GetAccessControl(path);
                fSecurity.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.Modify, AccessControlType.Allow));
                File.SetAccessControl(path, fSecurity);
            }
            catch (PlatformNotSupportedException) { } // нет списков доступа Windows (Mono): права остаются те, что дала система
        }
        /// <summary>
        /// Закрывает Error Log
        /// </summary>
        public static void Close()
        {
            if (protocol != null)
            {
                protocol.Close();
                protocol = null;
            }
        }
        /// <summary>
        /// Записывает сообщение в протокол
        /// </summary>
        /// <param name="messageText"></param>
        public static void NewRecord(string messageText)
        {
            if (!logBusy.WaitOne(5000, true))
                return;
            try
            {
                // If Open swallowed an error, protocol stays null, WriteLine throws, and the catch
                // below handles it.
                if (protocol == null)
                {
                    Open();
                }
                // Continuation lines are indented and CRs dropped: "x\r\ny" is written as the
                // timestamp, a tab, then "x\n\ty". CleanUpProtocol(DateTime, DateTime) depends on
                // this timestamp-then-tab layout.
                protocol.WriteLine(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fff") + "\t" + messageText.Replace("\n", "\n\t").Replace("\r", ""));
            }
            catch
            {
                try
                {
                    // Closing after a failed write resets the writer, so the next record reopens
                    // the file.
                    Close();
                }
                catch { }                
            }
            finally { logBusy.Set(); }
        }
        /// <summary>
        /// Записывает несколько сообщений в протокол как одну группу
        /// </summary>
        /// <param name="messages">коллекция сообщений для вывода в Error Log</param>
        public static void NewRecord(List<string> messages)
        {
            // An empty list writes nothing and does not touch the gate.
            if (messages.Count > 0)
            {
                if (!logBusy.WaitOne(5000, true))
                    return;
                try
                {
                    if (protocol == null)
                    {
                        Open();
                    }
                    // The group shares one header line carrying the timestamp and the application
                    // version. Each message follows on its own tab-indented line.
                    protocol.WriteLine(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fff") + "\t" + "(" + Messages.SWVersion + ": " + Application.ProductVersion + ")");
                    foreach (string s in messages)
                    {
                        protocol.WriteLine("\t" + s.Replace("\n", "\n\t").Replace("\r", ""));
                    }
                    // The blank line ends the group; the date-range cleanup keeps or drops it
                    // together with the record before it.
                    protocol.WriteLine("");
                }
                catch
                {
                    try
                    {
                        Close();
                    }
                    catch { }
                }
                finally
                {
                    logBusy.Set();
                }
            }
        }
        /// <summary>
        /// Отобразить Error Log 
        /// </summary>
        public static void Show()
        {
            // GetProtocol returns null on timeout, on a missing file or on failure, and that value
            // is passed to the form unchanged.
            ErrorLog.Show(ErrorLog.GetProtocol());
        }

        /// <summary>
        /// Отобразить Error Log 
        /// </summary>
        public static void Show(TemporaryFileReader protocolReader)
        {
            ErrorLogForm protocolForm = new ErrorLogForm();
            protocolForm.FormClosed += new FormClosedEventHandler(protocolForm_FormClosed);
            // Blocks until the form closes; protocolForm_FormClosed forwards the close to the
            // static FormClosed event.
            protocolForm.ShowDialog(protocolReader);
        }

        static void protocolForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (FormClosed != null)
                FormClosed(sender, e);

        }
        /// <summary>
        /// Отобразить Error Log 
        /// </summary>
        public static void Show(TemporaryFileReader protocolReader, ErrorLogCleanUp elCleanerParam, RefreshErrorLog elRefreshParam)
        {
            ErrorLogForm protocolForm = new ErrorLogForm();
            // The cleanup and refresh callbacks are handed to the form, which decides when to call
            // them.
            protocolForm.ELCleaner = elCleanerParam;
            protocolForm.ELRefresh = elRefreshParam;
            protocolForm.FormClosed += new FormClosedEventHandler(protocolForm_FormClosed);
            protocolForm.ShowDialog(protocolReader);
        }

        /// <summary>
        /// Отобразить Error Log (не в модальном режиме)
        /// </summary>
        public static ErrorLogForm ShowNotDialog(TemporaryFileReader protocolReader, ErrorLogCleanUp elCleanerParam, RefreshErrorLog elRefreshParam)
        {
            ErrorLogForm protocolForm = new ErrorLogForm();
            protocolForm.ELCleaner = elCleanerParam;
            protocolForm.ELRefresh = elRefreshParam;
            protocolForm.FormClosed += new FormClosedEventHandler(protocolForm_FormClosed);
            protocolForm.Show(protocolReader);
            // Activate brings the modeless form to the front; the caller gets the form back to
            // manage its lifetime.
            protocolForm.Activate();
            return protocolForm;
        }

        /// <summary>
        /// Отобразить Error Log (не в модальном режиме)
        /// </summary>
        public static ErrorLogForm ShowNotDialog()
        {
            return ErrorLog.ShowNotDialog(ErrorLog.GetProtocol());
        }
        /// <summary>
        /// Отобразить Error Log (не в модальном режиме)
        /// </summary>
        public static ErrorLogForm ShowNotDialog(TemporaryFileReader protocolReader)
        {
            ErrorLogForm protocolForm = new ErrorLogForm();
            protocolForm.FormClosed += new FormClosedEventHandler(protocolForm_FormClosed);
            protocolForm.Show(protocolReader);
            return protocolForm;
        }

        /// <summary>
        /// Возвращает Stream протокола
        /// </summary>
        /// <returns></returns>
        public static TemporaryFileReader GetProtocol()
        {
            if (!logBusy.WaitOne(5000, true))
                return null;
            returnStreamReader = null;
            try
            {
                // Falls back to the default path and keeps it, so later calls use the same file.
                protocolFileName = (protocolFileName.Length > 0 ? protocolFileName : DefaultFileName);
                if (protocolFileName.Trim().Length > 0 && File.Exists(protocolFileName))
                {
                    // The writer is closed so the copy sees a complete file, and it is reopened
                    // afterwards only if it was open before.
                    bool wasOpen = protocol != null;
                    if (wasOpen)
                        Close();
                    // The temp copy is named after the log, for example "Foo_ErrorCopy.log" in the
                    // user temp folder, and is overwritten on each call.
                    string tempPath = Path.GetTempPath() + Path.GetFileNameWithoutExtension(protocolFileName) + "Copy.log";
                    if (returnStreamReader != null)
                    {
                        returnStreamReader.Close();
                    }
                    File.Copy(protocolFileName, tempPath, true);
                    returnStreamReader = new TemporaryFileReader(tempPath, Encoding.UTF8);
                    if (wasOpen)
                        ErrorLog.Open(protocolFileName);
                }
            }
            catch
            {
                return null;
            }
            finally { logBusy.Set(); }
            return returnStreamReader;
        }

        /// <summary>
        /// Делает копию протокола, в котором без записей за период.
        /// </summary>
        /// <param name="dtBegin">Начальное дата-время</param>
        /// <param name="dtEnd">Конечное дата-время</param>
        /// <returns></returns>
        public static CleaningResult CleanUpProtocol(DateTime dtBegin, DateTime dtEnd)
        {
            if (!logBusy.WaitOne(5000, true))
                return CleaningResult.Timeout;
            StreamWriter newProtocol = null;
            TemporaryFileReader oldProtocolReader = null;

            try
            {
                // The file is about to be rewritten, so the writer is closed; it is not reopened
                // here.
                if (protocol != null)
                {
                    ErrorLog.Close();
                }

                // The full DateTime range means "everything", so the log is simply deleted.
                if (dtBegin == DateTime.MinValue && dtEnd == DateTime.MaxValue)
                {
                    File.Delete(DefaultFileName);
                }
                else
                {
                    // Both bounds are widened to whole days: dtBegin at 10:30 on day A and dtEnd
                    // at 09:00 on day B give a range from 00:00:00.000 on A to 23:59:59.999 on B.
                    DateTime dtB = dtBegin.Subtract(dtBegin.TimeOfDay);
                    DateTime dtE = dtEnd.Subtract(dtEnd.TimeOfDay);
                    dtE = dtE.AddDays(1);
                    dtE = dtE.AddMilliseconds(-1);
                    // Kept lines go to a ".copy" file that later replaces the log.
                    newProtocol = new StreamWriter(ErrorLog.DefaultFileName + ".copy");
                    oldProtocolReader = new TemporaryFileReader(ErrorLog.DefaultFileName, Encoding.UTF8);
                    string line = "";
                    string lineBegin = "";
                    char[] splitter = { '\t' };
                    bool cleanMode = false;
                    while ((line = oldProtocolReader.ReadLine()) != null)
                    {
                        // Only the text before the first tab is examined; continuation lines start
                        // with a tab, so their first field is empty.
                        lineBegin = line.Split(splitter)[0];
                        // Fields of zero or one character leave the mode unchanged, so
                        // continuation lines and blank separators follow their record. Because
                        // cleanMode starts false, any lines before the first record are dropped.
                        if (lineBegin.Length > 1)
                        {
                            try // если line - часть группы записей или часть стека вызовов - их нужно выводить
                            {
                                DateTime ddtTmp = DateTime.ParseExact(lineBegin, "dd.MM.yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture);
                                // A record inside the range is dropped, and cleanMode=false drops
                                // its continuation lines as well.
                                if (ddtTmp >= dtB && ddtTmp <= dtE)
                                {
                                    cleanMode = false;
                                    continue;
                                }
                                else
                                {
                                    cleanMode = true;  // пришли к данным, которые нужно вывести, переходим в режим вывода
                                }
                            }
                            catch
                            {
                                // A first field that is not a timestamp is kept and switches on
                                // output for the lines that follow.
                                cleanMode = true;  //данные
                            }
                        }
                        if (cleanMode)
                        {
                            newProtocol.WriteLine(line);
                        }
                    }

                    newProtocol.Flush();
                    newProtocol.Close();
                    oldProtocolReader.Close();
                    // The filtered copy overwrites the log and is then deleted.
                    File.Copy(ErrorLog.DefaultFileName + ".copy", ErrorLog.DefaultFileName, true);
                    File.Delete(ErrorLog.DefaultFileName + ".copy");
                    FileInfo fInfoTmp = new FileInfo(ErrorLog.DefaultFileName);
                    // If every record was removed, the empty log is deleted rather than left
                    // behind.
                    if (fInfoTmp.Length == 0)
                        fInfoTmp.Delete();
                }
                return CleaningResult.Success;
            }
            catch
            {
                if (newProtocol != null)
                {
                    newProtocol.Close();
                }
                if (oldProtocolReader != null)
                {
                    oldProtocolReader.Close();
                }
                // Removes a partial ".copy" so the next run starts fresh.
                File.Delete(ErrorLog.DefaultFileName + ".copy");
                return CleaningResult.Fail;
            }
            finally { logBusy.Set(); }
        }
        /// <summary>
        /// Очищает Error Log (создает копию)
        /// </summary>
        public static CleaningResult CleanUpProtocol()
        {
            if (!logBusy.WaitOne(5000, true))
                return CleaningResult.Timeout;
            try
            {
                // On the first run the archive folder is created and the free-space check is
                // skipped.
                if (!Directory.Exists(Path.GetDirectoryName(CurrentBackupFileName)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(CurrentBackupFileName));
                    CurrentBackupFileName = "";
                }
                else
                {
                    long dirFreeSpaceBytes;
                    long dirTotalSpace;
                    long directorySize;

                    // Measures the free space on the archive folder's drive before the log is
                    // moved there.
                    FSTools.GetDirFreeSpace(Path.GetDirectoryName(CurrentBackupFileName), out dirFreeSpaceBytes, out dirTotalSpace, out directorySize);//получаем размер дива и свободное место
                    
                    // Resetting here makes the name used by File.Move below carry a fresh
                    // timestamp.
                    CurrentBackupFileName = "";

                    FileInfo fInfoTmp = new FileInfo(ErrorLog.DefaultFileName);

                    // Requires room for three maximum-size logs plus twice the current log. With
                    // maxLogSize 1000 and a 1500-byte log, less than 6000 bytes free removes
                    // 3000/1000 = 3 of the oldest archives.
                    if (dirFreeSpaceBytes < (ErrorLogParameters.maxLogSize * 3) + (fInfoTmp.Length * 2))
                    {
                        RemoveOldestLog((Convert.ToInt32(Math.Ceiling((double)((fInfoTmp.Length * 2) / ErrorLogParameters.maxLogSize)))));
                    }
                }

                // The writer must be closed before the file can be moved; it stays closed until
                // the next NewRecord.
                ErrorLog.Close();
                // Throws if there is no log file, which ends in Fail.
                File.Move(ErrorLog.DefaultFileName, CurrentBackupFileName);
                PackerThread();

                // PackerThread has cleared the name, so this read builds a new one and only its
                // directory is used.
                string archDir = Path.GetDirectoryName(CurrentBackupFileName);
                CurrentBackupFileName = "";
                DirectoryInfo dirInfoTmp = new DirectoryInfo(archDir);
                FileInfo[] backupLogFiles =  dirInfoTmp.GetFiles();
                // Every file in the archive folder counts toward maxOldLogs, not only archives.
                if (backupLogFiles.Length > ErrorLogParameters.maxOldLogs)
                {
                    RemoveOldestLog(backupLogFiles.Length - ErrorLogParameters.maxOldLogs);
                }
                return CleaningResult.Success;
            }
            catch (Exception ex)
            {
                // Failure is reported as an application event and written to the log itself.
                VideoSource.AppEvents.OnAppEvent(new LogEvents.ErrorLogArchivationError(ex.ToString()));
                ErrorLog.NewRecord(ex.ToString());
                return CleaningResult.Fail;
            }
            finally { logBusy.Set(); }
        }

        private static bool RemoveOldestLog(int fileAmount)
        {
            try
            {
                // Sets the thread culture to the application culture before the events below are
                // raised.
                System.Threading.Thread.CurrentThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;

                // Only the directory of the backup name is needed; the name is cleared again right
                // after.
                string archDir = Path.GetDirectoryName(CurrentBackupFileName);
                CurrentBackupFileName = "";
                DirectoryInfo dirInfoTmp = new DirectoryInfo(archDir);
                List<FileInfo> archiveFiles = new List<FileInfo>(dirInfoTmp.GetFiles());
                archiveFiles.Sort((x, y) =>
                {
                    if (x == null)
                    {
                        if (y == null)
                            return 0;
                        else
                            return -1;
                    }
                    if (y == null)
                        return 1;
                    try
                    {
                        string[] xNameParts = x.Name.Split('_');
                        // For "Foo_dd.MM.yyyy-HH.mm.ss_Error.ela" the second-to-last '_' segment
                        // is the timestamp, even if the product name contains underscores.
                        DateTime xDate = DateTime.ParseExact(xNameParts[xNameParts.Length - 2], "dd.MM.yyyy-HH.mm.ss", CultureInfo.InvariantCulture);
                        string[] yNameParts = y.Name.Split('_');
                        DateTime yDate = DateTime.ParseExact(yNameParts[yNameParts.Length - 2], "dd.MM.yyyy-HH.mm.ss", CultureInfo.InvariantCulture);
                        return xDate.CompareTo(yDate); //Нумерация файлов по возрастанию
                    }
                    catch
                    {
                        // Names that do not parse compare as equal, so their place in the order is
                        // not defined.
                        return 0;
                    }
                });

                // Deletes the oldest min(fileAmount, file count) files; zero or a negative amount
                // deletes nothing. Each deletion raises its own event.
                for (int i = 0; i < (archiveFiles.Count > fileAmount ? fileAmount : archiveFiles.Count); i++)
                {
                    File.Delete(archiveFiles[i].FullName);
                    VideoSource.AppEvents.OnAppEvent(new LogEvents.ErrorLogArchiveCleanEvent(archiveFiles[i].FullName, true));
                }
                return true;
            }
            catch
            {
                // Any failure stops the loop, so some files may already be gone when the error
                // event is raised.
                VideoSource.AppEvents.OnAppEvent(new LogEvents.ErrorLogArchiveCleanErrorEvent(false));
                return false;
            }
        }
        /// <summary>
        /// Получает размер логов
        /// </summary>
        /// <returns></returns>
        public static long GetErrorLogSize()
        {
            long ret = 0;
            // Returns 0 for a timeout, a missing file or an error, so 0 alone does not mean the
            // log is empty.
            if (!logBusy.WaitOne(5000, true))
                return 0;
            try
            {
                if (File.Exists(DefaultFileName))
                {
                    FileInfo info = new FileInfo(DefaultFileName);
                    ret = info.Length;
                }
            }
            catch
            { }
            finally { logBusy.Set(); }
            return ret;
        }
        private static void PackerThread()
        {
            try
            {
                // Uses the application culture, as RemoveOldestLog does.
                System.Threading.Thread.CurrentThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;

                // The archive sits next to the moved log, with ".ela" in place of ".log".
                string arhFile = CurrentBackupFileName.Replace(".log", ".ela");
                string fileToPack = CurrentBackupFileName;
                
                Process packProcess = new Process();
                // 7z.exe is started with the application's startup folder as its working directory
                // and a hidden window.
                packProcess.StartInfo.FileName = "7z.exe";
                packProcess.StartInfo.WorkingDirectory = Application.StartupPath; ;
                packProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // Any existing archive of the same name is removed so the add command starts a new
                // file.
                if (File.Exists(arhFile))
                    File.Delete(arhFile);
                // "a" adds to the archive, -y answers yes to all prompts, -r recurses and -ssw
                // also compresses files open for writing.
                packProcess.StartInfo.Arguments = "a -y -r -ssw  \"" + arhFile + "\" \"" + fileToPack + "\"";
                packProcess.Start();
                // Waits here for 7-Zip to exit; the plain log is then deleted without its exit
                // code being read.
                packProcess.WaitForExit();
                File.Delete(fileToPack);
                CurrentBackupFileName = "";
                
                VideoSource.AppEvents.OnAppEvent(new LogEvents.ErrorLogArchivationEvent(arhFile, true));
            }
            catch
            {
                // The failure event reports the intended archive name, and the name is cleared so
                // the next run builds a new one.
                VideoSource.AppEvents.OnAppEvent(new LogEvents.ErrorLogArchivationEvent(CurrentBackupFileName.Replace(".log", ".ela"), false));
                CurrentBackupFileName = "";
            }
        }
    }
}
