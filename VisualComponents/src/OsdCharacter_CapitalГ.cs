/*
 * Builds a glyph from two rectangles: a full-height stroke at the left column and a 4-pixel bar
 * along the top row to its right. Width is not overridden, so the base value applies.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_Г : OsdCharacter
    {
        public OsdCharacter_Г() : base() { }
        public OsdCharacter_Г(int x, int y) : base(x, y) { }
        public OsdCharacter_Г(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            rectangles.Add(new Rectangle(x, y, 1, height));

            rectangles.Add(new Rectangle(x + 1, y, 4, 1));
        }
    }
}
