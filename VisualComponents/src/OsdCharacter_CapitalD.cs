/*
 * Draws a capital D from a full-height stem, top and bottom bars three pixels long, corner pixels
 * at column 4, and a right column at column 5.
 */
namespace VisualComponents
{
    internal class OsdCharacter_D : OsdCharacter
    {
        public OsdCharacter_D()
            : base()
        { }
        public OsdCharacter_D(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_D(int x, int y, int height)
            : base(x, y, height)
        { }
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y, 1, height));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y, 3, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + height - 1, 3, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 1, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + height - 2, 1, 1));
            // The right column starts at row 2 and is height − 4 rows tall, so it ends just above
            // the lower corner pixel; for height 11 it covers rows 2–8, with the corners on rows 1
            // and 9.
            rectangles.Add(new System.Drawing.Rectangle(x + 5, y + 2, 1, height - 4));
        }
        public override int Width
        {
            get { return 6; }
        }
    }
}
