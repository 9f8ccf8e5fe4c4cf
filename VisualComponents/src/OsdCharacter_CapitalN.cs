/*
 * Draws a capital N from stems at columns 0 and 5 and a diagonal that steps down from the top left
 * to the bottom right.
 */
namespace VisualComponents
{
    internal class OsdCharacter_N : OsdCharacter
    {
        public OsdCharacter_N()
            : base()
        { }
        public OsdCharacter_N(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_N(int x, int y, int height)
            : base(x, y, height)
        { }
        /// <summary>
        /// Only the middle diagonal segment at column 3 scales, with height − 8 rows. Its follower
        /// starts at (height − 8) + 5, which equals height − 3. For height 11 the segments cover
        /// column 1 rows 1–2, column 2 rows 3–4, column 3 rows 5–7, and column 4 rows 8–9.
        /// </summary>
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y, 1, height));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 1, 1, 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 3, 1, 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y + 5, 1, height - 8));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + (height - 8) + 5, 1, 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 5, y, 1, height));
        }
        public override int Width
        {
            get { return 6; }
        }
    }
}
