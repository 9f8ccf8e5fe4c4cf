using System;
using System.Windows.Forms;

namespace Peldatro.Security
{
    /// <summary>
    /// Sets the passwords when access control is switched on. The caller hands in the stored
    /// passwords and, after OK, takes the new ones from the same fields. The administrator password
    /// may not be empty; an empty operator password lets the operator in without one. Each password
    /// is typed twice.
    /// </summary>
    public partial class IdentificationForm : Form
    {
        public string administratorPassword = "";
        public string operatorPassword = "";

        public IdentificationForm()
        {
            InitializeComponent();
            Text = Messages.IdentificationTitle;
            lbAdministrator.Text = Messages.AdministratorPassword;
            lbAdministratorConfirm.Text = Messages.ConfirmPassword;
            lbOperator.Text = Messages.OperatorPassword;
            lbOperatorConfirm.Text = Messages.ConfirmPassword;
            btOk.Text = Messages.Ok;
            btCancel.Text = Messages.Cancel;
        }

        private void IdentificationForm_Load(object sender, EventArgs e)
        {
            tbAdministrator.Text = tbAdministratorConfirm.Text = administratorPassword ?? "";
            tbOperator.Text = tbOperatorConfirm.Text = operatorPassword ?? "";
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            if (tbAdministrator.Text.Length == 0)
            {
                lbError.Text = Messages.AdministratorPasswordEmpty;
                tbAdministrator.Focus();
                return;
            }

            if (tbAdministrator.Text != tbAdministratorConfirm.Text || tbOperator.Text != tbOperatorConfirm.Text)
            {
                lbError.Text = Messages.PasswordsDiffer;
                return;
            }

            administratorPassword = tbAdministrator.Text;
            operatorPassword = tbOperator.Text;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
