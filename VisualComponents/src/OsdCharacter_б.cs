/*
 * Places every rectangle at a fixed offset from x and y without reading height, so the shape is
 * the same for any height: a closed bowl on rows 3 to 8 and a neck rising from column 1 on row 2
 * to column 4 on row 0. Width is not overridden.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_б : OsdCharacter
    {
        public OsdCharacter_б() : base() { }
        public OsdCharacter_б(int x, int y) : base(x, y) { }
        public OsdCharacter_б(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            rectangles.Add(new Rectangle(x, y + 3, 1, 5));

            rectangles.Add(new Rectangle(x + 1, y + 3, 3, 1));

            rectangles.Add(new Rectangle(x + 4, y + 4, 1, 4));

            rectangles.Add(new Rectangle(x + 1, y + 8, 3, 1));

            rectangles.Add(new Rectangle(x + 1, y + 2, 1, 1));
            rectangles.Add(new Rectangle(x + 2, y + 1, 2, 1));
            rectangles.Add(new Rectangle(x + 4, y, 1, 1));
        }
    }
}
