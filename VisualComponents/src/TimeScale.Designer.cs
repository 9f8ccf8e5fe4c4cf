namespace VisualComponents
{
    partial class TimeScale
    {
        /// <summary> 
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Обязательный метод для поддержки конструктора - не изменяйте 
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblScale = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.lblMessage = new System.Windows.Forms.Label();
            this.panel = new System.Windows.Forms.Panel();
            this.pbFinger = new System.Windows.Forms.PictureBox();
            this.panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbFinger)).BeginInit();
            this.SuspendLayout();
            // 
            // lblScale
            // 
            this.lblScale.AllowDrop = true;
            this.lblScale.BackColor = System.Drawing.Color.Red;
            this.lblScale.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblScale.Enabled = false;
            this.lblScale.Location = new System.Drawing.Point(18, 9);
            this.lblScale.Name = "lblScale";
            this.lblScale.Size = new System.Drawing.Size(185, 10);
            this.lblScale.TabIndex = 0;
            this.lblScale.Visible = false;
            this.lblScale.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lblScale_MouseDoubleClick);
            // 
            // lblMessage
            // 
            this.lblMessage.AutoSize = true;
            this.lblMessage.BackColor = System.Drawing.SystemColors.Info;
            this.lblMessage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblMessage.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lblMessage.Location = new System.Drawing.Point(6, 26);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(67, 15);
            this.lblMessage.TabIndex = 2;
            this.lblMessage.Text = "Сообщение";
            this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblMessage.Visible = false;
            // 
            // panel
            // 
            this.panel.AllowDrop = true;
            this.panel.Controls.Add(this.pbFinger);
            this.panel.Controls.Add(this.lblMessage);
            this.panel.Controls.Add(this.lblScale);
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(0, 0);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(209, 28);
            this.panel.TabIndex = 4;
            this.panel.DragDrop += new System.Windows.Forms.DragEventHandler(this.panel_DragDrop);
            this.panel.DragEnter += new System.Windows.Forms.DragEventHandler(this.panel_DragEnter);
            this.panel.DragOver += new System.Windows.Forms.DragEventHandler(this.panel_DragOver);
            this.panel.DragLeave += new System.EventHandler(this.panel_DragLeave);
            this.panel.Paint += new System.Windows.Forms.PaintEventHandler(this.panel_Paint);
            this.panel.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.panel_MouseDoubleClick);
            this.panel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel_MouseDown);
            this.panel.MouseLeave += new System.EventHandler(this.panel_MouseLeave);
            this.panel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel_MouseMove);
            this.panel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panel_MouseUp);
            // 
            // pbFinger
            // 
            this.pbFinger.BackColor = System.Drawing.Color.Transparent;
            this.pbFinger.Image = global::VisualComponents.Properties.Resources.SliderNormal;
            this.pbFinger.Location = new System.Drawing.Point(6, 3);
            this.pbFinger.Name = "pbFinger";
            this.pbFinger.Size = new System.Drawing.Size(10, 23);
            this.pbFinger.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbFinger.TabIndex = 3;
            this.pbFinger.TabStop = false;
            this.pbFinger.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pbFinger_MouseDown);
            this.pbFinger.MouseEnter += new System.EventHandler(this.pbFinger_MouseEnter);
            this.pbFinger.MouseLeave += new System.EventHandler(this.pbFinger_MouseLeave);
            this.pbFinger.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pbFinger_MouseUp);
            // 
            // TimeScale
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.panel);
            this.Name = "TimeScale";
            this.Size = new System.Drawing.Size(209, 28);
            this.Load += new System.EventHandler(this.TimeScale_Load);
            this.EnabledChanged += new System.EventHandler(this.TimeScale_EnabledChanged);
            this.panel.ResumeLayout(false);
            this.panel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbFinger)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lblScale;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Panel panel;
        private System.Windows.Forms.PictureBox pbFinger;
    }
}
