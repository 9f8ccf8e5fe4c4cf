/*
 * Provides the dialog that shows a record search camera by camera and holds the user until it is
 * finished or abandoned. The constructor creates the controller; Load fills the grid and starts
 * the search. Every close goes through FormClosing, where the controller's EndTask decides whether
 * the close may proceed. The controller calls back through the IAsyncFileLoaderProgressForm
 * methods on the UI thread, and FoundRecords exposes the results after the form closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.IPVisorMultiplayer
{
    /// <summary>
    /// Форма выполнения асинхронной работы по получения списка записей с камер.
    /// На выходе, при успешном выполнении, получаем extended информацию о записях в камерах.
    /// </summary>
    public class AsyncFileLoaderProgressForm : Form, IAsyncFileLoaderProgressForm
    {
        protected AsyncFileLoaderController controller = null;
        /// <summary>
        /// The label's text from the resources, captured at Load. The elapsed time is appended to
        /// it.
        /// </summary>
        private string baseLabelText = "";

        /// <summary>
        /// Нормальный цвет текста информации о бработке камеры. По умолчанию - черный
        /// </summary>
        public virtual Color NormalForeColor { get; set; } = Color.Black;

        /// <summary>
        /// Color of text of search information on camera in case an error occurred. Defult value is Red
        /// </summary>
        public virtual Color ErrorForeColor { get; set; } = Color.Red;

        /// <summary>
        /// FormProgress class construction.
        /// </summary>
        /// <param name="searchTaskList"></param>
        public AsyncFileLoaderProgressForm(List<SearchRecordRequest> searchTaskList)
        {
            InitializeComponent();
            this.Icon = OEMResources.Items.FormIcon;
            // The controller only checks its arguments here. It touches the controls first in
            // Load.
            controller = new AsyncFileLoaderController(this, searchTaskList);
        }
        /// <summary>
        /// Event for Form Load. Initialises controller for the working process with snapshots and records.
        /// </summary>
        protected virtual void AsyncFileLoaderProgressForm_Load(object sender, EventArgs e)
        {
            baseLabelText = this.lblTimeElapsed.Text;
            this.lblTimeElapsed.Text = baseLabelText + new TimeSpan(0, 0, 0);

            // Rows must exist before StartTask, because progress reports and a replayed running
            // search look rows up by device key.
            controller.InitCameraList(this.recordsDGV.Rows, this.colSysDeviceName, this.colDeviceName, this.colFilesNumber);
            controller.StartTask();
        }
        /// <summary>
        /// Event FormClosing implementation. Form closing is possible only if controller is complete
        /// </summary>
        protected virtual void AsyncFileLoaderProgressForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // When a progress or completion handler is busy, the close is cancelled and the form
            // is disabled to block further clicks. The controller's handler repeats the close once
            // it finishes.
            if (!controller.EndTask())
            {
                this.Enabled = false;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Event btnCancel.Click implementation. Closing form.
        /// </summary>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            // Goes through FormClosing like any other close.
            Close();
        }

        /// <summary>
        /// Holds the full results after completion, or partial results when the form was closed
        /// early.
        /// </summary>
        public List<CameraRecordList> FoundRecords
        {
            get { return controller.FoundRecords; }
        }

        public void SetElapsedTime(TimeSpan elapsedTime)
        {
            this.lblTimeElapsed.Text = baseLabelText + elapsedTime.ToString();
        }

        public void SetBtnCancelText(string text)
        {
            this.btnCancel.Text = text;
        }

        public DataGridViewRowCollection GetReportProgressTemplate(out DataGridViewColumn colSysDeviceName, out DataGridViewColumn colDeviceName, out DataGridViewColumn colFilesNumberName)
        {
            colSysDeviceName = this.colSysDeviceName;
            colDeviceName = this.colDeviceName;
            colFilesNumberName = this.colFilesNumber;

            return this.recordsDGV.Rows;
        }

        /// <summary>
        /// Overwrites the count column of every row, for example with the
        /// waiting-for-previous-search message.
        /// </summary>
        public void ReportControllerStatus(string status)
        {
            foreach (DataGridViewRow row in this.recordsDGV.Rows)
            {
                row.Cells[this.colFilesNumber.Name].Value = status;
            }
        }


        #region --=== WinForm Component Design Editor Properties ====--
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        protected System.Windows.Forms.DataGridView recordsDGV;
        private System.Windows.Forms.Button btnCancel;
        protected System.Windows.Forms.Label lblTimeElapsed;
        protected System.Windows.Forms.DataGridViewTextBoxColumn colDeviceName;
        /// <summary>
        /// Holds the device key, the camera name plus "_sn" for snapshot searches, that the
        /// controller matches rows by.
        /// </summary>
        protected System.Windows.Forms.DataGridViewTextBoxColumn colSysDeviceName;
        protected System.Windows.Forms.DataGridViewTextBoxColumn colFilesNumber;

        private System.ComponentModel.IContainer components;

        protected virtual void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AsyncFileLoaderProgressForm));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.recordsDGV = new System.Windows.Forms.DataGridView();
            this.colDeviceName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSysDeviceName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colFilesNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblTimeElapsed = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.recordsDGV)).BeginInit();
            this.SuspendLayout();
            // 
            // recordsDGV
            // 
            resources.ApplyResources(this.recordsDGV, "recordsDGV");
            this.recordsDGV.AllowUserToAddRows = false;
            this.recordsDGV.AllowUserToDeleteRows = false;
            this.recordsDGV.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = Color.FromArgb(224, 224, 224);
            dataGridViewCellStyle1.SelectionBackColor = Color.FromArgb(224, 224, 224);
            this.recordsDGV.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.recordsDGV.BackgroundColor = System.Drawing.Color.White;
            this.recordsDGV.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.recordsDGV.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colDeviceName,
            this.colSysDeviceName,
            this.colFilesNumber});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.recordsDGV.DefaultCellStyle = dataGridViewCellStyle2;
            this.recordsDGV.MultiSelect = false;
            this.recordsDGV.Name = "recordsDGV";
            this.recordsDGV.ReadOnly = true;
            this.recordsDGV.RowHeadersVisible = false;
            this.recordsDGV.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // colDeviceName
            // 
            this.colDeviceName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.colDeviceName, "colDeviceName");
            this.colDeviceName.Name = "colDeviceName";
            this.colDeviceName.ReadOnly = true;
            this.colDeviceName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colSysDeviceName
            // 
            resources.ApplyResources(this.colSysDeviceName, "colSysDeviceName");
            this.colSysDeviceName.Name = "colSysDeviceName";
            this.colSysDeviceName.ReadOnly = true;
            // 
            // colFilesNumber
            // 
            this.colFilesNumber.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colFilesNumber.FillWeight = 70F;
            resources.ApplyResources(this.colFilesNumber, "colFilesNumber");
            this.colFilesNumber.Name = "colFilesNumber";
            this.colFilesNumber.ReadOnly = true;
            this.colFilesNumber.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblTimeElapsed
            // 
            resources.ApplyResources(this.lblTimeElapsed, "lblTimeElapsed");
            this.lblTimeElapsed.Name = "lblTimeElapsed";
            // 
            // AsyncFileLoaderProgressForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblTimeElapsed);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.recordsDGV);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AsyncFileLoaderProgressForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AsyncFileLoaderProgressForm_FormClosing);
            this.Load += new System.EventHandler(this.AsyncFileLoaderProgressForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.recordsDGV)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Explicit interface member, so the controller can close the form through
        /// IAsyncFileLoaderProgressForm. The close still runs FormClosing.
        /// </summary>
        void IAsyncFileLoaderProgressForm.Close()
        {
            Close();
        }
        #endregion
    }
}
