/*
 * Draws a capital F from a full-height stem, a four-pixel top bar and a three-pixel middle bar.
 * Width is not overridden, so the base class value applies.
 */
namespace VisualComponents
{
    internal class OsdCharacter_F : OsdCharacter
    {
        public OsdCharacter_F()
            : base()
        { }
        public OsdCharacter_F(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_F(int x, int y, int height)
            : base(x, y, height)
        { }
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y, 1, height));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y, 4, 1));
            // The middle bar sits on row (height − 2) / 2, which is row 4 for height 11.
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + (height - 2) / 2, 3, 1));
        }
    }
}
