/*
 * A modal dialog that takes a new password typed twice, lets only characters matching a regex into
 * the first box, and exposes the result through NewPassword. The constructor fills the first box
 * with the current password, caps both boxes at the given length and applies localized text.
 * Keystrokes in the first box go through KeyDown and then KeyPress, which share the _isSkipedKey
 * flag so Backspace is never rejected. OK closes with DialogResult.OK only when both boxes match,
 * and any other close puts the current password back into NewPassword.
 */
namespace VisualComponents.DialogForms
{
    using System;
    using System.ComponentModel;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using VisualComponents.Properties;

    public sealed class ChangePasswordForm : Form
    {
        private readonly Regex _validator;
        private readonly string _currentPassword;
        /// <summary>
        /// Set by KeyDown when Backspace is pressed so the following KeyPress lets its character
        /// through; KeyPress clears it on every call.
        /// </summary>
        private bool _isSkipedKey;
        private IContainer components;
        private Label lblNewPassword;
        private Label lblConfirmNewPassword;
        private Button bttnOk;
        private Label lblPasswordRuleText;
        private TextBox txtBxNewPassword;
        private TextBox txtBxConfirmNewPassword;
        private Button bttnCancel;
        private Label lblPasswordWarning;

        public string NewPassword
        {
            get { return txtBxNewPassword.Text; }
            private set { txtBxNewPassword.Text = value; }
        }

        private string ConfirmNewPassword
        {
            get { return txtBxConfirmNewPassword.Text; }
            set { txtBxConfirmNewPassword.Text = value; }
        }

        public ChangePasswordForm(string currentPassword, string regexPatternOfPasswordValidChars, int passwordMaxLength)
        {
            InitializeComponent();
            _currentPassword = currentPassword;
            NewPassword = currentPassword;
            // The pattern is matched against each typed character alone, as a one-character string
            // such as "a", not against the whole password.
            _validator = new Regex(regexPatternOfPasswordValidChars);
            // The chained assignment gives both boxes the same limit, so a confirmation can never
            // be longer than the password it must match.
            txtBxNewPassword.MaxLength = txtBxConfirmNewPassword.MaxLength = passwordMaxLength;
            Icon = OEMResources.Items.FormIcon;
            Text = Strings.ChangePasswordForm_Text;
            lblPasswordRuleText.Text = Strings.lblPasswordRuleText_Text;            
            lblNewPassword.Text = Strings.lblNewPassword_Text;            
            lblConfirmNewPassword.Text = Strings.lblConfirmNewPassword_Text;            
            bttnOk.Text = Strings.bttnOk_Text;            
            bttnCancel.Text = Strings.bttnCancel_Text;            
            lblPasswordWarning.Text = Strings.lblPasswordWarning_Text;
        }

        private void txtBxNewPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Back)
            {
                _isSkipedKey = true;
            }
        }

        private void txtBxNewPassword_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Setting Handled to true keeps the rejected character out of the box after the rule
            // text has been shown.
            if (!_validator.IsMatch(e.KeyChar.ToString()) && !_isSkipedKey)
            {
                MessageBox.Show(this, Strings.lblPasswordRuleText_Text);
                e.Handled = true;
                _isSkipedKey = false;
                return;
            }
            _isSkipedKey = false;
            e.Handled = false;
        }

        private void bttnOk_Click(object sender, EventArgs e)
        {
            // This is an exact, case-sensitive comparison, and two empty boxes also count as a
            // match.
            if (NewPassword == ConfirmNewPassword)
            {
                DialogResult = DialogResult.OK;
                return;
            }
            MessageBox.Show(Strings.lblConfirmNewPassword_Message);
            txtBxConfirmNewPassword.Focus();
        }

        private void txtBxConfirmNewPassword_TextChanged(object sender, EventArgs e)
        {
            // Every edit in the confirmation box enables OK; the starting state comes from the
            // resources.
            bttnOk.Enabled = true;
        }

        private void bttnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void txtBxNewPassword_Click(object sender, EventArgs e)
        {
            // Clicking the box wipes the prefilled current password before the user types.
            txtBxNewPassword.Text = string.Empty;
        }

        private void ChangePasswordForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel, the close box or any close without OK restores the current password, so a
            // caller reading NewPassword afterwards gets it unchanged.
            if (DialogResult != DialogResult.OK)
            {
                NewPassword = _currentPassword;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ChangePasswordForm));
            lblNewPassword = new Label();
            lblConfirmNewPassword = new Label();
            bttnOk = new Button();
            lblPasswordRuleText = new Label();
            txtBxNewPassword = new TextBox();
            txtBxConfirmNewPassword = new TextBox();
            bttnCancel = new Button();
            lblPasswordWarning = new Label();
            SuspendLayout();
            // 
            // lblNewPassword
            // 
            resources.ApplyResources(lblNewPassword, "lblNewPassword");
            lblNewPassword.Name = "lblNewPassword";
            // 
            // lblConfirmNewPassword
            // 
            resources.ApplyResources(lblConfirmNewPassword, "lblConfirmNewPassword");
            lblConfirmNewPassword.Name = "lblConfirmNewPassword";
            // 
            // bttnOk
            // 
            resources.ApplyResources(bttnOk, "bttnOk");
            bttnOk.Name = "bttnOk";
            bttnOk.UseVisualStyleBackColor = true;
            bttnOk.Click += bttnOk_Click;
            // 
            // lblPasswordRuleText
            // 
            resources.ApplyResources(lblPasswordRuleText, "lblPasswordRuleText");
            lblPasswordRuleText.Name = "lblPasswordRuleText";
            // 
            // txtBxNewPassword
            // 
            resources.ApplyResources(txtBxNewPassword, "txtBxNewPassword");
            txtBxNewPassword.Name = "txtBxNewPassword";
            txtBxNewPassword.Click += txtBxNewPassword_Click;
            txtBxNewPassword.KeyDown += txtBxNewPassword_KeyDown;
            txtBxNewPassword.KeyPress += txtBxNewPassword_KeyPress;
            // 
            // txtBxConfirmNewPassword
            // 
            resources.ApplyResources(txtBxConfirmNewPassword, "txtBxConfirmNewPassword");
            txtBxConfirmNewPassword.Name = "txtBxConfirmNewPassword";
            txtBxConfirmNewPassword.TextChanged += txtBxConfirmNewPassword_TextChanged;
            // 
            // bttnCancel
            // 
            resources.ApplyResources(bttnCancel, "bttnCancel");
            bttnCancel.Name = "bttnCancel";
            bttnCancel.UseVisualStyleBackColor = true;
            bttnCancel.Click += bttnCancel_Click;
            // 
            // lblPasswordWarning
            // 
            resources.ApplyResources(lblPasswordWarning, "lblPasswordWarning");
            lblPasswordWarning.Name = "lblPasswordWarning";
            // 
            // ChangePasswordForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(lblPasswordWarning);
            Controls.Add(bttnCancel);
            Controls.Add(txtBxConfirmNewPassword);
            Controls.Add(txtBxNewPassword);
            Controls.Add(lblPasswordRuleText);
            Controls.Add(bttnOk);
            Controls.Add(lblConfirmNewPassword);
            Controls.Add(lblNewPassword);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ChangePasswordForm";
            FormClosing += ChangePasswordForm_FormClosing;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
