/*
 * Draws a small у with fixed offsets that ignore height, with a tail that reaches row 10.
 */
namespace VisualComponents
{
    internal class OsdCharacter_у : OsdCharacter
    {
        public OsdCharacter_у()
            : base()
        { }
        public OsdCharacter_у(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_у(int x, int y, int height)
            : base(x, y, height)
        { }
        /// <summary>
        /// Column 0 covers rows 3–6 and meets a bar over columns 1–2 on row 7. Column 3 runs rows
        /// 3–9, and a tail bar over columns 0–2 on row 10 finishes it.
        /// </summary>
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y + 3, 1, 4));
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y + 3, 1, 7));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 7, 2, 1));
            rectangles.Add(new System.Drawing.Rectangle(x, y + 10, 3, 1));
        }
    }
}
