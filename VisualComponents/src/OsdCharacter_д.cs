/*
 * Draws a small д with fixed offsets that ignore height, using rows 3–9 so that the feet reach one
 * row below the base.
 */
namespace VisualComponents
{
    internal class OsdCharacter_д : OsdCharacter
    {
        public OsdCharacter_д()
            : base()
        { }
        public OsdCharacter_д(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_д(int x, int y, int height)
            : base(x, y, height)
        { }
        /// <summary>
        /// The base bar spans columns 0–5 on row 8. Above it, the body is column 1 rows 4–7, a top
        /// bar over columns 2–3 on row 3, and column 4 rows 3–7. The feet are single pixels at
        /// columns 0 and 5 on row 9.
        /// </summary>
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y + 8, 6, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 4, 1, 4));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 3, 2, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 3, 1, 5));
            rectangles.Add(new System.Drawing.Rectangle(x, y + 9, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 5, y + 9, 1, 1));
        }
        public override int Width
        {
            get { return 6; }
        }
    }
}
