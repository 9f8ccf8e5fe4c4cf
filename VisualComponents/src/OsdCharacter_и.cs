/*
 * Draws strokes at columns 0 and 4 on rows 3 to 8 and a diagonal of single pixels from column 3,
 * row 5 down to column 1, row 7. All offsets are fixed, so height plays no part, and Width is not
 * overridden.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_и : OsdCharacter
    {
        public OsdCharacter_и() : base() { }
        public OsdCharacter_и(int x, int y) : base(x, y) { }
        public OsdCharacter_и(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            rectangles.Add(new Rectangle(x, y + 3, 1, 6));
            rectangles.Add(new Rectangle(x + 4, y + 3, 1, 6));

            rectangles.Add(new Rectangle(x + 1, y + 7, 1, 1));
            rectangles.Add(new Rectangle(x + 2, y + 6, 1, 1));
            rectangles.Add(new Rectangle(x + 3, y + 5, 1, 1));
        }
    }
}
