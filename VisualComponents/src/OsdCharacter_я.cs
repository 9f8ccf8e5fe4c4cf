/*
 * Draws a right stroke at column 4 on rows 3 to 8, a bowl of bars on rows 3 and 6 with a left side
 * on rows 4 and 5, and a leg stepping from column 1 on row 7 to column 0 on row 8. Height is not
 * read.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_я : OsdCharacter
    {
        public OsdCharacter_я() : base() { }
        public OsdCharacter_я(int x, int y) : base(x, y) { }
        public OsdCharacter_я(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            rectangles.Add(new Rectangle(x, y + 4, 1, 2));

            rectangles.Add(new Rectangle(x + 1, y + 3, 3, 1));

            rectangles.Add(new Rectangle(x + 1, y + 6, 3, 1));

            rectangles.Add(new Rectangle(x, y + 8, 1, 1));

            rectangles.Add(new Rectangle(x + 1, y + 7, 1, 1));

            rectangles.Add(new Rectangle(x + 4, y + 3, 1, 6));
        }
    }
}
