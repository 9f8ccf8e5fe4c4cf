/*
 * Starts the application. It sets the OEM version and Windows Forms rendering, then exits after
 * bringing the running copy forward if another instance holds the single-instance guard. Otherwise
 * it configures logging and culture, installs a message filter and global exception handlers, and
 * runs MainForm. Once the form closes, it removes the filter and releases the guard.
 */
using System;
using System.Windows.Forms;
using log4net;
using log4net.Config;
using System.IO;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using Peldatro.CamSearch;
using System.Net.NetworkInformation;

using OEMResources;

using Peldatro.Net;

namespace ElbeTo
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Items.OemVersion = VersionItems.TorteRio;
			
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // This early return comes before try, so Stop is never called by an instance whose
            // Start failed.
            if (!Peldatro.SingleInstance.Start())
            {
                Peldatro.SingleInstance.ShowFirstInstance();
                return;
            }

            try
            {
                // The version property is set before configuration so log layouts can read it;
                // ConfigureAndWatch resolves log4net.config against the current directory and
                // reloads it when it changes.
                log4net.GlobalContext.Properties["version"] = Application.ProductVersion;
                XmlConfigurator.ConfigureAndWatch(new FileInfo(@"log4net.config"));

                Peldatro.ApplicationEnviroment.ApplicationEnviroment.SetDefaultCulture(Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture);
                Application.AddMessageFilter(Peldatro.ApplicationEnviroment.PeldatroMessageFilter.Instance);
                Application.ThreadException += Peldatro.GlobalExceptionHandlers.Application_ThreadException;
                AppDomain.CurrentDomain.UnhandledException += Peldatro.GlobalExceptionHandlers.CurrentDomain_UnhandledException; 

                Application.Run(new MainForm());
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
            finally
            {
                Application.RemoveMessageFilter(Peldatro.ApplicationEnviroment.PeldatroMessageFilter.Instance);
                Peldatro.SingleInstance.Stop();
            }
        }

    }
}
