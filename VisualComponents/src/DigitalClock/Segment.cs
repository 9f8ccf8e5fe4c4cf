/*
 * Describes one lit stroke of a seven-segment glyph: the position it occupies and the caps the
 * drawing pen uses at its two ends. It holds data only, and Character reads these values while
 * painting.
 */
namespace DigitalClock
{
    using System.Drawing.Drawing2D;

    internal class Segment
    {
        public LineCap StartCap
        {
            get
            {
                return this.startCap;
            }

            set
            {
                this.startCap = value;
            }
        }

        public LineCap EndCap
        {
            get
            {
                return this.endCap;
            }

            set
            {
                this.endCap = value;
            }
        }

        public IndicatorPosition Position
        {
            get
            {
                return this.position;
            }

            set
            {
                this.position = value;
            }
        }

        /// <summary>
        /// Stores the values as given, with no checks; every factory in Character passes Triangle
        /// for both caps.
        /// </summary>
        public Segment(LineCap startCap, LineCap endCap, IndicatorPosition position)
        {
            this.endCap = endCap;
            this.startCap = startCap;
            this.position = position;
        }

        private LineCap startCap;

        private LineCap endCap;

        private IndicatorPosition position;
    }
}
