using System;
using System.Windows.Forms;

namespace Peldatro.Security
{
    /// <summary>
    /// Sign-in dialog: the user picks a role and types its password. A matching password makes that
    /// role SecuritySettings.CurrentRole and closes the dialog with OK; a wrong one is refused and the
    /// dialog stays open. A role whose stored password is empty signs in with an empty password.
    /// </summary>
    public partial class AuthenticationForm : Form
    {
        public AuthenticationForm()
        {
            InitializeComponent();
            Text = Messages.AuthenticationTitle;
            lbRole.Text = Messages.Role;
            lbPassword.Text = Messages.Password;
            btOk.Text = Messages.Ok;
            btCancel.Text = Messages.Cancel;
            // The order of the items is the order of UserRole.
            cbRole.Items.Add(Messages.Administrator);
            cbRole.Items.Add(Messages.Operator);
            cbRole.SelectedIndex = (int)UserRole.Operator;
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            UserRole role = (UserRole)cbRole.SelectedIndex;
            string password = SecuritySettings.GetKey(role == UserRole.Administrator ? SecuritySettings.administratorKey : SecuritySettings.operatorKey);

            if (tbPassword.Text != password)
            {
                lbError.Text = Messages.WrongPassword;
                tbPassword.SelectAll();
                tbPassword.Focus();
                return;
            }

            SecuritySettings.CurrentRole = role;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void cbRole_SelectedIndexChanged(object sender, EventArgs e)
        {
            lbError.Text = "";
            tbPassword.Text = "";
        }
    }
}
