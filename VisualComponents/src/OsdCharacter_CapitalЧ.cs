/*
 * Draws a short left stroke, a bar and a full-height right stroke at column 5. With height 9 the
 * left stroke covers rows 0 to 3 and the bar lies on row 4, columns 1 to 4.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_Ч : OsdCharacter
    {
        public OsdCharacter_Ч() : base() { }
        public OsdCharacter_Ч(int x, int y) : base(x, y) { }
        public OsdCharacter_Ч(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            rectangles.Add(new Rectangle(x, y, 1, height - 5));

            rectangles.Add(new Rectangle(x + 1, y + height - 5, 4, 1));

            rectangles.Add(new Rectangle(x + 5, y, 1, height));
        }

        public override int Width { get { return 6; } }
    }
}
