/*
 * Shows one schedule interval as a small red Label on a DataGridView, mapping the ScheduleTask's
 * day to a grid row and its start and end times to horizontal pixels through a fixed
 * milliseconds-per-pixel ratio. A left-button drag moves the label or stretches either edge.
 * MouseDown records the starting geometry, MouseMove reshapes the label and rewrites the task
 * times through CoordToTime, and MouseUp snaps to a row and sets the day. A context menu and
 * double-click offer delete, edit through an AddInterval dialog that the owning Schedule must
 * accept, and copy, which passes a cloned task to IntervalCopy subscribers. While dragging, a
 * shared Label shows the current time range, and each change stage is reported through events that
 * keep a handler at most once and swallow handler exceptions.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Schedule
{
    /// <summary>
    /// Предоставляет индикатор интервала для расписания.
    /// </summary>
    public class Interval : IDisposable, ICloneable
    {
        /// <summary>
        /// Параметры интервала.
        /// </summary>
        public ScheduleTask st;
        /// <summary>
        /// Меню при нажатии ПКМ по интервалу.
        /// </summary>
        private ContextMenuStrip cmsPopup;
        /// <summary>
        /// Элемент меню "Удалить".
        /// </summary>
        private ToolStripMenuItem tsmiDelete;
        /// <summary>
        /// Элемент меню "Изменить".
        /// </summary>
        private ToolStripMenuItem tsmiEdit;
        /// <summary>
        /// Элемент меню "Копировать".
        /// </summary>
        private ToolStripMenuItem tsmiCopy;
        /// <summary>
        /// Элемент UI интервала.
        /// </summary>
        public Label iLabel;
        /// <summary>
        /// Окно значения интервала.
        /// </summary>
        private Label lInterval;
        /// <summary>
        /// Позиция, где расположен элемент интервала.
        /// </summary>
        private Point position;
        /// <summary>
        /// Размеры элемента интервала.
        /// </summary>
        private Size dimensions;
        /// <summary>
        /// Размеры поля визуализации интервалов.
        /// </summary>
        private Size field;
        /// <summary>
        /// Флаг нажатия кнопки мыши для перетаскивания интервала.
        /// </summary>
        private bool bMouseDown;
        /// <summary>
        /// Операция в выполнении: -1 - растягивание слева, 1 - растягивание справа, 0 - перемещение.
        /// </summary>
        private int operation;
        /// <summary>
        /// Соотношение миллисекунд в дне к размеру поля визуализации интервалов.
        /// </summary>
        private double msecsPerPixel;
        /// <summary>
        /// Milliseconds in one day (24 × 60 × 60 × 1000); the whole day is spread across the grid
        /// width.
        /// </summary>
        private const long day_msecs = 86400000;

        /// <summary>
        /// Предоставляет индикатор интервала для расписания.
        /// </summary>
        /// <param name="location">Родительский элемент, где будет создан индикатор интервала.</param>
        /// <param name="st">Параметры интервала.</param>
        /// <param name="lInterval">Индикатор значения интервала.</param>
        /// <param name="field">Размеры поля визуализации интервалов.</param>
        public Interval(Schedule creator, DataGridView location, ScheduleTask st, Label lInterval, Size field)
        {
            this.st = st; this.location = location; this.creator = creator; this.lInterval = lInterval; this.field = field;
            // The MouseMove and MouseUp clamps compare against these enlarged bounds.
            this.field.Width++; this.field.Height++;
            cmsPopup = new ContextMenuStrip(); tsmiDelete = new ToolStripMenuItem(Resources.Messages.Delete);
            tsmiDelete.MouseUp += tsmiDelete_MouseUp; tsmiEdit = new ToolStripMenuItem(Resources.Messages.Change);
            tsmiEdit.MouseUp += tsmiEdit_MouseUp; tsmiCopy = new ToolStripMenuItem(Resources.Messages.Copy);
            tsmiCopy.MouseUp += tsmiCopy_MouseUp; cmsPopup.Items.Add(tsmiDelete);
            cmsPopup.Items.Add(tsmiEdit); cmsPopup.Items.Add(tsmiCopy);
            // Maps a day onto the grid's time columns. For example, a column width of 39, 25
            // columns and a row header width of 117 give (40 × 24 − 117 + 21) = 864 pixels, so one
            // pixel is 100000 ms (100 s).
            msecsPerPixel = day_msecs / (((double)location.Columns[1].Width+1) * (location.ColumnCount-1) - location.RowHeadersWidth + 21);
            iLabel = new Label();
            // The label must exist before TimeToCoord, which writes its Location and Size.
            TimeToCoord(); iLabel.BackColor = Color.Red; iLabel.Text = ""; iLabel.ContextMenuStrip = cmsPopup;
            iLabel.MouseMove += iLabel_MouseMove; iLabel.MouseDown += iLabel_MouseDown;
            iLabel.MouseUp += iLabel_MouseUp; iLabel.DoubleClick += iLabel_DoubleClick;
            // Adding the label to the grid's Controls makes it appear over the cells; Dispose
            // removes it again.
            location.Controls.Add(iLabel);
        }

        private void tsmiCopy_MouseUp(object sender, MouseEventArgs e)
        {
            // Passes a clone of the task, so subscribers can change it without touching this
            // interval; no new Interval is created here.
            OnIntervalCopy((ScheduleTask)st.Clone());
        }

        private void tsmiEdit_MouseUp(object sender, MouseEventArgs e)
        {
            EditInterval();
        }

        public object Clone()
        {
            // The clone builds its own label and menu and adds that label to the same grid, so
            // both labels are shown until one is disposed.
            return new Interval(creator, location, (ScheduleTask)st.Clone(), lInterval, field);
        }
        public object Clone(int dow)
        {
            // Same times and IsUsed flag, placed on the given day row instead.
            return new Interval(creator, location, new ScheduleTask(dow, st.StartTime, st.EndTime) { IsUsed = st.IsUsed }, lInterval, field);
        }

        /// <summary>
        /// Перевод времени в положение интервала.
        /// </summary>
        public void TimeToCoord()
        {
            // X is the start time of day in pixels plus the row header width. Y is the day row
            // times the row height plus 8. With 100000 ms per pixel and a 117 header, 06:00
            // (21600000 ms) gives x = 216 + 117 = 333.
            position = new Point((int)Math.Round(st.StartTime.TimeOfDay.TotalMilliseconds / msecsPerPixel)+location.RowHeadersWidth, st.DOW * location.Rows[1].Height + 8);
            // Only times of day are compared, so the date parts of StartTime and EndTime do not
            // affect the width.
            TimeSpan duration = (st.EndTime.TimeOfDay - st.StartTime.TimeOfDay);
            dimensions = new Size((int)Math.Round(duration.TotalMilliseconds / msecsPerPixel), 10);
            // A zero or negative duration (end not after start) still leaves a 1-pixel label that
            // can be seen and grabbed.
            if (dimensions.Width < 1)
            {
                dimensions = new Size(1, 10);
            }
            iLabel.Location = position; iLabel.Size = dimensions;
        }

        private void iLabel_DoubleClick(object sender, EventArgs e)
        {
            EditInterval();
        }

        private void EditInterval()
        {
            // Subscribers are told first, before the modal dialog opens.
            OnIntervalChangeStarted(this);
            // Saved so the task can be reverted if the owning Schedule rejects the edited
            // interval.
            DateTime start = st.StartTime, end = st.EndTime;
            int dow = st.DOW;
            AddInterval ai = new AddInterval(st, creator); ai.StartPosition = FormStartPosition.CenterParent;
            if (ai.ShowDialog() == DialogResult.OK)
            {
                // The dialog's task replaces st before validation, because TryAddInterval reads it
                // through this instance.
                this.st = ai.scheduleTask;
                if (!creator.TryAddInterval(this, true))
                {
                    // On rejection the saved values are written back onto st; IntervalChanged is
                    // not raised and the label is not moved.
                    st.StartTime = start; st.EndTime = end; st.DOW = dow;
                    MessageBox.Show("Невозможно изменить интервал", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                OnIntervalChanged(this);
                // The label is repositioned only after subscribers have seen the accepted change.
                TimeToCoord();
            }
        }

        public void Dispose()
        {
            // The label is removed from the grid before it is disposed, so the grid no longer
            // holds a disposed control.
            tsmiDelete.Dispose(); cmsPopup.Dispose(); 
            if (location != null) location.Controls.Remove(iLabel);
            iLabel.Dispose();
        }

        private void tsmiDelete_MouseUp(object sender, MouseEventArgs e)
        {
            // Removal happens only after a Yes answer; the owning Schedule does the actual
            // deletion.
            if (MessageBox.Show(Resources.Messages.RemoveOneIntervalQuestion, Resources.Messages.IntervalRemoveConfirmation,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                creator.DeleteInterval(this);
        }

        private void iLabel_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            // Ends the drag, so MouseMove goes back to choosing the operation from the cursor
            // position.
            bMouseDown = false;
            // Puts the label back inside the time area if the drag left it past the row header or
            // the right edge of the field.
            if (iLabel.Left < location.RowHeadersWidth) iLabel.Left = location.RowHeadersWidth + 1;
            else if (iLabel.Left + iLabel.Width > field.Width) iLabel.Left = field.Width - iLabel.Width;

            // Picks the nearest row from the top edge, so the day follows the row where the label
            // was dropped. For example, Top 60 with a row height of 22 gives 56 / 22 ≈ 2.55, which
            // rounds to day 3. Exact halves round to even.
            int dow = (int)Decimal.Round(((decimal)iLabel.Top-4) / location.Rows[1].Height); st.DOW = dow;
            // The snapped top of the chosen row, using the same +8 offset as TimeToCoord.
            ysnap = dow * location.Rows[1].Height+8;
            if (iLabel.Top < 0) iLabel.Top = 8;
            else if (iLabel.Top + iLabel.Height +8> field.Height) iLabel.Top = field.Height - iLabel.Height -7;
            else iLabel.Top = ysnap;
            // Restores the idle colour and hides the time readout shown during the drag.
            iLabel.BackColor = Color.Red; lInterval.Visible = false;
            OnIntervalChanged(this);
        }
        public delegate void IntervalChangeStartedHandler(Interval sender);
        private IntervalChangeStartedHandler intervalChangeStarted;
        /// <summary>
        /// Each add accessor removes the handler before adding it, so subscribing the same handler
        /// twice leaves a single copy. The Synchronized accessors lock on this instance.
        /// </summary>
        public event IntervalChangeStartedHandler IntervalChangeStarted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { intervalChangeStarted -= value; intervalChangeStarted += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { intervalChangeStarted -= value; }
        }
        public delegate void IntervalChangedHandler(Interval sender);
        private IntervalChangedHandler intervalChanged;
        public event IntervalChangedHandler IntervalChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { intervalChanged -= value; intervalChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { intervalChanged -= value; }
        }
        public delegate void IntervalChangingHandler(Interval sender, Rectangle rect);
        private IntervalChangingHandler intervalChanging;
        public event IntervalChangingHandler IntervalChanging
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { intervalChanging -= value; intervalChanging += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { intervalChanging -= value; }
        }
        public delegate void IntervalCopyHandler(ScheduleTask sender);
        private IntervalCopyHandler intervalCopy;
        public event IntervalCopyHandler IntervalCopy
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { intervalCopy -= value; intervalCopy += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { intervalCopy -= value; }
        }
        private void OnIntervalChangeStarted(Interval sender)
        {
            if (intervalChangeStarted != null)
            {
                // A handler exception is swallowed, and any handlers after it in the chain are
                // then skipped.
                try { this.intervalChangeStarted(sender); }
                catch { }
            }
        }
        private void OnIntervalChanged(Interval sender)
        {
            if (intervalChanged != null)
            {
                try { this.intervalChanged(sender); }
                catch { }
            }
        }
        private void OnIntervalChanging(Interval sender, Rectangle rect)
        {
            if (intervalChanging != null)
            {
                try { this.intervalChanging(sender, rect); }
                catch { }
            }
        }
        private void OnIntervalCopy(ScheduleTask sender)
        {
            if (intervalCopy != null)
            {
                try { this.intervalCopy(sender); }
                catch { }
            }
        }
        /// <summary>
        /// Позиция курсора при нажатии кнопки мыши для перетаскивания интервала.
        /// </summary>
        private Point startPoint;
        /// <summary>
        /// Label location and size at MouseDown, restored by UndoIntervalChange.
        /// </summary>
        private Point startPosition;
        private Size startSize;
        /// <summary>
        /// Y coordinate of the row the label snaps to on MouseUp.
        /// </summary>
        int ysnap;

        private void iLabel_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            bMouseDown = true;
            // Stored in label coordinates. While moving, the label follows the cursor, so the
            // cursor's offset from this point stays the per-event shift and the point is never
            // updated.
            startPoint = new Point(e.X, e.Y);
            startPosition = iLabel.Location; startSize = new Size(iLabel.Width, iLabel.Height);
            lInterval.Text = (st.StartTime.ToString("HH:mm:ss")+" - "+st.EndTime.ToString("HH:mm:ss"));
            // Places the readout near the label, offset by the grid's position in its parent.
            lInterval.Top = iLabel.Top + location.Top + 15; lInterval.Left = iLabel.Left+location.Left+80;
            // Selected grid cells are cleared so they do not show under the label being dragged.
            lInterval.Visible = true; iLabel.BackColor = Color.SlateBlue; location.ClearSelection();
            OnIntervalChangeStarted(this);

        }

        private void iLabel_MouseMove(object sender, MouseEventArgs e)
        {
            // Without a pressed button, the cursor position picks the operation, which then stays
            // fixed for the whole drag. The two leftmost pixels stretch the left edge, the two
            // rightmost stretch the right edge, and anything else moves the label.
            if (!bMouseDown)
            {
                if (e.X <= 1)
                {
                    iLabel.Cursor = Cursors.SizeWE;
                    operation =-1;
                }
                else if (e.X >= (iLabel.Width - 2))
                {
                    iLabel.Cursor = Cursors.SizeWE;
                    operation = 1;
                }
                else
                {
                    iLabel.Cursor = Cursors.SizeAll;
                    operation = 0;
                }
            }
            else
            {
                if (startPoint.X != e.X || startPoint.Y != e.Y)
                {
                    int left = iLabel.Left; int width = iLabel.Width; int top = iLabel.Top;

                    // The cursor is taken in the coordinates of the grid's grandparent so the
                    // readout can follow it.
                    Point curPos = location.Parent.Parent.PointToClient(Cursor.Position);
                    // If the readout would run past the right edge of creator.Master, it is placed
                    // 70 pixels left of the cursor instead of 10 pixels right.
                    if (creator.Master.Width < curPos.X + 10 + lInterval.Width)
                        lInterval.Left = curPos.X - 70;
                    else lInterval.Left = curPos.X + 10;
                    lInterval.Top = curPos.Y + 20;
                    switch (operation)
                    {
                        case -1:
                            // The left edge moves by the cursor shift and the width changes by the
                            // opposite amount, so the right edge stays put.
                            left = iLabel.Left - (startPoint.X - e.X); width = width + (startPoint.X - e.X);
                            // The change is rejected if it would cross the row header or shrink
                            // the width below 1 pixel.
                            if (left > location.RowHeadersWidth && width >= 1) { iLabel.Left = left; iLabel.Width = width; }
                            CoordToTime(); break;
                        case 0:
                            // Both axes follow the cursor shift; the day is not set here and is
                            // only fixed on MouseUp.
                            left = iLabel.Left - (startPoint.X - e.X); top = iLabel.Top - (startPoint.Y - e.Y);
                            if (left > location.RowHeadersWidth && (left + width) < (field.Width - 1)) iLabel.Left = left;
                            else
                            {
                                // Instead of rejecting the move, the label is pinned one pixel
                                // inside the bound it crossed.
                                if (left <= location.RowHeadersWidth) iLabel.Left = location.RowHeadersWidth + 1;
                                if ((left + width) >= field.Width - 1) iLabel.Left = field.Width - iLabel.Width - 1;
                            }
                            // Vertical movement is kept between 1 and one pixel above the bottom
                            // of the field.
                            if (top > 0 && (top + iLabel.Height) < field.Height) iLabel.Top = top;
                            else
                            {
                                if (top <= 0) iLabel.Top = 1;
                                if (top + iLabel.Height >= field.Height) iLabel.Top = field.Height - iLabel.Height - 1;
                            }
                            CoordToTime(); break;
                        case 1:
                            // Because Right − Left equals Width, the new width is just e.X. For
                            // example, a 36-pixel label dragged to e.X = 40 becomes 40 pixels
                            // wide.
                            width = width + (e.X - (iLabel.Right - iLabel.Left));
                            // The right edge must stay left of field.Width − 1, and the width must
                            // be at least 1.
                            if ((left + width) < (field.Width - 1) && width >= 1) iLabel.Width = width;
                            CoordToTime(); break;
                        default: break;
                    }
                    Rectangle nRect = new Rectangle(iLabel.Location, iLabel.Size);
                    // Subscribers get the label's current bounds with 6 extra pixels of height.
                    nRect.Height += 6;
                    OnIntervalChanging(this, nRect);
                }
            }
        }

        public void UndoIntervalChange()
        {
            // Restores the geometry from the last MouseDown and recomputes the task times to
            // match.
            iLabel.Location = startPosition; iLabel.Size = startSize; CoordToTime();
        }
        /// <summary>
        /// Inverse of TimeToCoord: keeps the date part of StartTime and EndTime and replaces their
        /// time of day with values derived from the label's pixels.
        /// </summary>
        private void CoordToTime()
        {
            // RowHeadersWidth + 1 is where the clamps pin the left edge, so that position counts
            // as exactly midnight rather than one pixel's worth of time. Otherwise, Left 333 with
            // a 117 header and 100000 ms per pixel gives 216 × 100000 ms = 06:00:00.
            if (iLabel.Left == (location.RowHeadersWidth+1))
            {
                this.st.StartTime = this.st.StartTime.Subtract(this.st.StartTime.TimeOfDay);
            }
            else { st.StartTime = st.StartTime.Subtract(st.StartTime.TimeOfDay); st.StartTime = st.StartTime.AddMilliseconds((iLabel.Left - location.RowHeadersWidth) * msecsPerPixel); }
            // A right edge two pixels short of the grid width gives an end of 23:59 instead of a
            // pixel-based time.
            if (iLabel.Right == (location.Width-2))
            {
                this.st.EndTime = this.st.EndTime.Subtract(this.st.EndTime.TimeOfDay);
                this.st.EndTime = this.st.EndTime.AddHours(23);
                this.st.EndTime = this.st.EndTime.AddMinutes(59);
            }
            else
            {
                st.EndTime = st.EndTime.Subtract(st.EndTime.TimeOfDay);
                // The end time comes from the right edge measured from the row header, at the same
                // scale as the start.
                st.EndTime = st.EndTime.AddMilliseconds((iLabel.Left + iLabel.Width - location.RowHeadersWidth) * msecsPerPixel);
            }
            // The readout is refreshed after each recalculation.
            lInterval.Text = (st.StartTime.ToString("HH:mm:ss") + " - " + st.EndTime.ToString("HH:mm:ss"));
        }
        /// <summary>
        /// Shows or hides only the label; the task itself is unchanged.
        /// </summary>
        public bool Visible { get => iLabel.Visible; set { iLabel.Visible = value; } }
        /// <summary>
        /// Grid that hosts the label; its row header width, column widths and row height set the
        /// time-to-pixel mapping.
        /// </summary>
        private DataGridView location;
        /// <summary>
        /// Owning Schedule, which validates edits (TryAddInterval), performs deletion and supplies
        /// the Master width used to place the readout.
        /// </summary>
        private Schedule creator;
    }
}
