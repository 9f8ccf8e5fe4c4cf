/*
 * Draws a lowercase u whose left side stops at row 7 and whose right stem runs to row 8. A pixel
 * at (3,7) rounds the join.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_u : OsdCharacter
	{
		public OsdCharacter_u()
		{
		}

		public OsdCharacter_u(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_u(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x, y + 3, 1, 5));
			rectangles.Add(new Rectangle(x + 1, y + 8, 2, 1));
			rectangles.Add(new Rectangle(x + 3, y + 7, 1, 1));
			rectangles.Add(new Rectangle(x + 4, y + 3, 1, 6));
		}
	}
}
