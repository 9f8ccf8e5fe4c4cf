/*
 * Draws a capital Q at a fixed size of six columns by nine rows. It is a box with open corners
 * plus a tail stepping down and to the right.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_Q : OsdCharacter
	{
		public OsdCharacter_Q()
		{
		}

		public OsdCharacter_Q(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_Q(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x, y + 1, 1, 7));
			rectangles.Add(new Rectangle(x + 1, y, 4, 1));
			rectangles.Add(new Rectangle(x + 1, y + 8, 4, 1));
			rectangles.Add(new Rectangle(x + 5, y + 1, 1, 7));
			// Tail pixels at (3,6), (4,7) and (5,9) run diagonally out of the box; the last one
			// sits below the bottom edge on row 8.
			rectangles.Add(new Rectangle(x + 3, y + 6, 1, 1));
			rectangles.Add(new Rectangle(x + 4, y + 7, 1, 1));
			rectangles.Add(new Rectangle(x + 5, y + 9, 1, 1));
		}

		public override int Width => 6;
	}
}
