/*
 * Draws a capital C from rectangles placed relative to x and y: a left column, top and bottom
 * bars, and single pixels at column 5 that round off the open right side.
 */
namespace VisualComponents
{
    internal class OsdCharacter_C : OsdCharacter
    {
        public OsdCharacter_C()
            : base()
        { }
        public OsdCharacter_C(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_C(int x, int y, int height)
            : base(x, y, height)
        { }
        protected override void CreateRectangles()
        {
            // The left column spans rows 1 to height − 2 so that it meets the rounded ends of the
            // bars; for height 11 that is rows 1–9.
            rectangles.Add(new System.Drawing.Rectangle(x, y + 1, 1, height - 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y, 4, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 5, y + 1, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + height - 1, 4, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 5, y + height - 2, 1, 1));
        }
        public override int Width
        {
            get { return 6; }
        }
    }
}
