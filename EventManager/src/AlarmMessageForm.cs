/*
 * A small topmost dialog with an alarm title, a centred message and a single Close button.
 */
using System.Drawing;
using System.Windows.Forms;

namespace EventManager
{
    /// <summary>
    /// Немодальное окно сообщения о тревоге поверх остальных окон
    /// </summary>
    public class AlarmMessageForm : Form
    {
        private readonly Label lblMessage;
        private readonly Button btClose;

        public AlarmMessageForm(string title, string message)
        {
            lblMessage = new Label { Dock = DockStyle.Fill, Text = message, TextAlign = ContentAlignment.MiddleCenter };
            btClose = new Button { Dock = DockStyle.Bottom, Text = Messages.Close, DialogResult = DialogResult.OK };
            // DialogResult closes a form on its own only when the form is shown modally, so the
            // click handler calls Close for modeless use.
            btClose.Click += (sender, e) => Close();
            Controls.Add(lblMessage);
            Controls.Add(btClose);
            Text = title;
            ClientSize = new Size(360, 140);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            AcceptButton = btClose;
        }

        /// <summary>
        /// The label's text, which is the message passed to the constructor.
        /// </summary>
        public string Message => lblMessage.Text;
    }
}
