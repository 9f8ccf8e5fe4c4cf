using System.Windows.Controls;

namespace Peldatro.DeviceSettings.Wpf
{
    /// <summary>
    /// Логика взаимодействия для WasherControl.xaml
    /// </summary>
    public partial class WasherControl : UserControl
    {
        /// <summary>
        /// All behaviour comes from the markup and its bindings; there is no code-behind logic.
        /// </summary>
        public WasherControl()
        {
            InitializeComponent();
        }
    }
}
