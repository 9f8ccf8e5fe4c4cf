/*
 * Shows a URL in a browser window driven through SHDocVw COM, then makes the window visible and
 * stretches it over the primary screen's working area. For a new-tab request it reuses an open
 * shell window and navigates with the preset flag; otherwise, or when no shell window is open, it
 * creates a new window and navigates with flags 0.
 */
using System.Drawing;
using log4net;
using Microsoft.Win32;
using System.Windows.Forms;
using SHDocVw;

using VideoSource;

namespace ElbeTo
{
    public static class InternetExplorer
    {
        public static void OpenURL(string URL, bool isNewTab =false)
        {

            SHDocVw.InternetExplorer ieWindow = null;
            
            //===== Создаём объекты для методов NAvigate() =====
            // Создаём объекты, ссылки на которые потребуются.
            // navOpenInNewTab
            object navigateFlags = 2048;

            if (isNewTab) {
                // The loop leaves ieWindow set to the last window enumerated, so a new tab opens
                // there.
                foreach (object ie in new SHDocVw.ShellWindowsClass()) {
                    ieWindow = (SHDocVw.InternetExplorer)ie;
                }
            }
            // Navigate takes its optional arguments by ref, so they must be held in object
            // variables.
            object header = ""; object postdata = ""; object target = "";
            if (ieWindow == null) {
                navigateFlags = 0;
                ieWindow = new SHDocVw.InternetExplorerClass();
            }

            ieWindow.Navigate(URL, ref navigateFlags, ref target, ref postdata, ref header);

            ieWindow.Visible = true;
            ieWindow.StatusText = "Peldatro";
           
            // Set ie window to full screen
            Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
            ieWindow.Left = workingArea.Left - 0;
            ieWindow.Top = workingArea.Top - 0;

            ieWindow.Width = workingArea.Width;
            ieWindow.Height = workingArea.Height;
        }
    }
}
