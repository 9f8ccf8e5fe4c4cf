using System;
using System.Drawing;
using System.Windows.Forms;
using OEMResources;

namespace Peldatro.BugReporter
{
    /// <summary>
    /// Asks the user whether the error report and the program's logs go to technical support;
    /// closes with OK to send them.
    /// </summary>
    public class BugReporterGUI : Form
    {
        public BugReporterGUI()
        {
            Label lbText = new Label() { Dock = DockStyle.Fill, Padding = new Padding(8),
                Text = "A report with the error description and the program's log files will be sent to technical support (" +
                    Items.SupportMail + ").\r\n\r\nSend the report?" };
            Button btSend = new Button() { Text = "Send", DialogResult = DialogResult.OK };
            Button btCancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel() { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.Add(btCancel);
            buttons.Controls.Add(btSend);
            Controls.Add(lbText);
            Controls.Add(buttons);
            AcceptButton = btSend;
            ActiveControl = btSend;
            CancelButton = btCancel;
            Text = "Bug report";
            Icon = Items.FormIcon;
            ClientSize = new Size(400, 150);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
