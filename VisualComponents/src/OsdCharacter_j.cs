/*
 * Draws a one-column j like i, but its stem runs rows 3 to 10, two rows lower than the stem of i.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_j : OsdCharacter
	{
		public OsdCharacter_j()
		{
		}

		public OsdCharacter_j(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_j(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x, y, 1, 1));
			rectangles.Add(new Rectangle(x, y + 3, 1, 8));
		}

		public override int Width => 1;
	}
}
