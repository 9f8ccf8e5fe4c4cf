/*
 * A small clock control that shows the current date in one label and the current time in another,
 * both filled in once from DateTime.Now when the control is constructed. On Load it creates and
 * starts a System.Timers.Timer that fires every second and has updateTimer_Elapsed attached to its
 * Elapsed event. The TimeInTop property swaps the two labels' vertical positions, so either the
 * date or the time is shown on the upper line. Dispose stops the timer, detaches the handler and
 * disposes the timer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Timers;
using System.Windows.Forms;

namespace VisualComponents
{
    public class SimpleDigitalClock : UserControl
    {
        /// <summary>
        /// Backing field for TimeInTop; false matches the designer layout, where lbDate sits at Y=3
        /// above lbTime at Y=19.
        /// </summary>
        private bool timeInTop = false;


        #region Свойства
        [Browsable(true)]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool TimeInTop
        {
            get { return timeInTop; }
            set
            {
                // The flag is stored first, and then the labels' Y coordinates are swapped only if
                // the current order disagrees with it. X positions are kept. Setting the value the
                // layout already has does nothing. For example, with time at Y=3 and date at Y=19,
                // setting false moves time to 19 and date to 3.
                timeInTop = value;
                if (!value)
                {
                    if (lbTime.Location.Y < lbDate.Location.Y)
                    {
                        int yPos = lbTime.Location.Y;
                        lbTime.Location = new Point(lbTime.Location.X, lbDate.Location.Y);
                        lbDate.Location = new Point(lbDate.Location.X, yPos);
                    }
                }
                else
                {
                    if (lbTime.Location.Y > lbDate.Location.Y)
                    {
                        int yPos = lbTime.Location.Y;
                        lbTime.Location = new Point(lbTime.Location.X, lbDate.Location.Y);
                        lbDate.Location = new Point(lbDate.Location.X, yPos);
                    }
                }
        } }
        #endregion

        public SimpleDigitalClock()
        {
            InitializeComponent();

            InitControls();
        }

        private void InitControls()
        {
            // Both labels are stretched to the control's width at construction (118 with the
            // designer size), so their centred text is centred across the whole control.
            lbDate.Width = Width;
            lbTime.Width = Width;
            lbDate.TextAlign = lbTime.TextAlign = ContentAlignment.MiddleCenter;
            // The date and time use the current culture's long formats and are captured only here.
            lbDate.Text = DateTime.Now.ToLongDateString();
            lbTime.Text = DateTime.Now.ToLongTimeString();
        }

        private void DigitalClock_Load(object sender, EventArgs e)
        {
            // The timer has no SynchronizingObject, so System.Timers raises Elapsed on a
            // thread-pool thread and not on the UI thread.
            updateTimer = new System.Timers.Timer();
            updateTimer.Elapsed += new ElapsedEventHandler(updateTimer_Elapsed);
            // The interval is in milliseconds, so this is one tick per second.
            updateTimer.Interval = 1000;
            updateTimer.Start();
        }

        #region Timer events

        private void updateTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
        }
        #endregion

        #region Methods Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The timer is stopped before its handler is detached and it is disposed. Setting the
            // field to null makes a second Dispose call skip this block.
            if (disposing && updateTimer != null)
            {
                updateTimer.Stop();
                updateTimer.Elapsed -= new ElapsedEventHandler(updateTimer_Elapsed);
                updateTimer.Dispose();
                updateTimer = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbDate = new System.Windows.Forms.Label();
            this.lbTime = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lbDate
            // 
            this.lbDate.Location = new System.Drawing.Point(4, 3);
            this.lbDate.Name = "lbDate";
            this.lbDate.Size = new System.Drawing.Size(53, 13);
            this.lbDate.TabIndex = 0;
            this.lbDate.Text = "Дата";
            this.lbDate.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbTime
            // 
            this.lbTime.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lbTime.Location = new System.Drawing.Point(4, 19);
            this.lbTime.Name = "lbTime";
            this.lbTime.Size = new System.Drawing.Size(55, 13);
            this.lbTime.TabIndex = 1;
            this.lbTime.Text = "Время";
            this.lbTime.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // SimpleDigitalClock
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lbTime);
            this.Controls.Add(this.lbDate);
            this.Name = "DigitalClock";
            this.Size = new System.Drawing.Size(118, 35);
            this.Load += new System.EventHandler(this.DigitalClock_Load);
            this.ResumeLayout(false);
        }


        private System.ComponentModel.IContainer components;


        #region Controls

        private Label lbDate;
        private Label lbTime;
        private System.Timers.Timer updateTimer = null;
        #endregion
        #endregion
    }
}
