/*
 * Draws a lowercase e as a bowl on rows 3 to 8 with a middle bar on row 5.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_e : OsdCharacter
	{
		public OsdCharacter_e()
		{
		}

		public OsdCharacter_e(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_e(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x, y + 4, 1, 4));
			rectangles.Add(new Rectangle(x + 1, y + 3, 3, 1));
			rectangles.Add(new Rectangle(x + 1, y + 5, 3, 1));
			rectangles.Add(new Rectangle(x + 4, y + 4, 1, 2));
			rectangles.Add(new Rectangle(x + 1, y + 8, 3, 1));
			// Only one pixel on the right at row 7, with row 6 left open, forms the gap of the e.
			rectangles.Add(new Rectangle(x + 4, y + 7, 1, 1));
		}
	}
}
