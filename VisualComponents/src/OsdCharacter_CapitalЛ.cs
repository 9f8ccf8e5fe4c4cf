/*
 * Builds a glyph from a left stroke at column 1, a top bar over columns 2 to 5, a full-height
 * right stroke at column 5, and a foot pixel at column 0.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_Л : OsdCharacter
    {
        public OsdCharacter_Л() : base() { }
        public OsdCharacter_Л(int x, int y) : base(x, y) { }
        public OsdCharacter_Л(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            // Starting at y + 1 with height - 2 rows, the stroke ends on row height - 2, just
            // above the foot pixel on row height - 1.
            rectangles.Add(new Rectangle(x + 1, y + 1, 1, height - 2));

            rectangles.Add(new Rectangle(x + 2, y, 4, 1));

            rectangles.Add(new Rectangle(x + 5, y, 1, height));

            rectangles.Add(new Rectangle(x, y + height - 1, 1, 1));
        }

        public override int Width { get { return 6; } }
    }
}
