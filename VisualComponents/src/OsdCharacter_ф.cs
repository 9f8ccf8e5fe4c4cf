/*
 * Draws a small ф with fixed offsets that ignore height: a centre column with a loop on each side.
 */
namespace VisualComponents
{
    internal class OsdCharacter_ф : OsdCharacter
    {
        public OsdCharacter_ф()
            : base()
        { }
        public OsdCharacter_ф(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_ф(int x, int y, int height)
            : base(x, y, height)
        { }
        /// <summary>
        /// Column 3 runs rows 2–9, extending past both ends of the loops. Each loop has a side
        /// column (0 or 6) on rows 4–6 and two-pixel bars on rows 3 and 7: columns 1–2 on the left
        /// and 4–5 on the right. Everything fits inside the 7-column Width.
        /// </summary>
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y + 2, 1, 8));
            rectangles.Add(new System.Drawing.Rectangle(x, y + 4, 1, 3));
            rectangles.Add(new System.Drawing.Rectangle(x + 6, y + 4, 1, 3));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 3, 2, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 3, 2, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 7, 2, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 7, 2, 1));
        }
        public override int Width
        {
            get { return 7; }
        }
    }
}
