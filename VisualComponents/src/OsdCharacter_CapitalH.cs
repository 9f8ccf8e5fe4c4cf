/*
 * Draws a capital H as two full-height stems at columns 0 and 5 joined by a four-pixel crossbar.
 */
namespace VisualComponents
{
    internal class OsdCharacter_H : OsdCharacter
    {
        public OsdCharacter_H()
            : base()
        { }
        public OsdCharacter_H(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_H(int x, int y, int height)
            : base(x, y, height)
        { }
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y, 1, height));
            rectangles.Add(new System.Drawing.Rectangle(x + 5, y, 1, height));
            // The crossbar sits on row height / 2 with integer division, which is row 5 for height
            // 11 and also for height 10.
            rectangles.Add(new System.Drawing.Rectangle(x + 1, y + height / 2, 4, 1));
        }
        public override int Width
        {
            get { return 6; }
        }
    }
}
