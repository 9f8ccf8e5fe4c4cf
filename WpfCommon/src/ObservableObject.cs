using System.ComponentModel;

namespace WpfCommon
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged for the name a setter passes.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
