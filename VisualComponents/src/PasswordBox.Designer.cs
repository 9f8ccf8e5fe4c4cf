namespace VisualComponents
{
    partial class PasswordBox
    {
        /// <summary> 
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox tb;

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

        #region Component Designer generated code

        /// <summary> 
        /// Обязательный метод для поддержки конструктора - не изменяйте 
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.tb = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // tb
            // 
            this.tb.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tb.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tb.Location = new System.Drawing.Point(0, 0);
            this.tb.Margin = new System.Windows.Forms.Padding(0);
            this.tb.Name = "tb";
            this.tb.PasswordChar = '*';
            this.tb.Size = new System.Drawing.Size(113, 13);
            this.tb.TabIndex = 0;
            this.tb.TextChanged += new System.EventHandler(this.tb_TextChanged);
            this.tb.Enter += new System.EventHandler(this.tb_Enter);
            this.tb.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tb_KeyDown);
            this.tb.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tb_KeyPress);
            this.tb.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tb_KeyUp);
            this.tb.Leave += new System.EventHandler(this.tb_Leave);
            // 
            // PasswordBox
            // 
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.tb);
            this.Name = "PasswordBox";
            this.Size = new System.Drawing.Size(113, 19);
            this.EnabledChanged += new System.EventHandler(this.PasswordBox_EnabledChanged);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PasswordBox_MouseDown);
            this.MouseLeave += new System.EventHandler(this.PasswordBox_MouseLeave);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PasswordBox_MouseUp);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
