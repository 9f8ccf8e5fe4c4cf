/*
 * Draws the same strokes as OsdCharacter_И, plus a three-part mark placed above the cell on rows y
 * - 2 and y - 1.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_Й : OsdCharacter
    {
        public OsdCharacter_Й() : base() { }
        public OsdCharacter_Й(int x, int y) : base(x, y) { }
        public OsdCharacter_Й(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            rectangles.Add(new Rectangle(x, y, 1, height));
            rectangles.Add(new Rectangle(x + 5, y, 1, height));

            rectangles.Add(new Rectangle(x + 1, y + 6, 1, 2));
            rectangles.Add(new Rectangle(x + 2, y + 5, 1, 1));
            rectangles.Add(new Rectangle(x + 3, y + 3, 1, 2));
            rectangles.Add(new Rectangle(x + 4, y + 1, 1, 2));

            // These offsets are negative, so the mark lands above the origin: pixels at columns 1
            // and 4 on row y - 2 and a 2-pixel bar at columns 2 and 3 on row y - 1.
            rectangles.Add(new Rectangle(x + 1, y - 2, 1, 1));
            rectangles.Add(new Rectangle(x + 2, y - 1, 2, 1));
            rectangles.Add(new Rectangle(x + 4, y - 2, 1, 1));
        }

        public override int Width { get { return 6; } }
    }
}
