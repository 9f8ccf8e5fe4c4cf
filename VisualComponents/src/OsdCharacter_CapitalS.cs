/*
 * Draws a capital S from three horizontal bars and alternating side strokes: on the left for the
 * upper half and on the right for the lower half. Width is not overridden, so the base class value
 * applies.
 */
namespace VisualComponents
{
    internal class OsdCharacter_S : OsdCharacter
    {
        public OsdCharacter_S()
            : base()
        { }
        public OsdCharacter_S(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_S(int x, int y, int height)
            : base(x, y, height)
        { }
        /// <summary>
        /// Both side strokes are (height − 2) / 2 rows long, with the middle bar between them. For
        /// height 11: left column rows 1–4, middle bar row 5, right column rows 6–9, bottom bar row
        /// 10, plus corner pixels at column 4 row 1 and column 0 row 9.
        /// </summary>
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y, 3, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 1, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x, y + 1, 1, (height - 2) / 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + (height - 2) / 2 + 1, 3, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + (height - 2) / 2 + 2, 1, (height - 2) / 2));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + height - 1, 3, 1));
            rectangles.Add(new System.Drawing.Rectangle(x, y + height - 2, 1, 1));
        }
    }
}
