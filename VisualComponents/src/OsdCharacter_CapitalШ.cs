/*
 * Draws three strokes at columns 0, 3 and 6, each height - 1 rows tall, standing on a 7-pixel bar
 * on row height - 1 that spans columns 0 to 6.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_Ш : OsdCharacter
    {
        public OsdCharacter_Ш() : base() { }
        public OsdCharacter_Ш(int x, int y) : base(x, y) { }
        public OsdCharacter_Ш(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            rectangles.Add(new Rectangle(x, y, 1, height - 1));
            rectangles.Add(new Rectangle(x + 3, y, 1, height - 1));
            rectangles.Add(new Rectangle(x + 6, y, 1, height - 1));

            rectangles.Add(new Rectangle(x, y + height - 1, 7, 1));
        }

        public override int Width { get { return 7; } }
    }
}
