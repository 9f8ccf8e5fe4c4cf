using System;
using System.Windows.Forms;
using OEMResources;

namespace Peldatro.BugReporter
{
    /// <summary>
    /// Tells the user that the report has reached the support mail server.
    /// </summary>
    public partial class SendConfirmation : Form
    {
        public SendConfirmation()
        {
            InitializeComponent();
            lbText.Text = String.Format(Messages.Sent, Items.SupportMail);
            btOK.Text = Messages.OK;
            Text = Messages.Caption;
            Icon = Items.FormIcon;
        }
    }
}
