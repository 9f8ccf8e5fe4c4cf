using System;
using System.Drawing;
using System.Windows.Forms;

namespace Peldatro.Intercom.Forms
{
    partial class AsyncFileLoaderProgressForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AsyncFileLoaderProgressForm));
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            this.recordsDGV = new System.Windows.Forms.DataGridView();
            this.colDeviceName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSysDeviceName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colFilesNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lblTimeElapsed = new System.Windows.Forms.Label();
            this.btnCancel = new XCtrls_i.BitmapButton();
            this.pStatus = new System.Windows.Forms.Panel();
            this.pMid = new System.Windows.Forms.Panel();
            this.header = new Peldatro.Intercom.Components.FormHeader();
            ((System.ComponentModel.ISupportInitialize)(this.recordsDGV)).BeginInit();
            this.pStatus.SuspendLayout();
            this.pMid.SuspendLayout();
            this.SuspendLayout();
            // 
            // recordsDGV
            // 
            this.recordsDGV.AllowUserToAddRows = false;
            this.recordsDGV.AllowUserToDeleteRows = false;
            this.recordsDGV.AllowUserToResizeColumns = false;
            this.recordsDGV.AllowUserToResizeRows = false;
            this.recordsDGV.BackgroundColor = Color.FromArgb(45, 45, 45);
            this.recordsDGV.BorderStyle = BorderStyle.None;
            this.recordsDGV.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = Color.FromArgb(45, 45, 45);
            dataGridViewCellStyle1.Font = new Font("Segoe UI", 9.75F);
            dataGridViewCellStyle1.ForeColor = SystemColors.Control;
            dataGridViewCellStyle1.SelectionBackColor = SystemColors.AppWorkspace;
            dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            this.recordsDGV.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.recordsDGV, "recordsDGV");
            this.recordsDGV.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.recordsDGV.Columns.AddRange(new DataGridViewColumn[] {
            this.colDeviceName,
            this.colSysDeviceName,
            this.colFilesNumber});
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = Color.FromArgb(45, 45, 45);
            dataGridViewCellStyle2.Font = new Font("Segoe UI", 9.75F);
            dataGridViewCellStyle2.ForeColor = SystemColors.ControlLight;
            dataGridViewCellStyle2.SelectionBackColor = SystemColors.AppWorkspace;
            dataGridViewCellStyle2.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
            this.recordsDGV.DefaultCellStyle = dataGridViewCellStyle2;
            this.recordsDGV.EditMode = DataGridViewEditMode.EditProgrammatically;
            this.recordsDGV.EnableHeadersVisualStyles = false;
            this.recordsDGV.GridColor = Color.FromArgb(81, 81, 81);
            this.recordsDGV.Name = "recordsDGV";
            this.recordsDGV.ReadOnly = true;
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = SystemColors.Control;
            dataGridViewCellStyle3.Font = new Font("Segoe UI", 9.75F);
            dataGridViewCellStyle3.ForeColor = SystemColors.Control;
            dataGridViewCellStyle3.SelectionBackColor = SystemColors.AppWorkspace;
            dataGridViewCellStyle3.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = DataGridViewTriState.True;
            this.recordsDGV.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.recordsDGV.RowHeadersVisible = false;
            // 
            // colDeviceName
            // 
            this.colDeviceName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.colDeviceName.FillWeight = 50F;
            resources.ApplyResources(this.colDeviceName, "colDeviceName");
            this.colDeviceName.Name = "colDeviceName";
            this.colDeviceName.ReadOnly = true;
            // 
            // colSysDeviceName
            // 
            resources.ApplyResources(this.colSysDeviceName, "colSysDeviceName");
            this.colSysDeviceName.Name = "colSysDeviceName";
            this.colSysDeviceName.ReadOnly = true;
            // 
            // colFilesNumber
            // 
            this.colFilesNumber.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.colFilesNumber.FillWeight = 50F;
            resources.ApplyResources(this.colFilesNumber, "colFilesNumber");
            this.colFilesNumber.Name = "colFilesNumber";
            this.colFilesNumber.ReadOnly = true;
            // 
            // lblTimeElapsed
            // 
            resources.ApplyResources(this.lblTimeElapsed, "lblTimeElapsed");
            this.lblTimeElapsed.ForeColor = SystemColors.Control;
            this.lblTimeElapsed.Name = "lblTimeElapsed";
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.AutoUnclampOnTimeout = true;
            this.btnCancel.BackColor = Color.FromArgb(45, 45, 45);
            this.btnCancel.BackgroundDisplayed = true;
            this.btnCancel.BorderColor = Color.Transparent;
            this.btnCancel.BorderDisplayed = false;
            this.btnCancel.ClampDelay = 0;
            this.btnCancel.FlatAppearance.BorderSize = 0;
            this.btnCancel.FocusRectangleEnabled = false;
            this.btnCancel.ForeColor = SystemColors.Control;
            this.btnCancel.ImageBorderColor = Color.Transparent;
            this.btnCancel.ImageBorderEnabled = false;
            this.btnCancel.ImageClampedMouseOver = null;
            this.btnCancel.ImageDropShadow = false;
            this.btnCancel.ImageFocused = null;
            this.btnCancel.ImageInactive = null;
            this.btnCancel.ImageMouseOver = global::Peldatro.Intercom.Properties.Resources.FrameHorisontalOver;
            this.btnCancel.ImageNormal = global::Peldatro.Intercom.Properties.Resources.FrameHorisontalNormal;
            this.btnCancel.ImagePressed = global::Peldatro.Intercom.Properties.Resources.FrameHorisontalPressed;
            this.btnCancel.InnerBorderColor = Color.Transparent;
            this.btnCancel.InnerBorderColor_Focus = Color.Transparent;
            this.btnCancel.InnerBorderColor_MouseOver = Color.Transparent;
            this.btnCancel.InnerBorderEnabled = false;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.OffsetPressedContent = false;
            this.btnCancel.StretchImage = true;
            this.btnCancel.TextDropShadow = true;
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // pStatus
            // 
            this.pStatus.Controls.Add(this.lblTimeElapsed);
            this.pStatus.Controls.Add(this.btnCancel);
            resources.ApplyResources(this.pStatus, "pStatus");
            this.pStatus.Name = "pStatus";
            // 
            // pMid
            // 
            this.pMid.Controls.Add(this.recordsDGV);
            resources.ApplyResources(this.pMid, "pMid");
            this.pMid.Name = "pMid";
            // 
            // header
            // 
            this.header.BackColor = Color.FromArgb(81, 81, 81);
            this.header.BtCloseVisible = true;
            this.header.BtMaximizeVisible = false;
            this.header.BtMinimizeVisible = false;
            resources.ApplyResources(this.header, "header");
            this.header.DisableMove = false;
            this.header.IconMouseOver = null;
            this.header.IconMousePressed = null;
            this.header.IconNormal = global::Peldatro.Intercom.Properties.Resources.SettingsNormal;
            this.header.Name = "header";
            this.header.Parent = this;
            // 
            // AsyncFileLoaderProgressForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(45, 45, 45);
            this.Controls.Add(this.pMid);
            this.Controls.Add(this.pStatus);
            this.Controls.Add(this.header);
            this.ForeColor = SystemColors.ControlLight;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "AsyncFileLoaderProgressForm";
            this.FormClosing += new FormClosingEventHandler(this.AsyncFileLoaderProgressForm_FormClosing);
            this.Load += new EventHandler(this.AsyncFileLoaderProgressForm_Load);
            this.Paint += new PaintEventHandler(this.AsyncFileLoaderProgressForm_Paint);
            ((System.ComponentModel.ISupportInitialize)(this.recordsDGV)).EndInit();
            this.pStatus.ResumeLayout(false);
            this.pStatus.PerformLayout();
            this.pMid.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private DataGridView recordsDGV;
        private Label lblTimeElapsed;
        private XCtrls_i.BitmapButton btnCancel;
        private Panel pStatus;
        private Panel pMid;
        private DataGridViewTextBoxColumn colDeviceName;
        private DataGridViewTextBoxColumn colSysDeviceName;
        private DataGridViewTextBoxColumn colFilesNumber;
        private Components.FormHeader header;
    }
}
