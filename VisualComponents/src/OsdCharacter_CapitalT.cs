/*
 * Draws a capital T as a five-pixel top bar with a stem at column 2 filling rows 1 to height − 1.
 * Width is not overridden, so the base class value applies.
 */
namespace VisualComponents
{
    internal class OsdCharacter_T : OsdCharacter
    {
        public OsdCharacter_T()
            : base()
        { }
        public OsdCharacter_T(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_T(int x, int y, int height)
            : base(x, y, height)
        { }
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y, 5, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 1, 1, height - 1));
        }
    }
}
