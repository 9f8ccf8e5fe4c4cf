/*
 * A WPF window that shows a message and caption and reports which button the user pressed. The
 * private constructor loads the XAML, the message constructor fills the fields and makes the
 * window its own DataContext, and the button constructors then record the chosen MessageBoxButton
 * set. The visibility flags are computed from that set. A click maps the button's name to Result
 * and passes it to the ButtonPressed callback.
 */
using System;
using System.Windows;

namespace VisualComponents.WPF
{
    public partial class WaitWindow : Window
    {
        private string message;
        private string caption;
        private MessageBoxButton buttons;
        private bool isButtonsSet;
        private bool showCancelBtn;

        private WaitWindow() { InitializeComponent(); }
        public WaitWindow(string message, string caption = null, bool showCancelBtn = false) : this()
        {
            this.message = message;
            // A null caption falls back to the default caption from the WaitFormRes resources.
            this.caption = caption ?? VisualComponents.WPF.Resources.WaitFormRes.defaultCaption;
            this.showCancelBtn = showCancelBtn;
            DataContext = this;
        }
        /// <summary>
        /// This passes false for showCancelBtn, so Cancel shows only when the buttons value
        /// includes it, e.g. OKCancel shows OK and Cancel.
        /// </summary>
        public WaitWindow(string message, string caption, MessageBoxButton buttons) : this(message, caption, false)
        {
            isButtonsSet = true;
            this.buttons = buttons;
            // Reassign so the bindings read the button getters again now that they are set.
            DataContext = null;
            DataContext = this;
        }
        public WaitWindow(string message, MessageBoxButton buttons) : this(message, null, buttons) { }

        /// <summary>
        /// This is invoked with Result after a known button is clicked and may be left null.
        /// </summary>
        public Action<MessageBoxResult> ButtonPressed { get; set; }

        public string Message { get => message; }
        public string Caption { get => caption; }
        public bool IsOkVisible => isButtonsSet && (buttons == MessageBoxButton.OK || buttons == MessageBoxButton.OKCancel);
        public bool IsYesNoVisible => isButtonsSet && (buttons == MessageBoxButton.YesNo || buttons == MessageBoxButton.YesNoCancel);
        /// <summary>
        /// Only Cancel can appear without a buttons set, when showCancelBtn was true.
        /// </summary>
        public bool IsCancelVisible => (isButtonsSet && (buttons == MessageBoxButton.OKCancel || buttons == MessageBoxButton.YesNoCancel)) || showCancelBtn;
        /// <summary>
        /// Result keeps the default MessageBoxResult.None until one of the four named buttons is
        /// clicked.
        /// </summary>
        public MessageBoxResult Result { get; private set; }

        /// <summary>
        /// Buttons are told apart by Name, and any other name leaves Result unchanged and fires no
        /// callback.
        /// </summary>
        private void ButtonClicked(object sender, RoutedEventArgs e)
        {
            if(sender is System.Windows.Controls.Button btn)
            {
                switch (btn.Name)
                {
                    case "btYes":
                        Result = MessageBoxResult.Yes;
                        break;
                    case "btNo":
                        Result = MessageBoxResult.No;
                        break;
                    case "btOk":
                        Result = MessageBoxResult.OK;
                        break;
                    case "btCancel":
                        Result = MessageBoxResult.Cancel;
                        break;
                    default:
                        return;
                }
                ButtonPressed?.Invoke(Result);
            }
        }
    }
}
