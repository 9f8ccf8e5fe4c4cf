/*
 * Draws a capital U from two side columns at 0 and 5 and a bottom bar between them.
 */
namespace VisualComponents
{
    internal class OsdCharacter_U : OsdCharacter
    {
        public OsdCharacter_U()
            : base()
        { }
        public OsdCharacter_U(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_U(int x, int y, int height)
            : base(x, y, height)
        { }
        /// <summary>
        /// The sides stop one row short at height − 1 rows. The bar on the last row covers only
        /// columns 1–4, so the bottom corners stay empty and look rounded.
        /// </summary>
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y, 1, height - 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + height - 1, 4, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 5, y, 1, height - 1));
        }
        public override int Width
        {
            get { return 6; }
        }
    }
}
