/*
 * Draws a small в with fixed offsets that ignore height, on rows 3–8 below y.
 */
namespace VisualComponents
{
    internal class OsdCharacter_в : OsdCharacter
    {
        public OsdCharacter_в()
            : base()
        { }
        public OsdCharacter_в(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_в(int x, int y, int height)
            : base(x, y, height)
        { }
        /// <summary>
        /// A stem at column 0 covers rows 3–8, and bars on rows 3, 5 and 8 span columns 1–3. Pixels
        /// at column 4 on row 4 and rows 6–7 close the two bowls. Width is not overridden.
        /// </summary>
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y + 3, 1, 6));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 3, 3, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 4, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 5, 3, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 6, 1, 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 8, 3, 1));
        }
    }
}
