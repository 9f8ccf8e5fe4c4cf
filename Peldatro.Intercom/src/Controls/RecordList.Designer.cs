using System.Drawing;
using System.Windows.Forms;

namespace Peldatro.Intercom.Controls
{
    partial class RecordList
    {
        /// <summary>
        ///     Контейнер компонентов
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        ///     Горизонтальная полоса прокрутки списка записей
        /// </summary>
        private CustomHScrollBar scrollBar;

        /// <summary>
        ///     Освобождение используемых ресурсов
        /// </summary>
        /// <param name="disposing">true, если управляемые ресурсы должны быть освобождены</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RecordList));
            this.scrollBar = new CustomHScrollBar();
            this.SuspendLayout();
            // 
            // scrollBar
            // 
            this.scrollBar.BackColor = Color.FromArgb(81, 81, 81);
            resources.ApplyResources(this.scrollBar, "scrollBar");
            this.scrollBar.Name = "scrollBar";
            this.scrollBar.SliderColorMouseOver = Color.FromArgb(140, 140, 140);
            this.scrollBar.SliderColorNormal = Color.FromArgb(45, 45, 45);
            this.scrollBar.SliderThickness = 11;
            // 
            // RecordList
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(45, 45, 45);
            this.Controls.Add(this.scrollBar);
            this.MaximumSize = new Size(10000, 200);
            this.Name = "RecordList";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.RecordList_Load);
            this.MouseEnter += new System.EventHandler(this.RecordList_MouseEnter);
            this.MouseLeave += new System.EventHandler(this.RecordList_MouseLeave);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
