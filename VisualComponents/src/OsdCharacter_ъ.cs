/*
 * Draws a small ъ with fixed offsets that ignore height. Width is not overridden.
 */
namespace VisualComponents
{
    internal class OsdCharacter_ъ : OsdCharacter
    {
        public OsdCharacter_ъ()
            : base()
        { }
        public OsdCharacter_ъ(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_ъ(int x, int y, int height)
            : base(x, y, height)
        { }
        /// <summary>
        /// A flag pixel at column 0 row 3 tops the stem at column 1, rows 3–8. The bowl is formed
        /// by bars over columns 2–4 on rows 5 and 8, and by column 4 on rows 5–7.
        /// </summary>
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y + 3, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 3, 1, 6));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 5, 3, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 5, 1, 3));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 8, 3, 1));
        }
    }
}
