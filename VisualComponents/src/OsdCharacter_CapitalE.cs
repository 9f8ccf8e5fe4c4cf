/*
 * Draws a capital E in a six-column cell whose spine, middle bar and bottom bar follow height, so
 * it stretches with the glyph.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_E : OsdCharacter
	{
		public OsdCharacter_E()
		{
		}

		public OsdCharacter_E(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_E(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x, y, 1, height));
			rectangles.Add(new Rectangle(x + 1, y, 5, 1));
			// Integer division puts the middle bar at row 4 for height 9 and at row 5 for height
			// 10.
			rectangles.Add(new Rectangle(x + 1, y + height / 2, 3, 1));
			rectangles.Add(new Rectangle(x + 1, y + height - 1, 5, 1));
		}

		public override int Width => 6;
	}
}
