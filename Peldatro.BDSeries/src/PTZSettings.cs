/*
 * Serializable holder for a zoom value, integer pan and tilt positions, and an EPtzOn flag.
 */
using System;

namespace Peldatro.BDSeries
{
    [Serializable]
    public class PTZSettings
    {
        public float Zoom { get; set; }

        public int Pan { get; set; }

        public int Tilt { get; set; }

        public bool EPtzOn { get; set; }
    }
}
