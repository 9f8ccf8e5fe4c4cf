/*
 * Draws the same strokes and bottom bar as OsdCharacter_Ш, plus a tail pixel at column 7 on row
 * height, one row below the cell.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_Щ : OsdCharacter
    {
        public OsdCharacter_Щ() : base() { }
        public OsdCharacter_Щ(int x, int y) : base(x, y) { }
        public OsdCharacter_Щ(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            rectangles.Add(new Rectangle(x, y, 1, height - 1));
            rectangles.Add(new Rectangle(x + 3, y, 1, height - 1));
            rectangles.Add(new Rectangle(x + 6, y, 1, height - 1));

            rectangles.Add(new Rectangle(x, y + height - 1, 7, 1));

            rectangles.Add(new Rectangle(x + 7, y + height, 1, 1));
        }

        /// <summary>
        /// Width 8 rather than 7 covers the tail at column 7.
        /// </summary>
        public override int Width { get { return 8; } }
    }
}
