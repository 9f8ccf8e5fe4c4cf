/*
 * Wraps a browser as a name and executable path, and launches URLs either through that executable
 * or through the system default handler. Any launch failure becomes an OpenUrlException that
 * carries the URL. Equality and hashing use both fields, but sorting uses only the name, so
 * same-named wrappers with different paths sort as ties yet stay unequal.
 */
namespace Peldatro.Browser
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    public class BrowserWrapper : IComparable
    {
        /// <summary>
        /// Friendly name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Full path to the executable file
        /// </summary>
        public string ExePath { get; private set; }

        public BrowserWrapper(string name, string exePath)
        {
            Name = name;
            ExePath = exePath;
        }

        /// <summary>
        /// Copies both fields from another wrapper, and rejects a null source rather than producing
        /// an empty copy.
        /// </summary>
        public BrowserWrapper(BrowserWrapper browser)
        {
            if (browser == null)
            {
                throw new ArgumentNullException("browser");
            }

            Name = browser.Name;
            ExePath = browser.ExePath;
        }

        public static void OpenUrlInDefaultBrowser(string url)
        {
            try
            {
                // Hands the URL to the shell, which picks the default handler; outside Windows that is
                // the desktop's xdg-open, which Mono's shell execute does not reach for a URL.
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    Process.Start("xdg-open", url);
                else
                    Process.Start(url);
            }
            catch (Exception ex)
            {
                // Any launch error, whatever its type, is rethrown with the URL, so callers see
                // only OpenUrlException from this method.
                throw new OpenUrlException(url, ex);
            }
        }

        /// <summary>
        /// Opens URL in browser.
        /// </summary>
        /// <param name="url">URL to open</param>
        public void OpenUrl(string url)
        {
            try
            {
                // Subclasses change how the browser starts by overriding DoOpenUrl, and this
                // wrapper keeps the same error contract for them.
                DoOpenUrl(url);
            }
            catch (Exception ex)
            {
                throw new OpenUrlException(url, ex);
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            BrowserWrapper other = obj as BrowserWrapper;

            if (other == null)
            {
                return false;
            }

            return Name == other.Name && ExePath == other.ExePath;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashcode = -1297055306;

                // Each field's hash is folded in by multiplying the running value and then adding;
                // unchecked makes overflow wrap, and a null field hashes to zero instead of
                // throwing.
                hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
                hashcode = hashcode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ExePath);

                return hashcode;
            }
        }

        public int CompareTo(object obj)
        {
            BrowserWrapper browser = obj as BrowserWrapper;

            if (browser != null)
            {
                return this.Name.CompareTo(browser.Name);
            }

            // A null or non-wrapper argument compares as equal instead of throwing.
            return 0;
        }

        /// <summary>
        /// The default launch passes the URL as the only argument to ExePath.
        /// </summary>
        protected virtual void DoOpenUrl(string url)
        {
            Process.Start(ExePath, url);
        }
    }
}
