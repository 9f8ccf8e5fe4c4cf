/*
 * Starts the application. It fixes the OEM version, lets only one instance run, sets up logging,
 * the interface culture, message filtering and global exception handlers, then runs MainForm until
 * it closes. The message filter and the single-instance lock taken here are released in finally,
 * however the run ends.
 */
using System;
using System.Windows.Forms;

using Peldatro;
using Peldatro.ApplicationEnviroment;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using ElbeTo.Properties;
using log4net;
using System.IO;
using System.Globalization;

using OEMResources;
using PELDATRO = VideoSource.PELDATRO;

namespace ElbeTo
{
    static class Program
    {
        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Items.OemVersion = PELDATRO.DEFAULT_VERSION;

            //Peldatro OEM version is single-instance
            Application.EnableVisualStyles();
            // Must run before the first window is created.
            Application.SetCompatibleTextRenderingDefault(false);

            // A second instance returns before the try block, so its finally block, and with it
            // SingleInstance.Stop, never runs for that instance.
            if (!SingleInstance.Start())
            {
                //signal the first instance
                SingleInstance.ShowFirstInstance();
                //quit
                return;
            }

            try
            {
                // These are set before ConfigureAndWatch so the configuration can refer to them as
                // properties. log4net.config is looked up relative to the current directory and
                // reloaded when it changes.
                log4net.GlobalContext.Properties["version"] = Application.ProductVersion;
                log4net.GlobalContext.Properties["platform"] = Environment.Is64BitProcess ? "x64" : "x86";
                log4net.Config.XmlConfigurator.ConfigureAndWatch(new FileInfo("log4net.config"));
                string userInterfaceLanguage =  Properties.Settings.Default.Language;
                // An empty setting selects the default culture. An unknown culture name makes
                // CultureInfo throw, which lands in the catch below, and MainForm never opens.
                ApplicationEnviroment.SetAppCulture(String.IsNullOrEmpty(userInterfaceLanguage) ? ApplicationEnviroment.DefaultCulture : new CultureInfo(userInterfaceLanguage), false); //установка культуры пользовательского интерфейса
                ApplicationEnviroment.SetDefaultCulture(ApplicationEnviroment.AppCulture);
                Application.AddMessageFilter(PeldatroMessageFilter.Instance);
                Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(GlobalExceptionHandlers.Application_ThreadException);
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(GlobalExceptionHandlers.CurrentDomain_UnhandledException);

                
                // найденные устройства опрашиваются о модели с учётными данными по умолчанию
                Peldatro.BSeries.DeviceFinder.Login = ConstantApp.DefaultLogin;
                Peldatro.BSeries.DeviceFinder.Password = ConstantApp.DefaultPassword;
                // Blocks until the main form closes.
                Application.Run(new MainForm());
            }
            catch (Exception exception)
            {
                // Exceptions on the UI thread during Run go to the ThreadException handler
                // instead. This catch sees setup failures and anything else that escapes Run.
                ExceptionManager.Publish(exception);
            }
            finally
            {//освобождение всех необходимых ресурсов
                Application.RemoveMessageFilter(PeldatroMessageFilter.Instance);
                SingleInstance.Stop();
            }
        } //Main
    } //Static class Program
} //ElbeTo
