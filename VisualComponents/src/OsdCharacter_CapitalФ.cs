/*
 * Builds a glyph around a full-height stem at column 4 with an oval on each side: outer strokes at
 * columns 0 and 8 on rows 2 to 6, and 3-pixel bars on rows 1 and 7. Only the stem depends on
 * height.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_Ф : OsdCharacter
    {
        public OsdCharacter_Ф() : base() { }
        public OsdCharacter_Ф(int x, int y) : base(x, y) { }
        public OsdCharacter_Ф(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            rectangles.Add(new Rectangle(x, y + 2, 1, 5));

            rectangles.Add(new Rectangle(x + 1, y + 1, 3, 1));

            rectangles.Add(new Rectangle(x + 1, y + 7, 3, 1));

            rectangles.Add(new Rectangle(x + 4, y, 1, height));

            rectangles.Add(new Rectangle(x + 5, y + 1, 3, 1));

            rectangles.Add(new Rectangle(x + 5, y + 7, 3, 1));

            rectangles.Add(new Rectangle(x + 8, y + 2, 1, 5));
        }

        public override int Width { get { return 9; } }
    }
}
