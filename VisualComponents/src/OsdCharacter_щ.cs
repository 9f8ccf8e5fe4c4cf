/*
 * Draws a small щ with fixed offsets that ignore height: three columns at 0, 3 and 6 on rows 3–7,
 * a base bar over columns 0–6 on row 8, and a tail pixel at column 7 on row 9.
 */
namespace VisualComponents
{
    internal class OsdCharacter_щ : OsdCharacter
    {
        public OsdCharacter_щ()
            : base()
        { }
        public OsdCharacter_щ(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_щ(int x, int y, int height)
            : base(x, y, height)
        { }
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y + 3, 1, 5));
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y + 3, 1, 5));
            rectangles.Add(new System.Drawing.Rectangle(x + 6, y + 3, 1, 5));
            rectangles.Add(new System.Drawing.Rectangle(x, y + 8, 7, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 7, y + 9, 1, 1));
        }
        /// <summary>
        /// Width is 8 so that the advance includes the tail at column 7, one column past the base
        /// bar.
        /// </summary>
        public override int Width
        {
            get { return 8; }
        }
    }
}
