/*
 * Draws a lowercase x in four columns from a two-by-two centre block on rows 5 and 6, with a
 * two-row arm at each corner.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_x : OsdCharacter
	{
		public OsdCharacter_x()
		{
		}

		public OsdCharacter_x(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_x(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x + 1, y + 5, 2, 2));
			rectangles.Add(new Rectangle(x, y + 3, 1, 2));
			rectangles.Add(new Rectangle(x + 3, y + 3, 1, 2));
			rectangles.Add(new Rectangle(x + 3, y + 7, 1, 2));
			rectangles.Add(new Rectangle(x, y + 7, 1, 2));
		}

		public override int Width => 4;
	}
}
