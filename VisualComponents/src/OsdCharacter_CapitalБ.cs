/*
 * Lists filled rectangles, in pixels from the base's x and y, for a glyph with a full-height left
 * stroke, top, middle and bottom bars, and a right stroke closing the lower bowl.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_Б : OsdCharacter
    {
        public OsdCharacter_Б() : base() { }
        public OsdCharacter_Б(int x, int y) : base(x, y) { }
        public OsdCharacter_Б(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            rectangles.Add(new Rectangle(x, y, 1, height));
            rectangles.Add(new Rectangle(x+1, y, 5, 1));
            rectangles.Add(new Rectangle(x + 1, y + (height - 1) / 2, 4, 1));
            rectangles.Add(new Rectangle(x + 1, y + (height - 1), 4, 1));
            // For height 9 this stroke starts at row (9 - 3) / 2 + 2 = 5 and is 3 rows tall,
            // filling rows 5 to 7 between the middle bar on row 4 and the bottom bar on row 8.
            rectangles.Add(new Rectangle(x + 5, y + (height - 3) / 2 + 2, 1, (height - 3) / 2));
        }

        public override int Width { get { return 6; } }
    }
}
