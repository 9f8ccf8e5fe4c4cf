/*
 * Shows one schedule entry as a row with a check box and two hour-and-minute pickers, kept in step
 * both ways with a ScheduleElement. Control events write into the element, and the element's
 * change events push values back into the controls. The start and finish handlers also keep start
 * before finish. The element's handlers are attached last in each constructor and in the Day
 * setter, and are detached in Dispose.
 */
using System;
using VideoSource;

namespace Peldatro.BSeries
{
    public partial class ScheduleElementBox : System.Windows.Forms.Panel
    {
        private ScheduleElement day; // расписание на день

        #region Not supported methods
        /// <summary>
        /// The setter discards every value, including the assignments in InitializeComponent, so
        /// the size limits stay those of the base panel.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.ComponentModel.Browsable(false)]
        public override System.Drawing.Size MaximumSize { get => base.MaximumSize; set { } }
     
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.ComponentModel.Browsable(false)]
        public override System.Drawing.Size MinimumSize { get => base.MinimumSize; set { } }
        #endregion

        #region Public fields, properties and constructors
        [System.ComponentModel.Browsable(false)]
        public ScheduleElement Day
        {
            get { return day; }
            set
            {
                // The old element's handlers are removed before the swap, so the old element stops
                // updating this box.
                if (value == null) { throw new ArgumentNullException("Day"); }
                day.NameChanged -= onNameChanged;
                day.ActiveChanged -= onActiveChanged;
                day.StartChanged -= onStartChanged;
                day.FinishChanged -= onFinishChanged;
                day = value;
                scheduleCheckBox.Text = day.Name;
                scheduleCheckBox.Checked = day.Active;
                scheduleStartDTP.Value = day.Start;
                scheduleEndDTP.Value = day.Finish;
                // Handlers are attached only after the controls show the new element's values.
                day.NameChanged += onNameChanged;
                day.ActiveChanged += onActiveChanged;
                day.StartChanged += onStartChanged;
                day.FinishChanged += onFinishChanged;
            }
        }

        [System.ComponentModel.Browsable(true)]
        public override string Text { get { return day.Name; } set { day.Name = value; } }

        [System.ComponentModel.Browsable(true)]
        public DateTime Start { get { return day.Start; } set { day.Start = value; } }

        [System.ComponentModel.Browsable(true)]
        public DateTime Finish { get { return day.Finish; } set { day.Finish = value; } }

        [System.ComponentModel.Browsable(true)]
        public bool Active { get { return day.Active; } set { day.Active = value; } }


        public ScheduleElementBox()
        {
            InitializeComponent();
            day = new ScheduleElement();
            // Chained assignments give the element and its control the same starting value. The
            // element's handlers are not attached yet, so the pickers' ValueChanged calls only
            // copy values into it.
            day.Name = scheduleCheckBox.Text = "Day";
            day.Active = scheduleCheckBox.Checked = false;
            day.Start = scheduleStartDTP.Value = new DateTime(2000, 1, 1, 0, 0, 0);
            day.Finish = scheduleEndDTP.Value = new DateTime(2000, 1, 1, 23, 59, 0);
            day.NameChanged += onNameChanged;
            day.ActiveChanged += onActiveChanged;
            day.StartChanged += onStartChanged;
            day.FinishChanged += onFinishChanged;
        }
        
        public ScheduleElementBox(string name)
            : this()
        {
            // Runs after the default "Day" is set, and goes through NameChanged so the check box
            // text follows.
            day.Name = name;
        }
        #endregion

        #region Private methods
        private void onNameChanged(object sender)
        {
            scheduleCheckBox.Text = day.Name;
        }

        private void onActiveChanged(object sender)
        {
            scheduleCheckBox.Checked = day.Active;
        }

        private void onStartChanged(object sender)
        {
            // Times are compared as hour*100+minute, ignoring the date, so 09:30 is 930 and 23:59
            // is 2359.
            int start = day.Start.Hour * 100 + day.Start.Minute;
            int end = day.Finish.Hour * 100 + day.Finish.Minute;
            if (start >= end)
            {
                // Moves start to one minute before finish, for example finish 08:00 and start
                // 08:00 gives 07:59. Only the else branch updates the picker.
                day.Start = day.Finish.AddMinutes(-1);
            }
            else
            {
                scheduleStartDTP.Value = day.Start;
            }
        }

        private void onFinishChanged(object sender)
        {
            int start = day.Start.Hour * 100 + day.Start.Minute;
            int end = day.Finish.Hour * 100 + day.Finish.Minute;
            if (start >= end)
            {
                // Moves finish to one minute after start, for example start 12:00 and finish 11:00
                // gives 12:01.
                day.Finish = day.Start.AddMinutes(1);
            }
            else
            { 
                scheduleEndDTP.Value = day.Finish;
            }   
        }

        private void scheduleCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The pickers can be edited only while the entry is active.
            scheduleStartDTP.Enabled = scheduleCheckBox.Checked;
            scheduleEndDTP.Enabled = scheduleCheckBox.Checked;
            day.Active = scheduleCheckBox.Checked;
        }

        private void scheduleStartDTP_ValueChanged(object sender, EventArgs e)
        {
            // The element's StartChanged handler then checks the value and may move it.
            day.Start = scheduleStartDTP.Value;
        }

        private void scheduleEndDTP_ValueChanged(object sender, EventArgs e)
        {
            day.Finish = scheduleEndDTP.Value;
        }
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // After disposal day is null, so Text, Start, Finish, Active and Day fail if used.
                day.NameChanged -= onNameChanged;
                day.ActiveChanged -= onActiveChanged;
                day.StartChanged -= onStartChanged;
                day.FinishChanged -= onFinishChanged;
                day = null;
            }
            base.Dispose(disposing);
        }
        #endregion

    }
}
