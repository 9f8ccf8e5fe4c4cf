/*
 * Draws side strokes at columns 0 and 5, each height - 1 rows tall, a 7-pixel bottom bar on row
 * height - 1 that runs past the right stroke to column 6, and a tail pixel at column 6 one row
 * below the cell.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_Ц : OsdCharacter
    {
        public OsdCharacter_Ц() : base() { }
        public OsdCharacter_Ц(int x, int y) : base(x, y) { }
        public OsdCharacter_Ц(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            rectangles.Add(new Rectangle(x, y, 1, height - 1));
            rectangles.Add(new Rectangle(x + 5, y, 1, height - 1));

            rectangles.Add(new Rectangle(x, y + height - 1, 7, 1));
            rectangles.Add(new Rectangle(x + 6, y + height, 1, 1));
        }

        public override int Width { get { return 7; } }
    }
}
