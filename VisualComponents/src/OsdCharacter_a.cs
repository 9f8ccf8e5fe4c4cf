/*
 * Draws a lowercase a on rows 3 to 8 with fixed offsets, leaving rows 0 to 2 empty. It has no
 * Width override, so its width comes from the base class.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_a : OsdCharacter
	{
		public OsdCharacter_a()
		{
		}

		public OsdCharacter_a(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_a(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x, y + 6, 1, 2));
			rectangles.Add(new Rectangle(x + 1, y + 3, 3, 1));
			rectangles.Add(new Rectangle(x + 1, y + 5, 3, 1));
			rectangles.Add(new Rectangle(x + 1, y + 8, 3, 1));
			// The right stem spans rows 4 to 8 and touches the top bar on row 3 only diagonally.
			rectangles.Add(new Rectangle(x + 4, y + 4, 1, 5));
		}
	}
}
