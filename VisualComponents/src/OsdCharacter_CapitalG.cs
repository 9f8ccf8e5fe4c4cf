/*
 * Draws a capital G shaped like the C glyph, with a shorter bottom bar, an inner bar, and a right
 * column that rises from the middle.
 */
namespace VisualComponents
{
    internal class OsdCharacter_G : OsdCharacter
    {
        public OsdCharacter_G()
            : base()
        { }
        public OsdCharacter_G(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_G(int x, int y, int height)
            : base(x, y, height)
        { }
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y + 1, 1, height - 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y, 4, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 5, y + 1, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + height - 1, 3, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + height - 2, 1, 1));
            // For height 11 the inner bar covers columns 3–4 on row 5, and the right column covers
            // rows 5–9. The right column is a fixed 5 rows long, so at height 11 it ends on row 9,
            // level with the lower corner pixel at row height − 2.
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y + (height - 2) / 2 + 1, 2, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 5, y + (height - 2) / 2 + 1, 1, 5));
        }
        public override int Width
        {
            get { return 6; }
        }
    }
}
