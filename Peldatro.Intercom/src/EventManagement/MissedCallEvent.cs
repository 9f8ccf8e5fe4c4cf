/*
 * Holds one unanswered call with its intercom, call time, optional record and its own preview
 * copy, and shows them on a notification panel with the intercom name and the fixed call time.
 * Timeout returns 0 and OnTimedOut does nothing. A comparer orders these events by call time,
 * newest first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Peldatro.Intercom.Controls;
using Peldatro.Intercom.Properties;
using Peldatro.Intercom.Recording;

namespace Peldatro.Intercom.EventManagement
{
    /// <summary>
    /// An unanswered call. It does not time out; it stays until the user clears it.
    /// </summary>
    public class MissedCallEvent : BaseEvent, INotificationEvent, ILogEvent, IIntercomListEvent
    {
        public event EventNotificationClickedHandler NotificationClicked;

        public BaseRecord Record { get; private set; }

        public double Timeout { get { return 0; } }
        public NotificationPanel NotificationPanel { get; private set; }
        public bool ShowInAllEventsMode { get; set; }

        public MissedCallEvent(Components.Intercom source, DateTime callTime, BaseRecord record, Bitmap preview)
            : base(source.Settings.Name)
        {
            Source = source;
            CallTime = callTime;
            // May be null when no recording was started for the call.
            Record = record;
            ShowInAllEventsMode = true;
            // A fresh bitmap is made, so this event's preview does not share a Bitmap object with
            // the event that passed it.
            if (preview != null)
                NotificationPreview = new Bitmap(preview);
        }

        public DateTime CallTime { get; private set; }

        public NotificationPanel CreateNotificationPanel()
        {
            NotificationPanel = new NotificationPanel(this) { Pictogram = Resources.MissedCallIcon };
            NotificationPanel.MouseDown += NotificationPanel_MouseDown;
            NotificationPanel.WriteLine(((Components.Intercom)Source).Settings.Name, boldFont, defaultFontColor);
            NotificationPanel.WriteLine(FormatDateTimeString(CallTime), regularFont, defaultFontColor);
            return NotificationPanel;
        }

        public void UpdateNotificationPanel(bool extraBtnPress = true)
        {
            // Only a redraw is needed, since the time line never changes.
            if (NotificationPanel != null)
                NotificationPanel.Invalidate();
        }

        public void OnTimedOut()
        {
        }

        public string CreateLogString()
        {
            return string.Format("{0}: {1}", GetType().Name, ((Components.Intercom)Source).Settings.Name);
        }

        private void NotificationPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && NotificationClicked != null)
                NotificationClicked(this);
        }
    }

    /// <summary>
    /// Newest call first.
    /// </summary>
    public class MissedCallEventComparer : IComparer<MissedCallEvent>
    {
        public int Compare(MissedCallEvent x, MissedCallEvent y)
        {
            // Arguments are reversed: with x at 10:00 and y at 10:05 the result is positive, so
            // the later call sorts first.
            return y.CallTime.CompareTo(x.CallTime);
        }
    }
}
