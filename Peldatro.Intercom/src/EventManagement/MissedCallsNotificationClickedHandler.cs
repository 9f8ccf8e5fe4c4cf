/*
 * Defines a callback that receives a whole list of MissedCallEvent items at once.
 */
using System.Collections.Generic;
using Peldatro.Intercom.Controls;

namespace Peldatro.Intercom.EventManagement
{
    public delegate void MissedCallsNotificationClickedHandler(List<MissedCallEvent> missedCalls);
}
