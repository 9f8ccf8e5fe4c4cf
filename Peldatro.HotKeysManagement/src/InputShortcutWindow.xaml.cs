/*
 * Code-behind for the shortcut input dialog. It takes its IInputShortcutVM from the DataContext
 * and forwards each key press to it. It closes on Escape and shows a popup when the view model
 * reports a reserved key.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WpfCommon;

namespace Peldatro.HotKeysManagement
{
    /// <summary>
    /// Interaction logic for InputShortcutWindow.xaml
    /// </summary>
    public partial class InputShortcutWindow : Window
    {
        /// <summary>
        /// Set by GetViewModel; GetUserShortCut uses it without a null check.
        /// </summary>
        private IInputShortcutVM model;

        public InputShortcutWindow()
        {
            InitializeComponent();
        }


        private void GetViewModel(object sender, RoutedEventArgs e)
        {
            // Throws when the DataContext is missing or does not implement IInputShortcutVM.
            if (this.DataContext == null)
                throw new ArgumentNullException("DataContext");

            var model = this.DataContext as IInputShortcutVM;
            if (model != null)
                this.model = model;
            else
                throw new InvalidViewModelException(this.DataContext.GetType(), this.GetType());
        }

        private void GetUserShortCut(object sender, KeyEventArgs e)
        {
            // Marking the event handled keeps keys from reaching the window's controls. Each press
            // also hides any earlier message.
            e.Handled = true;
            userMessage.IsOpen = false;

            if (e.Key == Key.Escape)
            {
                this.Close();
                return;
            }

            if (model.HandelUserInput(Keyboard.Modifiers, e))
            {
                tbMessageText.Text = string.Format(Peldatro.HotKeysManagement.Resources.HotKeysUI.reservedKeyMessage, e.Key.ToString());
                userMessage.IsOpen = true;
            }
        }
    }
}
