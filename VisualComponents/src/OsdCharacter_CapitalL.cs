/*
 * Draws a capital L as a full-height stem plus a four-pixel bar on the last row over columns 1–4.
 * Width is not overridden, so the base class value applies.
 */
namespace VisualComponents
{
    internal class OsdCharacter_L : OsdCharacter
    {
        public OsdCharacter_L()
            : base()
        { }
        public OsdCharacter_L(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_L(int x, int y, int height)
            : base(x, y, height)
        { }
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y, 1, height));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + height - 1, 4, 1));
        }
    }
}
