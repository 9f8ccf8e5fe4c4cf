namespace VisualComponents
{
    partial class NotificationForm
    {
        /// <summary>
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox Icon_pbx;
        private System.Windows.Forms.Label caption_lbl;
        private System.Windows.Forms.Label text_lbl;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.Icon_pbx = new System.Windows.Forms.PictureBox();
            this.caption_lbl = new System.Windows.Forms.Label();
            this.text_lbl = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.Icon_pbx)).BeginInit();
            this.SuspendLayout();
            // 
            // Icon_pbx
            // 
            this.Icon_pbx.Location = new System.Drawing.Point(12, 12);
            this.Icon_pbx.Margin = new System.Windows.Forms.Padding(0);
            this.Icon_pbx.Name = "Icon_pbx";
            this.Icon_pbx.Size = new System.Drawing.Size(48, 48);
            this.Icon_pbx.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.Icon_pbx.TabIndex = 0;
            this.Icon_pbx.TabStop = false;
            // 
            // caption_lbl
            // 
            this.caption_lbl.AutoSize = true;
            this.caption_lbl.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.caption_lbl.Location = new System.Drawing.Point(65, 6);
            this.caption_lbl.MinimumSize = new System.Drawing.Size(150, 37);
            this.caption_lbl.Name = "caption_lbl";
            this.caption_lbl.Size = new System.Drawing.Size(150, 37);
            this.caption_lbl.TabIndex = 1;
            // 
            // text_lbl
            // 
            this.text_lbl.AutoSize = true;
            this.text_lbl.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.text_lbl.Location = new System.Drawing.Point(66, 27);
            this.text_lbl.MinimumSize = new System.Drawing.Size(150, 25);
            this.text_lbl.Name = "text_lbl";
            this.text_lbl.Size = new System.Drawing.Size(150, 25);
            this.text_lbl.TabIndex = 2;
            this.text_lbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // NotificationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Gray;
            this.ClientSize = new System.Drawing.Size(230, 72);
            this.Controls.Add(this.text_lbl);
            this.Controls.Add(this.Icon_pbx);
            this.Controls.Add(this.caption_lbl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "NotificationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "NotificationForm";
            this.Load += new System.EventHandler(this.NotificationForm_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.NotificationForm_Paint);
            ((System.ComponentModel.ISupportInitialize)(this.Icon_pbx)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
