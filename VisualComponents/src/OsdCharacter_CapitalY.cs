/*
 * Draws a glyph with two upper columns joined by a bar on row 5, a right column that continues
 * down, and a hook at the bottom left.
 */
namespace VisualComponents
{
    internal class OsdCharacter_Y : OsdCharacter
    {
        public OsdCharacter_Y()
            : base()
        { }
        public OsdCharacter_Y(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_Y(int x, int y, int height)
            : base(x, y, height)
        { }
        /// <summary>
        /// The upper part uses fixed rows. Only the lower segment of the right column scales, with
        /// height − 7 rows starting at row 6. For height 11 it covers rows 6–9, meeting the hook
        /// pixel on row 9 and the bottom bar on row 10.
        /// </summary>
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y, 1, 5));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 5, 4, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 5, y, 1, 6));
            rectangles.Add(new System.Drawing.Rectangle(x + 5, y + 6, 1, height - 7));
            rectangles.Add(new System.Drawing.Rectangle(x, y + height - 2, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + height - 1, 4, 1));
        }
        public override int Width
        {
            get { return 6; }
        }
    }
}
