namespace VisualComponents
{
    internal class OsdCharacter_I : OsdCharacter
    {
        public OsdCharacter_I()
            : base()
        { }
        public OsdCharacter_I(int x, int y)
            : base(x, y)
        { }
        public OsdCharacter_I(int x, int y, int height)
            : base(x, y, height)
        { }
        protected override void CreateRectangles()
        {
            rectangles.Add(new System.Drawing.Rectangle(x, y, 1, height));
        }
        /// <summary>
        /// An advance of two columns leaves column 1 blank after the single stroke.
        /// </summary>
        public override int Width
        {
            get { return 2; }
        }
    }
}
