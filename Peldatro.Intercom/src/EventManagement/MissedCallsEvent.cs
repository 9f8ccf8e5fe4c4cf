using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Peldatro.Intercom.Controls;
using Peldatro.Intercom.Properties;

namespace Peldatro.Intercom.EventManagement
{
    /// <summary>
    /// Several missed calls shown as one notification.
    /// </summary>
    public class MissedCallsEvent : BaseEvent, INotificationEvent
    {
        /// <summary>
        /// Below this many calls the group is taken apart.
        /// </summary>
        private const int MinCount = 3;

        public event EventNotificationClickedHandler NotificationClicked;

        public List<MissedCallEvent> MissedCalls { get; private set; }

        public double Timeout { get { return 0; } }
        public NotificationPanel NotificationPanel { get; private set; }
        public bool ShowInAllEventsMode { get; set; }

        public MissedCallsEvent(List<MissedCallEvent> missedCalls)
            : base(typeof(MissedCallsEvent).Name)
        {
            MissedCalls = new List<MissedCallEvent>(missedCalls);
            ShowInAllEventsMode = true;
        }

        public bool AddMissedCall(MissedCallEvent evt)
        {
            if (MissedCalls.Contains(evt))
                return false;
            MissedCalls.Add(evt);
            UpdateNotificationPanel(false);
            return true;
        }

        /// <summary>
        /// Returns the remaining calls when the group has become too small to stay, else null.
        /// </summary>
        public List<MissedCallEvent> RemoveMissedCall(MissedCallEvent evt)
        {
            MissedCalls.Remove(evt);
            UpdateNotificationPanel(false);
            if (MissedCalls.Count >= MinCount)
                return null;
            var rest = new List<MissedCallEvent>(MissedCalls);
            MissedCalls.Clear();
            return rest;
        }

        /// <summary>
        /// True when at least count calls of the group are to be shown, so the group is shown
        /// instead of them; missedToPublish holds those calls.
        /// </summary>
        public bool ContainsMissedToPublish(int count, out List<MissedCallEvent> missedToPublish, out List<MissedCallEvent> unpacked)
        {
            unpacked = null;
            missedToPublish = MissedCalls.Where(m => m.ShowInAllEventsMode
                && ((Components.Intercom)m.Source).Settings.ShowMissedCallsNotification).ToList();
            return missedToPublish.Count >= count;
        }

        public NotificationPanel CreateNotificationPanel()
        {
            NotificationPanel = new NotificationPanel(this) { Pictogram = Resources.MissedCallIcon };
            NotificationPanel.MouseDown += NotificationPanel_MouseDown;
            NotificationPanel.WriteLine(Messages.MissedCallsHeader, boldFont, defaultFontColor);
            NotificationPanel.WriteLine(MissedCalls.Count.ToString(), regularFont, defaultFontColor, "count");
            return NotificationPanel;
        }

        public void UpdateNotificationPanel(bool extraBtnPress = true)
        {
            if (NotificationPanel == null)
                return;
            NotificationPanel.EditElementText("count", MissedCalls.Count.ToString());
            NotificationPanel.Invalidate();
        }

        public void OnTimedOut()
        {
        }

        private void NotificationPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && NotificationClicked != null)
                NotificationClicked(this);
        }
    }
}
