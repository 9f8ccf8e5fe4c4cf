/*
 * Draws a two-column lowercase t: a stem from row 1 to row 7, with pixels at rows 3 and 8 forming
 * the crossbar and the foot.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_t : OsdCharacter
	{
		public OsdCharacter_t()
		{
		}

		public OsdCharacter_t(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_t(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x, y + 1, 1, 7));
			rectangles.Add(new Rectangle(x + 1, y + 3, 1, 1));
			rectangles.Add(new Rectangle(x + 1, y + 8, 1, 1));
		}

		public override int Width => 2;
	}
}
