/*
 * Draws two full-height side strokes at columns 0 and 5 joined by a 4-pixel top bar over columns 1
 * to 4, giving a width of 6.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_П : OsdCharacter
    {
        public OsdCharacter_П() : base() { }
        public OsdCharacter_П(int x, int y) : base(x, y) { }
        public OsdCharacter_П(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            rectangles.Add(new Rectangle(x, y, 1, height));

            rectangles.Add(new Rectangle(x + 1, y, 4, 1));

            rectangles.Add(new Rectangle(x + 5, y, 1, height));
        }

        public override int Width { get { return 6; } }
    }
}
