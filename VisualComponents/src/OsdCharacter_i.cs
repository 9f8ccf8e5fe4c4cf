/*
 * Draws a one-column lowercase i: a dot at row 0, a gap on rows 1 and 2, then a stem on rows 3 to
 * 8.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_i : OsdCharacter
	{
		public OsdCharacter_i()
		{
		}

		public OsdCharacter_i(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_i(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x, y, 1, 1));
			rectangles.Add(new Rectangle(x, y + 3, 1, 6));
		}

		public override int Width => 1;
	}
}
