/*
 * Draws a left stroke at column 1 on rows 3 to 5, a bar on row 6 at columns 2 and 3, and a right
 * stroke at column 4 on rows 3 to 8.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_ч : OsdCharacter
    {
        public OsdCharacter_ч() : base() { }
        public OsdCharacter_ч(int x, int y) : base(x, y) { }
        public OsdCharacter_ч(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            rectangles.Add(new Rectangle(x + 1, y + 3, 1, 3));

            rectangles.Add(new Rectangle(x + 2, y + 6, 2, 1));

            rectangles.Add(new Rectangle(x + 4, y + 3, 1, 6));
        }
    }
}
