/*
 * Draws a lowercase z from full-width bars on rows 3 and 8. A diagonal of single pixels links
 * them, stepping down-left from (4,4) to (1,7).
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_z : OsdCharacter
	{
		public OsdCharacter_z()
		{
		}

		public OsdCharacter_z(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_z(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x, y + 3, 5, 1));
			rectangles.Add(new Rectangle(x + 4, y + 4, 1, 1));
			rectangles.Add(new Rectangle(x + 3, y + 5, 1, 1));
			rectangles.Add(new Rectangle(x + 2, y + 6, 1, 1));
			rectangles.Add(new Rectangle(x + 1, y + 7, 1, 1));
			rectangles.Add(new Rectangle(x, y + 8, 5, 1));
		}
	}
}
