/*
 * Draws a lowercase d as the mirror of b. The bowl sits on rows 3 to 8, and the nine-row stem
 * stands on the right in column 4.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_d : OsdCharacter
	{
		public OsdCharacter_d()
		{
		}

		public OsdCharacter_d(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_d(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x, y + 4, 1, 4));
			rectangles.Add(new Rectangle(x + 1, y + 3, 3, 1));
			rectangles.Add(new Rectangle(x + 1, y + 8, 3, 1));
			rectangles.Add(new Rectangle(x + 4, y, 1, 9));
		}
	}
}
