/*
 * Shows a borderless progress dialog while an AsyncFileLoaderController searches for records, and
 * gives the controller access to the grid, the elapsed-time label and the cancel button through
 * IAsyncFileLoaderProgressForm. The constructor creates the controller from the search task list.
 * Load fills the grid through the controller, sizes the form to the row count and then starts the
 * task. Each close attempt asks EndTask first and is cancelled while it returns false.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Peldatro.Intercom.Forms
{
    public partial class AsyncFileLoaderProgressForm : Form, Peldatro.IPVisorMultiplayer.IAsyncFileLoaderProgressForm
    {
        /// <summary>
        /// Keeps the label's designer text so each elapsed time is appended to it rather than to
        /// the previous output.
        /// </summary>
        String baseLabelText = "";
        Peldatro.IPVisorMultiplayer.AsyncFileLoaderController controller;
        Color _normalForeColor = SystemColors.Control;
        Color _errorForeColor = Color.FromArgb(120,0,0);

        /// <summary>
        /// Releases the native icon handle that GetHicon creates.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

#region AsyncFileLoaderProgressForm Initialization
        public AsyncFileLoaderProgressForm(List<Peldatro.IPVisorMultiplayer.SearchRecordRequest> searchTaskList)
        {
            InitializeComponent();
            Text = header.Caption = Messages.LoadRecordsHeader;
            IntPtr hIcon = Properties.Resources.SettingsNormal.GetHicon();
            // The icon is cloned so the form keeps its own copy after the temporary icon and the
            // native handle are released.
            using (Icon tmpIcon = Icon.FromHandle(hIcon))
                Icon = (Icon)tmpIcon.Clone();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                DestroyIcon(hIcon);

            // Created last because the controller receives this fully initialized form.
            controller = new Peldatro.IPVisorMultiplayer.AsyncFileLoaderController(this, searchTaskList);
        }

        private void AsyncFileLoaderProgressForm_Load(object sender, EventArgs e)
        {
            baseLabelText = lblTimeElapsed.Text;
            // A new TimeSpan is zero, so the label starts at 00:00:00.
            lblTimeElapsed.Text = baseLabelText + new TimeSpan();

            controller.InitCameraList(recordsDGV.Rows, colSysDeviceName, colDeviceName, colFilesNumber);
            // Height is four header offsets, the header, the status panel and two more row heights
            // than there are rows; e.g. Top 2, header 30, status 40, three rows of 22 gives
            // 8+30+40+110=188.
            this.Size = new Size(this.Width, this.header.Top * 4 + this.header.Height + this.pStatus.Height + this.recordsDGV.RowTemplate.Height * (this.recordsDGV.Rows.Count + 2));

            controller.StartTask();
        }
#endregion AsyncFileLoaderProgressForm Initialization

        private void AsyncFileLoaderProgressForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // While the task is still running, the form is disabled and the close is cancelled, so
            // a later close must call EndTask again.
            if (!controller.EndTask())
            {
                this.Enabled = false;
                e.Cancel = true;
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

#region Custom Draw

        private void AsyncFileLoaderProgressForm_Paint(object sender, PaintEventArgs e)
        {
            // A 4-pixel pen centred on a rectangle inset by 2 covers the outer 4 pixels; the
            // 1-pixel outline uses Width-1 because DrawRectangle includes its right and bottom
            // edges.
            Rectangle rect = new Rectangle(2, 2, this.Width - 4, this.Height - 4);
            Graphics gr = e.Graphics;

            using (Pen borderPen = new Pen(Color.FromArgb(81, 81, 81), 4))
                gr.DrawRectangle(borderPen, rect);

            rect = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
            using (Pen borderPen = new Pen(Color.FromArgb(32, 32, 32), 1))
                gr.DrawRectangle(borderPen, rect);
        }

#endregion Custom Draw

#region IAsyncFileLoaderProgressForm Members

        public Color NormalForeColor 
        {
            get { return _normalForeColor; }
            set { _normalForeColor = value; } 
        }
        public Color ErrorForeColor 
        {
            get { return _errorForeColor; }
            set { _errorForeColor = value; } 
        }

        public List<Peldatro.IPVisorMultiplayer.CameraRecordList> FoundRecords 
        { 
            get 
            { 
                return controller.FoundRecords; 
            } 
        }

        public void SetElapsedTime(TimeSpan elapsedTime) { lblTimeElapsed.Text = baseLabelText + elapsedTime; }
        public void SetBtnCancelText(String text) { this.btnCancel.Text = text; }

        /// <summary>
        /// Hands out the live row collection and columns so the controller fills the grid directly.
        /// </summary>
        public DataGridViewRowCollection GetReportProgressTemplate(out DataGridViewColumn colSysDeviceName, out DataGridViewColumn colDeviceName, out DataGridViewColumn colFilesNumberName)
        {
            colSysDeviceName = this.colSysDeviceName;
            colDeviceName = this.colDeviceName;
            colFilesNumberName = this.colFilesNumber;
            return this.recordsDGV.Rows;
        }

        void Peldatro.IPVisorMultiplayer.IAsyncFileLoaderProgressForm.Close()
        {
            Close();
        }


        /// <summary>
        /// Writes the same status into the files column of every row.
        /// </summary>
        public void ReportControllerStatus(String status) 
        {
            foreach (DataGridViewRow row in this.recordsDGV.Rows)
                row.Cells[this.colFilesNumber.Name].Value = status;
        }


#endregion

    }
}
