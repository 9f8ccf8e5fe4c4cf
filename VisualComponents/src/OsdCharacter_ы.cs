/*
 * Draws a small ы with fixed offsets that ignore height: a bowl on the left and a separate column
 * at 6.
 */
namespace VisualComponents
{
    internal class OsdCharacter_ы : OsdCharacter
    {
        public OsdCharacter_ы()
            : base()
        { }
        public OsdCharacter_ы(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_ы(int x, int y, int height)
            : base(x, y, height)
        { }
        /// <summary>
        /// The bowl is column 0 rows 3–8, bars over columns 1–3 on rows 5 and 8, and column 4 rows
        /// 6–7. Column 5 stays blank, separating the bowl from the stroke at column 6, which covers
        /// rows 3–8.
        /// </summary>
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y + 3, 1, 6));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 5, 3, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 8, 3, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 6, 1, 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 6, y + 3, 1, 6));
        }
        public override int Width
        {
            get { return 7; }
        }
    }
}
