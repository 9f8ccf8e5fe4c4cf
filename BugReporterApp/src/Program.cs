/*
 * Sets the OEM build, applies the culture named by the InstallLang appSetting, then runs the main
 * window.
 */
using System;
using System.Windows.Forms;

namespace BugReporterApp
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            System.Globalization.CultureInfo OEM_cult = null;
            OEMResources.Items.OemVersion = OEMResources.VersionItems.BeewardBuild;

            // A missing setting or an unknown culture name is ignored, which keeps the system
            // culture.
            try
            {
                string installLang = System.Configuration.ConfigurationManager.AppSettings["InstallLang"];
                if (!string.IsNullOrEmpty(installLang))
                {
                    OEM_cult = new System.Globalization.CultureInfo(installLang);
                }
            }
            catch { }

            if (OEM_cult != null)
            {
                // These set the defaults for threads, so threads started later, such as the
                // report's sending thread, get the chosen culture too.
                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = OEM_cult;
                System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = OEM_cult;
            }

            Application.EnableVisualStyles();    
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new BugReporterAppMain());
        }
    }
}
