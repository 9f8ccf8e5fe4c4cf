/*
 * A WPF window whose bindings go to a view model built from the given camera and the owner's
 * title. The view model is set as DataContext after the XAML has loaded.
 */
using Peldatro.Camera;
using System.Windows;

namespace RenveBex
{
    /// <summary>
    /// Логика взаимодействия для DeviceStreamSettingsForm.xaml
    /// </summary>
    public partial class DeviceStreamSettingsForm : Window
    {
        public DeviceStreamSettingsForm(IAMCamera device, string ownerTitle)
        {
            InitializeComponent();

            DeviceStreamSettingsViewModel streamSettingsViewModel = new DeviceStreamSettingsViewModel(device, ownerTitle);

            this.DataContext = streamSettingsViewModel;
        }
    }
}
