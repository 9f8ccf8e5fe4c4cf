/*
 * Draws a stem at column 0 on rows 3 to 8 and a bowl to its right: bars on rows 5 and 8 over
 * columns 1 to 3 and a side at column 4 on rows 6 and 7. Height is not read.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_ь : OsdCharacter
    {
        public OsdCharacter_ь() : base() { }
        public OsdCharacter_ь(int x, int y) : base(x, y) { }
        public OsdCharacter_ь(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            rectangles.Add(new Rectangle(x, y + 3, 1, 6));

            rectangles.Add(new Rectangle(x + 1, y + 5, 3, 1));
            rectangles.Add(new Rectangle(x + 1, y + 8, 3, 1));

            rectangles.Add(new Rectangle(x + 4, y + 6, 1, 2));
        }
    }
}
