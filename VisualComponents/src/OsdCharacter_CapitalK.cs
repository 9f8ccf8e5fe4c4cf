/*
 * Draws a capital K from a full-height stem, a thickening column beside it, and two diagonal arms.
 * Each arm is built from single pixels that step one column right per row as they move away from
 * the middle.
 */
namespace VisualComponents
{
    internal class OsdCharacter_K : OsdCharacter
    {
        public OsdCharacter_K()
            : base()
        { }
        public OsdCharacter_K(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_K(int x, int y, int height)
            : base(x, y, height)
        { }
        /// <summary>
        /// For height 11, column 1 covers rows 3–6 (height − 7 rows). The upper arm runs column 2
        /// row 2, column 3 row 1, column 4 row 0. The lower arm runs column 2 row 7, column 3 row
        /// 8, column 4 row 9, column 5 row 10.
        /// </summary>
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y, 1, height));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 3, 1, height - 7));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 2, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + height - 4, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y + 1, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y + height - 3, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + height - 2, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 5, y + height - 1, 1, 1));
        }
        public override int Width
        {
            get { return 6; }
        }
    }
}
