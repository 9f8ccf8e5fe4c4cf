/*
 * Draws a capital W at a fixed size from eleven one-pixel-wide vertical runs, one per column.
 * Their offsets trace two V shapes that meet at column 5.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_W : OsdCharacter
	{
		public OsdCharacter_W()
		{
		}

		public OsdCharacter_W(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_W(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x, y, 1, 2));
			rectangles.Add(new Rectangle(x + 1, y + 2, 1, 3));
			rectangles.Add(new Rectangle(x + 2, y + 5, 1, 2));
			rectangles.Add(new Rectangle(x + 3, y + 7, 1, 2));
			rectangles.Add(new Rectangle(x + 4, y + 5, 1, 2));
			// The middle stroke starts at row 2, not row 0, so the inner peak stays lower than the
			// outer arms at columns 0 and 10.
			rectangles.Add(new Rectangle(x + 5, y + 2, 1, 3));
			rectangles.Add(new Rectangle(x + 6, y + 5, 1, 2));
			rectangles.Add(new Rectangle(x + 7, y + 7, 1, 2));
			rectangles.Add(new Rectangle(x + 8, y + 5, 1, 2));
			rectangles.Add(new Rectangle(x + 9, y + 2, 1, 3));
			rectangles.Add(new Rectangle(x + 10, y, 1, 2));
		}

		public override int Width => 11;
	}
}
