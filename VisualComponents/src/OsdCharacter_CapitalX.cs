/*
 * Draws a capital X from two arms at columns 0 and 6, at both top and bottom, joined by
 * single-pixel diagonals that cross at column 3.
 */
namespace VisualComponents
{
    internal class OsdCharacter_X : OsdCharacter
    {
        public OsdCharacter_X()
            : base()
        { }
        public OsdCharacter_X(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_X(int x, int y, int height)
            : base(x, y, height)
        { }
        /// <summary>
        /// Every row offset derives from t = (height − 2) / 3, the length of an arm. For height 11,
        /// t = 3 and the top arms cover rows 0–2.
        /// </summary>
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y, 1, (height - 2) / 3));
            rectangles.Add(new System.Drawing.Rectangle(x + 6, y, 1, (height - 2) / 3));
            // The diagonals move one column inward per row: columns 1 and 5 on row t, columns 2
            // and 4 on row t + 1, then the crossing pixel at column 3 on row t + 2 (row 5 for
            // height 11).
            rectangles.Add(new System.Drawing.Rectangle(x + 5, y + (height - 2) / 3, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + (height - 2) / 3, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 1 + (height - 2) / 3, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 1 + (height - 2) / 3, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y + 2 + (height - 2) / 3, 1, 1));
            // After the crossing the diagonals widen again, mirroring the upper half: columns 2
            // and 4 on row t + 3, then columns 1 and 5 on row t + 4.
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 3 + (height - 2) / 3, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 3 + (height - 2) / 3, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 5, y + 4 + (height - 2) / 3, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 4 + (height - 2) / 3, 1, 1));
            // The bottom arms start right after the crossing, at row 5 + (height - 2) / 3. For height 11 they
            // cover rows 8–10.
            rectangles.Add(new System.Drawing.Rectangle(x, y + 5 + (height - 2) / 3, 1, (height - 2) / 3));
            rectangles.Add(new System.Drawing.Rectangle(x + 6, y + 5 + (height - 2) / 3, 1, (height - 2) / 3));
        }
        public override int Width
        {
            get { return 7; }
        }
    }
}
