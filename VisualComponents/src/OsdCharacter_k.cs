/*
 * Draws a lowercase k from a nine-row stem and single pixels that form two diagonals.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_k : OsdCharacter
	{
		public OsdCharacter_k()
		{
		}

		public OsdCharacter_k(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_k(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x, y, 1, 9));
			// Pixels (1,5), (2,4) and (3,3) climb to the upper arm, while (2,6), (3,7) and (4,8)
			// descend to the lower leg.
			rectangles.Add(new Rectangle(x + 1, y + 5, 1, 1));
			rectangles.Add(new Rectangle(x + 2, y + 6, 1, 1));
			rectangles.Add(new Rectangle(x + 2, y + 4, 1, 1));
			rectangles.Add(new Rectangle(x + 3, y + 3, 1, 1));
			rectangles.Add(new Rectangle(x + 3, y + 7, 1, 1));
			rectangles.Add(new Rectangle(x + 4, y + 8, 1, 1));
		}
	}
}
