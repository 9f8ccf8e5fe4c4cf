/*
 * Draws a small к with fixed offsets on rows 3–8, ignoring height. Width is not overridden.
 */
namespace VisualComponents
{
    internal class OsdCharacter_к : OsdCharacter
    {
        public OsdCharacter_к()
            : base()
        { }
        public OsdCharacter_к(int x, int y)
           : base(x, y)
        { }
        public OsdCharacter_к(int x, int y, int height)
            : base(x, y, height)
        { }
        /// <summary>
        /// A stem at column 0 covers rows 3–8, with a joint pixel at column 1 row 5. The upper arm
        /// runs from column 2 row 4 to column 3 row 3. The lower arm runs column 2 row 6, column 3
        /// row 7, column 4 row 8.
        /// </summary>
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y + 3, 1, 6));
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + 5, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 6, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 2, y + 4, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y + 3, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 3, y + 7, 1, 1));
            rectangles.Add(new System.Drawing.Rectangle(x + 4, y + 8, 1, 1));
        }
    }
}
