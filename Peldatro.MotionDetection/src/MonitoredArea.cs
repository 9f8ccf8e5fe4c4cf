using System;
using System.Drawing;

namespace Peldatro.MotionDetection
{
    /// <summary>
    /// One detection area of the motion detector: its bounds in detector cells or pixels, and the
    /// sensitivity, threshold and alarm delay of that area. Sensitivity and threshold have the
    /// device's own range, 0 to 100 unless the device sets another.
    /// </summary>
    public class MonitoredArea : ICloneable
    {
        public Rectangle Bounds { get; set; }

        public int Sensitivity { get; set; }
        public int SensitivityMin { get; set; }
        public int SensitivityMax { get; set; } = 100;

        public int Threshold { get; set; }
        public int ThresholdMin { get; set; }
        public int ThresholdMax { get; set; } = 100;

        /// <summary>
        /// Seconds the alarm is held after motion stops.
        /// </summary>
        public int AlarmDelay { get; set; }

        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// True when the bounds cover some area; an empty rectangle marks an unused slot.
        /// </summary>
        public bool IsBoundSquare
        {
            get { return Bounds.Width > 0 && Bounds.Height > 0; }
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Areas with the same bounds and settings are equal, so repeated areas can be found.
        /// </summary>
        public override bool Equals(object obj)
        {
            MonitoredArea other = obj as MonitoredArea;
            return other != null && Bounds == other.Bounds && IsEnabled == other.IsEnabled && AlarmDelay == other.AlarmDelay
                && Sensitivity == other.Sensitivity && SensitivityMin == other.SensitivityMin && SensitivityMax == other.SensitivityMax
                && Threshold == other.Threshold && ThresholdMin == other.ThresholdMin && ThresholdMax == other.ThresholdMax;
        }

        public override int GetHashCode()
        {
            return Bounds.GetHashCode() ^ Sensitivity ^ (Threshold << 8) ^ AlarmDelay;
        }
    }
}
