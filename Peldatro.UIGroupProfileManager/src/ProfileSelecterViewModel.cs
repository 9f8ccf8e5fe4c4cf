/*
 * Gives a view bound header cells and device rows as observable collections, plus a command that
 * cancels the window passed to it. The command object is built on the first read of CloseWindow
 * and the same instance is returned after that.
 */
namespace Peldatro.UIGroupProfileManager
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using WpfCommon;

    public class ProfileSelecterViewModel : INotifyPropertyChanged
    {
        public ObservableCollection<HeaderCell> Headers { get; set; }
        public ObservableCollection<GridPresentationDevice> Devices { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnChanged(string prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        SimpleCommand closeWindow;
        public ICommand CloseWindow
        {
            get
            {
                if (closeWindow == null)
                {
                    closeWindow = new SimpleCommand(new Action<object>((param) =>
                    {
                        CloseWindowExecute(param);
                    }));
                }
                return closeWindow;
            }
        }

        void CloseWindowExecute(object param)
        {
            // Any other parameter, null included, leaves the command doing nothing.
            if (param is Window w)
            {
                // On a window opened with ShowDialog, this closes it and makes ShowDialog return
                // false.
                w.DialogResult = false;
            }
        }
    }
}
