/*
 * A Windows Forms user control that shows the current time above a localized weekday and date, in
 * two stacked labels that refresh once a second. Load starts a thread-pool timer. Each tick picks
 * the weekday name from the D_ properties and posts the label updates to the synchronization
 * context that Load captured, so the text changes happen on the UI thread. Every text change or
 * label resize runs a handler that steps the label's font size by 0.1 until the text fits the
 * label's width. Mouse events on either label are raised again as the control's own events.
 */
namespace Peldatro.Intercom.Components
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using System.Resources;

    using Microsoft.ApplicationBlocks.ExceptionManagement;
    using Peldatro.ApplicationEnviroment;

    public class DTClock : UserControl
    {
        /// <summary>
        /// Load creates this timer with due time 0 and period 1000 ms; a later Load and Dispose
        /// both dispose it.
        /// </summary>
        private System.Threading.Timer Timer;
        /// <summary>
        /// This is the context that was current when Load ran, and every tick posts through it, so
        /// Load must be called on the UI thread, where SynchronizationContext.Current is not null.
        /// </summary>
        private SynchronizationContext syncContext;
        /// <summary>
        /// Localizable, so the designer keeps each weekday name in per-culture resources; an unset
        /// name leaves only a leading space before the date.
        /// </summary>
        [Localizable(true)]
        public String D_Monday { get; set; }
        [Localizable(true)]
        public String D_Tuesday { get; set; }
        [Localizable(true)]
        public String D_Wednesday { get; set; }
        [Localizable(true)]
        public String D_Thursday { get; set; }
        [Localizable(true)]
        public String D_Friday { get; set; }
        [Localizable(true)]
        public String D_Saturday { get; set; }
        [Localizable(true)]
        public String D_Sunday { get; set; }
        private Font date_font;
        private Font time_font;
        private IContainer components;
        private DBTableLayoutPanel tableLayoutPanel1;
        private Label time_lbl;
        private Label date_lbl;
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Description("Возвращает или задает шрифт, которым выводится текущая дата.")]
        public Font Date_font
        {
            get
            {
                return date_font;
            }
            set
            {
                // A null font is ignored and the previous one is kept.
                if (value != null)
                {
                    date_font = value;
                    // The label takes the new family and style but keeps its current size, which
                    // the fitting handlers adjust from; the stored field keeps the size that was
                    // passed in.
                    date_lbl.Font = new Font(value.FontFamily, Math.Abs(date_lbl.Font.Size), value.Style);
                }
            }
        }
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Description("Возвращает или задает шрифт, которым выводится текущее время.")]
        public Font Time_font
        {
            get
            {
                return time_font;
            }
            set
            {
                if (value != null)
                {
                    time_font = value;
                    // Same rule as Date_font: family and style come from the value, and the size
                    // stays the label's current one.
                    time_lbl.Font = new Font(value.FontFamily, Math.Abs(time_lbl.Font.Size), value.Style);
                }
            }
        }

        public DTClock()
        {
            // Both cultures are set on the creating thread before InitializeComponent, so
            // ApplyResources loads the D_ names and the layout for AppCulture; the change stays on
            // that thread afterwards.
            System.Threading.Thread.CurrentThread.CurrentUICulture = ApplicationEnviroment.AppCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = ApplicationEnviroment.AppCulture;
            this.Invalidate();
            this.DoubleBuffered = true;
            this.InitializeComponent();

            // Label-relative coordinates are shifted by the label's Left and Top, which are
            // relative to its parent panel, and then raised as the control's own event; a press at
            // (5,3) on a label at (10,40) is reported at (15,43).
            this.time_lbl.MouseMove += (o, e) => { this.OnMouseMove(new MouseEventArgs(e.Button, e.Clicks, e.X + ((Control)o).Left, e.Y + ((Control)o).Top, e.Delta)); };
            this.time_lbl.MouseDown += (o, e) => { this.OnMouseDown(new MouseEventArgs(e.Button, e.Clicks, e.X + ((Control)o).Left, e.Y + ((Control)o).Top, e.Delta)); };
            this.time_lbl.MouseUp += (o, e) => { this.OnMouseUp(new MouseEventArgs(e.Button, e.Clicks, e.X + ((Control)o).Left, e.Y + ((Control)o).Top, e.Delta)); };
            // The text changes on every tick, so its width can change; this refits the font each
            // time, and not only on resize.
            this.time_lbl.TextChanged += new EventHandler(this.time_lbl_Resize);

            this.date_lbl.MouseMove += (o, e) => { this.OnMouseMove(new MouseEventArgs(e.Button, e.Clicks, e.X + ((Control)o).Left, e.Y + ((Control)o).Top, e.Delta)); };
            this.date_lbl.MouseDown += (o, e) => { this.OnMouseDown(new MouseEventArgs(e.Button, e.Clicks, e.X + ((Control)o).Left, e.Y + ((Control)o).Top, e.Delta)); };
            this.date_lbl.MouseUp += (o, e) => { this.OnMouseUp(new MouseEventArgs(e.Button, e.Clicks, e.X + ((Control)o).Left, e.Y + ((Control)o).Top, e.Delta)); };
            // The date label gets the same forwarding and refit wiring as the time label.
            this.date_lbl.TextChanged += new EventHandler(this.date_lbl_Resize);
        }

        public void Load()
        {
            syncContext = SynchronizationContext.Current;
            // Calling Load again replaces the running timer instead of adding a second one.
            if (Timer != null)
                Timer.Dispose();
            // Due time 0 runs the first tick at once; later ticks follow every 1000 ms on a
            // thread-pool thread.
            Timer = new System.Threading.Timer((System.Threading.TimerCallback)((d) =>
            {
                // The weekday name is chosen on the timer thread and passed as the Post state, so
                // the UI callback reads it from z.
                string WeekDay = String.Empty;
                DateTime dt = DateTime.Now;
                switch (dt.DayOfWeek)
                {
                    case DayOfWeek.Monday:
                        WeekDay = this.D_Monday;
                        break;
                    case DayOfWeek.Tuesday:
                        WeekDay = this.D_Tuesday;
                        break;
                    case DayOfWeek.Wednesday:
                        WeekDay = this.D_Wednesday;
                        break;
                    case DayOfWeek.Thursday:
                        WeekDay = this.D_Thursday;
                        break;
                    case DayOfWeek.Friday:
                        WeekDay = this.D_Friday;
                        break;
                    case DayOfWeek.Saturday:
                        WeekDay = this.D_Saturday;
                        break;
                    case DayOfWeek.Sunday:
                        WeekDay = this.D_Sunday;
                        break;
                }
                // Disposing is only true during disposal, so IsDisposed is also checked to avoid
                // posting to a control that no longer exists.
                if (!this.Disposing && !this.IsDisposed)
                    syncContext.Post(new SendOrPostCallback((z) =>
                        {
                            try
                            {
                                // A 24-hour time with two-digit hours and minutes; for the date, a
                                // weekday of "Mon" gives "Mon " followed by the day, month and
                                // two-digit year, separated by dots.
                                this.time_lbl.Text = DateTime.Now.ToString("HH:mm");
                                this.date_lbl.Text = (z as String) + " " + System.DateTime.Now.ToString("dd.MM.yy");
                            }
                            catch (Exception exc)
                            {
                                // A failure while updating the labels is published through the
                                // exception manager, wrapped with a fixed label, instead of being
                                // thrown into the message loop.
                                ExceptionManager.Publish(new Exception("DTClock.Loading()", exc));
                            }
                        }), WeekDay);
            }), null, 0, 1000);
        }

        protected override void Dispose(bool disposing)
        {
            // The timer is disposed on both the disposing and the finalizer paths, while the
            // designer components are disposed only when disposing is true.
            if (Timer != null) Timer.Dispose();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected void OnResize()
        {
            while (time_lbl.PreferredWidth < this.Width)
                time_lbl.Font = new Font(time_lbl.Font.FontFamily, Math.Abs((float)(time_lbl.Font.Size - 0.1)), time_lbl.Font.Style);
            while ((date_lbl.PreferredWidth + 2) < this.Width)
                date_lbl.Font = new Font(date_lbl.Font.FontFamily, Math.Abs((float)(date_lbl.Font.Size - 0.1)), date_lbl.Font.Style);
        }

        private void time_lbl_Resize(object sender, EventArgs e)
        {
            // Shrink phase: the size drops by 0.1 pt while the text plus an 8 px margin is wider
            // than the label; a label 20 px wide or less ends the loop so the size is not driven
            // toward zero.
            while (time_lbl.PreferredWidth + 8 > time_lbl.Width)
            {
                if (time_lbl.Width <= 20) break;
                time_lbl.Font = new Font(time_lbl.Font.FontFamily, Math.Abs((float)(time_lbl.Font.Size - 0.1)), time_lbl.Font.Style);
            };
            // Grow phase: PreferredWidth is 0 for empty text, and that check stops endless growth;
            // with a width of 100 and a preferred width of 80, the size rises until the preferred
            // width reaches about 92.
            while (time_lbl.PreferredWidth + 8 < time_lbl.Width && time_lbl.PreferredWidth != 0 && time_lbl.Width > 20)
                time_lbl.Font = new Font(time_lbl.Font.FontFamily, Math.Abs((float)(time_lbl.Font.Size + 0.1)), time_lbl.Font.Style);
        }

        private void date_lbl_Resize(object sender, EventArgs e)
        {
            // The same two-phase fit as the time label, with a 3 px margin instead of 8.
            while (date_lbl.PreferredWidth + 3 > date_lbl.Width)
            {
                if (date_lbl.Width <= 20) break;
                date_lbl.Font = new Font(date_lbl.Font.FontFamily, Math.Abs((float)(date_lbl.Font.Size - 0.1)), date_lbl.Font.Style);
            };
            while (date_lbl.PreferredWidth + 3 < date_lbl.Width && date_lbl.PreferredWidth != 0 && date_lbl.Width > 20)
                date_lbl.Font = new Font(date_lbl.Font.FontFamily, Math.Abs((float)(date_lbl.Font.Size + 0.1)), date_lbl.Font.Style);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DTClock));
            this.tableLayoutPanel1 = new DBTableLayoutPanel(this.components);
            this.time_lbl = new Label();
            this.date_lbl = new Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = Color.Transparent;
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.time_lbl, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.date_lbl, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // time_lbl
            // 
            resources.ApplyResources(this.time_lbl, "time_lbl");
            this.time_lbl.BackColor = Color.Transparent;
            this.time_lbl.Name = "time_lbl";
            this.time_lbl.Resize += new EventHandler(this.time_lbl_Resize);
            // 
            // date_lbl
            // 
            resources.ApplyResources(this.date_lbl, "date_lbl");
            this.date_lbl.BackColor = Color.Transparent;
            this.date_lbl.Name = "date_lbl";
            this.date_lbl.Resize += new EventHandler(this.date_lbl_Resize);
            // 
            // DTClock
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Transparent;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "DTClock";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
