/*
 * Draws a small л with fixed offsets that ignore height, on rows 3–8.
 */
namespace VisualComponents
{
    internal class OsdCharacter_л : OsdCharacter
    {
        public OsdCharacter_л()
            : base()
        { }
        public OsdCharacter_л(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_л(int x, int y, int height)
            : base(x, y, height)
        { }
        /// <summary>
        /// A foot pixel at column 0 row 8 starts the left leg, which column 1 continues on rows
        /// 4–7. A bar over columns 2–3 on row 3 joins it to the right column, column 4 on rows 3–8.
        /// </summary>
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y + 8, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 4, 1, 4));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 3, 2, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 3, 1, 6));
        }
    }
}
