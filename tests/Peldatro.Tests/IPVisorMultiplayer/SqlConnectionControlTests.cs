using System.Windows.Forms;
using Peldatro.IPVisorMultiplayer;
using Xunit;

namespace Peldatro.Tests.IPVisorMultiplayer
{
    // Needs an X display (xvfb-run): the control loads its settings when it is shown.
    public class SqlConnectionControlTests
    {
        private static T Find<T>(Control control, string name) where T : Control => (T)control.Controls.Find(name, true)[0];

        private static string ShownPassword()
        {
            using (var form = new Form())
            {
                var control = new SqlConnectionControl();
                form.Controls.Add(control);
                form.Show();
                return Find<TextBox>(control, "tbPassword").Text;
            }
        }

        // The SQL password is kept in user.config only encrypted and comes back to the control; a password saved in
        // plain text before still loads
        [Fact]
        public void SqlPasswordIsSavedEncryptedAndLoadsBack()
        {
            using (var form = new Form())
            {
                var control = new SqlConnectionControl();
                form.Controls.Add(control);
                form.Show();
                Find<RadioButton>(control, "rbSqlAuthorization").Checked = true;
                Find<TextBox>(control, "tbUserName").Text = "sa";
                Find<TextBox>(control, "tbPassword").Text = "Gate#2024";
                control.SaveSettings();
            }
            Assert.DoesNotContain("Gate#2024", SqlConnectionSettings.Default.SqlPassword);
            Assert.DoesNotContain("Gate#2024", SqlConnectionSettings.Default.ConnectionString);
            Assert.Equal("Gate#2024", ShownPassword());

            SqlConnectionSettings.Default.SqlPassword = "Old#2023";
            Assert.Equal("Old#2023", ShownPassword());
        }
    }
}
