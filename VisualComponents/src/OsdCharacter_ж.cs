/*
 * Uses only fixed offsets from x and y, so the shape occupies rows 3 to 8 whatever the height: a
 * centre stem at column 3 and arms mirrored about it over columns 0 to 2 and 4 to 6.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_ж : OsdCharacter
    {
        public OsdCharacter_ж() : base() { }
        public OsdCharacter_ж(int x, int y) : base(x, y) { }
        public OsdCharacter_ж(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            // The arms' outer ends sit at column 0 on rows 3 and 8, matched by column 6 below.
            rectangles.Add(new Rectangle(x, y + 3, 1, 1));
            rectangles.Add(new Rectangle(x, y + 8, 1, 1));

            rectangles.Add(new Rectangle(x + 1, y + 4, 1, 1));
            // Each side has a 2-row pixel on rows 6 and 7 on the lower arm.
            rectangles.Add(new Rectangle(x + 1, y + 6, 1, 2));

            rectangles.Add(new Rectangle(x + 2, y + 5, 1, 1));

            rectangles.Add(new Rectangle(x + 3, y + 3, 1, 6));

            rectangles.Add(new Rectangle(x + 4, y + 5, 1, 1));
            rectangles.Add(new Rectangle(x + 5, y + 4, 1, 1));
            rectangles.Add(new Rectangle(x + 5, y + 6, 1, 2));

            rectangles.Add(new Rectangle(x + 6, y + 3, 1, 1));
            rectangles.Add(new Rectangle(x + 6, y + 8, 1, 1));
        }

        public override int Width { get { return 7; } }
    }
}
