// Stand-in for SHDocVw (Microsoft Internet Controls, the COM interop of Internet Explorer): only the
// members Peldatro.Browser.Windows calls. There is no Internet Explorer here: a window is a
// plain object, and Navigate hands the URL to the desktop's default URL handler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace SHDocVw
{
    public interface InternetExplorer
    {
        int HWND { get; }
        int Left { get; set; }
        int Top { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        bool Visible { get; set; }
        void Navigate(string URL, ref object Flags, object TargetFrameName, object PostData, object Headers);
    }

    public class InternetExplorerClass : InternetExplorer
    {
        internal static readonly List<InternetExplorerClass> OpenWindows = new List<InternetExplorerClass>();
        private static int lastHandle;
        private bool visible;

        public int HWND { get; } = Interlocked.Increment(ref lastHandle);
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        /// <summary>A visible window is listed by <see cref="ShellWindows"/>.</summary>
        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                lock (OpenWindows)
                {
                    OpenWindows.Remove(this);
                    if (value)
                        OpenWindows.Add(this);
                }
            }
        }

        public void Navigate(string URL, ref object Flags, object TargetFrameName, object PostData, object Headers)
        {
            Process.Start(URL);
        }
    }

    /// <summary>The windows open in this process.</summary>
    public class ShellWindows : IEnumerable
    {
        public IEnumerator GetEnumerator()
        {
            lock (InternetExplorerClass.OpenWindows)
                return InternetExplorerClass.OpenWindows.ToArray().GetEnumerator();
        }
    }
}
