/*
 * Builds a glyph whose strokes reach one row below the cell, with the base bar on row height - 1
 * and two 1-pixel feet on row height.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_Д : OsdCharacter
    {
        public OsdCharacter_Д() : base() { }
        public OsdCharacter_Д(int x, int y) : base(x, y) { }
        public OsdCharacter_Д(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            // The left stroke starts at column 2 and ends at row height - 3, so the single pixel
            // at column 1, row height - 2 steps it down onto the base bar.
            rectangles.Add(new Rectangle(x + 2, y, 1, height - 2));

            rectangles.Add(new Rectangle(x + 3, y, 4, 1));

            rectangles.Add(new Rectangle(x + 1, y + height - 2, 1, 1));

            rectangles.Add(new Rectangle(x + 7, y, 1, height - 1));

            rectangles.Add(new Rectangle(x, y + height - 1, 9, 1));

            rectangles.Add(new Rectangle(x, y + height, 1, 1));

            rectangles.Add(new Rectangle(x + 8, y + height, 1, 1));
        }

        /// <summary>
        /// Nine columns cover the base bar and feet from column 0 to 8.
        /// </summary>
        public override int Width { get { return 9; } }
    }
}
