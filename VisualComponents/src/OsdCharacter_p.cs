/*
 * Draws a lowercase p from a left stem running from row 3 down to row 10, with a bowl on rows 3 to
 * 8 to its right.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_p : OsdCharacter
	{
		public OsdCharacter_p()
		{
		}

		public OsdCharacter_p(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_p(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x, y + 3, 1, 8));
			rectangles.Add(new Rectangle(x + 1, y + 3, 3, 1));
			rectangles.Add(new Rectangle(x + 4, y + 4, 1, 4));
			rectangles.Add(new Rectangle(x + 1, y + 8, 3, 1));
		}
	}
}
