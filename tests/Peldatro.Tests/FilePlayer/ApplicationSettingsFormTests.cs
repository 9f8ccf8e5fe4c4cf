/*
 * Checks the archive player's settings form on its Storage tab. Two root folders are listed, the
 * first is edited through its description dialog to the second one's path, and both folders must
 * still be listed afterwards.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Peldatro.FilePlayer;
using Peldatro.RecordStorage;
using Xunit;

namespace Peldatro.Tests.FilePlayer
{
    public class ApplicationSettingsFormTests
    {
        // The player's settings (Settings button of the archive player), Storage tab: a root folder edited to the
        // path of another listed folder selects that folder and leaves the edited one listed.
        [Fact]
        public void EditingAFolderToAnotherListedFolder_KeepsBothFolders()
        {
            var settings = new RecordStorageSettings();
            // Two root folder rows, which differ only in their path.
            settings.DirectoriesSettings.Rows.Add("/rec/a", "", "", "savingDays", 0u);
            settings.DirectoriesSettings.Rows.Add("/rec/b", "", "", "savingDays", 0u);
            // PerformClick blocks while the edit dialog runs modally, so this idle handler fills
            // in the visible dialog and closes it with OK.
            EventHandler answer = (s, e) =>
            {
                var dialog = Application.OpenForms.OfType<RootFolderDescriptionForm>().FirstOrDefault();
                if (dialog != null && dialog.Visible)
                {
                    dialog.FolderName = "/rec/b";
                    dialog.DialogResult = DialogResult.OK;
                }
            };
            using (var form = new ApplicationSettingsForm(false) { recordStorageSettings = settings })
            {
                form.Show();
                ((TabControl)form.Controls.Find("tabControl", true).Single()).SelectedTab = (TabPage)form.Controls.Find("storageTabPage", true).Single();
                var list = (DataGridView)form.Controls.Find("rootFolderList", true).Single();
                // The edit button works on the selected row, here the first folder.
                list.Rows[0].Selected = true;
                Application.Idle += answer;
                try
                {
                    ((Button)form.Controls.Find("btnEdit", true).Single()).PerformClick();
                }
                finally
                {
                    Application.Idle -= answer;
                }
                // Sorted so the check does not depend on the order of the rows after the edit.
                Assert.Equal(new[] { "/rec/a", "/rec/b" }, list.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["dir"].Value).OrderBy(d => d));
            }
        }
    }
}
