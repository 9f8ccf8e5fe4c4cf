/*
 * Draws a capital M from two full-height stems at columns 0 and 6, with a V of two-pixel segments
 * between them.
 */
namespace VisualComponents
{
    internal class OsdCharacter_M : OsdCharacter
    {
        public OsdCharacter_M()
            : base()
        { }
        public OsdCharacter_M(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_M(int x, int y, int height)
            : base(x, y, height)
        { }
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y, 1, height));
            // The V segments use fixed rows that do not depend on height: columns 1 and 5 cover
            // rows 2–3, columns 2 and 4 cover rows 4–5, and column 3 covers rows 6–7. The point of
            // the V therefore lands on row 7 at any height.
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 2, 1, 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 4, 1, 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y + 6, 1, 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 4, 1, 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 5, y + 2, 1, 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 6, y, 1, height));
        }
        public override int Width
        {
            get { return 7; }
        }
    }
}
