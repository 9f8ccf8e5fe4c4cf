/*
 * Draws a small н with fixed offsets that ignore height: columns 0 and 4 on rows 3–8, joined by a
 * bar over columns 1–3 on row 5. Width is not overridden.
 */
namespace VisualComponents
{
    internal class OsdCharacter_н : OsdCharacter
    {
        public OsdCharacter_н()
            : base()
        { }
        public OsdCharacter_н(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_н(int x, int y, int height)
            : base(x, y, height)
        { }
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y + 3, 1, 6));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 5, 3, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 3, 1, 6));
        }
    }
}
