/*
 * Declares the public date/time display choice and an internal set of indicator placements.
 */
using System.Windows.Forms;

namespace DigitalClock
{
    public enum DisplayMode
    {
        OnlyDate,
        OnlyTime,
        TimeWithDate
    }

    enum IndicatorPosition
    {
        Top,
        Bottom,
        Middle,
        LeftTop,
        RightTop,
        LeftBottom,
        RightBottom
    }
}
