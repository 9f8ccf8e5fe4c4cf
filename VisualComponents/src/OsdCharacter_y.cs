/*
 * Draws a lowercase y like u, but its right stem descends to row 9 and a tail runs across columns
 * 0 to 2 on row 10.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_y : OsdCharacter
	{
		public OsdCharacter_y()
		{
		}

		public OsdCharacter_y(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_y(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x, y + 3, 1, 4));
			rectangles.Add(new Rectangle(x + 1, y + 7, 2, 1));
			rectangles.Add(new Rectangle(x, y + 10, 3, 1));
			rectangles.Add(new Rectangle(x + 3, y + 3, 1, 7));
		}

		public override int Width => 4;
	}
}
