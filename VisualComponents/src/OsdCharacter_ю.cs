/*
 * Draws a stem at column 0 on rows 3 to 8, a connector pixel at column 1 on row 5, and an oval
 * over columns 2 to 6 with bars on rows 3 and 8 and sides on rows 4 to 7. Offsets are fixed, so
 * height is not read.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_ю : OsdCharacter
    {
        public OsdCharacter_ю() : base() { }
        public OsdCharacter_ю(int x, int y) : base(x, y) { }
        public OsdCharacter_ю(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            rectangles.Add(new Rectangle(x, y + 3, 1, 6));

            rectangles.Add(new Rectangle(x + 1, y + 5, 1, 1));

            rectangles.Add(new Rectangle(x + 2, y + 4, 1, 4));

            rectangles.Add(new Rectangle(x + 3, y + 8, 3, 1));

            rectangles.Add(new Rectangle(x + 3, y + 3, 3, 1));

            rectangles.Add(new Rectangle(x + 6, y + 4, 1, 4));
        }

        public override int Width { get { return 7; } }
    }
}
