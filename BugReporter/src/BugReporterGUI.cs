using System;
using System.Windows.Forms;
using OEMResources;

namespace Peldatro.BugReporter
{
    /// <summary>
    /// Asks the user whether the error report and the program's logs go to technical support;
    /// closes with OK to send them.
    /// </summary>
    public partial class BugReporterGUI : Form
    {
        public BugReporterGUI()
        {
            InitializeComponent();
            lbText.Text = String.Format(Messages.SendQuestion, Items.SupportMail);
            btSend.Text = Messages.Send;
            btCancel.Text = Messages.Cancel;
            Text = Messages.Caption;
            Icon = Items.FormIcon;
        }
    }
}
