/*
 * Extends log4net's rolling file writer so that, whenever it opens a log file while rolling by
 * date, it deletes the oldest files sharing that file's name prefix beyond the MaxDateRollBackups
 * limit. Cleanup runs right after the base class opens the file, under a per-instance lock. Any
 * failure is reported through the appender's ErrorHandler instead of being thrown.
 */
using log4net.Appender;
using log4net.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Peldatro.Log4net.Extensions
{
    public class ExRollingFileAppender : RollingFileAppender
    {
        /// <summary>
        /// Serializes cleanup runs for this appender instance only.
        /// </summary>
        private readonly object lockObject = new object();

        private static readonly string ClassName = MethodBase.GetCurrentMethod().DeclaringType.Name;


        private static readonly Type DeclaringType = typeof(ExRollingFileAppender);

        /// <summary>
        /// Get / Set maximum number of Date Roll Backups
        /// </summary>
        public int MaxDateRollBackups
        {
            get;
            set;
        }

        protected override void OpenFile(string fileName, bool append)
        {
            base.OpenFile(fileName, append);
            // Runs after the base call, so the file exists when the directory is listed.
            DeleteDateRollBackups(fileName);
        }

        protected void DeleteDateRollBackups(string fileName)
        {
            //If rolling by date and MaxDateRollBackups is not negative
            if (RollingStyle != RollingMode.Date || MaxDateRollBackups < 0)
            {
                // Any other rolling style, or a negative limit, leaves all files in place.
                return;
            }

            lock (lockObject)
            {
                try
                {
                    if (LogLog.IsDebugEnabled)
                    {
                        LogLog.Debug(DeclaringType, ClassName + ": " + MethodInfo.GetCurrentMethod().Name + "(\"" + fileName + "\")");
                    }

                    List<FileInfo> backUpFiles = new List<FileInfo>();

                    using (SecurityContext.Impersonate(this))
                    {
                        var info = new DirectoryInfo(Path.GetDirectoryName(fileName));
                        // The pattern is the file name plus "*", so it matches the active file as
                        // well as backups whose names extend it with a date suffix.
                        backUpFiles.AddRange(info.GetFiles(Path.GetFileName(fileName) + "*"));

                        //Sort by last write time instead of creation time in case when Date rolling mode is enabled
                        backUpFiles = backUpFiles.OrderByDescending(item => item.LastWriteTime).ToList();
                    }

                    if (LogLog.IsDebugEnabled)
                    {
                        foreach (FileInfo file in backUpFiles)
                        {
                            LogLog.Debug(DeclaringType, ClassName + ": Found file [" + file.FullName + "]");
                        }
                    }

                    // Keeps the newest MaxDateRollBackups + 1 files, the extra one being the
                    // active file. For example, a limit of 2 with 5 matches removes the first 3
                    // from the list and deletes the 2 oldest; with the default of 0, only the
                    // newest file survives.
                    backUpFiles.RemoveRange(0, Math.Min(backUpFiles.Count, MaxDateRollBackups + 1));

                    foreach (FileInfo file in backUpFiles)
                    {
                        try
                        {
                            using (SecurityContext.Impersonate(this))
                            {
                                file.Delete();
                            }

                            if (LogLog.IsDebugEnabled)
                            {
                                LogLog.Debug(DeclaringType, ClassName + ": Deleted file [" + file.FullName + "]");
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed delete is reported, and the loop moves on to the next file.
                            ErrorHandler.Error("Exception while deleting file [" + file.FullName + "]", ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors while listing or sorting are reported and end this cleanup before
                    // anything is deleted.
                    ErrorHandler.Error("Exception while preparing the list of files for deletion", ex);
                }
            }
        }
    }
}
