/*
 * Builds a glyph from a stem at column 2, a flag to its left on rows 0 and 1, and a bowl on the
 * right with bars on rows height - 6 and height - 1.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_Ъ : OsdCharacter
    {
        public OsdCharacter_Ъ() : base() { }
        public OsdCharacter_Ъ(int x, int y) : base(x, y) { }
        public OsdCharacter_Ъ(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            // The stem stops at row height - 2, and the bowl's right side at column 7 spans rows
            // height - 5 to height - 2, between the two bars.
            rectangles.Add(new Rectangle(x + 2, y, 1, height - 1));

            rectangles.Add(new Rectangle(x + 3, y + height - 6, 4, 1));
            rectangles.Add(new Rectangle(x + 3, y + height - 1, 4, 1));

            rectangles.Add(new Rectangle(x + 7, y + height - 5, 1, 4));

            rectangles.Add(new Rectangle(x, y, 2, 1));
            rectangles.Add(new Rectangle(x, y + 1, 1, 1));
        }

        public override int Width { get { return 8; } }
    }
}
