/*
 * Draws a capital V that narrows symmetrically, in steps, from columns 0 and 6 down to a two-row
 * point at column 3.
 */
namespace VisualComponents
{
    internal class OsdCharacter_V : OsdCharacter
    {
        public OsdCharacter_V()
            : base()
        { }
        public OsdCharacter_V(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_V(int x, int y, int height)
            : base(x, y, height)
        { }
        /// <summary>
        /// Let t = (height − 2) / 3, which is 3 for height 11. The outer columns cover rows 0 to t
        /// − 1, columns 1 and 5 cover three rows from t, columns 2 and 4 cover t rows from t + 3,
        /// and the point covers rows height − 2 to height − 1. For height 11 these fill rows 0–2,
        /// 3–5, 6–8 and 9–10.
        /// </summary>
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y, 1, (height - 2) / 3));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + (height - 2) / 3, 1, 3));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + (height - 2) / 3 + 3, 1, (height - 2) / 3));
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y + height - 2, 1, 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + (height - 2) / 3 + 3, 1, (height - 2) / 3));
            rectangles.Add(new System.Drawing.Rectangle(x + 5, y + (height - 2) / 3, 1, 3));
            rectangles.Add(new System.Drawing.Rectangle(x + 6, y, 1, (height - 2) / 3));
        }
        public override int Width
        {
            get { return 7; }
        }
    }
}
