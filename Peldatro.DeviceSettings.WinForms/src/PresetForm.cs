using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Peldatro.DeviceSettings.WinForms
{
    /// <summary>
    /// Asks for the name and number of a new preset, or a new name for an existing one. OK stays
    /// disabled while the name is empty or the number is one of usedNumbers.
    /// </summary>
    public class PresetForm : Form
    {
        private TextBox tbName = new TextBox();
        private NumericUpDown nudNumber = new NumericUpDown { Minimum = 1, Maximum = 255 };
        private Button btnOK = new Button();

        /// <summary>
        /// Numbers the camera already has; null when only the name is edited.
        /// </summary>
        public List<int> usedNumbers;

        public string PresetName
        {
            get { return tbName.Text.Trim(); }
            set { tbName.Text = value; }
        }

        public int PresetNumber
        {
            get { return (int)nudNumber.Value; }
            set { nudNumber.Value = value; }
        }

        public bool PresetNumberEnabled
        {
            get { return nudNumber.Enabled; }
            set { nudNumber.Enabled = value; }
        }

        public PresetForm()
        {
            Label lbName = new Label { Text = "Preset name:", Location = new Point(12, 15), AutoSize = true };
            tbName.SetBounds(100, 12, 190, 20);
            Label lbNumber = new Label { Text = "Preset number:", Location = new Point(12, 41), AutoSize = true };
            nudNumber.SetBounds(100, 38, 60, 20);
            tbName.TextChanged += (s, e) => UpdateOK();
            nudNumber.ValueChanged += (s, e) => UpdateOK();
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.SetBounds(134, 70, 75, 23);
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            btnCancel.SetBounds(215, 70, 75, 23);
            Controls.AddRange(new Control[] { lbName, tbName, lbNumber, nudNumber, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(302, 105);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Preset";
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            UpdateOK();
        }

        private void UpdateOK()
        {
            btnOK.Enabled = PresetName.Length > 0 && (usedNumbers == null || !usedNumbers.Contains(PresetNumber));
        }
    }
}
