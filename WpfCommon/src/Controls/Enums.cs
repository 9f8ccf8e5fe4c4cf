/*
 * Value sets shared by the controls: which part of a time span or date-time box is selected, the
 * kind of number input, the spin direction and a color grouping.
 */
using System;

namespace WpfCommon.Controls
{
    public enum TimeSpanBoxPartType
    {
        None,
        Millisecond,
        Second,
        Minute,
        Hour,
        Day
    }

    public enum DateTimeBoxPartType
    {
        None,
        Millisecond,
        Second,
        Minute,
        Hour,
        Day,
        Month,
        Year
    }

    public enum NumberInputBoxType
    {
        Decimal,
        Integer
    }

    public enum UpDownOperations
    {
        /// <summary>
        /// None gives a step of zero in TimeSpanUpDown.GetUpdatedValue, so the value comes back
        /// unchanged.
        /// </summary>
        None,
        Increase,
        Decrease
    }

    public enum ColorGroup
    { 
        None,
        General,
        Recommended
    }
}
