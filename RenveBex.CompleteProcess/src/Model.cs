/*
 * Holds the countdown, target process name and application name for data binding. PropertyChanged
 * is raised only when a value actually changes, and also for the derived CounterString and Title.
 */
using System.ComponentModel;

namespace RenveBex.CompleteProcess
{
    public class Model : INotifyPropertyChanged
    {
        private uint counter;
        private string processName;
        private string appName;

        public event PropertyChangedEventHandler PropertyChanged;

        public uint Counter
        {
            get { return counter; }
            set
            {
                if (value != counter)
                {
                    counter = value;
                    NotifyPropertyChanged(nameof(Counter));
                    NotifyPropertyChanged(nameof(CounterString));
                }
            }
        }

        /// <summary>
        /// Counter is padded to at least two digits after a fixed "00:", so 7 gives "00:07" and 120
        /// gives "00:120".
        /// </summary>
        public string CounterString => string.Format("{0}{1}{2}{3}{4:00}", "00", ":", string.Empty, string.Empty, Counter); // 00:15

        public string ProcessName
        {
            get { return processName; }
            set
            {
                if (value != processName)
                {
                    processName = value;
                    NotifyPropertyChanged(nameof(ProcessName));
                }
            }
        }

        public string AppName
        {
            get { return appName; }
            set
            {
                if (value != appName)
                {
                    appName = value;
                    NotifyPropertyChanged(nameof(AppName));
                    NotifyPropertyChanged(nameof(Title));
                }
            }
        }

        /// <summary>
        /// Depends on appName, which is why the AppName setter also signals Title.
        /// </summary>
        public string Title => string.Format(Messages.Title, appName);

        public Model(string processName, string appName, uint counter)
        {
            // Fields are set directly, so constructing raises no change events.
            this.processName = processName;
            this.appName = appName;
            this.counter = counter;
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
