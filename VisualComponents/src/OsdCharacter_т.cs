/*
 * Draws a 5-pixel bar on row 3 and a stem at column 2 on rows 4 to 8 beneath it, from fixed
 * offsets that ignore height.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_т : OsdCharacter
    {
        public OsdCharacter_т() : base() { }
        public OsdCharacter_т(int x, int y) : base(x, y) { }
        public OsdCharacter_т(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            rectangles.Add(new Rectangle(x, y + 3, 5, 1));

            rectangles.Add(new Rectangle(x + 2, y + 4, 1, 5));
        }
    }
}
