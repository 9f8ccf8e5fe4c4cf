using System.ComponentModel;
using System.Globalization;

namespace WpfCommon
{
    /// <summary>
    /// One shared source telling bound views that the interface language changed.
    /// </summary>
    public class TranslationSource : INotifyPropertyChanged
    {
        public static TranslationSource Instance { get; } = new TranslationSource();

        private CultureInfo currentCulture;

        public CultureInfo CurrentCulture
        {
            get { return currentCulture; }
            set
            {
                if (!Equals(currentCulture, value))
                {
                    currentCulture = value;
                    // An empty name tells bindings that every value may have changed.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
