/*
 * Draws a lowercase m in seven columns: a left stem on rows 3 to 8 and two arches. Each arch is a
 * two-wide top bar followed by a leg on rows 4 to 8.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_m : OsdCharacter
	{
		public OsdCharacter_m()
		{
		}

		public OsdCharacter_m(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_m(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x, y + 3, 1, 6));
			rectangles.Add(new Rectangle(x + 1, y + 3, 2, 1));
			rectangles.Add(new Rectangle(x + 3, y + 4, 1, 5));
			rectangles.Add(new Rectangle(x + 4, y + 3, 2, 1));
			rectangles.Add(new Rectangle(x + 6, y + 4, 1, 5));
		}

		public override int Width => 7;
	}
}
