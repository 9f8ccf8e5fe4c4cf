/*
 * Defines a callback that receives the notification event that was clicked.
 */
using Peldatro.Intercom.Controls;

namespace Peldatro.Intercom.EventManagement
{
    public delegate void EventNotificationClickedHandler(INotificationEvent evt);
}
