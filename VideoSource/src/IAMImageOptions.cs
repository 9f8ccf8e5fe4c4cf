/*
 * Declares cloneable image adjustment settings, each held as one byte from 0 to 255.
 */
using System;

namespace VideoSource {
    public interface IAMImageOptions : ICloneable {
        byte Brightness { get; set; }
        byte Hue { get; set; }
        byte Saturation { get; set; }
        byte Contrast { get; set; }
    }
}
