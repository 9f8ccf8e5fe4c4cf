/*
 * Draws a colon as two single pixels anchored to the bottom of height, and flags the glyph as
 * punctuation.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_TwoSpot : OsdCharacter
	{
		public override int Width => 2;

		public OsdCharacter_TwoSpot()
		{
		}

		public OsdCharacter_TwoSpot(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_TwoSpot(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			isPunctuation = true;
			// The upper dot is at row height - 6; for height 9 the dots sit on rows 3 and 8.
			rectangles.Add(new Rectangle(x, y + height - 6, 1, 1));
			rectangles.Add(new Rectangle(x, y + height - 1, 1, 1));
		}
	}
}
