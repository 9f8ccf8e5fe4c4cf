/*
 * Draws a capital Z from full-width top and bottom bars, short vertical segments at the top right
 * and bottom left, and a five-pixel diagonal between them.
 */
namespace VisualComponents
{
    internal class OsdCharacter_Z : OsdCharacter
    {
        public OsdCharacter_Z()
            : base()
        { }
        public OsdCharacter_Z(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_Z(int x, int y, int height)
            : base(x, y, height)
        { }
        /// <summary>
        /// Let t = (height − 7) / 2, which is 2 for height 11. Column 6 covers rows 1 to t, the
        /// diagonal runs from column 5 row t + 1 down to column 1 row t + 5, and column 0 covers t
        /// rows from t + 6. For height 11 this fills rows 0–10 exactly, since 1 + t + 5 + t + 1 =
        /// 11.
        /// </summary>
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y, 7, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 6, y + 1, 1, (height - 7) / 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 5, y + 1 + (height - 7) / 2, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 2 + (height - 7) / 2, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y + 3 + (height - 7) / 2, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 4 + (height - 7) / 2, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 5 + (height - 7) / 2, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x, y + 6 + (height - 7) / 2, 1, (height - 7) / 2));
            rectangles.Add(new System.Drawing.Rectangle(x, y + height - 1, 7, 1));
        }
        public override int Width
        {
            get { return 7; }
        }
    }
}
