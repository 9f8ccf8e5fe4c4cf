/*
 * Draws a lowercase b from a nine-row stem in column 0 and a bowl on rows 3 to 8. The bowl is
 * closed by a right side four rows tall.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_b : OsdCharacter
	{
		public OsdCharacter_b()
		{
		}

		public OsdCharacter_b(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_b(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x, y, 1, 9));
			rectangles.Add(new Rectangle(x + 1, y + 3, 3, 1));
			rectangles.Add(new Rectangle(x + 1, y + 8, 3, 1));
			rectangles.Add(new Rectangle(x + 4, y + 4, 1, 4));
		}
	}
}
