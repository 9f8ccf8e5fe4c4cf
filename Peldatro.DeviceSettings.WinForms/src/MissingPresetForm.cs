using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Peldatro.DeviceSettings.WinForms
{
    /// <summary>
    /// Lists the presets that are not yet in a tour (rows of a Preset table copy with a PresetNum
    /// column) for the user to mark. On OK each marked number must still be in the camera's Preset
    /// table; MarkPreset then holds them in list order.
    /// </summary>
    public class MissingPresetForm : Form
    {
        private CheckedListBox lbPresets = new CheckedListBox { CheckOnClick = true };
        private List<int> numbers = new List<int>();
        private DataTable presets;

        public List<int> MarkPreset { get; } = new List<int>();

        public MissingPresetForm(DataTable missingPresets, DataTable presets)
        {
            this.presets = presets;
            foreach (DataRow row in missingPresets.Rows)
            {
                numbers.Add((int)row["NUMP"]);
                lbPresets.Items.Add(row["PresetNum"] + "  " + row["PresetName"]);
            }
            lbPresets.SetBounds(12, 12, 250, 180);
            Button btnOK = new Button { Text = "OK" };
            btnOK.SetBounds(106, 200, 75, 23);
            btnOK.Click += btnOK_Click;
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            btnCancel.SetBounds(187, 200, 75, 23);
            Controls.AddRange(new Control[] { lbPresets, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(274, 235);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Add presets to the tour";
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            MarkPreset.Clear();
            foreach (int index in lbPresets.CheckedIndices)
            {
                if (presets.Select("NUMP=" + numbers[index]).Length == 0)
                {
                    MessageBox.Show(this, string.Format(Messages.OnNotExistsMissingPreset, lbPresets.Items[index]), Messages.WarningTitle);
                    return;
                }
                MarkPreset.Add(numbers[index]);
            }
            DialogResult = DialogResult.OK;
        }
    }
}
