/*
 * Draws the shape of OsdCharacter_Б without its top bar: a full-height left stroke, middle and
 * bottom bars, and a right stroke between them, using the same height arithmetic.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_Ь : OsdCharacter
    {
        public OsdCharacter_Ь() : base() { }
        public OsdCharacter_Ь(int x, int y) : base(x, y) { }
        public OsdCharacter_Ь(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            rectangles.Add(new Rectangle(x, y, 1, height));
            rectangles.Add(new Rectangle(x + 1, y + (height - 1) / 2, 4, 1));
            rectangles.Add(new Rectangle(x + 1, y + (height - 1), 4, 1));
            rectangles.Add(new Rectangle(x + 5, y + (height - 3) / 2 + 2, 1, (height - 3) / 2));
        }

        public override int Width { get { return 6; } }
    }
}
