/*
 * Starts the application by setting up log4net, the OEM version, global exception handlers,
 * thread-pool limits, the settings path and the culture, then enforcing a single instance across
 * sessions. It then loads settings, shows a splash dialog for some OEM versions, reads the -brv
 * shell-mode switch, installs the rights callback, and runs MainForm only if authentication
 * succeeds. Its finally block launches the completer process, removes the message filter, releases
 * the single-instance lock and ends shell mode. PtzController picks a pan-tilt-zoom controller
 * from the camera's model string.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RenveBex.Forms;

using log4net;
using log4net.Config;

using Peldatro;
using Peldatro.Camera;
using Peldatro.Security;
using Peldatro.ApplicationEnviroment;
using Peldatro.BDSeries;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace RenveBex
{
	static class Program
	{
		private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Главная точка входа для приложения.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
        {
            // These are set before configuration so that log layouts can reference the version and
            // platform properties.
            log4net.GlobalContext.Properties["version"] = Application.ProductVersion;
            log4net.GlobalContext.Properties["platform"] = Environment.Is64BitProcess ? "x64" : "x86" ;

            // The relative path resolves against the working directory, and changes to the file
            // are reapplied while the program runs.
            XmlConfigurator.ConfigureAndWatch(new FileInfo("log4net.config"));
            OEMResources.Items.OemVersion = OEMResources.VersionItems.RenveBex;

            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(GlobalExceptionHandlers.Application_ThreadException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(GlobalExceptionHandlers.CurrentDomain_UnhandledException);
            // The arguments are plain products: 216 and 432 for worker threads, and 72 and 432 for
            // completion-port threads.
            ThreadPoolHelpers.SetWorkerThreads(216, 216 * 2);
            ThreadPoolHelpers.SetCompletionPortThreads(36 * 2, 36 * 12);

            ApplicationEnviroment.SettingsPath = OEMResources.Items.ProductDataDirPath;
            ApplicationEnviroment.SetDefaultCulture(ApplicationEnviroment.AppCulture);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            SingleInstance.IsSingleInstanceAcrossAllSessions = true;
            // A second instance brings the first one forward and returns before the message
            // filter, the try block and the finally cleanup, so it never launches the completer.
            if (!SingleInstance.Start())
            {
                SingleInstance.ShowFirstInstance();
                return;
            }

            Application.AddMessageFilter(PeldatroMessageFilter.Instance);
            try
            {
                //Загружаем все установки  из базы
                //
                try
                {
                    // A failed load is swallowed, so startup continues with whatever Settings
                    // already holds.
                    Settings.instance.LoadSetting(ConstantApp.SettingsDB);
                }
                catch (Exception) { }

                // RenveBex, the value assigned at startup, is in this list, so a modal splash runs
                // before authentication; other versions instead turn off cross-thread control
                // checks.
                if (OEMResources.Items.OemVersion == OEMResources.VersionItems.v20012012 ||
                    OEMResources.Items.OemVersion == OEMResources.VersionItems.RenveBex ||
                    OEMResources.Items.OemVersion == OEMResources.VersionItems.v20013818 ||
                    OEMResources.Items.OemVersion == OEMResources.VersionItems.v803954)
                {
                    Splash splash = new Splash();
                    splash.ShowDialog();
                }
                else
                {
                    Control.CheckForIllegalCrossThreadCalls = false;
                }

                //Анализ, не в режиме ли "интегратора" работаем - если да, выходим из IPVisor по закрытию его окна. 
                //
                foreach (string arg in args)
                {
                    //Сообщаем системе, что в режиме "интегратора" - выходим по закрытию окна
                    //
                    if (arg == "-brv") SecuritySettings.IsShellMode = true;
                }
                
                //Обработчик событий для редактирования настроек при появлении новых правил в IPVisor
                //
                SecuritySettings.ModifySettingsOnNewRules = ModifySettingsOnNewRules;

                // Application.Run blocks until MainForm closes; a failed authentication skips
                // straight to the finally block.
                if (SecuritySettings.Authentication(false))
                { 
                    Application.Run(new MainForm());
                }
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(e);
            }
            finally
            {
                // Cleanup runs after a normal exit, a refused login or a published exception, and
                // the completer is started before the filter and instance lock are released.
                RunCompleter();
                Application.RemoveMessageFilter(PeldatroMessageFilter.Instance);
                SingleInstance.Stop();

                //Закрытие в режиме интегратора
                //
                if (SecuritySettings.IsShellMode) SecuritySettings.StopShellMode();
            }
        }

        private static void RunCompleter()
        {
            try
            {
                // This builds the arguments from the current process name, the IPVisor name, the
                // fixed value 15 and the culture's name, for example -c "en-US".
                Process.Start(Application.StartupPath + (char)(0x5C) + "ipvcmpl.exe"
                , string.Format("-p \"{0}\" -n \"{1}\" -t 15 -c \"{2}\""
                    , System.Diagnostics.Process.GetCurrentProcess().ProcessName, OEMResources.Items.IPVisorName, Thread.CurrentThread.CurrentCulture));
            }
            catch (Exception ex)
            {
                // A failure to start is wrapped and published but not rethrown, so shutdown
                // continues.
                ExceptionManager.Publish(new RunProcessException(ex));
            }
        }

        /// <summary>
        /// The four listed models, matched exactly and case-sensitively, get a PTZControllerB89X
        /// wrapping the shared PTZController singleton together with the camera, and all other
        /// models get the singleton itself; a null cam throws when CamModel is read.
        /// </summary>
        public static Peldatro.Camera.IPTZController PtzController(IAMCamera cam)
        {
            switch (cam.CamModel)
            {
                case "B89X-3218":
                case "B89R-5260Z18":
                case "B89R-3270Z18":
                case "B89R-3595Z33":
                    return new PTZControllerB89X(Peldatro.Singleton<
                        PTZController>.Instance, cam); 
                default: return Peldatro.Singleton<PTZController>.Instance;
            }
        }
        #region SHELL
		/// <summary>
		/// This is registered on SecuritySettings before authentication, and it can only turn a
		/// right off, never on.
		/// </summary>
		private static void ModifySettingsOnNewRules()
		{
			// Clears f_ServiceXmlRules only when ViewLog is missing. Every other combination is
			// left as is.
			if (!SecuritySettings.GetRight(UserFunctions.ViewLog) &&
				SecuritySettings.GetRight(UserFunctions.f_ServiceXmlRules))
				SecuritySettings.SetRight(UserFunctions.f_ServiceXmlRules, false);
		}
		#endregion
	}
}
