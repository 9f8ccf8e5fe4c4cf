/*
 * Lists video codecs with explicit, non-consecutive numbers; Browsable(false) hides NONE from
 * property grids.
 */
using System.ComponentModel;

namespace VideoSource
{
    public enum VideoFormat
    {
        [Browsable(false)]
        [Name("None")]
        NONE = 0,
        [Name("H264")]
        H264 = 1,
        [Name("MJPEG")]
        MJPEG = 3,
        [Name("H265")]
        H265 = 5
    }

}
