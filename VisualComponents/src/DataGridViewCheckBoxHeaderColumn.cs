/*
 * Adds a select-all check box to a grid column header. A real CheckBox control is parented to the
 * grid and kept centred over this column's header cell as the grid resizes, changes visibility or
 * changes this column's width. A header click sets every enabled cell of the column to one value,
 * while disabled cells are left alone and keep the header from showing checked. A running count of
 * checked cells, updated as rows are added, removed or edited, decides whether the header shows
 * checked. Every cell of the column is cast to DataGridViewDisableCheckBoxCell, and the handlers
 * rely on the header box raising MouseDown, then CheckedChanged, then Click.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Drawing;

namespace VisualComponents
{
    public class DataGridViewCheckBoxHeaderColumn : DataGridViewCheckBoxColumn
    {
        /// <summary>
        /// Number of checked cells in the column, kept up to date by the row and cell handlers
        /// rather than counted on each read.
        /// </summary>
        public int CheckedCount
        {
            get { return checkedCount; }
        }
        private CheckBox chkBx = new CheckBox();
        private object syncObj = new object();
        /// <summary>
        /// Grid whose events are currently subscribed, kept so they can be detached when the column
        /// moves to another grid or is removed.
        /// </summary>
        private DataGridView attachedGrid;

        /// <summary>
        /// True while chkBx_Click writes cell values, so CellValueChanged only updates the count
        /// and does not reset the header state partway through the loop.
        /// </summary>
        private bool isChecking;
        /// <summary>
        /// Target value for the cells, chosen as the opposite of the header's state before the
        /// click.
        /// </summary>
        private bool tempChecked;
        /// <summary>
        /// Set on mouse down when any cell in the column is disabled; while it is set the header
        /// box is kept from becoming checked. It is cleared at the start of each click.
        /// </summary>
        private bool isFalseNeed;

        private int checkedCount = 0;
        private bool isGradientPaint;
        public bool IsGradientPaint
        {
            get { return isGradientPaint; }
            set
            {
                // The new value is pushed to this column's cell in every existing row, so those
                // rows match rows added later, which get the flag in RowsAdded.
                if (isGradientPaint != value)
                {
                    try
                    {
                        isGradientPaint = value;
                        if (DataGridView != null)
                        {
                            foreach (DataGridViewRow rw in DataGridView.Rows)
                            {
                                ((DataGridViewDisableCheckBoxCell)rw.Cells[Index]).IsGradientPaint = isGradientPaint;
                            }
                        }
                    }
                    catch (Exception)
                    { }
                }
            }
        }
        public delegate void EventHeaderCheckedChanged(bool checkedState);
        protected EventHeaderCheckedChanged headerCheckedChanged;
        public event EventHeaderCheckedChanged HeaderCheckedChanged
        {
            // Synchronized locks the instance for add and remove. Removing before adding means a
            // handler subscribed twice is still called only once.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                headerCheckedChanged -= value;
                headerCheckedChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                headerCheckedChanged -= value;
            }
        }

        /// <summary>
        /// Handlers get the value written to the cells, even when the header box itself was
        /// reverted to unchecked.
        /// </summary>
        protected virtual void OnHeaderCheckedChanged(bool check)
        {
            if (headerCheckedChanged != null)
                headerCheckedChanged(check);
        }

        public bool IsCheckBoxVisible
        {
            get { return chkBx.Visible; }
            set { chkBx.Visible = value; }
        }

        protected EventHandler headerCheckedChangeStarted;
        public event EventHandler HeaderCheckedChangeStarted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Same duplicate-free subscription as HeaderCheckedChanged.
                headerCheckedChangeStarted -= value;
                headerCheckedChangeStarted += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                headerCheckedChangeStarted -= value;
            }
        }

        /// <summary>
        /// Raised before any cell is changed, so listeners can prepare for the burst of
        /// CellValueChanged events that follows.
        /// </summary>
        protected virtual void OnHeaderCheckedChangeStarted()
        {
            if (headerCheckedChangeStarted != null)
                headerCheckedChangeStarted(this, EventArgs.Empty);
        }
        public bool Checked
        {
            get { return chkBx.Checked; }
            set { chkBx.Checked = value; }
        }

        /// <summary>
        /// base(false) makes the column two-state. The template makes new rows use the disableable
        /// cell, and the bool values match the cell's Checked test against TrueValue.
        /// </summary>
        public DataGridViewCheckBoxHeaderColumn()
            : base(false)
        {
            CellTemplate = new DataGridViewDisableCheckBoxCell();
            ReadOnly = false;
            ValueType = typeof(bool);
            FalseValue = false;
            TrueValue = true;
        }

        protected override void OnDataGridViewChanged()
        {
            try
            {
                base.OnDataGridViewChanged();
                // Handlers are detached from the previous grid before attaching to the new one, so
                // the column neither reacts to the old grid nor subscribes twice.
                if (attachedGrid != null)
                {
                    chkBx.MouseDown -= new MouseEventHandler(chkBx_MouseDown);
                    chkBx.Click -= new EventHandler(chkBx_Click);
                    chkBx.CheckedChanged -= new EventHandler(chkBx_CheckedChanged);
                    attachedGrid.ColumnWidthChanged -= new DataGridViewColumnEventHandler(DataGridView_ColumnWidthChanged);
                    attachedGrid.VisibleChanged -= new EventHandler(DataGridView_VisibleChanged);
                    attachedGrid.SizeChanged -= new EventHandler(DataGridView_SizeChanged);
                    attachedGrid.CellValueChanged -= new DataGridViewCellEventHandler(DataGridView_CellValueChanged);
                    attachedGrid.RowsAdded -= new DataGridViewRowsAddedEventHandler(DataGridView_RowsAdded);
                    attachedGrid.RowsRemoved -= new DataGridViewRowsRemovedEventHandler(DataGridView_RowsRemoved);
                }
                attachedGrid = DataGridView;
                if (DataGridView != null)
                {
                    chkBx.Parent = DataGridView;
                    chkBx.AutoSize = false;
                    chkBx.Width = 14;
                    chkBx.Height = 14;
                    // The box stays disabled until RowsAdded enables it, so it can't be clicked
                    // before any row exists.
                    chkBx.Enabled = false;
                    // Shown only while the grid shows column headers.
                    chkBx.Visible = DataGridView.ColumnHeadersVisible;
                    // Centres the box in the header. A 60 px column gives (60 - 14) / 2 = 23 px
                    // from the column's left edge. A 23 px header gives 1 + (23 - 14) / 2 = 5 px from the top.
                    chkBx.Location = new Point(DataGridView.GetColumnDisplayRectangle(Index, false).Left + (Width - chkBx.Width) / 2,
                        HeaderCell.ContentBounds.Location.Y + 1 + (DataGridView.ColumnHeadersHeight - chkBx.Height) / 2);
                    chkBx.MouseDown += new MouseEventHandler(chkBx_MouseDown);
                    chkBx.Click += new EventHandler(chkBx_Click);
                    chkBx.CheckedChanged += new EventHandler(chkBx_CheckedChanged);
                    DataGridView.ColumnWidthChanged += new DataGridViewColumnEventHandler(DataGridView_ColumnWidthChanged);
                    DataGridView.VisibleChanged += new EventHandler(DataGridView_VisibleChanged);
                    DataGridView.SizeChanged += new EventHandler(DataGridView_SizeChanged);
                    DataGridView.CellValueChanged += new DataGridViewCellEventHandler(DataGridView_CellValueChanged);
                    DataGridView.RowsAdded += new DataGridViewRowsAddedEventHandler(DataGridView_RowsAdded);
                    DataGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(DataGridView_RowsRemoved);
                }
            }
            catch (Exception e)
            { }
        }

        public void InvokeClick()
        {
            try
            {
                // No mouse press happens here, so tempChecked is set here; isFalseNeed keeps the
                // value left by the last click.
                tempChecked = !chkBx.Checked;
                // Flipping Checked raises chkBx_CheckedChanged, which unchecks the box again if
                // the last mouse press found a disabled cell. The click handler then applies
                // tempChecked to the cells.
                chkBx.Checked = !chkBx.Checked;
                chkBx_Click(null, new EventArgs());
            }
            catch (Exception)
            {
            }
        }

        #region UIEvnts
        private void chkBx_CheckedChanged(object sender, EventArgs e)
        {
            // When a disabled cell exists, the header can't claim that every row is checked, so a
            // change to checked is undone. The nested CheckedChanged then sees false and stops.
            if (isFalseNeed && chkBx.Checked)
            {
                chkBx.Checked = !chkBx.Checked;
            }
        }

        private void chkBx_MouseDown(object sender, MouseEventArgs e)
        {
            // MouseDown comes before the toggle, so this is the state the click is about to
            // produce.
            tempChecked = !chkBx.Checked;
            if (DataGridView != null)
            {
                // Stops at the first disabled cell. isFalseNeed is only set here, so the click
                // handler is what resets it.
                foreach (DataGridViewRow rw in DataGridView.Rows)
                {
                    if (!((DataGridViewDisableCheckBoxCell)rw.Cells[Index]).Enabled)
                    {
                        isFalseNeed = true;
                        break;
                    }
                }
            }
        }

        private void chkBx_Click(object sender, EventArgs e)
        {
            // CheckBox raises CheckedChanged from its click before the Click event, so the revert
            // has already run. Clearing the flag here keeps later programmatic changes to Checked
            // from being undone.
            isFalseNeed = false;
            try
            {
                bool allEnabled = true;
                OnHeaderCheckedChangeStarted();
                isChecking = true;
                // Only enabled cells receive tempChecked. Each write raises CellValueChanged,
                // which updates checkedCount while isChecking holds the header steady.
                foreach (DataGridViewRow rw in DataGridView.Rows)
                {
                    if (((DataGridViewDisableCheckBoxCell)rw.Cells[Index]).Enabled)
                    {
                        ((DataGridViewDisableCheckBoxCell)rw.Cells[Index]).Checked = tempChecked;
                    }
                    else
                    {
                        allEnabled = false;
                    }
                }
                isChecking = false;
                // The header is set checked only when every cell took the value true. With a
                // disabled row it stays unchecked, and for false it keeps the unchecked state from
                // the toggle.
                if (allEnabled && tempChecked)
                {
                    chkBx.Checked = true;
                }
                OnHeaderCheckedChanged(tempChecked);
            }
            catch (Exception)
            { }
        }

        private void DataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            if (DataGridView != null)
            {
                // Example: two rows added at index 3 visit rows 3 and 4, and each one that is
                // already checked raises the count.
                for (int i = e.RowIndex; i < e.RowIndex + e.RowCount; i++)
                {
                    DataGridViewDisableCheckBoxCell cell = (DataGridViewDisableCheckBoxCell)DataGridView.Rows[i].Cells[Index];
                    cell.IsGradientPaint = isGradientPaint;
                    if (cell.Checked) System.Threading.Interlocked.Increment(ref checkedCount);
                }
                // Example: 4 rows with a count of 4 check the header, and 4 rows with a count of 3
                // uncheck it. Setting Checked goes through chkBx_CheckedChanged, which still
                // reverts a checked state while isFalseNeed is set.
                Checked = DataGridView.Rows.Count == checkedCount;
                chkBx.Enabled = true;
            }
        }

        private void DataGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            if (DataGridView != null)
            {
                // Removed rows' values are no longer readable, so the count is rebuilt from the
                // remaining rows instead of being decremented.
                int count = 0;
                int countRows = DataGridView.Rows.Count;
                // With no rows left the header is unchecked and the count becomes 0.
                if (countRows > 0)
                {
                    chkBx.Enabled = countRows > 0;
                    for (int i = 0;i<countRows;i++)
                    {
                        if (((DataGridViewDisableCheckBoxCell)DataGridView.Rows[i].Cells[Index]).Checked)
                            count++;
                    }
                }
                else chkBx.Checked = false;

                System.Threading.Interlocked.Exchange(ref checkedCount, count);
            }
        }

        private void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Header cell events carry RowIndex -1 and are skipped.
            if (e.ColumnIndex == Index && e.RowIndex != -1)
            {
                if (((DataGridViewDisableCheckBoxCell)DataGridView.Rows[e.RowIndex].Cells[Index]).Checked)
                {
                    System.Threading.Interlocked.Increment(ref checkedCount);
                }
                else
                {
                    // The count never goes below zero, even if an unchecked value arrives for a
                    // cell that was never counted.
                    if (checkedCount > 0)
                        System.Threading.Interlocked.Decrement(ref checkedCount);
                }
                // During a header click the header state is set once, by chkBx_Click, instead of
                // after each cell.
                if (!isChecking)
                    Checked = DataGridView.Rows.Count == checkedCount;
            }
        }

        private void DataGridView_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                // Nothing moves while the column is hidden.
                if (Visible)
                {
                    // When the column is on screen the box is centred from the column's displayed
                    // left edge. Otherwise it is centred within one column width from the grid's
                    // left edge, plus 2 px; for a 60 px column that gives (60 - 14) / 2 + 2 = 25.
                    if (Displayed)
                    {
                        Rectangle cellRct = DataGridView.GetColumnDisplayRectangle(Index, false);
                        chkBx.Location = new Point(cellRct.Left + (Width - chkBx.Width) / 2, HeaderCell.ContentBounds.Location.Y + 1 + (DataGridView.ColumnHeadersHeight - chkBx.Height) / 2);
                    }
                    else
                    {
                        chkBx.Location = new Point((Width - chkBx.Width) / 2 + 2, HeaderCell.ContentBounds.Location.Y + 1 + (DataGridView.ColumnHeadersHeight - chkBx.Height) / 2);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Only width changes of this column move the box.
            if (e.Column.Index == Index)
            {
                DataGridView_SizeChanged(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reuses the size handler, so the box is repositioned whenever the grid's visibility
        /// changes.
        /// </summary>
        private void DataGridView_VisibleChanged(object sender, EventArgs e)
        {
            DataGridView_SizeChanged(sender, e);
        }
        #endregion UIEvnts
    }
}
