/*
 * Shows an error as a modal dialog with a bold caption, a read-only scrollable details box, and a
 * row holding OK and an optional report button. ShowDialog(caption, text, owner) fills the
 * controls and applies IsShowReportButton just before showing, so set that property first. The
 * report button runs three dialogs in turn, and each one opens only if the one before it returned
 * OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Peldatro.BugReporter;

namespace Peldatro.ErrorHandling
{
    /// <summary>
    /// Error dialog for the user: the short message on top, the details below, and a button that
    /// sends them through the bug reporter.
    /// </summary>
    public class UserErrorForm : Form
    {
        private Label lbCaption;
        private TextBox tbText;
        private Button btOK;
        private Button btReport;

        public UserErrorForm()
        {
            lbCaption = new Label() { Dock = DockStyle.Top, Height = 48, Padding = new Padding(8), Font = new Font(Font, FontStyle.Bold) };
            tbText = new TextBox() { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
            btOK = new Button() { Text = "OK", DialogResult = DialogResult.OK };
            btReport = new Button() { Text = Messages.SendReport, AutoSize = true };
            btReport.Click += new EventHandler(btReport_Click);
            // RightToLeft flow puts the first added button, OK, at the right edge and the report
            // button to its left.
            FlowLayoutPanel buttons = new FlowLayoutPanel() { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.Add(btOK);
            buttons.Controls.Add(btReport);
            // Docking handles later-added controls first, so the Fill text box is added first and
            // takes only the space the caption and button row leave.
            Controls.Add(tbText);
            Controls.Add(lbCaption);
            Controls.Add(buttons);
            // Enter and Esc both close the dialog with OK.
            AcceptButton = CancelButton = btOK;
            Text = Messages.HeaderError;
            Icon = OEMResources.Items.FormIcon;
            ClientSize = new Size(480, 320);
            MinimizeBox = MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
        }

        public bool IsShowReportButton { get; set; } = true;

        public DialogResult ShowDialog(string caption, string text, IWin32Window owner)
        {
            lbCaption.Text = caption;
            tbText.Text = text;
            // Applied on every call, so changing the property between showings takes effect.
            btReport.Visible = IsShowReportButton;
            return base.ShowDialog(owner);
        }

        private void btReport_Click(object sender, EventArgs e)
        {
            using (BugReporterGUI reporter = new BugReporterGUI())
            {
                if (reporter.ShowDialog(this) == DialogResult.OK)
                {
                    using (ReporterProcess uploadControl = new ReporterProcess())
                    {
                        // The upload step gets whatever ShowDialog last placed in the details box
                        // and the caption.
                        uploadControl.LoadErrors(tbText.Text, lbCaption.Text);
                        if (uploadControl.ShowDialog(this) == DialogResult.OK)
                        {
                            using (SendConfirmation confirmation = new SendConfirmation())
                                confirmation.ShowDialog(this);
                        }
                    }
                }
            }
        }
    }
}
