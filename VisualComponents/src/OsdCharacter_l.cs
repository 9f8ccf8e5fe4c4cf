/*
 * Draws a lowercase l as a single nine-row stroke in a one-column cell, whatever height is.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_l : OsdCharacter
	{
		public OsdCharacter_l()
		{
		}

		public OsdCharacter_l(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_l(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x, y, 1, 9));
		}

		public override int Width => 1;
	}
}
