/*
 * Draws a small ш with fixed offsets that ignore height: three columns at 0, 3 and 6 on rows 3–7,
 * joined by a base bar over columns 0–6 on row 8.
 */
namespace VisualComponents
{
    internal class OsdCharacter_ш : OsdCharacter
    {
        public OsdCharacter_ш()
            : base()
        { }
        public OsdCharacter_ш(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_ш(int x, int y, int height)
            : base(x, y, height)
        { }
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y + 3, 1, 5));
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y + 3, 1, 5));
            rectangles.Add(new System.Drawing.Rectangle(x + 6, y + 3, 1, 5));
            rectangles.Add(new System.Drawing.Rectangle(x, y + 8, 7, 1));
        }
        /// <summary>
        /// A Width of seven columns matches the 7-pixel base bar, so no blank column follows the
        /// glyph.
        /// </summary>
        public override int Width
        {
            get { return 7; }
        }
    }
}
