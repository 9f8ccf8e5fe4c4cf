/*
 * Draws a lowercase g whose bowl sits on rows 3 to 8 and whose tail extends past row 8 down to row
 * 11.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_g : OsdCharacter
	{
		public OsdCharacter_g()
		{
		}

		public OsdCharacter_g(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_g(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x, y + 4, 1, 4));
			rectangles.Add(new Rectangle(x + 1, y + 3, 3, 1));
			rectangles.Add(new Rectangle(x + 1, y + 8, 3, 1));
			rectangles.Add(new Rectangle(x + 4, y + 3, 1, 8));
			// The bottom of the tail runs across columns 0 to 3 on row 11, below the right stem
			// that ends at row 10.
			rectangles.Add(new Rectangle(x, y + 11, 4, 1));
		}
	}
}
