/*
 * Runs the application's startup and shutdown. It sets the settings folder, configures log4net,
 * applies the installer's language and migrates the settings database, showing each failure in a
 * plain message box and carrying on. A named mutex then lets one instance continue: it loads
 * settings, connects, shows windows, starts recording and the tray icon, and enters a message loop
 * with no main form. On leaving that section, LaunchClosingProcess starts an external wait window
 * once, guarded by a flag, and the exit is logged. Unhandled exceptions are only published.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using System.Collections.Generic;
using log4net;
using log4net.Util;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.ApplicationEnviroment;
using Peldatro.Intercom.EventManagement;
using Peldatro.Intercom.Forms;
using Peldatro.Intercom.Components;
using Peldatro.Intercom.Recording;
using Peldatro.Intercom.Settings;
using Peldatro.Intercom.Properties;
using VideoSource;

using OEMResources;

namespace Peldatro.Intercom
{
    static class Program
    {
        private static ILog _log = LogManager.GetLogger(typeof(Program));
        /// <summary>
        /// Set by the first LaunchClosingProcess call, so later calls return at once.
        /// </summary>
        private static bool closingProcessStarted = false;
        //----------------------------------//
        // Entry Point
        //----------------------------------//

        #region Logging

        static void WriteHello()
        {
            _log.Info("* * * * * * * * * * * * * * * *");
            _log.Info("*    Application launched     *");
            _log.Info("* * * * * * * * * * * * * * * *");
        }

        static void WriteGoodby()
        {
            _log.Info("* * * * * * * * * * * * * * * *");
            _log.Info("*   Application terminated    *");
            _log.Info("* * * * * * * * * * * * * * * *");
        }

        #endregion

        /// <summary>
        /// Set in Main after settings load. MsgBox.Show marshals calls from other threads through
        /// it.
        /// </summary>
        public static MainForm MainWindow { get; set; }

        /// <summary>
        /// Точка входа в приложение.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            BaseFrame.IsForcedGarbageCollectionDisabled = true;
            Items.OemVersion = VersionItems.PeldatroIntercom;
            //----------------------------------//
            // Global preparations
            //----------------------------------//

            // set path for settings db
            ApplicationEnviroment.ApplicationEnviroment.SettingsPath = GetLocalUserAppDataPath();
            // Root for both the log file and the DB folder below.
            var dbPath = ApplicationEnviroment.ApplicationEnviroment.SettingsPath;

            // Setup logger.
            try
            {
                // Getting config path
                var logFilePath = dbPath + @"\logs\Intercom.log";
                // Setting GlobalContext parameters to substitute it in log4net.config
                GlobalContext.Properties["version"] = "Version:" + Application.ProductVersion;
                // log4net.config can refer to these GlobalContext properties, so they must be set
                // before the configuration is read.
                GlobalContext.Properties[@"LogName"] = logFilePath;
                var location = Path.GetDirectoryName(Application.ExecutablePath);
                FileInfo logConfigFile = new FileInfo(location + @"\log4net.config");
                // ConfigureAndWatch runs before the existence check, so a missing file is reported
                // only after configuration was attempted. The error is shown and startup
                // continues.
                log4net.Config.XmlConfigurator.ConfigureAndWatch(logConfigFile);
                if (!logConfigFile.Exists)
                {
                    throw new FileNotFoundException(ErrorMessages.Log4netConfNotFoundException, logConfigFile.FullName);
                }
            }
            catch (Exception error)
            {
                ShowExceptionWindow(ErrorMessages.InitLogError, error);
            }

            // The trailing separator is required because MigrateSettings appends file names
            // directly to it.
            var dbDir = dbPath + "\\DB\\";

            // Setup language
            try
            {
                // The installer's language may change AppCulture here, before SetDefaultCulture
                // applies it.
                CheckAppInstallLang(dbDir);
                ApplicationEnviroment.ApplicationEnviroment.SetDefaultCulture(ApplicationEnviroment.ApplicationEnviroment.AppCulture);
            }
            catch (Exception ex)
            {
                ShowExceptionWindow(ErrorMessages.InitLangError, ex);
            }
            
            // Runs before any settings are loaded below. A failure to clear the DB folder after a
            // failed migration is shown like the steps above instead of ending Main unhandled.
            try
            {
                MigrateSettings(dbDir);
            }
            catch (Exception ex)
            {
                ShowExceptionWindow(ErrorMessages.MigrateSettingsError, ex);
            }
            
            
                
            // Requests initial ownership under a name built from the product name, so the check
            // works across processes.
            using (Mutex mutex = new Mutex(true, Application.ProductName + " Application"))
            {
                
                // In the first instance the constructor already grants ownership and WaitOne
                // succeeds at once. In a later instance another process holds the mutex and the
                // wait gives up after 1 ms.
                if (mutex.WaitOne(1))
                {
                    try
                    {
                        try
                        {
                            WriteHello();
                            // Define minimal quantity of threads in thread pool
                            ThreadPool.SetMinThreads(75, 75);
                            //----------------------------------//
                            // Exception handling
                            //----------------------------------//
                            Application.ThreadException += Application_ThreadException;
                            // From here on, errors that escape a UI event or any thread reach the
                            // two publishing handlers below.
                            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

                            //Строка находится здесь, так как необходима инициализация VideoChannel, расположенного в MainSettingsForm.
                            Application.AddMessageFilter(PeldatroMessageFilter.Instance);
                            MainSettingsForm.Instance.LoadAppSettings();

                            // A false result leaves through return; the finally block below still
                            // starts the closing process and logs the exit.
                            if (!IntercomManager.Instance.LoadSettings())
                                return;
                            MainWindow = IntercomManager.Instance.IntercomListForm;

                            EventManager.SetupContext(DisplayManager.Instance.UIContext);
                            IntercomManager.Instance.ConnectAll();
                            // The command-line arguments are passed on here.
                            IntercomManager.Instance.ShowNotSuspended(args);

                            // Launch recording operations, previously not launched due to disposed connections
                            ArchiveRecordManager.Run();
                            // Recording starts only after ConnectAll.
                            RecordingManager.Instance.Initialize();

                            DisplayManager.Instance.CreateTrayIcon();

                            //----------------------------------//
                            // Начальная инициализация окон журнала вызовов
                            //----------------------------------//

                            CallLogForm.CreateCallLog();
                        }
                        catch (Exception ex)
                        {
                            // After a launch error the message loop is not started; the finally
                            // below still runs the closing process.
                            MessageBox.Show(ErrorMessages.ApplicationLanuchError, "Peldatro Intercom");
                            ExceptionManager.Publish(new Exception(ErrorMessages.ApplicationLanuchError, ex));
                            return;
                        }

                        // Application.Run without a form keeps the loop alive until
                        // Application.Exit or ExitThread is called elsewhere. Closing windows
                        // alone does not return from here.
                        Application.Run();
                    }
                    catch (Exception ex)
                    {
                        // Only errors thrown out of the message loop reach this catch. Launch
                        // errors are handled and returned from above.
                        ShowExceptionWindow(ErrorMessages.ApplicationExecutionError, ex);
                        ExceptionManager.Publish(new Exception(ErrorMessages.ApplicationExecutionError, ex));
                    }
                    finally
                    {
                        // Runs on every path out of the owned section, including the early
                        // returns.
                        LaunchClosingProcess();
                        WriteGoodby();
                    }
                }
                else
                {
                    // A second instance shows this message and ends without logging or starting
                    // the closing process.
                    MessageBox.Show(Messages.ApplicationAlreadyRun);
                }
            }
        }
        
        public static string GetLocalUserAppDataPath()
        {
            // Settings, logs and the database all sit under this per-user folder, built from the
            // company name and the common directory name.
            return ApplicationEnviroment.ApplicationEnviroment.GetLocalUserAppDataPath(
                true, Application.CompanyName, Items.AppDataCommonDirName);
        }

        static void ShowExceptionWindow(string header, Exception ex)
        {
            // Builds one text from the whole chain: the outer message and stack trace first, then
            // each inner exception after a line of '=' with a number starting at 2. For A wrapping
            // B this gives "A", its trace, the rule, "2:B", then B's trace.
            int counter = 2;
            var mes = ex.Message + "\r\n" + ex.StackTrace;
            while (ex.InnerException != null)
            {
                mes += "\r\n" + "=========================================" + "\r\n" + counter.ToString() + ":" + ex.InnerException.Message + "\r\n" + ex.InnerException.StackTrace;
                ex = ex.InnerException;
                counter++;
            }
            
            
            // Uses the standard MessageBox, so it works before MainWindow exists.
            MessageBox.Show(mes, header);
        }
        //----------------------------------//
        // Handlers of unhandled errors.
        //----------------------------------//

        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            // Exceptions on the UI thread are only published, and the message loop keeps running.
            Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(
                new Exception(ErrorMessages.DefaultErrorHandlerException, e.Exception));
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject may not be an Exception; in that case the published exception has no
            // inner exception.
            Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(
                new Exception(ErrorMessages.DefaultErrorHandlerException, e.ExceptionObject as Exception));
        }

        /// <summary>
        /// Запуск процесса закрытия приложения
        /// </summary>
        internal static void LaunchClosingProcess()
        {
            try
            {
                if (closingProcessStarted)
                {
                    return;
                }
                closingProcessStarted = true;

                // Removes the message filter and stops the mouse hook first. Then it starts
                // closeWaitWindow.exe from the startup folder, passing the current process name
                // and the formatted exit text in quotes.
                Application.RemoveMessageFilter(PeldatroMessageFilter.Instance);
                MouseHook.StopForAllSubscribers();

                Process.Start(Application.StartupPath + "\\closeWaitWindow.exe",
                              Process.GetCurrentProcess().ProcessName + " \"" + string.Format(Messages.ExitString, Application.ProductName) + "\"");
            }
            catch (Exception ex)
            {
                // A failure is published, not rethrown, and the flag stays set, so no second
                // attempt is made.
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(
                    new Exception(ErrorMessages.StartClosingProcessException, ex));
            }
        }

        private static void CheckAppInstallLang(string dbDir)
        {
            // The value "defaultInstalledLang" means the installer chose no language. Any other
            // value overrides the user's earlier choice.
            var appSettings = new Properties.Settings();

            // Если установщик указал установленный язык, то устанавливаем его, невзирая на прошлые настройки пользователя
            if (appSettings.InstallLang != @"defaultInstalledLang")
            {
                CultureInfo installCulture = ApplicationEnviroment.ApplicationEnviroment.DefaultCulture;
                try
                {
                    // An invalid culture name is swallowed and the default culture is kept.
                    installCulture = new CultureInfo(appSettings.InstallLang);
                }
                catch
                {
                }

                // SetAppCulture is called only when the culture actually changes.
                if (!installCulture.Equals(ApplicationEnviroment.ApplicationEnviroment.AppCulture))
                {
                    ApplicationEnviroment.ApplicationEnviroment.SetAppCulture(installCulture, true);
                }
            }
        }

        /// <summary>
        /// Migration Settings before other libs created and initialized. This is fix situtation when deadlock occurs when 
        /// migration is started in FirebirdSettings' constructor.
        /// </summary>
        /// <param name="dbDir"></param>
        private static void MigrateSettings(string dbDir)
        {
            try
            {
                var componentNames = new List<string>();
                componentNames.Add("AppSettings");
                componentNames.Add("IntercomSettings");
                // The migration check reads PELDATRO.INTERCOM.FDB for the AppSettings and
                // IntercomSettings components, and the migration targets SETTINGS.FDB; both files
                // are in dbDir.
                if (BaseSettings.IsMigrationNeeded(dbDir + "PELDATRO.INTERCOM.FDB", componentNames))
                    BaseSettings.Migrate(dbDir + "SETTINGS.FDB", true);
            }
            catch (Exception error)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new Exception(ErrorMessages.MigrateSettingsError, error));
                // On any migration failure the whole DB folder, with every database in it, is
                // deleted and recreated empty, so the application starts with no stored settings.
                Directory.Delete(dbDir, true);
                Directory.CreateDirectory(dbDir);
            }

        }
    }
}
