/*
 * Draws one seven-segment clock glyph (a digit 0–9, a colon or a point) onto a GDI+ Graphics
 * surface. Static factory properties each build a fresh Character holding the list of lit Segments
 * and a code in intRepresentation: 0–9 for digits, -1 for the colon, -2 for the point. Display
 * compares the target rectangle with the cached one, and on a change CalculateRealCoord rebuilds
 * the corner points and the stroke width. GetPointsByPos then turns a segment position into a line
 * between those corners. Digits paint all seven positions in the background colour first and the
 * lit segments over them, while the colon and point draw fixed strokes instead.
 */
namespace DigitalClock
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    /// <summary>
    /// Segments are stored by position only and their geometry is derived per rectangle, so one
    /// instance can be redrawn at any size, with realCoord and lineWidth recomputed whenever the
    /// destination rectangle changes.
    /// </summary>
    public class Character
    {
        /// <summary>
        /// Lit segments of the glyph; for the colon and point only their caps are read, by index,
        /// in Display.
        /// </summary>
        private List<Segment> lines = new List<Segment>();

        /// <summary>
        /// Cached pixel points for the last rectangle: six grid corners for digits, four stroke
        /// ends for the colon, two for the point. It stays empty until CalculateRealCoord runs.
        /// </summary>
        private List<Point> realCoord = new List<Point>();

        /// <summary>
        /// Caps given to the background pen that draws the unlit digit positions.
        /// </summary>
        private LineCap noActiveLineCap = LineCap.Triangle;

        /// <summary>
        /// Pen width in pixels; it stays 1 until the first recalculation, which sets it from the
        /// rectangle width.
        /// </summary>
        private float lineWidth = 1f;

        /// <summary>
        /// Rectangle the cached coordinates were computed for. Display recalculates only when the
        /// target differs from it, so assigning ClientRectangle directly also decides whether the
        /// next Display recomputes.
        /// </summary>
        private Rectangle clientRectangle;

        /// <summary>
        /// Selects the drawing path: 0 to 9 are digits, -1 the colon, -2 the point, and any other
        /// value draws nothing.
        /// </summary>
        private int intRepresentation;

        public Rectangle ClientRectangle
        {
            get
            {
                return this.clientRectangle;
            }

            set
            {
                this.clientRectangle = value;
            }
        }

        public LineCap NoActiveLineCap
        {
            get
            {
                return this.noActiveLineCap;
            }

            set
            {
                this.noActiveLineCap = value;
            }
        }

        /// <summary>
        /// Read-only; only the factory properties below set the underlying field.
        /// </summary>
        public int IntRepresentation
        {
            get
            {
                return this.intRepresentation;
            }
        }

        /// <summary>
        /// Each get builds a new instance, so callers never share a lines list or cached
        /// coordinates. The other factory properties follow the same pattern, each with its own lit
        /// positions.
        /// </summary>
        public static Character Zero
        {
            get
            {
                return new Character
                {
                    lines =
                    {
                        new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.Top),
                        new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.Bottom),
                        new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.LeftBottom),
                        new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.RightBottom),
                        new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.LeftTop),
                        new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.RightTop)
                    },
                    intRepresentation = 0
                };
            }
        }

        public static Character One
        {
            get
            {
                return new Character
                {
                    lines =
                        {
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.RightBottom),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.RightTop)
                        },
                    intRepresentation = 1
                };
            }
        }

        public static Character Two
        {
            get
            {
                return new Character
                {
                    lines =
                        {
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.RightTop),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.LeftBottom),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.Top),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.Middle),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.Bottom)
                        },
                    intRepresentation = 2
                };
            }
        }

        public static Character Three
        {
            get
            {
                return new Character
                {
                    lines =
                        {
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.RightTop),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.RightBottom),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.Top),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.Middle),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.Bottom)
                        },
                    intRepresentation = 3
                };
            }
        }

        public static Character Four
        {
            get
            {
                return new Character
                {
                    lines =
                        {
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.RightTop),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.RightBottom),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.LeftTop),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.Middle)
                        },
                    intRepresentation = 4
                };
            }
        }

        public static Character Five
        {
            get
            {
                return new Character
                {
                    lines =
                        {
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.Top),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.LeftTop),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.RightBottom),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.Bottom),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.Middle)
                        },
                    intRepresentation = 5
                };
            }
        }

        public static Character Six
        {
            get
            {
                return new Character
                {
                    lines =
                        {
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.Top),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.LeftTop),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.RightBottom),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.Bottom),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.Middle),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.LeftBottom)
                        },
                    intRepresentation = 6
                };
            }
        }

        public static Character Seven
        {
            get
            {
                return new Character
                {
                    lines =
                        {
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.Top),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.RightTop),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.RightBottom)
                        },
                    intRepresentation = 7
                };
            }
        }

        public static Character Eight
        {
            get
            {
                return new Character
                {
                    lines =
                        {
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.Top),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.RightTop),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.LeftTop),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.Middle),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.LeftBottom),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.RightBottom),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.Bottom)
                        },
                    intRepresentation = 8
                };
            }
        }

        public static Character Nine
        {
            get
            {
                return new Character
                {
                    lines =
                        {
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.Top),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.RightTop),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.LeftTop),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.Middle),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.RightBottom),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.Bottom)
                        },
                    intRepresentation = 9
                };
            }
        }

        /// <summary>
        /// The two segments here supply only their caps. Display draws the colon's strokes from
        /// realCoord, so the RightTop and RightBottom positions do not place anything.
        /// </summary>
        public static Character Colon
        {
            get
            {
                return new Character
                {
                    intRepresentation = -1,
                    lines =
                        {
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.RightTop),
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.RightBottom)
                        }
                };
            }
        }

        /// <summary>
        /// As with Colon, the single segment supplies only the caps, and its position is not used
        /// for placement.
        /// </summary>
        public static Character Point
        {
            get
            {
                return new Character
                {
                    lines =
                        {
                            new Segment(LineCap.Triangle, LineCap.Triangle, IndicatorPosition.RightTop)
                        },
                    intRepresentation = -2
                };
            }
        }

        /// <summary>
        /// Maps 0–9 to the matching factory. Anything else, including negatives and values of 10 or
        /// more, falls back to Zero, so this never yields Colon or Point.
        /// </summary>
        public static Character CreateFromInt(int digit)
        {
            switch (digit)
            {
                case 0: return Zero;
                case 1: return One;
                case 2: return Two;
                case 3: return Three;
                case 4: return Four;
                case 5: return Five;
                case 6: return Six;
                case 7: return Seven;
                case 8: return Eight;
                case 9: return Nine;
                default: return Zero;
            }
        }

        /// <summary>
        /// Paints the glyph into destRect, using digitColor for lit strokes and backDigitColor for
        /// unlit digit positions. Both pens are created and disposed within each call.
        /// </summary>
        public void Display(Graphics g, Rectangle destRect, Color digitColor, Color backDigitColor)
        {
            // Location and size are compared separately. On any change the coordinates and
            // lineWidth are rebuilt before the pens are created, because the pens read lineWidth.
            if (destRect.Location != clientRectangle.Location || destRect.Size != clientRectangle.Size)
            {
                this.CalculateRealCoord(destRect);
                this.clientRectangle = destRect;
            }

            #region pen members
            Pen digitPen = new Pen(digitColor, this.lineWidth); // create a pen for painting active indicators
            Pen backDigitPen = new Pen(backDigitColor, this.lineWidth); // create a pen for painting passive indicators
            // Only the background pen gets noActiveLineCap; the digit pen takes its caps from each
            // segment in turn.
            backDigitPen.StartCap = this.noActiveLineCap;
            backDigitPen.EndCap = this.noActiveLineCap;
            #endregion

            // All seven positions are listed, so every digit shows its unlit segments in the
            // background colour.
            List<IndicatorPosition> positions = new List<IndicatorPosition>(new IndicatorPosition[] { IndicatorPosition.Bottom, IndicatorPosition.LeftBottom, IndicatorPosition.LeftTop, IndicatorPosition.Middle, IndicatorPosition.RightBottom, IndicatorPosition.RightTop, IndicatorPosition.Top});
            // With a null Graphics nothing is drawn, but the pens are still disposed below.
            if (g != null)
            {
                if (this.IntRepresentation >= 0)
                {
                        Point p1, p2;
                        // Background strokes go first. The lit segments drawn next cover their own
                        // positions exactly, since both passes use the same endpoints and width.
                        foreach (IndicatorPosition pos in positions)
                        {
                            this.GetPointsByPos(pos, out p1, out p2);
                            g.DrawLine(backDigitPen, p1, p2);
                        }

                        // Caps are set for each segment because one pen is reused across the
                        // iterations.
                        foreach (Segment line in this.lines)
                        {
                            this.GetPointsByPos(line.Position, out p1, out p2);
                            digitPen.StartCap = line.StartCap;
                            digitPen.EndCap = line.EndCap;
                            g.DrawLine(digitPen, p1, p2);
                            positions.Remove(line.Position);
                        }
                }

                // draw colon
                if (this.IntRepresentation == -1)
                {
                    // Colon: two strokes, realCoord 0–1 for the upper dot and 2–3 for the lower
                    // one, with caps taken from the first and second segment.
                    digitPen.EndCap = this.lines[0].EndCap;
                    digitPen.StartCap = this.lines[0].StartCap;
                    g.DrawLine(digitPen, this.realCoord[0], this.realCoord[1]);

                    digitPen.EndCap = this.lines[1].EndCap;
                    digitPen.StartCap = this.lines[1].StartCap;
                    g.DrawLine(digitPen, this.realCoord[2], this.realCoord[3]);           
                }

                // draw Point
                if (this.IntRepresentation == -2)
                {
                    // Point: one stroke from realCoord 0 to 1, with the caps of the only segment.
                    digitPen.EndCap = this.lines[0].EndCap;
                    digitPen.StartCap = this.lines[0].StartCap;
                    g.DrawLine(digitPen, this.realCoord[0], this.realCoord[1]);                   
                }              
            }

            digitPen.Dispose();
            backDigitPen.Dispose();
        }

        /// <summary>
        /// Rebuilds realCoord for destRect according to intRepresentation and sets lineWidth to
        /// match. The list is cleared first so that points from a previous size never remain.
        /// </summary>
        private void CalculateRealCoord(Rectangle destRect)
        {
            this.realCoord.Clear();

            // Digits: the width is a fifth of the rectangle width rounded to two decimals,
            // followed by six corners in a 2×3 grid with the middle row at half the height
            // (integer division). For (10, 20, 25, 50) this gives lineWidth 5 and corners (10,20),
            // (35,20), (10,45), (35,45), (10,70), (35,70).
            if (this.intRepresentation >= 0)
            {
                // calc indicator corner coords
                this.lineWidth = (float)Math.Round(destRect.Width / 5.0f, 2);

                this.realCoord.Add(destRect.Location); // Top - 0
                this.realCoord.Add(new Point(destRect.Location.X + destRect.Width, destRect.Location.Y)); // Top - 1

                this.realCoord.Add(new Point(destRect.Location.X, destRect.Location.Y + (destRect.Height / 2))); // Middle - 2
                this.realCoord.Add(new Point(this.realCoord[1].X, this.realCoord[2].Y)); // Middle - 3

                this.realCoord.Add(new Point(this.realCoord[2].X, destRect.Location.Y + destRect.Size.Height)); // Bottom - 4
                this.realCoord.Add(new Point(this.realCoord[1].X, this.realCoord[4].Y)); // Bottom - 5
            }

            // Colon: the pen is as wide as the rectangle, so each short vertical stroke shows as a
            // square dot centred on the rectangle's left edge.
            if (this.IntRepresentation == -1)
            {
                // calc coords of colon
                this.lineWidth = destRect.Width;

                // The step is Height/10 rounded, with midpoints going to even. Height 50 gives
                // step 5, so the upper dot runs from Y+20 to Y+25 and the lower dot from Y+45 to
                // Y+50.
                this.realCoord.Add(
                    new Point(
                        destRect.Location.X,
                        destRect.Location.Y + 4 * (int)Math.Round(destRect.Height / 10.0f, 0)));
                this.realCoord.Add(
                    new Point(
                        destRect.Location.X,
                        destRect.Location.Y + 5 * (int)Math.Round(destRect.Height / 10.0f, 0)));
                this.realCoord.Add(
                    new Point(
                        destRect.Location.X,
                        destRect.Location.Y + destRect.Height - (int)Math.Round(destRect.Height / 10.0f, 0)));
                this.realCoord.Add(new Point(destRect.Location.X, destRect.Location.Y + destRect.Height));
            }


            // Point: one dot at the bottom, again drawn with a pen as wide as the rectangle.
            if (this.IntRepresentation == -2)
            {
                // calc coords of point
                this.lineWidth = destRect.Width;
                // Its length is Height/15 rounded. Height 45 gives 3, so the stroke runs from Y+42
                // to Y+45.
                this.realCoord.Add(
                    new Point(
                        destRect.Location.X,
                        destRect.Location.Y + destRect.Height - (int)Math.Round(destRect.Height / 15.0f, 0)));
                this.realCoord.Add(new Point(destRect.Location.X, destRect.Location.Y + destRect.Height));
            }
        }
        
        /// <summary>
        /// Returns the endpoints of one segment from the cached corners, with each end pulled
        /// inward by widthOffset so the thick strokes of neighbouring segments stay apart at shared
        /// corners. It needs the six digit corners in realCoord, and a position that matches no
        /// case leaves both points at Point.Empty.
        /// </summary>
        private void GetPointsByPos(IndicatorPosition pos, out Point p1, out Point p2)
        {
            p1 = p2 = System.Drawing.Point.Empty;
            // Half the pen width plus one, rounded by Convert.ToInt32 to the nearest integer with
            // ties to even. A lineWidth of 5 gives 3.5, which rounds to 4.
            int widthOffset = Convert.ToInt32((lineWidth / 2.0f + 1));

            switch (pos)
            {
                // Horizontal segments shrink along X. With corners (10,20) and (35,20) and an
                // offset of 4, Top runs from (14,20) to (31,20).
                case IndicatorPosition.Top:
                    p1.X = this.realCoord[0].X + widthOffset;
                    p1.Y = this.realCoord[0].Y;

                    p2.X = this.realCoord[1].X - widthOffset;
                    p2.Y = this.realCoord[1].Y;
                    break;
                // Vertical segments shrink along Y instead. With the same numbers, LeftTop runs
                // from (10,24) to (10,41).
                case IndicatorPosition.LeftTop:
                    p1.X = this.realCoord[0].X;
                    p1.Y = this.realCoord[0].Y + widthOffset;

                    p2.X = this.realCoord[2].X;
                    p2.Y = this.realCoord[2].Y - widthOffset;
                    break;
                case IndicatorPosition.RightTop:
                    p1.X = this.realCoord[1].X;
                    p1.Y = this.realCoord[1].Y + widthOffset;

                    p2.X = this.realCoord[3].X;
                    p2.Y = this.realCoord[3].Y - widthOffset;
                    break;
                case IndicatorPosition.Middle:
                    p1.X = this.realCoord[2].X + widthOffset;
                    p1.Y = this.realCoord[2].Y;

                    p2.X = this.realCoord[3].X - widthOffset;
                    p2.Y = this.realCoord[3].Y;
                    break;
                case IndicatorPosition.LeftBottom:
                    p1.X = this.realCoord[2].X;
                    p1.Y = this.realCoord[2].Y + widthOffset;

                    p2.X = this.realCoord[4].X;
                    p2.Y = this.realCoord[4].Y - widthOffset;
                    break;
                case IndicatorPosition.RightBottom:
                    p1.X = this.realCoord[3].X;
                    p1.Y = this.realCoord[3].Y + widthOffset;

                    p2.X = this.realCoord[5].X;
                    p2.Y = this.realCoord[5].Y - widthOffset;
                    break;
                case IndicatorPosition.Bottom:
                    p1.X = this.realCoord[4].X + widthOffset;
                    p1.Y = this.realCoord[4].Y;

                    p2.X = this.realCoord[5].X - widthOffset;
                    p2.Y = this.realCoord[5].Y;
                    break;
            }
        }
    }
}
