/*
 * Shows several file paths inside one DataGridView cell as an expandable list with a tree glyph,
 * per-file delete buttons, shortened names and delayed tooltips. When attached to a grid, the
 * outer cell subscribes to the grid's mouse, column-width and value events, turns them into calls
 * on the nested CellItem, and keeps row height, fonts and short names in step with the grid.
 * CellItem owns the FileFT entries and their layout, and its adds keep at most one template and
 * four firmware files. It reports back through events that the cell turns into row heights,
 * CellValueChanged notifications and its own public events.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;

namespace VisualComponents
{

    public class DataGridViewFileControlCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// Raised with the cell's current RowIndex and the requested state each time CellItem
        /// reports an expand or collapse request, including requests that leave the state
        /// unchanged.
        /// </summary>
        public delegate void ExpandedStateChangedHandler(int rowIndex, bool expandState);
        public event ExpandedStateChangedHandler ExpandedStateChanged;

        private DataGridViewFileEventHandler fileDeletion;
        /// <summary>
        /// Removing before adding means a handler added twice is still called only once per
        /// deletion; both accessors lock on this cell instance through the Synchronized attribute.
        /// </summary>
        public event DataGridViewFileEventHandler FileDeletion
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                fileDeletion -= value;
                fileDeletion += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                fileDeletion -= value;
            }
        }
        /// <summary>
        /// Raises FileDeletion with this cell as sender; reached when CellItem deletes a file with
        /// events enabled.
        /// </summary>
        protected void  OnFileDeletion(DataGridViewFileEventArgs e)
        {
            if (fileDeletion != null)
                fileDeletion(this, e);
        }

        /// <summary>
        /// Holds the files and their pixel layout for this cell; the cell's public file operations
        /// forward to it.
        /// </summary>
        public CellItem cellItem;
        /// <summary>
        /// The bold font draws the names when column 0 of this row is checked, the regular one
        /// otherwise; both are built from the grid font on attachment and disposed by
        /// ReleaseResources.
        /// </summary>
        private Font boldFont;
        private Font regularFont;
        private Font currentFont;

        /// <summary>
        /// True while column 0 of this row is checked; it also lets GetShortName use the full text
        /// width instead of 20 pixels less.
        /// </summary>
        private bool isChecked;
        private ToolTip toolTip;
        /// <summary>
        /// The owner grid cast to DataGridViewFilesControl, or null for any other grid, in which
        /// case double-clicks on file names raise nothing.
        /// </summary>
        private DataGridViewFilesControl dataGridViewCustom;
        /// <summary>
        /// Position, text and refresh flag are written by CellMouseMove and read by the timer tick,
        /// so a tooltip appears only after the mouse pauses; the flag makes each new text be shown
        /// or hidden once.
        /// </summary>
        private Point toolTipPos;
        private Timer toolTipTimer;
        private string toolTipText = "";
        private bool isRefreshToolTip;
        /// <summary>
        /// Grid this cell is subscribed to, kept so OnDataGridViewChanged can unsubscribe from
        /// exactly that grid when the cell moves or is removed.
        /// </summary>
        private DataGridView ownerGrid;

        public override object DefaultNewRowValue
        {
            get
            {
                return base.DefaultNewRowValue;
            }
        }
        public override Type ValueType
        {
            get
            {
                return base.ValueType;
            }
        }
        public override Type FormattedValueType
        {
            get
            {
                return base.FormattedValueType;
            }
        }
        public int MinWidth
        {
            get
            {
                return 50;
            }
        }
        public int TextBoxWidth
        {
            get
            {
                return cellItem.TextWidth;
            }
        }
        public bool IsExpanded
        {
            get
            {
                return cellItem.IsExpanded;
            }
        }

        /// <summary>
        /// Returns a fresh list of full names on each read, so editing the returned list does not
        /// change the cell.
        /// </summary>
        public List<string> Files
        {
            get
            {
                return cellItem.FirmwareTemplateFiles;
            }
        }

        /// <summary>
        /// Glyph bounds relative to the cell's top-left corner, matching the cell-relative mouse
        /// locations in DataGridViewCellMouseEventArgs; CellItem.glyphRectangle itself is in grid
        /// coordinates, offset by the same (2, 5).
        /// </summary>
        private Rectangle glyphRectangleLocal
        {
            get
            {
                return new Rectangle(new Point(2, 5), cellItem.glyphRectangle.Size);
            }
        }
        
        // Constructor
        public DataGridViewFileControlCell()
        {
            // Wires CellItem's notifications to this cell. RowIndex is -1 while the cell has no
            // row, so the copy made here is refreshed later in AdjustCellBorderStyle.
            cellItem = new CellItem();
            cellItem.FileDeletionCell += new CellItem.FileDeleteCellHandler(cellItem_FileDeletionCell); 
            cellItem.RowIndex = RowIndex;
            cellItem.HeightChanged += cellItem_HeightChanged;
            cellItem.ExpandedStateChanged += cellItem_ExpandedStateChanged;
            cellItem.DrawNeeded += cellItem_DrawNeeded;
        }

        /// <summary>
        /// Forwards the change with this cell's row, then clears the remembered tooltip text so the
        /// next mouse move reschedules a tooltip for the new layout.
        /// </summary>
        private void cellItem_ExpandedStateChanged(bool isExpanded)
        {
            if (ExpandedStateChanged != null)
                ExpandedStateChanged(RowIndex, isExpanded);
            toolTipText = "";                         
        }

        private void cellItem_FileDeletionCell(object sender, DataGridViewFileEventArgs e)
        {
            OnFileDeletion( e);
        }

        /// <summary>
        /// Shortens a too-wide path to start + "..." + "\" + file name. Example:
        /// "C:\dir\sub\file.bin" loses its last segment and three more characters, giving
        /// "C:\dir\s...\file.bin". The loop then drops prefix characters one at a time down to
        /// three, then leading file-name characters down to five, stopping as soon as the text
        /// fits. On any exception the name built so far is returned.
        /// </summary>
        private string GetShortName(string name)
        {
            string shortName = name;
            try
            {
                // An empty name or a cell outside a grid is returned unchanged. The allowance is
                // TextWidth when checked and 20 pixels less otherwise, e.g. a 200-pixel column
                // gives 200 - 15 - 12 - 10 = 163, so 143 unchecked.
                if (shortName.Length > 0 && DataGridView != null)
                {
                    using (Graphics gr = DataGridView.CreateGraphics())
                   
                    if (MeasureTextWidth(gr, shortName, regularFont, DataGridView.RowTemplate.Height, TextFormatFlags.Default) > (isChecked ? cellItem.TextWidth : cellItem.TextWidth - 20))
                    {
                        // Empty segments are dropped, so doubled or trailing backslashes do not
                        // yield an empty file-name segment.
                        String[] shortNames = shortName.Split(new string[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
                        // Only paths with at least two segments are shortened; a name without a
                        // backslash is returned as is even when too wide.
                        if (shortNames.Length > 1 && shortName.Length > 3)
                        {
                            shortName = shortName.Replace(shortNames[shortNames.Length - 1], "");
                            string prefix = shortName.Length > 3 ? shortName.Substring(0, shortName.Length - 3) : shortName;
                            shortName = prefix + "..." + "\\" + shortNames[shortNames.Length - 1];
                            // The loop measures with the bold font when checked, as drawing does,
                            // while the first test above used the regular font.
                            while (MeasureTextWidth(gr, shortName, isChecked ? boldFont : regularFont, DataGridView.RowTemplate.Height, TextFormatFlags.Default) > (isChecked ? cellItem.TextWidth : cellItem.TextWidth - 20))
                            {

                                if (prefix.Length > 3)
                                    prefix = prefix.Substring(0, prefix.Length - 1);
                                else
                                {
                                    if (shortNames[shortNames.Length - 1].Length > 5)
                                        shortNames[shortNames.Length - 1] = shortNames[shortNames.Length - 1].Substring(1);
                                    else
                                        break;
                                }
                                shortName = prefix + "..." + "\\" + shortNames[shortNames.Length - 1];
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
            return shortName;
        }
        /// <summary>
        /// Applies CellItem's new height to the grid row, marshalling to the grid's thread with
        /// Invoke when raised from another thread. Exceptions, such as from a RowIndex of -1 before
        /// the cell has a row, are swallowed, so the row just keeps its height.
        /// </summary>
        private void cellItem_HeightChanged(int height)
        {
            try
            {
                if (DataGridView != null && !DataGridView.IsDisposed)
                {
                    if (DataGridView.InvokeRequired)
                        DataGridView.Invoke(new RefreshGridHeightInvokeHandler(SetGridHeightInvokeMethod), new object[] { height });
                    else
                        DataGridView.Rows[RowIndex].Height = height;                      
                }

            }
            catch (Exception) { };
        }
        /// <summary>
        /// Target of the Invoke above; it runs on the grid's thread.
        /// </summary>
        private delegate void RefreshGridHeightInvokeHandler(int height);
        private void SetGridHeightInvokeMethod(int height)
        {
            DataGridView.Rows[RowIndex].Height = height;                       
        }

        private void cellItem_FileDeleted(object sender, DataGridViewFileEventArgs e)
        {
            OnFileDeletion(e);
        }

        /// <summary>
        /// A double-click on the glyph toggles like a single click. On a file name it asks the
        /// owning DataGridViewFilesControl to raise its file double-click with the file's index,
        /// template flag and the file count. Header rows and other cells are ignored, since every
        /// attached cell receives this grid event.
        /// </summary>
        private void DataGridView_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex != -1 && e.Button == MouseButtons.Left && e.ColumnIndex == ColumnIndex && e.RowIndex == RowIndex)
            {
                Rectangle glyphRectangle = glyphRectangleLocal;
                if (glyphRectangle.Contains(e.Location))
                {
                    cellItem.Toggle();
                }
                else
                {                       
                    // GetFileAtPoint hit-tests cell-relative rows, so e.Location is used without
                    // conversion.
                    CellItem.FileFT file = cellItem.GetFileAtPoint(e.Location);
                    
                    if (file != null && dataGridViewCustom != null)
                        dataGridViewCustom.OnFileDoubleClick(this, new DataGridViewFileEventArgs(file.Index, file.IsTemplate, cellItem.Count));
                }
            }
        }
        /// <summary>
        /// Every attached cell receives this grid event, so only clicks on this cell's own row and
        /// column are handled.
        /// </summary>
        private void DataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && e.ColumnIndex == ColumnIndex && e.RowIndex == RowIndex)
            {
                Rectangle glyphRectangle = glyphRectangleLocal;
                if (glyphRectangle.Contains(e.Location))
                {
                    cellItem.Toggle();
                    // Returning keeps a glyph click from also being tested against the delete
                    // buttons.
                    return;
                }
                    
                // DeleteFile hit-tests the delete buttons and removes the file, raising
                // FileDeletion; the tooltip is hidden and cleared because it may still show the
                // delete hint for the removed row.
                if (cellItem.DeleteFile(e.Location))
                {
                    toolTip.Hide(DataGridView.Parent);
                    toolTip.RemoveAll();
                }                    
            }
        }
        /// <summary>
        /// Keeps CellItem's width equal to the column width and re-shortens every name for the new
        /// text width.
        /// </summary>
        private void DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (e.Column.Index == ColumnIndex)
            {
                cellItem.Width = e.Column.Width;
                foreach (var file in cellItem.Files)
                    file.ShortName = GetShortName(file.FullName);
            }
        }

        // Text appears when mouse hover cell
        private void dataGridViewCustom_CellMouseHover(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex == RowIndex &&  e.ColumnIndex == ColumnIndex)
            {
                string str = cellItem.GetToolTip(e.Location);
                string currentToolTip = toolTip.GetToolTip(DataGridView);
                if (str != "" && currentToolTip != str)
                {
                    Point location = DataGridView.GetCellDisplayRectangle(ColumnIndex, RowIndex, true).Location;
                    location.Offset(e.Location);
                    toolTip.SetToolTip(DataGridView, str);
                    toolTip.Active = true;
                    toolTip.Show(str, DataGridView, location, 1000);
                }
                else
                    toolTip.Active = false;
            }
        }
        /// <summary>
        /// Stores the text under the mouse and a position for it, then restarts the timer; nothing
        /// is rescheduled while the text under the mouse stays the same.
        /// </summary>
        private void DataGridView_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex == RowIndex && e.RowIndex != -1 && e.ColumnIndex == ColumnIndex)
            {
                string str = cellItem.GetToolTip(e.Location);
                if (toolTipText != str)
                {                   
                    toolTipPos = DataGridView.GetCellDisplayRectangle(ColumnIndex, RowIndex, true).Location;
                    toolTipPos.Offset(e.Location);
                    // The position is the cell's display location plus the mouse offset plus the
                    // grid's Location, i.e. in the parent's coordinates, because the tick shows
                    // the tooltip on DataGridView.Parent; it is placed 20 pixels lower.
                    toolTipPos.Offset(DataGridView.Location);
                    toolTipPos.Y += 20;
                    lock (toolTipText)
                    {
                        toolTipText = str;
                        isRefreshToolTip = true;
                    }
                    toolTipTimer.Interval = 500;// mouse stands on row for while, this prevent showing the tooltip during fast mouse moves
                    toolTipTimer.Start();
                }
            }
        }
        /// <summary>
        /// Stops the timer so each pause is handled once and restores the 1000 ms interval. It
        /// shows the stored text under the grid's parent for 10 seconds, or hides and clears the
        /// tooltip when the stored text is empty. Clearing the flag makes a tick without a new move
        /// do nothing.
        /// </summary>
        private void toolTipTimer_Tick(object sender, EventArgs e)
        {
            if (DataGridView == null)
                return;

            toolTipTimer.Stop();
            toolTipTimer.Interval = 1000;
            lock (toolTipText)
            {
                if (isRefreshToolTip)
                {
                    if (toolTipText == "")
                    {
                        toolTip.Hide(DataGridView.Parent);
                        toolTip.RemoveAll();
                    }
                    else
                    {
                        toolTip.Show(toolTipText, DataGridView.Parent, toolTipPos, 10000);
                    }
                }
                isRefreshToolTip = false;
            }
        }

        /// <summary>
        /// Reacts only to column 0 of this row, treating it as a checkbox; checked rows draw in
        /// bold and get the wider name allowance, so short names are recomputed.
        /// </summary>
        private void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex == RowIndex && e.ColumnIndex == 0)
            {
                object checkValue = DataGridView.Rows[e.RowIndex].Cells[0].Value;
                // A CheckState must equal Checked; otherwise only a boolean true counts, and null
                // or any other type counts as unchecked.
                if (checkValue is CheckState ? (CheckState)checkValue == CheckState.Checked : checkValue is bool && (bool)checkValue)
                {                    
                        isChecked = true;
                        currentFont = boldFont;
                }
                else
                {
                    isChecked = false;
                    currentFont = regularFont;
                }
                //Recalculates short names for long file names
                foreach (var file in cellItem.Files)
                    file.ShortName = GetShortName(file.FullName);
            }
        }
        /// <summary>
        /// Turns CellItem's redraw request into a CellValueChanged notification for this cell
        /// through the grid, skipped while the grid is missing or being disposed.
        /// </summary>
        private void cellItem_DrawNeeded()
        {
            if (DataGridView != null && !DataGridView.Disposing && !DataGridView.IsDisposed)
                RaiseCellValueChanged(new DataGridViewCellEventArgs(ColumnIndex, RowIndex));
        }


        /// <summary>
        /// Paints only when called for this cell's own row. The base text box painting comes first,
        /// then the file list on top at the cell's location, using the font chosen from the
        /// checkbox and the style's fore color. When the clip area misses the cell, the clip area
        /// is filled with the cell style's back color instead.
        /// </summary>
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            if (rowIndex == RowIndex)
            {
                base.Paint(graphics, clipBounds, cellBounds,
                          rowIndex, cellState, value, formattedValue,
                          errorText, cellStyle, advancedBorderStyle,
                          paintParts);
                if (clipBounds.IntersectsWith(cellBounds))
                    cellItem.Draw(graphics, cellBounds.Location, currentFont, cellStyle.ForeColor);
                else
                    using (SolidBrush brush = new SolidBrush(Style.BackColor))
                        graphics.FillRectangle(brush, clipBounds);
            }
        }

        // Handlers of  DataGridView of owner DataGridView
        protected override void OnDataGridViewChanged()
        {
            base.OnDataGridViewChanged();
            // Fonts, handlers, tooltip and timer are created each time the cell joins a grid.
            // Handlers, fonts, tooltip and timer of any earlier grid are released first.
            if (ownerGrid != null)
            {
                ownerGrid.ColumnWidthChanged -= DataGridView_ColumnWidthChanged;
                ownerGrid.CellMouseClick -= DataGridView_CellMouseClick;
                ownerGrid.CellMouseDoubleClick -= DataGridView_CellMouseDoubleClick;
                ownerGrid.CellValueChanged -= DataGridView_CellValueChanged;
                ownerGrid.CellMouseMove -= DataGridView_CellMouseMove;
                ownerGrid.CellMouseLeave -= DataGridView_CellMouseLeave;
                ownerGrid.CellMouseEnter -= DataGridView_CellMouseEnter;
                ReleaseResources();
            }
            // Remembered before subscribing so the next change unsubscribes this same grid.
            ownerGrid = DataGridView;
            if (DataGridView != null)
            {
                boldFont = new System.Drawing.Font(DataGridView.Font, FontStyle.Bold);
                regularFont = new System.Drawing.Font(DataGridView.Font, FontStyle.Regular);
                currentFont = regularFont;
                // Each file row takes the grid's template row height, replacing CellItem's
                // 22-pixel default.
                cellItem.FilesHeight = DataGridView.RowTemplate.Height;
                DataGridView.ColumnWidthChanged += DataGridView_ColumnWidthChanged;
                DataGridView.CellMouseClick += DataGridView_CellMouseClick;
                DataGridView.CellMouseDoubleClick += DataGridView_CellMouseDoubleClick;
                DataGridView.CellValueChanged += DataGridView_CellValueChanged;

                // Null when the grid is not a DataGridViewFilesControl.
                dataGridViewCustom = DataGridView as DataGridViewFilesControl;  ;
                DataGridView.CellMouseMove += DataGridView_CellMouseMove;

                DataGridView.CellMouseLeave += DataGridView_CellMouseLeave;
                DataGridView.CellMouseEnter += DataGridView_CellMouseEnter;
                //Enabling tooltips during file list change, after deleting or adding file  
                toolTip = new ToolTip();
                toolTip.ShowAlways = true;
                toolTipTimer = new System.Windows.Forms.Timer();
                toolTipTimer.Interval = 1000;
                toolTipTimer.Tick += toolTipTimer_Tick;
            }
        }

        /// <summary>
        /// Entering this cell enables the tooltip timer and turns on the delete buttons, which
        /// requests a redraw.
        /// </summary>
        private void DataGridView_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex == RowIndex && e.ColumnIndex == ColumnIndex)
            {
                toolTipTimer.Enabled = true;
                cellItem.IsDrawDeleteButtonNeed = true;
            }
        }
        /// <summary>
        /// Leaving disables the timer, hides any tooltip, clears the remembered text so re-entering
        /// reschedules it, and turns the delete buttons off.
        /// </summary>
        private void DataGridView_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex == RowIndex && e.ColumnIndex == ColumnIndex)
            {
                toolTipTimer.Enabled = false;
                if (DataGridView != null)
                    toolTip.Hide(DataGridView.Parent);
                toolTipText = "";
                cellItem.IsDrawDeleteButtonNeed = false;
            }
        }
        /// <summary>
        /// Runs whenever the grid asks for this cell's border style and uses that moment to refresh
        /// CellItem's width and row index from the current column and row. It reads
        /// DataGridView.Columns, so the cell must be in a grid.
        /// </summary>
        public override DataGridViewAdvancedBorderStyle AdjustCellBorderStyle(DataGridViewAdvancedBorderStyle dataGridViewAdvancedBorderStyleInput, DataGridViewAdvancedBorderStyle dataGridViewAdvancedBorderStylePlaceholder, bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded, bool isFirstDisplayedColumn, bool isFirstDisplayedRow)
        {
            cellItem.Width = DataGridView.Columns[ColumnIndex].Width;
            cellItem.RowIndex = RowIndex;        
            return base.AdjustCellBorderStyle(dataGridViewAdvancedBorderStyleInput, dataGridViewAdvancedBorderStylePlaceholder, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow);
        }
        
        protected override bool SetValue(int rowIndex, object value)
        {                      
            return base.SetValue(rowIndex, value);
        }
        /// <summary>
        /// Disposes the timer, tooltip and both fonts. The fields keep their references, so it is
        /// called only just before they are replaced in OnDataGridViewChanged or when the cell is
        /// disposed.
        /// </summary>
        private void ReleaseResources()
        {
            if (toolTipTimer != null)
                toolTipTimer.Dispose();
            if (toolTip != null)
                toolTip.Dispose();
            if (boldFont != null)
                boldFont.Dispose();
            if (regularFont != null)
                regularFont.Dispose();
        }
        /// <summary>
        /// CellItem is disposed whether or not disposing is true; it clears its files without
        /// raising FileDeletion and disposes the delete image.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                ReleaseResources();
            cellItem.Dispose();
            base.Dispose(disposing);
        }

        public override object Clone()
        {
            return (DataGridViewFileControlCell)base.Clone();
        }

        /// <summary>
        /// Adds one or more '|'-separated paths, e.g. "a.hex|b.bst" gives two AddFile calls. When
        /// isTemplate is false the current files are cleared first without raising FileDeletion, so
        /// the list is replaced. When it is true the paths join the current list. The width is
        /// copied from the column first so GetShortName measures against it. An empty string
        /// changes nothing.
        /// </summary>
        public void AssignFile(string fullName, bool isTemplate, bool expand)
        {
            if (fullName != "")
            {
                cellItem.Width = DataGridView.Columns[ColumnIndex].Width;
                string[] files = fullName.Split(new char[] { '|' });
               
                if (!isTemplate)
                    ClearFiles(false);
                foreach (string file in files)
                    cellItem.AddFile(file, GetShortName( file), expand);
            }
        }
        
        public void AssignFile(string fullName, bool isTemplate)
        {
            AssignFile(fullName, isTemplate, true);
        }
        /// <summary>
        /// Overwrites the names of the entry at position, which must already exist, and requests
        /// expansion.
        /// </summary>
        public void AssignFile(string fullName, int position)
        {
            if (fullName != "")
            {
                cellItem.AddFile(fullName,GetShortName( fullName), position);
            }
        }
        public void ClearFiles()
        {
            cellItem.ClearAll();
        }
         public void ClearFiles  (bool sendEvent)
        {
            cellItem.ClearAll(sendEvent);
        }
        /// <summary>
        /// Same fresh list of full names as Files.
        /// </summary>
        public List<string> GetFiles()
        {
            return cellItem.FirmwareTemplateFiles;
        }
        public void ExpandCollapse(bool state)
        {
           cellItem.ExpandCollapse(state);
        }
      
        /// <summary>
        /// Model and renderer for one cell's files, keeping the FileFT list, the expanded state and
        /// the pixel layout, and notifying the owning cell through events. FileFT.TextRectangle and
        /// ButtonRectangle hold absolute positions refreshed from Location on every Draw. The Local
        /// rectangles are computed from Index and ItemHeight for cell-relative hit tests.
        /// </summary>
        public class CellItem
        {
            public int RowIndex;
            /// <summary>
            /// Absolute bounds of the expand glyph, 10 by 10 at Location + (2, 5).
            /// </summary>
            public Rectangle glyphRectangle;
            /// <summary>
            /// Visual-style renderers for the tree glyph; left null when visual styles are off, so
            /// Draw falls back to menu glyphs.
            /// </summary>
            internal VisualStyleRenderer rOpen;
            internal VisualStyleRenderer rClosed;
            protected Point location;
            /// <summary>
            /// Summary drawn on the single row while several files are collapsed, built by
            /// ExpandCollapse(false).
            /// </summary>
            protected string filesExtensions;
            protected bool isExpanded;
            /// <summary>
            /// Pixel height of one file row, replaced through FilesHeight.
            /// </summary>
            protected int ItemHeight = 22;
            protected int height;
            protected int width;
            /// <summary>
            /// Layout in pixels: text starts 15 to the right of the origin, delete buttons are 12
            /// square and text rows are 13 high.
            /// </summary>
            protected const int Indent = 15;
            protected const int ButtonHeight = 12;
            protected const int TextHeight = 13;
            protected List<FileFT> files;
            private bool isDrawDeleteButtonNeed;
            public Image deleteButtonImage = Properties.Resources.DeleteRed;
         
            public int Height
            {
                get
                {
                    return height;
                }
                set
                {
                    Size = new Size(Width, value);
                }
            }
            public int Width
            {
                get
                {
                    return width;
                }
                set
                {
                    Size = new Size(value, height);
                }
            }
            /// <summary>
            /// The first file's text width, otherwise the formula the Size setter uses, e.g. 200 -
            /// 15 - 12 - 10 = 163.
            /// </summary>
            public int TextWidth
            {
                get
                {
                    if (files.Count > 0)
                        return files[0].TextRectangle.Width;
                    else
                        return Width - Indent - ButtonHeight - 10;
                }
            }       
          
            public event FileDeleteCellHandler FileDeletionCell;
         
            /// <summary>
            /// Write-only; any change requests a redraw, since delete images are drawn only while
            /// it is true.
            /// </summary>
            public bool IsDrawDeleteButtonNeed
            {
                set
                {
                    isDrawDeleteButtonNeed = value;
                    OnDrawNeeded();
                }
            }

            public Point Location
            {
                get
                {
                    return location;
                }

                // Places the glyph and every file row from the new origin: row i's text sits at Y
                // + (ItemHeight - 13) / 2 + ItemHeight * i and its button 5 pixels right of the
                // text. With ItemHeight 22 the text offsets are 4, 26, 48 and the button offsets
                // 5, 27, 49.
                set
                {
                    location = value;
                    glyphRectangle = new Rectangle(location.X + 2, location.Y + 10 - 5,  10, 10);
                    for (int index = 0; index < files.Count; index++)
                    {
                        files[index].TextRectangle.Location = new Point(location.X + Indent, location.Y + (ItemHeight - TextHeight) / 2 + ItemHeight * index);
                        files[index].ButtonRectangle.Location = new Point(files[index].TextRectangle.Location.X + files[index].TextRectangle.Width + 5, location.Y + (ItemHeight - ButtonHeight) / 2 + ItemHeight * index);
                    }
                }
            }
  
            public Size Size
            {
                get
                {
                    return new Size(width, height);
                }
                // Width and Height setters both route here; each file's text gets width - 37 by 13
                // and each button 12 by 12, while positions are left to the Location setter.
                set
                {
                    width = value.Width;
                    height = value.Height;
                    for (int index = 0; index < files.Count; index++)
                    {
                        files[index].TextRectangle.Size = new Size(width - Indent - ButtonHeight - 10, TextHeight);
                        files[index].ButtonRectangle.Size = new Size(ButtonHeight, ButtonHeight);
                    }
                }
            }
            public bool IsExpanded
            {
                get
                {
                    return isExpanded;
                }
            }
            /// <summary>
            /// Builds a new list of full names in list order on each read.
            /// </summary>
            public List<string> FirmwareTemplateFiles
            {
                get
                {
                    List<string> resultList = new List<string>();
                    for (int index = 0; index < files.Count; index++)                 
                        resultList.Add(files[index].FullName);
                    return resultList;
                }
            }
            public int Count
            {
                get
                {
                    return files.Count;
                }
            }
            public Rectangle Bounds
            {
                get
                {
                    return new Rectangle(Location, Size);
                }
            }
            /// <summary>
            /// Write-only. It sets the row height, reassigns Height to itself only to rerun the
            /// Size setter, and pushes the new height into every FileFT for its local rectangles;
            /// the current total Height is not rescaled.
            /// </summary>
            public int FilesHeight
            {
                set
                {
                    ItemHeight = value;
                    Height = Height;
                    for (int index = 0; index < files.Count; index++)                
                        files[index].ItemHeight = ItemHeight;                    
                }
            }
            /// <summary>
            /// Returns the live list, so the cell's short-name refresh changes entries in place.
            /// </summary>
            public List<FileFT> Files
            {
                get
                {
                    return files;
                }
            }
            /// <summary>
            /// Counts entries that are not templates; AddFile caps this at four.
            /// </summary>
            protected int FirmwareFilesCount
            {
                get
                {
                    int result = 0;
                    for (int index = 0; index < files.Count; index++)
                        if (!files[index].IsTemplate)
                            result++;
                    return result;
                }
            }
            /// <summary>
            /// Starts empty, collapsed and one row high; glyph renderers exist only when the
            /// application renders with visual styles.
            /// </summary>
            public CellItem()
            {
                isExpanded = false;
                files = new List<FileFT>();
                Height = ItemHeight;
                if (Application.RenderWithVisualStyles)
                {
                    rOpen = new VisualStyleRenderer(VisualStyleElement.TreeView.Glyph.Opened);
                    rClosed = new VisualStyleRenderer(VisualStyleElement.TreeView.Glyph.Closed);
                }
            }
         
            public event Action<int> HeightChanged;
            public event Action DrawNeeded;
            public event Action<bool> ExpandedStateChanged;

            /// <summary>
            /// Paints at the given origin, first moving every rectangle there through Location.
            /// With several files a glyph is drawn: expanded lists every name with optional delete
            /// images, collapsed shows only the summary in the first row and no delete images. A
            /// single file has no glyph, and an empty list draws "-".
            /// </summary>
            public void Draw(Graphics g, Point CellBounds, Font font, Color color)
            {
                Location = CellBounds;
                using (SolidBrush brush = new SolidBrush(color))
                if (files.Count > 0)
                {
                    if (files.Count > 1)
                    {
                        if (isExpanded)
                        {
                            if (rOpen != null)                           
                                rOpen.DrawBackground(g, glyphRectangle);
                            else
                                ControlPaint.DrawMenuGlyph(g, glyphRectangle, MenuGlyph.Bullet);

                            if (isDrawDeleteButtonNeed)
                                g.DrawImage(deleteButtonImage, files[0].ButtonRectangle );
                            g.DrawString(files[0].ShortName, font, brush, files[0].TextRectangle);                           
                            for (int index = 1; index < files.Count; ++index)
                            {
                                if (isDrawDeleteButtonNeed)
                                    g.DrawImage(deleteButtonImage, files[index].ButtonRectangle);
                                g.DrawString(files[index].ShortName, font, brush, files[index].TextRectangle);                              
                            }                          
                        }
                        else
                        {
                            if (rClosed != null)                           
                                rClosed.DrawBackground(g, glyphRectangle);                            
                            else
                                ControlPaint.DrawMenuGlyph(g, glyphRectangle, MenuGlyph.Arrow);
                            g.DrawString(filesExtensions, font, brush, files[0].TextRectangle);
                        }                           
                    }
                    else
                    {                      
                        if (isDrawDeleteButtonNeed)
                            g.DrawImage(deleteButtonImage, files[0].ButtonRectangle);
                        g.DrawString(files[0].ShortName, font, brush, files[0].TextRectangle);                      
                    }                                       
                }
                else               
                    g.DrawString("-", font, brush, new Point(Location.X + Indent, Location.Y + (ItemHeight - TextHeight)/2));                          
            }



            /// <summary>
            /// Returns the file whose cell-relative row contains the point, or null; the row covers
            /// the whole ItemHeight, not just the 13-pixel text.
            /// </summary>
            public FileFT GetFileAtPoint(Point point)
            {
                for (int index = 0; index < files.Count; index++)
                    if (files[index].TextRectangleLocal.Contains(point))
                        return files[index];
                return null;
            }
            /// <summary>
            /// Matches on Y only with both edges inclusive, so a point on the border between two
            /// rows returns the upper one; the result is the FileFT itself, or null.
            /// </summary>
            public FileFT GetFileIndexInCell(Point point)
            {
                for (int index = 0; index < files.Count; index++)
                {
                    int top =  files[index].TextRectangleLocal.Location.Y;
                    int bottom = files[index].TextRectangleLocal.Location.Y + files[index].TextRectangleLocal.Height;
                    if (point.Y >= top && point.Y <= bottom)
                        return files[index]; 
                }
                return null;
            }
            /// <summary>
            /// Index of the entry with exactly this full name, or -1; string equality here is
            /// ordinal and case-sensitive.
            /// </summary>
            protected int IsFileExist(string fullName)
            {
                for (int index = 0; index < files.Count; ++index)                
                    if (fullName == files[index].FullName)
                        return index;                
                return -1;
            }

            /// <summary>
            /// Index of the first template entry, or -1.
            /// </summary>
            protected int IsTemplateAlreadyExist()
            {
                for (int index = 0; index < files.Count; ++index)                
                    if (files[index].IsTemplate)
                        return index;
                return -1;
            }
            /// <summary>
            /// A name containing ".bst" counts as a template, and only one is kept: a new one
            /// overwrites the old entry after moving it to the end. Firmware already listed moves
            /// to the end. New firmware is appended while fewer than four firmware entries exist;
            /// otherwise the oldest is dropped and the new one placed last, so A, B, C, D plus E
            /// gives B, C, D, E. Then the expand state is applied and a redraw requested.
            /// </summary>
            public void AddFile(string fullName, string shortName, bool expand)
            {
                if (fullName.IndexOf(".bst") != -1) // Template
                {
                    int pos = IsTemplateAlreadyExist();
                    if (pos == -1)
                        AddNew(fullName, shortName, expand);
                    else                   
                            ReplaceSome(fullName, shortName, pos);
                }
                else // Firmware
                {
                    int pos = IsFileExist(fullName);
                    if (pos == -1)
                    {
                        if (FirmwareFilesCount < 4)
                        {
                            AddNew(fullName, shortName, expand);
                        }
                        else
                            ReplaceFirst(fullName, shortName);
                    }
                    else                  
                        ChangePositions(pos, files.Count - 1);
                   
                }
                ExpandCollapse(expand);
                if (DrawNeeded != null)
                    DrawNeeded();
            }
            public void AddFile(string fullName, string shortName)
            {
                AddFile(fullName, shortName, true);
            }
            /// <summary>
            /// Overwrites names at an existing position without changing the template flag, count
            /// or order, then applies the expand state.
            /// </summary>
            public void AddFile(string fullName, string shortName, int position, bool expand)            
            {              
                files[position].FullName = fullName;
                files[position].ShortName = shortName;
                ExpandCollapse(expand);
                if (DrawNeeded != null)
                    DrawNeeded();
            }
            public void AddFile(string fullName, string shortName, int position)
            {
                AddFile(fullName, shortName, position, true);
            }
            /// <summary>
            /// Appends a row. When expand is set and this is not the first file, the height grows
            /// by one ItemHeight and HeightChanged reports it; otherwise the height is left to
            /// ExpandCollapse. The new entry gets its Index, a template flag from ".bst", and
            /// rectangles for its row computed from the last known Location and width.
            /// </summary>
            protected void AddNew(string fullName, string shortName, bool expand)
            {
                files.Add(new FileFT(fullName, shortName, ItemHeight));
                if (expand)
                {
                    int newHeight = height;
                    if (files.Count > 1)
                      newHeight = height + ItemHeight;
                    Size = new Size(width, newHeight);
                    if (HeightChanged != null)
                        HeightChanged(height);
                }
                int lastIndex = files.Count - 1;
                files[lastIndex].Index = lastIndex;
                files[lastIndex].IsTemplate = fullName.IndexOf(".bst") != -1;
                files[lastIndex].TextRectangle.Location = new Point(Location.X + Indent, Location.Y + (ItemHeight - TextHeight) / 2 + ItemHeight * lastIndex);
                files[lastIndex].ButtonRectangle.Location = new Point(files[lastIndex].TextRectangle.Location.X + files[lastIndex].TextRectangle.Width + 5, Location.Y + (ItemHeight - ButtonHeight) / 2 + ItemHeight * lastIndex);
                files[lastIndex].TextRectangle.Size = new Size(width - Indent - ButtonHeight - 10, TextHeight);
                files[lastIndex].ButtonRectangle.Size = new Size(ButtonHeight, ButtonHeight);
            }
            /// <summary>
            /// Moves the names and template flag at posOld to posNew and shifts those between up by
            /// one; rectangles, Index and ItemHeight stay with their slots. Example: A, B, C, D
            /// with (1, 3) gives A, C, D, B. It expects posOld &lt;= posNew, and equal positions
            /// change nothing.
            /// </summary>
            protected void ChangePositions(int posOld, int posNew)
            {
                var lastFullName = files[posOld].FullName;
                var lastShortName = files[posOld].ShortName;
                var lastIsTemplate = files[posOld].IsTemplate;
                for (int index = posOld; index < posNew; index++)
                {
                    files[index].FullName = files[index + 1].FullName;
                    files[index].ShortName = files[index + 1].ShortName;
                    files[index].IsTemplate = files[index + 1].IsTemplate;
                }

                files[posNew].FullName = lastFullName;
                files[posNew].ShortName = lastShortName;
                files[posNew].IsTemplate = lastIsTemplate;
            }

            /// <summary>
            /// Finds the first non-template entry, stopping at the last slot, rotates it to the end
            /// and overwrites it there. Example: T, A, B, C, D with T a template becomes T, B, C,
            /// D, A, then the new file replaces A.
            /// </summary>
            protected void ReplaceFirst(string fullName, string shortName)
            {
                int firstPos = 0;
                int lastPos = files.Count - 1;
                while (files[firstPos].IsTemplate && firstPos < lastPos)
                    firstPos++;
                ChangePositions(firstPos, lastPos);                
                files[lastPos].FullName = fullName;
                files[lastPos].ShortName = shortName;
                files[lastPos].IsTemplate = fullName.IndexOf(".bst") != -1;
            }
            /// <summary>
            /// Rotates the entry at oldPos to the end and overwrites it, so the replacing template
            /// ends up last.
            /// </summary>
            protected void ReplaceSome(string fullName, string shortName, int oldPos)
            {
                int lastPos = files.Count - 1;              
                ChangePositions(oldPos, lastPos);     
                files[lastPos].FullName = fullName;
                files[lastPos].ShortName = shortName;
                files[lastPos].IsTemplate = fullName.IndexOf(".bst") != -1;
            }

            /// <summary>
            /// Refuses while several files are collapsed, since no buttons are drawn then.
            /// Otherwise the first file whose cell-relative delete button contains the click is
            /// removed with FileDeletion raised.
            /// </summary>
            public bool DeleteFile(Point clickLocation)
            {
                if (!isExpanded && files.Count > 1)
                    return false;
                for (int index = 0; index < files.Count; index++)
                {
                    if ( files[index].ButtonRectangleLocal.Contains(clickLocation))
                    {                       
                            DeleteFile(index);                        
                        return true;
                    }
                }
                return false;
            }
            /// <summary>
            /// The event is raised before removal, so handlers see the old index, template flag and
            /// a count that still includes the file. Afterwards an expanded list with files left
            /// shrinks by one row and reports the new height; otherwise ExpandCollapse(false) runs,
            /// which rebuilds the summary when several files remain. Indexes are renumbered last so
            /// local hit rectangles follow the new order.
            /// </summary>
            public void DeleteFile(int i, bool sendEvent)
            {
                if (sendEvent)                 
                    if (FileDeletionCell != null)
                        FileDeletionCell(this, new DataGridViewFileEventArgs(i,  files[i].IsTemplate, Count));
                        
                files.RemoveAt(i);
                if (files.Count != 0 && isExpanded)
                {
                    Size = new Size(Size.Width, Size.Height - ItemHeight);
                    if (HeightChanged != null)
                        HeightChanged(Size.Height);
                }
                else
                    ExpandCollapse(false);

                for (int index = 0; index < files.Count; index++)                
                    files[index].Index = index;                
            }
            public void DeleteFile(int i)
            {
                DeleteFile(i, true);
            }            
            /// <summary>
            /// Removes index 0 once per file counted at the start, because the list shrinks on each
            /// removal, then requests one redraw.
            /// </summary>
            public void ClearAll(bool sendEvent)
            {
              
                int count = files.Count;
                for (int index = 0; index < count; index++)
                {
                    DeleteFile(0, sendEvent);
                }
                if (DrawNeeded != null)
                    DrawNeeded();

            }
            public void ClearAll()
            {
                ClearAll(true);
            }
            /// <summary>
            /// Clears without events, drops the list and disposes the delete image, so the item
            /// must not be used afterwards.
            /// </summary>
            public void Dispose()
            {
                ClearAll(false);
                files = null;
                deleteButtonImage.Dispose();
            }

            public void OnDrawNeeded()
            {
                if (DrawNeeded != null)
                        DrawNeeded();
            }
            /// <summary>
            /// One listed file: its names, template flag, position in the list, row height, and
            /// absolute rectangles set by CellItem.
            /// </summary>
            public class FileFT
            {
                public Rectangle TextRectangle;
                public Rectangle ButtonRectangle;
                public string FullName;
                public string ShortName;
                public bool IsTemplate;
                public int Index;
                public int ItemHeight;

                /// <summary>
                /// Cell-relative row: x 15, y ItemHeight * Index, the text width and the full row
                /// height; correct only while Index matches the list position.
                /// </summary>
                public Rectangle TextRectangleLocal
                {
                    get
                    {
                        return new Rectangle(new Point(CellItem.Indent, ItemHeight * Index), new Size(TextRectangle.Size.Width, ItemHeight));
                    }
                }
                /// <summary>
                /// Cell-relative delete button beside the text: with a 163-pixel text and
                /// ItemHeight 22, Index 1 gives x 15 + 163 + 5 = 183 and y 5 + 22 = 27.
                /// </summary>
                public Rectangle ButtonRectangleLocal
                {
                    get
                    {
                        return new Rectangle(new Point(CellItem.Indent + TextRectangle.Width + 5, (ItemHeight - ButtonRectangle.Height) / 2 + ItemHeight * Index), ButtonRectangle.Size);
                    }
                }
                public FileFT()
                    : this("", "", 22)
                {
                }
                public FileFT(string fullName, string shortName, int height)
                {
                    ButtonRectangle = new Rectangle();
                    TextRectangle = new Rectangle();
                    FullName = fullName;
                    ShortName = shortName;
                    IsTemplate = false;
                    ItemHeight = height;
                }
            }

            /// <summary>
            /// Expanding needs more than one file and a collapsed list; it sets one row per file,
            /// e.g. 3 × 22 = 66, and reports it. Collapsing with several files sets one row and
            /// builds the summary from each file's extension after the last dot, or its name after
            /// the last backslash when there is no dot, e.g. "*.bin, *.hex, README".
            /// ExpandedStateChanged fires with the requested state on every call, even when nothing
            /// changed.
            /// </summary>
            public void ExpandCollapse(bool state)
            {
                if (state)
                {
                    if (files.Count > 1)
                        if (!isExpanded)
                        {
                            isExpanded = state;
                            Height = files.Count * ItemHeight;
                            if (HeightChanged != null)
                                HeightChanged(Height);
                            if (DrawNeeded != null)
                                DrawNeeded();
                        }
                }

                else //cell not expanded
                {
                    if (files.Count > 1)
                    {
                        Height = ItemHeight;
                        if (HeightChanged != null)
                            HeightChanged(ItemHeight);
                        filesExtensions = "";
                        for (int index = 0; index < files.Count; index++)
                        {
                            if (filesExtensions == "")
                                if (files[index].FullName.LastIndexOf(".") >= 0)
                                    filesExtensions = '*' + files[index].FullName.Substring(files[index].FullName.LastIndexOf("."));
                                else
                                    filesExtensions = files[index].FullName.Substring(files[index].FullName.LastIndexOf("\\") + 1);
                            else
                                if (files[index].FullName.LastIndexOf(".") >= 0)
                                filesExtensions += ", " + '*' + files[index].FullName.Substring(files[index].FullName.LastIndexOf("."));
                            else
                                filesExtensions += ", " + files[index].FullName.Substring(files[index].FullName.LastIndexOf("\\") + 1);
                        }
                        if (DrawNeeded != null)
                            DrawNeeded();
                    }
                    // Collapsing clears the flag for any file count, while expanding sets it only
                    // in the branch above.
                    isExpanded = state;
                }

                if (ExpandedStateChanged != null)
                    ExpandedStateChanged(state);
            }
            /// <summary>
            /// Requests the opposite state; expanding has no effect unless more than one file is
            /// listed.
            /// </summary>
            public void Toggle()
            {                               
                ExpandCollapse(!isExpanded);
            }           
            /// <summary>
            /// With several files collapsed, the tip lists every full name, each followed by a
            /// newline, wherever the mouse is. Otherwise a delete button gives the template or
            /// firmware delete message and a text row gives the full name. When several rows match
            /// the later one wins, and an empty string means no tip.
            /// </summary>
            public string GetToolTip(Point position)
            {
                var result = "";
                if (!IsExpanded && files.Count > 1)
                {
                    for (int index = 0; index < files.Count; index++)
                        result += files[index].FullName + "\n";
                }
                else
                {
                    for (int index = 0; index < files.Count; index++)
                    {                  
                        if (files[index].ButtonRectangleLocal.Contains(position))
                        {
                            if (files[index].IsTemplate)
                                result = Messages.DeleteTemplate;
                            else
                                result = Messages.DeleteFirmware;
                        }
                        else     if (files[index].TextRectangleLocal.Contains(position))
                            result = files[index].FullName;                        
                    }
                }                
                return result;
            }

            /// <summary>
            /// The copy shares this item's files list and delete image rather than duplicating
            /// them; Size is applied before Location, and both setters update the shared entries'
            /// rectangles.
            /// </summary>
            public object Clone()
            {
                return new CellItem
                {
                    RowIndex = this.RowIndex,
                    files = this.files,
                    Size = this.Size,
                    Location = this.Location,
                    filesExtensions = this.filesExtensions,
                    deleteButtonImage = this.deleteButtonImage,
                };
            }
            /// <summary>
            /// Signature of FileDeletionCell; the cell forwards it to its own FileDeletion event.
            /// </summary>
            public delegate void FileDeleteCellHandler(object sender, DataGridViewFileEventArgs e);         
        }
    }
}
