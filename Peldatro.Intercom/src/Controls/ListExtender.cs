using System;
using System.Collections.Generic;

namespace Peldatro.Intercom.Controls
{
    /// <summary>
    /// Extension helpers for date lists used by the calendar controls.
    /// </summary>
    public static class ListExtender
    {
        /// <summary>
        /// Проверяет содержит ли список дату попадающую в интервал
        /// </summary>
        /// <param name="list">Список дат</param>
        /// <param name="beginInterval">Начало интервала</param>
        /// <param name="endInterval">Конец интервала</param>
        public static bool ContainsOne(this List<DateTime> list, DateTime beginInterval, DateTime endInterval)
        {
            foreach (var dateTime in list)
            {
                // The interval is half-open: a date equal to beginInterval counts, one equal to
                // endInterval does not, so adjacent tiles never both match the same date.
                if (beginInterval <= dateTime && dateTime < endInterval)
                {
                    return true;
                }
            }
            // An empty list, or an interval whose end is not after its start, always gives false.
            return false;
        }
    }
}
