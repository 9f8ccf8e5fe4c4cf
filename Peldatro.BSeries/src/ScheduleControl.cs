/*
 * Binds eight VideoSource.ScheduleElement objects, one per weekday plus an "Everyday" entry, to a
 * grid of check boxes and start/end time pickers built by InitializeComponent. Data flows both
 * ways. UI events find the element through the control's Tag ("0" for Everyday, "1" to "7" for
 * Monday to Sunday) and write Active, Start or Finish into it. The elements' change events find
 * the row through the element's Name and push the value into the matching check box or picker.
 * Names are pinned by cancelling NameChanging, the start and finish handlers keep Start before
 * Finish by time of day, and checking Everyday disables the per-day rows and cancels Active
 * changes on the day elements.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Peldatro.BSeries;

namespace Peldatro.BSeries
{
    public sealed partial class ScheduleControl : UserControl
    {
        /// <summary>
        /// Each element is created and wired to this control's handlers in the constructor and
        /// unwired in Dispose; its Name must stay one of the case labels in setDataControl, or its
        /// changes stop reaching the UI.
        /// </summary>
        private VideoSource.ScheduleElement monday;
        private VideoSource.ScheduleElement tuesday;
        private VideoSource.ScheduleElement wednesday;
        private VideoSource.ScheduleElement thursday;
        private VideoSource.ScheduleElement friday;
        private VideoSource.ScheduleElement saturday;
        private VideoSource.ScheduleElement sunday;
        private VideoSource.ScheduleElement everyday;

        /// <summary>
        /// The getters hand out the live element, not a copy, so changes a caller makes to it reach
        /// the handlers subscribed in the constructor just as UI edits do.
        /// </summary>
        public VideoSource.ScheduleElement Monday { get { return monday; } }
        public VideoSource.ScheduleElement Tuesday { get { return tuesday; } }
        public VideoSource.ScheduleElement Wednesday { get { return wednesday; } }
        public VideoSource.ScheduleElement Thursday { get { return thursday; } }
        public VideoSource.ScheduleElement Friday { get { return friday; } }
        public VideoSource.ScheduleElement Saturday { get { return saturday; } }
        public VideoSource.ScheduleElement Sunday { get { return sunday; } }
        public VideoSource.ScheduleElement Everyday { get { return everyday; } }

        /// <summary>
        /// A Supported flag only shows or hides the day's row; it leaves the element's Active,
        /// Start and Finish unchanged, so a day that was active when hidden stays active.
        /// </summary>
        private bool isMondaySupported;
        public bool IsMondaySupported
        {
            get { return this.isMondaySupported; }
            set
            {
                // The setter acts only on a real change, so assigning the current value does not
                // touch the panel.
                if (isMondaySupported != value)
                {
                    isMondaySupported = value;
                    daySupportedChanged(mondayPanel, value);
                }
            }
        }

        private bool isTuesdaySupported;
        public bool IsTuesdaySupported
        {
            get { return this.isTuesdaySupported; }
            set
            {
                if (isTuesdaySupported != value)
                {
                    isTuesdaySupported = value;
                    daySupportedChanged(tuesdayPanel, value);
                }
            }
        }

        private bool isWednesdaySupported;
        public bool IsWednesdaySupported
        {
            get { return this.isWednesdaySupported; }
            set
            {
                if (isWednesdaySupported != value)
                {
                    isWednesdaySupported = value;
                    daySupportedChanged(wednesdayPanel, value);
                }
            }
        }

        private bool isThursdaySupported;
        public bool IsThursdaySupported
        {
            get { return this.isThursdaySupported; }
            set
            {
                if (isThursdaySupported != value)
                {
                    isThursdaySupported = value;
                    daySupportedChanged(thursdayPanel, value);
                }
            }
        }

        private bool isFridaySupported;
        public bool IsFridaySupported
        {
            get { return this.isFridaySupported; }
            set
            {
                if (isFridaySupported != value)
                {
                    isFridaySupported = value;
                    daySupportedChanged(fridayPanel, value);
                }
            }
        }

        private bool isSaturdaySupported;
        public bool IsSaturdaySupported
        {
            get { return this.isSaturdaySupported; }
            set
            {
                if (isSaturdaySupported != value)
                {
                    isSaturdaySupported = value;
                    daySupportedChanged(saturdayPanel, value);
                }
            }
        }

        private bool isSundaySupported;
        public bool IsSundaySupported
        {
            get { return this.isSundaySupported; }
            set
            {
                if (isSundaySupported != value)
                {
                    isSundaySupported = value;
                    daySupportedChanged(sundayPanel, value);
                }
            }
        }

        private bool isEverydaySupported;
        public bool IsEverydaySupported
        {
            get { return this.isEverydaySupported; }
            set
            {
                if (isEverydaySupported != value)
                {
                    isEverydaySupported = value;
                    daySupportedChanged(everydayPanel, value);
                }
            }
        }

        /// <summary>
        /// The designer controls must exist before the elements are set up, because each element's
        /// first values are written through its pickers.
        /// </summary>
        public ScheduleControl()
        {
            InitializeComponent();

            // Only the time of day matters to the handlers; the fixed date gives both bounds the
            // same day, spanning 00:00 to 23:59.
            DateTime start = new DateTime(2000, 1, 1, 0, 0, 0);
            DateTime end = new DateTime(2000, 1, 1, 23, 59, 00);

            // The element is created before its picker's Value is set: a new picker value raises
            // ValueChanged, whose handler writes into this field and would fail on a null field.
            // The element's own events are not yet subscribed, so that write does not loop back
            // into the pickers.
            monday = new VideoSource.ScheduleElement();
            monday.Name = "Monday";
            // The chained assignment sets the picker first and then stores the same value in the
            // element.
            monday.Start = mondayStartDTP.Value = start;
            monday.Finish = mondayEndDTP.Value = end;
            // NameChanging is subscribed only after Name is set, so the initial name cannot be
            // cancelled while every later rename is.
            monday.NameChanging += onNameChanging;
            monday.ActiveChanging += onActiveChanging;
            monday.ActiveChanged += onActiveChanged;
            monday.StartChanged += onStartChanged;
            monday.FinishChanged += onFinishChanged;

            tuesday = new VideoSource.ScheduleElement();
            tuesday.Name = "Tuesday";
            tuesday.Start = tuesdayStartDTP.Value = start;
            tuesday.Finish = tuesdayEndDTP.Value = end;
            tuesday.NameChanging += onNameChanging;
            tuesday.ActiveChanging += onActiveChanging;
            tuesday.ActiveChanged += onActiveChanged;
            tuesday.StartChanged += onStartChanged;
            tuesday.FinishChanged += onFinishChanged;

            wednesday = new VideoSource.ScheduleElement();
            wednesday.Name = "Wednesday";
            wednesday.Start = wednesdayStartDTP.Value = start;
            wednesday.Finish = wednesdayEndDTP.Value = end;
            wednesday.NameChanging += onNameChanging;
            wednesday.ActiveChanging += onActiveChanging;
            wednesday.ActiveChanged += onActiveChanged;
            wednesday.StartChanged += onStartChanged;
            wednesday.FinishChanged += onFinishChanged;

            thursday = new VideoSource.ScheduleElement();
            thursday.Name = "Thursday";
            thursday.Start = thursdayStartDTP.Value = start;
            thursday.Finish = thursdayEndDTP.Value = end;
            thursday.NameChanging += onNameChanging;
            thursday.ActiveChanging += onActiveChanging;
            thursday.ActiveChanged += onActiveChanged;
            thursday.StartChanged += onStartChanged;
            thursday.FinishChanged += onFinishChanged;

            friday = new VideoSource.ScheduleElement();
            friday.Name = "Friday";
            friday.Start = fridayStartDTP.Value = start;
            friday.Finish = fridayEndDTP.Value = end;
            friday.NameChanging += onNameChanging;
            friday.ActiveChanging += onActiveChanging;
            friday.ActiveChanged += onActiveChanged;
            friday.StartChanged += onStartChanged;
            friday.FinishChanged += onFinishChanged;

            saturday = new VideoSource.ScheduleElement();
            saturday.Name = "Saturday";
            saturday.Start = saturdayStartDTP.Value = start;
            saturday.Finish = saturdayEndDTP.Value = end;
            saturday.ActiveChanging += onActiveChanging;
            saturday.NameChanging += onNameChanging;
            saturday.ActiveChanged += onActiveChanged;
            saturday.StartChanged += onStartChanged;
            saturday.FinishChanged += onFinishChanged;

            sunday = new VideoSource.ScheduleElement();
            sunday.Name = "Sunday";
            sunday.Start = sundayStartDTP.Value = start;
            sunday.Finish = sundayEndDTP.Value = end;
            sunday.NameChanging += onNameChanging;
            sunday.ActiveChanging += onActiveChanging;
            sunday.ActiveChanged += onActiveChanged;
            sunday.StartChanged += onStartChanged;
            sunday.FinishChanged += onFinishChanged;

            everyday = new VideoSource.ScheduleElement();
            everyday.Name = "Everyday";
            everyday.Start = everydayStartDTP.Value = start;
            everyday.Finish = everydayEndDTP.Value = end;
            everyday.NameChanging += onNameChanging;
            // Everyday gets no ActiveChanging handler, so its own Active can always change; only
            // the seven day elements are locked while the Everyday box is checked.
            everyday.ActiveChanged += onActiveChanged;
            everyday.StartChanged += onStartChanged;
            everyday.FinishChanged += onFinishChanged;

            // The backing fields are set directly, not through the properties, so
            // daySupportedChanged is not called and each panel keeps the visibility the designer
            // resources gave it.
            isMondaySupported = isTuesdaySupported = isWednesdaySupported = isThursdaySupported = isFridaySupported =
                isSaturdaySupported = isSundaySupported = isEverydaySupported = true;
        }

        /// <summary>
        /// Called when Everyday is toggled, with the inverse of its Checked state. Day check boxes
        /// follow value, but a day's pickers are enabled only when value is true and that day is
        /// checked, so re-enabling restores each row to what its own box implies; e.g. value true
        /// with Tuesday unchecked leaves Tuesday's pickers disabled. The Everyday row is not
        /// touched.
        /// </summary>
        private void dayControlEnabled(bool value)
        {
            mondayCheckBox.Enabled = value;
            mondayStartDTP.Enabled = value && mondayCheckBox.Checked;
            mondayEndDTP.Enabled = value && mondayCheckBox.Checked;

            tuesdayCheckBox.Enabled = value;
            tuesdayStartDTP.Enabled = value && tuesdayCheckBox.Checked;
            tuesdayEndDTP.Enabled = value && tuesdayCheckBox.Checked;

            wednesdayCheckBox.Enabled = value;
            wednesdayStartDTP.Enabled = value && wednesdayCheckBox.Checked;
            wednesdayEndDTP.Enabled = value && wednesdayCheckBox.Checked;

            thursdayCheckBox.Enabled = value;
            thursdayStartDTP.Enabled = value && thursdayCheckBox.Checked;
            thursdayEndDTP.Enabled = value && thursdayCheckBox.Checked;

            fridayCheckBox.Enabled = value;
            fridayStartDTP.Enabled = value && fridayCheckBox.Checked;
            fridayEndDTP.Enabled = value && fridayCheckBox.Checked;

            saturdayCheckBox.Enabled = value;
            saturdayStartDTP.Enabled = value && saturdayCheckBox.Checked;
            saturdayEndDTP.Enabled = value && saturdayCheckBox.Checked;

            sundayCheckBox.Enabled = value;
            sundayStartDTP.Enabled = value && sundayCheckBox.Checked;
            sundayEndDTP.Enabled = value && sundayCheckBox.Checked;
        }

        /// <summary>
        /// Pushes element state into its row, found by item.Name; a name matching no case changes
        /// nothing. The flags pick what is copied: isSupport the check box, isStart the start
        /// picker, isEnd the end picker. Setting a box or picker to a new value raises its change
        /// event, which writes that same value back into the element.
        /// </summary>
        private void setDataControl(VideoSource.ScheduleElement item, bool isStart, bool isEnd, bool isSupport)
        {
            switch (item.Name)
            {
                case "Everyday":
                    {
                        if (isSupport)
                            everydayCheckBox.Checked = item.Active;

                        if (isStart)
                            everydayStartDTP.Value = item.Start;

                        if (isEnd)
                            everydayEndDTP.Value = item.Finish;

                        break;
                    }
                case "Monday":
                    {
                        if (isSupport)
                            mondayCheckBox.Checked = item.Active;

                        if (isStart)
                            mondayStartDTP.Value = item.Start;

                        if (isEnd)
                            mondayEndDTP.Value = item.Finish;

                        break;
                    }
                case "Tuesday":
                    {
                        if (isSupport)
                            tuesdayCheckBox.Checked = item.Active;

                        if (isStart)
                            tuesdayStartDTP.Value = item.Start;

                        if (isEnd)
                            tuesdayEndDTP.Value = item.Finish;

                        break;
                    }
                case "Wednesday":
                    {
                        if (isSupport)
                            wednesdayCheckBox.Checked = item.Active;

                        if (isStart)
                            wednesdayStartDTP.Value = item.Start;

                        if (isEnd)
                            wednesdayEndDTP.Value = item.Finish;

                        break;
                    }
                case "Thursday":
                    {
                        if (isSupport)
                            thursdayCheckBox.Checked = item.Active;

                        if (isStart)
                            thursdayStartDTP.Value = item.Start;

                        if (isEnd)
                            thursdayEndDTP.Value = item.Finish;

                        break;
                    }
                case "Friday":
                    {
                        if (isSupport)
                            fridayCheckBox.Checked = item.Active;

                        if (isStart)
                            fridayStartDTP.Value = item.Start;

                        if (isEnd)
                            fridayEndDTP.Value = item.Finish;

                        break;
                    }
                case "Saturday":
                    {
                        if (isSupport)
                            saturdayCheckBox.Checked = item.Active;

                        if (isStart)
                            saturdayStartDTP.Value = item.Start;

                        if (isEnd)
                            saturdayEndDTP.Value = item.Finish;

                        break;
                    }
                case "Sunday":
                    {
                        if (isSupport)
                            sundayCheckBox.Checked = item.Active;

                        if (isStart)
                            sundayStartDTP.Value = item.Start;

                        if (isEnd)
                            sundayEndDTP.Value = item.Finish;

                        break;
                    }
            }
        }

        /// <summary>
        /// Cancels every rename after construction, because setDataControl finds a row only by the
        /// fixed day names.
        /// </summary>
        private void onNameChanging(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// Subscribed only by the seven day elements. While the Everyday box is checked, any
        /// attempt to change a day's Active, from the UI or through a day property, is flagged for
        /// cancellation.
        /// </summary>
        private void onActiveChanging(object sender, CancelEventArgs e)
        {
            if (everydayCheckBox.Checked)
                e.Cancel = true;
        }

        /// <summary>
        /// Mirrors Active into the row's check box only. When the change came from that box,
        /// Checked already equals Active, so WinForms raises no second CheckedChanged and the round
        /// trip ends here.
        /// </summary>
        private void onActiveChanged(object sender)
        {
            VideoSource.ScheduleElement element = sender as VideoSource.ScheduleElement;
            setDataControl(element, false, false, true);
        }

        /// <summary>
        /// Runs after an element's Start changes, whether from a picker or from code holding the
        /// element.
        /// </summary>
        private void onStartChanged(object sender)
        {
            VideoSource.ScheduleElement element = sender as VideoSource.ScheduleElement;
            // Times are packed as hour*100+minute, so only the time of day is compared and date
            // and seconds are ignored. E.g. 09:59 gives 959 and 10:05 gives 1005; since minutes
            // never reach 100, these numbers sort the same way as the times.
            int start = (element.Start.Hour * 100 + element.Start.Minute);
            int finish = (element.Finish.Hour * 100 + element.Finish.Minute);
            // A start equal to or later than the finish is pulled back to one minute before it:
            // start 23:59 with finish 23:59 becomes 23:58. The correction goes to the element, not
            // the picker; the picker is refreshed only on the else path, so it shows the corrected
            // time only if the reassignment raises StartChanged again.
            if (start >= finish)
                element.Start = element.Finish.AddMinutes(-1);
            else
                setDataControl(element, true, false, false);
        }

        /// <summary>
        /// Counterpart of onStartChanged for the end time: the same hour*100+minute comparison, but
        /// here the finish is the value that moves, to one minute after the start.
        /// </summary>
        private void onFinishChanged(object sender)
        {
            VideoSource.ScheduleElement element = sender as VideoSource.ScheduleElement;
            int start = (element.Start.Hour * 100 + element.Start.Minute);
            int finish = (element.Finish.Hour * 100 + element.Finish.Minute);
            // E.g. start 12:00 (1200) and a new finish of 11:30 (1130): 1200 >= 1130, so Finish
            // becomes 12:01; an in-order finish is copied into the end picker instead.
            if (start >= finish)
                element.Finish = element.Start.AddMinutes(1);
            else
                setDataControl(element, false, true, false);
        }

        /// <summary>
        /// Hides rather than removes the row, so its controls and handlers keep working and the
        /// element stays reachable through its property.
        /// </summary>
        private void daySupportedChanged(Control control, bool visible)
        {
            control.Visible = visible;
        }

        /// <summary>
        /// Check box Tags are the strings set in InitializeComponent; Convert.ToByte parses them,
        /// and a number outside 0 to 7 matches no case and changes nothing.
        /// </summary>
        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox chB = sender as CheckBox;
            switch (Convert.ToByte(chB.Tag))
            {
                // Everyday enables its own pickers and sets its own Active, then disables every
                // day row when checked or restores the rows when unchecked.
                case 0:
                    everydayStartDTP.Enabled = chB.Checked;
                    everydayEndDTP.Enabled = chB.Checked;
                    everyday.Active = chB.Checked;
                    dayControlEnabled(!chB.Checked);
                    break;
                // A day box only gates its own pickers and sets its element's Active; while
                // Everyday is checked these boxes are disabled, and onActiveChanging flags any
                // change that still arrives for cancellation.
                case 1:
                    mondayStartDTP.Enabled = chB.Checked;
                    mondayEndDTP.Enabled = chB.Checked;
                    monday.Active = chB.Checked;
                    break;
                case 2:
                    tuesdayStartDTP.Enabled = chB.Checked;
                    tuesdayEndDTP.Enabled = chB.Checked;
                    tuesday.Active = chB.Checked;
                    break;
                case 3:
                    wednesdayStartDTP.Enabled = chB.Checked;
                    wednesdayEndDTP.Enabled = chB.Checked;
                    wednesday.Active = chB.Checked;
                    break;
                case 4:
                    thursdayStartDTP.Enabled = chB.Checked;
                    thursdayEndDTP.Enabled = chB.Checked;
                    thursday.Active = chB.Checked;
                    break;
                case 5:
                    fridayStartDTP.Enabled = chB.Checked;
                    fridayEndDTP.Enabled = chB.Checked;
                    friday.Active = chB.Checked;
                    break;
                case 6:
                    saturdayStartDTP.Enabled = chB.Checked;
                    saturdayEndDTP.Enabled = chB.Checked;
                    saturday.Active = chB.Checked;
                    break;
                case 7:
                    sundayStartDTP.Enabled = chB.Checked;
                    sundayEndDTP.Enabled = chB.Checked;
                    sunday.Active = chB.Checked;
                    break;
            }
        }

        /// <summary>
        /// Forwards a start picker's value to the element chosen by the picker's Tag, numbered as
        /// for the check boxes. The element's StartChanged then runs onStartChanged, which may move
        /// the time instead of accepting it.
        /// </summary>
        private void startDTP_ValueChanged(object sender, EventArgs e)
        {
            DateTimePicker dtp = sender as DateTimePicker;
            switch (Convert.ToByte(dtp.Tag))
            {
                case 0:
                    everyday.Start = dtp.Value;
                    break;
                case 1:
                    monday.Start = dtp.Value;
                    break;
                case 2:
                    tuesday.Start = dtp.Value;
                    break;
                case 3:
                    wednesday.Start = dtp.Value;
                    break;
                case 4:
                    thursday.Start = dtp.Value;
                    break;
                case 5:
                    friday.Start = dtp.Value;
                    break;
                case 6:
                    saturday.Start = dtp.Value;
                    break;
                case 7:
                    sunday.Start = dtp.Value;
                    break;
            }
        }

        /// <summary>
        /// Same routing for the end pickers into Finish; onFinishChanged then checks the order
        /// against Start.
        /// </summary>
        private void endDTP_ValueChanged(object sender, EventArgs e)
        {
            DateTimePicker dtp = sender as DateTimePicker;
            switch (Convert.ToByte(dtp.Tag))
            {
                case 0:
                    everyday.Finish = dtp.Value;
                    break;
                case 1:
                    monday.Finish = dtp.Value;
                    break;
                case 2:
                    tuesday.Finish = dtp.Value;
                    break;
                case 3:
                    wednesday.Finish = dtp.Value;
                    break;
                case 4:
                    thursday.Finish = dtp.Value;
                    break;
                case 5:
                    friday.Finish = dtp.Value;
                    break;
                case 6:
                    saturday.Finish = dtp.Value;
                    break;
                case 7:
                    sunday.Finish = dtp.Value;
                    break;
            }
        }
        /// <summary>
        /// Releases the designer container and detaches this control from every element.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // An element handed out through a property can outlive the control, and while
                // subscribed it would keep the control alive and call handlers that touch disposed
                // controls; so each subscription made in the constructor is removed before the
                // field is cleared.
                monday.NameChanging -= onNameChanging;
                monday.ActiveChanging -= onActiveChanging;
                monday.ActiveChanged -= onActiveChanged;
                monday.StartChanged -= onStartChanged;
                monday.FinishChanged -= onFinishChanged;
                monday = null;

                tuesday.NameChanging -= onNameChanging;
                tuesday.ActiveChanging -= onActiveChanging;
                tuesday.ActiveChanged -= onActiveChanged;
                tuesday.StartChanged -= onStartChanged;
                tuesday.FinishChanged -= onFinishChanged;
                tuesday = null;

                wednesday.NameChanging -= onNameChanging;
                wednesday.ActiveChanging -= onActiveChanging;
                wednesday.ActiveChanged -= onActiveChanged;
                wednesday.StartChanged -= onStartChanged;
                wednesday.FinishChanged -= onFinishChanged;
                wednesday = null;

                thursday.NameChanging -= onNameChanging;
                thursday.ActiveChanging -= onActiveChanging;
                thursday.ActiveChanged -= onActiveChanged;
                thursday.StartChanged -= onStartChanged;
                thursday.FinishChanged -= onFinishChanged;
                thursday = null;

                friday.NameChanging -= onNameChanging;
                friday.ActiveChanging -= onActiveChanging;
                friday.ActiveChanged -= onActiveChanged;
                friday.StartChanged -= onStartChanged;
                friday.FinishChanged -= onFinishChanged;
                friday = null;

                saturday.ActiveChanging -= onActiveChanging;
                saturday.NameChanging -= onNameChanging;
                saturday.ActiveChanged -= onActiveChanged;
                saturday.StartChanged -= onStartChanged;
                saturday.FinishChanged -= onFinishChanged;
                saturday = null;

                sunday.NameChanging -= onNameChanging;
                sunday.ActiveChanging -= onActiveChanging;
                sunday.ActiveChanged -= onActiveChanged;
                sunday.StartChanged -= onStartChanged;
                sunday.FinishChanged -= onFinishChanged;
                sunday = null;

                // Everyday is detached from four events only, matching the four it was given in
                // the constructor.
                everyday.NameChanging -= onNameChanging;
                everyday.ActiveChanged -= onActiveChanged;
                everyday.StartChanged -= onStartChanged;
                everyday.FinishChanged -= onFinishChanged;
                everyday = null;
            }
            base.Dispose(disposing);
        }
    }
}
