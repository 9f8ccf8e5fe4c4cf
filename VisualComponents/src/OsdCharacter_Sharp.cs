/*
 * Draws a hash sign in a six-column cell. Its two verticals run full height, and its two crossbars
 * sit at a quarter and at three quarters of height.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_Sharp : OsdCharacter
	{
		public OsdCharacter_Sharp()
		{
		}

		public OsdCharacter_Sharp(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_Sharp(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x + 1, y, 1, height));
			rectangles.Add(new Rectangle(x + 4, y, 1, height));
			// Each crossbar is split into three pieces that skip columns 1 and 4, which the
			// verticals already cover; for height 9 the bars land on rows 2 and 6.
			rectangles.Add(new Rectangle(x, y + height / 4, 1, 1));
			rectangles.Add(new Rectangle(x + 2, y + height / 4, 2, 1));
			rectangles.Add(new Rectangle(x + 5, y + height / 4, 1, 1));
			rectangles.Add(new Rectangle(x, y + height * 3 / 4, 1, 1));
			rectangles.Add(new Rectangle(x + 2, y + height * 3 / 4, 2, 1));
			rectangles.Add(new Rectangle(x + 5, y + height * 3 / 4, 1, 1));
		}

		public override int Width => 6;
	}
}
