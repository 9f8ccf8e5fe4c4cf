/*
 * Draws a lowercase n like the first arch of m, with a pixel at (1,4) rounding the shoulder
 * between the stem and the top bar.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_n : OsdCharacter
	{
		public OsdCharacter_n()
		{
		}

		public OsdCharacter_n(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_n(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x, y + 3, 1, 6));
			rectangles.Add(new Rectangle(x + 1, y + 4, 1, 1));
			rectangles.Add(new Rectangle(x + 2, y + 3, 2, 1));
			rectangles.Add(new Rectangle(x + 4, y + 4, 1, 5));
		}
	}
}
