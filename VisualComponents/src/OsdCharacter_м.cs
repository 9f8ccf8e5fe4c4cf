/*
 * Draws strokes at columns 0 and 6 on rows 3 to 8 and a V between them that descends from row 4 to
 * a 2-row point at column 3 on rows 6 and 7, then climbs back to row 4 at column 5. Every offset
 * is fixed, so height is not read.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_м : OsdCharacter
    {
        public OsdCharacter_м() : base() { }
        public OsdCharacter_м(int x, int y) : base(x, y) { }
        public OsdCharacter_м(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            rectangles.Add(new Rectangle(x, y + 3, 1, 6));
            rectangles.Add(new Rectangle(x + 6, y + 3, 1, 6));

            rectangles.Add(new Rectangle(x + 1, y + 4, 1, 1));
            rectangles.Add(new Rectangle(x + 2, y + 5, 1, 1));
            rectangles.Add(new Rectangle(x + 3, y + 6, 1, 2));
            rectangles.Add(new Rectangle(x + 4, y + 5, 1, 1));
            rectangles.Add(new Rectangle(x + 5, y + 4, 1, 1));
        }

        public override int Width { get { return 7; } }
    }
}
