/*
 * Builds a glyph around a full-height right stroke at column 5: a top bar, a left side on rows 1
 * to 3 and a bar on row 4 form the bowl, and pixels at column 1 on rows 5 and 6 and column 0 on
 * rows 7 and 8 form the leg. Only the right stroke uses height.
 */
using System.Drawing;

namespace VisualComponents
{
    internal class OsdCharacter_Я : OsdCharacter
    {
        public OsdCharacter_Я() : base() { }
        public OsdCharacter_Я(int x, int y) : base(x, y) { }
        public OsdCharacter_Я(int x, int y, int height) : base(x, y, height) { }

        protected override void CreateRectangles()
        {
            rectangles.Add(new Rectangle(x, y + 1, 1, 3));

            rectangles.Add(new Rectangle(x + 1, y, 4, 1));

            rectangles.Add(new Rectangle(x, y + 7, 1, 2));

            rectangles.Add(new Rectangle(x + 1, y + 5, 1, 2));

            rectangles.Add(new Rectangle(x + 1, y + 4, 4, 1));

            rectangles.Add(new Rectangle(x + 5, y, 1, height));
        }

        public override int Width { get { return 6; } }
    }
}
