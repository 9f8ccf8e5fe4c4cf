/*
 * Builds the strokes of a capital A as 1-pixel-wide rectangles placed relative to x and y. The leg
 * and side lengths scale with height through integer division, and Width reports a fixed advance
 * of 7 columns.
 */
namespace VisualComponents
{
    internal class OsdCharacter_A : OsdCharacter
    {
        public OsdCharacter_A()
            : base()
        { }
        public OsdCharacter_A(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_A(int x, int y, int height)
            : base(x, y, height)
        { }
        /// <summary>
        /// For height 11: the legs at columns 0 and 6 cover rows 9–10, columns 1 and 5 cover rows
        /// 5–8, columns 2 and 4 cover rows 2–4, the apex at column 3 covers rows 0–1, and the
        /// crossbar spans columns 2–4 on row 8.
        /// </summary>
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y + height - 2, 1, 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 6, y + height - 2, 1, 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + (height - 1) / 3 + 2, 1, (height - 2) / 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 5, y + (height - 1) / 3 + 2, 1, (height - 2) / 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 2, 1, (height - 1) / 3));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 2, 1, (height - 1) / 3));
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y, 1, 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + (height - 1) / 3 + 1 + (height - 2) / 2, 3, 1));
        }
        public override int Width
        {
            get { return 7; }
        }
    }
}
