/*
 * Pairs a range value with its display name. The name is either fixed at construction or produced
 * by a callback that runs again whenever the thread's current culture changes.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.Globalization;

namespace Peldatro.Camera.Settings
{
    public class OptionRangeItem<T> : INotifyPropertyChanged
    {
        public OptionRangeItem(T val, string name)
        {
            Option = val;
            localizedName = name;
        }

        string localizedName;
        CultureInfo culture;
        Func<OptionRangeItem<T>, string> getName;

        public OptionRangeItem(T val, Func<OptionRangeItem<T>, string> getName)
        {
            Option = val;
            this.getName = getName ?? throw new ArgumentNullException("getName");
            culture = Thread.CurrentThread.CurrentCulture;
            // The callback receives this item with Option already set, so it can build the name
            // from the value.
            localizedName = getName(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public T Option { get; }

        public string LocalizedName
        {
            get
            {
                // The culture is compared by reference. On a change the name is recomputed and
                // PropertyChanged for LocalizedName is raised from inside the getter. Items built
                // with a fixed name never recompute it.
                if (getName != null && !ReferenceEquals(Thread.CurrentThread.CurrentCulture, culture))
                {
                    localizedName = getName(this);
                    culture = Thread.CurrentThread.CurrentCulture;
                    this.OnValueChanged();
                }

                return localizedName;
            }
        }

        private void OnValueChanged()
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LocalizedName"));
        }
    }
}
