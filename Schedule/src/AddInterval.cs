/*
 * Modal dialog for one schedule interval, with a day-of-week list and start and end time pickers.
 * The constructor fills the controls from the given ScheduleTask or from defaults. The OK handler
 * writes them back into scheduleTask, creating a new one when none was given, before the dialog
 * closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Schedule
{
    /// <summary>
    /// Диалог создания (st == null) и изменения интервала расписания.
    /// </summary>
    public class AddInterval : Form
    {
        /// <summary>
        /// Интервал после нажатия OK: измененный переданный или новый.
        /// </summary>
        public ScheduleTask scheduleTask;

        private ComboBox cbDay = new ComboBox { Location = new Point(120, 12), Width = 150, DropDownStyle = ComboBoxStyle.DropDownList };
        private DateTimePicker dtpStart = new DateTimePicker { Location = new Point(12, 44), Width = 110, Format = DateTimePickerFormat.Custom, CustomFormat = "HH:mm:ss", ShowUpDown = true };
        private DateTimePicker dtpEnd = new DateTimePicker { Location = new Point(160, 44), Width = 110, Format = DateTimePickerFormat.Custom, CustomFormat = "HH:mm:ss", ShowUpDown = true };

        public AddInterval(ScheduleTask st, Schedule creator)
        {
            scheduleTask = st;
            Text = st == null ? Messages.Create : Resources.Messages.Change;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(284, 112);
            // Owner stays null when creator, its Master or that control's form is missing.
            Owner = creator?.Master?.FindForm();

            cbDay.Items.AddRange(new object[] { Messages.Monday, Messages.Tuesday, Messages.Wednesday, Messages.Thursday, Messages.Friday, Messages.Saturday, Messages.Sunday });
            // A DOW beyond the seven entries leaves no day selected, so bOk_Click sees index -1
            // and keeps the old DOW.
            if (st == null || st.DOW < cbDay.Items.Count)
                cbDay.SelectedIndex = st == null ? 0 : st.DOW;
            // Only the time of day is shown; a new interval defaults to 00:00:00 to 23:59:00.
            dtpStart.Value = DateTime.Today + (st == null ? TimeSpan.Zero : st.StartTime.TimeOfDay);
            dtpEnd.Value = DateTime.Today + (st == null ? new TimeSpan(23, 59, 0) : st.EndTime.TimeOfDay);

            Button bOk = new Button { Text = "OK", Location = new Point(114, 78), DialogResult = DialogResult.OK };
            Button bCancel = new Button { Text = "Cancel", Location = new Point(195, 78), DialogResult = DialogResult.Cancel };
            bOk.Click += bOk_Click;
            AcceptButton = bOk; CancelButton = bCancel;
            Controls.AddRange(new Control[] { new Label { Text = Messages.Dayofweek, Location = new Point(12, 15), AutoSize = true }, cbDay,
                dtpStart, new Label { Text = "-", Location = new Point(136, 47), AutoSize = true }, dtpEnd, bOk, bCancel });
        }

        private void bOk_Click(object sender, EventArgs e)
        {
            // A new task starts with today's date at both ends.
            if (scheduleTask == null)
                scheduleTask = new ScheduleTask(cbDay.SelectedIndex, DateTime.Today, DateTime.Today);
            else if (cbDay.SelectedIndex >= 0)
                scheduleTask.DOW = cbDay.SelectedIndex;
            // The stored date part is kept and only the time of day is replaced, e.g. a start of 2
            // March 08:00 with 09:30 picked becomes 2 March 09:30.
            scheduleTask.StartTime = scheduleTask.StartTime.Date + dtpStart.Value.TimeOfDay;
            scheduleTask.EndTime = scheduleTask.EndTime.Date + dtpEnd.Value.TimeOfDay;
        }
    }
}
