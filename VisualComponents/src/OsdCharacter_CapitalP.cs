/*
 * Draws a capital P from a full-height stem and a closed bowl on the upper half.
 */
namespace VisualComponents
{
    internal class OsdCharacter_P : OsdCharacter
    {
        public OsdCharacter_P()
            : base()
        { }
        public OsdCharacter_P(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_P(int x, int y, int height)
            : base(x, y, height)
        { }
        /// <summary>
        /// The lower bar of the bowl sits on row (height − 2) / 2 + 1, and the right column fills
        /// the (height − 2) / 2 rows above it, starting at row 1. For height 11 that is bar row 5
        /// and column 5 rows 1–4.
        /// </summary>
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y, 1, height));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y, 4, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + (height - 2) / 2 + 1, 4, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 5, y + 1, 1, (height - 2) / 2));
        }
        public override int Width
        {
            get { return 6; }
        }
    }
}
