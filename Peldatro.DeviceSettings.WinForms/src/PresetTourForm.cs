/*
 * Modal dialog that edits one tour entry's wait time and its position in the tour. The caller sets
 * PresetWaitTime, PresetOrder and PresetOrderMaximum before showing the dialog. OnLoad clamps
 * those values into the two spinners. Only the OK button's Click handler copies the spinner values
 * back into the properties, so after Cancel or Esc the properties keep what the caller set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Peldatro.DeviceSettings.WinForms
{
    /// <summary>
    /// Edits the wait time (3 to 300 seconds) and the place (1 to PresetOrderMaximum) of a preset in a tour.
    /// </summary>
    public class PresetTourForm : Form
    {
        private NumericUpDown nudWaitTime = new NumericUpDown { Minimum = 3, Maximum = 300 };
        /// <summary>
        /// Maximum keeps the NumericUpDown default until OnLoad replaces it from
        /// PresetOrderMaximum.
        /// </summary>
        private NumericUpDown nudOrder = new NumericUpDown { Minimum = 1 };

        public int PresetWaitTime { get; set; }
        public int PresetOrder { get; set; }
        public int PresetOrderMaximum { get; set; }

        public PresetTourForm()
        {
            Label lbWaitTime = new Label { Text = "Wait time, s:", Location = new Point(12, 15), AutoSize = true };
            nudWaitTime.SetBounds(100, 12, 60, 20);
            Label lbOrder = new Label { Text = "Order:", Location = new Point(12, 41), AutoSize = true };
            nudOrder.SetBounds(100, 38, 60, 20);
            Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK };
            btnOK.SetBounds(12, 70, 75, 23);
            // Runs for a mouse click and also for Enter, because btnOK is the AcceptButton; its
            // DialogResult of OK then closes the form.
            btnOK.Click += (s, e) =>
            {
                PresetWaitTime = (int)nudWaitTime.Value;
                PresetOrder = (int)nudOrder.Value;
            };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            btnCancel.SetBounds(93, 70, 75, 23);
            Controls.AddRange(new Control[] { lbWaitTime, nudWaitTime, lbOrder, nudOrder, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(180, 105);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Preset in tour";
        }

        /// <summary>
        /// Reads the three properties, so they must be set before the form is shown. The order
        /// Maximum is set before either Value because NumericUpDown throws
        /// ArgumentOutOfRangeException for a Value above the current Maximum.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Values outside the editors' ranges are brought to the nearest end.
            nudOrder.Maximum = Math.Max(PresetOrderMaximum, 1);
            // Example: PresetOrderMaximum 0 gives Maximum 1, PresetOrder 7 with a maximum of 5
            // shows 5, and PresetWaitTime 0 shows 3.
            nudOrder.Value = Math.Min(Math.Max(PresetOrder, 1), nudOrder.Maximum);
            nudWaitTime.Value = Math.Min(Math.Max(PresetWaitTime, nudWaitTime.Minimum), nudWaitTime.Maximum);
        }
    }
}
