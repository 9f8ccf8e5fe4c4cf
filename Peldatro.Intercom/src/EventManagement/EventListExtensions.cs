using System;
using System.Collections.Generic;
using System.Linq;

namespace Peldatro.Intercom.EventManagement
{
    /// <summary>
    /// Look-ups in the event list.
    /// </summary>
    public static class EventListExtensions
    {
        /// <summary>
        /// The listed event of the same type and source as evt, or null.
        /// </summary>
        public static BaseEvent ContainsExt(this List<BaseEvent> list, BaseEvent evt)
        {
            return list.FirstOrDefault(e => e.GetType() == evt.GetType() && e.Source == evt.Source);
        }

        public static BaseEvent ContainsExt(this List<BaseEvent> list, Type evtType)
        {
            return list.FirstOrDefault(e => evtType.IsInstanceOfType(e));
        }

        /// <summary>
        /// The events of the type when there are at least minCount of them, else null.
        /// </summary>
        public static List<BaseEvent> ContainsExt(this List<BaseEvent> list, Type evtType, int minCount)
        {
            List<BaseEvent> found = list.Where(e => evtType.IsInstanceOfType(e)).ToList();
            return found.Count >= minCount ? found : null;
        }

        /// <summary>
        /// The missed calls shown in all-events mode when there are at least minCount of them, else null.
        /// </summary>
        public static List<MissedCallEvent> ContainsMissedPublished(this List<BaseEvent> list, int minCount)
        {
            List<MissedCallEvent> found = list.OfType<MissedCallEvent>().Where(e => e.ShowInAllEventsMode).ToList();
            return found.Count >= minCount ? found : null;
        }
    }
}
