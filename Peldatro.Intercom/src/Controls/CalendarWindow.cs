/*
 * Declares a callback that receives the list of selected dates, and the calendar view levels,
 * stored as a byte.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Peldatro.Intercom.Controls
{
    public delegate void CalendarFilterChangedHandler(List<DateTime> selectedDates);

    public enum CalendarView : byte
    {
        Current,
        Month,
        Year,
        Years
    }
}
