/*
 * Draws a right stroke at column 5 on rows 1 to height - 2, capped by top and bottom bars over
 * columns 1 to 4 and corner pixels at column 0 on rows 1 and height - 2.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_Э : OsdCharacter
    {
        public OsdCharacter_Э() : base() { }
        public OsdCharacter_Э(int x, int y) : base(x, y) { }
        public OsdCharacter_Э(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            rectangles.Add(new Rectangle(x, y + 1, 1, 1));
            rectangles.Add(new Rectangle(x, y + height - 2, 1, 1));

            rectangles.Add(new Rectangle(x + 1, y, 4, 1));
            rectangles.Add(new Rectangle(x + 1, y + height - 1, 4, 1));

            rectangles.Add(new Rectangle(x + 5, y + 1, 1, height - 2));

            // The middle bar is fixed at row 4, columns 2 to 4, whatever the height.
            rectangles.Add(new Rectangle(x + 2, y + 4, 3, 1));
        }

        public override int Width { get { return 6; } }
    }
}
