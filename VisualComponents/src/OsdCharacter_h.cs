/*
 * Draws a lowercase h from a nine-row stem, a shoulder of three pixels across rows 3 and 4, and a
 * right leg on rows 4 to 8.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_h : OsdCharacter
	{
		public OsdCharacter_h()
		{
		}

		public OsdCharacter_h(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_h(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x, y, 1, 9));
			rectangles.Add(new Rectangle(x + 1, y + 4, 1, 1));
			rectangles.Add(new Rectangle(x + 2, y + 3, 2, 1));
			rectangles.Add(new Rectangle(x + 4, y + 4, 1, 5));
		}
	}
}
