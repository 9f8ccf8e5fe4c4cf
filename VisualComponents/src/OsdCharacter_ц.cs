/*
 * Draws a small ц with fixed offsets that ignore height: columns 0 and 3 on rows 3–7, a bar over
 * columns 0–4 on row 8, and a tail pixel at column 4 row 9. Width is not overridden.
 */
namespace VisualComponents
{
    internal class OsdCharacter_ц : OsdCharacter
    {
        public OsdCharacter_ц()
            : base()
        { }
        public OsdCharacter_ц(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_ц(int x, int y, int height)
            : base(x, y, height)
        { }
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y + 3, 1, 5));
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y + 3, 1, 5));
            rectangles.Add(new System.Drawing.Rectangle(x, y + 8, 5, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 9, 1, 1));
        }
    }
}
