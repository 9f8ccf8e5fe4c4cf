/*
 * Defines a callback that takes the same INotificationEvent parameter as
 * EventNotificationClickedHandler.
 */
using Peldatro.Intercom.Controls;

namespace Peldatro.Intercom.EventManagement
{
    public delegate void IncomingCallNotificationClickedHandler(INotificationEvent evt);
}
