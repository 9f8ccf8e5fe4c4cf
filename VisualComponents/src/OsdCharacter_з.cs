/*
 * Draws a small з with fixed offsets on rows 3–8, ignoring height. Width is not overridden.
 */
namespace VisualComponents
{
    internal class OsdCharacter_з : OsdCharacter
    {
        public OsdCharacter_з()
            : base()
        { }
        public OsdCharacter_з(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_з(int x, int y, int height)
            : base(x, y, height)
        { }
        /// <summary>
        /// The top bar (row 3) and bottom bar (row 8) span columns 1–3, with end pixels at column 0
        /// on rows 4 and 7. The middle bar covers columns 2–3 on row 5, and column 4 closes the
        /// right side on row 4 and rows 6–7.
        /// </summary>
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y + 4, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 3, 3, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 4, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 5, 2, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 6, 1, 2));
            rectangles.Add(new System.Drawing.Rectangle(x, y + 7, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 8, 3, 1));
        }
    }
}
