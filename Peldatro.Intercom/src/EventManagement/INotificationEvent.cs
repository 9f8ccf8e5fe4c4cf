/*
 * Declares a notification event that creates and updates its own NotificationPanel, raises a click
 * event, and carries a timeout with a callback for when it expires.
 */
using Peldatro.Intercom.Controls;

namespace Peldatro.Intercom.EventManagement
{
    public interface INotificationEvent
    {
        event EventNotificationClickedHandler NotificationClicked;
        double Timeout { get; }
        NotificationPanel NotificationPanel { get; }
        bool ShowInAllEventsMode { get; set; }

        NotificationPanel CreateNotificationPanel();
        void UpdateNotificationPanel(bool extraBtnPress = true);
        void OnTimedOut();
    }
}
