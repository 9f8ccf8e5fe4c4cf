/*
 * Code-behind for a date and time settings view. It sends typed text through the shared
 * InputValidating check and, after loading, also checks text pasted into the NTP server port box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Peldatro.DeviceSettings.Wpf
{
    /// <summary>
    /// Логика взаимодействия для DateTimeSettingsControl.xaml
    /// </summary>
    public partial class DateTimeSettingsControl : UserControl
    {
        public DateTimeSettingsControl()
        {
            InitializeComponent();
        }

        private void ValidateInput(object sender, TextCompositionEventArgs e)
        {
            InputValidating.ValidateTextBoxInput(sender, e);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            DataObject.AddPastingHandler(iudNtpServerPort, InputValidating.OnPasteValidation);
        }
    }
}
