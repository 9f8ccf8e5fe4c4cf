using System;
using System.Drawing;
using System.Windows.Forms;
using OEMResources;

namespace Peldatro.BugReporter
{
    /// <summary>
    /// Tells the user that the report has reached the support mail server.
    /// </summary>
    public class SendConfirmation : Form
    {
        public SendConfirmation()
        {
            Label lbText = new Label() { Dock = DockStyle.Fill, Padding = new Padding(8),
                Text = "The report has been sent to " + Items.SupportMail + ".\r\nThank you." };
            Button btOK = new Button() { Text = "OK", DialogResult = DialogResult.OK };
            FlowLayoutPanel buttons = new FlowLayoutPanel() { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.Add(btOK);
            Controls.Add(lbText);
            Controls.Add(buttons);
            AcceptButton = CancelButton = btOK;
            Text = "Bug report";
            Icon = Items.FormIcon;
            ClientSize = new Size(360, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
