/*
 * Small modal dialog for entering a tour name: the caller may preset TourName and reads it back,
 * trimmed, after OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Peldatro.DeviceSettings.WinForms
{
    /// <summary>
    /// Asks for a tour name when a tour is added or renamed. OK stays disabled while the name is empty.
    /// </summary>
    public class TourForm : Form
    {
        private TextBox tbName = new TextBox();
        private Button btnOK = new Button();

        public string TourName
        {
            // Trimmed on every read, so "  Tour 1 " comes back as "Tour 1" and a whitespace-only
            // entry reads as empty.
            get { return tbName.Text.Trim(); }
            set { tbName.Text = value; }
        }

        public TourForm()
        {
            Label label = new Label { Text = "Tour name:", Location = new Point(12, 15), AutoSize = true };
            tbName.SetBounds(90, 12, 200, 20);
            // Recomputed on each text change, including a change made through the TourName setter;
            // whitespace-only text counts as empty because the check uses the trimmed value.
            tbName.TextChanged += (s, e) => btnOK.Enabled = TourName.Length > 0;
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.SetBounds(134, 45, 75, 23);
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            btnCancel.SetBounds(215, 45, 75, 23);
            Controls.AddRange(new Control[] { label, tbName, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(302, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Tour";
        }
    }
}
