/*
 * Displays a tab-separated error log in a grid, loading it on a background worker and letting the
 * user filter by date, export, clean up and reload it. The Show and ShowDialog overloads take a
 * TemporaryFileReader and start the worker before the form appears. The worker parses records,
 * hands each one to the UI thread through the captured synchronization context as a grid row, and
 * tracks the earliest and latest timestamps. ELRefresh supplies a new reader for each reload, and
 * ELCleaner deletes log entries. isNeedRefresh coordinates restarts, and isDateProgramChange
 * suppresses filtering while code moves the date pickers.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using Peldatro;
using Peldatro.ErrorHandling;
using Microsoft.Win32;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.ErrorHandling
{
    public partial class ErrorLogForm : Form
    {
        #region конструкторы
        public ErrorLogForm()
        {
            InitializeComponent();
            this.Icon = OEMResources.Items.FormIcon;
            // Captured on the thread that builds the form, after its controls exist; the worker
            // and Filter route every control update through it.
            this.syncContext = SynchronizationContext.Current;
        }
        #endregion конструкторы
        #region свойства
        /// <summary>
        /// Cleanup callback that takes a start and end time and returns a CleaningResult. Assigning
        /// null disables the cleanup button and anything else enables it; loading also disables
        /// that button and turns it back on only when this is set.
        /// </summary>
        public ErrorLogCleanUp ELCleaner
        {
            get
            {
                return _elCleaner;
            }
            set
            {
                if (value == null)
                {
                    btErrorLogCleanUp.Enabled = false;
                }
                else
                {
                    btErrorLogCleanUp.Enabled = true;
                }
                _elCleaner = value;
            }
        }
        /// <summary>
        /// Callback that returns a new reader for a reload; null disables the Refresh button, and
        /// RefreshLog treats a null reader as nothing to load.
        /// </summary>
        public RefreshErrorLog ELRefresh
        {
            get
            {
                return _elRefresh;
            }
            set
            {
                if (value == null)
                {
                    btRefresh.Enabled = false;
                }
                else
                {
                    btRefresh.Enabled = true;
                }
                _elRefresh = value;
            }
        }
        #endregion свойства

        #region события
        /// <summary>
        /// Loading starts before the modal loop, so rows appear while the dialog is open; the
        /// worker disposes the reader when it finishes.
        /// </summary>
        public DialogResult ShowDialog(TemporaryFileReader protocolReader)
        {
            this.StartWork(protocolReader);
            return base.ShowDialog(); 
        }
        public void Show(TemporaryFileReader protocolReader)
        {
            this.StartWork(protocolReader);
            base.Show();
        }
        /// <summary>
        /// Only asks for cancellation; closing goes ahead, and DoWork stops at its next per-line
        /// check.
        /// </summary>
        private void ErrorLogForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.bgWorker.IsBusy == true)
            {
                this.bgWorker.CancelAsync();
            }
        }
        private void btSaveLog_Click(object sender, EventArgs e)
        {
            sfdExportLog.FileName = OEMResources.Items.ShortProductName + "_Errors.log";
            if (sfdExportLog.ShowDialog() == DialogResult.OK)
            {
                StreamWriter srWwriteToFile = new StreamWriter(sfdExportLog.FileName);
                try
                {
                    foreach (DataGridViewRow row in dgvMain.Rows)
                    {
                        // Writes every row, including rows hidden by the filter, as date, tab,
                        // details. The date cell holds a DateTime, so ToString uses the current
                        // culture's default format rather than the grid's display format.
                        srWwriteToFile.WriteLine(row.Cells[colDateTime.Name].Value.ToString() + "\t" + row.Cells[colDetails.Name].Value.ToString());
                    }
                }
                finally
                {
                    srWwriteToFile.Close();
                }
            }
        }
        /// <summary>
        /// Passes the loaded date range to the cleanup dialog, then reads the user's choice from
        /// ErrorLogCleaner's static members.
        /// </summary>
        private void btErrorLogCleanUp_Click(object sender, EventArgs e)
        {
            ErrorLogCleaner elc = new ErrorLogCleaner();
            elc.StartPosition = FormStartPosition.CenterParent;
            if (elc.ShowDialog(dtFirstDate, dtLastDate) == DialogResult.OK)
            {
                try
                {
                    CleaningResult cr;
                    if (ErrorLogCleaner.bAllLog == true)
                    {
                        // Whole log chosen: the widest possible range is passed to the callback.
                        cr = ELCleaner(DateTime.MinValue, DateTime.MaxValue);
                    }
                    else
                    {
                        cr = ELCleaner(ErrorLogCleaner.dtBegin, ErrorLogCleaner.dtEnd);
                    }
                    switch (cr)
                    {
                        case CleaningResult.Success:
                            MessageBox.Show(Messages.Success, Messages.HeaderNotification, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            break;
                        case CleaningResult.Fail:
                            MessageBox.Show(Messages.Error, Messages.HeaderError, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            break;
                        case CleaningResult.Timeout:
                            MessageBox.Show(Messages.FunctionTimeout, Messages.HeaderError, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            break;
                        default:
                            break;
                    }
                    // Reloads whatever the outcome; an exception from the cleaner or the reload
                    // lands in the catch below.
                    this.RefreshProcedure();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Messages.Error + ":\n" + ex.Message, Messages.HeaderError, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
        }
        private void btRefresh_Click(object sender, EventArgs e)
        {
            this.RefreshProcedure();
        }
        /// <summary>
        /// RunWorkerAsync throws while the worker is busy, so a running load is cancelled and the
        /// flag makes bgWorker_RunWorkerCompleted call RefreshLog once it has stopped.
        /// </summary>
        private void RefreshProcedure()
        {
            if (this.bgWorker.IsBusy == true)
            {
                this.isNeedRefresh = true;
                this.bgWorker.CancelAsync();
            }
            else
            {
                this.RefreshLog();
            }
        }
        /// <summary>
        /// Resets the date bounds to inverted extremes so the first parsed timestamp replaces both,
        /// clears the grid, and asks ELRefresh for a new reader. A null reader leaves the grid
        /// empty with export and cleanup disabled.
        /// </summary>
        private void RefreshLog()
        {
            // Cleared here so the completion handler of this new load does not start yet another
            // refresh.
            isNeedRefresh = false;
            btErrorLogCleanUp.Enabled = false;
            btSaveLog.Enabled = false;
            dtFirstDate = DateTime.MaxValue;
            dtLastDate = DateTime.MinValue;
            try
            {
                this.dgvMain.Rows.Clear();
                TemporaryFileReader protocolReader =  ELRefresh();
                if (protocolReader == null)
                {
                    return;
                }
                this.StartWork(protocolReader);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Messages.RefreshError + ":\n" + ex.Message, Messages.HeaderError, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Disables cleanup until the first row arrives and resets the bounds; call it only while
        /// the worker is idle.
        /// </summary>
        private void StartWork(TemporaryFileReader protocolReader)
        {
            btErrorLogCleanUp.Enabled = false;
            dtFirstDate = DateTime.MaxValue;
            dtLastDate = DateTime.MinValue;
            bgWorker.RunWorkerAsync(protocolReader);
        }


        #endregion события
        #region bgworker
        /// <summary>
        /// Runs on the UI thread; DoWork reports only whole percentages.
        /// </summary>
        private void bgWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            tspbMain.Value = e.ProgressPercentage;
        }
        /// <summary>
        /// Runs on the UI thread when loading ends, whether it finished, was cancelled, or hit an
        /// exception that DoWork published.
        /// </summary>
        private void bgWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // A reload was requested during loading, so it starts instead of the results being
            // shown.
            if (isNeedRefresh)
            {
                this.RefreshLog();
            }
            else
            {
                tspbMain.Visible = false;
                tsslResult.Visible = true;
                tsslCount.Visible = true;
                // Counts all rows, hidden ones included.
                tsslCount.Text = this.dgvMain.Rows.Count.ToString();
                if (this.chkbxFilter.Checked == false)
                {
                    // The flag keeps the pickers' ValueChanged handlers from running Filter while
                    // they are set to the loaded range.
                    this.isDateProgramChange = true;
                    // MaxValue means no timestamp was parsed, so the pickers keep their values.
                    if (dtFirstDate != DateTime.MaxValue)
                    {
                        dtpFrom.Value = this.dtFirstDate;
                        dtpTo.Value = this.dtLastDate;
                    }
                    this.isDateProgramChange = false;
                }
                if (this.dgvMain.SortedColumn != null)
                {
                    // Rows added after the user sorted are not placed in order, so the grid is
                    // sorted again by the same column. SortOrder counts None=0, Ascending=1,
                    // Descending=2, and ListSortDirection counts Ascending=0, Descending=1.
                    // Subtracting one therefore maps Ascending to Ascending and Descending to
                    // Descending.
                    this.dgvMain.Sort(this.dgvMain.SortedColumn, (System.ComponentModel.ListSortDirection)(this.dgvMain.SortOrder - 1));
                }
            }
        }
        /// <summary>
        /// Each line is split on tabs. A line with exactly two fields appends the second field to
        /// the current message and, if the first field parses as a timestamp, makes it the record's
        /// date. Any other line closes the record and, if a date was parsed, adds it as one row.
        /// Example: "T\tA", then "\tB", then an empty line yields one row with date T and details A
        /// and B on separate lines.
        /// </summary>
        private void bgWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            TemporaryFileReader protocolReader = e.Argument as TemporaryFileReader;
            if (protocolReader != null)
            {
                try
                {
                    syncContext.Send(delegate
                    {
                        tspbMain.Visible = true;
                        tsslResult.Visible = false;
                        tsslCount.Visible = false;
                    }, null);

                    string line = null;
                    string strDate = null;
                    string strMessage = null;
                    string[] vvalues;
                    char[] chSplitSymbols = { '\t' };
                    int nOldPercent = -1;
                    int nPercent;
                    DateTime dtDate = DateTime.MinValue;
                    StringBuilder sbMessage = new StringBuilder();
                    while ((line = protocolReader.ReadLine()) != null)
                    {
                        // Byte position over stream length, truncated: 512 of 2048 gives 25.
                        // Progress is reported only when this whole number changes.
                        nPercent = (int)((double)protocolReader.Position / (double)protocolReader.BaseStream.Length * 100);
                        if (nOldPercent != nPercent)
                        {
                            bgWorker.ReportProgress(nPercent);
                            nOldPercent = nPercent;
                        }
                        // Cancellation is checked once per line; rows already added stay in the
                        // grid.
                        if (bgWorker.CancellationPending)
                        {
                            e.Cancel = true;
                            break;
                        }

                        vvalues = line.Split(chSplitSymbols);
                        if (vvalues.Length == 2)
                        {
                            strDate = vvalues[0];
                            strMessage = vvalues[1];
                            if (string.IsNullOrEmpty(strDate) == false)
                            {
                                // Only this exact format in the invariant culture is accepted. A
                                // non-empty date that fails to parse leaves dtDate unchanged, and
                                // a date that parses on a continuation line replaces the earlier
                                // one.
                                if (DateTime.TryParseExact(strDate, "dd.MM.yyyy HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dtDate))
                                {
                                    if (dtDate > dtLastDate)
                                    {
                                        dtLastDate = dtDate;
                                    }
                                    if (dtDate < dtFirstDate)
                                    {
                                        dtFirstDate = dtDate;
                                        // With the filter off, the From picker follows the
                                        // earliest date while loading; the flag stops this from
                                        // triggering Filter.
                                        syncContext.Send(delegate
                                        {
                                            if (this.chkbxFilter.Checked == false)
                                            {
                                                isDateProgramChange = true;
                                                dtpFrom.Value = dtFirstDate;
                                                isDateProgramChange = false;
                                            }
                                        }, null);
                                    }
                                }
                            }
                            sbMessage.AppendLine(strMessage);
                        }
                        else
                        {
                            // With no parsed timestamp, no row is added and the gathered text is
                            // kept, so it becomes the start of the next record's details.
                            if (dtDate != DateTime.MinValue)
                            {
                                // Send blocks until the UI thread has built the row, which is why
                                // dtDate and sbMessage can be reset right after it; a non-blocking
                                // Post would read them after the reset.
                                syncContext.Send(delegate
                                {
                                    int rowIndex = dgvMain.Rows.Add(dtDate, sbMessage.ToString());
                                    // Mono не подгоняет высоту добавленной строки (AutoSizeRowsMode), а высота по тексту у него без рамок и полей ячейки
                                    dgvMain.Rows[rowIndex].Height = dgvMain.Rows[rowIndex].GetPreferredHeight(rowIndex, DataGridViewAutoSizeRowMode.AllCells, true) + 4;
                                    // When filtering is on, a new row outside the picker range is
                                    // hidden at once, using the same inclusive bounds as Filter.
                                    if (this.chkbxFilter.Checked == true)
                                    {
                                        if (dtDate < dtpFrom.Value || dtDate > dtpTo.Value)
                                        {
                                            dgvMain.Rows[rowIndex].Visible = false;
                                        }
                                    }
                                    // The first added row re-enables export, and cleanup as well
                                    // when a cleaner is set.
                                    if (btErrorLogCleanUp.Enabled == false && ELCleaner != null)
                                    {
                                        btErrorLogCleanUp.Enabled = true;
                                    }
                                    if (btSaveLog.Enabled == false)
                                    {
                                        btSaveLog.Enabled = true;
                                    }
                                }, null);
                                dtDate = DateTime.MinValue;
                                sbMessage.Clear();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are published, not rethrown, so RunWorkerCompleted still shows the
                    // rows read so far.
                    ExceptionManager.Publish(ex);
                }
                finally
                {
                    // Disposing a TemporaryFileReader deletes its file, so each load uses up its
                    // reader and a reload needs a new one from ELRefresh.
                    protocolReader.Close();
                    protocolReader.Dispose();
                    protocolReader = null;
                }
            }
        }
        #endregion bgworker

        #region фильтр
        /// <summary>
        /// Enables the date pickers only while filtering is on, and applies the filter at once.
        /// </summary>
        private void chkbxFilter_CheckedChanged(object sender, EventArgs e)
        {
            pTimeFilter.Enabled = chkbxFilter.Checked;
            this.Filter();
        }
        /// <summary>
        /// Toggles row visibility instead of removing rows. With the filter on, visible rows
        /// outside the inclusive From..To range are hidden and hidden rows inside it are shown;
        /// with it off, every hidden row is shown. Cells[0] is the date column and must hold a
        /// DateTime for the casts to succeed.
        /// </summary>
        private void Filter()
        {
            IEnumerable<DataGridViewRow> rows = dgvMain.Rows.Cast<DataGridViewRow>();
            if (this.chkbxFilter.Checked == true)
            {
                rows.Where(x =>
                {
                    DateTime tempDate = (DateTime)x.Cells[0].Value;
                    return x.Visible == true && (tempDate < dtpFrom.Value || tempDate > dtpTo.Value);
                }
                    ).AsParallel().ForAll(x =>
                    {
                        // ForAll runs on worker threads, so each change is posted to the UI thread
                        // and applied after Filter returns.
                        syncContext.Post(delegate
                        {
                            x.Visible = false;
                        }, null);
                    }
                    );
                rows.Where(x =>
                {
                    DateTime tempDate = (DateTime)x.Cells[0].Value;
                    return x.Visible == false && (tempDate >= dtpFrom.Value && tempDate <= dtpTo.Value);
                }
                    ).AsParallel().ForAll(x =>
                    {
                        syncContext.Post(delegate
                        {
                            x.Visible = true;
                        }, null);
                    }
                    );
            }
            else
            {
                rows.Where(x =>
                {
                    return x.Visible == false;
                }
                    ).AsParallel().ForAll(x =>
                    {
                        syncContext.Post(delegate
                        {
                            x.Visible = true;
                        }, null);
                    }
                    );
            }
        }
        /// <summary>
        /// Skipped while code sets the picker, so only user edits filter again.
        /// </summary>
        private void dtpFrom_ValueChanged(object sender, EventArgs e)
        {
            if (this.isDateProgramChange == false)
            {
                this.Filter();
            }
        }
        private void dtpTo_ValueChanged(object sender, EventArgs e)
        {
            if (this.isDateProgramChange == false)
            {
                this.Filter();
            }
        }
        #endregion фильтр
    }
}
