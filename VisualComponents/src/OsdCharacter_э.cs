/*
 * Draws a right stroke at column 4 on rows 4 to 7, bars over columns 1 to 3 on rows 3 and 8,
 * corner pixels at column 0 on rows 4 and 7, and a middle bar at columns 2 and 3 on row 5, all
 * from fixed offsets.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_э : OsdCharacter
    {
        public OsdCharacter_э() : base() { }
        public OsdCharacter_э(int x, int y) : base(x, y) { }
        public OsdCharacter_э(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            rectangles.Add(new Rectangle(x, y + 4, 1, 1));

            rectangles.Add(new Rectangle(x + 1, y + 3, 3, 1));

            rectangles.Add(new Rectangle(x + 4, y + 4, 1, 4));

            rectangles.Add(new Rectangle(x + 2, y + 5, 2, 1));

            rectangles.Add(new Rectangle(x, y + 7, 1, 1));

            rectangles.Add(new Rectangle(x + 1, y + 8, 3, 1));
        }
    }
}
