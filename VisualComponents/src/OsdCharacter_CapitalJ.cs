/*
 * Draws a capital J from a full-height stem at column 3, a two-pixel hook at column 0 on rows
 * height − 3 to height − 2, and a bottom bar over columns 1–2. Width is not overridden, so the
 * base class value applies.
 */
namespace VisualComponents
{
    internal class OsdCharacter_J : OsdCharacter
    {
        public OsdCharacter_J()
            : base()
        { }
        public OsdCharacter_J(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_J(int x, int y, int height)
            : base(x, y, height)
        { }
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y, 1, height));
            rectangles.Add(new System.Drawing.Rectangle(x, y + height - 3, 1, 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + height - 1, 2, 1));
        }
    }
}
