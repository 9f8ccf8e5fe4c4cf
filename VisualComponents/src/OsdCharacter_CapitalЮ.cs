/*
 * Draws a full-height stroke at column 0, a connector pixel at column 1 on row 4, and an oval over
 * columns 2 to 7 with bars on the top and bottom rows and sides on rows 1 to height - 2.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_Ю : OsdCharacter
    {
        public OsdCharacter_Ю() : base() { }
        public OsdCharacter_Ю(int x, int y) : base(x, y) { }
        public OsdCharacter_Ю(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            rectangles.Add(new Rectangle(x, y, 1, height));

            rectangles.Add(new Rectangle(x + 1, y + 4, 1, 1));

            rectangles.Add(new Rectangle(x + 2, y + 1, 1, height - 2));

            rectangles.Add(new Rectangle(x + 3, y + height - 1, 4, 1));

            rectangles.Add(new Rectangle(x + 3, y, 4, 1));

            rectangles.Add(new Rectangle(x + 7, y + 1, 1, height - 2));
        }

        public override int Width { get { return 8; } }
    }
}
