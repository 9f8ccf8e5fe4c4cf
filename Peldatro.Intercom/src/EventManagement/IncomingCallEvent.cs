/*
 * Models one incoming intercom call from construction to its time-out. The constructor copies the
 * intercom's latest snapshot as the preview, and StartRecording attaches a record only when the
 * call log is enabled for that intercom. CreateNotificationPanel builds a panel whose "time" line
 * UpdateNotificationPanel rewrites later, so updates do nothing until the panel exists. LastCall
 * and CallNumber are public and settable; changing them only shows after the next update.
 * OnTimedOut flags the record and publishes a MissedCallEvent carrying the same intercom, last
 * call time, record and preview.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Peldatro.Intercom.Controls;
using Peldatro.Intercom.Properties;
using Peldatro.Intercom.Recording;

namespace Peldatro.Intercom.EventManagement
{
    /// <summary>
    /// A call from an intercom. Repeated calls of the same intercom are counted in the listed
    /// event; when it times out unanswered it becomes a MissedCallEvent.
    /// </summary>
    public class IncomingCallEvent : BaseEvent, INotificationEvent, ILogEvent, IIntercomListEvent
    {
        /// <summary>
        /// Static and writable, so one value is shared by every incoming call; Timeout reads it on
        /// each access, and a change applies to calls already pending.
        /// </summary>
        public static double CallTimeout = 30;

        public event EventNotificationClickedHandler NotificationClicked;

        public BaseRecord Record { get; private set; }
        public DateTime LastCall { get; set; }
        public int CallNumber { get; set; }

        public double Timeout { get { return CallTimeout; } }
        public NotificationPanel NotificationPanel { get; private set; }
        public bool ShowInAllEventsMode { get; set; }

        public IncomingCallEvent(Components.Intercom source)
            : base(source.Settings.Name)
        {
            Source = source;
            LastCall = CreationTime;
            // The first call counts as 1; CallTimeString adds the count only above 1.
            CallNumber = 1;
            ShowInAllEventsMode = true;
            Bitmap snapshot = source.LastSnapshot;
            // The copy is made while holding the snapshot's own lock, so it only excludes other
            // code that locks the same bitmap object.
            if (snapshot != null)
                lock (snapshot)
                    NotificationPreview = new Bitmap(snapshot);
        }

        private Components.Intercom Intercom
        {
            get { return (Components.Intercom)Source; }
        }

        public void StartRecording()
        {
            // When the call log is off, Record stays null and OnTimedOut skips marking it.
            if (Intercom.Settings.IsCallLogEnabled)
                Record = RecordingManager.Instance.StartRecording(CreationTime, Intercom);
        }

        public NotificationPanel CreateNotificationPanel()
        {
            NotificationPanel = new NotificationPanel(this) { Pictogram = Resources.IncomingCallIcon };
            NotificationPanel.MouseDown += NotificationPanel_MouseDown;
            NotificationPanel.WriteLine(Intercom.Settings.Name, boldFont, defaultFontColor);
            // The "time" key is the element UpdateNotificationPanel edits later.
            NotificationPanel.WriteLine(CallTimeString(), regularFont, defaultFontColor, "time");
            return NotificationPanel;
        }

        public void UpdateNotificationPanel(bool extraBtnPress = true)
        {
            if (NotificationPanel == null)
                return;
            NotificationPanel.EditElementText("time", CallTimeString());
            NotificationPanel.Invalidate();
            // With the default true the panel blinks; passing false only redraws the new time.
            if (extraBtnPress)
                NotificationPanel.Blink();
        }

        public void OnTimedOut()
        {
            if (Record != null)
                RecordingManager.Instance.SetRecordAttribute(Record, RecordAttributes.MissedCall);
            // LastCall is passed rather than CreationTime, so the missed call shows its latest
            // repeat; Record may be null here.
            EventManager.Publish(new MissedCallEvent(Intercom, LastCall, Record, NotificationPreview));
        }

        public string CreateLogString()
        {
            return string.Format("{0}: {1}", GetType().Name, Intercom.Settings.Name);
        }

        private string CallTimeString()
        {
            // For example, CallNumber 3 gives the formatted LastCall followed by " (3)", while
            // CallNumber 1 gives just the formatted time.
            return CallNumber > 1 ? FormatDateTimeString(LastCall) + " (" + CallNumber + ")" : FormatDateTimeString(LastCall);
        }

        private void NotificationPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && NotificationClicked != null)
                NotificationClicked(this);
        }
    }
}
