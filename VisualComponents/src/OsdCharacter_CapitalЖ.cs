/*
 * Draws a centre stem at column 5 plus four diagonal arms of single pixels, two hanging from the
 * top row and two rising from the bottom row, mirrored about the stem. The top arms use fixed
 * offsets from y while the bottom arms are offset from y + height - 1, so only the stem and the
 * lower arms move when height changes.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_Ж : OsdCharacter
    {
        public OsdCharacter_Ж() : base() { }
        public OsdCharacter_Ж(int x, int y) : base(x, y) { }
        public OsdCharacter_Ж(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            rectangles.Add(new Rectangle(x + 1, y, 1, 1));
            rectangles.Add(new Rectangle(x + 2, y + 1, 1, 1));
            rectangles.Add(new Rectangle(x + 3, y + 2, 1, 1));
            // The upper arm ends in a 2-row pixel on rows 3 and 4, next to the stem.
            rectangles.Add(new Rectangle(x + 4, y + 3, 1, 2));

            rectangles.Add(new Rectangle(x, y + height - 1, 1, 1));
            rectangles.Add(new Rectangle(x + 1, y + height - 2, 1, 1));
            rectangles.Add(new Rectangle(x + 2, y + height - 3, 1, 1));
            rectangles.Add(new Rectangle(x + 3, y + height - 4, 1, 1));

            rectangles.Add(new Rectangle(x + 9, y, 1, 1));
            rectangles.Add(new Rectangle(x + 8, y + 1, 1, 1));
            rectangles.Add(new Rectangle(x + 7, y + 2, 1, 1));
            rectangles.Add(new Rectangle(x + 6, y + 3, 1, 2));

            rectangles.Add(new Rectangle(x + 10, y + height - 1, 1, 1));
            rectangles.Add(new Rectangle(x + 9, y + height - 2, 1, 1));
            rectangles.Add(new Rectangle(x + 8, y + height - 3, 1, 1));
            rectangles.Add(new Rectangle(x + 7, y + height - 4, 1, 1));

            rectangles.Add(new Rectangle(x + 5, y, 1, height));
        }

        /// <summary>
        /// Eleven columns cover the outermost pixels at columns 0 and 10.
        /// </summary>
        public override int Width { get { return 11; } }
    }
}
