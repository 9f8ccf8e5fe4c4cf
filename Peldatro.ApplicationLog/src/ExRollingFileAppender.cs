using System;

namespace Peldatro.ApplicationLog
{
    using System;
    using System.Linq;
    using System.IO;
    using System.Security.Principal;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Security.Permissions;
    using log4net.Appender;
    using log4net.Core;
    using log4net.Util;
    using log4net.Repository;

    /// <summary>
    /// Date-rolling file appender that also removes old dated files beyond MaxDateRollBackups.
    /// </summary>
    public class ExRollingFileAppender : RollingFileAppender
    {
        /// <summary>
        /// Gets or sets the maximum number of backup files that are date-rolled and kept.
        /// </summary>
        public int MaxDateRollBackups { get; set; }

        /// <summary>
        /// Opens the file.
        /// </summary>
        /// <param name="fileName">The name of the file to open</param>
        /// <param name="append">Whether to append to the file, or overwrite</param>
        protected override void OpenFile(string fileName, bool append)
        {
            // Cleanup runs after the new file is opened, so the current file exists and is counted
            // among the kept ones.
            base.OpenFile(fileName, append);

            this.DeleteDateRollBackups(fileName);
        }

        /// <summary>
        /// Deletes the date roll backups.
        /// </summary>
        /// <param name="fileName">The name of the file to open</param>
        protected void DeleteDateRollBackups(string fileName)
        {
            // Only date rolling is handled; a negative MaxDateRollBackups turns deletion off.
            if (this.RollingStyle != RollingMode.Date || this.MaxDateRollBackups < 0)
            {
                return;
            }

            lock (this.lockObject)
            {
                try
                {
                    if (LogLog.IsDebugEnabled)
                    {
                        LogLog.Debug(typeof(ExRollingFileAppender), ClassName + ": " + MethodInfo.GetCurrentMethod().Name + "(\"" + fileName + "\")");
                    }

                    var fileList = new List<FileInfo>();

                    using (SecurityContext.Impersonate(this))
                    {
                        var directory = new DirectoryInfo(Path.GetDirectoryName(fileName));

                        // Matches every file whose name starts with the log file name, e.g.
                        // app.log and app.log20240101; any other file with that prefix is counted
                        // too.
                        fileList.AddRange(directory.GetFiles(Path.GetFileName(fileName) + "*"));

                        // Sort descending by last write time
                        fileList = fileList.OrderByDescending(item => item.LastWriteTime).ToList();
                    }

                    if (LogLog.IsDebugEnabled)
                    {
                        foreach (var file in fileList)
                        {
                            LogLog.Debug(typeof(ExRollingFileAppender), ClassName + ": Found file [" + file.FullName + "]");
                        }
                    }

                    // Remove files to always keep backupCount
                    fileList.RemoveRange(0, Math.Min(fileList.Count, this.MaxDateRollBackups + 1));

                    foreach (var file in fileList)
                    {
                        // A failed delete is reported and the remaining files are still tried.
                        try
                        {
                            using (SecurityContext.Impersonate(this))
                            {
                                file.Delete();
                            }

                            if (LogLog.IsDebugEnabled)
                            {
                                LogLog.Debug(typeof(ExRollingFileAppender), ClassName + ": Deleted file [" + file.FullName + "]");
                            }
                        }
                        catch (Exception ex)
                        {
                            this.ErrorHandler.Error("Exception while deleting file [" + file.FullName + "]", ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.ErrorHandler.Error("Exception while preparing the list of files for deletion", ex);
                }
            }
        }

        /// <summary>
        /// Storage object that is used for the critical section.
        /// </summary>
        private object lockObject = new object();

        private static readonly string ClassName = MethodInfo.GetCurrentMethod().DeclaringType.Name;
    }
}
