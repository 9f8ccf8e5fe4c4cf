/*
 * Builds a weekly timetable editor inside an owner control. A panel holds a scale image, a 7-row
 * by 96-column grid of 15-minute slots, a fixed day-name header and a horizontal scroll bar, and
 * each time range is drawn by an Interval object that wraps a ScheduleTask. Ranges come from the
 * context menu, the Insert key, the add dialog, the public AddInterval overloads or SetSchedule,
 * and those that go through TryAddInterval are checked for same-day overlap. Interval objects
 * report drags back through their events, and this class uses them to veto, colour, merge and
 * record changes. Undo pushes a cloned snapshot of the task list onto a stack before each recorded
 * change, then rebuilds all intervals from the popped snapshot.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Windows.Forms;


namespace Schedule
{
    /// <summary>
    /// Not a control itself: it creates its controls in the constructor and places them on the
    /// owner, so the layout properties below forward to the panel pMain.
    /// </summary>
    public class Schedule
    {
        /// <summary>
        /// Getting reads the panel. Setting also resizes the scroll bar and sets its range to the
        /// part of the grid that does not fit, plus 10 pixels; for example, a 688-pixel grid in a
        /// 500-pixel panel gives a Maximum of 198.
        /// </summary>
        public int Width
        {
            get
            {
                if (pMain == null) return 0;
                else return pMain.Width;
            }
            set
            {
                hsbScroller.Width = value;
                // The range is only updated while it stays positive, so a panel wider than the
                // grid keeps the previous Maximum while the bar is hidden below.
                if(dgvSchedule.Width - value + 10 > 0)
                    hsbScroller.Maximum = dgvSchedule.Width - value + 10;
                if(dgvSchedule.Width <= value)
                    hsbScroller.Visible = false;
                else
                {
                    // The bar's position is reset to 0 whenever it is shown after a resize.
                    hsbScroller.Value = 0;
                    hsbScroller.Visible = true;
                }
                pMain.Width = value;
            }
        }
        public int Right
        {
            get
            {
                if (pMain == null) return 0;
                else return pMain.Right;
            }
        }
        public int Height
        {
            get
            {
                if (pMain == null) return 0;
                else return pMain.Height;
            }
        }
        public int Bottom
        {
            get
            {
                if (pMain == null) return 0;
                else return pMain.Bottom;
            }
        }
        /// <summary>
        /// Reading reports only the panel's state. Setting pushes the value to the grid, the hover
        /// label, the scroll bar, the panel and the scale image, skipping any not yet created; the
        /// header grid is left out and stays disabled as set in the constructor.
        /// </summary>
        public bool Enabled
        {
            get
            {
                if (pMain != null)
                    return pMain.Enabled;
                else return false;
            }
            set
            {
                if (dgvSchedule != null) dgvSchedule.Enabled = value;
                if (lInterval != null) lInterval.Enabled = value;
                if (hsbScroller != null) hsbScroller.Enabled = value;
                if (pMain != null) pMain.Enabled = value;
                if (picScale != null) picScale.Enabled = value;
            }
        }
        /// <summary>
        /// True while the undo stack holds at least one snapshot; each snapshot is the task list
        /// from before one recorded change.
        /// </summary>
        public bool AllowUndo
        {
            get
            {
                return actions != null && actions.Count > 0;
            }
        }
        /* IntervalAdded *************************************************************************/
        public delegate void IntervalAddedHandler(ScheduleTask sender);
        /* IntervalChangedStarted ****************************************************************/
        public delegate void IntervalChangeStartedHandler(ScheduleTask sender);
        /* IntervalChanged ***********************************************************************/
        public delegate void IntervalChangedHandler(ScheduleTask sender);
        /* IntervalRemoved ***********************************************************************/
        public delegate void IntervalRemovedHandler(ScheduleTask sender);

        /// <summary>
        /// Each event accessor removes the handler before adding it, so subscribing the same
        /// delegate twice leaves one subscription; the Synchronized attribute makes add and remove
        /// lock on the instance.
        /// </summary>
        public event IntervalChangeStartedHandler IntervalChangeStarted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _IntervalChangeStarted -= value;
                _IntervalChangeStarted += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _IntervalChangeStarted -= value;
            }
        }
        public event IntervalChangedHandler IntervalChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _IntervalChanged -= value;
                _IntervalChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _IntervalChanged -= value;
            }
        }
        public event IntervalAddedHandler IntervalAdded
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _IntervalAdded -= value;
                _IntervalAdded += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _IntervalAdded -= value;
            }
        }
        public event IntervalRemovedHandler IntervalRemoved
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _IntervalRemoved -= value;
                _IntervalRemoved += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _IntervalRemoved -= value;
            }
        }
        /// <summary>
        /// Raised with this object as sender after each add, remove or finished change that reaches
        /// the raisers below, and after SetSchedule and each rollback, but not when a drag starts.
        /// </summary>
        public event EventHandler ScheduleChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _ScheduleChanged -= value;
                _ScheduleChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _ScheduleChanged -= value;
            }
        }

        /// <summary>
        /// Most recently created interval from AddInterval or CreateInterval, used as a working
        /// reference.
        /// </summary>
        private Interval interval;
        /// <summary>
        /// Owner control passed to the constructor; the panel and the hover label are added to its
        /// Controls.
        /// </summary>
        internal Control Master;
        /// <summary>
        /// Live intervals shown on the grid; every overlap, merge and snapshot routine walks this
        /// list.
        /// </summary>
        internal List<Interval> ischedule;
        /// <summary>
        /// Task last reported through an Interval's IntervalCopy event; the Paste item stays
        /// disabled until one is set.
        /// </summary>
        private ScheduleTask forCopy;
        /// <summary>
        /// Clones of the tasks taken by PrepareState just before a change, cloned again by
        /// StateCommit onto the undo stack.
        /// </summary>
        private List<ScheduleTask> currentState;
        /// <summary>
        /// Undo stack of task-list snapshots, newest on top; the 20 given in the constructor is
        /// only the initial capacity.
        /// </summary>
        private Stack<List<ScheduleTask>> actions;

        private DataGridView dgvSchedule;
        private DataGridView dgvHeader;
        private Label lInterval;
        private HScrollBar hsbScroller;
        private Panel pMain;
        private PictureBox picScale;
        /// <summary>
        /// Grid extent computed in ControlsInit (row height times 7, column width times 96 plus row
        /// headers) and passed to every Interval constructor.
        /// </summary>
        private Size size = new Size();
        private ContextMenuStrip cmsPopup;
        private ToolStripMenuItem tsmiCreate;
        private ToolStripMenuItem tsmiPaste;
        /// <summary>
        /// Row of the last mouse press on the grid, used as the day when pasting.
        /// </summary>
        private int rmbRow;

        /// <summary>
        /// Set by SetOneDayAsSchedule; when true, new selections create an interval on every row
        /// and only row 0's interval stays visible.
        /// </summary>
        private bool isOneScheduleForAllDays = false;
        /// <summary>
        /// Result of the latest drag check in interval_IntervalChanging, read when the drag ends to
        /// accept or undo the move.
        /// </summary>
        private bool bAllowedLocation = true;

        private IntervalChangeStartedHandler _IntervalChangeStarted;
        private IntervalChangedHandler _IntervalChanged;
        private IntervalAddedHandler _IntervalAdded;
        private IntervalRemovedHandler _IntervalRemoved;
        private EventHandler _ScheduleChanged;

        /// <summary>
        /// Order matters here. picScale must exist before ControlsInit, which sizes header row 0
        /// from it, and the grid must be placed before the scroll bar, whose Top is the grid's
        /// Bottom. With the 688-pixel grid and a narrower dimensions.Width, the bar's Maximum is
        /// 688 minus that width plus 10; with a wider one the bar starts hidden.
        /// </summary>
        public Schedule(Control owner, Point position, Size dimensions)
        {
            Master = owner;
            dgvSchedule = new DataGridView();
            dgvHeader = new DataGridView();
            dgvHeader.Width = 110;
            dgvHeader.Height = 177;
            dgvHeader.RowHeadersWidth = 110;
            dgvHeader.ColumnHeadersVisible = false;
            dgvHeader.TabStop = false;
            dgvHeader.AllowUserToAddRows = false;
            dgvHeader.AllowUserToDeleteRows = false;
            dgvHeader.AllowUserToOrderColumns = false;
            dgvHeader.AllowUserToResizeColumns = false;
            dgvHeader.AllowUserToResizeRows = false;
            dgvHeader.Enabled = false;
            size = new Size();

            picScale = new PictureBox();
            picScale.Location = new Point(0, 0);
            picScale.Image = Resources.scale;
            picScale.Size = picScale.Image.Size;

            // The grid sits directly below the scale image.
            dgvSchedule.Location = new Point(0, picScale.Image.Height);
            dgvHeader.Location = new Point(0, 0);
            dgvSchedule.Height = 157;
            dgvSchedule.Width = 688;
            dgvSchedule.TabStop = false;
            hsbScroller = new HScrollBar();
            hsbScroller.Left = 0;
            hsbScroller.Top = dgvSchedule.Bottom;
            hsbScroller.Width = dimensions.Width;
            hsbScroller.Height = 16;
            hsbScroller.Minimum = 0;
            hsbScroller.Maximum = dgvSchedule.Width - dimensions.Width + 10;
            hsbScroller.Scroll += new ScrollEventHandler(hsbScroller_Scroll);
            if (dgvSchedule.Width <= dimensions.Width)
            {
                hsbScroller.Visible = false;
            }
            ControlsInit(dimensions.Width);

            pMain = new Panel();
            pMain.Location = position;
            pMain.Width = dimensions.Width;
            // Panel height stacks the grid, scroll bar and scale image; the grid's 157 pixels and
            // the bar's 16 are fixed above.
            pMain.Height = dgvSchedule.Height + hsbScroller.Height + picScale.Height;
            owner.Controls.Add(pMain);
            pMain.Controls.Add(picScale);
            pMain.Controls.Add(dgvSchedule);
            pMain.Controls.Add(dgvHeader);
            pMain.Controls.Add(hsbScroller);

            // The 110-pixel day header lies over the grid's equally wide row headers; scrolling
            // only moves the grid and the scale image, so the day names stay in place.
            dgvHeader.BringToFront();
            lInterval = new Label();
            lInterval.Visible = false;
            lInterval.AutoSize = true;
            lInterval.BorderStyle = BorderStyle.FixedSingle;
            lInterval.BackColor = SystemColors.Info;
            // The hover label is added to the owner rather than the panel, so the panel's bounds
            // do not clip it; the same label is passed to every Interval.
            owner.Controls.Add(lInterval);

            lInterval.BringToFront();
            ischedule = new List<Interval>();
            actions = new Stack<List<ScheduleTask>>(20);
        }

        /// <summary>
        /// Exceptions thrown by subscribers are caught and discarded here and in the other raisers;
        /// the add, remove and finished-change raisers then also raise ScheduleChanged.
        /// </summary>
        private void OnIntervalAdded(ScheduleTask sender)
        {
            if (_IntervalAdded != null)
            {
                try { _IntervalAdded(sender); }
                catch { ;}
            }
            OnScheduleChanged(this);
        }

        private void OnIntervalRemoved(ScheduleTask sender)
        {
            if (_IntervalRemoved != null)
            {
                try { _IntervalRemoved(sender); }
                catch { ;}
            }
            OnScheduleChanged(this);
        }

        /// <summary>
        /// This raiser does not follow up with ScheduleChanged.
        /// </summary>
        private void OnIntervalChangeStarted(ScheduleTask sender)
        {
            if (_IntervalChangeStarted != null)
            {
                try { _IntervalChangeStarted(sender); }
                catch { ;}
            }
        }

        private void OnIntervalChanged(ScheduleTask sender)
        {
            if (_IntervalChanged != null)
            {
                try { _IntervalChanged(sender); }
                catch { ;}
            }
            OnScheduleChanged(this);
        }

        private void OnScheduleChanged(object sender)
        {
            if (_ScheduleChanged != null)
            {
                try { _ScheduleChanged(sender, EventArgs.Empty); }
                catch (Exception) { ;}
            }
        }

        /// <summary>
        /// Disposes and drops every interval and the pending snapshot. With clearActions true the
        /// undo history is emptied too, so AllowUndo turns false. No events are raised.
        /// </summary>
        public void ResetSchedule(bool clearActions = true)
        {
            if (currentState != null) currentState.Clear();
            foreach (Interval i in ischedule) i.Dispose();
            if (ischedule != null) ischedule.Clear();
            if (clearActions)
            {
                foreach (List<ScheduleTask> item in actions) item.Clear();
                if (actions != null) actions.Clear();
            }
        }

        /// <summary>
        /// Scrolls by moving the grid and scale image left by the bar value (a value of 50 puts
        /// both at Left -50), while the day header stays.
        /// </summary>
        private void hsbScroller_Scroll(object sender, ScrollEventArgs e)
        {
            dgvSchedule.Left = -e.NewValue;
            picScale.Left = -e.NewValue;
        }

        /// <summary>
        /// Sets up 96 columns (24 hours of 15 minutes) and 7 day rows; the header grid has an extra
        /// row 0 for the scale caption. Row height is 157 / 7 = 22 in integer division, giving
        /// size.Height 154. The column term is (688 - 110) / 96 = 6, giving size.Width 686, and the
        /// columns are set to a literal 6, which matches it for this grid width.
        /// </summary>
        private void ControlsInit(int gridWidth)
        {
            dgvSchedule.RowHeadersVisible = true;
            dgvSchedule.AllowUserToAddRows = false;
            dgvSchedule.AllowUserToDeleteRows = false;
            dgvSchedule.AllowUserToOrderColumns = false;
            dgvSchedule.AllowUserToResizeColumns = false;
            dgvSchedule.AllowUserToResizeRows = false;
            dgvHeader.AllowUserToAddRows = false;
            dgvHeader.AllowUserToDeleteRows = false;
            dgvHeader.AllowUserToOrderColumns = false;
            dgvHeader.AllowUserToResizeColumns = false;
            dgvHeader.AllowUserToResizeRows = false;
            dgvHeader.Enabled = false;
            dgvSchedule.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dgvSchedule.ColumnHeadersVisible = false;
            dgvSchedule.ReadOnly = true;
            dgvSchedule.RowHeadersWidth = 110;
            dgvSchedule.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dgvSchedule.ScrollBars = ScrollBars.None;
            dgvSchedule.SelectionMode = DataGridViewSelectionMode.CellSelect;
            dgvSchedule.Rows.Clear();
            for (int i = 0; i < 96; i++)
                dgvSchedule.Columns.Add("", "");

            dgvSchedule.RowCount = 7;
            dgvHeader.RowCount = 8;
            dgvHeader.Rows[0].HeaderCell.Value = Messages.Dayofweek;
            dgvHeader.Rows[0].Height = picScale.Height;
            dgvHeader.Rows[1].HeaderCell.Value = Messages.Monday;
            dgvHeader.Rows[2].HeaderCell.Value = Messages.Tuesday;
            dgvHeader.Rows[3].HeaderCell.Value = Messages.Wednesday;
            dgvHeader.Rows[4].HeaderCell.Value = Messages.Thursday;
            dgvHeader.Rows[5].HeaderCell.Value = Messages.Friday;
            dgvHeader.Rows[6].HeaderCell.Value = Messages.Saturday;
            dgvHeader.Rows[7].HeaderCell.Value = Messages.Sunday;

            int tmp = (int)Decimal.Floor(dgvSchedule.Height / 7);

            foreach (DataGridViewRow dgvr in dgvSchedule.Rows)
            { dgvr.Height = tmp; }
            foreach (DataGridViewRow dgvr in dgvHeader.Rows)
            { dgvr.Height = tmp; }
            // Row 0 is set again because the loop above overwrote it with the day-row height; this
            // way the caption row keeps the scale image's height.
            dgvHeader.Rows[0].Height = picScale.Height;
            size.Height = tmp * 7;

            tmp = (int)Decimal.Floor((dgvSchedule.Width - dgvSchedule.RowHeadersWidth) / 96);

            foreach (DataGridViewColumn dgvc in dgvSchedule.Columns)
            {
                dgvc.Width = 6;
            }
            dgvSchedule.RowHeadersWidth = 110;
            size.Width = tmp * 96 + dgvSchedule.RowHeadersWidth;
            dgvSchedule.ClearSelection();

            dgvSchedule.KeyUp += new KeyEventHandler(dgvSchedule_KeyUp);
            dgvSchedule.CellMouseDown += new DataGridViewCellMouseEventHandler(dgvSchedule_CellMouseDown);
            dgvSchedule.Scroll += new ScrollEventHandler(dgvSchedule_Scroll);

            // Create uses the current selection; Paste stays disabled until an interval reports a
            // copy.
            cmsPopup = new ContextMenuStrip();
            dgvSchedule.ContextMenuStrip = cmsPopup;
            tsmiCreate = new ToolStripMenuItem(Messages.Create);
            tsmiCreate.MouseUp += new MouseEventHandler(tsmiCreate_MouseUp);
            tsmiPaste = new ToolStripMenuItem(Messages.Paste);
            tsmiPaste.MouseUp += new MouseEventHandler(tsmiPaste_MouseUp);
            tsmiPaste.Enabled = false;
            cmsPopup.Items.Add(tsmiCreate);
            cmsPopup.Items.Add(tsmiPaste);
        }

        /// <summary>
        /// Fires for any mouse button, so the row under a right click is known before the menu item
        /// is used.
        /// </summary>
        private void dgvSchedule_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        { rmbRow = e.RowIndex; }
        private void tsmiCreate_MouseUp(object sender, MouseEventArgs e)
        {
            IntervalCreator();
            dgvSchedule.ClearSelection();
        }
        /// <summary>
        /// The copied task's DOW is overwritten with the clicked row and then cloned, so the pasted
        /// range keeps its times but lands on that day. It goes through the normal overlap check
        /// and undo snapshot, and is disposed if it collides.
        /// </summary>
        private void tsmiPaste_MouseUp(object sender, MouseEventArgs e)
        {
            forCopy.DOW = rmbRow;
            Interval tmpInt = new Interval(this, dgvSchedule, (ScheduleTask)forCopy.Clone(), lInterval, size);
            if (TryAddInterval(tmpInt, false))
            {
                // Handlers are attached only after a successful add, so a rejected interval never
                // reports back.
                tmpInt.IntervalChangeStarted += new Interval.IntervalChangeStartedHandler(interval_IntervalChangeStarted);
                tmpInt.IntervalChanged += new Interval.IntervalChangedHandler(interval_IntervalChanged);
                tmpInt.IntervalChanging += new Interval.IntervalChangingHandler(interval_IntervalChanging);
                tmpInt.IntervalCopy += new Interval.IntervalCopyHandler(interval_IntervalCopy);
                OnIntervalAdded(tmpInt.st);
            }
            else tmpInt.Dispose();
        }

        /// <summary>
        /// Writes the old position back into the event arguments so the grid's own scrolling stays
        /// put; horizontal movement is done by hsbScroller moving the controls.
        /// </summary>
        private void dgvSchedule_Scroll(object sender, ScrollEventArgs e)
        {
            e.NewValue = e.OldValue;
        }

        /// <summary>
        /// Rebuilds intervals from clones of a snapshot without overlap checks, events or a new
        /// undo entry; StateRollback is its only caller here.
        /// </summary>
        private void UpLoadSchedule(List<ScheduleTask> schedule)
        {
            if (schedule != null)
            {
                foreach (ScheduleTask st in schedule)
                {
                    Interval interval = new Interval(this, dgvSchedule, (ScheduleTask)st.Clone(), lInterval, size);
                    interval.IntervalChangeStarted += new Interval.IntervalChangeStartedHandler(interval_IntervalChangeStarted);
                    interval.IntervalChanged += new Interval.IntervalChangedHandler(interval_IntervalChanged);
                    interval.IntervalChanging += new Interval.IntervalChangingHandler(interval_IntervalChanging);
                    interval.IntervalCopy += new Interval.IntervalCopyHandler(interval_IntervalCopy);
                    ischedule.Add(interval);
                }
            }
        }

        /// <summary>
        /// Stores the task reference as given; paste clones it at use.
        /// </summary>
        private void interval_IntervalCopy(ScheduleTask sender)
        {
            forCopy = sender;
            tsmiPaste.Enabled = true;
        }

        /// <summary>
        /// Returns fresh clones of currentState for the stack, or an empty list when no snapshot
        /// was prepared.
        /// </summary>
        private List<ScheduleTask> DownloadSchedule()
        {
            List<ScheduleTask> schedule = new List<ScheduleTask>();
            if (currentState != null)
            {
                foreach (ScheduleTask st in currentState)
                    schedule.Add((ScheduleTask)st.Clone());
            }
            return schedule;
        }

        /// <summary>
        /// Returns a clone of each interval's task, in list order, as an untyped ArrayList.
        /// </summary>
        public ArrayList GetSchedule()
        {
            ArrayList arrlResult = new ArrayList();
            foreach (Interval i in ischedule)
            { arrlResult.Add((ScheduleTask)i.st.Clone()); }
            return arrlResult;
        }

        /// <summary>
        /// Replacing a non-empty schedule first records it as an undo step, so Undo brings the old
        /// list back. The new tasks are cloned and added without overlap checks, and only
        /// ScheduleChanged is raised. Every element must be a ScheduleTask, or the foreach cast
        /// throws.
        /// </summary>
        public void SetSchedule(ArrayList schedule)
        {
            if (schedule == null) return;
            if (ischedule.Count != 0)
            {
                PrepareState();
                StateCommit();
            }
            foreach (Interval i in ischedule) i.Dispose();
            ischedule.Clear();
            foreach (ScheduleTask st in schedule)
            {
                Interval interval = new Interval(this, dgvSchedule, (ScheduleTask)st.Clone(), lInterval, size);
                interval.IntervalChangeStarted += new Interval.IntervalChangeStartedHandler(interval_IntervalChangeStarted);
                interval.IntervalChanged += new Interval.IntervalChangedHandler(interval_IntervalChanged);
                interval.IntervalChanging += new Interval.IntervalChangingHandler(interval_IntervalChanging);
                interval.IntervalCopy += new Interval.IntervalCopyHandler(interval_IntervalCopy);
                ischedule.Add(interval);
            }
            OnScheduleChanged(this);
        }

        /// <summary>
        /// Unlike ResetSchedule, this keeps the undo stack and pending snapshot; like it, it raises
        /// no event.
        /// </summary>
        public void ClearSchedule()
        {
            foreach (Interval item in ischedule)
                item.Dispose();
            ischedule.Clear();
        }

        /// <summary>
        /// Pushes a clone of the snapshot taken by PrepareState, so the stack holds the state from
        /// before the change, not after; each call must follow a PrepareState for the step to be
        /// meaningful.
        /// </summary>
        private void StateCommit()
        {
            List<ScheduleTask> state = DownloadSchedule();
            actions.Push(state);
        }

        private void PrepareState()
        {
            currentState = new List<ScheduleTask>();
            foreach (Interval item in ischedule)
                currentState.Add((ScheduleTask)item.st.Clone());
        }

        /// <summary>
        /// Pops the newest snapshot, rebuilds every interval from it, then raises ScheduleChanged.
        /// It returns true only when more snapshots remain: with two entries the first call returns
        /// true and the second false. An empty stack changes nothing and returns false.
        /// </summary>
        private bool StateRollback()
        {
            List<ScheduleTask> state = null;
            if(actions.Count != 0)
            {
                state = actions.Pop();
                if (state == null)
                    return false;
                foreach (Interval interval in ischedule)
                    interval.Dispose();
                ischedule.Clear();
                UpLoadSchedule(state);
                OnScheduleChanged(this);
                if (actions.Count == 0)
                    return false;
            }
            else
            {
                if (ischedule == null) ischedule = new List<Interval>();
                return false;
            }
            return true;

        }

        /// <summary>
        /// Rejects tInt if, on the same day, its start or end falls inside another interval or it
        /// encloses one. Only time of day is compared, with inclusive bounds, so touching ends also
        /// collide: 08:00–08:59 and 09:00–09:59 pass, but 08:00–09:00 and 09:00–10:00 do not. The
        /// reference check skips tInt itself, so an interval already in the list can be tested.
        /// </summary>
        internal bool TryAddInterval(Interval tInt, bool bEdit)
        {
            // With bEdit false, a snapshot is taken first and the interval is added and committed
            // as one undo step; with bEdit true only the check runs.
            if (!bEdit)
                PrepareState();
            foreach (Interval interval in ischedule)
            {
                if (tInt != interval)
                {
                    if (tInt.st.DOW == interval.st.DOW)
                    {
                        if ((tInt.st.StartTime.TimeOfDay >= interval.st.StartTime.TimeOfDay
                            && tInt.st.StartTime.TimeOfDay <= interval.st.EndTime.TimeOfDay)
                            || (tInt.st.EndTime.TimeOfDay >= interval.st.StartTime.TimeOfDay
                            && tInt.st.EndTime.TimeOfDay <= interval.st.EndTime.TimeOfDay)
                            || interval.st.StartTime.TimeOfDay >= tInt.st.StartTime.TimeOfDay
                            && interval.st.EndTime.TimeOfDay <= tInt.st.EndTime.TimeOfDay)
                            return false;
                    }
                }
            }
            if (!bEdit)
            {
                ischedule.Add(tInt);
                StateCommit();
            }
            return true;
        }

        /// <summary>
        /// Shows the add dialog. On OK the dialog's task becomes an interval, and an overlap shows
        /// an error message and disposes it.
        /// </summary>
        public void AddInterval()
        {
            AddInterval addInt = new AddInterval(null, this);

            addInt.StartPosition = FormStartPosition.CenterParent;
            if (addInt.ShowDialog() == DialogResult.OK)
            {
                interval = new Interval(this, dgvSchedule, addInt.scheduleTask, lInterval, size);
                addInt.Dispose();
                if (!TryAddInterval(interval, false))
                {
                    interval.Dispose();
                    MessageBox.Show(Messages.IntervalsNoIntersect, Messages.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                interval.IntervalChangeStarted += new Interval.IntervalChangeStartedHandler(interval_IntervalChangeStarted);
                interval.IntervalChanged += new Interval.IntervalChangedHandler(interval_IntervalChanged);
                interval.IntervalChanging += new Interval.IntervalChangingHandler(interval_IntervalChanging);
                interval.IntervalCopy += new Interval.IntervalCopyHandler(interval_IntervalCopy);

                OnIntervalAdded(interval.st);
            }
            else addInt.Dispose();
        }
        /// <summary>
        /// Same as the dialog path without showing the dialog: the form object only carries the new
        /// task, and an overlapping range is dropped without a message.
        /// </summary>
        public void AddInterval(int dow, DateTime startTime, DateTime endTime)
        {
            AddInterval addInt = new AddInterval(null, this);
            addInt.scheduleTask = new ScheduleTask(dow, startTime, endTime);
            interval = new Interval(this, dgvSchedule, addInt.scheduleTask, lInterval, size);
            if (!TryAddInterval(interval, false))
            {
                interval.Dispose();
                return;
            }
            interval.IntervalChangeStarted += new Interval.IntervalChangeStartedHandler(interval_IntervalChangeStarted);
            interval.IntervalChanged += new Interval.IntervalChangedHandler(interval_IntervalChanged);
            interval.IntervalChanging += new Interval.IntervalChangingHandler(interval_IntervalChanging);
            interval.IntervalCopy += new Interval.IntervalCopyHandler(interval_IntervalCopy);
            OnIntervalAdded(interval.st);
        }

        /// <summary>
        /// One undo step: snapshot, notify with a clone of the task before it goes, remove,
        /// dispose, commit.
        /// </summary>
        internal void DeleteInterval(Interval i)
        {
            PrepareState();
            OnIntervalRemoved((ScheduleTask)i.st.Clone());
            ischedule.Remove(i);
            i.Dispose();
            StateCommit();
        }

        /// <summary>
        /// The snapshot taken here at drag start is committed in interval_IntervalChanged only if
        /// the drop is allowed.
        /// </summary>
        private void interval_IntervalChangeStarted(Interval sender)
        {
            PrepareState();
            OnIntervalChangeStarted((ScheduleTask)sender.st.Clone());
        }

        /// <summary>
        /// Checks the proposed rectangle against every other label. A real overlap, with both
        /// opposite edges more than 3 pixels apart, blocks the spot: the cursor turns to No, the
        /// hit label is set red and the loop stops early. Contact within 3 pixels of an edge counts
        /// as touching and colours that label SlateBlue, while labels not hit are set red. For
        /// example, rect.Right 100 against a label with Left 98 leaves a gap of 2 and is allowed.
        /// </summary>
        private void interval_IntervalChanging(Interval sender, Rectangle rect)
        {
            foreach (Interval interval in ischedule)
            {
                if (interval != sender)
                {
                    if (interval.iLabel.Bounds.IntersectsWith(rect))
                    {
                        if (Math.Abs(rect.Right - interval.iLabel.Left) > 3 && Math.Abs(rect.Left - interval.iLabel.Right) > 3)
                        {
                            bAllowedLocation = false;
                            sender.iLabel.Cursor = Cursors.No;
                            interval.iLabel.BackColor = Color.Red;
                            return;
                        }
                        else interval.iLabel.BackColor = Color.SlateBlue;
                    }
                    else interval.iLabel.BackColor = Color.Red;
                }
            }
            bAllowedLocation = true;
            sender.iLabel.Cursor = Cursors.Default;
        }

        /// <summary>
        /// A blocked drop is reverted by the interval, and nothing is committed or raised.
        /// Otherwise the drag-start snapshot is pushed, then same-day overlaps are merged. An
        /// interval strictly inside another is removed, and one that starts inside another is
        /// absorbed by stretching the earlier one's end. Each removal shifts indices, so the scan
        /// restarts until a full pass finds nothing.
        /// </summary>
        private void interval_IntervalChanged(Interval sender)
        {
            sender.iLabel.BackColor = Color.Red;
            if (!bAllowedLocation)
            {
                sender.UndoIntervalChange();
                return;
            }
            StateCommit();
            bool restart = true;
            while (restart)
            {
                restart = false;
                for (int i = 0; i < ischedule.Count && !restart; i++)
                {
                    for (int j = 0; j < ischedule.Count; j++)
                    {
                        if (j != i)
                        {
                            if (ischedule[j].st.DOW == ischedule[i].st.DOW)
                            {
                                TimeSpan st1 = ischedule[j].st.StartTime.TimeOfDay;
                                TimeSpan end1 = ischedule[j].st.EndTime.TimeOfDay;
                                TimeSpan st2 = ischedule[i].st.StartTime.TimeOfDay;
                                TimeSpan end2 = ischedule[i].st.EndTime.TimeOfDay;
                                // Example: i at 08:00–12:00 and j at 09:00–10:00. j lies strictly
                                // inside, so j is removed with an IntervalRemoved notice.
                                if (st2 < st1 && end2 > end1)
                                {
                                    OnIntervalRemoved((ScheduleTask)ischedule[j].st.Clone());
                                    ischedule[j].iLabel.BackColor = Color.Red;
                                    ischedule[j].Dispose();
                                    ischedule.RemoveAt(j);
                                    restart = true;
                                    break;
                                }
                                else if (st2 < st1 && end2 > st1)
                                {
                                    OnIntervalRemoved((ScheduleTask)ischedule[j].st.Clone());
                                    ischedule[i].iLabel.BackColor = Color.Red;
                                    ischedule[i].st.EndTime = ischedule[j].st.EndTime;
                                    ischedule[i].TimeToCoord();
                                    ischedule[j].Dispose();
                                    ischedule.RemoveAt(j);
                                    restart = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // The drag and any merges form one undo step; subscribers get the moved interval's
            // task itself, not a clone.
            OnIntervalChanged(sender.st);
        }

        /// <summary>
        /// Insert creates intervals from the selection, like the Create menu item.
        /// </summary>
        private void dgvSchedule_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Insert)
            {
                IntervalCreator();
                dgvSchedule.ClearSelection();
            }
        }

        /// <summary>
        /// Takes the bounding box of the selected cells; the starting value 200 exceeds any column
        /// or row index, so any selected cell replaces it. Per-day mode makes one interval per row,
        /// from the top to the bottom selected row, with the same column span, rows in between
        /// included; all-days mode makes one on every row. With nothing selected, fRow 200 exceeds
        /// lRow -1 in the first loop and lCol -1 stops the second.
        /// </summary>
        private void IntervalCreator()
        {
            int fCol = 200;
            int fRow = 200;
            int lCol = -1;
            int lRow = -1;
            foreach (DataGridViewCell cell in dgvSchedule.SelectedCells)
            {
                if (cell.ColumnIndex < fCol) fCol = cell.ColumnIndex;
                if (cell.RowIndex < fRow) fRow = cell.RowIndex;
                if (cell.ColumnIndex > lCol) lCol = cell.ColumnIndex;
                if (cell.RowIndex > lRow) lRow = cell.RowIndex;
            }
            if (isOneScheduleForAllDays == false)
                for(int i = fRow; i <= lRow; i++)
                {
                    CreateInterval(i, fCol, lCol);
                }
            else
                for (int i = 0; i < dgvSchedule.Rows.Count && lCol >= 0; i++)
                {
                    CreateInterval(i, fCol, lCol);
                }
        }
        /// <summary>
        /// Column c starts at hour c / 4, minute c % 4 * 15. The end is the start of the slot after
        /// ecol, pulled back to :59 of the previous hour when it lands on the hour. Columns 33 to
        /// 35 give 08:15–08:59, 33 to 34 give 08:15–08:45, and ecol 95 gives 23:59 instead of hour
        /// 24, which DateTime rejects. Today's date is used, but only time of day is compared.
        /// </summary>
        private void CreateInterval(int row, int scol, int ecol)
        {
            DateTime start = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, scol / 4, scol % 4 * 15, 0);
            int endHour = (ecol + 1) / 4;
            int endMinute = (ecol + 1) % 4 * 15;
            if (endMinute == 0) { endMinute = 59; endHour -= 1; }
            DateTime end = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, endHour, endMinute, 0);
            interval = new Interval(this, dgvSchedule, new ScheduleTask(row, start, end), lInterval, size);
            // In all-days mode only row 0's interval is shown.
            if(isOneScheduleForAllDays && row != 0)
            {
                interval.Visible = false;
            }
            // Each call is its own undo step, so a selection over three rows needs three Undo
            // calls to remove.
            if (!TryAddInterval(interval, false))
            {
                interval.Dispose();
                return;
            }
            OnIntervalAdded(interval.st);
            interval.IntervalChangeStarted += new Interval.IntervalChangeStartedHandler(interval_IntervalChangeStarted);
            interval.IntervalChanged += new Interval.IntervalChangedHandler(interval_IntervalChanged);
            interval.IntervalChanging += new Interval.IntervalChangingHandler(interval_IntervalChanging);
            interval.IntervalCopy += new Interval.IntervalCopyHandler(interval_IntervalCopy);
        }

        /// <summary>
        /// Returns whether more undo steps remain after this one, not whether this one restored
        /// anything.
        /// </summary>
        public bool Undo()
        { return StateRollback(); }

        /// <summary>
        /// Replaces every other day's intervals with copies of day dow's, whatever state is,
        /// records nothing for undo and raises no events. With state true the other six rows and
        /// the copies are hidden, and new selections apply to all rows; with false they are shown.
        /// The first loop pass does all the removal; later passes find nothing left to remove and
        /// only clone, passing each day index to Clone.
        /// </summary>
        public void SetOneDayAsSchedule(int dow, bool state)
        {
            List<Interval> copyList = new List<Interval>();

            for(int i = 0; i < 7; i++)
                if(i != dow)
                {
                    foreach (Interval ins in ischedule)
                        if (ins.st.DOW != dow)
                            ins.Dispose();
                    ischedule.RemoveAll(x => x.st.DOW != dow);
                    foreach (Interval ins in ischedule)
                        if (ins.st.DOW == dow)
                        {
                            copyList.Add((Interval)ins.Clone(i));
                        }
                    dgvSchedule.Rows[i].Visible = !state;
                }
            ischedule.AddRange(copyList);
            foreach (Interval ins in ischedule)
                if (ins.st.DOW != dow)
                    ins.Visible = !state;

            isOneScheduleForAllDays = state;
        }
    }
}
