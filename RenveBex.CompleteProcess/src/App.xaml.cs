/*
 * Reads the startup arguments into a process name, an application name, a countdown in seconds and
 * a culture. It applies the culture to the current thread and builds the Model that the main
 * window binds to. Flags and values come in pairs, so a flag given as the last argument has no
 * value and is skipped. Missing names are only reported on the console, while a missing or
 * unparsable timer falls back to 15 seconds.
 */
using System;
using System.Threading;
using System.Globalization;
using System.Windows;

namespace RenveBex.CompleteProcess
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private const string markProcessName = "-p";
        private const string markApplicationName = "-n";
        private const string markTimer = "-t";
        private const string markAppCulture = "-c";

        /// <summary>
        /// Stays null until startup parsing succeeds; MainWindow reads it through
        /// App.Current.Model.
        /// </summary>
        private Model model;

        public Model Model => this.model;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                // Set before the window is built. With this value, MainWindow's logo checks all
                // fall to their default branch, so the peldatro images are shown.
                OEMResources.Items.OemVersion = OEMResources.VersionItems.ePGPBrazil;
                string processName = "";
                string appName = "";
                string appCulture = "";
                // -1 marks "not given"; a value that fails to parse is reset to it, so both cases
                // end in the 15-second default below.
                int time = -1;
                // Применение аргументов из параметров запуска.
                for (int i = 0; i < e.Args.Length - 1; i++)
                {
                    if (e.Args[i] == markProcessName)
                    {
                        processName = e.Args[++i];
                    }
                    if (e.Args[i] == markApplicationName)
                    {
                        appName = e.Args[++i];
                    }
                    if (e.Args[i] == markTimer)
                    {
                        if (!Int32.TryParse(e.Args[++i], out time))
                        {
                            time = -1;
                        }
                    }
                    if (e.Args[i] == markAppCulture)
                    {
                        appCulture = e.Args[++i];
                    }
                }

                // Определение и установка локализации приложения.
                if (appCulture != "")
                {
                    // The formatting culture and the UI culture are both set to the same value.
                    Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = ParseCultureInfo(appCulture);
                }
                if (processName == "")
                {
                    Console.WriteLine(Messages.NeedSetProcessName, (markProcessName));
                }
                if (appName == "")
                {
                    Console.WriteLine(Messages.NeedSetAppName, (markApplicationName), string.Format(Messages.Title, Messages.AppName));
                }
                if (time == -1)
                {
                    Console.WriteLine(Messages.NeedSetTimer, (markTimer));
                    time = 15;
                }

                // Создание модели.
                this.model = new Model(processName, appName, Convert.ToUInt32(time));
            }
            catch (Exception ex)
            {
                // Any failure is printed and the application shuts down, as Model stays null. One
                // example is a negative timer other than -1, which fails the unsigned conversion.
                Console.WriteLine(ex.Message);
                this.Shutdown();
            }
        }

        /// <summary>
        /// Определяет и разбирает информацию о языке и стране, применние в приложении..
        /// </summary>
        private static CultureInfo ParseCultureInfo(string appCulture)
        {
            try
            {
                // An unknown culture name throws CultureNotFoundException and the thread's current
                // culture is returned instead, so the formatting culture is kept and the UI
                // culture is set to match it.
                return new CultureInfo(appCulture);
            }
            catch (CultureNotFoundException)
            {
                return Thread.CurrentThread.CurrentCulture;
            }
        }

        /// <summary>
        /// Hides Application.Current with a typed version; the cast gives null if the running
        /// application is not an App.
        /// </summary>
        public static new App Current => Application.Current as App;
    }
}
