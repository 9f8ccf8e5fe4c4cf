/*
 * Draws a capital R from a stem, a bowl closed by a bar on row height / 2, and a leg down the
 * right column.
 */
namespace VisualComponents
{
    internal class OsdCharacter_R : OsdCharacter
    {
        public OsdCharacter_R()
            : base()
        { }
        public OsdCharacter_R(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_R(int x, int y, int height)
            : base(x, y, height)
        { }
        /// <summary>
        /// For height 11 the side of the bowl covers column 5 rows 1–4, and the bar covers columns
        /// 1–4 on row 5. The leg starts at row 2 + 4 = 6 with (11 − 1) / 2 = 5 rows, reaching row
        /// 10. Column 5 stays empty on the bar row.
        /// </summary>
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y, 1, height));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y, 4, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + height / 2, 4, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 5, y + 1, 1, (height - 2) / 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 5, y + 2 + (height - 2) / 2, 1, (height - 1) / 2));
        }
        public override int Width
        {
            get { return 6; }
        }
    }
}
