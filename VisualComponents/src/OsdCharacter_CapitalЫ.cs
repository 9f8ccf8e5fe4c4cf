/*
 * Draws a full-height stroke at column 0 with a bowl to its right, bars on rows height - 5 and
 * height - 1 and a side at column 5 on rows height - 4 to height - 2, and a separate full-height
 * stroke at column 7 after an empty column 6.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_Ы : OsdCharacter
    {
        public OsdCharacter_Ы() : base() { }
        public OsdCharacter_Ы(int x, int y) : base(x, y) { }
        public OsdCharacter_Ы(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            rectangles.Add(new Rectangle(x, y, 1, height));

            rectangles.Add(new Rectangle(x + 1, y + height - 5, 4, 1));

            rectangles.Add(new Rectangle(x + 1, y + height - 1, 4, 1));

            rectangles.Add(new Rectangle(x + 5, y + height - 4, 1, 3));

            rectangles.Add(new Rectangle(x + 7, y, 1, height));
        }

        public override int Width { get { return 8; } }
    }
}
