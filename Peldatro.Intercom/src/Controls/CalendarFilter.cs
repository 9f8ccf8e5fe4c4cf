/*
 * Shows a month as a six-week grid of day tiles and keeps the selected days in sync with its
 * owner. SelectDays and tile clicks change the selection, and both go through
 * OnCalendarFilterChanged, which repaints and raises the event. HighlightDates only supplies the
 * days that hold records and repaints, without raising the event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Peldatro.Intercom.Controls
{
    /// <summary>
    /// A month of day tiles filtering records by day: days that hold records are marked, a click
    /// selects a day (Ctrl+click adds or removes one) and the arrows of the header turn the month.
    /// The selected days are reported through CalendarFilterChanged.
    /// </summary>
    public class CalendarFilter : UserControl
    {
        /// <summary>
        /// Always the first day of the shown month, at midnight, so the tile dates built from it
        /// carry no time part.
        /// </summary>
        private DateTime _month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        private List<DateTime> _highlighted = new List<DateTime>();
        private readonly List<DateTime> _selected = new List<DateTime>();

        public event CalendarFilterChangedHandler CalendarFilterChanged;

        public CalendarFilter()
        {
            DoubleBuffered = true;
        }

        /// <summary>
        /// Times are stripped and duplicates dropped. The view jumps to the month of the latest
        /// day, and an empty list keeps the current month.
        /// </summary>
        public void SelectDays(List<DateTime> days)
        {
            _selected.Clear();
            _selected.AddRange(days.Select(d => d.Date).Distinct());
            if (days.Count > 0)
                _month = new DateTime(days.Max().Year, days.Max().Month, 1);
            OnCalendarFilterChanged();
        }

        public void HighlightDates(List<DateTime> dates, bool preserveSelectedDays)
        {
            // The caller's list is kept by reference and is read on every repaint.
            _highlighted = dates;
            if (!preserveSelectedDays)
                _selected.Clear();
            Invalidate();
        }

        private int HeaderHeight
        {
            // For example, a height of 240 gives a 30 px header and tiles (240 - 30) / 6 = 35 px
            // high.
            get { return Height / 8; }
        }

        private DateTime FirstTileDate
        {
            // Goes back to the Monday on or before the first day: Sunday (0) gives 6 days back,
            // Monday gives 0, Wednesday gives 2.
            get { return _month.AddDays(-(((int)_month.DayOfWeek + 6) % 7)); }
        }

        private Rectangle TileRect(int i)
        {
            int w = Width / 7, h = (Height - HeaderHeight) / 6;
            // Tiles run row by row: tile 9 is column 2 of row 1.
            return new Rectangle(i % 7 * w, HeaderHeight + i / 7 * h, w, h);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var centre = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
            var header = new Rectangle(0, 0, Width, HeaderHeight);
            using (var bold = new Font(Font, FontStyle.Bold))
            using (var fore = new SolidBrush(ForeColor))
            {
                e.Graphics.DrawString("◄", Font, fore, new Rectangle(0, 0, Width / 7, HeaderHeight), centre);
                e.Graphics.DrawString("►", Font, fore, new Rectangle(Width - Width / 7, 0, Width / 7, HeaderHeight), centre);
                e.Graphics.DrawString(_month.ToString("MMMM yyyy", CultureInfo.CurrentUICulture), bold, fore, header, centre);
                // Six weeks of 42 tiles cover any month, whatever weekday it starts on.
                for (int i = 0; i < 42; i++)
                {
                    DateTime day = FirstTileDate.AddDays(i);
                    Rectangle r = TileRect(i);
                    bool hasRecords = _highlighted.ContainsOne(day, day.AddDays(1));
                    if (hasRecords)
                        e.Graphics.FillRectangle(Brushes.SteelBlue, Rectangle.Inflate(r, -1, -1));
                    e.Graphics.DrawString(day.Day.ToString(), hasRecords ? bold : Font, day.Month == _month.Month ? fore : Brushes.Gray, r, centre);
                    if (_selected.Contains(day))
                        e.Graphics.DrawRectangle(Pens.Red, Rectangle.Inflate(r, -1, -1));
                }
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Y < HeaderHeight)
            {
                // Only the outer seventh on each side turns the month. A click in the middle just
                // repaints.
                if (e.X < Width / 7 || e.X >= Width - Width / 7)
                    _month = _month.AddMonths(e.X < Width / 7 ? -1 : 1);
                Invalidate();
                return;
            }
            int i = Enumerable.Range(0, 42).FirstOrDefault(t => TileRect(t).Contains(e.Location));
            DateTime day = FirstTileDate.AddDays(i);
            // Without Ctrl the list is emptied first, so Remove fails and the clicked day becomes
            // the only selection. With Ctrl the day is toggled.
            if ((ModifierKeys & Keys.Control) == 0)
                _selected.Clear();
            if (!_selected.Remove(day))
                _selected.Add(day);
            OnCalendarFilterChanged();
        }

        private void OnCalendarFilterChanged()
        {
            Invalidate();
            if (CalendarFilterChanged != null)
                CalendarFilterChanged(new List<DateTime>(_selected));
        }
    }
}
