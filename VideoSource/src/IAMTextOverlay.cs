/*
 * Declares cloneable overlay settings: a one-byte color code, visibility flags for date, time,
 * week, bitrate and title, and the title text.
 */
using System;

namespace VideoSource {
    public interface IAMTextOverlay : ICloneable {
        byte Color { get; set; }
        bool IsVisibleDate { get; set; }
        bool IsVisibleBitrate { get; set; }
        bool IsVisibleTime { get; set; }
        bool IsVisibleTitle { get; set; }
        bool IsVisibleWeek { get; set; }
        string Title { get; set; }
    }
}
