/*
 * Draws full-height side strokes at columns 0 and 5 joined by a diagonal from column 4 near the
 * top to column 1 lower down.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_И : OsdCharacter
    {
        public OsdCharacter_И() : base() { }
        public OsdCharacter_И(int x, int y) : base(x, y) { }
        public OsdCharacter_И(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            rectangles.Add(new Rectangle(x, y, 1, height));
            rectangles.Add(new Rectangle(x + 5, y, 1, height));

            // The diagonal's rows are fixed offsets from y, 1 to 7, so unlike the side strokes
            // they do not move with height.
            rectangles.Add(new Rectangle(x + 1, y + 6, 1, 2));
            rectangles.Add(new Rectangle(x + 2, y + 5, 1, 1));
            rectangles.Add(new Rectangle(x + 3, y + 3, 1, 2));
            rectangles.Add(new Rectangle(x + 4, y + 1, 1, 2));
        }

        public override int Width { get { return 6; } }
    }
}
