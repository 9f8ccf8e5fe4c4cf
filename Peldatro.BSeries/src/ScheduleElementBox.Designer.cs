using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Peldatro.BSeries
{
    public partial class ScheduleElementBox : System.Windows.Forms.Panel
    {

        #region IContainer
        private IContainer components;
        #endregion

        #region Forms components
        private DateTimePicker scheduleEndDTP;
        private DateTimePicker scheduleStartDTP;
        private CheckBox scheduleCheckBox;
        private TableLayoutPanel scheduleTLP;
        #endregion

        private void InitializeComponent()
        {
            this.scheduleEndDTP = new System.Windows.Forms.DateTimePicker();
            this.scheduleStartDTP = new System.Windows.Forms.DateTimePicker();
            this.scheduleCheckBox = new System.Windows.Forms.CheckBox();
            this.scheduleTLP = new System.Windows.Forms.TableLayoutPanel();
            this.scheduleTLP.SuspendLayout();
            this.SuspendLayout();
            // 
            // scheduleEndDTP
            // 
            this.scheduleEndDTP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.scheduleEndDTP.CustomFormat = "HH:mm";
            this.scheduleEndDTP.Enabled = false;
            this.scheduleEndDTP.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.scheduleEndDTP.Location = new System.Drawing.Point(170, 3);
            this.scheduleEndDTP.MaximumSize = new System.Drawing.Size(80, 20);
            this.scheduleEndDTP.MinimumSize = new System.Drawing.Size(50, 20);
            this.scheduleEndDTP.Name = "scheduleEndDTP";
            this.scheduleEndDTP.ShowUpDown = true;
            this.scheduleEndDTP.Size = new System.Drawing.Size(62, 20);
            this.scheduleEndDTP.TabIndex = 3;
            this.scheduleEndDTP.Tag = "1";
            this.scheduleEndDTP.ValueChanged += new System.EventHandler(this.scheduleEndDTP_ValueChanged);
            // 
            // scheduleStartDTP
            // 
            this.scheduleStartDTP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.scheduleStartDTP.CustomFormat = "HH:mm";
            this.scheduleStartDTP.Enabled = false;
            this.scheduleStartDTP.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.scheduleStartDTP.Location = new System.Drawing.Point(103, 3);
            this.scheduleStartDTP.MaximumSize = new System.Drawing.Size(80, 20);
            this.scheduleStartDTP.MinimumSize = new System.Drawing.Size(50, 20);
            this.scheduleStartDTP.Name = "scheduleStartDTP";
            this.scheduleStartDTP.ShowUpDown = true;
            this.scheduleStartDTP.Size = new System.Drawing.Size(61, 20);
            this.scheduleStartDTP.TabIndex = 2;
            this.scheduleStartDTP.Tag = "1";
            this.scheduleStartDTP.ValueChanged += new System.EventHandler(this.scheduleStartDTP_ValueChanged);
            // 
            // scheduleCheckBox
            // 
            this.scheduleCheckBox.AutoSize = true;
            this.scheduleCheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scheduleCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.scheduleCheckBox.Location = new System.Drawing.Point(3, 3);
            this.scheduleCheckBox.Name = "scheduleCheckBox";
            this.scheduleCheckBox.Size = new System.Drawing.Size(94, 20);
            this.scheduleCheckBox.TabIndex = 1;
            this.scheduleCheckBox.Tag = "1";
            this.scheduleCheckBox.Text = "День недели";
            this.scheduleCheckBox.UseVisualStyleBackColor = true;
            this.scheduleCheckBox.CheckedChanged += new System.EventHandler(this.scheduleCheckBox_CheckedChanged);
            // 
            // scheduleTLP
            // 
            this.scheduleTLP.ColumnCount = 3;
            this.scheduleTLP.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 42.85715F));
            this.scheduleTLP.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 28.57143F));
            this.scheduleTLP.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 28.57143F));
            this.scheduleTLP.Controls.Add(this.scheduleEndDTP, 2, 0);
            this.scheduleTLP.Controls.Add(this.scheduleCheckBox, 0, 0);
            this.scheduleTLP.Controls.Add(this.scheduleStartDTP, 1, 0);
            this.scheduleTLP.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scheduleTLP.Location = new System.Drawing.Point(0, 0);
            this.scheduleTLP.MaximumSize = new System.Drawing.Size(500, 100);
            this.scheduleTLP.MinimumSize = new System.Drawing.Size(235, 26);
            this.scheduleTLP.Name = "scheduleTLP";
            this.scheduleTLP.RowCount = 1;
            this.scheduleTLP.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.scheduleTLP.Size = new System.Drawing.Size(235, 26);
            this.scheduleTLP.TabIndex = 0;
            // 
            // ScheduleElementBox
            // 
            this.Controls.Add(this.scheduleTLP);
            this.MaximumSize = new System.Drawing.Size(500, 100);
            this.MinimumSize = new System.Drawing.Size(235, 26);
            this.Size = new System.Drawing.Size(235, 26);
            this.scheduleTLP.ResumeLayout(false);
            this.scheduleTLP.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
