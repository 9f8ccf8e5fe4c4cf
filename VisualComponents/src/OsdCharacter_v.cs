/*
 * Draws a lowercase v from five two-row runs, one per column. The runs drop from rows 3-4 at the
 * edges to rows 7-8 at column 2.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_v : OsdCharacter
	{
		public OsdCharacter_v()
		{
		}

		public OsdCharacter_v(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_v(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x, y + 3, 1, 2));
			rectangles.Add(new Rectangle(x + 1, y + 5, 1, 2));
			rectangles.Add(new Rectangle(x + 2, y + 7, 1, 2));
			rectangles.Add(new Rectangle(x + 3, y + 5, 1, 2));
			rectangles.Add(new Rectangle(x + 4, y + 3, 1, 2));
		}
	}
}
