/*
 * Holds a threshold's enabled and raised flags with its monitored area; Clone copies both flags
 * and calls the area's own Clone instead of copying its reference.
 */
using System;

using Peldatro.MotionDetection;

namespace Peldatro.NSeries
{
    public class ThresholdDefinition : ICloneable
    {
        public bool IsEnabled;
        public bool IsRaised;

        public MonitoredArea MonitoredArea = new MonitoredArea();

        public object Clone()
        {
            return new ThresholdDefinition
                       {
                           IsEnabled = IsEnabled,
                           IsRaised = IsRaised,
                           MonitoredArea = (MonitoredArea)MonitoredArea.Clone()
                       };
        }
    }
}
