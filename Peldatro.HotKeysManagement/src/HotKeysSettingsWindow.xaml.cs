/*
 * A WPF settings window for hotkeys. After loading, it hides the minimize and maximize buttons and
 * keeps the selected grid row scrolled into view. It passes key presses to the WinForms shortcut
 * manager once that manager is initialized.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VisualComponents.WPF;

namespace Peldatro.HotKeysManagement
{
    public partial class HotKeysSettingsWindow : Window
    {
        public HotKeysSettingsWindow()
        {
            InitializeComponent();
        }

        private void FormLoaded(object sender, RoutedEventArgs e)
        {
            WindowExtensions.HideMinimizeAndMaximizeButtons(this);
            // Switching to Manual after load keeps the window at its initial size when the content
            // later changes.
            SizeToContent = SizeToContent.Manual;
        }

        private void ScrollToSellectedItem(object sender, SelectionChangedEventArgs e)
        {
            CommandGrid.ScrollIntoView(CommandGrid.SelectedItem);
        }

        private void ProcessKeyDown(object sender, KeyEventArgs e)
        {
            if (WinFormsShortcutManager.Instance.IsInitialized)
            {
                // This overload converts the WPF keys and runs them as a key-down with no owner
                // form.
                WinFormsShortcutManager.Instance.ProcessWinFormsShortcut(Keyboard.Modifiers, e.Key);
            }
        }
    }
}
