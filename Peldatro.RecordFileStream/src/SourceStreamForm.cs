/*
 * A dialog that lists the record files of a source stream that overlap a time window. Each row
 * shows the file's start and close times beside the first and last frame times read from its
 * opened stream. ShowDialog filters the files and starts a BackgroundWorker. The worker opens each
 * file through the source stream, builds a row, adds it on the UI thread and reports progress to
 * the bar. On completion the handler publishes any error, sizes the path column and focuses the
 * list. Each row's Tag records whether a stream opened, and that flag drives gray drawing and
 * whether a double click opens statistics.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Peldatro.RecordStorage;
using Peldatro.RecordFileStreamBase;
using Peldatro.ApplicationEnviroment;
using Peldatro.AudioVideoFormats;

using OEMResources;
using Peldatro.FFmpegWrapper;

using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.RecordFileStream
{
    public class SourceStreamForm : System.Windows.Forms.Form
    {
        private SourceStream sourceStream;
        private VideoSource.TimeSpanBound timeBounds;
        /// <summary>
        /// Created only when there are files to list. FormClosing cancels it, and the completion
        /// handler disposes it.
        /// </summary>
        private System.ComponentModel.BackgroundWorker fillWorker;

        /// <summary>
        /// The character budget for the path column. GetMaxFilePathLength computes it once before
        /// the worker starts, and every row passes it to ShrinkPath.
        /// </summary>
        private int maxPathLength;
	    private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListView listViewFiles;
        private System.Windows.Forms.ColumnHeader colBegTime;
        private System.Windows.Forms.ColumnHeader colEndTime;
        private System.Windows.Forms.ColumnHeader colFullName;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.Label lblBegin;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ColumnHeader colFirstFrame;
        private System.Windows.Forms.ColumnHeader colLastFrame;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblEnd;
        private System.Windows.Forms.ProgressBar pbFill;
        private System.Windows.Forms.Label label4;


        public SourceStreamForm()
        {
            InitializeComponent();
            this.Icon = OEMResources.Items.FormIcon;
        }

        public DialogResult ShowDialog(SourceStream sourceStream, VideoSource.TimeSpanBound timeBounds)
        {
            this.sourceStream = sourceStream;
            this.timeBounds = timeBounds;

            List<RecordFileInfo> filesOfInterest = new List<RecordFileInfo>();

            // Without bounds, the whole span of the file set is shown. With bounds, a file is kept
            // when it closes at or after the low bound and starts at or before the high bound. The
            // break assumes RecordFiles is ordered by start time.
            if (timeBounds == null)
            {
                timeBounds = new VideoSource.TimeSpanBound(Convert.ToDateTime(sourceStream.Files.LowTimeBound), Convert.ToDateTime(sourceStream.Files.HighTimeBound));
                filesOfInterest.AddRange(sourceStream.Files.RecordFiles);
            }
            else
            {
                foreach (RecordFileInfo fi in sourceStream.Files.RecordFiles)
                {
                    if (DateTime.Compare(fi.CloseTimetag, timeBounds.lowBound) < 0)
                        continue;

                    if (DateTime.Compare(timeBounds.highBound, fi.Timetag) < 0)
                        break;

                    filesOfInterest.Add(fi);
                }
            }

            lblBegin.Text = timeBounds.lowBound.ToString("dd.MM.yyyy HH:mm:ss.fff");
            lblEnd.Text = timeBounds.highBound.ToString("dd.MM.yyyy HH:mm:ss.fff");

            if (filesOfInterest.Count > 0)
            {
                maxPathLength = GetMaxFilePathLength(filesOfInterest);

                fillWorker = new BackgroundWorker();
                fillWorker.WorkerReportsProgress = true;
                fillWorker.WorkerSupportsCancellation = true;
                fillWorker.DoWork += new DoWorkEventHandler(FillWorker_DoWork);
                fillWorker.ProgressChanged += new ProgressChangedEventHandler(FillWorker_ProgressChanged);
                fillWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(FillWorker_RunWorkerCompleted);
                fillWorker.RunWorkerAsync(filesOfInterest);
            }
            else
            {
                // There is nothing to load, so the bar is shown full at once.
                pbFill.Value = pbFill.Maximum;
            }


            return ShowDialog();
        }

        private void FillWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            List<RecordFileInfo> filesOfInterest = e.Argument as List<RecordFileInfo>;
            if (filesOfInterest != null)
            {
                // Progress is on the bar's own scale and is reported only when the integer step
                // rises. Example: with Maximum 100 and 250 files, i = 3 and i = 4 give 1.2 and
                // 1.6, both truncated to 1, so the next report is at i = 5 with 2.
                int prevReportedProgress = -1;
                int maxProgressLength = pbFill.Maximum;

                for (int i = 0; i < filesOfInterest.Count; i++)
                {
                    if (fillWorker.CancellationPending)
                        break;

                    int currentProgress = (int)((double)i * maxProgressLength / filesOfInterest.Count);
                    if (currentProgress > prevReportedProgress)
                    {
                        prevReportedProgress = currentProgress;
                        fillWorker.ReportProgress(prevReportedProgress);
                    }

                    RecordFileInfo fileOfInterest = filesOfInterest[i];

                    string begTime = fileOfInterest.Timetag.ToString("HH:mm:ss");
                    string endTime = fileOfInterest.CloseTimetag.ToString("HH:mm:ss");
                    // A null stream leaves the frame-time columns empty and shows the record's
                    // name in place of the stream's full name.
                    IFrameStream fileStream = sourceStream.GetFrameStream(fileOfInterest.Name);
                    string minTime;
                    string maxTime;
                    string fullName;
                    if (fileStream != null)
                    {
                        minTime = fileStream.FirstFrameTime.ToString("HH:mm:ss");
                        maxTime = fileStream.LastFrameTime.ToString("HH:mm:ss");
                        fullName = fileStream.FileFullName;
                    }
                    else
                    {
                        minTime = maxTime = "";
                        fullName = fileOfInterest.Name;
                    }

                    string shorterFileName = FSTools.ShrinkPath(fullName, maxPathLength, "…");
                    ListViewItem item = new ListViewItem(new string[] { begTime, minTime, endTime, maxTime, shorterFileName });
                    // Tag marks whether the file opened. SubItems[4].Tag keeps the full name that
                    // the double-click handler reopens the file by.
                    item.Tag = fileStream != null;
                    item.SubItems[4].Tag = fullName;
                    // Goes through InvokeIfRequired because this loop runs on the worker thread.
                    listViewFiles.InvokeIfRequired(() => {
                        listViewFiles.Items.Add(item);
                    });

                    //Чтобы память не забивать потоками открытых файлов на сетевых ресурсах (Ошибки типа "Сетевому имени более не существует" при доступе туда), элементы словаря CreatedStreams освобождаются. В результате доступ к файлу освобождается операционной системой.
                    if (sourceStream.CreatedStreams.Count > 100)
                    {
                        // Once past 100 entries, one entry is removed and disposed for each listed
                        // file, so the count stays near 100 for the rest of the run.
                        var firstEntry = sourceStream.CreatedStreams.First();
                        sourceStream.CreatedStreams.Remove(firstEntry.Key);
                        firstEntry.Value.Dispose();
                    }
                }

                // Only a loop that ran to the end fills the bar completely.
                if (!fillWorker.CancellationPending)
                    fillWorker.ReportProgress(maxProgressLength);
            }
        }

        /// <summary>
        /// The longest record name is measured against column 4's width, less 34 pixels when there
        /// are more than 10 files and 14 otherwise. If it is too wide, the last path segment is
        /// kept and the part before it is cut by three characters behind an ellipsis. It is then
        /// cut one character at a time until it fits or three characters remain. Example:
        /// C:\rec\cam1\file.avi becomes C:\rec\ca...\file.avi, which is 21 characters. A name that
        /// already fits returns its plain length.
        /// </summary>
        private int GetMaxFilePathLength(IEnumerable<RecordFileInfo> filesOfInterest)
        {
            int widthReservedForIndex = 10;
            int widthReservedForScrollBar = 34;

            int maxPathLength = -1;
            string maxPath = "";
            foreach (RecordFileInfo fi in filesOfInterest)
                if (maxPathLength < fi.Name.Length)
                {
                    maxPathLength = fi.Name.Length;
                    maxPath = fi.Name;
                }

            using (Graphics graphics = listViewFiles.CreateGraphics())
            {
                string pathToLog = maxPath;
                int pathLogWidth = listViewFiles.Columns[4].Width - (filesOfInterest.Count() > widthReservedForIndex ? widthReservedForScrollBar : 14);
                if (DataGridViewCell.MeasureTextWidth(graphics, pathToLog, listViewFiles.Font, listViewFiles.Font.Height, TextFormatFlags.Default) > pathLogWidth)
                {
                    string[] parts = pathToLog.Split(new string[] { "\\" }, System.StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length > 1 && pathToLog.Length > 3)
                    {
                        pathToLog = pathToLog.Replace(parts[parts.Length - 1], "");

                        string shorterMidline = pathToLog.Substring(0, pathToLog.Length - 3);
                        pathToLog = shorterMidline + "...\\" + parts[parts.Length - 1];
                        maxPathLength = pathToLog.Length;

                        while (DataGridViewCell.MeasureTextWidth(graphics, pathToLog, listViewFiles.Font, listViewFiles.Font.Height, TextFormatFlags.Default) > pathLogWidth && shorterMidline.Length > 3)
                        {
                            shorterMidline = shorterMidline.Substring(0, shorterMidline.Length - 1);
                            pathToLog = shorterMidline + "...\\" + parts[parts.Length - 1];

                            maxPathLength = pathToLog.Length;
                        }
                    }
                }
            }

            return maxPathLength;
        }

        private void FillWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)//Метод вызывается из bw.ReportProgress
        {
            // Runs on the UI thread. The value is on the bar's scale, not a percentage.
            pbFill.Value = e.ProgressPercentage;
        }

        private void FillWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // This also runs after cancellation and after an exception in DoWork. The exception
            // arrives here as e.Error and is published rather than thrown.
            if (fillWorker != null)
                fillWorker.Dispose();

            if (e.Error != null)
                ExceptionManager.Publish(e.Error);

            // -2 auto-sizes the column, and for the last column WinForms stretches it to the
            // remaining width.
            listViewFiles.Columns[4].Width = -2;
            if (listViewFiles.Items.Count > 0)
                listViewFiles.Items[0].Selected = true;
            listViewFiles.Focus();
        }

        private void btnExit_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private void SourceStreamForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The worker checks CancellationPending before each file, so it stops after the file
            // in progress.
            if (fillWorker != null && fillWorker.IsBusy)
                fillWorker.CancelAsync();
        }

        private void listViewFiles_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            System.Windows.Forms.ListViewHitTestInfo hit = ((System.Windows.Forms.ListView) sender).HitTest(e.X, e.Y);
            if (hit.Item != null)
            {
                if (!hit.Item.Selected)
                    hit.Item.Selected = true;

                try
                {
                    // Only rows whose stream opened during filling get a statistics window. The
                    // stream is fetched again by its full name.
                    if ((bool)hit.Item.Tag)
                    {
                        IFrameStream stream = sourceStream.GetFrameStream((string)hit.Item.SubItems[4].Tag);
                        if (stream != null)
                        {
                            using (FileStatisticForm fileStatisticForm = new FileStatisticForm())
                                fileStatisticForm.ShowDialog(stream);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(ex);
                }
            }
        }

        private void listViewFiles_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            try
            {
                // OwnerDraw is on, so every subitem must either be painted here or set
                // DrawDefault. Unselected rows without a stream get gray text. Any drawing failure
                // falls back to default drawing.
                if (!((bool)e.Item.Tag) && ((e.ItemState & ListViewItemStates.Selected) == 0))
                {
                    ListView listView = (ListView)sender;

                    using (SolidBrush b = new SolidBrush(SystemColors.GrayText))
                        e.Graphics.DrawString(e.SubItem.Text, listView.Font, b, e.Bounds.Left + 4, e.Bounds.Top);
                }
                else
                    e.DrawDefault = true;
            }
            catch
            {
                e.DrawDefault = true;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout, captions and widths come from the form's resources. The code adds the five
        /// columns in row order, enables owner drawing with default headers, and wires the click,
        /// draw and closing handlers. btnExit is the CancelButton, so Esc closes the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(SourceStreamForm));
            this.listViewFiles = new System.Windows.Forms.ListView();
            this.colBegTime = new System.Windows.Forms.ColumnHeader();
            this.colFirstFrame = new System.Windows.Forms.ColumnHeader();
            this.colEndTime = new System.Windows.Forms.ColumnHeader();
            this.colLastFrame = new System.Windows.Forms.ColumnHeader();
            this.colFullName = new System.Windows.Forms.ColumnHeader();
            this.btnExit = new System.Windows.Forms.Button();
            this.lblBegin = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lblEnd = new System.Windows.Forms.Label();
            this.pbFill = new System.Windows.Forms.ProgressBar();
            this.label4 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // listViewFiles
            // 
            componentResourceManager.ApplyResources(this.listViewFiles, "listViewFiles");
            this.listViewFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colBegTime,
            this.colFirstFrame,
            this.colEndTime,
            this.colLastFrame,
            this.colFullName});
            this.listViewFiles.FullRowSelect = true;
            this.listViewFiles.OwnerDraw = true;
            this.listViewFiles.GridLines = true;
            this.listViewFiles.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewFiles.HideSelection = false;
            this.listViewFiles.MultiSelect = false;
            this.listViewFiles.Name = "listViewFiles";
            this.listViewFiles.UseCompatibleStateImageBehavior = false;
            this.listViewFiles.View = System.Windows.Forms.View.Details;
            this.listViewFiles.DrawColumnHeader += (s, e) => e.DrawDefault = true;
            this.listViewFiles.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.listViewFiles_DrawSubItem);
            this.listViewFiles.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listViewFiles_MouseDoubleClick);
            // 
            // colBegTime
            // 
            componentResourceManager.ApplyResources(this.colBegTime, "colBegTime");
            // 
            // colFirstFrame
            // 
            componentResourceManager.ApplyResources(this.colFirstFrame, "colFirstFrame");
            // 
            // colEndTime
            // 
            componentResourceManager.ApplyResources(this.colEndTime, "colEndTime");
            // 
            // colLastFrame
            // 
            componentResourceManager.ApplyResources(this.colLastFrame, "colLastFrame");
            // 
            // colFullName
            // 
            componentResourceManager.ApplyResources(this.colFullName, "colFullName");
            // 
            // btnExit
            // 
            componentResourceManager.ApplyResources(this.btnExit, "btnExit");
            this.btnExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnExit.Name = "btnExit";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // lblBegin
            // 
            componentResourceManager.ApplyResources(this.lblBegin, "lblBegin");
            this.lblBegin.ForeColor = System.Drawing.Color.Blue;
            this.lblBegin.Name = "lblBegin";
            // 
            // label3
            // 
            componentResourceManager.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label1
            // 
            componentResourceManager.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lblEnd
            // 
            componentResourceManager.ApplyResources(this.lblEnd, "lblEnd");
            this.lblEnd.ForeColor = System.Drawing.Color.Blue;
            this.lblEnd.Name = "lblEnd";
            // 
            // pbFill
            // 
            componentResourceManager.ApplyResources(this.pbFill, "pbFill");
            this.pbFill.Name = "pbFill";
            // 
            // label4
            // 
            componentResourceManager.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // SourceStreamForm
            // 
            componentResourceManager.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnExit;
            this.Controls.Add(this.label4);
            this.Controls.Add(this.pbFill);
            this.Controls.Add(this.lblEnd);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblBegin);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.listViewFiles);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SourceStreamForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SourceStreamForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
