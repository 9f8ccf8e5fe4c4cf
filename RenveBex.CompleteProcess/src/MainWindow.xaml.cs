/*
 * Shows a countdown for the process named in the Model and kills that process when the countdown
 * reaches zero or the user forces it. A one-second DispatcherTimer, started once the window has
 * loaded, decrements Model.Counter. At load and after each tick, the window closes itself if no
 * process with that name is running. The logo swaps between gray and red images on mouse movement,
 * picked by OEM version.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace RenveBex.CompleteProcess
{
    public partial class MainWindow : Window
    {
        public DispatcherTimer Timer { get; private set; }

        public MainWindow()
        {
            InitializeComponent();
            this.DataContext = App.Current.Model;

            Icon = OEMResources.Items.FormIcon.ToImageSource();

            if (OEMResources.Items.OemVersion == OEMResources.VersionItems.eIPVigrid)
            {
                Peldatro.Visibility = Visibility.Hidden;
            }

            // Created with its tick handler but not started; Window_Loaded starts it after the
            // first check for the process.
            this.Timer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.DataBind, this.TimerTick, this.Dispatcher);

            SetLogo("gray");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CloseIsEmpty();
            this.Timer.Start();
        }

        private void TimerTick(object sender, EventArgs e)
        {
            // With the default of 15 seconds, the fifteenth tick brings Counter to 0 and the
            // process is killed.
            App.Current.Model.Counter--;

            if (App.Current.Model.Counter == 0)
            {
                KillAndClose();
            }
            CloseIsEmpty();
        }

        private void CloseIsEmpty()
        {
            if (GetTheClosingProcess() == null)
            {
                Close();
            }
        }

        private void ToSite(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start(OEMResources.Items.CompanyWebPage);
            }
            catch { }
        }

        private void Force_Click(object sender, RoutedEventArgs e)
        {
            KillAndClose();
        }

        private void KillAndClose()
        {
            Kill();
            Close();
        }

        private void Kill()
        {
            try
            {
                Process processToKill = GetTheClosingProcess();
                // Any failure, such as the process having exited already or access being denied,
                // is ignored and the window still closes.
                processToKill?.Kill();
            }
            catch { }
        }

        private Process GetTheClosingProcess()
        {
            // Compares against ProcessName, the executable name without extension; if several
            // processes share it, only the first one found is used.
            return Process.GetProcesses().FirstOrDefault(p => p.ProcessName == App.Current.Model.ProcessName);
        }

        private void Image_MouseMove(object sender, MouseEventArgs e)
        {
            SetLogo("red");
        }

        private void SetLogo(string name)
        {
            if (OEMResources.Items.OemVersion == OEMResources.VersionItems.ePower)
            {
                // Collapsed, unlike the Hidden used for eIPVigrid, frees the logo's layout space,
                // and no image is loaded.
                Peldatro.Visibility = Visibility.Collapsed;
                return;
            }

            BitmapImage src = new BitmapImage();
            src.BeginInit();
            switch (OEMResources.Items.OemVersion)
            {
                case OEMResources.VersionItems.eAddi:
                    // This version has a single gray image, so the red hover state looks the same.
                    src.UriSource = new Uri(@"pack://application:,,,/ipvcmpl;component/Images/addi_gray.jpg");
                    break;
                case OEMResources.VersionItems.eSafeProtect:
                    src.UriSource = new Uri("pack://application:,,,/ipvcmpl;component/Images/safe_" + name + ".png");
                    break;
                default:
                    // name comes from the callers as "gray" or "red", giving for example
                    // peldatro_red.png.
                    src.UriSource = new Uri("pack://application:,,,/ipvcmpl;component/Images/peldatro_" + name + ".png");
                    break;
            }
            src.EndInit();

            Peldatro.Source = src;
        }

        private void Peldatro_MouseLeave(object sender, MouseEventArgs e)
        {
            SetLogo("gray");
        }
    }
}
