/*
 * Declares cloneable encoding settings: width and height with two string forms, key interval,
 * bitrate, a byte quality and a fractional frame rate.
 */
using System;

namespace VideoSource {
    public interface IAMVideoOptions : ICloneable {
        int ResolutionWidth { get; set; }
        int ResolutionHeight { get; set; }
        string ResolutionRepresentation { get; set; }
        string PossibleResolution { get; set; }
        uint KeyInterval { get; set; }
        uint Bitrate { get; set; }
        byte Quality { get; set; }
        float FrameRate { get; set; }
    }
}
