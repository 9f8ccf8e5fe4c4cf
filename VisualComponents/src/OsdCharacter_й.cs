/*
 * Draws a small й with fixed offsets that ignore height: two columns on rows 3–8, a diagonal
 * between them, and a mark above.
 */
namespace VisualComponents
{
    internal class OsdCharacter_й : OsdCharacter
    {
        public OsdCharacter_й()
            : base()
        { }
        public OsdCharacter_й(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_й(int x, int y, int height)
            : base(x, y, height)
        { }
        /// <summary>
        /// The diagonal climbs from column 1 row 7, through column 2 row 6, to column 3 row 5. The
        /// mark on rows 1–2 uses columns 1 and 3 on row 1 and column 2 on row 2, forming a small
        /// dip.
        /// </summary>
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y + 3, 1, 6));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 3, 1, 6));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 7, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 6, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y + 5, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 1, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 2, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y + 1, 1, 1));
        }
    }
}
